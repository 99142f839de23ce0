/*
 * Splash window that shows a countdown while a background thread prepares client files and checks
 * client/server versions, then on close either shuts the application down or opens the
 * configuration window. When started with a file-import or document-import command and an existing
 * folder, the constructor hands the folder to MainWindow and closes at once. Otherwise a
 * one-second DispatcherTimer counts down and closes the window at zero, while window_Loaded starts
 * DoWork, which sends UI work through Dispatcher.Invoke and enables the action button on success.
 * window_Closing stops an unfinished worker and opens ConfigureWindow only when validation
 * succeeded and no shutdown was requested. The config and document archives are unpacked only when
 * their MD5 differs from the one saved at the last unpack.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;


namespace Prototype
{
    public sealed partial class SplashWindow : Window
    {
        /// <summary>
        /// Runs DoWork off the UI thread; window_Closing aborts it if it has not reached the
        /// success path.
        /// </summary>
        private Thread LoadThread;

        private delegate void StatusHandler(string message);
        /// <summary>
        /// Bound to AddMessageToLog in the constructor and called from the worker only through
        /// Dispatcher.Invoke, so it runs on the UI thread.
        /// </summary>
        private StatusHandler loggedMessageEvent;

        private delegate void VoidHandler();
        /// <summary>
        /// Bound to UpdateProgress in the constructor and marshalled to the UI thread in the same
        /// way.
        /// </summary>
        private VoidHandler longActionEvent;

        /// <summary>
        /// Stays null unless the desktop edition is detected; it is passed to ConfigureWindow
        /// either way.
        /// </summary>
        private ServiceRequestHandler serviceRequestHandler = null;
        private string resultMessage = string.Empty;
        /// <summary>
        /// Set only on DoWork's success path; while it is false, window_Closing aborts the worker.
        /// </summary>
        private bool loadFinished = false;
        private bool _continueExecution = false;

        /// <summary>
        /// Static, so it outlives this instance; the constructor resets it for each new splash.
        /// </summary>
        public static Boolean IsShuttingDown = false;

        public static SplashWindow Instance = null;

        private Boolean checkCommandLineParameters(out string command, out string folder)
        {
            command = "";
            folder = null;
            Boolean retVal = false; // The importer wasn't started
            var args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so a command and a folder need at least three entries.
            if (args != null && args.Length >= 3)
            {
                command = args[1];
                folder = args[2];
                retVal = true; // The importer WAS started
            }
            return retVal;
        }

        public SplashWindow()
        {
            this.InitializeComponent();
            actionButton.IsEnabled = false;
            SplashWindow.Instance = this;
            IsShuttingDown = false;

            MainWindow.InitializeApplication();

            string command;
            string folder;
            checkCommandLineParameters(out command, out folder);
            // The import shortcut applies only when the folder taken from the third argument
            // exists.
            var folderExists = FileSystemOptions.VerifyFolderExists(folder);
            if (folderExists)
            {
                // We need to start this application only because the FILE IMPORTER was selected. So start and close!!!!!
                if (TextOption.TextEquals(command, parmStringsList.ssFileImport))
                {
                    // A file import asks MainWindow to validate on open; the document import below
                    // sets the same path without validation.
                    MainWindow.GLO_PATH_FROM_EXTERNAL_APP = folder;
                    MainWindow.ValidateOnOpen = true;
                    // Returning here skips the delegate and timer setup, so no countdown starts
                    // for an import launch.
                    this.Close();
                    return;
                }
                else if (TextOption.TextEquals(command, parmStringsList.ssDocumentFileImport))
                {
                    MainWindow.GLO_PATH_FROM_EXTERNAL_APP = folder;
                    MainWindow.ValidateOnOpen = false;
                    this.Close();
                    return;
                }
            }

            loggedMessageEvent = AddMessageToLog;
            longActionEvent = UpdateProgress;

            // Lets wait a little bit before actually starting...
            timerSplashWindow.Tick += new EventHandler(timerSplashWindow_Tick);
            timerSplashWindow.Interval = new TimeSpan(0, 0, 1);
            timerSplashWindow.Start();
            // The manual first call shows "(20s)" at once. Ticks then show 19 down to 1, and the
            // tick after that closes the window, about 20 seconds after construction.
            timerSplashWindow_Tick(null, null); // The beginning
        }

        private DispatcherTimer timerSplashWindow = new DispatcherTimer();
        private int buttonCommitSequence = 20;

        private void timerSplashWindow_Tick(object sender, EventArgs e)
        {
            // At zero the countdown behaves like a button press. Close then opens the next window only
            // if DoWork has already set _continueExecution. Otherwise the window just closes.
            if (buttonCommitSequence <= 0)
            {
                timerSplashWindow.Stop();
                CreateDefaultUser_Click(null, null);
            }
            else
            {
                // The button label is a localized word plus the remaining seconds, read before the
                // counter is decremented.
                actionButton.Content = LocalizationRecords.LocalizationStrings.Get("Words_68") + " (" + buttonCommitSequence.ToString() + "s)";
                buttonCommitSequence--;
            }
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // The worker starts only once the window is loaded, while the countdown timer is
            // already running from the constructor.
            LoadThread = new Thread(new ThreadStart(DoWork));
            LoadThread.Start();
        }

        private void DoWork()
        {
            // Dispatcher.Invoke is synchronous, so the worker waits here until the UI thread has
            // run the handler.
            this.Dispatcher.Invoke(loggedMessageEvent, LocalizationRecords.LocalizationStrings.Get("Words_16"));

            try
            {
                // The handler is attached before the validation call, so it is in place if that
                // call raises the event.
                ConfigUtil.removeMethod += new ConfigUtil.removeOldTempFilesEvent(SetClientFiles);
                ConfigUtil.ValidateClientSideFilesAndPermissions(false);
            }
            catch (Exception ex)
            {
                // The localized prefix plus the exception text becomes the message FinishWithError
                // shows before shutting down.
                resultMessage = LocalizationRecords.LocalizationStrings.Get("Words_59");
                resultMessage = resultMessage + " - Message: " + ex.Message;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(DoWorkFinishError));
                return;
            }

            if (GlobalConstants.IsDesktopEdition())
            {
                // The handler is marked as having a request in progress and a remote call made
                // before it reaches ConfigureWindow.
                serviceRequestHandler = new ServiceRequestHandler();
                serviceRequestHandler.SetRequestInProgress(true);
                serviceRequestHandler.SetRemoteCallMade(true);
                this.Dispatcher.Invoke(loggedMessageEvent, LocalizationRecords.LocalizationStrings.Get("Words_17"));
                this.Dispatcher.Invoke(longActionEvent);
            }

            this.Dispatcher.Invoke(longActionEvent);
            this.Dispatcher.Invoke(loggedMessageEvent, LocalizationRecords.LocalizationStrings.Get("Words_57"));

            // Set on the worker thread and read by window_Closing on the UI thread. If this is
            // false, no further window is ever opened from this splash.
            _continueExecution = AppState.ValidateClientServerVersions();

            if (!_continueExecution)
                this.Dispatcher.Invoke((new Action(DoWorkFinish)), new object[] { });
            else
            {
                this.Dispatcher.Invoke(longActionEvent);
                // Set before the button is enabled, so a close from then on does not abort the
                // worker.
                loadFinished = true;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(EnableActionButton));
            }
        }

        private void FinishWithError()
        {
            longActionEvent.Invoke();
            // Hiding first keeps the splash from showing behind the error dialog.
            Hide();

            // Set before Shutdown so that window_Closing, which runs as the window closes, returns
            // early and does not open the next window.
            IsShuttingDown = true;
            MessageDialog.ShowProductMessage(resultMessage);
            Application.Current.Shutdown();
        }

        private void DoWorkFinish()
        {
            // Used when version validation fails: the application shuts down without a message.
            longActionEvent.Invoke();
            Hide();

            IsShuttingDown = true;
            Application.Current.Shutdown();
        }

        private void AddMessageToLog(string message)
        {
        }

        private void UpdateProgress()
        {
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!loadFinished)
                {
                    // Abort is followed by Join so the worker has stopped before the next window
                    // is considered; any exception from either is swallowed.
                    LoadThread.Abort();
                    LoadThread.Join();
                }
            }
            catch
            {
            }

            // Shutdown paths return here, so the next window can be created only after validation
            // succeeded.
            if (IsShuttingDown)
                return;

            if (_continueExecution)
            {
                // In editions other than desktop, the handler passed here is null.
                ConfigureWindow myWindow = new ConfigureWindow(serviceRequestHandler);
                myWindow.Show();
            }
        }

        private Boolean IsAlreadyRun()
        {
            Boolean alreadyRun = false;
            Process currentProcess = Process.GetCurrentProcess();
            // The current process is included in this list, so more than one entry means another
            // instance with the same name is running.
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            if (processes != null && processes.Length > 1)
                alreadyRun = true;
            return alreadyRun;
        }

        /// <summary>
        /// Given the config and document archives of the installation, unpacks each where it is
        /// new or changed.
        /// </summary>
        private void SetClientFiles(string path, string pathDoc)
        {
            // The config archive is handled before the document archive, each against its own
            // saved hash and folder.
            SetClientFilesFromServer(path, ConfigUtil.BaseConfigFolder);
            SetClientDocumentFilesFromServer(pathDoc);
        }

        void SetClientFilesFromServer(string fileClientJson, string baseConfigFolder)
        {
            // The saved hash lives inside the config folder, so deleting that folder below also
            // removes the old hash.
            string folderNameForMD5 = PathOptions.Combine(ConfigUtil.BaseConfigFolder, GlobalConstants.MD5_CLIENT_FILE);
            FolderInstaller fileExtractor = new FolderInstaller();
            ChecksumOptions checksumOptions = new ChecksumOptions();
            string md5OfFile = checksumOptions.GetMD5OfFile(fileClientJson);
            bool doCopyFile = false; ;
            // First run: no hash file, so doCopyFile stays false and the archive is unpacked. Same
            // archive again: the hashes match, doCopyFile becomes true and nothing is touched.
            // Changed archive: the hashes differ and it is unpacked again.
            if (FileSystemOptions.VerifyFileExists(folderNameForMD5))
            {
                string oldmd5OfFile = FileSystemOptions.GetFileContents(folderNameForMD5);
                //Make sure the files differ.  If not then do not copy the files over
                bool equalFiles = TextOption.TextEquals(md5OfFile, oldmd5OfFile);
                if (equalFiles)
                {
                    doCopyFile = true;
                }
            }
            if (!doCopyFile)
            {
                FileSystemOptions.DeleteFolder(ConfigUtil.BaseConfigFolder);
                FileSystemOptions.CreateFolder(ConfigUtil.BaseConfigFolder);

                fileExtractor.ExtractZipFileSharpLib(fileClientJson, ConfigUtil.BaseConfigFolder);
                // The hash is written only after extraction; if extraction throws, the recreated
                // folder has no hash file and the next run unpacks again.
                FileSystemOptions.SaveFileContents(folderNameForMD5, md5OfFile);
            }
        }

        void SetClientDocumentFilesFromServer(string fileClientDocumentFilesJson)
        {
            // Same scheme as the config archive, with a separate hash file inside the document
            // folder.
            string folderNameForMD5 = PathOptions.Combine(ConfigUtil.BaseDocConfigFolder, GlobalConstants.MD5_FILE_DOCS);
            FolderInstaller fileExtractor = new FolderInstaller();
            ChecksumOptions checksumOptions = new ChecksumOptions();
            string md5OfFile = checksumOptions.GetMD5OfFile(fileClientDocumentFilesJson);
            bool doCopyFile = false; ;
            if (FileSystemOptions.VerifyFileExists(folderNameForMD5))
            {
                string oldmd5OfFile = FileSystemOptions.GetFileContents(folderNameForMD5);
                //Make sure the files differ.  If not then do not copy the files over
                bool equalFiles = TextOption.TextEquals(md5OfFile, oldmd5OfFile);
                if (equalFiles)
                {
                    doCopyFile = true;
                }
            }
            if (!doCopyFile)
            {
                FileSystemOptions.DeleteFolder(ConfigUtil.BaseDocConfigFolder);
                FileSystemOptions.CreateFolder(ConfigUtil.BaseDocConfigFolder);

                fileExtractor.ExtractZipFileSharpLib(fileClientDocumentFilesJson, ConfigUtil.BaseDocConfigFolder);
                FileSystemOptions.SaveFileContents(folderNameForMD5, md5OfFile);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // The size is reapplied on every activation, overriding any resize.
            this.Height = 500;
            this.Width = 750;
        }

        private void HyperlinkPreviewGoal_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = ((Hyperlink)sender);
            // Opens the link's URI as given through the shell.
            Process.Start(new ProcessStartInfo(link.NavigateUri.OriginalString));
        }

        private void CreateDefaultUser_Click(object sender, RoutedEventArgs e)
        {
            // Closing hands the decision to window_Closing, which opens the next window only if
            // validation has already succeeded.
            this.Close();
        }

        private void DoWorkFinishError()
        {
            // Runs on the UI thread through the dispatcher call in DoWork's catch block.
            FinishWithError();
        }

        private void EnableActionButton()
        {
            // Called only after loadFinished is set, so pressing the button cannot abort the
            // worker.
            actionButton.IsEnabled = true;
        }
    }
}
