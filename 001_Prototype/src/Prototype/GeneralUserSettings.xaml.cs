using System;
using System.Windows;
using System.Windows.Controls;
using System.Configuration;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    ///     Interaction logic for the general user settings window..
    /// </summary>
    public sealed partial class GeneralUserSettings : Window
    {
        #region constructor
        /// <summary>
        ///   Constructor
        /// </summary>
        public GeneralUserSettings()
        {
            InitializeComponent();

            // populate comboitems
            DocumentLauncher tl = new DocumentLauncher();
          // PopulateCombo and Save cast each item to AttributeRow, so BuildMenuItems must return
          // AttributeRow objects exposing DescForDropDownList.
          SettingsComboBox.ItemsSource = tl.BuildMenuItems();
          SettingsComboBox.DisplayMemberPath = "DescForDropDownList";

          this.Height = 145;
          this.Width = 370;

          // Both buttons start disabled. SetUpButtons enables them only once the selection differs
          // from the saved one.
          ApplyButton.IsEnabled = false;
          RevertButton.IsEnabled = false;

          // Load user settings
          Show_CurrentSettings();
        }
        #endregion

        /// <summary>
        ///    Returns value if exists for var: EndPointTransmissionTarget
        /// </summary>
        internal static string ReadSavedSetting()
        {
            // Get the target for end point TX...could be the db or an xml system
            // check config file
            string target = ConfigurationSettings.AppSettings.Get("EndPointTransmissionTarget");

            // Empty values and anything other than DATABASE or XML fall back to DATABASE, so
            // callers always get one of the two. Example: "FILE" becomes "DATABASE".
            if(TextOption.IsEmpty(target))
                target =  "DATABASE";

            if (!TextOption.TextEquals(target, "DATABASE") &&
                !TextOption.TextEquals(target, "XML"))
            {
                target = "DATABASE";
            }

            return target;
        }

        /// <summary>
        ///    Returns true if the database target is set
        /// </summary>
        internal static bool IsDefaultSetting()
        {
            string target = ReadSavedSetting();
            bool dbIsSet = TextOption.TextEquals(target,  "DATABASE");
            return dbIsSet;
        }

        /// <summary>
        ///   Display any exisiting settings.
        /// </summary>
        private void Show_CurrentSettings()
        {
          string target = ReadSavedSetting();
          PopulateCombo(SettingsComboBox, target);

          // reset button state and Tag variable, do this here only.
          SettingsComboBox.Tag = SettingsComboBox.SelectedIndex;
          // SetUpButtons does nothing while the window's Tag is null. Setting it here arms the
          // button logic only after the first load.
          this.Tag = "true";
          SetUpButtons();
        }

        /// <summary>
        ///   populates combo...
        /// </summary>
        private void PopulateCombo(ComboBox cmb, string selectValue)
        {
            // Items are matched by AttName. When nothing matches, no item is selected and the
            // baseline becomes -1.
            for (int i = 0; i < cmb.Items.Count; ++i)
            {
                AttributeRow attRep = (AttributeRow) cmb.Items[i];
                if(TextOption.TextEquals(attRep.AttName, selectValue))
                {
                    cmb.SelectedIndex = i;
                    cmb.Tag = i;
                    return;
                }
            }
            cmb.SelectedIndex = -1;
            cmb.Tag = -1;
        }

        /// <summary>
        ///    Combo selecteion on has changed
        /// </summary>
        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetUpButtons();
        }

        /// <summary>
        ///    Save button click
        /// </summary>
        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AttributeRow data = (AttributeRow) SettingsComboBox.SelectedItem;
                // The item's AttKey is what gets stored. With no selection the cast yields null,
                // and the resulting exception is shown in the error box.
                SettingsStore.SetUserVariable("EndPointTransmissionTarget", data.AttKey);
                // Reloading moves the baseline to the saved value, which disables Apply and Revert
                // again.
                Show_CurrentSettings();
            }
            catch (Exception _E)
            {
                MessageDialog.ShowError("Error saving changes. Contact support" +
                  "\n\n"+ _E.Message);
            }
        }

        /// <summary>
        ///    Close button clicked...
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        ///    Set button touple state
        /// </summary>
        private void SetUpButtons()
        {
            try
            {
                if(Tag != null)
                {
                    bool state = true;           // is button enabled or disabled

                    // The buttons are enabled only when the selection differs from the baseline.
                    // Example: baseline 0 and selection 1 enables both; selecting 0 again disables
                    // them.
                    bool ansA = (SettingsComboBox.SelectedIndex ==
                      int.Parse(SettingsComboBox.Tag.ToString()));

                    state = state && ansA;

                    if(ApplyButton != null)
                    {
                        ApplyButton.IsEnabled = !state;
                        RevertButton.IsEnabled = !state;
                    }
                }
            }
            catch
            {
                // If the baseline cannot be parsed, both buttons are left enabled.
                if(ApplyButton != null) ApplyButton.IsEnabled = true;
                if(RevertButton != null) RevertButton.IsEnabled = true;
            }
        }

        /// <summary>
        ///    Reset button clicked..
        /// </summary>
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Revert restores the baseline index. A failure here is ignored and the selection
                // stays as it is.
                SettingsComboBox.SelectedIndex
                  = int.Parse(SettingsComboBox.Tag.ToString());
                SetUpButtons();
            }
            catch{}
        }
    }
}
