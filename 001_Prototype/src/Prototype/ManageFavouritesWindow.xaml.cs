/*
 * Loads the current user's saved favourites from the server, shows them in a modal grid, and lets
 * the user edit or delete the selected one. ShowManageFavourites sends a fetch request carrying
 * the session's user ID and name, and builds the window only if that request succeeds.
 * LoadFavourites parses the response XML into the shared favourites collection that the grid
 * shows. A delete sends the item's identifier and refills the grid from the server's reply. An
 * edit hands the same collection and the selected item to DlgAddFavourites.
 */
using Prototype.Business.Model.Config;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ManageFavouritesWindow.xaml
    /// </summary>
    public sealed partial class ManageFavouritesWindow : Window
    {
        /// <summary>
        /// Created in the constructor and then only cleared and refilled, so the grid and any edit
        /// dialog holding it see the same instance.
        /// </summary>
        ObservableCollection<FavouriteItem> favourites = null;

        public ManageFavouritesWindow()
        {
            InitializeComponent();

            Title = GlobalConstants.appTitle + " - Manage your favourites";
            ResizeMode = System.Windows.ResizeMode.NoResize;

            // The owner must be set before showing, because CenterOwner below positions the window
            // relative to it.
            this.Owner = MainWindow.Instance;

            this.Width = 740;
            // Height follows the main window's restore height, so a restore height of 900 gives
            // 600.
            this.Height = MainWindow.RestoreHeight - 300;

            favourites = new ObservableCollection<FavouriteItem>();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        #region Static
        public static void ShowManageFavourites()
        {
            RequestGenerator requestGenerator = new RequestGenerator(PrototypeModules.Setup, PrototypeAction.Fetch, "View Favourites");

            requestGenerator.AddItem(StringTable.GetString(-20685365), ActiveSession.Instance.Session.UserID);
            requestGenerator.AddItem(StringTable.GetString(-20685273), ActiveSession.Instance.Session.UserName);

            ServiceRequestHandler agent = new ServiceRequestHandler();

            ResponseReader validator = agent.SendRequest(requestGenerator, true);

            // On a failed request no window is created or shown.
            if (validator.IsSuccess)
            {
                ManageFavouritesWindow window = new ManageFavouritesWindow();
                window.LoadFavourites(validator.Response);
                window.ShowDialog();
            }
        }
        #endregion

        #region Private Functions

        public void LoadFavourites(string xmlData)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // response.
            document.XmlResolver = null;

            document.LoadXml(xmlData);

            XmlNode node = document.DocumentElement;

            favourites.Clear();

            FavouritesGrid.ItemsSource = favourites;

            // Each child of the root element becomes one FavouriteItem, in document order.
            for (int i = 0; i < node.ChildNodes.Count; ++i)
            {
                XmlNode childNode = node.ChildNodes[i];

                FavouriteItem profInfo = new FavouriteItem(childNode);

                favourites.Add(profInfo);
            }
        }

        #endregion

        #region Event Handlers

        private void Handle_btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, an information message is shown and no dialog opens.
            if (FavouritesGrid.SelectedItem == null)
                MessageDialog.ShowInformation(StringTable.GetString(-20645144));

            else
            {
                FavouriteItem profileInfo = (FavouriteItem)FavouritesGrid.SelectedItem;

                // The dialog receives the selected item, the shared collection and this window as
                // its owner.
                DlgAddFavourites dlgAddFav = new DlgAddFavourites(profileInfo, favourites, this);
                dlgAddFav.Owner = this;
                dlgAddFav.ShowDialog();
            }
        }

        private void Handle_btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (FavouritesGrid.SelectedItem == null)
                MessageDialog.ShowInformation(StringTable.GetString(-20645144));

            else
            {
                FavouriteItem profileInfo = (FavouriteItem)FavouritesGrid.SelectedItem;

                string message = "Are you sure you want to delete the profile: '" + profileInfo.FavouriteName + "' ?";

                bool result = MessageDialog.ConfirmYesNo(message);

                // Only a confirmed Yes sends the delete request.
                if (result == true)
                {
                    DeleteFavourites(profileInfo);
                }
            }
        }

        private void Handle_btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Communicate with Server 

        private void DeleteFavourites(FavouriteItem profileInfo)
        {
            RequestGenerator requestGenerator = new RequestGenerator(PrototypeModules.Setup, PrototypeAction.Fetch, "Delete Favourites");

            requestGenerator.AddItem(StringTable.GetString(-20685365), ActiveSession.Instance.Session.UserID);
            requestGenerator.AddItem(StringTable.GetString(-20670833), profileInfo.GetIdentifier());

            ServiceRequestHandler agent = new ServiceRequestHandler();

            ResponseReader validator = agent.SendRequest(requestGenerator, true);

            // The reply to a successful delete is parsed as the new favourites list and replaces
            // the grid contents.
            if(validator.IsSuccess)
            {
                LoadFavourites(validator.Response);
            }
        }

        #endregion
    }
}
