/*
 * Runs the main WPF window. It sets process-wide startup state, shows menus and toolbars by
 * edition, and manages workspace tabs. Each tab's Tag holds an MdLinkedSubmission (mode, keys,
 * paths) and its Content holds the matching workspace control. Viewer and publisher tabs load
 * through the bgwLoadSeqNavi worker, which queries the service or, for an empty application ID,
 * builds the response locally. It reports the response at progress 99 so the tab is built on the
 * UI thread. Validator tabs load synchronously. Each tab this window creates enters the strip
 * through ActivateNewTab, and selection changes keep status fields and toolbars matched to the
 * selected tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Controller;
using Prototype.Business.CV;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;
using Prototype.Business.Val;
using System.ComponentModel;
using System.Windows.Input;
using System.Net;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        #region "Global Variables"

        /// <summary>
        /// When true, Window_Closing lets the window close without asking the user for
        /// confirmation.
        /// </summary>
        public bool SkipCloseConfirm = false;
        /// <summary>
        /// Static size shared by all code in the process; it starts at 800 by 600, and
        /// Window_SizeChanged overwrites both values with the actual size whenever the size changes
        /// while the window is maximized.
        /// </summary>
        public static double RestoreWidth = 800;
        public static double RestoreHeight = 600;
        bool bIsClose = false;
        /// <summary>
        /// Loads viewer and publisher tabs off the UI thread. It is created in
        /// LoadSequenceNavigatorAsync during construction, so the request methods can use it
        /// without a null check. Only one request runs at a time: callers check IsBusy and drop a
        /// new request rather than queue it.
        /// </summary>
        BackgroundWorker bgwLoadSeqNavi;
        /// <summary>
        /// Session worker whose DoWork handler is empty, so after LoadSequenceNavigatorAsync starts
        /// it, it completes at once; SubThreadSessionRefreshDisposed cancels it.
        /// </summary>
        BackgroundWorker bgwRefreshSession;
        /// <summary>
        /// Worker wired to RunProgressSimulation, reporting to the empty OnProgressUpdated handler.
        /// </summary>
        BackgroundWorker bgwMailCount;
        /// <summary>
        /// Path of the local message document, resolved once in RestorePrototypeState without
        /// creating the file; every message method checks that a file exists here before touching
        /// it.
        /// </summary>
        string sLocalMessageDocumentPath = string.Empty;
        DateTime? dtLocalMessageDocument = null;

        #endregion

        #region "Constructor / De-structor Methods"

        public MainWindow()
        {
            // Must run first so the named menu items, toolbars and the tab strip exist before
            // RestorePrototypeState changes their state.
            InitializeComponent();
            // Published before the rest of startup so any code that reaches the window through
            // MainWindow.Instance finds this one.
            Instance = this;
            // WorkspaceTabs_SelectionChanged casts the strip's Tag to string as the previous
            // submission key, so it is seeded with an empty string before any tab is selected.
            WorkspaceTabs.Tag = string.Empty;
            // Sets the protocols ServicePointManager allows for HTTPS connections across the whole
            // process, limiting them to TLS 1.1 and 1.2 before any service request is sent.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Also creates the background workers, so it must run before StartViewerRequest or any
            // other request method can be called.
            RestorePrototypeState();
            AppBootstrapper.LoadApplicationPaths();
        }

        #endregion

        #region "Public Accessors"

        /// <summary>
        /// Single window reference assigned in the constructor; static code and other windows reach
        /// this window through it.
        /// </summary>
        public static MainWindow Instance = null;
        /// <summary>
        /// Path to a sequence folder handed in from outside the window;
        /// OpenFsFolderAsSubythodmission consumes it on the next activation and clears it.
        /// </summary>
        internal static string GLO_PATH_FROM_EXTERNAL_APP { get; set; }
        /// <summary>
        /// Chooses how the external folder is opened: true loads it as a viewer tab through the
        /// worker, false opens it as a special validator tab.
        /// </summary>
        internal static bool ValidateOnOpen { get; set; }

        #endregion

        #region "Private Accessors"

        /// <summary>
        /// Called on every activation. Nothing happens unless the external path is non-empty, names
        /// an existing folder, and its lowest entry passes eCTDQuery's four-digit sequence check.
        /// The path is then split by PathOptions into a folder part and that lowest entry, which
        /// are passed on as the application folder and the sequence number.
        /// </summary>
        private void OpenFsFolderAsSubythodmission()
        {
            try
            {
                string filePath = GLO_PATH_FROM_EXTERNAL_APP;
                if (TextOption.IsEmpty(filePath)) return;
                if (!FileSystemOptions.VerifyFolderExists(filePath)) return;
                string folder = PathOptions.GetFolderPath(filePath);
                string lowestSubFolderName = PathOptions.GetLowestPathEntry(filePath);
                eCTDQuery query = new eCTDQuery();
                if (!query.Is4DigitSequence(lowestSubFolderName)) return;

                if (ValidateOnOpen)
                {
                    Instance.StartRequestWithFolder(folder, lowestSubFolderName);
                }
                else
                {
                    Instance.OpenSpecialValidatorTab(folder, lowestSubFolderName);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared in finally, so a path is handled at most once whether opening succeeded,
                // returned early or threw; the empty catch above discards any exception.
                GLO_PATH_FROM_EXTERNAL_APP = null;
            }
        }

        #endregion

        #region "Interface Methods"

        /// <summary>
        /// Static startup step that needs no window. It sets the date and time formats and records
        /// the installation executable path as the base directory joined with REL_PATH_EXECUTABLE.
        /// In the server edition only, it passes the trimmed ALLOWEDIP app setting to
        /// ServiceRequestHandler.SetServiceUrl; when that setting is absent the service URL is not
        /// set here.
        /// </summary>
        public static void InitializeApplication()
        {
            AppState.SetDateTimeFormats();
            string resultPath = AppDomain.CurrentDomain.BaseDirectory;
            resultPath = PathOptions.Combine(resultPath, GlobalConstants.REL_PATH_EXECUTABLE);
            ConfigUtil.SetInstallationExecutablePath(resultPath, false);
            if (GlobalConstants.IsServerEdition())
            {
                if (System.Configuration.ConfigurationManager.AppSettings["ALLOWEDIP"] != null)
                {
                    string sAllowedIP = System.Configuration.ConfigurationManager.AppSettings["ALLOWEDIP"] ?? string.Empty;
                    ServiceRequestHandler.SetServiceUrl(sAllowedIP.Trim());
                }
            }
        }

        /// <summary>
        /// Always returns true, so the early return in RestorePrototypeState is never taken.
        /// </summary>
        private bool fp_FrameworkCheck()
        {
            bool bResult = true;
            return bResult;
        }

        #endregion

        #region "Class Private Methods"

        /// <summary>
        /// Runs once from the constructor: sets the title from the product description, applies the
        /// menu layout through LogoutPrototype, resolves the local message path, then creates the
        /// background workers and starts the session worker.
        /// </summary>
        private void RestorePrototypeState()
        {
            this.Title = GlobalConstants.GetProductDescription();
            if (!fp_FrameworkCheck()) return;
            LogoutPrototype();
            LocalMessage oLocalMessage = new LocalMessage();
            // Only the path is stored; the file may not exist yet, which is why each message
            // method checks for it on every call.
            sLocalMessageDocumentPath = oLocalMessage.GetLocalMessageDocumentPathNoCreate();
            LoadSequenceNavigatorAsync();
        }

        private void WorkspaceTabs_Unloaded(object objSender, RoutedEventArgs eRoutedEvent)
        {
        }

        #endregion

        #region "WPF Event Handling"

        /// <summary>
        /// The button handlers below only forward to the matching cm_ handlers, so a menu item and
        /// its button share one code path.
        /// </summary>
        private void cm_OpenLocalAppButton(object sender, RoutedEventArgs e)
        {
            cm_OpenLocalAppWindow(sender, e);
        }

        private void cm_OpenLocalSubmissionButton(object sender, RoutedEventArgs e)
        {
            cm_OpenLocalSubmission(sender, e);
        }

        private void cm_HelpButton(object sender, RoutedEventArgs e)
        {
            cm_OpenHelpFile(sender, e);
        }

        private void cm_ExitButton(object sender, RoutedEventArgs e)
        {
            cm_HideMainForm(sender, e);
        }

        private void cm_AboutButton(object sender, RoutedEventArgs e)
        {
            cm_ShowAbout(sender, e);
        }

        private void cm_OpenLocalAppWindow(object sender, RoutedEventArgs e)
        {
            OpenLocalApplication eForm = new OpenLocalApplication();
            eForm.ShowDialog();
        }

        private void cm_OpenLocalSubmission(object sender, RoutedEventArgs e)
        {
            OpenLocalSubmission eForm = new OpenLocalSubmission(1);
            eForm.ShowDialog();
            // Runs after the modal dialog closes and selects the last tab, which is where
            // ActivateNewTab appends new tabs; with an empty strip the index becomes -1 and the
            // selection is cleared.
            WorkspaceTabs.SelectedIndex = WorkspaceTabs.Items.Count - 1;
        }

        private void cm_HideMainForm(object sender, RoutedEventArgs e)
        {
            // Close raises Window_Closing, so exiting still asks for confirmation unless
            // SkipCloseConfirm is set.
            Close();
        }

        private void cm_OpenHelpFile(object sender, RoutedEventArgs e)
        {
            // Opens the configured help file through DocumentLauncher, passing the help dialog
            // title.
            string sHelpFile = ConfigUtil.GetHelpFilePath();
            DocumentLauncher oUtility = new DocumentLauncher();
            oUtility.OpenFile(sHelpFile, UITerminology.HELP_DIALOG_TITLE);
        }

        private void cm_ShowAbout(object sender, RoutedEventArgs e)
        {
            AboutWindow oDlg = new AboutWindow();
            oDlg.ShowDialog();
        }

        private void cm_ViewAdminInfo(object sender, RoutedEventArgs e)
        {
            ViewAdminInfo();
        }

        private void cm_ViewStatistics(object sender, RoutedEventArgs e)
        {
            ViewStatistics();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Answering no cancels the close and leaves the window open; answering yes lets it
            // proceed.
            if (SkipCloseConfirm) return;
            string sMsg = UITerminology.MSGPROMPT_ON_WINDOW_CLOSE;
            bool bResult = MessageDialog.ConfirmYesNo(sMsg);
            if (!bResult)
            {
                bIsClose = false;
                e.Cancel = true;
            }
        }

        private void LogoutPrototype()
        {
            // Everything is hidden or disabled first, so the branches below only need to reveal
            // items; ManageMainMenuForViewer is empty, so in the server edition the items stay
            // hidden.
            ManageVisibilityMainMenuOptions();
            // The server edition uses the viewer layout; otherwise the standalone layout is used
            // unless OverrideSession is true.
            bool bIsServerEdition = GlobalConstants.IsServerEdition();
            if (bIsServerEdition)
            {
                ManageMainMenuForViewer();
            }
            else
            {
                bool bIsOverrideSession = ActiveSession.Instance.Session.OverrideSession;
                if (!bIsOverrideSession)
                {
                    ManageMainMenuForStandalone();
                }
            }
        }

        /// <summary>
        /// Hide all main menu items
        /// </summary>
        private void ManageVisibilityMainMenuOptions()
        {
            // Disables the submission and validator groups and hides the file, logout and admin
            // items, leaving a bare menu until a layout method reveals them.
            SetPopulateToolBarReadOnly(false);
            SetPopulateToolBarValidator(false);
            MenuOpenLocalApplication.Visibility = Visibility.Collapsed;
            MenuOpenLocalSubmission.Visibility = Visibility.Collapsed;
            FileMenuSeparator.Visibility = Visibility.Collapsed;
            ButtonLogout.Visibility = Visibility.Collapsed;
            ButtonOpenSubmission.Visibility = Visibility.Collapsed;
            AdminToolBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Manage main menu items for an override session
        /// </summary>
        private void ManageMainMenuForViewer()
        {
        }

        /// <summary>
        /// Manage main menu items for a standalone client
        /// </summary>
        private void ManageMainMenuForStandalone()
        {
            // Reveals the standalone items; the submission and validator groups stay disabled
            // until a matching tab is selected.
            AdminToolBar.Visibility = Visibility.Visible;
            MenuOpenLocalApplication.Visibility = Visibility.Visible;
            MenuOpenLocalSubmission.Visibility = Visibility.Visible;
            FileMenuSeparator.Visibility = Visibility.Visible;
            ButtonLogout.Visibility = Visibility.Visible;
            ButtonOpenSubmission.Visibility = Visibility.Visible;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs eWin)
        {
            try
            {
                // Only the maximized size is recorded; resizing in the normal state leaves the
                // static values unchanged.
                if (WindowState == WindowState.Maximized)
                {
                    RestoreWidth = this.ActualWidth;
                    RestoreHeight = this.ActualHeight;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enable or disable the submission menu and toolbar
        /// </summary>
        /// <param name="bEnabled"></param>
        private void SetPopulateToolBarReadOnly(bool bEnabled)
        {
            // Viewer actions share this group, and UpdateWorkspaceDetails enables it only when the
            // selected tab is a viewer tab.
            MenuRequestSubmission.IsEnabled = bEnabled;
            MenuViewAdminInfo.IsEnabled = bEnabled;
            MenuViewStatistics.IsEnabled = bEnabled;
            MenuPendingFeatureA.IsEnabled = bEnabled;
            MenuPendingFeatureB.IsEnabled = bEnabled;
            MenuPendingFeatureC.IsEnabled = bEnabled;
            SubmissionToolBar.IsEnabled = bEnabled;
        }

        /// <summary>
        /// Enable or disable the validator menu and toolbar
        /// </summary>
        /// <param name="bEnabled"></param>
        private void SetPopulateToolBarValidator(bool bEnabled)
        {
            // Enabled by UpdateWorkspaceDetails only for validator tabs;
            // SetValidatorActionsEnabled can later switch step two on its own.
            MenuValidatorFinish.IsEnabled = bEnabled;
            MenuValidatorStepOne.IsEnabled = bEnabled;
            MenuValidateSubmission.IsEnabled = bEnabled;
            MenuValidatorStepTwo.IsEnabled = bEnabled;
            ValidatorToolBar.IsEnabled = bEnabled;
        }

        #endregion

        #region "ae Interface Call"

        /// <summary>
        /// Finds the viewer workspace of the same sequence as the selected validator tab
        /// </summary>
        public UCtrViewerWorkspace FindViewerWorkspace()
        {
            // Both casts below run unchecked, so a tab must be selected and its Tag must be an
            // MdLinkedSubmission. The method returns null when the selected tab is not a validator
            // or no other viewer tab shares its FolderPathSequence; otherwise it returns the first
            // match in tab order.
            UCtrViewerWorkspace tabViewerWorkspace = null;
            HostContainer selectedTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)selectedTabItem.Tag;
            if (mdLinkedSubmission.IsValidator())
            {
                for (int iIndex = 0; iIndex < WorkspaceTabs.Items.Count; iIndex++)
                {
                    HostContainer oTabItem = (HostContainer)WorkspaceTabs.Items[iIndex];
                    // The selected tab is skipped so it is compared only against other tabs.
                    if (selectedTabItem.Equals(oTabItem))
                        continue;
                    MdLinkedSubmission item = (MdLinkedSubmission)oTabItem.Tag;
                    if (item.IsViewer())
                    {
                        if (TextOption.TextEquals(mdLinkedSubmission.FolderPathSequence, item.FolderPathSequence))
                        {
                            // Cast without a check, relying on viewer-mode tabs holding a
                            // UCtrViewerWorkspace, as OnSubmissionReportProgress builds them.
                            tabViewerWorkspace = (UCtrViewerWorkspace)oTabItem.Content;
                            break;
                        }
                    }
                }
            }
            return tabViewerWorkspace;
        }

        #endregion

        #region "WPF Events Interface Handling"

        /// <summary>
        /// Opens a submission in a new tab that is based on existing application information
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="subFolder"></param>
        public void StartViewerRequest(string appID, string subFolder)
        {
            // Builds an Operation module sequence-navigator request; with a non-empty appID the
            // worker sends it to the service.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Operation, PrototypeAction.Get, TerminologyCommon.REQ_SEQ_NAVIGATOR);
            request.AddItem(FldHdr.FLD_APP_ID, appID);
            request.AddItem(FldHdr.FLD_SEQ_NO, subFolder);
            // The request is built before this check and discarded if the worker is already
            // running.
            if (bgwLoadSeqNavi.IsBusy) return;
            // The busy cursor stays until OnSubmissionReportProgress handles the response at stage
            // 99.
            this.Cursor = Cursors.AppStarting;
            bgwLoadSeqNavi.RunWorkerAsync(request);
        }

        /// <summary>
        /// Opens a local submission in a new tab that is external to the repository
        /// </summary>
        /// <param name="appFolderPath"></param>
        /// <param name="subFolder"></param>
        public void StartRequestWithFolder(string appFolderPath, string subFolder)
        {
            // The empty application ID makes OnSubmissionDoWork load the submission from the given
            // folder path instead of calling the service.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Operation, PrototypeAction.Get, TerminologyCommon.REQ_SEQ_NAVIGATOR);
            request.AddItem(FldHdr.FLD_APP_ID, string.Empty);
            request.AddItem(FldHdr.FLD_PATH, appFolderPath);
            request.AddItem(FldHdr.FLD_SEQ_NO, subFolder);
            if (bgwLoadSeqNavi.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            bgwLoadSeqNavi.RunWorkerAsync(request);
        }

        /// <summary>
        /// Opens a submission of an application in a new validator tab
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="subFolder"></param>
        public void OpenValidatorTab(string appID, string subFolder)
        {
            // Runs on the UI thread and blocks until the Validator module responds; a failed
            // response opens nothing and shows no message here.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Get, TerminologyCommon.REQ_VALIDATE);
            request.AddItem(FldHdr.FLD_APP_ID, appID);
            request.AddItem(FldHdr.FLD_SEQ_NO, subFolder);
            ServiceRequestHandler oClient = new ServiceRequestHandler();
            ResponseReader responseReader = oClient.SendRequest(request, true);
            if (responseReader.IsSuccess)
            {
                MdLinkedSubmission mdLinkedSubmission = new MdLinkedSubmission(MdLinkedSubmission.ModeValidator, responseReader);
                HostContainer oTabItem = new HostContainer();
                oTabItem.Tag = mdLinkedSubmission;
                // Title is the validator prefix, the application name, the SPACEEQUALSPACE
                // separator, the sequence number and a closing bracket.
                oTabItem.Title = UITerminology.TITLE_PROTOTYPE_VALIDATOR + mdLinkedSubmission.AppName + TerminologyUI.SPACEEQUALSPACE + mdLinkedSubmission.SubNumber + TerminologyUI.CLOSEROUNDBRACKET;
                UCtrValidatorWorkspace ctvValidationWindow = new UCtrValidatorWorkspace();
                oTabItem.Content = ctvValidationWindow;
                // The workspace is placed in the tab before it loads the submission, and
                // ActivateNewTab then adds and selects the finished tab.
                ctvValidationWindow.LoadSubmission(mdLinkedSubmission, responseReader);
                ActivateNewTab(oTabItem);
            }
        }

        /// <summary>
        /// Opens a local submission in a new tab that is based on local information
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="subNumber"></param>
        public void OpenSpecialValidatorTab(string folderPath, string subNumber)
        {
            // Handles the same validate request in-process. The request is serialised to XML and
            // read back as a RequestReader, and SpecialValidatorCtr.GetValToc fills that reader's
            // Response. Its XML becomes the ResponseReader checked below, so no service call is
            // made.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Get, TerminologyCommon.REQ_VALIDATE);
            request.AddItem(FldHdr.FLD_APP_ID, string.Empty);
            request.AddItem(FldHdr.FLD_PATH, folderPath);
            request.AddItem(FldHdr.FLD_SEQ_NO, subNumber);
            string sRequest = request.GetRequestXML();
            RequestReader requestReader = new RequestReader(sRequest);
            SpecialValidatorCtr ctrSpecialValidator = new SpecialValidatorCtr();
            ctrSpecialValidator.GetValToc(requestReader);
            string sResponse = requestReader.Response.GetResponseXML();
            ResponseReader responseReader = new ResponseReader(sResponse);
            if (responseReader.IsSuccess)
            {
                MdLinkedSubmission mdLinkedSubmission = new MdLinkedSubmission(MdLinkedSubmission.ModeValidator, responseReader);
                HostContainer oTabItem = new HostContainer();
                oTabItem.Tag = mdLinkedSubmission;
                // Uses AppFolderName where OpenValidatorTab uses AppName, since this submission
                // comes from a local folder.
                oTabItem.Title = UITerminology.TITLE_PROTOTYPE_VALIDATOR + mdLinkedSubmission.AppFolderName + TerminologyUI.SPACEEQUALSPACE + mdLinkedSubmission.SubNumber + TerminologyUI.CLOSEROUNDBRACKET;
                UCtrValidatorWorkspace ctlValidationWindow = new UCtrValidatorWorkspace();
                oTabItem.Content = ctlValidationWindow;
                ctlValidationWindow.LoadSubmission(mdLinkedSubmission, responseReader);
                ActivateNewTab(oTabItem);
                // By this point the new tab is in the strip and selected, so the dialog belongs to
                // the visible workspace.
                ctlValidationWindow.OpenNewValidationDialog();
            }
            else
            {
                // Unlike OpenValidatorTab, a failed response here is shown to the user through
                // ShowResponseError.
                ServiceRequestHandler oClient = new ServiceRequestHandler();
                oClient.ShowResponseError(responseReader);
            }
        }

        /// <summary>
        /// Requests the submission of an application sequence
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="subFolder"></param>
        public void StartPublisherRequest(string appID, string subFolder)
        {
            // Uses the Admin module and the application-submission request;
            // OnSubmissionReportProgress treats any response whose module attribute is not
            // Operation as publisher mode.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.Get, TerminologyCommon.REQ_APP_SUBMISSION);
            request.AddItem(FldHdr.FLD_APP_ID, appID);
            request.AddItem(FldHdr.FLD_SEQ_NO, subFolder);
            if (bgwLoadSeqNavi.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            bgwLoadSeqNavi.RunWorkerAsync(request);
        }

        internal void SelectTab(object oTab)
        {
            // Setting SelectedItem raises WorkspaceTabs_SelectionChanged, which updates the status
            // fields and toolbars for that tab.
            WorkspaceTabs.SelectedItem = oTab;
        }

        /// <summary>
        /// Adds a tab, replacing the tab of the same submission and the oldest tabs of the same mode
        /// </summary>
        /// <param name="oNewTab"></param>
        private void ActivateNewTab(HostContainer oNewTab)
        {
            List<HostContainer> tabsToRemove = new List<HostContainer>();
            MdLinkedSubmission mdNewSubmission = (MdLinkedSubmission)oNewTab.Tag;
            List<HostContainer> tabsSameMode = new List<HostContainer>();
            // In one pass over the strip, tabs with no submission or with the same Key as the new
            // tab are marked for removal, and other tabs of the same Mode are collected in strip
            // order, oldest first.
            for (int iIndex = 0; iIndex < WorkspaceTabs.Items.Count; iIndex++)
            {
                HostContainer oTabItem = (HostContainer)WorkspaceTabs.Items[iIndex];
                MdLinkedSubmission mdExisting = (MdLinkedSubmission)oTabItem.Tag;
                if (mdExisting == null)
                {
                    tabsToRemove.Add(oTabItem);
                }
                else if (TextOption.TextEquals(mdNewSubmission.Key, mdExisting.Key))
                {
                    tabsToRemove.Add(oTabItem);
                }
                else if (TextOption.TextEquals(mdNewSubmission.Mode, mdExisting.Mode))
                {
                    tabsSameMode.Add(oTabItem);
                }
            }
            // Removal waits until the scan ends, so the loop above never indexes a strip that is
            // shrinking.
            for (int iIndex = 0; iIndex < tabsToRemove.Count; iIndex++)
            {
                WorkspaceTabs.Items.Remove(tabsToRemove[iIndex]);
            }
            tabsToRemove.Clear();
            int iMaxTabsPerMode = 2;
            // Keeps at most two tabs per mode, counting the new one. For example, with three
            // same-mode tabs left, iExcess is 3 - 2 + 1 = 2, so the two leftmost are removed and
            // one remains beside the new tab. With one or none left, iExcess is 0 or -1 and
            // nothing is removed.
            int iExcess = tabsSameMode.Count - iMaxTabsPerMode + 1;
            for (int iIndex = 0; iIndex < iExcess; iIndex++)
            {
                WorkspaceTabs.Items.Remove(tabsSameMode[iIndex]);
            }
            // Appended at the end and selected, which raises WorkspaceTabs_SelectionChanged and so
            // refreshes the status fields and toolbars.
            WorkspaceTabs.Items.Add(oNewTab);
            WorkspaceTabs.SelectedItem = oNewTab;
            oNewTab.Focus();
        }

        private void WorkspaceTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The strip's Tag holds the key of the previously selected submission; it was seeded
            // as an empty string in the constructor.
            string sPreviousKey = (string)WorkspaceTabs.Tag;
            HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            if (oTabItem == null)
            {
                // With no tab selected the key becomes empty and both toolbar groups are disabled
                // directly.
                WorkspaceTabs.Tag = string.Empty;
                SetPopulateToolBarReadOnly(false);
                SetPopulateToolBarValidator(false);
            }
            else
            {
                WorkspaceTabs.Tag = oTabItem.GetSubmissionKey();
            }
            string sCurrentKey = (string)WorkspaceTabs.Tag;
            // Details are rebuilt only when the key differs from the previous one, so reselecting
            // the same submission leaves the status fields as they are.
            if (!TextOption.TextEquals(sPreviousKey, sCurrentKey))
            {
                UpdateWorkspaceDetails(oTabItem);
            }
            // Runs on every selection even when the key is unchanged, so a message tab flagged by
            // RefreshNotificationTabs reloads as soon as it is shown.
            ForceRefreshMessageTab(oTabItem);
        }

        private void UpdateWorkspaceDetails(HostContainer oTabItem)
        {
            // Starts with both toolbar groups disabled; only the branches below may re-enable one.
            SetPopulateToolBarReadOnly(false);
            SetPopulateToolBarValidator(false);
            MdLinkedSubmission mdLinkedSubmission = null;
            if (oTabItem != null)
            {
                mdLinkedSubmission = (MdLinkedSubmission)oTabItem.Tag;
            }
            // No tab, an untagged tab and a notification tab all show blank status fields.
            if (oTabItem == null || mdLinkedSubmission == null || mdLinkedSubmission.IsNotification())
            {
                AppInfoText.Text = string.Empty;
                SubNumberText.Text = string.Empty;
                RegCodeText.Text = string.Empty;
                RepoPathText.Text = string.Empty;
            }
            else
            {
                AppInfoText.Text = mdLinkedSubmission.AppName + UITerminology.SPACEEQUALSPACE + mdLinkedSubmission.AppNumber;
                SubNumberText.Text = mdLinkedSubmission.SubNumber;
                // ToUpper needs a non-null RegCode, so every non-notification submission is
                // expected to carry a registration code.
                RegCodeText.Text = mdLinkedSubmission.RegCode.ToUpper();
                if (mdLinkedSubmission.IsViewer())
                {
                    SetPopulateToolBarReadOnly(true);
                }
                else if (!mdLinkedSubmission.IsPublisher() && mdLinkedSubmission.IsValidator())
                {
                    SetPopulateToolBarValidator(true);
                    UCtrValidatorWorkspace valWinObject = GetValWinObject();
                    // Lets the validator workspace bring main-window state, such as the step-two
                    // actions, in line with its own.
                    valWinObject.UpdateMainWindowState();
                }
                // Without a repository ID the status shows the trimmed application folder path;
                // with one it shows the display prefix, repository name, a double-hash separator
                // and the application's relative path.
                if (TextOption.IsEmpty(mdLinkedSubmission.RepoID))
                {
                    RepoPathText.Text = PathOptions.PathTrim(mdLinkedSubmission.FolderPathApplication);
                }
                else
                {
                    RepoPathText.Text = PathOptions.PathTrim(TerminologyUI.PREFIX_DISPLAY + mdLinkedSubmission.RepoName + TerminologyUI.DOUBLEHASH_SYMBOL + mdLinkedSubmission.AppRelativePath);
                }
            }
        }

        public void OnRequestSubmissionClick(object sender, RoutedEventArgs e)
        {
            // Requires a selected tab that carries a submission. It rebuilds the navigator request
            // for that submission with the submitted remark. A local external submission is
            // identified by path with an empty ID, so the worker loads it locally; any other
            // submission is identified by application ID and goes through the service.
            HostContainer oTab = (HostContainer)WorkspaceTabs.SelectedItem;
            MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTab.Tag;
            RequestGenerator request = new RequestGenerator(PrototypeModules.Operation, PrototypeAction.Get, TerminologyCommon.REQ_SEQ_NAVIGATOR);
            if (mdLinkedSubmission.IsLocalExternalSubmission)
            {
                request.AddItem(FldHdr.FLD_PATH, mdLinkedSubmission.FolderPathApplication);
                request.AddItem(FldHdr.FLD_APP_ID, string.Empty);
            }
            else
            {
                request.AddItem(FldHdr.FLD_APP_ID, mdLinkedSubmission.AppID);
            }
            request.AddItem(FldHdr.FLD_SEQ_NO, mdLinkedSubmission.SubNumber);
            request.AddItem(FldHdr.FLD_REMARKS, TerminologyCommon.INFO_SUBMITTED);
            // As in the request methods above, a click while the worker is busy is ignored.
            if (bgwLoadSeqNavi.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            bgwLoadSeqNavi.RunWorkerAsync(request);
        }

        private void ViewAdminInfo()
        {
            // Dispatches on the selected tab's mode: viewer tabs show admin info, publisher tabs
            // show the registration admin, and validator or notification tabs and an empty
            // selection do nothing.
            HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            if (oTabItem != null)
            {
                MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTabItem.Tag;
                if (mdLinkedSubmission != null)
                {
                    if (mdLinkedSubmission.IsViewer())
                    {
                        UCtrViewerWorkspace ctlViewerWorkspace = (UCtrViewerWorkspace)oTabItem.Content;
                        ctlViewerWorkspace.ViewAdminInfo();
                    }
                    else if (mdLinkedSubmission.IsPublisher())
                    {
                        UCtrBuilderWorkspace ctlNavigator = (UCtrBuilderWorkspace)oTabItem.Content;
                        ctlNavigator.ShowRegistrationAdmin();
                    }
                }
            }
        }

        private void ViewStatistics()
        {
            // Same dispatch as ViewAdminInfo: viewer tabs show submission statistics and publisher
            // tabs show sequence statistics.
            HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            if (oTabItem != null)
            {
                MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTabItem.Tag;
                if (mdLinkedSubmission != null)
                {
                    if (mdLinkedSubmission.IsViewer())
                    {
                        UCtrViewerWorkspace ctlViewerWorkspace = (UCtrViewerWorkspace)oTabItem.Content;
                        ctlViewerWorkspace.ViewSubmissionStatistics();
                    }
                    else if (mdLinkedSubmission.IsPublisher())
                    {
                        UCtrBuilderWorkspace ctlNavigator = (UCtrBuilderWorkspace)oTabItem.Content;
                        ctlNavigator.ShowSequenceStatistics();
                    }
                }
            }
        }

        private void cm_CloseSubmission(object sender, RoutedEventArgs e)
        {
            HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            if (oTabItem != null)
            {
                MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTabItem.Tag;
                // Only tabs carrying a submission are removed; removing the selected tab raises
                // WorkspaceTabs_SelectionChanged for whatever becomes selected.
                if (mdLinkedSubmission != null)
                {
                    WorkspaceTabs.Items.Remove(oTabItem);
                }
            }
        }

        private void cm_RequestSubmission(object sender, RoutedEventArgs e)
        {
            // Passes nulls because OnRequestSubmissionClick does not use its arguments.
            OnRequestSubmissionClick(null, null);
        }

        /// <summary>
        /// Enable or disable the second validator step
        /// </summary>
        /// <param name="bEnable"></param>
        public void SetValidatorActionsEnabled(bool bEnable)
        {
            // Switches the step-two menu item and toolbar button together, separately from the
            // rest of the validator group.
            MenuValidatorStepTwo.IsEnabled = bEnable;
            ButtonValidatorStepTwo.IsEnabled = bEnable;
        }

        public void SetBusyState(bool bIsBusy)
        {
        }

        #endregion

        #region "bgwLoadSeqNavi - Load Sequence Navigator"

        /// <summary>
        /// Handle processing of sequence navigator tab background processing or update main workspace
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSubmissionReportProgress(object sender, ProgressChangedEventArgs e)
        {
            // Only stage 99 carries a result: OnSubmissionDoWork and LoadLocalSubmission report
            // the ResponseReader as UserState at 99, and other values are ignored. ProgressChanged
            // runs on the thread that started the worker, so tabs can be built here.
            int iCorrectStage = e.ProgressPercentage;
            if (iCorrectStage == 99)
            {
                ResponseReader responseReader = (ResponseReader)e.UserState;
                if (responseReader.IsSuccess)
                {
                    string sModuleName = responseReader.GetAttributeValue(FldHdr.FLD_MODULE);
                    MdLinkedSubmission mdLinkedSubmission;
                    // An Operation module response becomes a viewer tab; a response from any other
                    // module becomes a publisher tab.
                    if (TextOption.TextEquals(sModuleName, PrototypeModules.Operation.ToString()))
                    {
                        mdLinkedSubmission = new MdLinkedSubmission(MdLinkedSubmission.ModeViewer, responseReader);
                        // A refresh response reuses the selected tab instead of opening a new one,
                        // so that tab must hold a UCtrViewerWorkspace for the cast below. Its Tag
                        // is replaced with the new submission before the tree is repopulated.
                        if (mdLinkedSubmission.IsRefreshTOC())
                        {
                            HostContainer ctaTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
                            ctaTabItem.Tag = mdLinkedSubmission;
                            UCtrViewerWorkspace ctlViewerWorkspace = (UCtrViewerWorkspace)ctaTabItem.Content;
                            ctlViewerWorkspace.PopulateTreeview(mdLinkedSubmission, responseReader);
                            ctaTabItem.Content = ctlViewerWorkspace;
                        }
                        else
                        {
                            // A new viewer tab is filled completely, tree included, before
                            // ActivateNewTab adds it, possibly removing a tab with the same key or
                            // the oldest of the same mode.
                            HostContainer xxTabItem = new HostContainer();
                            UCtrViewerWorkspace ctlViewerWorkspace = new UCtrViewerWorkspace();
                            ctlViewerWorkspace.PopulateTreeview(mdLinkedSubmission, responseReader);
                            xxTabItem.Content = ctlViewerWorkspace;
                            xxTabItem.Tag = mdLinkedSubmission;
                            xxTabItem.Title = UITerminology.TITLE_DLGREVIEWER + mdLinkedSubmission.AppName + TerminologyUI.SPACEEQUALSPACE + mdLinkedSubmission.SubNumber + TerminologyUI.CLOSEROUNDBRACKET;
                            ActivateNewTab(xxTabItem);
                        }
                    }
                    else
                    {
                        mdLinkedSubmission = new MdLinkedSubmission(MdLinkedSubmission.ModePublisher, responseReader);
                        // Same refresh rule for publisher tabs: the selected tab must already hold
                        // a UCtrBuilderWorkspace.
                        if (mdLinkedSubmission.IsRefreshTOC())
                        {
                            HostContainer xaTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
                            xaTabItem.Tag = mdLinkedSubmission;
                            UCtrBuilderWorkspace ctlNavigator = (UCtrBuilderWorkspace)xaTabItem.Content;
                            ctlNavigator.LoadSubmission(mdLinkedSubmission, responseReader);
                            xaTabItem.Content = ctlNavigator;
                        }
                        else
                        {
                            HostContainer xaTabItem = new HostContainer();
                            xaTabItem.Tag = mdLinkedSubmission;
                            xaTabItem.Title = UITerminology.TITLE_DLGPUBLISHER + mdLinkedSubmission.AppName + TerminologyUI.SPACEEQUALSPACE + mdLinkedSubmission.SubNumber + TerminologyUI.CLOSEROUNDBRACKET;
                            UCtrBuilderWorkspace ctlNavigator = new UCtrBuilderWorkspace();
                            xaTabItem.Content = ctlNavigator;
                            ctlNavigator.LoadSubmission(mdLinkedSubmission, responseReader);
                            ActivateNewTab(xaTabItem);
                        }
                    }
                }
                else
                {
                    // A failed fetch shows the response's error text after the ERROR_FETCH prefix
                    // and opens nothing.
                    MessageDialog.ShowError(UITerminology.ERROR_FETCH + responseReader.ErrorMessage);
                }
                // Restores the default cursor after the AppStarting cursor set when the request
                // was started.
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Handle processing of sequence navigator tab background processing or update main workspace
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSubmissionDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. The request is serialised and parsed back only to read its
            // application ID. An empty ID sends it to LoadLocalSubmission; otherwise it goes to
            // the service and the response is reported at stage 99.
            RequestGenerator request = (RequestGenerator)e.Argument;
            string sReqIDQueryUUID = request.GetRequestXML();
            RequestReader reqReader = new RequestReader(sReqIDQueryUUID);
            string sAppID = reqReader.GetAttributeValue(FldHdr.FLD_APP_ID);
            if (TextOption.IsEmpty(sAppID))
            {
                LoadLocalSubmission(reqReader);
                return;
            }
            ServiceRequestHandler oClient = new ServiceRequestHandler();
            ResponseReader responseReader = oClient.SendRequest(request, true);
            // Reported rather than returned so the UI-thread handler builds the tab;
            // OnSubmissionCompleted does nothing.
            bgwLoadSeqNavi.ReportProgress(99, responseReader);
        }

        /// <summary>
        /// Load local submission information since opening / refreshing submission tab
        /// </summary>
        /// <param name="reqReader"></param>
        private void LoadLocalSubmission(RequestReader reqReader)
        {
            SequenceBasicDbInfo sequenceBasicDbInfo = new SequenceBasicDbInfo(reqReader);
            // When the sequence's basic details report an error, the method returns without
            // reporting, so no tab is opened or refreshed.
            if (sequenceBasicDbInfo.IsError) return;
            // The submission info is written into the request's response, and CVManager then adds
            // the table of contents to it. The finished response XML is reported exactly as a
            // service response would be.
            sequenceBasicDbInfo.IncludeSubmissionInfoInResponse(reqReader);
            CVManager oCvManager = new CVManager(reqReader, sequenceBasicDbInfo);
            oCvManager.GetCVTOC(false, null);
            string sResponse = reqReader.Response.GetResponseXML();
            ResponseReader responseReader = new ResponseReader(sResponse);
            bgwLoadSeqNavi.ReportProgress(99, responseReader);
        }

        public void OnSubmissionCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

        #region "bgwRefreshSession - Refresh Session"

        /// <summary>
        /// The session worker's three handlers are empty, so starting it has no visible effect.
        /// </summary>
        public void OnIdleProgressChanged(object sender, ProgressChangedEventArgs e) { }

        public void OnIdleDoWork(object sender, DoWorkEventArgs e) { }

        public void OnIdleCompleted(object sender, RunWorkerCompletedEventArgs e) { }

        /// <summary>
        /// Cancels the session worker when the window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubThreadSessionRefreshDisposed(object sender, System.EventArgs e)
        {
            try
            {
                // CancelAsync only raises the worker's cancellation flag, which the empty DoWork
                // never reads; the empty catch discards any exception.
                bgwRefreshSession.CancelAsync();
            }
            catch
            {
            }
        }

        #endregion

        #region "Miscellaneous Methods"

        /// <summary>
        /// Check if there are local notifications
        /// </summary>
        /// <returns></returns>
        public bool TryGetLocalMessageXml(out string sMessageResult)
        {
            // Returns true with the message XML only when a file exists at the local message path;
            // otherwise it returns false with an empty string. LocalMessage reads the XML itself
            // without being given the path.
            bool result = false;
            sMessageResult = string.Empty;
            bool isNotification = FileSystemOptions.VerifyFileExists(sLocalMessageDocumentPath);
            if (isNotification)
            {
                LocalMessage oLocalMessage = new LocalMessage();
                sMessageResult = oLocalMessage.GetLocalMessageXML();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Update local message to be marking as read
        /// </summary>
        /// <param name="sCode"></param>
        public void MarkMessageRead(string sCode)
        {
            // Marks the message with code sCode as read in the local document; if the document is
            // absent, nothing happens.
            bool isNotification = FileSystemOptions.VerifyFileExists(sLocalMessageDocumentPath);
            if (isNotification)
            {
                LocalMessage oLocalMessage = new LocalMessage();
                oLocalMessage.UpdateMessageAsRead(sLocalMessageDocumentPath, sCode);
            }
        }

        public void ApplyPendingChange(string sExistingTitle, string sNewTitle)
        {
        }

        public void DeleteAllMessages()
        {
            // Deletes every local message when the document exists; otherwise does nothing.
            bool bIsNotification = FileSystemOptions.VerifyFileExists(sLocalMessageDocumentPath);
            if (bIsNotification)
            {
                LocalMessage oDelete = new LocalMessage();
                oDelete.DeleteAllLocalMessages(sLocalMessageDocumentPath);
            }
        }

        public void DeleteReadMessages()
        {
            // Deletes only the messages already marked read, and only when the document exists.
            bool bIsNotification = FileSystemOptions.VerifyFileExists(sLocalMessageDocumentPath);
            if (bIsNotification)
            {
                LocalMessage oDelete = new LocalMessage();
                oDelete.DeleteAllReadLocalMessages(sLocalMessageDocumentPath);
            }
        }

        public void DeleteSelectedMessages(List<string> sGuids)
        {
            // Deletes the messages whose GUIDs are in sGuids; an absent document makes this a
            // no-op.
            bool bIsNotification = FileSystemOptions.VerifyFileExists(sLocalMessageDocumentPath);
            if (bIsNotification)
            {
                LocalMessage oDelete = new LocalMessage();
                oDelete.DeleteSelectedLocalMessages(sLocalMessageDocumentPath, sGuids);
            }
        }

        public void RefreshNotificationTabs()
        {
            // Walks every tab by index. Each notification tab is flagged NeedsRefresh, and only
            // the selected one refreshes at once; the others reload through ForceRefreshMessageTab
            // when they are next selected.
            int iTotalCount = 0;
            while (iTotalCount < WorkspaceTabs.Items.Count)
            {
                HostContainer currentControl = (HostContainer)WorkspaceTabs.Items[iTotalCount];
                MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)currentControl.Tag;
                if (mdLinkedSubmission != null)
                {
                    if (mdLinkedSubmission.IsNotification())
                    {
                        UCtrMessage ctlMessage = (UCtrMessage)currentControl.Content;
                        ctlMessage.NeedsRefresh = true;
                        if (WorkspaceTabs.SelectedIndex == iTotalCount)
                        {
                            ctlMessage.Refresh();
                        }
                    }
                }
                iTotalCount += 1;
            }
        }

        private void ForceRefreshMessageTab(HostContainer oTab)
        {
            // Returns without effect for no tab or an untagged tab; a notification tab is
            // refreshed each time it is selected.
            if (oTab == null) return;
            MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTab.Tag;
            if (mdLinkedSubmission == null) return;
            if (mdLinkedSubmission.IsNotification())
            {
                UCtrMessage ctlMessage = (UCtrMessage)oTab.Content;
                ctlMessage.Refresh();
            }
        }

        #endregion

        #region "Options Menu Event Handling Methods"

        /// <summary>
        /// These handlers show each dialog modally with this window as owner, so the dialog stays
        /// above the main window and blocks it until closed.
        /// </summary>
        private void cm_OpenGeneralUserSettings(object sender, RoutedEventArgs e)
        {
            GeneralUserSettings oDlg = new GeneralUserSettings();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenUserPreference(object sender, RoutedEventArgs e)
        {
            ManageUserPreference oDlg = new ManageUserPreference();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenManageFavourites(object sender, RoutedEventArgs e)
        {
            // Uses ManageFavouritesWindow's own static entry point instead of creating a dialog
            // here; SysAdminWindow.OpenWindow below does the same.
            ManageFavouritesWindow.ShowManageFavourites();
        }

        private void cm_OpenMd5CompareTool(object sender, RoutedEventArgs e)
        {
            DlgMd5CompareTool oDlg = new DlgMd5CompareTool();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenUpdateMd5Tool(object sender, RoutedEventArgs e)
        {
            DlgUpdateMd5Tool oDlg = new DlgUpdateMd5Tool();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenXmlValidatorTool(object sender, RoutedEventArgs e)
        {
            DlgXmlValidatorTool oDlg = new DlgXmlValidatorTool();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmUserManagement(object sender, RoutedEventArgs e)
        {
            AdmUserManagement oDlg = new AdmUserManagement();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmUserSession(object sender, RoutedEventArgs e)
        {
            AdmUserSession oDlg = new AdmUserSession();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmSecurityLogs(object sender, RoutedEventArgs e)
        {
            AdmSecurityLogs oDlg = new AdmSecurityLogs();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAuditTrail(object sender, RoutedEventArgs e)
        {
            AuditTrail oDlg = new AuditTrail();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmFirewallSettings(object sender, RoutedEventArgs e)
        {
            AdmFirewallSettings oDlg = new AdmFirewallSettings();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmGenSettings(object sender, RoutedEventArgs e)
        {
            AdmGenSettings oDlg = new AdmGenSettings();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmRepoManagement(object sender, RoutedEventArgs e)
        {
            AdmRepoManagement oDlg = new AdmRepoManagement();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmProdManagement(object sender, RoutedEventArgs e)
        {
            AdmProdManagement oDlg = new AdmProdManagement();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmManageApp(object sender, RoutedEventArgs e)
        {
            AdmManageApp oDlg = new AdmManageApp();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenAdmManageSEQ(object sender, RoutedEventArgs e)
        {
            AdmManageSEQ oDlg = new AdmManageSEQ();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        private void cm_OpenSysAdminDataStores(object sender, RoutedEventArgs e)
        {
            SysAdminWindow.OpenWindow();
        }

        private void cm_OpenRegisterSoftware(object sender, RoutedEventArgs e)
        {
            DlgRegisterSoftware oDlg = new DlgRegisterSoftware();
            oDlg.Owner = this;
            oDlg.ShowDialog();
        }

        /// <summary>
        /// Opens the messages in a workspace tab, listed as the control's own refresh lists them
        /// </summary>
        private void cm_OpenMessages(object sender, RoutedEventArgs e)
        {
            // Asks the Esb module to refresh messages, passing a fixed label. Only on success is
            // the messages tab built, combining the service response with the local message XML,
            // which stays empty when no local document exists.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.RefreshMessage, "用戶手動刷新");
            ServiceRequestHandler oClient = new ServiceRequestHandler();
            ResponseReader responseReader = oClient.SendRequest(request, true);
            if (responseReader.IsSuccess)
            {
                string sLocalMessage;
                TryGetLocalMessageXml(out sLocalMessage);
                HostContainer oTabItem = new HostContainer();
                // Notification mode makes the status fields stay blank and lets
                // RefreshNotificationTabs and ForceRefreshMessageTab find this tab.
                oTabItem.Tag = new MdLinkedSubmission(MdLinkedSubmission.ModeNotification, responseReader);
                oTabItem.Title = UITerminology.TITLE_MESSAGES;
                oTabItem.Content = new UCtrMessage(responseReader.Response, sLocalMessage);
                ActivateNewTab(oTabItem);
            }
        }

        private void cm_PublisherCloseSubmission(object sender, RoutedEventArgs e)
        {
            cm_CloseSubmission(null, null);
        }

        private void cm_PendingFeatureA(object sender, RoutedEventArgs e)
        {
            // All four pending-feature handlers show the same information message from
            // StringTable.
            MessageDialog.ShowInformation(StringTable.aip(-20681770));
        }

        private void cm_PendingFeatureBC(object sender, RoutedEventArgs e)
        {
            MessageDialog.ShowInformation(StringTable.aip(-20681770));
        }

        private void cm_PendingOptionFeature(object sender, RoutedEventArgs e)
        {
            MessageDialog.ShowInformation(StringTable.aip(-20681770));
        }

        private void cm_PendingToolbarFeature(object sender, RoutedEventArgs e)
        {
            MessageDialog.ShowInformation(StringTable.aip(-20681770));
        }

        private void cm_ValidateSubmission(object sender, RoutedEventArgs e)
        {
            HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
            MdLinkedSubmission mdLinkedSubmission = (MdLinkedSubmission)oTabItem.Tag;
            // Requires a selected tagged tab. A validator tab reopens its application folder and
            // sequence through StartRequestWithFolder, which loads a viewer tab locally; other
            // modes are ignored.
            if (mdLinkedSubmission.IsValidator())
            {
                Instance.StartRequestWithFolder(mdLinkedSubmission.FolderPathApplication, mdLinkedSubmission.SubNumber);
            }
        }

        private void cm_ViewAdminInfoButton(object sender, RoutedEventArgs e)
        {
            cm_ViewAdminInfo(null, null);
        }

        private void cm_ViewStatisticsButton(object sender, RoutedEventArgs e)
        {
            cm_ViewStatistics(null, null);
        }

        #endregion

        #region "Controlling the Toolbars"

        /// <summary>
        /// Hide the close element of the toolbars
        /// </summary>
        private void ManageMainMenuForAdminNotification()
        {
            // Looks up the element named FLD_CLOSE_TAG in each toolbar's template and hides it;
            // FindName gives null when the template lacks it or is not yet applied, and the null
            // checks skip that toolbar.
            FrameworkElement oFrameworkElement = SubmissionToolBar.Template.FindName(FldHdr.FLD_CLOSE_TAG, SubmissionToolBar) as FrameworkElement;
            if (oFrameworkElement != null)
            {
                oFrameworkElement.Visibility = Visibility.Collapsed;
            }

            oFrameworkElement = ValidatorToolBar.Template.FindName(FldHdr.FLD_CLOSE_TAG, ValidatorToolBar) as FrameworkElement;
            if (oFrameworkElement != null)
            {
                oFrameworkElement.Visibility = Visibility.Collapsed;
            }

            oFrameworkElement = AdminToolBar.Template.FindName(FldHdr.FLD_CLOSE_TAG, AdminToolBar) as FrameworkElement;
            if (oFrameworkElement != null)
            {
                oFrameworkElement.Visibility = Visibility.Collapsed;
            }

            oFrameworkElement = BuilderToolBar.Template.FindName(FldHdr.FLD_CLOSE_TAG, BuilderToolBar) as FrameworkElement;
            if (oFrameworkElement != null)
            {
                oFrameworkElement.Visibility = Visibility.Collapsed;
            }
        }

        private void cm_ValidatorStepOneButton(object sender, RoutedEventArgs e)
        {
            // Toolbar buttons forward to the menu handlers, so both routes share behaviour.
            cm_MenuValidatorStepOne(null, null);
        }

        private void cm_ValidateSubmissionButton(object sender, RoutedEventArgs e)
        {
            cm_ValidateSubmission(null, null);
        }

        private void cm_ValidatorStepTwoButton(object sender, RoutedEventArgs e)
        {
            cm_MenuValidatorStepTwo(null, null);
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // Runs on every activation: the close elements are hidden again once templates exist,
            // then any pending external folder is opened.
            ManageMainMenuForAdminNotification();
            OpenFsFolderAsSubythodmission();
        }

        #endregion

        #region "Event Interface Handling"

        public void OnProgressUpdated(object sender, ProgressChangedEventArgs e) { }

        /// <summary>
        /// Reports progress in steps of five percent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RunProgressSimulation(object sender, DoWorkEventArgs e)
        {
            // Reports 5, 10, ..., 100, twenty reports 100 ms apart, then 100 again and 0, taking
            // about 2.2 seconds in total.
            int iCount = 5;
            while (iCount <= 100)
            {
                bgwMailCount.ReportProgress(iCount);
                Thread.Sleep(100);
                iCount = iCount + 5;
            }

            bgwMailCount.ReportProgress(100);
            Thread.Sleep(100);
            bgwMailCount.ReportProgress(0);
            Thread.Sleep(100);
        }

        public void OnProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
        { }

        /// <summary>
        /// Load background worker bgwLoadSeqNavi sequence navigator
        /// </summary>
        private void LoadSequenceNavigatorAsync()
        {
            // Creates all three workers; only the session worker is started here, while the
            // navigator worker starts once per request.
            bgwLoadSeqNavi = new BackgroundWorker();
            // Must be enabled because results reach the UI through ReportProgress(99, ...), and
            // ReportProgress throws when reporting is off.
            bgwLoadSeqNavi.WorkerReportsProgress = true;
            bgwLoadSeqNavi.DoWork += new DoWorkEventHandler(OnSubmissionDoWork);
            bgwLoadSeqNavi.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnSubmissionCompleted);
            bgwLoadSeqNavi.ProgressChanged += new ProgressChangedEventHandler(OnSubmissionReportProgress);
            bgwRefreshSession = new BackgroundWorker();
            bgwRefreshSession.WorkerReportsProgress = true;
            // Required for the CancelAsync call in SubThreadSessionRefreshDisposed, which throws
            // when cancellation is not supported.
            bgwRefreshSession.WorkerSupportsCancellation = true;
            bgwRefreshSession.DoWork += new DoWorkEventHandler(OnIdleDoWork);
            bgwRefreshSession.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnIdleCompleted);
            bgwRefreshSession.ProgressChanged += new ProgressChangedEventHandler(OnIdleProgressChanged);
            bgwRefreshSession.RunWorkerAsync();
            bgwMailCount = new BackgroundWorker();
            // RunProgressSimulation calls ReportProgress on this worker, so reporting is enabled.
            bgwMailCount.WorkerReportsProgress = true;
            bgwRefreshSession.WorkerSupportsCancellation = true;
            bgwMailCount.DoWork += new DoWorkEventHandler(RunProgressSimulation);
            bgwMailCount.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnProgressCompleted);
            bgwMailCount.ProgressChanged += new ProgressChangedEventHandler(OnProgressUpdated);
        }

        #endregion

        #region "Split-Screen Manage Local Applications / Submissions"

        private void cm_ValidatorRefreshView(object sender, RoutedEventArgs e)
        {
            // GetValWinObject returns null unless the selected tab holds a validator workspace.
            // These handlers therefore depend on a validator tab being selected, which is when
            // UpdateWorkspaceDetails enables the validator group.
            UCtrValidatorWorkspace valWinObject = GetValWinObject();
            valWinObject.RefreshCurrentView();
        }

        private void cm_ValidatorExportRecords(object sender, RoutedEventArgs e)
        {
            UCtrValidatorWorkspace valWinObject = GetValWinObject();
            valWinObject.ExportRecords();
        }

        private void cm_ValidatorOpenNewValidation(object sender, RoutedEventArgs e)
        {
            UCtrValidatorWorkspace valWinObject = GetValWinObject();
            valWinObject.OpenNewValidationDialog();
        }

        private UCtrValidatorWorkspace GetValWinObject()
        {
            // Any failure, such as no selection or a tab holding another control type, is caught
            // and yields null.
            UCtrValidatorWorkspace ctlValidator = null;
            try
            {
                HostContainer oTabItem = (HostContainer)WorkspaceTabs.SelectedItem;
                ctlValidator = (UCtrValidatorWorkspace)oTabItem.Content;
            }
            catch
            {
            }
            return ctlValidator;
        }

        private void cm_MenuValidatorFinish(object sender, RoutedEventArgs e)
        {
            // The menu handlers here map Finish to opening a new validation, step one to
            // refreshing the view and step two to exporting records.
            cm_ValidatorOpenNewValidation(null, null);
        }

        private void cm_MenuValidatorStepOne(object sender, RoutedEventArgs e)
        {
            cm_ValidatorRefreshView(null, null);
        }

        private void cm_MenuValidatorStepTwo(object sender, RoutedEventArgs e)
        {
            cm_ValidatorExportRecords(null, null);
        }

        #endregion
    }
}
