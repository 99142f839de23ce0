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
            // A failed focus call is ignored so that loading the window does not fail.
            try { FolderTextBox.Focus(); } catch { }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {

            try
            {

                // The finally block undoes these two lines on every path, including the early
                // returns after a failed check.
                OkButton.IsEnabled = false;
                Cursor = Cursors.AppStarting;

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


                // The parent folder and sequence are passed on, not the typed folder. For a
                // submission folder the parent is one level up.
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

        private void UpdateUI(string folder ,bool load)
        {

            try
            {
            ParentFolderTextBox.Text = string.Empty;
            SequenceTextBox.Text = string.Empty;
            FolderTextBox.Tag = string.Empty;
                // Only the initial load clears the folder box. When called from
                // OnFolderTextChanged, clearing it would wipe the user's typing and raise
                // TextChanged again.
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
                        // Uses the last entry Get4DigitSequenceFolders returns. An empty list
                        // throws here, which the surrounding catch swallows, leaving the fields
                        // cleared.
                        SequenceTextBox.Text = list[list.Count - 1];

                    }
                    else if (query.IseCTDSubmissionFolder(ecfolder))
                    {
                        if (load) { FolderTextBox.Text = ecfolder; }
                        // For a submission folder the sequence is its own folder name and the
                        // parent is the containing application folder.
                        ParentFolderTextBox.Text = PathOptions.GetFolderPath(ecfolder);
                        SequenceTextBox.Text = PathOptions.GetLowestPathEntry(ecfolder);
                    }
                    else
                    {
                        // A folder that is neither an application nor a submission folder leaves
                        // the derived fields empty and is not saved as the last choice.
                        return;
                    }

                    string entryFile = PathOptions.Combine(ParentFolderTextBox.Text,SequenceTextBox.Text, StringTable.Get(-20680725));
                    FolderTextBox.Tag = entryFile;

                    UserSettings settings = new UserSettings();
                    string key = settings.ApplicationFolderKey;
                    // Runs on every text change, so each typed path that resolves to a valid
                    // folder becomes the remembered choice, not only the one confirmed with OK.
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
            // Preselects the last folder only if it still exists.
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

                    MessageDialog.ShowInformation(StringTable.Get(-20705322));
                    return;
                }

                string entryFile = PathOptions.Combine(ParentFolderTextBox.Text,SequenceTextBox.Text, StringTable.Get(-20680725));
                FolderTextBox.Tag = entryFile;
                // Saved only after the folder is recognised. The message path above returns before
                // this line.
                settings.SetSetting(key, dialog.SelectedPath);
            }


        }

        private void OnFolderTextChanged(object sender, TextChangedEventArgs e)
        {
            string application = FolderTextBox.Text.Trim();
            UpdateUI(application, false);
        }

        #endregion

    }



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
