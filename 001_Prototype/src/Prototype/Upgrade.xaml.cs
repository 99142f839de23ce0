/*
 * Downloads a set of update files in the background and then starts the external updater on them.
 * When the window raises the routed event wired to ActivateListenerEvents, a BackgroundWorker runs
 * DownloadFiles. That method creates a uniquely named folder under the temp folder, saves the
 * supported-versions XML into it, downloads each file there, and reports progress along the way.
 * The last progress report carries the folder path. OnProgressChanged then launches the updater
 * executable from the installation folder with that path and closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Prototype.Business.Model.Config;

namespace Prototype
{
    public sealed partial class Upgrade : Window
    {
        /// <summary>
        /// Holds the source of each download, read by index alongside _updateFileNames, so both
        /// lists must be the same length and in the same order.
        /// </summary>
        private List<string> _updateFilePaths = null;
        private List<string> _updateFileNames = null;
        private BackgroundWorker _fileDownloader = null;

        /// <summary>
        /// Saved into the download folder next to the updates, so the updater finds it in the same
        /// place.
        /// </summary>
        private System.Xml.XmlDocument _supportedVersions = null;

        public Upgrade(List<string> updateFilePaths, List<string> updateFileNames, System.Xml.XmlDocument supportedVersions)
        {
            this.InitializeComponent();

            this.Title = Prototype.Business.Model.Config.GlobalConstants.GetProductDescription() + LocalizationRecords.LocalizationStrings.Get("UPGRADE_WINDOW_TITLE");
            this.ResizeMode = ResizeMode.NoResize;

            this._updateFilePaths = updateFilePaths;
            this._updateFileNames = updateFileNames;
            this._supportedVersions = supportedVersions;

            this._fileDownloader = new BackgroundWorker();

            this.pbr_progress.Maximum = 100;
            this.pbr_progress.Minimum = 2;
        }

        /// <summary>
        /// Runs on the worker thread, so it reports state only through ReportProgress and never
        /// touches controls directly.
        /// </summary>
        private void DownloadFiles()
        {
            this._fileDownloader.ReportProgress(5);

            int progress = 5;
            int totalTasks = this._updateFilePaths.Count + 3;

            // Splits the bar into equal integer steps for the folder, each file and the rest. With
            // 2 files, totalTasks is 5 and the step is 20, so progress goes 5, 25, 45, 65 and then
            // 100.
            int progressSteps = 100 / totalTasks;

            // The folder name comes from this generated identifier, so each run downloads into its
            // own new folder.
            string dateString = Prototype.Business.Model.Lib.TextOption.Get34BitGUID();
            string tempPath = Prototype.Business.Model.Lib.PathOptions.Combine(Prototype.Business.Model.Config.ConfigUtil.TempFolder, dateString);

            Prototype.Business.Model.Lib.FileSystemOptions.CreateFolder(tempPath);

            progress += progressSteps;
            this._fileDownloader.ReportProgress(progress);

            this._supportedVersions.Save(Prototype.Business.Model.Lib.PathOptions.Combine(tempPath, GlobalConstants.FILENAME_SUPPORTEDVERSIONSXML));

            for (int i = 0; i < this._updateFilePaths.Count; i++)
            {
                string filePath = this._updateFilePaths[i];
                string fileName = this._updateFileNames[i];

                string fileDownloadPath = Prototype.Business.Model.Lib.PathOptions.Combine(tempPath, fileName);
                System.Net.WebClient client = new System.Net.WebClient();
                // Downloads synchronously, so a failure throws out of DoWork and reaches
                // OnWorkCompleted as e.Error.
                client.DownloadFile(filePath, fileDownloadPath);

                progress += progressSteps;
                this._fileDownloader.ReportProgress(progress);
            }

            // The folder path rides in UserState. OnProgressChanged reads it to start the updater.
            this._fileDownloader.ReportProgress(100, tempPath);
        }

        private void ActivateListenerEvents(object sender, RoutedEventArgs e)
        {
            this._fileDownloader.WorkerReportsProgress = true;
            // Handlers are attached here, not in the constructor, so the work starts only once
            // this event is raised.
            this._fileDownloader.DoWork += new DoWorkEventHandler(OnDoWork);
            this._fileDownloader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkCompleted);
            this._fileDownloader.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
            this._fileDownloader.RunWorkerAsync();
        }

        public void OnDoWork(object sender, DoWorkEventArgs e)
        {
            this.DownloadFiles();
        }

        /// <summary>
        /// Handles only failures; a successful run finishes through the 100 report in
        /// OnProgressChanged.
        /// </summary>
        public void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so the
        /// progress bar can be set directly.
        /// </summary>
        public void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progress = e.ProgressPercentage;
            this.pbr_progress.Value = progress;

            if(progress == 100)
            {
                MessageDialog.ShowInformation(LocalizationRecords.LocalizationStrings.Get("START_OUT_SERVER"));

                this.LaunchUpgrader(e.UserState.ToString());
                this.Close();
            }
        }

        private void LaunchUpgrader(string rootUpgradeFilesPath)
        {
            string binPath = Prototype.Business.Model.Config.ConfigUtil.InstallationFolder;
            string updaterFilePath = Prototype.Business.Model.Lib.PathOptions.Combine(binPath, GlobalConstants.FILENAME_UPDATEEXE);

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = updaterFilePath;
            p.StartInfo.CreateNoWindow = false;
            p.StartInfo.RedirectStandardError = false;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WorkingDirectory = binPath;

            // Wraps the path in quotes so a folder path containing spaces reaches the updater as a
            // single argument.
            rootUpgradeFilesPath = "\"" + rootUpgradeFilesPath + "\"";
            p.StartInfo.Arguments = rootUpgradeFilesPath;

            // Starts the updater without waiting for it; the window closes right after this
            // returns.
            p.Start();
        }
    }
}
