/*
 * Verifies a package file with Md5Hasher and shows the outcome as text. Browse opens a file picker
 * filtered to .zip files, starting from the last path kept in UserSettings, and saves the new
 * choice back. The two verify handlers differ only in the flag passed to verifyMd5. Both show
 * either showVerifyResult or the exception message in resultBox.
 */
using System;
using System.Windows;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgUpdateMd5Tool.xaml
    /// </summary>
    public sealed partial class DlgUpdateMd5Tool : Window
    {
        public DlgUpdateMd5Tool() : base()
        {
            this.InitializeComponent();
            this.Title = "Verify Package Tool";
            this.ResizeMode = ResizeMode.CanResize;
            this.Owner = MainWindow.Instance;
            if (MainWindow.Instance == null)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void window_loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The empty catch keeps a failure to focus the path box from escaping the Loaded
                // handler.
                this.filePathBox.Focus(); // Cursor where user can type file path
            }
            catch { }
        }

        private void btnBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            // The last chosen file is kept in user settings under Md5ZipFileKey; when present, the
            // picker opens in its folder with that file name filled in.
            UserSettings appCfg = new UserSettings();
            string subKeyPath = appCfg.Md5ZipFileKey;
            string subKeyVal = appCfg.GetSetting(subKeyPath);
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Zip files (*.zip)|*.zip";
            bool notNull = !TextOption.IsEmpty(subKeyVal);
            if (notNull)
            {
                string folder = PathOptions.GetFolderPath(subKeyVal);
                dialog.InitialDirectory = folder;
                dialog.FileName = PathOptions.GetLowestPathEntry(subKeyVal);
            }
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            // Only a confirmed choice is saved and shown; the old result text is cleared because
            // it described the previous file.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                appCfg.SetSetting(subKeyPath, dialog.FileName);
                this.filePathBox.Text = dialog.FileName;
                this.resultBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Verifies with verifyMd5's flag set to true; btnVerifyByFile_Click is the same apart from
        /// passing false.
        /// </summary>
        private void btnVerifyByZip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.resultBox.Text = string.Empty;
                this.calculateButton.IsEnabled = false;
                // The button is disabled and a busy cursor shown; the finally block restores both,
                // even after the early return for a missing file or an exception.
                this.Cursor = System.Windows.Input.Cursors.AppStarting;

                string value = this.filePathBox.Text.Trim();
                if (!FileSystemOptions.VerifyFileExists(value))
                {
                    MessageDialog.ShowInformation("Specified path does not exist.");
                    this.filePathBox.Focus();
                    return;
                }
                Md5Hasher zipMd5 = new Md5Hasher();
                zipMd5.verifyMd5(value, true);
                this.resultBox.Text = zipMd5.showVerifyResult();
            }
            catch (Exception ex)
            {
                // Any exception is reported in the result box rather than in a message dialog.
                this.resultBox.Text = "ERROR= !!!!!!!!!!!!" + Environment.NewLine + ex.Message;
            }
            finally
            {
                this.Cursor = null;
                this.calculateButton.IsEnabled = true;
            }
        }

        private void btnVerifyByFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.resultBox.Text = string.Empty;
                this.calculateButton.IsEnabled = false;
                this.Cursor = System.Windows.Input.Cursors.AppStarting;

                string value = this.filePathBox.Text.Trim();
                if (!FileSystemOptions.VerifyFileExists(value))
                {
                    MessageDialog.ShowInformation("Specified path does not exist.");
                    this.filePathBox.Focus();
                    return;
                }
                Md5Hasher zipMd5 = new Md5Hasher();
                zipMd5.verifyMd5(value, false);
                this.resultBox.Text = zipMd5.showVerifyResult();
            }
            catch (Exception ex)
            {
                this.resultBox.Text = "ERROR= !!!!!!!!!!!!" + Environment.NewLine + ex.Message;
            }
            finally
            {
                this.Cursor = null;
                this.calculateButton.IsEnabled = true;
            }
        }
    }
}
