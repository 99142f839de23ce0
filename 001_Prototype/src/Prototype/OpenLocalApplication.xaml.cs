/*
 * Lets the user pick a local folder, works out an application folder and a four-digit sequence
 * from it, and passes them to the main window to start a request. The constructor sets up the
 * window and calls LoadSettings, which reads the last saved folder from UserSettings and hands it
 * to UpdateUI. Typing in FolderTextBox also runs UpdateUI, while OnBrowseClick fills the same
 * three fields from a folder browser. Both paths recognise either an application folder or a
 * submission folder, store a combined entry-file path in FolderTextBox.Tag, and save the folder
 * back to settings. OK checks the folder and sequence before calling MainWindow.Instance.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Service Window
    /// </summary>
    public sealed partial class OpenLocalApplication : Window
    {


        /// <summary>
        /// Constructor
        /// </summary>
        public OpenLocalApplication()
        {
            InitializeComponent();
            Title = GlobalConstants.appTitle + StringTable.Get(-20705480);
            OkButton.Content = StringTable.Get(-20705531);
            ResizeMode = ResizeMode.NoResize;
            // Owner is assigned from the main window singleton first, and the startup location is
            // changed only when that instance is null.
            Owner = MainWindow.Instance;
            if (MainWindow.Instance == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // LoadSettings runs after InitializeComponent so the text boxes exist when UpdateUI
            // writes to them.
            LoadSettings();
        }

        #region Events

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Any failure to set focus is ignored, so it cannot stop the dialog from loading.
            try { FolderTextBox.Focus(); } catch { }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {

            try
            {

                // The button stays disabled and the cursor changed during the checks, and the
                // finally block restores both on every exit, including the early returns.
                OkButton.IsEnabled = false;
                Cursor = Cursors.AppStarting;

                // FolderTextBox holds the folder the user chose, ParentFolderTextBox the derived
                // application folder, and SequenceTextBox the derived sequence name.
                string ecfolder = FolderTextBox.Text.Trim();
                string  application = ParentFolderTextBox.Text.Trim();
                string dcversion = SequenceTextBox.Text.Trim();

                if (!FileSystemOptions.VerifyFolderExists(ecfolder))
                {
                    MessageDialog.ShowInformation(StringTable.Get(-20705528));
                    FolderTextBox.Focus();
                    return;
                }

                eCTDQuery query = new eCTDQuery();

                if (!query.Is4DigitSequence(dcversion))
                {
                    MessageDialog.ShowInformation(StringTable.Get(-20705465));
                    FolderTextBox.Focus();
                    return;
                }


                // The parent folder and sequence are passed on, not the typed folder, and setting
                // DialogResult to true then closes the modal dialog.
                MainWindow.Instance.StartRequestWithFolder(application, dcversion);
                DialogResult = true;

            }
            finally
            {
                Cursor = null;
                OkButton.IsEnabled = true;
            }

        }

        private void LoadSettings()
        {
            try
            {
                UserSettings settings = new UserSettings();
                string key = settings.ApplicationFolderKey;
                string lastFolder = settings.GetSetting(key);

                UpdateUI(lastFolder, true);

            }
            catch
            {
            }
        }

        /// <summary>
        /// The load flag controls whether FolderTextBox itself is rewritten. The text-changed
        /// handler passes false, so the user's typing is kept while the derived fields are
        /// recomputed.
        /// </summary>
        private void UpdateUI(string folder ,bool load)
        {

            try
            {
            // The derived fields are cleared first, so a missing or unrecognised folder leaves
            // them empty instead of showing values from an earlier folder.
            ParentFolderTextBox.Text = string.Empty;
            SequenceTextBox.Text = string.Empty;
            FolderTextBox.Tag = string.Empty;
                if (load) { FolderTextBox.Text = string.Empty; }

            if (!TextOption.IsEmpty(folder))
            {
                if (FileSystemOptions.VerifyFolderExists(folder))
                {

                    string ecfolder = folder;
                    eCTDQuery query = new eCTDQuery();
                    if (query.IseCTDAppFolder(ecfolder))
                    {
                        if (load) { FolderTextBox.Text = ecfolder; }
                        ParentFolderTextBox.Text = ecfolder;
                        var list = query.Get4DigitSequenceFolders(ecfolder);
                        // For an application folder, the last entry returned by
                        // Get4DigitSequenceFolders becomes the sequence.
                        SequenceTextBox.Text = list[list.Count - 1];

                    }
                    else if (query.IseCTDSubmissionFolder(ecfolder))
                    {
                        if (load) { FolderTextBox.Text = ecfolder; }
                        // A submission folder is split into its folder path and its lowest path
                        // entry, which become the parent and sequence fields.
                        ParentFolderTextBox.Text = PathOptions.GetFolderPath(ecfolder);
                        SequenceTextBox.Text = PathOptions.GetLowestPathEntry(ecfolder);
                    }
                    else
                    {
                        // An existing folder of neither kind returns here, so Tag stays empty and
                        // nothing is saved to settings.
                        return;
                    }

                    // The entry-file path is built from the parent, the sequence and a file name
                    // from the string table, and it is kept in Tag rather than shown.
                    string entryFile = PathOptions.Combine(ParentFolderTextBox.Text,SequenceTextBox.Text, StringTable.Get(-20680725));
                    FolderTextBox.Tag = entryFile;

                    UserSettings settings = new UserSettings();
                    string key = settings.ApplicationFolderKey;
                    // Only folders that passed recognition reach this point, so the next
                    // LoadSettings starts from one of them.
                    settings.SetSetting(key, ecfolder);

                }
            }

            }
            catch { }
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            UserSettings settings = new UserSettings();
            string key = settings.ApplicationFolderKey;
            string lastFolder = settings.GetSetting(key);

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = StringTable.Get(-20705361);
            // Browsing starts in the last saved folder only when that folder still exists on disk.
            if (!TextOption.IsEmpty(lastFolder))
            {
                if (FileSystemOptions.VerifyFolderExists(lastFolder))
                {
                    dialog.SelectedPath = lastFolder;
                }
            }

                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ParentFolderTextBox.Text = string.Empty;
                SequenceTextBox.Text = string.Empty;
                FolderTextBox.Text = string.Empty;

                string selectedFolder = dialog.SelectedPath;
                eCTDQuery query = new eCTDQuery();
                
                if (query.IseCTDAppFolder(selectedFolder))
                {
                    FolderTextBox.Text = selectedFolder;
                    ParentFolderTextBox.Text = selectedFolder;
                    var list = query.Get4DigitSequenceFolders(selectedFolder);
                    // An application folder with no sequence subfolders leaves the sequence field
                    // empty.
                    SequenceTextBox.Text = list.Count > 0 ? list[list.Count - 1] : string.Empty;
                }
                else if (query.IseCTDSubmissionFolder(selectedFolder))
                {
                    FolderTextBox.Text = selectedFolder;
                    ParentFolderTextBox.Text = PathOptions.GetFolderPath(selectedFolder);
                    SequenceTextBox.Text = PathOptions.GetLowestPathEntry(selectedFolder);
                }
                else
                {

                    // An unrecognised folder shows a message and returns after the fields were
                    // cleared, so the dialog stays blank and the setting is unchanged.
                    MessageDialog.ShowInformation(StringTable.Get(-20705322));
                    return;
                }

                string entryFile = PathOptions.Combine(ParentFolderTextBox.Text,SequenceTextBox.Text, StringTable.Get(-20680725));
                FolderTextBox.Tag = entryFile;
                // Setting FolderTextBox.Text above also raises OnFolderTextChanged, which runs
                // UpdateUI on the same folder. This line then saves the browsed path again.
                settings.SetSetting(key, dialog.SelectedPath);
            }


        }

        private void OnFolderTextChanged(object sender, TextChangedEventArgs e)
        {
            string application = FolderTextBox.Text.Trim();
            // Passing false keeps the text being edited, while the derived fields and Tag follow
            // each change.
            UpdateUI(application, false);
        }

        #endregion

    }
}
