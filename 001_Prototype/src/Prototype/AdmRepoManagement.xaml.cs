namespace Prototype
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;

    using Prototype.Business.Model.Transport;

    /// <summary>
    /// Interaction logic for AdmRepoManagement.xaml
    /// </summary>
    public sealed partial class AdmRepoManagement : Window
    {
        /// <summary>
        /// The updating flag
        /// </summary>
        public bool IsUpdating = false;

        /// <summary>
        /// The data store
        /// </summary>
        internal AddressRuleSet Store = null;

        /// <summary>
        /// The _server datetime converter
        /// </summary>
        private CurstomDateTimeConverter dateTimeConverter = null;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmRepoManagement" /> class.
        /// </summary>
        public AdmRepoManagement()
        {
            this.InitializeComponent();
            // The window opens owned by the main window, so it stays above it and closes with it.
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            this.Store = new AddressRuleSet();
            // Fetches the converter declared in the window resources, so it must run after
            // InitializeComponent, which is what creates the resource dictionary.
            this.dateTimeConverter = (CurstomDateTimeConverter)this.Resources["ConvartTimeForwardBackward"];
            // Runs last, because it touches the grids and buttons, which exist only once
            // InitializeComponent has run.
            this.InitializeWindow();
        }

        #endregion

        #region private method

        /// <summary>
        /// Initializes the window state and loads the data.
        /// </summary>
        private void InitializeWindow()
        {
            this.Store.ClearAll();
            // Edit and Delete start disabled; only the SelectionChanged handlers turn them back
            // on, and only when exactly one row is selected.
            this.EditRepoButton.IsEnabled = false;
            this.DeleteRepoButton.IsEnabled = false;
            this.EditStagingButton.IsEnabled = false;
            this.DeleteStagingButton.IsEnabled = false;
            this.LoadAllData();
        }

        /// <summary>
        /// Sends a repository request for the specified staging item.
        /// </summary>
        /// <param name="item">The staging item.</param>
        /// <returns>The response, or null if the request failed.</returns>
        public static string RequestStagingDetails(StagingItem item)
        {
            // The result is the response text on success and null on failure, so callers must
            // check for null before using it.
            string response = string.Empty;
            RequestGenerator generator = new RequestGenerator(PrototypeModules.Publisher, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "GetFileFolder.do");
            generator.AddItem("RepoId", item.GetItemId());
            generator.AddItem("RepoName", item.Path);
            // The staging item's Path is sent both as RepoName and as ID, the folder listed.
            generator.AddItem("ID", item.Path);

            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader rspReader = requestHandler.SendRequest(generator, true);
            if (rspReader.IsSuccess)
            {
                response = rspReader.Response;
            }
            else
            {
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Sends a repository request for the specified staging item and node.
        /// </summary>
        /// <param name="item">The staging item.</param>
        /// <param name="node">The node.</param>
        /// <param name="isAll">Whether all staging areas are meant.</param>
        /// <returns>The response, or null if the request failed.</returns>
        public static string RequestStagingItem(StagingItem item, TreeNode node, bool isAll)
        {
            string response = string.Empty;
            RequestGenerator generator = new RequestGenerator(PrototypeModules.Publisher, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "GetFileFolder.do");
            generator.AddItem("RepoId", item.GetItemId());
            // The node key is sent both as RepoName and as ID, the folder listed, and isAll goes
            // out as the text "True" or "False".
            generator.AddItem("RepoName", node.Key);
            generator.AddItem("IsAllStagingArea", isAll.ToString());
            generator.AddItem("ID", node.Key);

            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader rspReader = requestHandler.SendRequest(generator, true);
            if (rspReader.IsSuccess)
            {
                response = rspReader.Response;
            }
            else
            {
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Gets the active staging areas.
        /// </summary>
        /// <returns>The active staging areas, or null if the request failed.</returns>
        public static List<StagingItem> GetActiveStagingAreas()
        {
            // An empty list means the request worked but no staging area was active; null means
            // the request failed.
            List<StagingItem> stagingList = new List<StagingItem>();

            RequestGenerator gen = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "admrepos");
            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader rspReader = requestHandler.SendRequest(gen, true);
            if (rspReader.IsSuccess)
            {
                // Staging areas come back in Data1 of the same "admrepos" reply that LoadAllData
                // reads, so this repeats the whole server call.
                string data = rspReader.Data1;

                XmlDocument xmlDocument = new XmlDocument();
                // With the resolver set to null, no external DTDs or entities are fetched while
                // the XML is parsed.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(data);

                XmlNode rootNode = xmlDocument.DocumentElement;

                for (int repoCounter = 0; repoCounter < rootNode.ChildNodes.Count; repoCounter++)
                {
                    XmlNode nodeArtina = rootNode.ChildNodes[repoCounter];

                    // Items are built with a null store because they are only used for filtering
                    // and never join this window's lists.
                    StagingItem tempItem = new StagingItem(nodeArtina, null);
                    if (tempItem.IsActive)
                    {
                        stagingList.Add(tempItem);
                    }
                }
            }
            else
            {
                stagingList = null;
            }
            return stagingList;
        }

        /// <summary>
        /// Loads the repositories and staging areas.
        /// </summary>
        public void LoadAllData()
        {
            // The cursor is reset only at the end of the method, not in a finally block, so an
            // exception in the request or the parsing leaves the busy cursor showing.
            this.Cursor = Cursors.AppStarting;

            // Both lists are cleared before the request, so a failed request leaves both grids
            // empty instead of showing old rows.
            this.Store.GetRepositories().Clear();
            this.Store.GetAdminDepotList().Clear();

            RequestGenerator gen = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "admrepos");
            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader rspReader = requestHandler.SendRequest(gen, true);
            if (rspReader.IsSuccess)
            {
                // One reply carries both sets: Response holds the repository XML and Data1 holds
                // the staging-area XML.
                string repdata = rspReader.Response;
                string depotdata = rspReader.Data1;

                this.LoadRepositories(repdata);
                this.LoadStagingAreas(depotdata);
            }
            this.Cursor = null;
        }

        /// <summary>
        /// Loads the repositories from the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        private void LoadRepositories(string data)
        {
            this.Store.GetRepositories().Clear();
            this.Store.RepositoryNames.Clear();

            // The grid is bound to the store's list itself, so later changes to that list, such as
            // a removal on delete, show up in the grid.
            this.RepoGrid.ItemsSource = this.Store.GetRepositories();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(data);

            XmlNode rootNode = xmlDocument.DocumentElement;
            for (int repoCounter = 0; repoCounter < rootNode.ChildNodes.Count; repoCounter++)
            {
                XmlNode nodeArtina = rootNode.ChildNodes[repoCounter];

                RepositoryInfo tempRepo = new RepositoryInfo(nodeArtina, this.Store);
                this.Store.GetRepositories().Add(tempRepo);
                // Keys are the repository id, trimmed and lower-cased. Dictionary.Add throws on a
                // duplicate key, so the server must not send two repositories whose ids match once
                // normalised.
                this.Store.RepositoryNames.Add(tempRepo.GetRepoId().ToLower().Trim(), tempRepo.RepoName);
            }
        }

        /// <summary>
        /// Loads the staging areas from the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        private void LoadStagingAreas(string data)
        {
            this.Store.GetAdminDepotList().Clear();
            this.StagingGrid.ItemsSource = this.Store.GetAdminDepotList();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(data);

            XmlNode rootNode = xmlDocument.DocumentElement;
            for (int repoCounter = 0; repoCounter < rootNode.ChildNodes.Count; repoCounter++)
            {
                XmlNode nodeArtina = rootNode.ChildNodes[repoCounter];

                StagingItem tempItem = new StagingItem(nodeArtina, this.Store);
                this.Store.GetAdminDepotList().Add(tempItem);
            }
        }

        #endregion

        #region button pressed for repo tab

        /// <summary>
        /// Refreshes the data from the repository tab.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void RefreshRepoButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the load runs synchronously on the UI thread, then
            // enabled again; if LoadAllData throws, the button stays disabled.
            this.RefreshRepoButton.IsEnabled = false;
            this.LoadAllData();
            this.RefreshRepoButton.IsEnabled = true;
        }

        /// <summary>
        /// Refreshes the data from the staging tab.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void RefreshStagingButton_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshStagingButton.IsEnabled = false;
            this.LoadAllData();
            this.RefreshStagingButton.IsEnabled = true;
        }

        /// <summary>
        /// Edits the selected repository.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void EditRepoButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.RepoGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(helpMessages.mach1274);
                return;
            }

            // The cast assumes RepoGrid holds only RepositoryInfo rows, which LoadRepositories
            // ensures.
            RepositoryInfo selData = (RepositoryInfo)this.RepoGrid.SelectedItem;
            // The dialog gets this window as its parent and a null item for "add", as
            // AddRepoButton_Click shows. Being modal, it blocks until closed.
            DlgAddEditRepository dlg_AddEditPersona = new DlgAddEditRepository(this, selData);
            dlg_AddEditPersona.ShowDialog();
        }

        /// <summary>
        /// Deletes the selected repository after confirmation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void DeleteRepoButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.RepoGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(helpMessages.mach1274);
                return;
            }

            RepositoryInfo selData = (RepositoryInfo)this.RepoGrid.SelectedItem;
            string deleteTitle = "repo '" + selData.RepoName + "'";
            bool isContinue = MessageDialog.ConfirmYesNo(deleteTitle);
            // Nothing is deleted unless the user confirms.
            if (isContinue == true)
            {
                this.DeleteRepository(selData);
            }
        }

        /// <summary>
        /// Deletes the specified repository.
        /// </summary>
        /// <param name="selection">The selection.</param>
        private void DeleteRepository(RepositoryInfo selection)
        {
            this.DeleteRepoButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                RequestGenerator gen = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_DELETE, "admrepodelete");
                // The repository id is sent under the key "RepoName".
                gen.AddItem("ID", selection.GetRepoId());
                ServiceRequestHandler requestHandler = new ServiceRequestHandler();
                ResponseReader rspReader = requestHandler.SendRequest(gen, true);
                if (rspReader.IsSuccess)
                {
                    // The row leaves the list only when the server reports at least one affected
                    // record. A failed request or zero records leaves the grid as it was, with no
                    // message.
                    if (rspReader.RecordsAffected > 0)
                    {
                        this.Store.GetRepositories().Remove(selection);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                // The finally block brings back the cursor and button even if the request throws;
                // the exception itself still propagates.
                this.DeleteRepoButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the dialog to add a repository.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void AddRepoButton_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditRepository dlg_AddEditPersona = new DlgAddEditRepository(this, null);
            dlg_AddEditPersona.ShowDialog();
        }

        #endregion

        #region button pressed for depot tab

        /// <summary>
        /// Edits the selected staging area.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void EditStagingButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.StagingGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(helpMessages.mach1274);
                return;
            }

            StagingItem selData = (StagingItem)this.StagingGrid.SelectedItem;
            DlgAddEditStagingArea dlg_AddEditPersona = new DlgAddEditStagingArea(this, selData);
            dlg_AddEditPersona.ShowDialog();
        }

        /// <summary>
        /// Deletes the selected staging area after confirmation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void DeleteStagingButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.StagingGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(helpMessages.mach1274);
                return;
            }

            StagingItem selData = (StagingItem)this.StagingGrid.SelectedItem;
            string deleteTitle = "staging area (depot) '" + selData.StagingName + "'";
            bool isContinue = MessageDialog.ConfirmYesNo(deleteTitle);
            if (isContinue == true)
            {
                this.DeleteStagingArea(selData);
            }
        }

        /// <summary>
        /// Deletes the specified staging area.
        /// </summary>
        /// <param name="selection">The selection.</param>
        private void DeleteStagingArea(StagingItem selection)
        {
            this.DeleteStagingButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                RequestGenerator gen = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_DELETE, "admdepotdelete");
                // The staging item id is sent under "RepoName", the same key the repository delete
                // uses.
                gen.AddItem("ID", selection.GetItemId());
                ServiceRequestHandler requestHandler = new ServiceRequestHandler();
                ResponseReader rspReader = requestHandler.SendRequest(gen, true);
                if (rspReader.IsSuccess)
                {
                    if (rspReader.RecordsAffected > 0)
                    {
                        this.Store.GetAdminDepotList().Remove(selection);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                this.DeleteStagingButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the dialog to add a staging area.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void AddStagingButton_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditStagingArea dlg_AddEditPersona = new DlgAddEditStagingArea(this, null);
            dlg_AddEditPersona.ShowDialog();
        }
        #endregion

        #region common button
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FooterCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion common button

        private void StagingGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.EditStagingButton.IsEnabled = false;
                this.DeleteStagingButton.IsEnabled = false;

                // Edit and Delete need exactly one selected row; zero rows or several rows leave
                // them disabled.
                if (this.StagingGrid.SelectedItems.Count == 1)
                {
                    this.EditStagingButton.IsEnabled = true;
                    this.DeleteStagingButton.IsEnabled = true;
                }
            }
            catch
            {
            }
        }

        private void RepoGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.EditRepoButton.IsEnabled = false;
                this.DeleteRepoButton.IsEnabled = false;

                if (this.RepoGrid.SelectedItems.Count == 1)
                {
                    this.EditRepoButton.IsEnabled = true;
                    this.DeleteRepoButton.IsEnabled = true;
                }
            }
            catch
            {
            }
        }
    }
}
