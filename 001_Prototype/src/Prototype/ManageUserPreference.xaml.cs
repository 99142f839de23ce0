/*
 * Shows and edits the user's default launch-mode preference. The constructor fills the mode combo
 * from DocumentLauncher menu items and then fetches the user's default configuration, so the items
 * exist before a match is searched for. The combo's Tag holds the index last confirmed by the
 * server, or -1 when there is none. CheckButtons compares the current selection with that Tag to
 * enable Apply and Reset, and ResetButtons restores the selection from it. Saving sends the
 * selected item's AttName as the new mode, then re-marks the combo from the server's reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ManageUserPreference.xaml
    /// </summary>
    public sealed partial class ManageUserPreference : Window
    {
        /// <summary>
        /// Set true after a successful configuration load; nothing here sets it back to false.
        /// </summary>
        public bool IsLoaded = false;

        internal AddressRuleSet Store = null;

        CurstomDateTimeConverter converter = null;

        public ManageUserPreference()
        {
            InitializeComponent();

            this.Owner = MainWindow.Instance;

            ResizeMode = System.Windows.ResizeMode.NoResize;

            Store = new AddressRuleSet();

            // The converter is looked up in the window's resources, so this must run after
            // InitializeComponent has created them.
            converter = (CurstomDateTimeConverter)this.Resources[StringTable.GetString(-20651576)];

            // The combo must be filled before LoadConfiguration, because SetComboIndex searches
            // its items.
            FillModeType();

            LoadConfiguration();
        }

        #region Check Visibility
        private Visibility CheckVisibility(bool flag)
        {
            if (flag == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
        #endregion

        #region Load Modes
        private void FillModeType()
        {
            Store.GetModeTypes();

            // -1 means no server-confirmed selection yet.
            PreferenceSelector.Tag = -1;

            DocumentLauncher launcher = new DocumentLauncher();

            PreferenceSelector.ItemsSource = launcher.BuildMenuItems();

            PreferenceSelector.DisplayMemberPath = StringTable.GetString(-20651327);
        }

        private void LoadConfiguration()
        {
            // The request is synchronous, so the busy cursor covers the wait and setting it to
            // null restores the default.
            this.Cursor = Cursors.AppStarting;

            RequestGenerator requestGenerator = new RequestGenerator(PrototypeModules.Authentication, PrototypeAction.Fetch, "Get user Default Config");

            ServiceRequestHandler agent = new ServiceRequestHandler();

            ResponseReader responseReader = agent.SendRequest(requestGenerator, true);

            // On failure the selection, Tag and IsLoaded keep their previous values.
            if (responseReader.IsSuccess)
            {
                string msgPref = responseReader.GetAttributeValue(StringTable.GetString(-20651219));

                CheckAndMarkPreference(msgPref);

                IsLoaded = true;
            }

            this.Cursor = null;
        }

        /// <summary>
        /// Does a linear search for the first item whose AttName matches msgPref under
        /// TextOption.TextEquals, and stores the index both as the selection and as the confirmed
        /// Tag. For example, with items A, B, C and msgPref B, both become 1. Every item must be an
        /// AttributeRow or the cast throws.
        /// </summary>
        private void SetComboIndex(ComboBox cbo, string msgPref)
        {
            int index = 0;

            while (index < cbo.Items.Count)
            {
                AttributeRow tempRow = (AttributeRow)cbo.Items[index];

                if (TextOption.TextEquals(tempRow.AttName, msgPref))
                {
                    cbo.SelectedIndex = index;
                    cbo.Tag = index;
                    break;
                }

                ++index;
            }

            // The loop reaches this point only when no item matched, leaving index equal to the
            // item count, so both are cleared to -1.
            if (index >= cbo.Items.Count)
            {
                cbo.SelectedIndex = -1;
                cbo.Tag = -1;
            }
        }

        private void CheckAndMarkPreference(string xmlMessage)
        {
            XMLPropertyReader reader = new XMLPropertyReader(xmlMessage);

            string msgMode = reader.GetProperty(StringTable.GetString(-20651164));

            // Favourites are allowed only when that property equals the fixed comparison string,
            // and the combo is disabled otherwise.
            bool isFavouritesAllowed = TextOption.TextEquals(reader.GetProperty(StringTable.GetString(-20651183)), StringTable.GetString(-20651086));

            SetComboIndex(PreferenceSelector, msgMode);

            PreferenceSelector.IsEnabled = isFavouritesAllowed;

            // The selection now matches the confirmed Tag, so there is nothing to apply or reset.
            ApplyButton.IsEnabled = false;
            ResetButton.IsEnabled = false;

            LaunchMode mode = new LaunchMode(xmlMessage);
        }
        #endregion

        #region Validate User Selection
        /// <summary>
        /// Apply and Reset are enabled only when the current index differs from Tag, so a Tag of 1
        /// and a selection of 2 enables both. If Tag does not parse as an integer, the catch
        /// enables both buttons.
        /// </summary>
        private void CheckButtons()
        {
            try
            {
                if (PreferenceSelector.Tag != null)
                {
                    bool isEqual = true;

                    isEqual &= PreferenceSelector.SelectedIndex == int.Parse(PreferenceSelector.Tag.ToString());

                    if (ApplyButton != null)
                    {
                        ApplyButton.IsEnabled = !isEqual;
                        ResetButton.IsEnabled = !isEqual;
                    }
                 }
            }

            catch
            {
                if (ApplyButton != null)
                {
                    ApplyButton.IsEnabled = true;
                }

                if (ResetButton != null)
                {
                    ResetButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Restores the selection to the confirmed index, which clears it when Tag is -1. Any
        /// exception, such as a null Tag, is swallowed and leaves the buttons unchanged.
        /// </summary>
        private void ResetButtons()
        {
            try
            {
                PreferenceSelector.SelectedIndex = int.Parse(PreferenceSelector.Tag.ToString());

                CheckButtons();
            }

            catch
            {

            }
        }
        #endregion

        #region Event Handlers
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshButton.IsEnabled = false;

            LoadConfiguration();

            RefreshButton.IsEnabled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ResetButtons();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The finally block runs even on the early return for an invalid selection. It
            // re-enables Apply and then lets CheckButtons decide the real state of both buttons.
            this.Cursor = Cursors.AppStarting;

            ApplyButton.IsEnabled = false;

            try
            {
                if (!CheckIsValid())
                    return;

                RequestGenerator requestGenerator = PrepareRequest();

                ServiceRequestHandler agent = new ServiceRequestHandler();

                ResponseReader responseReader = agent.SendRequest(requestGenerator, true);

                // After a successful save, the reply re-marks the selection and Tag, so
                // CheckButtons then finds them equal and disables both buttons.
                if (responseReader.IsSuccess)
                {
                    string msgPref = responseReader.GetAttributeValue(StringTable.GetString(-20651219));

                    CheckAndMarkPreference(msgPref);
                }
            }
            finally
            {
                ApplyButton.IsEnabled = true;

                CheckButtons();

                this.Cursor = null;
            }
        }

        /// <summary>
        /// Nothing selected is the only invalid state. Focus is moved to the combo only when it is
        /// enabled, since favourites may have disabled it.
        /// </summary>
        private bool CheckIsValid()
        {
            bool isValid = false;

            if (PreferenceSelector.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20650378));

                if (PreferenceSelector.IsEnabled == true)
                    PreferenceSelector.Focus();
            }

            else
                isValid = true;

            return isValid;
        }

        /// <summary>
        /// The caller must have validated the selection first, because a null SelectedItem would
        /// fail here. The mode is sent under the same StringTable key that CheckAndMarkPreference
        /// reads back.
        /// </summary>
        private RequestGenerator PrepareRequest()
        {
            AttributeRow xmlRow = (AttributeRow)PreferenceSelector.SelectedItem;

            RequestGenerator requestGenerator = new RequestGenerator(PrototypeModules.Authentication, PrototypeAction.Write, "Edit Default");

            requestGenerator.AddItem(StringTable.GetString(-20651164), xmlRow.AttName);

            return requestGenerator;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Every selection change re-evaluates whether Apply and Reset should be enabled.
        /// </summary>
        private void cboMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CheckButtons();
        }
        #endregion
    }
}
