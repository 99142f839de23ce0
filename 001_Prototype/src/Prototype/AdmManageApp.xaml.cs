/*
 * Runs an administration window with two tabs: a grid of applications and a tree of directory
 * groups with their blocking rules. Every server call follows one pattern: build a
 * RequestGenerator, send it through a new ServiceRequestHandler, check ResponseReader.IsSuccess,
 * then parse the XML carried in Response or Data1/Data2. All parsed items go into one shared
 * AddressRuleSet, whose collections are bound to the grid and the tree. The application list and
 * its lookup sets load when the window is built or refreshed. The tree loads each time its tab is
 * selected. Context-menu handlers on the tree act on SecurityTree.SelectedItem, so the right-click
 * handler first makes the node under the pointer the selected one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

using Prototype.Business.Model;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;


namespace Prototype
{
    /// <summary>
    /// Interaction logic for AdmManageApp.xaml
    /// </summary>
    public sealed partial class AdmManageApp : Window
    {
        public bool IsReady = false;
        /// <summary>
        /// Holds every list this window shows: the Fill methods and BuildTree refill it,
        /// ApplicationsGrid and SecurityTree bind to its collections, and it is handed to each
        /// ApplicationItem, NamedItem, PFMember, MemberProduct and RepositoryInfo built here.
        /// </summary>
        internal AddressRuleSet Model = null;
        /// <summary>
        /// Taken from the window's XAML resources under the key DateTimeConverter during
        /// construction, after InitializeComponent has loaded those resources.
        /// </summary>
        private CurstomDateTimeConverter dateTimeConverter = null;
        public AdmManageApp()
        {
            // InitializeComponent must run first because the resource lookup and ConstructForm
            // below touch controls and resources that the XAML creates.
            InitializeComponent();

            // Making the main window the owner keeps this window on top of it.
            base.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            Model = new AddressRuleSet();
            dateTimeConverter = (CurstomDateTimeConverter)this.Resources["DateTimeConverter"];
            this.ConstructForm();

        }
        /// <summary>
        /// Prepares the window for first display: it clears the model, sizes the window and loads
        /// the application list.
        /// </summary>
        private void ConstructForm()
        {
            Model.ClearAll();
            // The window is 100 units smaller than the main window's restore size in each
            // direction, e.g. a restore size of 1200 by 800 gives 1100 by 700.
            this.Width = MainWindow.RestoreWidth - 100;
            this.Height = MainWindow.RestoreHeight - 100;
            // Both buttons stay disabled until ApplicationsGrid_SelectionChanged sees exactly one
            // selected row.
            EditButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;

            // LoadApplications is also a click handler, so it is called here with null sender and
            // args, which it never reads.
            LoadApplications(null, null);
        }
        /// <summary>
        /// SelectionChanged is a routed event, so this handler also runs for selection changes that
        /// bubble up from controls inside the tabs. Only an added item equal to TreeTab triggers a
        /// reload, and it reloads on every switch to that tab.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool hasAddedItem = e.AddedItems.Count > 0;
            if (hasAddedItem)
            {
                bool isApplicationsTab = e.AddedItems[0].Equals(ApplicationsTab);
                if (!isApplicationsTab)
                {
                    bool isTreeTab = e.AddedItems[0].Equals(TreeTab);
                    if (isTreeTab)
                    {
                        LoadGroupSecurity();
                    }
                }
            }
        }
        /// <summary>
        /// Asks for confirmation and deletes only when the user answers yes. With no selected row
        /// it shows a hint and sends nothing.
        /// </summary>
        private void DeleteApplication_Click(object sender, RoutedEventArgs e)
        {
            bool noSelection = ApplicationsGrid.SelectedItem == null;
            if (noSelection)
            {
                MessageDialog.ShowInformation("Please select an application");
            }
            else
            {
                ApplicationItem application = (ApplicationItem)ApplicationsGrid.SelectedItem;
                string message = "Do you want to delete " + application.AppName + " application. This action cannot be reversed";
                bool confirmed = MessageDialog.ConfirmYesNo(message);
                if (confirmed)
                {
                    this.DeleteApplication(application);
                }
            }
        }
        /// <summary>
        /// Sends a DELETEBHAPP request with the item's id and removes the row locally only when the
        /// server reports success and at least one affected record. For example, RecordsAffected of
        /// 0 leaves the row in the grid.
        /// </summary>
        private void DeleteApplication(ApplicationItem application)
        {
            // The button is disabled while the request runs so a second click cannot send the same
            // delete twice.
            DeleteButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                RequestGenerator request = new RequestGenerator(PrototypeModules.BOT_HUB, PrototypeAction.DELETE, "DELETEBHAPP");
                request.AddItem("ID", application.GetItemId());
                ServiceRequestHandler handler = new ServiceRequestHandler();
                ResponseReader reader = handler.SendRequest(request, true);
                bool success = reader.IsSuccess;
                if (success)
                {
                    bool deleted = reader.RecordsAffected > 0;
                    if (deleted)
                    {
                        this.Model.GetApplicationItems().Remove(application);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteButton.IsEnabled = true;
            }
        }
        private void EditApplication_Click(object sender, RoutedEventArgs e)
        {
            //EditApplication
            bool noSelection = ApplicationsGrid.SelectedItem == null;
            if (noSelection)
            {
                MessageDialog.ShowInformation("Please select an application");
            }
            else
            {
                ApplicationItem application = (ApplicationItem)ApplicationsGrid.SelectedItem;
                // The dialog gets this window and the selected item and is shown modally, so this
                // handler returns only after it closes.
                DlgEditApplication dialog = new DlgEditApplication(this, application);
                dialog.ShowDialog();
            }
        }
        private void BulkRegister_Click(object sender, RoutedEventArgs e)
        {
            //Bulk Registration
            DlgBulkRegister dialog = new DlgBulkRegister(this);
            dialog.ShowDialog();
        }
        private void RegisterApp_Click(object sender, RoutedEventArgs e)
        {
            //RegisterApp
            DlgRegisterApplication dialog = new DlgRegisterApplication(this);
            dialog.ShowDialog();
        }
        private void CreateNewApplication_Click(object sender, RoutedEventArgs e)
        {
            DlgCreateApplication dialog = new DlgCreateApplication(this);
            dialog.ShowDialog();
        }
        /// <summary>
        /// Reloads everything from one GETAPPS response. The list is cleared before the request, so
        /// a failed request leaves the grid empty. The region entries and the four lookup sets
        /// are filled before the application list.
        /// </summary>
        private void LoadApplications(object sender, RoutedEventArgs e)
        {
            // The busy cursor is reset at the end only on a normal return. An exception from the
            // request or from LoadXml in a Fill method leaves this method without reaching that
            // line.
            this.Cursor = Cursors.AppStarting;
            Model.GetApplicationItems().Clear();
            RequestGenerator request = new RequestGenerator(PrototypeModules.BOT_HUB, PrototypeAction.SELECT, "GETAPPS");
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader reader = handler.SendRequest(request, true);
            bool success = reader.IsSuccess;
            if (success)
            {
                string applications = reader.Response;
                string productFamilies = reader.GetAttributeValue("Repository");
                string products = reader.GetAttributeValue("Security");
                string indications = reader.GetAttributeValue("BatchRules");
                string repositories = reader.GetAttributeValue(StringTable.GetString(-20645848));
                string regions = reader.GetAttributeValue("DateTime");
                // Each Fill method parses its string with LoadXml, so each attribute must hold a
                // well-formed XML document with a root element.
                FillRegions(regions);
                this.FillProductFamilies(productFamilies);
                FillProducts(products);
                FillIndications(indications);
                FillRepositories(repositories);
                FillApplicationList(applications);
            }
            this.Cursor = null;
        }
        /// <summary>
        /// Each direct child of the root becomes a NamedItem. NamedItemNames maps the item's value,
        /// lower-cased and trimmed, to its Name; for example " AB1 " becomes the key "ab1".
        /// </summary>
        private void FillProductFamilies(string metadata)
        {
            // Both the list and the name map are cleared first so a reload replaces the previous
            // entries instead of adding to them.
            Model.GetNamedItems().Clear();
            Model.NamedItemNames.Clear();
            // A null XmlResolver stops LoadXml from fetching external resources the document
            // refers to. Every XmlDocument in this window is created the same way.
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                NamedItem repo = new NamedItem(node, this.Model);
                Model.GetNamedItems().Add(repo);
                Model.NamedItemNames.Add(repo.GetValue().ToLower().Trim(), repo.Name);
            }
        }
        /// <summary>
        /// Same pattern as FillProductFamilies, but builds PFMember items and keys MemberNames by
        /// each member's identifier, lower-cased and trimmed.
        /// </summary>
        private void FillProducts(string metadata)
        {
            Model.GetMembers().Clear();
            Model.MemberNames.Clear();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                PFMember repo = new PFMember(node, this.Model);
                Model.GetMembers().Add(repo);
                Model.MemberNames.Add(repo.GetIdentifier().ToLower().Trim(), repo.Name);
            }
        }
        /// <summary>
        /// Same pattern again: builds MemberProduct items and keys ProductNames by each product's
        /// identifier, lower-cased and trimmed.
        /// </summary>
        private void FillIndications(string metadata)
        {
            Model.GetProducts().Clear();
            Model.ProductNames.Clear();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                MemberProduct repo = new MemberProduct(node, this.Model);
                Model.GetProducts().Add(repo);
                Model.ProductNames.Add(repo.GetIdentifier().ToLower().Trim(), repo.Name);
            }
        }
        /// <summary>
        /// Builds RepositoryInfo items and maps each repository id, lower-cased and trimmed, to its
        /// RepoName in RepositoryNames.
        /// </summary>
        private void FillRepositories(string metadata)
        {
            Model.GetRepositories().Clear();
            Model.RepositoryNames.Clear();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                RepositoryInfo repo = new RepositoryInfo(node, this.Model);
                Model.GetRepositories().Add(repo);
                Model.RepositoryNames.Add(repo.GetRepoId().ToLower().Trim(), repo.RepoName);
            }
        }
        /// <summary>
        /// The grid is bound to the model's application collection itself, so the rows added in the
        /// loop below fill the same collection the grid shows.
        /// </summary>
        private void FillApplicationList(string metadata)
        {
            Model.GetApplicationItems().Clear();
            ApplicationsGrid.ItemsSource = Model.GetApplicationItems();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                ApplicationItem repo = new ApplicationItem(node, this.Model);
                Model.GetApplicationItems().Add(repo);
            }
        }
        /// <summary>
        /// Rebuilds the lookup entries from the region XML. Each direct child of the root yields
        /// one LookupItem that also keeps its source node.
        /// </summary>
        private void FillRegions(string metadata)
        {
            Model.GetLookupItems().Clear();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(metadata);
            XmlNode root = document.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                LookupItem repo = new LookupItem();
                repo.SetNode(node);
                repo.Key = XMLQuery.GetAttribute(node, "RegCode");
                repo.Text = XMLQuery.GetAttribute(node, "RegName");
                // Each entry keeps the region code as Key and the region name as Text. Its
                // friendly name joins the two with spaces and ends in a trailing space.
                repo.SetExtraText(repo.Key + " " + repo.Text + " ");
                Model.GetLookupItems().Add(repo);
            }
        }
        /// <summary>
        /// Edit and Delete act on a single application, so both are enabled only when exactly one
        /// row is selected. For example, two selected rows or none leave both disabled. Any
        /// exception in this handler is swallowed.
        /// </summary>
        private void ApplicationsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.EditButton.IsEnabled = false;
                this.DeleteButton.IsEnabled = false;
                bool singleSelection = this.ApplicationsGrid.SelectedItems.Count == 1;
                if (singleSelection)
                {
                    this.EditButton.IsEnabled = true;
                    this.DeleteButton.IsEnabled = true;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Binds the tree to the model's tree collection and clears it before the request. If the
        /// request fails, the tree stays empty.
        /// </summary>
        private void LoadGroupSecurity()
        {
            SecurityTree.ItemsSource = Model.GetTreeItems();
            Model.GetTreeItems().Clear();
            RequestGenerator request = new RequestGenerator(PrototypeModules.ADM, PrototypeAction.SELECT, "DELAPPPUB");
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader reader = handler.SendRequest(request, true);
            bool success = reader.IsSuccess;
            if (success)
            {
                string xml = reader.Response;
                this.BuildTree(xml);
            }
        }
        /// <summary>
        /// Puts a synthetic root labelled DIRECTORY GROUPS above the response's top-level elements.
        /// Each of those elements is added beneath it recursively, and the root starts expanded so
        /// the first level is visible.
        /// </summary>
        public void BuildTree(string groups)
        {
            // Cleared again here because BuildTree is public and can be called without going
            // through LoadGroupSecurity.
            Model.GetTreeItems().Clear();
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(groups);
            AppCache root = new AppCache("No", "No", "DIRECTORY GROUPS", document.DocumentElement);
            Model.GetTreeItems().Add(root);
            XmlNode rootNode = document.DocumentElement;
            for (int count = 0; count < rootNode.ChildNodes.Count; count++)
            {
                XmlNode node = rootNode.ChildNodes[count];
                this.AddGroups(node, root);
            }
            root.IsExpanded = true;
        }
        /// <summary>
        /// Depth-first recursion that builds one AppCache per XML node from its SAAPPID, GroupSid
        /// and isEditable attributes, so the tree follows document order and nesting.
        /// </summary>
        private void AddGroups(XmlNode node, AppCache parent)
        {
            string appId = XMLQuery.GetAttribute(node, "SAAPPID");
            string groupsid = XMLQuery.GetAttribute(node, "GroupSid");
            string editable = XMLQuery.GetAttribute(node, "isEditable");
            AppCache security = new AppCache(appId, groupsid, editable, node);
            // With a null parent the node becomes a top-level tree item; otherwise it joins the
            // parent's ChildList. BuildTree always passes its synthetic root.
            bool noParent = parent == null;
            if (noParent)
            {
                Model.GetTreeItems().Add(security);
            }
            else
            {
                parent.ChildList.Add(security);
            }
            for (int count = 0; count < node.ChildNodes.Count; count++)
            {
                XmlNode child = node.ChildNodes[count];
                this.AddGroups(child, security);
            }
        }
        private void TreeRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadGroupSecurity();
        }
        private void CollapseAll_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllExpanded(false);
        }
        private void ExpandAll_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllExpanded(true);
        }
        /// <summary>
        /// Walks every top-level item and lets SetExpanded recurse through all descendants, so the
        /// whole tree opens or closes.
        /// </summary>
        private void SetAllExpanded(bool expanded)
        {
            for (int index = 0; index < Model.GetTreeItems().Count; index++)
            {
                AppCache item = Model.GetTreeItems()[index];
                this.SetExpanded(item, expanded);
            }
        }
        /// <summary>
        /// Recursively sets IsExpanded on the item and every descendant. The null check covers the
        /// context-menu handlers below when no tree node is selected.
        /// </summary>
        private void SetExpanded(AppCache item, bool expanded)
        {
            if (item == null)
            {
                return;
            }
            item.IsExpanded = expanded;
            for (int index = 0; index < item.ChildList.Count; index++)
            {
                AppCache child = item.ChildList[index];
                this.SetExpanded(child, expanded);
            }
        }
        /// <summary>
        /// The toggle handler passes true and the untoggle handler passes false. SetBlockingRepo
        /// hands that flag unchanged to DlgApplySecurity.
        /// </summary>
        private void mngapptrv_toggleblocking(object sender, RoutedEventArgs e)
        {
            //mngapptrv_toggleblocking
            AppCache item = (AppCache)SecurityTree.SelectedItem;
            this.SetBlockingRepo(item, true);
        }
        private void mngapptrv_untoggleblocking(object sender, RoutedEventArgs e)
        {
            AppCache item = (AppCache)SecurityTree.SelectedItem;
            this.SetBlockingRepo(item, false);
        }
        /// <summary>
        /// Fetches blocking data with UPDGRPBLOCK for the selected node's Text and opens
        /// DlgApplySecurity with three pipe-delimited id strings and three item lists. With no
        /// selection it returns without a request.
        /// </summary>
        private void SetBlockingRepo(AppCache selected, bool action)
        {
            if (selected == null)
            {
                return;
            }
            RequestGenerator request = new RequestGenerator(PrototypeModules.ADM, PrototypeAction.SELECT, "UPDGRPBLOCK");
            request.AddItem("GroupSId", selected.Text);
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader reader = handler.SendRequest(request, true);
            bool success = reader.IsSuccess;
            if (success)
            {
                string appID = string.Empty;
                string groupID = string.Empty;
                string appIDList = string.Empty;
                // An Application node contributes only its own Text. Any other node contributes
                // the SAAPPID of every RepoGroup element under its XML parent, i.e. the node and
                // its RepoGroup siblings.
                bool isApplication = TextOption.TextEquals(selected.GetKind(), "Application");
                if (isApplication)
                {
                    appIDList = appIDList + "|" + selected.Text;
                }
                else
                {
                    XmlNodeList lst = selected.GetNode().ParentNode.SelectNodes("RepoGroup");
                    for (int i = 0; i < lst.Count; i++)
                    {
                        XmlNode nd = lst[i];
                        appIDList = appIDList + "|" + XMLQuery.GetAttribute(nd, "SAAPPID");
                    }
                }
                // Response, Data1 and Data2 each carry a separate XML document. Each is parsed
                // below, and every row goes into its list whether blocked or not.
                string blockingxml = reader.Response;
                string appfeaturesxml = reader.Data1;
                string repofeaturesxml = reader.Data2;
                ObservableCollection<SequenceGroup> blocklist = new ObservableCollection<SequenceGroup>();
                ObservableCollection<UserRecord> featurelist = new ObservableCollection<UserRecord>();
                ObservableCollection<ApplicationItem> repolist = new ObservableCollection<ApplicationItem>();
                XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
                xmldoc.LoadXml(blockingxml);
                XmlNode root = xmldoc.DocumentElement;
                // Every row of Response becomes a UserRecord, but only rows whose IsBlocked
                // attribute reads as true add their user id to appID.
                for (int count = 0; count < root.ChildNodes.Count; count++)
                {
                    XmlNode node = root.ChildNodes[count];
                    bool isblocked = TextOption.GetBoolFromString(XMLQuery.GetAttribute(node, "IsBlocked"));
                    UserRecord featuride = new UserRecord(node, null);
                    featurelist.Add(featuride);
                    if (isblocked)
                    {
                        appID = appID + "|" + featuride.GetUserId();
                    }
                }
                XmlDocument appfeaturexmldoc = new XmlDocument { XmlResolver = null };
                appfeaturexmldoc.LoadXml(appfeaturesxml);
                XmlNode appnodes = appfeaturexmldoc.DocumentElement;
                // Data1 rows become SequenceGroup entries; blocked ones add their id to groupID.
                for (int count2 = 0; count2 < appnodes.ChildNodes.Count; count2++)
                {
                    XmlNode node2 = appnodes.ChildNodes[count2];
                    bool isblocked2 = TextOption.GetBoolFromString(XMLQuery.GetAttribute(node2, "IsBlocked"));
                    SequenceGroup features = new SequenceGroup(node2);
                    blocklist.Add(features);
                    if (isblocked2)
                    {
                        groupID = groupID + "|" + features.GetId();
                    }
                }
                XmlDocument repofeaturexmldoc = new XmlDocument { XmlResolver = null };
                repofeaturexmldoc.LoadXml(repofeaturesxml);
                XmlNode repofeaturedoc = repofeaturexmldoc.DocumentElement;
                // Every Data2 row becomes an ApplicationItem, with no blocked filter.
                for (int count3 = 0; count3 < repofeaturedoc.ChildNodes.Count; count3++)
                {
                    XmlNode node3 = repofeaturedoc.ChildNodes[count3];
                    ApplicationItem app = new ApplicationItem(node3, this.Model);
                    repolist.Add(app);
                }
                // Each list is trimmed of outer pipes, lower-cased and wrapped in single pipes.
                // For example "|A1|B2" becomes "a1|b2" and then "|a1|b2|", so every id sits
                // between two pipes; an empty list becomes "||".
                appID = appID.Trim(new char[]
				{
					'|'
				}).ToLower();
                appID = "|" + appID + "|";
                groupID = groupID.Trim(new char[]
				{
					'|'
				}).ToLower();
                groupID = "|" + groupID + "|";
                appIDList = appIDList.Trim(new char[]
                {
                    '|'
                }).ToLower();
                appIDList = "|" + appIDList + "|";
                DlgApplySecurity dlg = new DlgApplySecurity(this, appID, groupID, appIDList, featurelist, blocklist, repolist, action);
                dlg.ShowDialog();
            }
        }
        /// <summary>
        /// A right-click does not select a tree node by itself. Focusing the TreeViewItem under the
        /// pointer selects it, so the context-menu handlers that read SecurityTree.SelectedItem act
        /// on that node. Clicks outside any item are left alone.
        /// </summary>
        private void SecurityTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = FindTreeViewItem(e.OriginalSource as DependencyObject);
            bool found = item != null;
            if (found)
            {
                item.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest TreeViewItem ancestor,
        /// or the element itself if it is one. Returns null when the walk reaches the top without
        /// finding one.
        /// </summary>
        private static TreeViewItem FindTreeViewItem(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            TreeViewItem item = source as TreeViewItem;
            return item;
        }
        /// <summary>
        /// Resets the detail area on every selection change and loads blocked entries only for
        /// nodes whose kind is Application. Each stage swallows its own exceptions, so a failure
        /// leaves the panel collapsed or partly filled instead of raising an error.
        /// </summary>
        private void SecurityTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            NodeTitleLabel.Content = string.Empty;
            DetailPanel.Visibility = Visibility.Collapsed;
            try
            {
                // The grids are given empty ObservableCollections the first time so the casts
                // below and in FillBlockUser always find a collection of the expected type.
                bool noGroupSource = this.AccountsGrid.ItemsSource == null;
                if (noGroupSource)
                {
                    this.AccountsGrid.ItemsSource = new ObservableCollection<SequenceGroup>();
                }
                bool noUserSource = this.RolesGrid.ItemsSource == null;
                if (noUserSource)
                {
                    this.RolesGrid.ItemsSource = new ObservableCollection<UserRecord>();
                }
            }
            catch
            {
            }
            try
            {
                ObservableCollection<SequenceGroup> list = (ObservableCollection<SequenceGroup>)this.AccountsGrid.ItemsSource;
                ObservableCollection<UserRecord> featurelist = (ObservableCollection<UserRecord>)this.RolesGrid.ItemsSource;
                list.Clear();
                featurelist.Clear();
            }
            catch
            {
            }
            try
            {
                AppCache selected = (AppCache)SecurityTree.SelectedItem;
                bool hasSelection = selected != null;
                if (hasSelection)
                {
                    bool isApplication = TextOption.TextEquals(selected.GetKind(), "Application");
                    if (isApplication)
                    {
                        this.LoadBlockUser(selected);
                    }
                }
            }
            catch
            {
            }
        }
        private void LoadBlockUser(AppCache selected)
        {
            RequestGenerator request;
            ServiceRequestHandler handler;
            ResponseReader reader;
            // When the node's user image is not visible, only the title and label are shown and no
            // request is sent. Otherwise GETSECFORADMIN is queried with the node's Text as AppID,
            // and the panel appears only if that request succeeds.
            bool imageNotVisible = selected.IsUserImageVisible != Visibility.Visible;
            if (imageNotVisible)
            {
                NodeTitleLabel.Content = selected.Text;
                // HasUserImage chooses the label: FEATURE NAME when true, GROUP NAME otherwise.
                bool isFeature = selected.HasUserImage();
                if (isFeature)
                {
                    NodeStatusLabel.Content = "FEATURE NAME:";
                }
                else
                {
                    NodeStatusLabel.Content = "GROUP NAME:";
                }
                DetailPanel.Visibility = Visibility.Visible;
            }
            else
            {
                request = new RequestGenerator(PrototypeModules.ADM, PrototypeAction.SELECT, "GETSECFORADMIN");
                request.AddItem("AppID", selected.Text);
                handler = new ServiceRequestHandler();
                reader = handler.SendRequest(request, true);
                bool success = reader.IsSuccess;
                if (success)
                {
                    string xml = reader.Response;
                    this.FillBlockUser(xml, reader.Data1);
                    NodeTitleLabel.Content = selected.Text;
                    bool isFeature = selected.HasUserImage();
                    if (isFeature)
                    {
                        NodeStatusLabel.Content = "FEATURE NAME:";
                    }
                    else
                    {
                        NodeStatusLabel.Content = "GROUP NAME:";
                    }
                    DetailPanel.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Refills the two detail grids with blocked rows only. Rows of the first document become
        /// UserRecord entries in RolesGrid, and rows of the second become SequenceGroup entries in
        /// AccountsGrid. Rows whose IsBlocked attribute does not read as true are skipped.
        /// </summary>
        private void FillBlockUser(string groups, string FeatureList)
        {
            // Both casts depend on SecurityTree_SelectedItemChanged having set these ItemsSource
            // values to collections of these exact types.
            ObservableCollection<SequenceGroup> grouplist = (ObservableCollection<SequenceGroup>)this.AccountsGrid.ItemsSource;
            ObservableCollection<UserRecord> featurelist = (ObservableCollection<UserRecord>)this.RolesGrid.ItemsSource;
            grouplist.Clear();
            featurelist.Clear();
            XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
            xmldoc.LoadXml(groups);
            XmlNode root = xmldoc.DocumentElement;
            for (int count = 0; count < root.ChildNodes.Count; count++)
            {
                XmlNode node = root.ChildNodes[count];
                bool isblocked = TextOption.GetBoolFromString(XMLQuery.GetAttribute(node, "IsBlocked"));
                if (isblocked)
                {
                    UserRecord row = new UserRecord(node, null);
                    featurelist.Add(row);
                }
            }
            XmlDocument xmlfeaturedoc = new XmlDocument { XmlResolver = null };
            xmlfeaturedoc.LoadXml(FeatureList);
            XmlNode xn_featurelist = xmlfeaturedoc.DocumentElement;
            for (int count2 = 0; count2 < xn_featurelist.ChildNodes.Count; count2++)
            {
                XmlNode nd = xn_featurelist.ChildNodes[count2];
                bool isblocked2 = TextOption.GetBoolFromString(XMLQuery.GetAttribute(nd, "IsBlocked"));
                if (isblocked2)
                {
                    SequenceGroup row2 = new SequenceGroup(nd);
                    grouplist.Add(row2);
                }
            }
        }
        /// <summary>
        /// Loads the directory groups with GETDIRGROUPS and opens the preview dialog with one
        /// UserRecord per top-level element. The button stays disabled until the modal dialog
        /// closes or the request fails.
        /// </summary>
        private void UsersAndGroupsSecurity_Click(object sender, RoutedEventArgs e)
        {
            PreviewSecurityButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            ObservableCollection<UserRecord> securitygroup = new ObservableCollection<UserRecord>();
            RequestGenerator request = new RequestGenerator(PrototypeModules.BOT_HUB, PrototypeAction.SELECT, "GETDIRGROUPS");
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader reader = handler.SendRequest(request, true);
            // The cursor is reset right after the request returns, so it is already normal while
            // the response is parsed and the dialog is open.
            this.Cursor = null;
            bool success = reader.IsSuccess;
            if (success)
            {
                XmlDocument document = new XmlDocument { XmlResolver = null };
                document.LoadXml(reader.Response);
                XmlNode root = document.DocumentElement;
                for (int count = 0; count < root.ChildNodes.Count; count++)
                {
                    XmlNode node = root.ChildNodes[count];
                    UserRecord grp = new UserRecord(node, this.Model);
                    securitygroup.Add(grp);
                }
                DlgSecurityPreview dlgsms = new DlgSecurityPreview(this, securitygroup);
                dlgsms.ShowDialog();
            }
            PreviewSecurityButton.IsEnabled = true;
        }
        /// <summary>
        /// Expands or collapses only the selected node and its descendants; the handler below
        /// collapses them. With nothing selected, SetExpanded receives null and does nothing.
        /// </summary>
        private void mngapptrv_expandall(object sender, RoutedEventArgs e)
        {
            AppCache item = (AppCache)SecurityTree.SelectedItem;
            this.SetExpanded(item, true);
        }
        private void mngapptrv_collapseall(object sender, RoutedEventArgs e)
        {
            AppCache item = (AppCache)SecurityTree.SelectedItem;
            this.SetExpanded(item, false);
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
