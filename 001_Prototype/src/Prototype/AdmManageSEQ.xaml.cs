/*
 * Loads reference data and a tree of sequences from a service, shows the entries of a chosen
 * sequence in a grid, and sends edited entries back. The constructor calls InitializeView, which
 * runs LoadSetup to fill the lookup collections in DataModel, then LoadTree, which turns the
 * server's XML into a recursive tree of AppCache items. Selecting a tree item only updates labels
 * and enables Refresh. Refresh loads the entries through LoadSequence and LoadEntries, which keep
 * the parsed XmlDocument in sequenceDocument. Save serializes that same document, and
 * RefreshEntryState rebuilds the entries from the reply. The Save and Edit buttons are kept
 * opposite to each other, and the public EnableSave and RefreshEntryState are reachable through
 * the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Controls.Primitives;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for AdmManageSEQ.xaml
    /// </summary>
    public sealed partial class AdmManageSEQ : Window
    {
        /// <summary>
        /// Set by the constructor and reset to null in Window_Closed, so it refers to the most
        /// recently constructed window until a window of this type closes.
        /// </summary>
        public static AdmManageSEQ Instance = null;

        public bool IsLoading = false;

        /// <summary>
        /// Holds every collection the tree and grid are bound to; the loaders clear and refill
        /// these collections rather than replacing them.
        /// </summary>
        internal AddressRuleSet DataModel = null;

        private CurstomDateConverter dateConverter = null;

        /// <summary>
        /// The document last parsed by LoadEntries; the entries in the grid are built from its
        /// child nodes, and SaveButton_Click sends its OuterXml, so both must come from the same
        /// load.
        /// </summary>
        private XmlDocument sequenceDocument = null;
        /// <summary>
        /// Path of the sequence whose entries last loaded successfully; LoadSequence resets it to
        /// null first, so a failed load leaves nothing that can be saved.
        /// </summary>
        private string selectedSequence = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdmManageSEQ()
        {
            // Must run first because the rest of the constructor and InitializeView use the named
            // controls and resources defined in XAML.
            InitializeComponent();

            AdmManageSEQ.Instance = this;
            this.Owner = (Window)MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;

            this.DataModel = new AddressRuleSet();

            // Direct cast, so a resource stored under this key with another type throws here.
            this.dateConverter = (CurstomDateConverter)this.Resources["MyDateConverter"];

            this.InitializeView();
        }

        // -------------------------

        private void InitializeView()
        {
            // Runs once from the constructor: it resets the model, sizes the window, disables the
            // action buttons, binds the grid and then loads the reference data followed by the
            // tree.
            this.DataModel.ClearAll();
            // Size is derived from the main window's restore size, e.g. 1200 by 900 gives 1000 by
            // 750.
            this.Width = MainWindow.RestoreWidth - 200;
            this.Height = MainWindow.RestoreHeight - 150; ;

            // These stay disabled until a tree selection or loaded entries enable them.
            this.MetadataButton.IsEnabled = false;
            this.RefreshButton.IsEnabled = false;
            this.SaveButton.IsEnabled = false;
            this.EditEntryButton.IsEnabled = false;
            
            // The grid keeps this collection as its source; later code only clears and adds to
            // what GetSequenceEntries returns, so the binding is set just once.
            EntryGrid.ItemsSource = this.DataModel.GetSequenceEntries();
            // Called directly with null arguments because it has an event-handler signature; it
            // does not read sender or e.
            this.LoadSetup(null,null);

            this.LoadTree();
        }

        /// <summary>
        /// A single request returns six XML lists: the response body holds the application items,
        /// and five attributes hold the other lists. If the request fails, only the application
        /// items and sequence entries are cleared, and the other lists keep their earlier contents.
        /// A parse error in any list is not caught here, so the cursor is reset only on a normal
        /// return.
        /// </summary>
        private void LoadSetup(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.AppStarting;

            this.DataModel.GetApplicationItems().Clear();
            this.DataModel.GetSequenceEntries().Clear();

            RequestGenerator request = new RequestGenerator(PrototypeModules.Administration, PrototypeAction.GET, EPConstants.SEQ_GET);
            ServiceRequestHandler handler = new ServiceRequestHandler();

            ResponseReader response = handler.SendRequest(request, true);
            if (response.IsSuccess)
            {
                string applications = response.Response;
                string namedItems = response.GetAttributeValue(EPConstants.WHR_INFO);
                string members = response.GetAttributeValue(EPConstants.SAR_ACTION_OBJECT);
                string products = response.GetAttributeValue(EPConstants.SPF_TYPE);
                string repositories = response.GetAttributeValue(EPConstants.SPF_GROUP_BY);
                string lookupItems = response.GetAttributeValue(EPConstants.SPF_I18N);

                // Each loader clears and refills its own collection before parsing, so calling
                // LoadSetup again replaces the lists instead of appending to them.
                LoadLookupItems(lookupItems);
                this.LoadNamedItems(namedItems);
                this.LoadMembers(members);
                this.LoadProducts(products);
                this.LoadRepositories(repositories);
                this.LoadApplicationItems(applications);
            }

            this.Cursor = null;
        }

        /// <summary>
        /// Every child of the root element becomes a NamedItem. NamedItemNames maps the item's
        /// value, lowercased and trimmed, to its name, so " Abc " and "abc" give the same key.
        /// Malformed XML makes LoadXml throw, and nothing here catches it.
        /// </summary>
        private void LoadNamedItems(string xml)
        {
            this.DataModel.GetNamedItems().Clear();
            this.DataModel.NamedItemNames.Clear();

            // Setting XmlResolver to null stops the parser from resolving external resources
            // referenced by the XML.
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            // ChildNodes covers every child node, not only elements, so each one, including any
            // comment node, is passed to the item constructor.
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];
                
                NamedItem item = new NamedItem(node, this.DataModel);
                
                this.DataModel.GetNamedItems().Add(item);
                this.DataModel.NamedItemNames.Add(item.GetValue().ToLower().Trim(), item.Name);
            }
        }

        /// <summary>
        /// Same pattern as LoadNamedItems: each child becomes a PFMember, and MemberNames is keyed
        /// by the lowercased, trimmed identifier.
        /// </summary>
        private void LoadMembers(string xml)
        {
            this.DataModel.GetMembers().Clear();
            this.DataModel.MemberNames.Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];
                
                PFMember item = new PFMember(node, this.DataModel);
                
                this.DataModel.GetMembers().Add(item);
                this.DataModel.MemberNames.Add(item.GetIdentifier().ToLower().Trim(), item.Name);
            }
        }

        /// <summary>
        /// Same pattern: each child becomes a MemberProduct, and ProductNames is keyed by the
        /// lowercased, trimmed identifier.
        /// </summary>
        private void LoadProducts(string xml)
        {
            this.DataModel.GetProducts().Clear();
            this.DataModel.ProductNames.Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];
                
                MemberProduct item = new MemberProduct(node, this.DataModel);
                
                this.DataModel.GetProducts().Add(item);
                this.DataModel.ProductNames.Add(item.GetIdentifier().ToLower().Trim(), item.Name);
            }
        }

        /// <summary>
        /// Same pattern: each child becomes a RepositoryInfo, and RepositoryNames maps the
        /// lowercased, trimmed repository id to RepoName.
        /// </summary>
        private void LoadRepositories(string xml)
        {
            this.DataModel.GetRepositories().Clear();
            this.DataModel.RepositoryNames.Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];
                
                RepositoryInfo item = new RepositoryInfo(node, this.DataModel);

                this.DataModel.GetRepositories().Add(item);
                this.DataModel.RepositoryNames.Add(item.GetRepoId().ToLower().Trim(), item.RepoName);
            }
        }

        /// <summary>
        /// Fills only the application item list; unlike the other loaders, there is no name map to
        /// keep in step.
        /// </summary>
        private void LoadApplicationItems(string xml)
        {
            this.DataModel.GetApplicationItems().Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];
                
                ApplicationItem item = new ApplicationItem(node, this.DataModel);
                
                this.DataModel.GetApplicationItems().Add(item);
            }
        }

        /// <summary>
        /// Builds each LookupItem by hand from the Key and Text attributes of its node.
        /// </summary>
        private void LoadLookupItems(string xml)
        {
            this.DataModel.GetLookupItems().Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];

                LookupItem item = new LookupItem();
                item.SetNode(node);
                item.Key = XMLQuery.GetAttribute(node, EPConstants.SPF_KEY);
                item.Text = XMLQuery.GetAttribute(node, EPConstants.SPF_TEXT);
                // Extra text is Key, then the separator constant, then Text, then the directory
                // constant; for key K and text T it is K + separator + T + directory.
                item.SetExtraText(item.Key + EPConstants.SPF_PARAMETER_SEPARATOR + item.Text + EPConstants.SPF_DIRECTORY);

                this.DataModel.GetLookupItems().Add(item);
            }
        }

        private void LoadTree()
        {
            // The tree is bound before the collection is cleared and refilled, so it shows
            // whatever BuildTree adds.
            this.ItemTree.ItemsSource = this.DataModel.GetTreeItems();

            this.DataModel.GetTreeItems().Clear();

            // Clearing the entries empties the grid when the tree reloads, since no sequence is
            // shown any more.
            this.DataModel.GetSequenceEntries().Clear();

            // The tree is rebuilt only when this request succeeds; on failure the tree and grid
            // stay empty.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Repository, PrototypeAction.GET, EPConstants.SEQ_ALL_SEQUENCE);
            ServiceRequestHandler handler = new ServiceRequestHandler();

            ResponseReader response = handler.SendRequest(request, true);
            if (response.IsSuccess)
            {
                string xml = response.Response;

                this.BuildTree(xml);
            }
        }

        public void BuildTree(string xml)
        {
            // Public so other code can rebuild the tree from XML it already has. The result is one
            // synthetic top-level item that wraps the document element and uses SPF_ROOT for its
            // image, text and mode image. Each child of the document element becomes a subtree
            // under it, and that root starts expanded.
            this.DataModel.GetTreeItems().Clear();

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);

            AppCache rootItem = new AppCache(EPConstants.SPF_ROOT, EPConstants.SPF_ROOT, EPConstants.SPF_ROOT, document.DocumentElement);

            this.DataModel.GetTreeItems().Add(rootItem);

            XmlNode root = document.DocumentElement;
            for (int index = 0; index < root.ChildNodes.Count; index++)
            {
                XmlNode node = root.ChildNodes[index];

                this.AddTreeNode(node, rootItem);
            }

            rootItem.IsExpanded = true;
        }

        /// <summary>
        /// Depth-first: creates the item from the node's image and text attributes, attaches it,
        /// then recurses into every child node, so the recursion depth equals the XML nesting
        /// depth.
        /// </summary>
        private void AddTreeNode(XmlNode node, AppCache parent)
        {
            string userImage = XMLQuery.GetAttribute(node, EPConstants.SAR_USER_IMAGE);
            string text = XMLQuery.GetAttribute(node, EPConstants.SPF_TEXT);
            string modeImage = XMLQuery.GetAttribute(node, EPConstants.SAR_MODE_IMAGE);
            AppCache item = new AppCache(userImage, text, modeImage, node);

            // With a null parent the item becomes top-level; the calls in this window always pass
            // a parent.
            if (parent == null)
            {
                this.DataModel.GetTreeItems().Add(item);
            }
            else
            {
                parent.ChildList.Add(item);
            }

            for (int index = 0; index < node.ChildNodes.Count; index++)
            {
                XmlNode child = node.ChildNodes[index];

                this.AddTreeNode(child, item);
            }
        }
        
        // -------------------------

        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            this.LoadTree();
        }

        private void CollapseAllButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllExpanded(false);
        }

        private void ExpandAllButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllExpanded(true);
        }

        private void SetAllExpanded(bool expanded)
        {
            // Recurses from every top-level item, so every node at every depth gets the same
            // state.
            for (int index = 0; index < this.DataModel.GetTreeItems().Count; index++)
            {
                AppCache item = this.DataModel.GetTreeItems()[index];
                this.SetExpanded(item, expanded);
            }
        }

        private void SetExpanded(AppCache item, bool expanded)
        {
            // Sets the item first, then applies the same value to each descendant.
            item.IsExpanded = expanded;
            for (int index = 0; index < item.ChildList.Count; index++)
            {
                AppCache child = item.ChildList[index];

                this.SetExpanded(child, expanded);
            }
        }

        // -------------------------

        private void ItemTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its TreeViewItem and focuses it. A TreeViewItem
            // that gets focus becomes selected, so a right-click selects the row. Marking the
            // event handled stops further routing of this right-button press.
            TreeViewItem treeViewItem = FindTreeViewItem(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        private static TreeViewItem FindTreeViewItem(DependencyObject source)
        {
            // Stops at the first TreeViewItem ancestor, or returns null when the top of the visual
            // tree is reached without one.
            while (source != null && !(source is TreeViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            TreeViewItem treeViewItem = source as TreeViewItem;

            return treeViewItem;
        }

        private void ItemTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Any change of selection drops the grid entries and disables Save, Edit and
                // Refresh, so the user must press Refresh to load the new item.
                this.DataModel.GetSequenceEntries().Clear();

                this.SaveButton.IsEnabled = false;
                this.EditEntryButton.IsEnabled = false;
                this.RefreshButton.IsEnabled = false;

                AppCache selected = (AppCache)this.ItemTree.SelectedItem;
                // Items that show a mode image are handled as if nothing were selected.
                if (selected != null && selected.IsModeImageVisible == Visibility.Visible)
                {
                    selected = null;
                }

                if (selected == null)
                {
                    this.SelectedTextLabel.Content = string.Empty;
                    this.ModeLabel.Content = string.Empty;
                    this.OwnerLabel.Content = string.Empty;
                }
                else
                {
                    this.SelectedTextLabel.Content = selected.Text;
                    // The owner label shows the Text attribute of the selected item's parent XML
                    // node.
                    this.OwnerLabel.Content = XMLQuery.GetAttribute(selected.GetNode().ParentNode, EPConstants.SPF_TEXT);

                    if (selected.IsPublished())
                    {
                        this.ModeLabel.Content = EPConstants.ALL;
                    }
                    else
                    {
                        this.ModeLabel.Content = EPConstants.ADMIN;
                    }

                    // Refresh is enabled only for a usable selection; an exception in this block
                    // is swallowed and leaves the buttons disabled.
                    this.RefreshButton.IsEnabled = true;
                }
            }
            catch { }
        }

        private void LoadSequence(AppCache item)
        {
            // Runs only for items that show a user image. The item path is sent as the sequence
            // key. selectedSequence is set only after a successful reply, and the labels are set
            // both before the request and again after it succeeds.
            this.selectedSequence = null;

            //
            // Content.
            if (item.IsUserImageVisible == Visibility.Visible)
            {
                this.SelectedTextLabel.Content = item.Text;

                if (item.IsPublished())
                {
                    this.ModeLabel.Content = EPConstants.ALL;
                }
                else
                {
                    this.ModeLabel.Content = EPConstants.ADMIN;
                }

                RequestGenerator request = new RequestGenerator(PrototypeModules.Repository, PrototypeAction.GET, EPConstants.SEQ_BY_SEQUENCE);
                request.AddItem(EPConstants.SEQ_SEQUENCE, item.GetPath());

                ServiceRequestHandler handler = new ServiceRequestHandler();
                ResponseReader response = handler.SendRequest(request, true);
                if (response.IsSuccess)
                {
                    this.selectedSequence = item.GetPath();

                    // Data1 is passed along, but LoadEntries does not read its second argument.
                    this.LoadEntries(response.Response, response.Data1);
                    this.SelectedTextLabel.Content = item.Text;

                    if (item.IsPublished())
                    {
                        this.ModeLabel.Content = EPConstants.ALL;
                    }
                    else
                    {
                        this.ModeLabel.Content = EPConstants.ADMIN;
                    }
                }
            }
        }

        private void LoadEntries(string xml, string data)
        {
            // Children are read from last to first, so the grid shows them in reverse document
            // order; children A, B, C appear as C, B, A. The parsed document is kept so that Save
            // can serialize it later.
            this.DataModel.GetSequenceEntries().Clear();
            
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            this.sequenceDocument = document;
            for (int index = document.DocumentElement.ChildNodes.Count - 1; index >= 0; index--)
            {
                XmlNode node = document.DocumentElement.ChildNodes[index];

                SequenceInfo entry = new SequenceInfo(node);
                this.DataModel.GetSequenceEntries().Add(entry);
            }
        }

        private void ExpandItem_Click(object sender, RoutedEventArgs e)
        {
            // Applies to the selected item and all of its descendants.
            AppCache selected = (AppCache)this.ItemTree.SelectedItem;
            this.SetExpanded(selected, true);
        }

        private void CollapseItem_Click(object sender, RoutedEventArgs e)
        {
            AppCache selected = (AppCache)this.ItemTree.SelectedItem;
            this.SetExpanded(selected, false);
        }

        // -------------------------

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        // -------------------------
        
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs a loaded sequence path, its document and at least one entry. SaveFlags
            // runs on every entry before the document is serialized. The published state is the OR
            // of Writable over entries whose comment mode is zero or more, so modes [0, -1] with
            // Writable [false, true] give false. On success the reply body reloads the entries
            // through RefreshEntryState; on failure Save is enabled again.
            if (TextOption.IsEmpty(selectedSequence) || sequenceDocument == null)
            {
                MessageDialog.ShowInformation(EPConstants.INVALID);

                return;
            }

            if (this.DataModel.GetSequenceEntries().Count <= 0)
            {
                MessageDialog.ShowInformation(EPConstants.EMPTY_SEQUENCE);

                return;
            }

            this.SaveButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            bool writable = false;
            for (int index = 0; index < this.DataModel.GetSequenceEntries().Count; index++)
            {
                SequenceInfo entry = this.DataModel.GetSequenceEntries()[index];
                
                entry.SaveFlags();

                if (entry.GetCommentMode() >= 0)
                {
                    writable = writable || entry.Writable;
                }
            }

            RequestGenerator request = new RequestGenerator(PrototypeModules.Repository, PrototypeAction.Save, EPConstants.SEQ_SAVE_SEQUENCE);
            // The sequence path goes under the literal key appNo, and the whole document goes
            // under the generic response key.
            request.AddItem("appNo", selectedSequence);
            request.AddItem(EPConstants.SAR_GENERIC_RESPONSE, this.sequenceDocument.OuterXml);

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);

            if (response.IsSuccess)
            {
                MessageDialog.ShowInformation(EPConstants.SEQ_SAVED);

                this.SaveButton.IsEnabled = false;

                AppCache selected = (AppCache)this.ItemTree.SelectedItem;
                // Uses the current tree selection, which is assumed to still be the item that was
                // loaded.
                selected.SetPublished(writable);

                this.EditEntryButton.IsEnabled = true;

                this.RefreshEntryState(response.Response);
            }
            else
            {
                this.SaveButton.IsEnabled = true;
            }

            this.Cursor = null;
        }

        private void MetadataButton_Click(object sender, RoutedEventArgs e)
        {
            // Only entries that are not archived go to the metadata dialog; if every selected row
            // is archived, a message is shown and the dialog is not opened.
            List<SequenceInfo> entries = new List<SequenceInfo>();

            if (this.EntryGrid.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation(EPConstants.NO_ROW_SELECTED);

                return;
            }

            for (int index = 0; index < this.EntryGrid.SelectedItems.Count; index++)
            {
                SequenceInfo entry = (SequenceInfo)this.EntryGrid.SelectedItems[index];

                if (!entry.GetIsArchived())
                {
                    entries.Add(entry);
                }
            }

            if (entries.Count <= 0)
            {
                MessageDialog.ShowInformation(EPConstants.INVALID_ROW_SELECTED);
                
                return;
            }

            // The dialog gets this window and the filtered entries and runs modally.
            AdmChooseMetadata dialog = new AdmChooseMetadata(this, entries);
            dialog.ShowDialog();
        }
        
        // -------------------------

        private void EntryGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Metadata is enabled exactly when at least one grid row is selected.
                if (this.EntryGrid.SelectedItems.Count > 0)
                {
                    this.MetadataButton.IsEnabled = true;
                }
                else
                {
                    MetadataButton.IsEnabled = false;
                }
            }
            catch { }
        }

        public void RefreshEntryState(string xml)
        {
            // Empty XML leaves everything unchanged. Otherwise the entries and sequenceDocument
            // are replaced from the XML. The loop sets hasComments if any entry has comments and
            // writable if any entry is writable, with no comment-mode filter, and it stops once
            // both are found.
            if (!TextOption.IsEmpty(xml))
            {
                this.LoadEntries(xml, string.Empty);

                bool hasComments = false;
                bool writable = false;
                for (int index = 0; index < this.DataModel.GetSequenceEntries().Count; index++)
                {
                    if (!TextOption.IsEmpty(this.DataModel.GetSequenceEntries()[index].SeqComments))
                    {
                        hasComments = hasComments || true;
                    }
                    if (this.DataModel.GetSequenceEntries()[index].Writable)
                    {
                        writable = writable || true;
                    }
                    if (hasComments && writable)
                    {
                        break;
                    } 
                }

                // With any comments pending, Save is on and Edit is off; without comments it is
                // the other way round.
                if (hasComments)
                {
                    this.SaveButton.IsEnabled = true;
                    this.EditEntryButton.IsEnabled = false;
                }
                else
                {
                    this.SaveButton.IsEnabled = false;
                    this.EditEntryButton.IsEnabled = true;
                }

                try
                {
                    // Updates the published state of the selected item; with no selection the
                    // exception is swallowed and nothing changes.
                    AppCache selected = (AppCache)this.ItemTree.SelectedItem;
                    selected.SetPublished(writable);
                }
                catch { }
            }
        }

        // -------------------------

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Refresh is disabled while loading, and the label and grid are cleared, so a failed
            // load leaves them empty.
            this.RefreshButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            this.SelectedTextLabel.Content = string.Empty;
            this.DataModel.GetSequenceEntries().Clear();

            try
            {
                AppCache selected = (AppCache)this.ItemTree.SelectedItem;
                if (selected != null)
                {
                    // Only items of the document kind load entries, and LoadSequence also skips
                    // items without a visible user image.
                    if (TextOption.TextEquals(selected.GetKind(), EPConstants.SAR_DOCUMENT))
                    {
                        this.LoadSequence(selected);

                        bool hasComments = false;
                        for (int index = 0; index < this.DataModel.GetSequenceEntries().Count; index++)
                        {
                            hasComments = hasComments || !TextOption.IsEmpty(this.DataModel.GetSequenceEntries()[index].SeqComments);
                            if (hasComments)
                            {
                                break;
                            }
                        }

                        // Same rule as RefreshEntryState: Save is enabled if any entry has
                        // comments, and Edit only when none has.
                        this.SaveButton.IsEnabled = hasComments;
                        this.EditEntryButton.IsEnabled = !hasComments;
                    }
                }
            }
            catch { }

            // Runs even after a swallowed exception, so Refresh always ends enabled.
            this.RefreshButton.IsEnabled = true;
            this.Cursor = null;
        }
        
        // -------------------------

        public void EnableSave()
        {
            // Keeps Save and Edit opposite, as the other handlers do.
            this.SaveButton.IsEnabled = true;
            this.EditEntryButton.IsEnabled = false;
        }
        
        // -------------------------

        private void EditEntryButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled for the duration of the request. It stays disabled if the request fails and
            // is enabled again for a successful reply, for a non-document item or when nothing is
            // selected.
            this.EditEntryButton.IsEnabled = false;

            AppCache selected = (AppCache)this.ItemTree.SelectedItem;
            if (selected != null)
            {
                if (TextOption.TextEquals(selected.GetKind(), EPConstants.SAR_DOCUMENT))
                {
                    string sequenceId = selected.GetPath();
                    // The version sent is the Text attribute of the item's parent node; a
                    // successful reply supplies the version that is then used.
                    string version = XMLQuery.GetAttribute(selected.GetNode().ParentNode, EPConstants.SPF_TEXT);

                    RequestGenerator request = new RequestGenerator(PrototypeModules.Repository, PrototypeAction.GET, EPConstants.SAV_VERSION_LIST);
                    request.AddItem(EPConstants.SEQ_SEQUENCE, sequenceId);
                    request.AddItem(EPConstants.SPF_VERSION, version);

                    ServiceRequestHandler handler = new ServiceRequestHandler();
                    this.Cursor = Cursors.AppStarting;
                    ResponseReader response = handler.SendRequest(request, true);
                    this.Cursor = null;

                    if (response.IsSuccess)
                    {
                        version = response.GetAttributeValue(EPConstants.SPF_VERSION);
                        
                        // The host gets the live entry collection that the grid shows.
                        SequenceHost host = new SequenceHost(response, this.DataModel.GetSequenceEntries(), version, sequenceId);

                        // Re-enabled before the modal dialog opens, because ShowDialog blocks
                        // until the dialog closes.
                        this.EditEntryButton.IsEnabled = true;

                        host.SequenceDialog.ShowDialog();
                    }
                }
                else
                {
                    this.EditEntryButton.IsEnabled = true;
                }
            }
            else
            {
                this.EditEntryButton.IsEnabled = true;
            }
        }

        // ----------------------------------------------------------------------

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the static reference so Instance no longer points at a closed window.
            AdmManageSEQ.Instance = null;
        }
    }
}
