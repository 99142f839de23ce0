/*
 * Lets the user pick a repository, scan a path in it for applications, list the results in a grid
 * and register the checked ones in one bulk service call. Scanning runs off the UI thread:
 * OnScanClick calls StartSearch, which builds the request and hands it to the BackgroundWorker.
 * OnWorkerDoWork sends it and passes the response back through ReportProgress, and
 * OnWorkerProgressChanged then fills uz_items through LoadSearchResult. Registering runs
 * synchronously: ValidateSelection gathers and checks the checked items, BuildRegisterRequest
 * flattens them into one request, and ApplyRegisterResult writes each item's outcome back by
 * index. uz_items is the grid's bound collection and is the state both paths share.
 */
using Newtonsoft.Json;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using Prototype.Model;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgBulkRegister.xaml
    /// </summary>
    public sealed partial class DlgBulkRegister : Window
    {
        /// <summary>
        /// Owning window; its Width sizes this dialog and its Model supplies the repositories.
        /// </summary>
        AdmManageApp uz_parent = null;
        /// <summary>
        /// Model shared with the parent; it gives the existing application items for the duplicate
        /// check and is handed to every new ApplicationItem and to the metadata dialog.
        /// </summary>
        AddressRuleSet uz_myContext = null;
        /// <summary>
        /// Bound once to AppGrid; later Clear and Add calls update the grid without resetting
        /// ItemsSource.
        /// </summary>
        ObservableCollection<ApplicationItem> uz_items = null;
        /// <summary>
        /// Used only for the scan request; registration does not go through it.
        /// </summary>
        BackgroundWorker uz_worker = null;

        /// <summary>
        /// InitializeComponent must run before any control is touched, and the worker is wired
        /// before InitializeControls so a scan can start as soon as the window is shown.
        /// </summary>
        public DlgBulkRegister(AdmManageApp parent)
        {
            InitializeComponent();
            // The cast requires AdmManageApp to derive from Window; setting Owner keeps this
            // dialog tied to the parent.
            this.Owner = (Window)parent;
            this.ResizeMode = ResizeMode.NoResize;

            uz_parent = parent;
            uz_myContext = parent.Model;

            uz_worker = new BackgroundWorker();
            // Progress reporting must be on, because the scan response is delivered through
            // ReportProgress rather than through the completion result.
            uz_worker.WorkerReportsProgress = true;
            uz_worker.DoWork += new DoWorkEventHandler(OnWorkerDoWork);
            uz_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkerCompleted);
            uz_worker.ProgressChanged += new ProgressChangedEventHandler(OnWorkerProgressChanged);

            Title = StringTable.Write(-20665605);
            InitializeControls();
        }

        /// <summary>
        /// Initialize all controls
        /// </summary>
        private void InitializeControls()
        {
            this.Width = uz_parent.Width;

            uz_items = new ObservableCollection<ApplicationItem>();
            AppGrid.ItemsSource = uz_items;

            // Register is enabled only by LoadSearchResult once a scan returns items; the other
            // three follow the grid's row selection.
            RegisterButton.IsEnabled = false;
            SelectAllButton.IsEnabled = false;
            DeselectAllButton.IsEnabled = false;
            ViewMetadataButton.IsEnabled = false;

            // The repository chosen here drives both the scan request and the repository id sent
            // with every registered item.
            RepoSelector.ItemsSource = uz_parent.Model.GetRepositories();
            RepoSelector.DisplayMemberPath = StringTable.Write(-20666293);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Runs on the UI thread and blocks it during the service call. Register stays disabled
        /// after a send and is re-enabled only when validation fails or a later scan loads items.
        /// </summary>
        private void OnRegisterClick(object sender, RoutedEventArgs e)
        {
            RegisterButton.IsEnabled = false;

            Cursor = Cursors.AppStarting;
            
            try
            {
                // Filled by ValidateSelection; its order fixes the index tag of each item in the
                // request and in the response.
                ObservableCollection<ApplicationItem> listSelectedItems = new ObservableCollection<ApplicationItem>();

                if (!ValidateSelection(listSelectedItems)) { RegisterButton.IsEnabled = true; return; }

                //2. create request
                RequestGenerator request2 = BuildRegisterRequest(listSelectedItems);

                //3. invoke
                ServiceRequestHandler invoker = new ServiceRequestHandler();
                ResponseReader data = invoker.SendRequest(request2, true);

                if (data.IsSuccess)
                {
                    // The success and failure counts from the response decide which message
                    // appears. For example, 3 and 0 gives information, 2 and 1 gives a warning, 0
                    // and 2 gives a different warning, and 0 and 0 shows nothing.
                    int totalSucceeded = Prototype.Business.Model.Lib.TextOption.GetIntFromText(data.GetAttributeValue("successCount"));
                    int totalOthers = Prototype.Business.Model.Lib.TextOption.GetIntFromText(data.GetAttributeValue("failedCount"));

                    if (totalSucceeded > 0)
                    {
                        if (totalOthers == 0)
                        {
                            MessageDialog.ShowInformation(StringTable.Write(-20665568));
                        }
                        else
                        {
                            MessageDialog.ShowWarning(StringTable.Write(-20665479));
                        }
                    }
                    else
                    {
                        if (totalOthers > 0)
                        {
                            MessageDialog.ShowWarning(StringTable.Write(-20665467));
                        }
                    }

                    // Per-item statuses are written whatever the counts were, as long as the call
                    // itself succeeded.
                    ApplyRegisterResult(data, listSelectedItems);
                }
            }
            finally
            {
                // The cursor is restored in finally, so an exception from the service call cannot
                // leave the busy cursor set.
                Cursor = null;
            }
        }

        /// <summary>
        /// Every item's fields go into one request under keys made of a field prefix plus a tag
        /// ending in the item's index. The item at index 2 gets a tag that ends in "2", and
        /// ApplyRegisterResult rebuilds the same tags to read the results.
        /// </summary>
        private RequestGenerator BuildRegisterRequest(ObservableCollection<ApplicationItem> listItems)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.RepoKCA, PrototypeAction.BulkKCACreate, StringTable.Write(-20665284));
            // Read from the current combo selection, so every item in the batch carries the same
            // repository id.
            RepositoryInfo repo = (RepositoryInfo)RepoSelector.SelectedItem;

            for (int i = 0; i < listItems.Count; i++)
            {
                ApplicationItem parm = listItems[i];
                string tagProduk = StringTable.Write(-20654539) + i;
                // RCode is upper-cased and trimmed; name and number are only trimmed, so their
                // case is sent as typed.
                request.AddItem(StringTable.Write(-20665316) + tagProduk, parm.RCode.ToUpper().Trim());
                request.AddItem(StringTable.Write(-20665343) + tagProduk, parm.AppName.Trim());
                request.AddItem(StringTable.Write(-20665232) + tagProduk, parm.AppNumber.Trim());
                request.AddItem(StringTable.Write(-20668970) + tagProduk, parm.GetCategory());
                request.AddItem(StringTable.Write(-20668757) + tagProduk, parm.GetSubCategory());
                request.AddItem(StringTable.Write(-20669140) + tagProduk, parm.GetSectionCode());
                request.AddItem(StringTable.Write(-20672472) + tagProduk, repo.GetRepoId());
                // The path is normalised with HrefOptions.PathTrim before sending.
                request.AddItem(StringTable.Write(-20665242) + tagProduk, Prototype.Business.Model.Lib.HrefOptions.PathTrim(parm.Path));
                request.AddItem(StringTable.Write(-20672386) + tagProduk, StringTable.Write(-20651086));
            }

            // The item count is added after all items so the receiver knows how many indexed tags
            // to read.
            request.AddItem(StringTable.Write(-20665259), listItems.Count.ToString());

            return request;
        }

        /// <summary>
        /// Relies on listItems being in the same order used by BuildRegisterRequest, so response
        /// tag i belongs to listItems[i].
        /// </summary>
        private void ApplyRegisterResult(ResponseReader reader, ObservableCollection<ApplicationItem> listItems)
        {
            for(int i = 0; i < listItems.Count; i++)
            {
                ApplicationItem targetItem = listItems[i];
                string tagProduk = StringTable.Write(-20654539) + i;
                // bool.Parse expects the response to carry a true or false status attribute for
                // every index that was sent.
                bool status = bool.Parse(reader.GetAttributeValue("status" + tagProduk));

                if (status)
                {
                    targetItem.Status = StringTable.Write(-20665272);
                }
                else
                {
                    string erorCode = reader.GetAttributeValue("error" + tagProduk);
                    // A failed item's status is a fixed prefix followed by the error code returned
                    // for that index.
                    targetItem.Status = StringTable.Write(-20665154) + erorCode;
                }
            }
        }

        /// <summary>
        /// Validation runs in three stages, and the first stage that fails shows one message,
        /// focuses the grid and returns false. As side effects it refills listItems with the
        /// checked items and clears the Status of every row.
        /// </summary>
        private bool ValidateSelection(ObservableCollection<ApplicationItem> listItems)
        {
            listItems.Clear();

            //1. collect
            for (int i = 0; i < uz_items.Count; i++)
            {
                ApplicationItem item = uz_items[i];
                // Clearing every row, not only the checked ones, removes messages left from an
                // earlier attempt.
                item.Status = string.Empty;

                if (item.Selected)
                {
                    listItems.Add(item);
                }
            }

            //2. check if any selected
            if (listItems.Count <= 0)
            {
                MessageDialog.ShowInformation(StringTable.Write(-20665171));
                AppGrid.Focus();
                return false;
            }

            // ok collects the result across all items, so each incomplete item gets its own status
            // before the single summary message.
            bool ok = true;

            //3. check for missing parm
            for (int i=0; i < listItems.Count; i++) {
                ApplicationItem toCheck = listItems[i];
                List<string> missingParm = new List<string>();

                if (TextOption.IsEmpty(toCheck.AppName)) {
                    missingParm.Add(StringTable.Write(-20665095));
                    ok = false;
                }

                if (TextOption.IsEmpty(toCheck.AppNumber))
                {
                    missingParm.Add(StringTable.Write(-20665136));
                    ok = false;
                }

                if (TextOption.IsEmpty(toCheck.GetCategory()))
                {
                    missingParm.Add(StringTable.Write(-20665143));
                    ok = false;
                }

                if (TextOption.IsEmpty(toCheck.GetSubCategory()))
                {
                    missingParm.Add(StringTable.Write(-20665050));
                    ok = false;
                }

                if (TextOption.IsEmpty(toCheck.GetSectionCode()))
                {
                    missingParm.Add(StringTable.Write(-20665068));
                    ok = false;
                }

                if(missingParm.Count > 0)
                {
                    // The missing field labels are joined after a prefix with a separator between
                    // them. With name and category missing, the status is prefix + name label +
                    // separator + category label.
                    string message = StringTable.Write(-20665083);

                    for(int k = 0; k < missingParm.Count; k++)
                    {
                        if(k == 0)
                        {
                            message += missingParm[k];
                        }
                        else
                        {
                            message = message + StringTable.Write(-20669597) + missingParm[k];
                        }
                    }

                    toCheck.Status = message;
                }
            }

            if (!ok)
            {
                MessageDialog.ShowInformation(StringTable.Write(-20664971));
                AppGrid.Focus();
                return false;
            }

            //4. check for duplicate

            Dictionary<string, string> mydict = new Dictionary<string, string>();

            // The dictionary is used as a set. Each key is prefixed by its kind, so a name, a
            // number and a path with the same text never collide. Existing model items are loaded
            // first, and repeats among them are skipped.
            for (int i=0; i < uz_myContext.GetApplicationItems().Count; i++)
            {
                ApplicationItem d = uz_myContext.GetApplicationItems()[i];

                string appName = d.AppName.ToLower().Trim();
                // The number key joins RCode and AppNumber with a separator, so the same number
                // under a different RCode counts as a different key.
                string appNumber = d.RCode.ToLower().Trim() + StringTable.Write(-20654842) + d.AppNumber.ToLower().Trim();
                string product = Prototype.Business.Model.Lib.PathOptions.PathTrim(d.Path);

                product = product.Trim().ToLower();
                appName = StringTable.Write(-20664939) + appName;
                appNumber = StringTable.Write(-20664934) + appNumber;
                product = StringTable.Write(-20664946) + product;

                if (!mydict.ContainsKey(appName))
                {
                    mydict.Add(appName, string.Empty);
                }

                if(!mydict.ContainsKey(appNumber))
                {
                    mydict.Add(appNumber, string.Empty);
                }

                if(!mydict.ContainsKey(product))
                {
                    mydict.Add(product, string.Empty);
                }
            }

            // Checked items are added to the set as they are tested, so two checked items that
            // share a value also conflict: the first passes and the second is flagged.
            ok = true;
            for (int i=0; i < listItems.Count; i++)
            {
                ApplicationItem current = listItems[i];
                
                string CompareAppName = current.AppName.ToLower().Trim();
                string compareAppNumber = current.RCode.ToLower().Trim() + StringTable.Write(-20654842) + current.AppNumber.ToLower().Trim();
                string compareProduct = Prototype.Business.Model.Lib.PathOptions.PathTrim(current.Path);

                compareProduct = compareProduct.Trim().ToLower();

                CompareAppName = StringTable.Write(-20664939) + CompareAppName;
                compareAppNumber = StringTable.Write(-20664934) + compareAppNumber;
                compareProduct = StringTable.Write(-20664946) + compareProduct;

                current.Status = string.Empty;
                
                if (!mydict.ContainsKey(CompareAppName))
                {
                    mydict.Add(CompareAppName, string.Empty);
                }
                else
                {
                    // A name clash is written first. Number and path clashes set the status only
                    // if it is still empty, so the row shows the first clash found in the order
                    // name, number, path, while ok still becomes false for each one.
                    current.Status = StringTable.Write(-20664845);
                    ok = false;
                }

                if(!mydict.ContainsKey(compareAppNumber))
                {
                    mydict.Add(compareAppNumber, string.Empty);
                }
                else
                {
                    if(TextOption.IsEmpty(current.Status))
                    {
                        current.Status = StringTable.Write(-20664868);
                    }

                    ok = false;
                }

                if(!mydict.ContainsKey(compareProduct))
                {
                    mydict.Add(compareProduct, string.Empty);
                }
                else
                {
                    if (TextOption.IsEmpty(current.Status))
                    {
                        current.Status = StringTable.Write(-20664769);
                    }

                    ok = false;
                }
            }

            if (!ok)
            {
                MessageDialog.ShowInformation(StringTable.Write(-20664717));
                AppGrid.Focus();
                return false;
            }

            return true;

        }

        /// <summary>
        /// Slashes become backslashes, then everything up to and including the first occurrence of
        /// a marker string is dropped. If the marker is absent, IndexOf returns -1 and Substring(0)
        /// keeps the whole text.
        /// </summary>
        private RequestGenerator BuildSearchRequest()
        {
            string tmp = PathTextBox.Text.Trim().Replace('/', '\\');

            if(tmp.Length > 0)
            {
                tmp = tmp.Substring(tmp.IndexOf(StringTable.Write(-20672325)) + 1);
            }

            RequestGenerator request = new RequestGenerator(PrototypeModules.RepoPath, PrototypeAction.Search, StringTable.Write(-20664697));

            // OnScanClick checks for a selected repository before this runs, so the cast has an
            // item to work on.
            RepositoryInfo selectedRepo = (RepositoryInfo)RepoSelector.SelectedItem;
            request.AddItem(StringTable.Write(-20672482), selectedRepo.RepoName);
            request.AddItem(StringTable.Write(-20672472), selectedRepo.GetRepoId());
            request.AddItem(StringTable.Write(-20666111), tmp);

            return request;
        }

        /// <summary>
        /// The grid is cleared and Register disabled before the repository check, so a refused scan
        /// still leaves an empty grid; only the scan button and cursor are restored.
        /// </summary>
        private void OnScanClick(object sender, RoutedEventArgs e)
        {
            ScanButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;
            uz_items.Clear();
            RegisterButton.IsEnabled = false;

            if (RepoSelector.SelectedIndex < 0) {
                MessageDialog.ShowInformation(StringTable.Write(-20666131));
                RepoSelector.Focus();
                ScanButton.IsEnabled = true;
                Cursor = null;
                return;
            }

            //2. Create request
            StartSearch();
        }

        private void StartSearch(){
            // A scan already in flight is left to finish and the new click is dropped; the scan
            // button stays disabled until the 99 report arrives or the call fails.
            if (uz_worker.IsBusy) { return; }
            
            // The request is built here on the UI thread because it reads controls, and it is
            // passed to the worker as its argument.
            RequestGenerator request = BuildSearchRequest();
            uz_worker.RunWorkerAsync(request);
        }

        
        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so it may change uz_items
        /// and controls. 99 is the only value OnWorkerDoWork reports; if the response did not
        /// succeed, the grid stays empty and only the controls are restored.
        /// </summary>
        public void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progress = e.ProgressPercentage;
            if (progress == 99)
            {
                ResponseReader response = (ResponseReader)e.UserState;
                if (response.IsSuccess)
                {
                    string pureResponse = response.Response;
                    // The repository attribute from the response is passed on as the repository
                    // name of every loaded item.
                    string repo = response.GetAttributeValue(StringTable.Write(-20672472));
                    LoadSearchResult(pureResponse, repo);
                }

                ScanButton.IsEnabled = true;
                Cursor = null;
            }
        }
        /// <summary>
        /// Runs on a worker thread and touches no controls. An exception from SendRequest ends the
        /// work and surfaces as e.Error in OnWorkerCompleted.
        /// </summary>
        public void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            RequestGenerator request = (RequestGenerator)e.Argument;

            ServiceRequestHandler myInvoker = new ServiceRequestHandler();
            ResponseReader rdr = myInvoker.SendRequest(request, true);

            uz_worker.ReportProgress(99, rdr);
        }

        /// <summary>
        /// Follow-up work for a response happens in the progress handler; completion only
        /// restores the controls when the call failed.
        /// </summary>
        public void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null)
            {
                ScanButton.IsEnabled = true;
                Cursor = null;
                MessageDialog.ShowWarning(e.Error.Message);
            }
        }

        /// <summary>
        /// Each child of the response's root element becomes one grid row built from four of its
        /// attributes; the other text fields start empty.
        /// </summary>
        private void LoadSearchResult(string xmlData, string repoName)
        {
            uz_items.Clear();
            RegisterButton.IsEnabled = false;

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not loaded while
            // parsing.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);

            XmlNode root = doc.DocumentElement;

            for (int i =0; i < root.ChildNodes.Count; i++)
            {
                XmlNode nodeT = root.ChildNodes[i];

                string appName = XMLQuery.GetAttribute(nodeT, StringTable.Write(-20645730));
                string path = XMLQuery.GetAttribute(nodeT, StringTable.Write(-20664603));
                string type = XMLQuery.GetAttribute(nodeT, StringTable.Write(-20664593));
                string fname = XMLQuery.GetAttribute(nodeT, StringTable.Write(-20664623));

                ApplicationItem item = new ApplicationItem(repoName, fname, true, string.Empty,
                    appName, path, string.Empty, string.Empty, string.Empty,
                    type, false, uz_myContext);
                uz_items.Add(item);
            }

            // Register becomes available only when at least one row was loaded.
            if (uz_items.Count > 0)
            {
                RegisterButton.IsEnabled = true;
            }



        }

        /// <summary>
        /// This reacts to highlighted rows, which are separate from each item's Selected flag. The
        /// three buttons are enabled only while at least one row is highlighted, and any exception
        /// leaves them disabled.
        /// </summary>
        private void OnAppGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectAllButton.IsEnabled = false;
            DeselectAllButton.IsEnabled = false;
            ViewMetadataButton.IsEnabled = false;

            try
            {
                if (AppGrid.SelectedItems.Count > 0)
                {
                    SelectAllButton.IsEnabled = true;
                    DeselectAllButton.IsEnabled = true;
                    ViewMetadataButton.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the highlighted rows and opens the metadata dialog modally with them and the
        /// shared model; nothing opens when no row is highlighted.
        /// </summary>
        private void OnViewMetadataClick(object sender, RoutedEventArgs e)
        {
            List<ApplicationItem> selectedItems = new List<ApplicationItem>();

            try {
                if (AppGrid.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < AppGrid.SelectedItems.Count; i++)
                    {
                        ApplicationItem temp = (ApplicationItem)AppGrid.SelectedItems[i];
                        selectedItems.Add(temp);
                    }
                }
            }
            catch { }

            if (selectedItems.Count > 0)
            {
                ChooseProdMetadata tampil = new ChooseProdMetadata(this, uz_myContext, selectedItems);
                tampil.ShowDialog();
            }
        }

        /// <summary>
        /// Sets Selected only on the highlighted rows, not on every row; Selected is the flag
        /// ValidateSelection uses to pick items for registration.
        /// </summary>
        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AppGrid.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < AppGrid.SelectedItems.Count; i++)
                    {
                        ApplicationItem tmp = (ApplicationItem)AppGrid.SelectedItems[i];
                        tmp.Selected = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears Selected on the highlighted rows only, leaving the other rows as they are.
        /// </summary>
        private void OnDeselectAllClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AppGrid.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < AppGrid.SelectedItems.Count; i++)
                    {
                        ApplicationItem tmp = (ApplicationItem)AppGrid.SelectedItems[i];
                        tmp.Selected = false;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Needs a chosen repository, which is passed to the browse dialog. That dialog is opened
        /// modeless with this window as its first argument.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            if (RepoSelector.SelectedIndex < 0) {
                MessageDialog.ShowInformation(StringTable.Write(-20666131));
                RepoSelector.Focus();
                ScanButton.IsEnabled = true;
                Cursor = null;
                return;
            }

            RepositoryInfo myRepo = (RepositoryInfo)RepoSelector.SelectedItem;
            //1. get dir selection from Browse
            DlgBrowseAppPath dlgBrowse = new DlgBrowseAppPath(this, uz_parent.Model, null, StringTable.Write(-20664636), string.Empty, myRepo);
            dlgBrowse.Show();
        }

        /// <summary>
        /// Fills the path box that BuildSearchRequest reads when the next scan starts.
        /// </summary>
        public void SetPathText(string path)
        {
            PathTextBox.Text = path;
        }
    }
}
