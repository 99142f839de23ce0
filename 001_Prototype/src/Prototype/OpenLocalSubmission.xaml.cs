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
    public sealed partial class OpenLocalSubmission : Window
    {


        /// <summary>
        /// Set once by the constructor and read by OnOkClick and OnBrowseFileClick.
        /// </summary>
        int type = 0;


        /// <summary>
        /// Constructor
        /// </summary>
        public OpenLocalSubmission(int type)
        {
            InitializeComponent();
            this.type = type;

            if (type == 1)
            {
                Title = GlobalConstants.appTitle + StringTable.Get(-20709289);
                OkButton.Content = StringTable.Get(-20705531);
            }
            else
            {
                Title = GlobalConstants.appTitle + StringTable.Get(-20709196);

            }

            ResizeMode = ResizeMode.NoResize;
            Owner = MainWindow.Instance;
            if (MainWindow.Instance == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            LoadSettings();
        }

        #region Events

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try { FilePathTextBox.Focus(); } catch { }
        }

        private void LoadSettings()
        {
            try
            {
                UserSettings settings = new UserSettings();
                string key = settings.SubmissionFileKey;
                string lastFile = settings.GetSetting(key);
                UpdateUI(lastFile,true);

            }
            catch
            {
            }
        }

        private void UpdateUI(string filePath,bool load)
        {

            try
            {
            ParentFolderTextBox.Text = string.Empty;
            SequenceTextBox.Text = string.Empty;
                if (load) { FilePathTextBox.Text = string.Empty; }

                if (!TextOption.IsEmpty(filePath))
                {

                    // Text that does not end with the entry file name, compared in lower case, is
                    // treated as a sequence folder, and the entry file name is appended to it.
                    if (!filePath.ToLower().Trim().EndsWith(StringTable.Get(-20680725)))
                    {
                        filePath = PathOptions.Combine(filePath, StringTable.Get(-20680725));
                    }
                    if (FileSystemOptions.VerifyFileExists(filePath))
                {

                    // Example: for C:\apps\x\0003\<entry file>, the folder is C:\apps\x\0003, the
                    // sequence is 0003 and the parent is C:\apps\x.
                    string folder = PathOptions.GetFolderPath(filePath);
                    string sequence = PathOptions.GetLowestPathEntry(folder);
                    string parentFolder = PathOptions.GetFolderPath(folder);

                            // Setting the text raises OnFilePathTextChanged, which calls back into
                            // this method. Writing only when the value differs stops that loop
                            // after one extra pass.
                            if (load|| FilePathTextBox.Text != filePath)
                            {
                                FilePathTextBox.Text = filePath;
                            }
                            ParentFolderTextBox.Text = parentFolder;
                    SequenceTextBox.Text = sequence;

                            UserSettings settings = new UserSettings();
                            string key = settings.SubmissionFileKey;
                            // The expanded path including the file name is saved, so the next load
                            // points straight at the file.
                            settings.SetSetting(key, filePath);

                        }
                }

            }
            catch { }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {

            try
            {

                OkButton.IsEnabled = false;
                Cursor = Cursors.AppStarting;

                string filePath = FilePathTextBox.Text.Trim();
                string  parentFolder = ParentFolderTextBox.Text.Trim();
                string sequence = SequenceTextBox.Text.Trim();


                if (!FileSystemOptions.VerifyFileExists(filePath))
                {
                    MessageDialog.ShowInformation(StringTable.Get(-20709218));
                    FilePathTextBox.Focus();
                    return;
                }

                eCTDQuery query = new eCTDQuery();
                if (!query.Is4DigitSequence(sequence))
                {
                    MessageDialog.ShowInformation(StringTable.Get(-20705465));
                    FilePathTextBox.Focus();
                    return;
                }

                string folder = PathOptions.GetFolderPath(filePath);


                // The file check and the four-digit check above apply to both types. The region
                // lookup applies only to type 1.
                if (type == 1)
                {

                    string regionSequence, region;

                    query.GetRegionFromFolder(folder, out region, out regionSequence);
                    // A folder with no required region returns without a message, and the dialog
                    // stays open.
                    if (!CodeCatalog.ValidateRequired(region))
                    {
                        return;
                    }

                   MainWindow.Instance.OpenSpecialValidatorTab(parentFolder, sequence);
                }
                else
                {
                    MainWindow.Instance.StartRequestWithFolder(parentFolder, sequence);
                }

                DialogResult = true;

            }
            finally
            {
                Cursor = null;
                OkButton.IsEnabled = true;
            }

        }

        private void OnBrowseFileClick(object sender, RoutedEventArgs e)
        {

            UserSettings settings = new UserSettings();
            // Type 1 shares SubmissionFileKey with LoadSettings. Other types read and write the
            // application-folder setting, so a folder value there still goes through GetFolderPath
            // below.
            string key = settings.ApplicationFolderKey;

            if (type == 1)
            {
                key = settings.SubmissionFileKey;
            }

            string lastFile = settings.GetSetting(key);

            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = StringTable.Get(-20688405);
            dialog.FileName = StringTable.Get(-20680725);

            if (!TextOption.IsEmpty(lastFile))
            {
                string folder = PathOptions.GetFolderPath(lastFile);
                dialog.InitialDirectory = folder;
                // Preselects only the last path segment of the remembered value as the file name.
                dialog.FileName = PathOptions.GetLowestPathEntry(lastFile);
            }

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Saved before the fields are filled, whether or not the chosen file sits in a
                // four-digit folder. OnOkClick checks that later.
                settings.SetSetting(key, dialog.FileName);

                FilePathTextBox.Text = dialog.FileName;

                // The sequence is the name of the file's folder, and the parent folder is one
                // level above it.
                string sequenceFolder = PathOptions.GetFolderPath(dialog.FileName);
                string sequence = PathOptions.GetLowestPathEntry(sequenceFolder);
                string parentFolder = PathOptions.GetFolderPath(sequenceFolder);

                ParentFolderTextBox.Text = parentFolder;
                SequenceTextBox.Text = sequence;

            }


        }

        private void OnFilePathTextChanged(object sender, TextChangedEventArgs e)
        {
            string filePath = FilePathTextBox.Text.Trim();
            UpdateUI(filePath, false);
        }

        #endregion

    }
}
