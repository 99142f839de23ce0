/*
 * Runs a dialog that names a favourite, either saving a new one for a linked submission or
 * renaming an existing one. The constructor used sets the mode: the first takes the submission and
 * an XML tree of existing favourites to check names against, and the second takes the favourite to
 * rename, the shared favourites collection and the managing window. OnApplyChanges checks the
 * name, warns about a duplicate, then calls the add or update request. Setting DialogResult to
 * true on success is what closes the dialog.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgAddFavourites.xaml
    /// </summary>
    public sealed partial class DlgAddFavourites
    {
        /// <summary>
        /// Submission that a new favourite is saved against; it is set only by the add-mode
        /// constructor.
        /// </summary>
        MdLinkedSubmission _linkedSub = null;
        ObservableCollection<FavouriteItem> _favourites = null;
        /// <summary>
        /// Favourite being renamed; null means add mode.
        /// </summary>
        FavouriteItem _editfav = null;
        /// <summary>
        /// Managing window, reloaded from the server response after a successful rename.
        /// </summary>
        ManageFavouritesWindow _parent = null;
        public DlgAddFavourites(MdLinkedSubmission favLinkedSub, string favTreeViewXml)
        {
            InitializeComponent();
            _linkedSub = favLinkedSub;
            this.Title = GlobalConstants.appTitle + " - Save Favourite";
            this.Owner = MainWindow.Instance;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;

            _favourites = new ObservableCollection<FavouriteItem>();
            LoadFavourites(favTreeViewXml);
        }

        public DlgAddFavourites(FavouriteItem favourite, ObservableCollection<FavouriteItem> favourites, ManageFavouritesWindow parent)
        {
            InitializeComponent();
            _editfav = favourite;
            _parent = parent;
            this.Title = GlobalConstants.appTitle + " - Save Favourite";
            this.Owner = parent;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;

            _favourites = favourites;
            NameTextBox.Text = favourite.FavouriteName;
        }

        /// <summary>
        /// Each child of the XML root element becomes one FavouriteItem, replacing whatever the
        /// collection held.
        /// </summary>
        public void LoadFavourites(string treeView)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(treeView);
            XmlNode root = doc.DocumentElement;
            _favourites.Clear();

            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                XmlNode childNode = root.ChildNodes[i];
                FavouriteItem fav = new FavouriteItem(childNode);
                _favourites.Add(fav);
            }
        }

        private void OnApplyChanges(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name box is disabled while the request runs, and the finally block
                // re-enables it on every exit, including the early returns.
                NameTextBox.IsEnabled = false;
                this.Cursor = Cursors.AppStarting;
                string favName = NameTextBox.Text.Trim();
                if (favName.Length <= 0)
                {
                    MessageDialog.ShowWarning("You need to enter some text name for this favourite");
                    NameTextBox.Focus();
                    return;
                }
                bool bFound = false;
                for (int i = 0; i < _favourites.Count; i++)
                {
                    FavouriteItem fav = _favourites[i];
                    // When renaming, the favourite's own entry is skipped so that keeping its
                    // current name is not reported as a duplicate.
                    bool bSkip = _editfav != null;
                    if (bSkip == true)
                    {
                        bool b = Prototype.Business.Model.Lib.TextOption.TextEquals(fav.GetIdentifier(), _editfav.GetIdentifier());
                        if (b == true)
                        {
                            continue;
                        }
                    }

                    bool next = Prototype.Business.Model.Lib.TextOption.TextEquals(fav.FavouriteName, favName);
                    if (next == true)
                    {
                        bFound = true;
                        break;
                    }

                }
                // A duplicate name is only a warning; the user may confirm and save it anyway.
                if (bFound == true)
                {
                    string s = "Warning: This name exists already, are you sure you wish to use this?";
                    bool b = MessageDialog.ConfirmYesNo(s);
                    if (b == false)
                    {
                        return;
                    }
                }

                bool bAdd = _editfav == null;
                if (bAdd == true)
                {
                    AddFavouriteToServer(favName);
                }
                else
                {
                    UpdateFavouriteOnServer(favName);
                }
            }
            finally
            {
                this.Cursor = null;
                NameTextBox.IsEnabled = true;
            }
        }

        private void OnCancelChanges(object sender, RoutedEventArgs e)
        {
            // A false DialogResult closes the dialog and reports cancellation to the caller.
            this.DialogResult = false;
        }
        void AddFavouriteToServer(string name)
        {
            // Add mode identifies the favourite by the submission's application and submission
            // numbers plus the chosen name.
            RequestGenerator req = new RequestGenerator(PrototypeModules.PACKAGES, PrototypeAction.EDIT, "SaveFavToDatabase");
            req.AddItem("appNo", _linkedSub.AppID);
            req.AddItem("subNo", _linkedSub.SubNumber);
            req.AddItem("favName", name);

            ServiceRequestHandler server = new ServiceRequestHandler();
            ResponseReader resp = server.SendRequest(req, true);
            bool bSuccess = resp.IsSuccess;

            if (bSuccess == true)
            {
                // The dialog stays open when the request fails.
                this.DialogResult = true;
            }
        }
        void UpdateFavouriteOnServer(string name)
        {
            RequestGenerator req = new RequestGenerator(PrototypeModules.PACKAGES, PrototypeAction.MODIFY, "ModifyFavourite");
            req.AddItem("favId", _editfav.GetIdentifier());
            req.AddItem("favName", name);

            ServiceRequestHandler server = new ServiceRequestHandler();
            ResponseReader resp = server.SendRequest(req, true);
            bool bSuccess = resp.IsSuccess;

            if (bSuccess == true)
            {
                // The response body is handed to the parent window, which rebuilds its list from
                // it before this dialog closes.
                _parent.LoadFavourites(resp.Response);
                this.DialogResult = true;
            }
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Puts the cursor in the name box once the window has loaded; any exception from
                // focusing is ignored.
                NameTextBox.Focus();
            }
            catch
            {
            }
        }
    }
}
