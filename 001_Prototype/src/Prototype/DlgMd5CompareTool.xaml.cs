/*
 * Shows a resizable dialog in which the user picks a file and sees its MD5 hash. The open button
 * starts a file dialog at the last file stored in user settings and saves the new choice. The
 * compute button checks that the path exists, computes the hash through ChecksumOptions and writes
 * either the hash or an error message into the hash box.
 */
using Prototype.Business.Model.Lib;
using System;
using System.Windows;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgMd5CompareTool.xaml
    /// </summary>
    public sealed partial class DlgMd5CompareTool : Window
    {
        public DlgMd5CompareTool()
        {
            InitializeComponent();
            this.Title          = StringTable.aip(-20662189);
            this.ResizeMode     = ResizeMode.CanResize                                          ;
            // MainWindow.Instance may be null, so centring on the owner is requested only when it
            // exists.
            this.Owner          = MainWindow.Instance                                           ;
            if (MainWindow.Instance != null)
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner                  ;
        }
        private void cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void DlgMd5_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Puts the caret in the path box once the window has loaded; any exception here is
                // swallowed.
                this.FilePathBox.Focus();
            }
            catch
            {
                // fail silently
            }

        }
        private void btn_open(object sender, RoutedEventArgs e)
        {
            UserSettings            svc         = new UserSettings();
            string                  keystring   = svc.Md5CompareFileKey;
            string                  strIndex    = svc.GetSetting(keystring);

            System.Windows.Forms.OpenFileDialog   dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = StringTable.aip(-20662090);
            System.Windows.Forms.DialogResult     getdlgResult;

            // With a stored path, the dialog opens in that path's folder with its last path entry
            // as the file name.
            if (!TextOption.IsEmpty(strIndex))
            {
                string      folderpath  = PathOptions.GetFolderPath(strIndex);
                dlg.InitialDirectory = folderpath;
                dlg.FileName = PathOptions.GetLowestPathEntry(strIndex);
            }

            getdlgResult = dlg.ShowDialog();

            if (getdlgResult == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen path is saved for next time and the old hash is cleared, since it
                // belonged to the previous file.
                svc.SetSetting(keystring, dlg.FileName);
                FilePathBox.Text = dlg.FileName;
                HashBox.Text = string.Empty;
            }


        }
        private void btn_calc(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button stays disabled and the busy cursor shows while hashing. The finally
                // block restores both, including after the early return for a missing file.
                this.HashBox.Text       = string.Empty;
                this.ComputeButton.IsEnabled   = false;
                this.Cursor             = System.Windows.Input.Cursors.AppStarting;

                string                  fileName    = FilePathBox.Text.Trim();

                bool                    itExists    = FileSystemOptions.VerifyFileExists(fileName);
                if (!itExists)
                {
                    MessageDialog.ShowInformation(StringTable.aip(-20662110));
                    FilePathBox.Focus();
                    return;
                }

                ChecksumOptions     cksum   = new ChecksumOptions();
                this.HashBox.Text           = cksum.GetMD5OfFile(fileName);


            }
            catch (Exception   ex  )
            {
                // Errors go into the hash box after a fixed prefix line instead of into a message
                // box.
                HashBox.Text = StringTable.aip(-20673683) + Environment.NewLine + ex.Message;
            }
            finally
            {
                this.Cursor             = null;
                this.ComputeButton.IsEnabled   = true;
            }

        }
    }
}
