/*
 * Hosts a builder workspace that turns XML from a response into several WPF trees (application,
 * index, sequence, folder and staging), fills detail grids for the selected node, and sends edit
 * requests built from a node's XML path. LoadSubmission fixes the call order. The existing-node
 * index is built first, then the application tree, which fills the id, path, duplicate and
 * reference dictionaries. The sequence tree comes next and reads those dictionaries to mark and
 * relocate leaves, and the folder tree is built last. Context menus are set up in their Loaded
 * handlers from the selected node's kind and the flags GetNodeXmlAndFlags reads from the
 * existing-node index. Successful edit responses go through ApplyResponseToNode, which either
 * refreshes one subtree in place or rebuilds the whole sequence tree from the returned XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Microsoft.Win32;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Controller;
using Prototype.Business.CV;

namespace Prototype
{
    public sealed partial class UCtrBuilderWorkspace : UserControl
    {
        /// <summary>
        /// Backing collections for the trees. applicationNodes feeds ApplicationTree, sequenceNodes
        /// SequenceTree, folderNodes FolderTree and stagingNodes StagingTree, while indexNodes
        /// receives the index twin of every application node.
        /// </summary>
        private ObservableCollection<TreeNode2> applicationNodes = null;
        private ObservableCollection<TreeNode2> indexNodes = null;
        private ObservableCollection<TreeNode2> sequenceNodes = null;
        private ObservableCollection<TreeNode> folderNodes = null;
        private ObservableCollection<TreeNode> stagingNodes = null;
        /// <summary>
        /// Current submission. Its AppFolderName, RegCode, AppID and SubNumber feed path building
        /// and requests, and ChooseSequence replaces it after the new trees are built.
        /// </summary>
        public MdLinkedSubmission Submission = null;

        /// <summary>
        /// Keyed by the Key of each index-tree leaf as it is registered in pre-order, so during the
        /// application build a caption can only resolve to a leaf registered earlier.
        /// Dictionary.Add throws if two leaves share a Key.
        /// </summary>
        private Dictionary<string, TreeNode2> nodesById = null; // holder by id
        /// <summary>
        /// Holds the first index leaf seen for each normalized, lower-cased path from GetLeafPath.
        /// </summary>
        private Dictionary<string, TreeNode2> nodesByPath = null; // holder by path
        /// <summary>
        /// Filled only when a path repeats. The list starts with the first holder from nodesByPath
        /// and receives every later leaf with that path, so each entry has at least two nodes.
        /// </summary>
        private Dictionary<string, List<TreeNode2>> duplicatesByPath = null; // holder by path

        /// <summary>
        /// Maps a target leaf's Key to the leaves whose caption names that Key. ShowSectionGrid
        /// follows it to list related leaves.
        /// </summary>
        private Dictionary<string, List<TreeNode2>> referencesById = null; // reference holder by id
        /// <summary>
        /// Sequence leaves queued by QueueRegionalLeaf while a sequence tree is built.
        /// RelocatePendingLeaves moves them once the whole tree exists.
        /// </summary>
        private List<TreeNode2> pendingLeaves = null;

        /// <summary>
        /// Sequence list loaded on first use. Null means it is not loaded yet, so LoadSequenceList
        /// will request it.
        /// </summary>
        private ObservableCollection<LookupItem> sequenceList = null;

        /// <summary>
        /// Loaded from one attribute of the load response. LoadSectionRows and GetSectionXmlNode
        /// search it for matching sections.
        /// </summary>
        private XmlDocument submissionInfoDoc = null;
        /// <summary>
        /// Plain sequence XML and, below, its EctdXmlConverter form. ApplyStagingView rebuilds the
        /// sequence tree from one or the other.
        /// </summary>
        private string sequenceXml = null;
        private string stagingViewXml = null;

        /// <summary>
        /// Settings string passed to each EctdXmlConverter call, taken from the load response.
        /// </summary>
        private string converterSettings = null;
        /// <summary>
        /// Handed to RestoreExpandState for each built node, and replaced as a whole by
        /// SetParameterMap.
        /// </summary>
        private Dictionary<string, string> parameterMap = null;

        /// <summary>
        /// Staging item whose tree was last loaded. ReloadFolderChildren uses it to request a
        /// folder's contents.
        /// </summary>
        private StagingItem stagingItem = null;
        /// <summary>
        /// True while the sequence tree shows the converted XML. BuildSequenceTree sets it from its
        /// second argument after each build.
        /// </summary>
        public bool IsStagingView = false;
        /// <summary>
        /// Keys are plain node names or fingerprints from GetNodeFingerprint. IndexExistingNodes
        /// fills it only once and ClearWorkspace does not empty it, so later loads keep the first
        /// index.
        /// </summary>
        private Dictionary<string, XmlNode> existingNodes = null; // brukes til å holde rede på eksisterende submission

        /// <summary>
        /// All collections and dictionaries are created here and are only cleared afterwards, so
        /// none of them is null once the control exists.
        /// </summary>
        public UCtrBuilderWorkspace()
        {
            InitializeComponent();

            applicationNodes = new ObservableCollection<TreeNode2>();
            indexNodes = new ObservableCollection<TreeNode2>();
            sequenceNodes = new ObservableCollection<TreeNode2>();

            nodesById = new Dictionary<string, TreeNode2>();
            nodesByPath = new Dictionary<string, TreeNode2>();
            duplicatesByPath = new Dictionary<string, List<TreeNode2>>();

            folderNodes = new ObservableCollection<TreeNode>();
            stagingNodes = new ObservableCollection<TreeNode>();

            pendingLeaves = new List<TreeNode2>();

            referencesById = new Dictionary<string, List<TreeNode2>>();

            parameterMap = new Dictionary<string, string>();

            submissionInfoDoc = new XmlDocument();
            existingNodes = new Dictionary<string, XmlNode>();

            // Flips the left column once from its XAML state. Collapsing stores the current widths
            // in the column Tags, so a later toggle can restore them.
            ToggleLeftPanel();
        }

        /// <summary>
        /// Returns the live dictionary, so changes a caller makes are seen by the next
        /// RestoreExpandState.
        /// </summary>
        public Dictionary<string, string> GetParameterMap()
        {
            return parameterMap;
        }

        /// <summary>
        /// Replaces the reference only. Nodes already built keep the expand state they restored
        /// from the old map.
        /// </summary>
        public void SetParameterMap(Dictionary<string, string> value)
        {
            parameterMap = value;
        }

        #region "clear handler functions"
        /// <summary>
        /// Resets per-load state before LoadSubmission: trees, lookup dictionaries, pending leaves
        /// and grids. The cached sequence list is dropped so the next dialog reloads it.
        /// existingNodes, stagingNodes and the XML strings are left as they are.
        /// </summary>
        private void ClearWorkspace()
        {
            sequenceList = null;

            applicationNodes.Clear();
            indexNodes.Clear();
            sequenceNodes.Clear();

            nodesById.Clear();
            nodesByPath.Clear();
            duplicatesByPath.Clear();

            folderNodes.Clear();
            pendingLeaves.Clear();
            referencesById.Clear();

            SectionGrid.ItemsSource = null;
            ModuleGrid.ItemsSource = null;
            AttributeGrid.ItemsSource = null;
        }
        #endregion

        #region tree events

        /// <summary>
        /// Walks up the visual tree from the hit element until it reaches a TreeViewItem, and
        /// returns null when the element is not inside one.
        /// </summary>
        private static TreeViewItem FindTreeViewItem(DependencyObject value)
        {
            while (value != null && !(value is TreeViewItem))
                value = VisualTreeHelper.GetParent(value);

            TreeViewItem ret_val = value as TreeViewItem;

            return ret_val;
        }

        /// <summary>
        /// Focusing the item under the right click makes it the tree's selected item, which the
        /// context-menu Loaded handlers read through SelectedItem.
        /// </summary>
        private void Tree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = FindTreeViewItem(e.OriginalSource as DependencyObject);
            if (item != null) item.Focus();
        }

        private void ApplicationTree_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
        }

        private void SequenceTree_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
        }

        private void FolderTree_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
        }

        private void NodeText_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void NodeText_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region treeview expanded and right btn

        /// <summary>
        /// Expand and collapse act on the selected node and all of its descendants. With no
        /// selection ExpandTree returns at once.
        /// </summary>
        private void ApplicationExpandAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 mdata = (TreeNode2)ApplicationTree.SelectedItem;
            this.ExpandTree(mdata, true);
        }

        private void ApplicationCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 mdata = (TreeNode2)ApplicationTree.SelectedItem;
            this.ExpandTree(mdata, false);
        }

        private void SequenceExpandAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 mdata = (TreeNode2)SequenceTree.SelectedItem;
            this.ExpandTree(mdata, true);
        }

        /// <summary>
        /// When the selected node has no parent node (the folder root), the work moves to its first
        /// child, which must exist. That child's children are loaded first so the recursive expand
        /// has children to walk, and the selected node itself is expanded too.
        /// </summary>
        private void FolderExpandAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode mdata = (TreeNode)FolderTree.SelectedItem;
            TreeNode selected = mdata;
            if (mdata.GetParentNode() == null)
                mdata = mdata.ChildList[0];
            mdata.LoadChildren(true);
            selected.IsExpanded = true;
            this.ExpandTree(mdata, true);
        }

        private void SequenceCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 mdata = (TreeNode2)SequenceTree.SelectedItem;
            this.ExpandTree(mdata, false);
        }

        private void FolderCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode mdata = (TreeNode)FolderTree.SelectedItem;
            this.ExpandTree(mdata, false);
        }

        /// <summary>
        /// Only file entries open; folders ignore the command. Passing true skips the first
        /// existence check, but OpenDocument still checks local paths.
        /// </summary>
        private void FolderOpenFile_Click(object sender, RoutedEventArgs e)
        {
            TreeNode mdata = (TreeNode)FolderTree.SelectedItem;
            if (mdata.GetKind() == EntryKind.File)
                OpenFolderFile(mdata, true);
        }

        /// <summary>
        /// Starts with every item collapsed and every separator shown, then hides the named
        /// separator and reveals items for the selected node. With nothing selected the whole menu
        /// collapses. Two items appear for any node, and a file entry also gets its separator and
        /// one more item. An indexer lookup throws if the XAML lacks one of the names.
        /// </summary>
        private void FolderContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> separators = new Dictionary<string, Separator>();
            ContextMenu menu = (ContextMenu)sender;
            ShowTreeContextMenuNewLeaf(menu, menuItems, separators, true);
            separators[StringTable.aip(-20702469)].Visibility = Visibility.Collapsed;

            TreeNode node = (TreeNode)FolderTree.SelectedItem;
            if (node == null)
            {
                menu.Visibility = Visibility.Collapsed;
            }
            else
            {
                menuItems[StringTable.aip(-20702499)].Visibility = Visibility.Visible;
                menuItems[StringTable.aip(-20702517)].Visibility = Visibility.Visible;
                if (node.GetKind() == EntryKind.File)
                {
                    separators[StringTable.aip(-20702469)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20702429)].Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sets the expand flag on the node and, recursively, on every descendant in ChildList. A
        /// null node does nothing. The overload below does the same for folder TreeNode items.
        /// </summary>
        private void ExpandTree(TreeNode2 value, bool isExpanded)
        {
            if (value == null)
                return;

            value.IsExpanded = isExpanded;
            for (Int32 i = 0; i < value.ChildList.Count; i++)
            {
                TreeNode2 data = value.ChildList[i];
                this.ExpandTree(data, isExpanded);
            }

        }

        private void ExpandTree(TreeNode value, bool isExpanded)
        {
            if (value == null)
                return;

            value.IsExpanded = isExpanded;
            for (Int32 i = 0; i < value.ChildList.Count; i++)
            {
                TreeNode data = value.ChildList[i];
                this.ExpandTree(data, isExpanded);
            }
        }

        #endregion

        #region building the trees

        /// <summary>
        /// Builds the existingNodes index from two XML documents, once: a non-empty index makes
        /// later calls return at once. Nodes with either excluded name are skipped. Application
        /// nodes go in first under their fingerprint, then sequence nodes under their plain name.
        /// ContainsKey keeps the first entry, so on a shared key the application node wins.
        /// </summary>
        private void IndexExistingNodes(string sequenceDoc, string applicationDoc)
        {
            if (existingNodes.Count > 0)
                return;

            XmlDocument firstDoc = new XmlDocument();
            XmlDocument secondDoc = new XmlDocument();
            firstDoc.LoadXml(sequenceDoc);
            secondDoc.LoadXml(applicationDoc);
            // Both documents are queried with the same XPath text from StringTable.
            XmlNodeList firstNodes = firstDoc.SelectNodes(StringTable.aip(-20702438));
            XmlNodeList secondNodes = secondDoc.SelectNodes(StringTable.aip(-20702438));

            for (int i = 0; i < secondNodes.Count; i++)
            {
                XmlNode node = secondNodes[i];
                if (TextOption.TextEquals(node.Name, StringTable.aip(-20661615)) || TextOption.TextEquals(node.Name, StringTable.aip(-20671422)))
                    continue;

                string fingerprint = GetNodeFingerprint(node);
                if (!existingNodes.ContainsKey(fingerprint))
                    existingNodes.Add(fingerprint, node);
            }

            for (int i = 0; i < firstNodes.Count; i++)
            {
                XmlNode node = firstNodes[i];
                if (TextOption.TextEquals(node.Name, StringTable.aip(-20661615)) || TextOption.TextEquals(node.Name, StringTable.aip(-20671422)))
                    continue;

                if (!existingNodes.ContainsKey(node.Name))
                    existingNodes.Add(node.Name, node);
            }
        }

        /// <summary>
        /// Most nodes are keyed by name alone. A node with one specific name is prefixed with its
        /// parent's name and a joining text, so same-named children of different parents get
        /// distinct keys. ParentNode must be non-null for that name.
        /// </summary>
        private string GetNodeFingerprint(XmlNode node)
        {
            string fingerprint = node.Name;
            if (TextOption.TextEquals(node.Name, StringTable.aip(-20660245)))
                fingerprint = node.ParentNode.Name + StringTable.aip(-20655259) + node.Name;
            return fingerprint;
        }

        /// <summary>
        /// Order matters here. The response's main text is read before it is emptied, and the
        /// existing-node index and converted staging XML are built before any tree. The application
        /// tree is built before the sequence tree because MarkSequenceLeaf, QueueRegionalLeaf and
        /// RelocatePendingLeaves read nodesById and duplicatesByPath, which only the application
        /// build fills.
        /// </summary>
        public void LoadSubmission(MdLinkedSubmission submission, ResponseReader response)
        {
            ClearWorkspace();
            Submission = submission;
            string applicationXml = response.Response;
            string sequenceDoc = response.Data1;
            sequenceXml = sequenceDoc;
            string folderXml = response.Data2;
            converterSettings = response.GetAttributeValue(StringTable.aip(-20702452));
            string existingSequence = response.GetAttributeValue(StringTable.aip(-20702337));
            string existingApplication = response.GetAttributeValue(StringTable.aip(-20702358));
            IndexExistingNodes(existingSequence, existingApplication);

            EctdXmlConverter converter = new EctdXmlConverter();
            stagingViewXml = converter.ConvertXmlDocument(sequenceDoc, converterSettings);
            // Emptied once copied into applicationXml, so the response object no longer carries
            // the application XML.
            response.Response = string.Empty;

            string submissionInfo = response.GetAttributeValue(StringTable.aip(-20702395));
            submissionInfoDoc.LoadXml(submissionInfo);

            BuildApplicationTree(applicationXml);
            // The sequence tree opens in whichever view was last active, since ClearWorkspace does
            // not reset IsStagingView.
            if (IsStagingView)
                BuildSequenceTree(stagingViewXml, true);
            else
                BuildSequenceTree(sequenceXml, false);
            BuildFolderTree(folderXml);
        }

        /// <summary>
        /// Rebuilds two parallel trees from one XML root. The application tree holds only editable
        /// elements, and the index tree mirrors every element. Both roots take the submission name
        /// and number as their text. After the walk, non-leaf branches with no leaf beneath them
        /// are pruned from the application tree.
        /// </summary>
        private void BuildApplicationTree(string xml)
        {
            nodesByPath.Clear();
            nodesById.Clear();
            applicationNodes.Clear();
            indexNodes.Clear();
            duplicatesByPath.Clear();
            referencesById.Clear();

            XmlDocument xmlTreeDoc = new XmlDocument();
            xmlTreeDoc.LoadXml(xml);
            XmlNode rootNode = xmlTreeDoc.DocumentElement;

            ApplicationTree.ItemsSource = applicationNodes;

            TreeNode2 applicationRoot = new TreeNode2(rootNode, NodeLevel.Application, this);
            applicationNodes.Add(applicationRoot);
            applicationRoot.Text = Submission.AppName + StringTable.aip(-20655259) + Submission.AppNumber;
            applicationRoot.Owner(null);

            TreeNode2 indexRoot = new TreeNode2(rootNode, NodeLevel.Application, this);
            indexNodes.Add(indexRoot);
            indexRoot.Text = applicationRoot.Text;
            indexRoot.Owner(null);

            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                AddApplicationNode(rootNode.ChildNodes[i], applicationRoot, indexRoot);
            }

            // li collects every non-leaf visited, and li2 starts with the root and receives the
            // non-leaf ancestors of each leaf. RemoveUnlisted then cuts every visited node missing
            // from li2, for example a section whose children are only headings with no leaves.
            List<TreeNode2> li = new List<TreeNode2>();
            List<TreeNode2> li2 = new List<TreeNode2>();
            li2.Add(applicationRoot);
            CollectLeafAncestors(applicationRoot, li, li2);
            RemoveUnlisted(li, li2);

            applicationRoot.IsExpanded = true;
            indexRoot.IsExpanded = true;
        }

        /// <summary>
        /// Adds one XML element to both trees and recurses into its children. A non-editable
        /// element gets no application node: its children attach to the application parent instead,
        /// so the application tree skips that level while the index tree keeps it. Parent(...)
        /// links the index node and its application twin both ways, and Owner(...) holds the tree
        /// parent.
        /// </summary>
        private void AddApplicationNode(XmlNode xmlNode, TreeNode2 parent, TreeNode2 indexParent)
        {
            TreeNode2 node = new TreeNode2(xmlNode, NodeLevel.Application, this);
            TreeNode2 linkedNode = node;

            if (parent == null)
            {
                applicationNodes.Add(node);
            }
            else if (node.Editable())
            {
                parent.ChildList.Add(node);
                node.Owner(parent);
            }
            else
            {
                // node becomes the parent so the recursion below hangs this element's children on
                // the nearest editable ancestor.
                linkedNode = null;
                node = parent;
            }

            TreeNode2 indexNode = new TreeNode2(xmlNode, NodeLevel.Index, this);
            indexNode.Parent(linkedNode);
            if (linkedNode != null)
                linkedNode.Parent(indexNode);

            // Only index leaves are registered, so nodesById and the path dictionaries hold
            // index-tree nodes. Their Parent() is the application twin, or null for a non-editable
            // element.
            if (indexNode.NodeType() == NodeKind.Leaf)
                RegisterApplicationLeaf(indexNode);

            if (indexParent == null)
            {
                indexNodes.Add(indexNode);
            }
            else
            {
                indexParent.ChildList.Add(indexNode);
                indexNode.Owner(indexParent);
            }

            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                AddApplicationNode(xmlNode.ChildNodes[i], node, indexNode);
            }

            // Expand state is restored after the children are added, using parameterMap.
            node.RestoreExpandState(GetParameterMap());
            indexNode.RestoreExpandState(GetParameterMap());
        }

        /// <summary>
        /// Depth-first walk. Every non-leaf goes into visited, and each leaf adds the chain of
        /// non-leaf ancestors above it to kept. Leaves are not descended into.
        /// </summary>
        private void CollectLeafAncestors(TreeNode2 node, List<TreeNode2> visited, List<TreeNode2> kept)
        {
            if (node.NodeType() == NodeKind.Leaf)
            {
                TreeNode2 ancestor = GetNearestNonGroupAncestor(node);
                AddAncestors(ancestor, kept);
            }
            else
            {
                visited.Add(node);
                for (int i = 0; i < node.ChildList.Count; i++)
                {
                    CollectLeafAncestors(node.ChildList[i], visited, kept);
                }
            }
        }

        #endregion

        #region treeview context menu and Update tree

        /// <summary>
        /// Finds the topmost non-structural node at or above value, that is, value itself unless it
        /// is a leaf, extension, heading, section or module. It fingerprints that node's XML and
        /// looks it up in existingNodes. On a hit, the three flags say whether three attributes of
        /// the stored node equal the same StringTable value. On a miss it returns null with all
        /// flags false.
        /// </summary>
        public XmlNode GetNodeXmlAndFlags(TreeNode2 value, out bool panepfound, out bool pfound, out bool lnkfound)
        {
            XmlNode node = null;
            panepfound = false;
            pfound = false;
            lnkfound = false;

            TreeNode2 vqPDSnode = GetContainingTopNode(value);
            string vqFingerprint = GetNodeFingerprint(vqPDSnode.Source());
            bool bhtFingerPrintFound = existingNodes.ContainsKey(vqFingerprint);

            if (bhtFingerPrintFound)
            {
                node = existingNodes[vqFingerprint];
                panepfound = TextOption.TextEquals(XMLQuery.GetAttribute(node, StringTable.aip(-20661429)), StringTable.aip(-20660004));
                pfound = TextOption.TextEquals(XMLQuery.GetAttribute(node, StringTable.aip(-20661340)), StringTable.aip(-20660004));
                lnkfound = TextOption.TextEquals(XMLQuery.GetAttribute(node, StringTable.aip(-20661348)), StringTable.aip(-20660004));
            }

            return node;
        }

        /// <summary>
        /// Indexes a context menu's children by trimmed Name, telling menu items from separators by
        /// the lower-cased runtime type name. With getuppercollection true, every item starts
        /// collapsed and every separator visible, so callers only have to reveal what applies.
        /// Other item types are ignored, and Dictionary.Add throws if two items share a Name.
        /// </summary>
        private void ShowTreeContextMenuNewLeaf(ContextMenu value, Dictionary<string, MenuItem> mnuItemCol, Dictionary<string, Separator> mnuSeperator, bool getuppercollection)
        {
            for (int i = 0; i < value.Items.Count; ++i)
            {

                object item = value.Items[i];

                String itemTypeName = item.GetType().ToString().ToLower();

                bool vqItemType = itemTypeName.Contains("menuitem");
                if (vqItemType)
                {
                    MenuItem item1 = (MenuItem)item;
                    mnuItemCol.Add(item1.Name.Trim(), item1);
                    if (getuppercollection) // Disable the MenuItems
                        item1.Visibility = Visibility.Collapsed;

                }
                else
                {

                    bool vqSeperator = itemTypeName.Contains("separator");
                    if (vqSeperator)
                    {
                        Separator item1 = (Separator)item;
                        mnuSeperator.Add(item1.Name.Trim(), item1);
                        if (getuppercollection)
                            item1.Visibility = Visibility.Visible;
                    }
                }
            }

        }

        /// <summary>
        /// Tidies a menu after items were shown. A visible separator stays only if a visible item
        /// came after the previous kept separator, and the last kept separator is hidden. For [Sep,
        /// A, Sep, Sep, B, Sep] all visible, the first and third separators are hidden at once, the
        /// second is kept and the last is hidden at the end, leaving A, Sep, B. With no visible
        /// item the menu collapses.
        /// </summary>
        private void ShowTreeContextMenu(ContextMenu value)
        {

            int vqCount = 0;
            bool vqWillTrim = false;
            bool vqMnuItemNotNull = false;
            List<object> vqMnuItems = new List<object>();

            // Creates an Alternate between visible & not visible Menu / Seperator Items for System Context Menu 
            for (int i = 0; i < value.Items.Count; ++i)
            {

                object item = value.Items[i];

                String itemTypeName = item.GetType().ToString().ToLower();

                bool vqItemType = itemTypeName.Contains("menuitem");
                if (vqItemType)
                {
                    MenuItem item1 = (MenuItem)item;

                    if (item1.Visibility == Visibility.Visible)
                    {
                        vqCount++;
                        vqMnuItems.Add(item1);
                        vqWillTrim = false;
                        vqMnuItemNotNull = true;
                    }
                }
                else
                {
                    bool vqSeperator = itemTypeName.Contains("separator");
                    if (vqSeperator)
                    {
                        Separator item1 = (Separator)item;
                        if (item1.Visibility == Visibility.Visible)
                        {
                            if (vqMnuItemNotNull)
                            {
                                vqMnuItems.Add(item1);
                                vqWillTrim = true;
                                vqMnuItemNotNull = false;
                            }
                            else
                                item1.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            // vqWillTrim is true only when the last entry kept was a separator, so the list's last
            // element is that separator.
            if (vqWillTrim)
            {
                // Remove final seperator
                Separator vqSeperator = (Separator)vqMnuItems[vqMnuItems.Count - 1];
                vqSeperator.Visibility = Visibility.Collapsed;
            }

            if (vqCount <= 0)
            {
                // No menu items - collapse the entire objects Context Menu
                value.Visibility = Visibility.Collapsed;
            }
        }

        private void SequenceContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
        }

        private void SequenceContextMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shows items by node kind. The root gets three items, one of them checkable and checked
        /// while the staging view is on. A leaf gets one item if new, otherwise a set that depends
        /// on its siblings and AccessPolicy. Other nodes get items gated by the existing-node
        /// flags. The early returns inside try still run the finally block, so ShowTreeContextMenu
        /// tidies separators whenever a node is selected.
        /// </summary>
        private void SequenceContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> separators = new Dictionary<string, Separator>();
            ContextMenu menu = (ContextMenu)sender;
            ShowTreeContextMenuNewLeaf(menu, menuItems, separators, true);
            separators[StringTable.aip(-20701930)].Visibility = Visibility.Collapsed;

            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            if (node == null)
            {
                menu.Visibility = Visibility.Collapsed;
                return;
            }

            bool isLeaf = node.NodeType() == NodeKind.Leaf;
            bool isNew = IsNewNode(node);
            bool isModule = node.NodeType() == NodeKind.Module;
            bool isSection = node.NodeType() == NodeKind.Section;
            bool isSectionContent = node.NodeType() == NodeKind.Section || node.NodeType() == NodeKind.Heading || node.NodeType() == NodeKind.NodeExtension;

            try
            {
                if (node.NodeType() == NodeKind.Root)
                {
                    menuItems[StringTable.aip(-20701939)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20701832)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20701867)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20701867)].IsCheckable = true;
                    menuItems[StringTable.aip(-20701867)].IsChecked = IsStagingView;
                    return;
                }

                if (isLeaf)
                {
                    if (isNew)
                    {
                        menuItems[StringTable.aip(-20701874)].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        menuItems[StringTable.aip(-20701786)].Visibility = Visibility.Visible;
                        menuItems[StringTable.aip(-20701805)].Visibility = Visibility.Visible;
                        separators[StringTable.aip(-20701930)].Visibility = Visibility.Visible;
                        menuItems[StringTable.aip(-20701814)].Visibility = Visibility.Visible;
                        if (HasSiblingOfSameType(node))
                            menuItems[StringTable.aip(-20701722)].Visibility = Visibility.Visible;
                        menuItems[StringTable.aip(-20701730)].Visibility = Visibility.Visible;
                        if (AccessPolicy.IsSameFolder(Submission))
                            menuItems[StringTable.aip(-20701749)].Visibility = Visibility.Visible;
                        if (AccessPolicy.IsSameRegCode(Submission))
                            menuItems[StringTable.aip(-20701663)].Visibility = Visibility.Visible;
                    }
                    return;
                }

                bool panFound, found, linkFound;
                GetNodeXmlAndFlags(node, out panFound, out found, out linkFound);
                // Either the first or the third flag enables the item that depends on linkFound
                // below.
                linkFound = panFound | linkFound;

                menuItems[StringTable.aip(-20701939)].Visibility = Visibility.Visible;
                menuItems[StringTable.aip(-20701832)].Visibility = Visibility.Visible;

                if (isNew)
                {
                    menuItems[StringTable.aip(-20701874)].Visibility = Visibility.Visible;
                }
                else
                {
                    if (isSection)
                        menuItems[StringTable.aip(-20701665)].Visibility = Visibility.Visible;
                    if (isModule)
                        menuItems[StringTable.aip(-20701579)].Visibility = Visibility.Visible;
                    if (panFound && !isSectionContent)
                        menuItems[StringTable.aip(-20701600)].Visibility = Visibility.Visible;
                    // For nodes that are not section content, this item is shown but enabled only
                    // when the second flag is set.
                    if (!isSectionContent)
                    {
                        menuItems[StringTable.aip(-20701603)].Visibility = Visibility.Visible;
                        menuItems[StringTable.aip(-20701603)].IsEnabled = found;
                    }
                    menuItems[StringTable.aip(-20701617)].IsEnabled = linkFound;
                    menuItems[StringTable.aip(-20701617)].Visibility = Visibility.Visible;
                    if (AccessPolicy.IsSameFolder(Submission))
                        menuItems[StringTable.aip(-20701749)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20701805)].Visibility = Visibility.Visible;
                    if (isModule | isSection)
                    {
                        if (HasSiblingOfSameType(node))
                            menuItems[StringTable.aip(-20701722)].Visibility = Visibility.Visible;
                    }
                }
            }
            finally
            {
                ShowTreeContextMenu(menu);
            }
        }

        /// <summary>
        /// Same pattern for the application tree. The root and other non-leaf nodes get the same
        /// two items, and a leaf gets its separator and three items, plus those two when it has
        /// children.
        /// </summary>
        private void ApplicationContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> separators = new Dictionary<string, Separator>();
            ContextMenu menu = (ContextMenu)sender;
            ShowTreeContextMenuNewLeaf(menu, menuItems, separators, true);
            separators[StringTable.aip(-20704819)].Visibility = Visibility.Collapsed;

            TreeNode2 node = (TreeNode2)ApplicationTree.SelectedItem;
            if (node == null)
            {
                menu.Visibility = Visibility.Collapsed;
                return;
            }

            bool isLeaf = node.NodeType() == NodeKind.Leaf;
            try
            {
                if (node.NodeType() == NodeKind.Root)
                {
                    menuItems[StringTable.aip(-20704736)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20704752)].Visibility = Visibility.Visible;
                    return;
                }

                if (isLeaf)
                {
                    separators[StringTable.aip(-20704819)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20704766)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20704646)].Visibility = Visibility.Visible;
                    menuItems[StringTable.aip(-20704685)].Visibility = Visibility.Visible;
                    if (node.ChildList != null && node.ChildList.Count > 0)
                    {
                        menuItems[StringTable.aip(-20704736)].Visibility = Visibility.Visible;
                        menuItems[StringTable.aip(-20704752)].Visibility = Visibility.Visible;
                    }
                    return;
                }

                menuItems[StringTable.aip(-20704736)].Visibility = Visibility.Visible;
                menuItems[StringTable.aip(-20704752)].Visibility = Visibility.Visible;
            }
            finally
            {
                ShowTreeContextMenu(menu);
            }
        }

        /// <summary>
        /// Compares the node's kind only with its immediate neighbours in its owner's ChildList.
        /// For children [Leaf, Section, Leaf] the Section has no same-kind neighbour, while in
        /// [Leaf, Leaf, Section] the first Leaf does. The node needs an owner.
        /// </summary>
        private bool HasSiblingOfSameType(TreeNode2 value)
        {
            bool ret_val = false;
            int dataIndex = value.Owner().ChildList.IndexOf(value);

            bool prev = dataIndex > 0;
            bool next = dataIndex < (value.Owner().ChildList.Count - 1);

            if (prev)
                ret_val = ret_val || value.Owner().ChildList[dataIndex - 1].NodeType() == value.NodeType();
            if (next)
                ret_val = ret_val || value.Owner().ChildList[dataIndex + 1].NodeType() == value.NodeType();

            return ret_val;
        }

        /// <summary>
        /// Starts at the owner, not the node itself, and climbs while the current node is a leaf,
        /// so the result is the first non-leaf ancestor.
        /// </summary>
        public TreeNode2 GetNearestNonGroupAncestor(TreeNode2 value)
        {
            TreeNode2 ret_val = value.Owner();
            while (ret_val.NodeType() == NodeKind.Leaf)
            {
                ret_val = ret_val.Owner();
            }
            return ret_val;
        }

        /// <summary>
        /// Climbs from the owner past leaves, extensions, headings and sections, stopping at the
        /// first ancestor of any other kind, such as a module.
        /// </summary>
        public TreeNode2 GetNearestNonContainerAncestor(TreeNode2 value)
        {
            TreeNode2 ret_val = value.Owner();
            while (ret_val.NodeType() == NodeKind.Leaf || ret_val.NodeType() == NodeKind.NodeExtension
                || ret_val.NodeType() == NodeKind.Heading || ret_val.NodeType() == NodeKind.Section)
            {
                ret_val = ret_val.Owner();
            }
            return ret_val;
        }

        /// <summary>
        /// Like the method above, but also climbs past modules.
        /// </summary>
        public TreeNode2 GetNearestTopAncestor(TreeNode2 value)
        {
            TreeNode2 ret_val = value.Owner();
            while (ret_val.NodeType() == NodeKind.Leaf || ret_val.NodeType() == NodeKind.NodeExtension
               || ret_val.NodeType() == NodeKind.Heading || ret_val.NodeType() == NodeKind.Section || ret_val.NodeType() == NodeKind.Module)
            {
                ret_val = ret_val.Owner();
            }
            return ret_val;
        }

        /// <summary>
        /// Unlike the methods above, starts with the node itself, so a root or other top-level node
        /// is returned unchanged.
        /// </summary>
        private TreeNode2 GetContainingTopNode(TreeNode2 value)
        {
            TreeNode2 ret_val = value;
            while (ret_val.NodeType() == NodeKind.Leaf || ret_val.NodeType() == NodeKind.NodeExtension ||
                ret_val.NodeType() == NodeKind.Heading || ret_val.NodeType() == NodeKind.Section || ret_val.NodeType() == NodeKind.Module)
            {
                ret_val = ret_val.Owner();
            }
            return ret_val;

        }

        /// <summary>
        /// Adds value and its owners up to, but not including, the root. It stops at the first node
        /// already listed, since everything above that node was added by an earlier leaf.
        /// </summary>
        private void AddAncestors(TreeNode2 value, List<TreeNode2> li)
        {

            while (value.NodeType() != NodeKind.Root)
            {
                if (!li.Contains(value))
                {
                    li.Add(value);
                }
                else
                {
                    break;
                }
                value = value.Owner();
            }
        }

        /// <summary>
        /// Walks the visited nodes from last to first and removes each one missing from kept from
        /// its owner's ChildList. Visited order is pre-order, so deeper nodes are cut before their
        /// parents. The root is in kept from the start.
        /// </summary>
        private void RemoveUnlisted(List<TreeNode2> vkValuesSorted, List<TreeNode2> vkOriginalValues)
        {

            for (int i = vkValuesSorted.Count - 1; i >= 0; i--)
            {
                TreeNode2 vqValue = vkValuesSorted[i];
                bool vqCut = !vkOriginalValues.Contains(vqValue);

                if (vqCut)
                {
                    vqValue.Owner().ChildList.Remove(vqValue);
                }
            }
        }

        /// <summary>
        /// Rebuilds the sequence tree from the stored converted XML or from the plain XML.
        /// BuildSequenceTree records the choice in IsStagingView.
        /// </summary>
        public void ApplyStagingView(bool value)
        {
            if (value)
                BuildSequenceTree(stagingViewXml, true);
            else
                BuildSequenceTree(sequenceXml, false);
        }

        /// <summary>
        /// Replaces the sequence tree from XML. Pending leaves are cleared before the walk and
        /// filled by AddSequenceNode. RelocatePendingLeaves moves them only after the walk, once
        /// every owner and sibling is in place. The root's text comes from an attribute of the XML
        /// root.
        /// </summary>
        private void BuildSequenceTree(string value, bool updateVersion)
        {
            XmlDocument xmlTreeDoc = new XmlDocument();
            xmlTreeDoc.LoadXml(value);
            XmlNode rootNode = xmlTreeDoc.DocumentElement;

            pendingLeaves.Clear();
            sequenceNodes.Clear();

            SequenceTree.ItemsSource = sequenceNodes;

            TreeNode2 dpRootNode = new TreeNode2(rootNode, NodeLevel.Sequence, this);
            sequenceNodes.Add(dpRootNode);
            dpRootNode.Text = XMLQuery.GetAttribute(rootNode, StringTable.aip(-20706530));
            dpRootNode.Owner(null);

            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                AddSequenceNode(rootNode.ChildNodes[i], dpRootNode);
            }

            RelocatePendingLeaves();

            dpRootNode.IsExpanded = true;
            // Set after the build, and the same flag is passed to MainWindow.SetBusyState.
            IsStagingView = updateVersion;
            MainWindow.Instance.SetBusyState(IsStagingView);
        }

        /// <summary>
        /// Adds one sequence element and recurses. Only leaves with a parent are checked:
        /// MarkSequenceLeaf flags cross-references against the application dictionaries, and
        /// QueueRegionalLeaf may queue the leaf for relocation.
        /// </summary>
        private void AddSequenceNode(XmlNode xmlNode, TreeNode2 parent)
        {
            TreeNode2 node = new TreeNode2(xmlNode, NodeLevel.Sequence, this);
            if (parent == null)
            {
                sequenceNodes.Add(node);
            }
            else
            {
                parent.ChildList.Add(node);
                node.Owner(parent);
                if (node.NodeType() == NodeKind.Leaf)
                {
                    MarkSequenceLeaf(node);
                    QueueRegionalLeaf(node);
                }
            }

            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                AddSequenceNode(xmlNode.ChildNodes[i], node);
            }

            node.RestoreExpandState(GetParameterMap());
        }

        /// <summary>
        /// Registers an index leaf by Key, and then by normalized path if it has an href. A path
        /// outside the application folder marks the leaf and its application twin as
        /// cross-referenced. A repeated path starts or extends a duplicate list and marks every
        /// member. With leaves A, B and C sharing path P, only A sits in nodesByPath; B creates
        /// duplicatesByPath[P] = [A, B] and marks both, and C makes it [A, B, C].
        /// </summary>
        private void RegisterApplicationLeaf(TreeNode2 node)
        {
            nodesById.Add(node.Key, node);
            string href = node.ImageSource();
            if (TextOption.IsEmpty(href))
                return;

            href = GetLeafPath(node);
            // Lower-cased folder name plus the joining text. GetLeafPath results are lower-cased
            // too, so StartsWith compares like with like.
            string appPrefix = Submission.AppFolderName.ToLower() + StringTable.aip(-20655259);
            if (!href.StartsWith(appPrefix))
            {
                node.CrossRefEnabled(true);
                if (node.Parent() != null)
                    node.Parent().CrossRefEnabled(true);
            }

            if (!nodesByPath.ContainsKey(href))
            {
                nodesByPath.Add(href, node);
            }
            else
            {
                TreeNode2 existing = nodesByPath[href];
                List<TreeNode2> duplicates = null;
                if (!duplicatesByPath.ContainsKey(href))
                {
                    duplicates = new List<TreeNode2>();
                    duplicatesByPath.Add(href, duplicates);
                    duplicates.Add(existing);
                    existing.CrossRefEnabled(true);
                    if (existing.Parent() != null)
                        existing.Parent().CrossRefEnabled(true);
                }
                else
                {
                    duplicates = duplicatesByPath[href];
                }

                node.CrossRefEnabled(true);
                if (node.Parent() != null)
                    node.Parent().CrossRefEnabled(true);
                duplicates.Add(node);
            }

            // Unless the leaf has one specific icon, a caption equal to an already registered Key
            // records this leaf as referring to that target. Only leaves registered earlier in the
            // pre-order walk can be found.
            string icon = node.IconSource();
            if (!TextOption.TextEquals(icon, StringTable.aip(-20658673)))
            {
                string caption = node.Caption();
                if (!TextOption.IsEmpty(caption) && nodesById.ContainsKey(caption))
                {
                    TreeNode2 target = nodesById[caption];
                    List<TreeNode2> references = null;
                    string targetKey = target.Key;
                    if (!referencesById.ContainsKey(targetKey))
                    {
                        references = new List<TreeNode2>();
                        referencesById.Add(targetKey, references);
                    }
                    else
                    {
                        references = referencesById[targetKey];
                    }
                    references.Add(node);
                }
            }
        }

        /// <summary>
        /// Sequence counterpart of the cross-reference check. A leaf with an href is marked when
        /// its path leaves the application folder or when the application tree holds that path more
        /// than once. Nothing is registered in the dictionaries here.
        /// </summary>
        private void MarkSequenceLeaf(TreeNode2 node)
        {
            string href = node.ImageSource();
            if (TextOption.IsEmpty(href))
                return;

            href = GetLeafPath(node);
            string appPrefix = Submission.AppFolderName.ToLower() + StringTable.aip(-20655259);
            if (!href.StartsWith(appPrefix))
                node.CrossRefEnabled(true);
            else if (duplicatesByPath.ContainsKey(href))
                node.CrossRefEnabled(true);
        }

        /// <summary>
        /// Builds the path key for a leaf from the application folder, the node's ItemName and the
        /// trimmed, lower-cased href. For keys containing a given marker, a suffix joined to the
        /// lower-cased RegCode is added after ItemName. PathTrim and
        /// GetCanonicalPathForRelativePath normalize the result, and it is lower-cased again so
        /// keys from both trees compare equal.
        /// </summary>
        private string GetLeafPath(TreeNode2 node)
        {
            bool regional = node.Key.Contains(StringTable.aip(-20702288));
            string href = node.ImageSource();
            href = href.Trim().ToLower();
            string folder = Submission.AppFolderName.ToLower() + StringTable.aip(-20655259) + node.ItemName();
            if (regional)
                folder = folder + StringTable.aip(-20702277) + Submission.RegCode.ToLower();

            href = folder + StringTable.aip(-20655259) + href;
            href = HrefOptions.PathTrim(href);
            href = PathOptions.GetCanonicalPathForRelativePath(href);
            href = HrefOptions.PathTrim(href).ToLower();
            return href;
        }

        /// <summary>
        /// Queues a sequence leaf only when all three tests pass: its icon matches one value, its
        /// Key lacks the marker GetLeafPath also tests, and the module code of its XML is one of
        /// two values.
        /// </summary>
        private void QueueRegionalLeaf(TreeNode2 node)
        {
            string icon = node.IconSource();
            if (!TextOption.TextEquals(icon, StringTable.aip(-20660923)))
                return;

            if (node.Key.Contains(StringTable.aip(-20702288)))
                return;

            string moduleCode = GetModuleCode(node.Source());
            if (!TextOption.TextEquals(moduleCode, StringTable.aip(-20702290)) && !TextOption.TextEquals(moduleCode, StringTable.aip(-20702313)))
                return;

            pendingLeaves.Add(node);
        }

        /// <summary>
        /// For each queued leaf, the caption must name an application index leaf. If that target's
        /// nearest non-leaf ancestor is a heading, or an extension whose owner is then the heading,
        /// the leaf is moved under copies of the target's section, heading and extension. Leaves
        /// whose target sits elsewhere, or whose caption is unknown, stay put.
        /// </summary>
        private void RelocatePendingLeaves()
        {
            for (int i = 0; i < pendingLeaves.Count; i++)
            {
                TreeNode2 leaf = pendingLeaves[i];
                string caption = leaf.Caption();
                if (!nodesById.ContainsKey(caption))
                    continue;

                TreeNode2 target = nodesById[caption];
                TreeNode2 container = GetNearestNonGroupAncestor(target);
                if (container.NodeType() == NodeKind.Heading || container.NodeType() == NodeKind.NodeExtension)
                {
                    TreeNode2 heading = null;
                    TreeNode2 extension = null;
                    if (container.NodeType() == NodeKind.NodeExtension)
                    {
                        extension = container;
                        heading = extension.Owner();
                    }
                    else
                    {
                        heading = container;
                    }
                    TreeNode2 section = heading.Owner();
                    MoveLeafUnder(leaf, section, heading, extension);
                }
            }
        }

        /// <summary>
        /// Rebuilds the target's section, heading and extension chain beside the leaf and moves the
        /// leaf into it. Each level is reused when FindMatchingChild finds a child of the same kind
        /// and Key, and cloned otherwise. The section copy is inserted at the leaf's old index, so
        /// it takes the leaf's place in the order. Two leaves under one parent that point to the
        /// same heading share one section copy and one heading copy.
        /// </summary>
        private void MoveLeafUnder(TreeNode2 leaf, TreeNode2 section, TreeNode2 heading, TreeNode2 extension)
        {
            TreeNode2 parent = leaf.Owner();
            TreeNode2 sectionCopy = FindMatchingChild(parent, section);
            if (sectionCopy == null)
            {
                sectionCopy = section.Clone();
                sectionCopy.Owner(parent);
                int index = parent.ChildList.IndexOf(leaf);
                parent.ChildList.Insert(index, sectionCopy);
            }

            TreeNode2 headingCopy = FindMatchingChild(sectionCopy, heading);
            if (headingCopy == null)
            {
                headingCopy = heading.Clone();
                headingCopy.Owner(sectionCopy);
                sectionCopy.ChildList.Add(headingCopy);
            }

            if (extension == null)
            {
                parent.ChildList.Remove(leaf);
                headingCopy.ChildList.Add(leaf);
                leaf.Owner(headingCopy);
            }
            else
            {
                TreeNode2 extensionCopy = FindMatchingChild(headingCopy, extension);
                if (extensionCopy == null)
                {
                    extensionCopy = extension.Clone();
                    extensionCopy.Owner(headingCopy);
                    headingCopy.ChildList.Add(extensionCopy);
                }
                parent.ChildList.Remove(leaf);
                extensionCopy.ChildList.Add(leaf);
                leaf.Owner(extensionCopy);
            }
        }

        /// <summary>
        /// Climbs XML parents until it reaches a child of the document element or a name starting
        /// with either prefix, and returns the first two characters of that name. A null node gives
        /// an empty string. Names reached this way must have at least two characters for Substring.
        /// </summary>
        private string GetModuleCode(XmlNode node)
        {
            string code = string.Empty;
            while (node != null)
            {
                XmlNode parent = node.ParentNode;
                if (node.OwnerDocument.DocumentElement.Equals(parent))
                {
                    code = node.Name.Substring(0, 2);
                    break;
                }
                if (node.Name.StartsWith(StringTable.aip(-20702312)) || node.Name.StartsWith(StringTable.aip(-20702334)))
                {
                    code = node.Name.Substring(0, 2);
                    break;
                }
                node = parent;
            }
            return code;
        }

        /// <summary>
        /// Returns the first child with the template's node kind and a Key equal by
        /// TextOption.TextEquals, or null when there are no children or no match.
        /// </summary>
        private TreeNode2 FindMatchingChild(TreeNode2 parent, TreeNode2 template)
        {
            TreeNode2 found = null;
            if (parent.ChildList != null && parent.ChildList.Count > 0)
            {
                for (int i = 0; i < parent.ChildList.Count; i++)
                {
                    TreeNode2 child = parent.ChildList[i];
                    if (template.NodeType() == child.NodeType() && TextOption.TextEquals(template.Key, child.Key))
                    {
                        found = child;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Rebuilds the folder tree. The root is labelled with the application folder name, and
        /// each XML child becomes a TreeNode linked to its parent through SetParentNode.
        /// </summary>
        private void BuildFolderTree(string xml)
        {
            XmlDocument xmlTreeDoc = new XmlDocument();
            xmlTreeDoc.LoadXml(xml);
            XmlNode rootNode = xmlTreeDoc.DocumentElement;

            folderNodes.Clear();
            FolderTree.ItemsSource = folderNodes;

            TreeNode root = new TreeNode(rootNode, FolderRole.Application, this);
            folderNodes.Add(root);
            root.Text = Submission.AppFolderName;

            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                AddFolderNode(rootNode.ChildNodes[i], root);
            }

            root.IsExpanded = true;
        }

        private void AddFolderNode(XmlNode xmlNode, TreeNode parent)
        {
            TreeNode node = new TreeNode(xmlNode, FolderRole.Application, this);
            if (parent == null)
            {
                folderNodes.Add(node);
            }
            else
            {
                parent.ChildList.Add(node);
                node.SetParentNode(parent);
            }

            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                AddFolderNode(xmlNode.ChildNodes[i], node);
            }
        }

        #endregion

        #region details grids

        /// <summary>
        /// Section nodes skip ShowAttributeGrid here because ShowSectionGrid, through
        /// LoadSectionRows, builds the attribute grid for them from submission info, unless its
        /// one-shot Tag skip applies.
        /// </summary>
        public void ShowNodeDetails(TreeNode2 node)
        {
            if (node.NodeType() != NodeKind.Section)
                ShowAttributeGrid(node);
            ShowSectionGrid(node);
            ShowModuleGrid(node);
        }

        /// <summary>
        /// Lists the node's XML attributes, except names with one prefix, as rows of name, name and
        /// value. Leaf rows are put into a fixed leading order. Column sorting is turned on here,
        /// and LoadSectionRows turns it off again for sections.
        /// </summary>
        public void ShowAttributeGrid(TreeNode2 node)
        {
            ObservableCollection<AttributeRow> rows = new ObservableCollection<AttributeRow>();
            XmlNode source = node.Source();
            if (source.Attributes.Count > 0)
            {
                for (int i = 0; i < source.Attributes.Count; i++)
                {
                    string name = source.Attributes[i].Name;
                    if (name.StartsWith(StringTable.aip(-20661843)))
                        continue;

                    string value = source.Attributes[i].Value;
                    rows.Add(new AttributeRow(name, name, value));
                }

                if (node.NodeType() == NodeKind.Leaf)
                    OrderAttributeRows(rows);
            }

            AttributeGrid.CanUserSortColumns = true;
            AttributeGrid.ItemsSource = rows;
        }

        /// <summary>
        /// Tag works as a one-shot skip. SectionGridRow_DoubleClick sets it before selecting a
        /// node, and the next call clears it and leaves the clicked grid unchanged.
        /// </summary>
        public void ShowSectionGrid(TreeNode2 node)
        {
            if (SectionGrid.Tag != null)
            {
                SectionGrid.Tag = null;
                return;
            }

            ObservableCollection<ChangeEntry> rows = new ObservableCollection<ChangeEntry>();
            // For a leaf, the list starts with the node itself, grows by the caption chain and
            // then by referrers, and becomes one ChangeEntry row each, sorted by sequence. For
            // example, if A's caption names B, B's names C and C's caption is empty, the chain
            // gives [A, B, C].
            if (node.NodeType() == NodeKind.Leaf)
            {
                ObservableCollection<TreeNode2> related = new ObservableCollection<TreeNode2>();
                related.Add(node);

                // Follows caption links from leaf to leaf. It stops when a caption is empty or
                // unknown, or points back to a leaf already listed.
                while (true)
                {
                    string caption = node.Caption();
                    if (TextOption.IsEmpty(caption) || !nodesById.ContainsKey(caption))
                        break;

                    TreeNode2 target = nodesById[caption];
                    if (target.Equals(node))
                        break;

                    if (related.Contains(target))
                        break;
                    related.Add(target);
                    node = target;
                }

                // Appends every leaf that refers to a listed Key. The bound is re-read on each
                // pass, so a referrer appended here is searched in turn: if D refers to B and E
                // refers to D, the list ends as [A, B, C, D, E].
                for (int i = 0; i < related.Count; i++)
                {
                    string key = related[i].Key;
                    if (!referencesById.ContainsKey(key))
                        continue;

                    List<TreeNode2> references = referencesById[key];
                    for (int j = 0; j < references.Count; j++)
                    {
                        if (!related.Contains(references[j]))
                            related.Add(references[j]);
                    }
                }

                for (int i = 0; i < related.Count; i++)
                {
                    rows.Add(new ChangeEntry(related[i]));
                }
                SortBySequence(rows);
            }
            else if (node.NodeType() == NodeKind.Section)
            {
                LoadSectionRows(node, rows);
            }

            SectionGrid.ItemsSource = rows;
        }

        /// <summary>
        /// Finds every section in submission info whose title and id attributes match the node,
        /// collecting each match's first child. The current entry is the match whose parent's title
        /// equals Submission.SubNumber when the node is a sequence node, and otherwise the last
        /// match. At least one match must exist. The attribute grid is built for the current entry
        /// first and then extended with its section's details.
        /// </summary>
        public void LoadSectionRows(TreeNode2 node, ObservableCollection<ChangeEntry> rows)
        {
            string title = XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20645730));
            string sectionId = XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20702220));
            XmlNodeList sections = submissionInfoDoc.SelectNodes(StringTable.aip(-20702215));
            List<XmlNode> matches = new List<XmlNode>();
            XmlNode current = null;

            for (int i = 0; i < sections.Count; i++)
            {
                XmlNode section = sections[i];
                string sectionTitle = XMLQuery.GetAttribute(section, StringTable.aip(-20645730));
                string sectionKey = XMLQuery.GetAttribute(section, StringTable.aip(-20702220));
                bool isMatch = TextOption.TextEquals(sectionTitle, title) && TextOption.TextEquals(sectionKey, sectionId);
                if (isMatch)
                    matches.Add(section.FirstChild);

                string sequence = XMLQuery.GetAttribute(section.ParentNode, StringTable.aip(-20645730));
                if (isMatch && node.Mode() == NodeLevel.Sequence && TextOption.TextEquals(Submission.SubNumber, sequence))
                    current = section.FirstChild;
            }

            if (current == null)
                current = matches[matches.Count - 1];

            // Nodes built with a null workspace only wrap XML for ShowAttributeGrid and
            // ChangeEntry.
            TreeNode2 currentNode = new TreeNode2(current, NodeLevel.Sequence, null);
            ShowAttributeGrid(currentNode);

            for (int i = 0; i < matches.Count; i++)
            {
                TreeNode2 entryNode = new TreeNode2(matches[i], NodeLevel.Sequence, null);
                ChangeEntry entry = new ChangeEntry(entryNode);
                // SetSource stores the tree node on the row, and SectionGridRow_DoubleClick reads
                // it back through GetSource.
                entry.SetSource(node);
                rows.Add(entry);
            }

            // Sorting is turned off so the rows appended below keep their order.
            AttributeGrid.CanUserSortColumns = false;
            SortBySequence(rows);
            SectionGrid.ItemsSource = rows;

            // Relies on ShowAttributeGrid having just bound a fresh collection. After the current
            // entry's own attributes come a row with empty name and value, the section's title and
            // type, each of four optional attributes that is present, and the title of the
            // section's parent.
            ObservableCollection<AttributeRow> attributes = (ObservableCollection<AttributeRow>)AttributeGrid.ItemsSource;
            attributes.Add(new AttributeRow(StringTable.aip(-20702244), string.Empty, string.Empty));

            XmlNode sectionNode = current.ParentNode;
            string sectionNodeTitle = XMLQuery.GetAttribute(sectionNode, StringTable.aip(-20645730));
            string sectionNodeType = XMLQuery.GetAttribute(sectionNode, StringTable.aip(-20671422));
            attributes.Add(new AttributeRow(StringTable.aip(-20702272), StringTable.aip(-20702153), sectionNodeTitle));
            attributes.Add(new AttributeRow(StringTable.aip(-20702174), StringTable.aip(-20661494), sectionNodeType));

            string[] optionalAttributes = new string[] { StringTable.aip(-20688726), StringTable.aip(-20702189), StringTable.aip(-20702200), StringTable.aip(-20688709) };
            foreach (string attributeName in optionalAttributes)
            {
                if (sectionNode.Attributes.GetNamedItem(attributeName) != null)
                {
                    string attributeValue = XMLQuery.GetAttribute(sectionNode, attributeName);
                    attributes.Add(new AttributeRow(attributeName, attributeName, attributeValue));
                }
            }

            string sequenceTitle = XMLQuery.GetAttribute(sectionNode.ParentNode, StringTable.aip(-20645730));
            attributes.Add(new AttributeRow(StringTable.aip(-20702106), StringTable.aip(-20702106), sequenceTitle));
        }

        /// <summary>
        /// Uses the same one-shot Tag skip as ShowSectionGrid. For a leaf with an href, rows appear
        /// only when the leaf is cross-referenced. If its path repeats, there is one row per
        /// duplicate with its ancestor text and section code. If the path only leaves the
        /// application folder, there is a single row for the leaf. Other leaves and nodes get an
        /// empty grid.
        /// </summary>
        public void ShowModuleGrid(TreeNode2 node)
        {
            if (ModuleGrid.Tag != null)
            {
                ModuleGrid.Tag = null;
                return;
            }

            ObservableCollection<ChangeEntry> rows = new ObservableCollection<ChangeEntry>();
            if (node.NodeType() == NodeKind.Leaf)
            {
                string href = node.ImageSource();
                if (!TextOption.IsEmpty(href))
                {
                    bool crossReferenced = false;
                    string path = GetLeafPath(node);
                    string appPrefix = Submission.AppFolderName.ToLower() + StringTable.aip(-20655259);
                    if (!path.StartsWith(appPrefix))
                        crossReferenced = true;

                    List<TreeNode2> duplicates = null;
                    if (duplicatesByPath.ContainsKey(path))
                    {
                        crossReferenced = true;
                        duplicates = duplicatesByPath[path];
                    }
                    else
                    {
                        duplicates = new List<TreeNode2>();
                        if (crossReferenced)
                            duplicates.Add(node);
                    }

                    if (crossReferenced)
                    {
                        for (int i = 0; i < duplicates.Count; i++)
                        {
                            TreeNode2 duplicate = duplicates[i];
                            ChangeEntry entry = new ChangeEntry(duplicate);
                            entry.Section = duplicate.FindAncestorText();
                            entry.Module = duplicate.FindSectionCode();
                            rows.Add(entry);
                        }
                        SortBySequence(rows);
                    }
                }
            }

            ModuleGrid.ItemsSource = rows;
        }

        /// <summary>
        /// Bubble sort in place on Sequence using StringLogicalComparer. Each pass carries the
        /// greatest remaining row to the end, and rows swap only when Compare is positive, so equal
        /// rows keep their order. For rows a, b and c with c greatest in [c, a, b], pass one moves
        /// c past a and b to give [a, b, c], and pass two swaps nothing. Zero or one row is left
        /// untouched.
        /// </summary>
        private void SortBySequence(ObservableCollection<ChangeEntry> rows)
        {
            int last = rows.Count - 1;
            for (int pass = 0; pass <= last - 1; pass++)
            {
                int end = last - pass;
                for (int i = 1; i <= end; i++)
                {
                    ChangeEntry previous = rows[i - 1];
                    ChangeEntry current = rows[i];
                    if (StringLogicalComparer.Compare(previous.Sequence, current.Sequence) > 0)
                    {
                        rows[i - 1] = current;
                        rows[i] = previous;
                    }
                }
            }
        }

        /// <summary>
        /// Moves up to five known attributes to the front. They are inserted at index 0 from last
        /// to first, so the result starts with the first, second, third, fourth and fifth rows,
        /// followed by the others in their old order. Two keys share the third slot: when both
        /// occur, the later one moves and the other stays put. A repeated key moves only its last
        /// row.
        /// </summary>
        private void OrderAttributeRows(ObservableCollection<AttributeRow> rows)
        {
            AttributeRow firstRow = null;
            AttributeRow secondRow = null;
            AttributeRow thirdRow = null;
            AttributeRow fourthRow = null;
            AttributeRow fifthRow = null;

            for (int i = 0; i < rows.Count; i++)
            {
                AttributeRow row = rows[i];
                if (TextOption.TextEquals(row.AttKey, StringTable.aip(-20671422)))
                    firstRow = row;
                else if (TextOption.TextEquals(row.AttKey, StringTable.aip(-20650015)))
                    secondRow = row;
                else if (TextOption.TextEquals(row.AttKey, StringTable.aip(-20661827)))
                    fourthRow = row;
                else if (TextOption.TextEquals(row.AttKey, StringTable.aip(-20661951)))
                    fifthRow = row;
                else if (TextOption.TextEquals(row.AttKey, StringTable.aip(-20661866)) || TextOption.TextEquals(row.AttKey, StringTable.aip(-20667407)))
                    thirdRow = row;
            }

            if (fifthRow != null)
            {
                rows.Remove(fifthRow);
                rows.Insert(0, fifthRow);
            }
            if (fourthRow != null)
            {
                rows.Remove(fourthRow);
                rows.Insert(0, fourthRow);
            }
            if (thirdRow != null)
            {
                rows.Remove(thirdRow);
                rows.Insert(0, thirdRow);
            }
            if (secondRow != null)
            {
                rows.Remove(secondRow);
                rows.Insert(0, secondRow);
            }
            if (firstRow != null)
            {
                rows.Remove(firstRow);
                rows.Insert(0, firstRow);
            }
        }

        /// <summary>
        /// Jumps from a grid row to its tree node. It expands all owners, selects the node,
        /// switches to the tab for the node's level and opens its document with the existence
        /// check. The Tag is set only when the selection will change, so a set Tag is paired with a
        /// selection change and the clicked grid stays as it is.
        /// </summary>
        private void ModuleGridRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            ChangeEntry entry = (ChangeEntry)row.Item;
            TreeNode2 node = entry.GetSource();
            ExpandAncestors(node);
            if (node.Mode() == NodeLevel.Sequence)
            {
                if (!node.IsSelected)
                {
                    ModuleGrid.Tag = StringTable.aip(-20689971);
                    node.IsSelected = true;
                }
                SectionTab.IsSelected = true;
            }
            else if (node.Mode() == NodeLevel.Application)
            {
                if (!node.IsSelected)
                {
                    ModuleGrid.Tag = StringTable.aip(-20689971);
                    node.IsSelected = true;
                }
                ModuleTab.IsSelected = true;
            }
            OpenLeafDocument(node, false);
        }

        /// <summary>
        /// Same as the module-grid handler, but sets SectionGrid.Tag so ShowSectionGrid skips one
        /// refresh.
        /// </summary>
        private void SectionGridRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            ChangeEntry entry = (ChangeEntry)row.Item;
            TreeNode2 node = entry.GetSource();
            ExpandAncestors(node);
            if (node.Mode() == NodeLevel.Sequence)
            {
                if (!node.IsSelected)
                {
                    SectionGrid.Tag = StringTable.aip(-20689971);
                    node.IsSelected = true;
                }
                SectionTab.IsSelected = true;
            }
            else if (node.Mode() == NodeLevel.Application)
            {
                if (!node.IsSelected)
                {
                    SectionGrid.Tag = StringTable.aip(-20689971);
                    node.IsSelected = true;
                }
                ModuleTab.IsSelected = true;
            }
            OpenLeafDocument(node, false);
        }

        /// <summary>
        /// Expands every owner from the parent up to the root, leaving the node's own state alone.
        /// </summary>
        private void ExpandAncestors(TreeNode2 node)
        {
            node = node.Owner();
            while (node != null)
            {
                if (!node.IsExpanded)
                    node.IsExpanded = true;
                node = node.Owner();
            }
        }

        #endregion

        #region sequences

        /// <summary>
        /// Lets the user pick another sequence and reloads it from the service or, for a local
        /// external submission, through a local request built from the same XML. On success the
        /// plain and converted sequence XML are replaced, and the sequence and folder trees are
        /// rebuilt while the application tree is kept. The trees are built while Submission still
        /// holds the previous object; it is replaced afterwards, and the host's Tag and Title are
        /// updated.
        /// </summary>
        public void ChooseSequence()
        {
            LoadSequenceList();
            ChooseSEQ dialog = new ChooseSEQ(this, sequenceList);
            if (dialog.ShowDialog() == true)
            {
                string sequence = dialog.SelectedSequence.Key;
                RequestGenerator request = new RequestGenerator(PrototypeModules.Viewer, PrototypeAction.Load, StringTable.aip(-20702121));
                request.AddItem(StringTable.aip(-20645538), Submission.AppID);
                request.AddItem(StringTable.aip(-20662676), sequence);

                ResponseReader response = null;
                if (!Submission.IsLocalExternalSubmission)
                {
                    ServiceRequestHandler handler = new ServiceRequestHandler();
                    response = handler.SendRequest(request, true);
                }
                else
                {
                    // The local route reuses the request XML, with the application folder path
                    // added first.
                    request.AddItem(StringTable.aip(-20686806), Submission.FolderPathApplication);
                    RequestReader reader = new RequestReader(request.GetRequestXML());
                    response = GetLocalSequenceView(reader);
                }

                if (response.IsSuccess)
                {
                    // The new submission is created from the response before its Response and
                    // Data1 are emptied.
                    MdLinkedSubmission submission = new MdLinkedSubmission(MdLinkedSubmission.ModeViewer, response);
                    string sequenceDoc = response.Response;
                    string folderDoc = response.Data1;
                    sequenceXml = sequenceDoc;
                    stagingViewXml = new EctdXmlConverter().ConvertXmlDocument(sequenceDoc, converterSettings);
                    BuildSequenceTree(sequenceDoc, false);
                    BuildFolderTree(folderDoc);
                    response.Response = string.Empty;
                    response.Data1 = string.Empty;
                    Submission = submission;

                    // The control's Parent must be a HostContainer, or the cast throws.
                    HostContainer host = (HostContainer)this.Parent;
                    host.Tag = Submission;
                    host.Title = StringTable.aip(-20682032) + Submission.AppName + StringTable.aip(-20654539) + Submission.SubNumber + StringTable.aip(-20691118);
                }
            }
        }

        /// <summary>
        /// Loads the sequence list once per workspace load, and ClearWorkspace resets it. A failed
        /// response leaves it null, so the next call tries again. The response text is split on the
        /// same joining text GetLocalSequenceFolders uses, and each entry becomes one LookupItem
        /// with that text as Key and Text.
        /// </summary>
        private void LoadSequenceList()
        {
            if (sequenceList != null)
                return;

            RequestGenerator request = new RequestGenerator(PrototypeModules.Repository, PrototypeAction.List, StringTable.aip(-20705639));
            request.AddItem(StringTable.aip(-20645538), Submission.AppID);
            request.AddItem(StringTable.aip(-20686821), Submission.FolderPathApplication);

            ResponseReader response = null;
            if (!Submission.IsLocalExternalSubmission)
            {
                ServiceRequestHandler handler = new ServiceRequestHandler();
                response = handler.SendRequest(request, true);
            }
            else
            {
                RequestReader reader = new RequestReader(request.GetRequestXML());
                response = GetLocalSequenceFolders(reader);
            }

            if (response.IsSuccess)
            {
                sequenceList = new ObservableCollection<LookupItem>();
                List<string> sequences = TextOption.ParseStringComponentsFromDelimeter(response.Response, StringTable.aip(-20654842), true);
                for (int i = 0; i < sequences.Count; i++)
                {
                    LookupItem item = new LookupItem();
                    item.Key = sequences[i];
                    item.Text = sequences[i];
                    sequenceList.Add(item);
                }
            }
        }

        /// <summary>
        /// Loads the sequence list first, which stays null if the request failed, then shows the
        /// dialog modally.
        /// </summary>
        public void ShowRegistrationAdmin()
        {
            LoadSequenceList();
            RegAdminInfo dialog = new RegAdminInfo(MainWindow.Instance, sequenceList, submissionInfoDoc, Submission);
            dialog.ShowDialog();
        }

        public void ShowSequenceStatistics()
        {
            LoadSequenceList();
            SEQStatistics dialog = new SEQStatistics(MainWindow.Instance, sequenceList, Submission);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Runs the sequence-view request in process. When SequenceBasicDbInfo reports no error,
        /// submission info is added and CVManager fills request.Response. The response XML is then
        /// read back as a ResponseReader, whether it holds an error or not.
        /// </summary>
        private ResponseReader GetLocalSequenceView(RequestReader request)
        {
            SequenceBasicDbInfo info = new SequenceBasicDbInfo(request);
            if (!info.IsError)
            {
                info.IncludeSubmissionInfoInResponse(request);
                CVManager manager = new CVManager(request, info);
                manager.GetCVSequenceViewTOC();
            }
            string responseXml = request.Response.GetResponseXML();
            return new ResponseReader(responseXml);
        }

        /// <summary>
        /// Builds the folder-list response in process. Each folder name from
        /// Get4DigitSequenceFolders is prefixed with the joining text, and TrimStart then strips
        /// leading '|' characters. The folder count is recorded as records affected, and an empty
        /// folder list gives an empty success text.
        /// </summary>
        private ResponseReader GetLocalSequenceFolders(RequestReader request)
        {
            string folder = request.GetAttributeValue(StringTable.aip(-20686821));
            eCTDQuery query = new eCTDQuery();
            List<string> folders = query.Get4DigitSequenceFolders(folder);

            string result = string.Empty;
            for (int i = 0; i < folders.Count; i++)
            {
                result = result + StringTable.aip(-20654842) + folders[i];
            }
            result = result.TrimStart('|');

            request.Response.SetRecordsAffected(folders.Count);
            request.Response.SetStatusAsSuccess(result);
            string responseXml = request.Response.GetResponseXML();
            return new ResponseReader(responseXml);
        }

        #endregion

        #region opening documents

        /// <summary>
        /// Opens a path or URL through DocumentLauncher. Local paths are checked first, and a
        /// missing file gives a warning. Any exception is shown as an error message instead of
        /// propagating.
        /// </summary>
        private void OpenDocument(string path, bool isUrl, string title)
        {
            try
            {
                if (!isUrl)
                {
                    if (!FileSystemOptions.VerifyFileExists(path))
                    {
                        MessageDialog.ShowWarning(StringTable.aip(-20702135));
                        return;
                    }
                }
                DocumentLauncher launcher = new DocumentLauncher();
                launcher.OpenFile(path, title);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(StringTable.aip(-20702062) + ex.Message);
            }
        }

        /// <summary>
        /// Resolves a leaf's href against the folder named by ItemName, adding a code and RegCode
        /// subfolder when the section code matches that code. Desktop and local external
        /// submissions open the file directly; skipCheck skips only this first check, since
        /// OpenDocument checks local paths again. Otherwise the URL is built from the proxy,
        /// DatastoreID, UserID, SessionID, RepoID, AppRelativePath, folder and href, with
        /// backslashes turned into forward slashes and the joining text added at the end.
        /// </summary>
        private void OpenLeafDocument(TreeNode2 node, bool skipCheck)
        {
            string href = node.ImageSource();
            if (TextOption.IsEmpty(href))
                return;

            string folder = node.ItemName();
            if (TextOption.TextEquals(node.FindSectionCode(), StringTable.aip(-20661955)))
                folder = PathOptions.Combine(folder, StringTable.aip(-20661955), Submission.RegCode);

            if (GlobalConstants.IsDesktopEdition() || Submission.IsLocalExternalSubmission)
            {
                string applicationFolder = Submission.FolderPathApplication;
                string fullPath = PathOptions.Combine(applicationFolder, folder, href);
                if (!skipCheck && !FileSystemOptions.VerifyFileExists(fullPath))
                    MessageDialog.ShowWarning(StringTable.aip(-20702135));
                else
                    OpenDocument(fullPath, false, node.DisplayText());
            }
            else
            {
                string proxyUrl = ServiceRequestHandler.GetProxyUrl();
                string relativePath = PathOptions.Combine(Submission.AppRelativePath, folder, href);
                relativePath = PathOptions.Combine(Submission.RepoID, relativePath);
                relativePath = PathOptions.Combine(ActiveSession.Instance.Session.SessionID, relativePath);
                relativePath = PathOptions.Combine(ActiveSession.Instance.Session.DatastoreID, ActiveSession.Instance.Session.UserID, relativePath);
                relativePath = relativePath.Replace('\\', '/');
                relativePath = relativePath.Trim('/');
                string url = proxyUrl.TrimEnd('/') + StringTable.aip(-20655259) + relativePath;
                url = url.TrimEnd('/') + StringTable.aip(-20655259);
                OpenDocument(url, true, node.DisplayText());
            }
        }

        /// <summary>
        /// Folder entries carry their full path in Key. For the remote URL the repository folder
        /// prefix is cut off by length, so Key must start with FolderPathRepository. The rest of
        /// the URL is built as in OpenLeafDocument.
        /// </summary>
        private void OpenFolderFile(TreeNode node, bool skipCheck)
        {
            string path = node.Key;
            if (GlobalConstants.IsDesktopEdition() || Submission.IsLocalExternalSubmission)
            {
                if (!skipCheck && !FileSystemOptions.VerifyFileExists(path))
                    MessageDialog.ShowWarning(StringTable.aip(-20702135));
                else
                    OpenDocument(path, false, null);
            }
            else
            {
                string proxyUrl = ServiceRequestHandler.GetProxyUrl();
                string relativePath = path.Substring(Submission.FolderPathRepository.Length);
                relativePath = relativePath.Replace('\\', '/');
                relativePath = relativePath.Trim('/');
                relativePath = PathOptions.Combine(Submission.RepoID, relativePath);
                relativePath = PathOptions.Combine(ActiveSession.Instance.Session.SessionID, relativePath);
                relativePath = PathOptions.Combine(ActiveSession.Instance.Session.DatastoreID, ActiveSession.Instance.Session.UserID, relativePath);
                relativePath = relativePath.Replace('\\', '/');
                relativePath = relativePath.Trim('/');
                string url = proxyUrl.TrimEnd('/') + StringTable.aip(-20655259) + relativePath;
                url = url.TrimEnd('/') + StringTable.aip(-20655259);
                OpenDocument(url, true, null);
            }
        }

        /// <summary>
        /// Headers are either tree nodes or folder entries. Leaves and file entries open with the
        /// existence check, and anything else is ignored.
        /// </summary>
        private void TreeViewItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TreeViewItem))
                return;

            TreeViewItem item = (TreeViewItem)sender;
            if (item.Header is TreeNode2)
            {
                TreeNode2 node = (TreeNode2)item.Header;
                if (node.NodeType() == NodeKind.Leaf)
                    OpenLeafDocument(node, false);
            }
            else
            {
                TreeNode folderNode = (TreeNode)item.Header;
                if (folderNode.GetKind() == EntryKind.File)
                    OpenFolderFile(folderNode, false);
            }
        }

        private void SequenceOpenFile_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            if (node.NodeType() == NodeKind.Leaf)
                OpenLeafDocument(node, true);
        }

        private void ApplicationOpenFile_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)ApplicationTree.SelectedItem;
            if (node.NodeType() == NodeKind.Leaf)
                OpenLeafDocument(node, true);
        }

        #endregion

        #region requests

        /// <summary>
        /// A node counts as new when one attribute of its XML equals one StringTable value. A null
        /// node gives false.
        /// </summary>
        private bool IsNewNode(TreeNode2 node)
        {
            bool isNew = false;
            if (node != null)
            {
                XmlNode source = node.Source();
                string state = XMLQuery.GetAttribute(source, StringTable.aip(-20679996));
                if (TextOption.TextEquals(state, StringTable.aip(-20654405)))
                    isNew = true;
            }
            return isNew;
        }

        /// <summary>
        /// Sends the node's XML position as a document of shallow copies, with attributes but no
        /// children. The node comes first, then each parent up to and including the document
        /// element. BuildResponseTree reads the same item back from the response and reverses it.
        /// </summary>
        private void AddNodePath(RequestGenerator request, TreeNode2 node)
        {
            XmlDocument pathDoc = XMLQuery.GetInitXmlDoc();
            XmlNode current = node.Source();
            while (current != null)
            {
                XmlNode copy = current.CloneNode(false);
                copy = pathDoc.ImportNode(copy, false);
                pathDoc.DocumentElement.AppendChild(copy);
                if (current.Equals(current.OwnerDocument.DocumentElement))
                    break;
                current = current.ParentNode;
            }
            request.AddItem(StringTable.aip(-20702010), pathDoc.OuterXml);
        }

        /// <summary>
        /// Each node request carries the application id, the current sequence number and the node
        /// path, in that order.
        /// </summary>
        private RequestGenerator CreateNodeRequest(PrototypeModules module, PrototypeAction action, string command, TreeNode2 node)
        {
            RequestGenerator request = new RequestGenerator(module, action, command);
            request.AddItem(StringTable.aip(-20645538), Submission.AppID);
            request.AddItem(StringTable.aip(-20662676), Submission.SubNumber);
            AddNodePath(request, node);
            return request;
        }

        /// <summary>
        /// Only new nodes can be undone, and only for submissions that are not local external.
        /// Otherwise nothing happens.
        /// </summary>
        private void SequenceUndo_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            if (IsNewNode(node))
            {
                RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20701984), node);
                if (!Submission.IsLocalExternalSubmission)
                {
                    ServiceRequestHandler handler = new ServiceRequestHandler();
                    ResponseReader response = handler.SendRequest(request, true);
                    ApplyResponseToNode(response, node);
                }
            }
        }

        /// <summary>
        /// Sends each field as a numbered pair of items, in the order GetStringKeys returns. For
        /// {a: 1, b: 2} it adds a key item and a value item with suffix 0, then a pair with suffix
        /// 1, and a count of 2. The attached file's section key is added when a file is given, and
        /// a successful response updates the tree.
        /// </summary>
        public bool SubmitNewNode(TreeNode2 node, Dictionary<string, string> values, AttachedFile file)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20701427), node);
            List<string> keys = TextOption.GetStringKeys(values);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                string value = values[key];
                request.AddItem(StringTable.aip(-20701317) + i.ToString(), key);
                request.AddItem(StringTable.aip(-20701331) + i.ToString(), value);
            }
            request.AddItem(StringTable.aip(-20651438), keys.Count.ToString());
            if (file != null)
                request.AddItem(StringTable.aip(-20701353), file.GetSectionKey());

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// Encodes shared fields as numbered pairs plus their count, which is 0 when common is null
        /// or empty. Then it adds each leaf's fields, with the leaf index as prefix and the field
        /// index as suffix, followed by that leaf's field count and the section key of files[i].
        /// Last comes the leaf count: for two leaves, the items for leaf 0 and then leaf 1 come
        /// first and the total is 2. files needs an entry for every leaf.
        /// </summary>
        public bool SubmitBatchNodes(TreeNode2 node, List<Dictionary<string, string>> leaves, List<AttachedFile> files, Dictionary<string, string> common)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20701374), node);
            int commonCount = 0;
            if (common != null && common.Count > 0)
            {
                commonCount = common.Count;
                List<string> commonKeys = TextOption.GetStringKeys(common);
                for (int i = 0; i < commonKeys.Count; i++)
                {
                    string key = commonKeys[i];
                    string value = common[key];
                    request.AddItem(StringTable.aip(-20701254) + i.ToString(), key);
                    request.AddItem(StringTable.aip(-20701271) + i.ToString(), value);
                }
            }
            request.AddItem(StringTable.aip(-20701287), commonCount.ToString());

            for (int i = 0; i < leaves.Count; i++)
            {
                Dictionary<string, string> leaf = leaves[i];
                List<string> keys = TextOption.GetStringKeys(leaf);
                for (int j = 0; j < keys.Count; j++)
                {
                    string key = keys[j];
                    string value = leaf[key];
                    request.AddItem(i.ToString() + StringTable.aip(-20701303) + j.ToString(), key);
                    request.AddItem(i.ToString() + StringTable.aip(-20701188) + j.ToString(), value);
                }
                request.AddItem(i.ToString() + StringTable.aip(-20701209), keys.Count.ToString());
                request.AddItem(i.ToString() + StringTable.aip(-20701226), files[i].GetSectionKey());
            }
            request.AddItem(StringTable.aip(-20701246), leaves.Count.ToString());

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// includeChildren picks one of two commands. Name and value are trimmed before sending.
        /// </summary>
        public bool SubmitNodeUpdate(TreeNode2 node, string name, string value, bool includeChildren)
        {
            RequestGenerator request = null;
            if (!includeChildren)
                request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705230), node);
            else
                request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705241), node);

            request.AddItem(StringTable.aip(-20705259), name.Trim());
            request.AddItem(StringTable.aip(-20705276), value.Trim());

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// The flag is sent as bool.ToString text, together with the node's element name and a
        /// shallow XML copy of the target.
        /// </summary>
        public bool SubmitNodeMove(TreeNode2 node, TreeNode2 target, bool flag)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705164), node);
            request.AddItem(StringTable.aip(-20705177), flag.ToString());
            request.AddItem(StringTable.aip(-20705200), node.Source().Name);
            request.AddItem(StringTable.aip(-20705216), target.Source().CloneNode(false).OuterXml);

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        public bool SubmitNodeEdit(TreeNode2 node, Dictionary<string, string> values, AttachedFile file)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705102), node);
            List<string> keys = TextOption.GetStringKeys(values);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                string value = values[key];
                request.AddItem(StringTable.aip(-20701317) + i.ToString(), key);
                request.AddItem(StringTable.aip(-20701331) + i.ToString(), value);
            }
            request.AddItem(StringTable.aip(-20651438), keys.Count.ToString());
            if (file != null)
                request.AddItem(StringTable.aip(-20701353), file.GetSectionKey());

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// Picks the command by node kind. AccessPolicy adds its items to the request and is reset
        /// only after a success, so a failed attempt leaves them in place.
        /// </summary>
        public bool SubmitNodeCheckin(TreeNode2 node)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, node.NodeType() == NodeKind.Leaf ? "btnPASTELINK" : "btnPASTELEAFONNODE", node);
            AccessPolicy.AddSubmissionItems(request);
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            if (response.IsSuccess)
                AccessPolicy.Reset();
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// Same flow as SubmitNodeCheckin, with two other commands chosen by node kind.
        /// </summary>
        public bool SubmitNodeChange(TreeNode2 node)
        {
            RequestGenerator request = null;
            if (node.NodeType() == NodeKind.Leaf)
                request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705150), node);
            else
                request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705029), node);

            AccessPolicy.AddSubmissionItems(request);
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            if (response.IsSuccess)
                AccessPolicy.Reset();
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        /// <summary>
        /// Sends an href built by DlgNewLeaf.BuildHrefFromPath from the node and RegCode, plus a
        /// shallow XML copy of the node.
        /// </summary>
        public bool SubmitNodeCopy(TreeNode2 node)
        {
            RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20704578), node);
            string href = DlgNewLeaf.BuildHrefFromPath(node, Submission.RegCode);
            request.AddItem(StringTable.aip(-20704612), href);
            request.AddItem(StringTable.aip(-20704524), node.Source().CloneNode(false).OuterXml);

            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            ApplyResponseToNode(response, node);
            return response.IsSuccess;
        }

        public void RefreshWorkspace()
        {
        }

        public ResponseReader RequestSubmissionInfo()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Builder, PrototypeAction.Process, StringTable.aip(-20704537));
            request.AddItem(StringTable.aip(-20645538), Submission.AppID);
            request.AddItem(StringTable.aip(-20662676), Submission.SubNumber);
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            return response;
        }

        /// <summary>
        /// Appends the application id and sequence number to a caller's request and sends it. The
        /// response is not applied to any tree.
        /// </summary>
        public ResponseReader SendRequest(RequestGenerator request)
        {
            request.AddItem(StringTable.aip(-20645538), Submission.AppID);
            request.AddItem(StringTable.aip(-20662676), Submission.SubNumber);
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader response = handler.SendRequest(request, true);
            return response;
        }

        /// <summary>
        /// True when the value equals either of two StringTable values.
        /// </summary>
        public bool IsStagingKey(string value)
        {
            bool isStaging = false;
            if (TextOption.TextEquals(value, StringTable.aip(-20704906)) || TextOption.TextEquals(value, StringTable.aip(-20704914)))
                isStaging = true;
            return isStaging;
        }

        #endregion

        #region sequence menu

        /// <summary>
        /// Only existing leaves can be modified; new leaves and other nodes get an information
        /// message. The existing-node XML found for the leaf goes to the dialog, and the flags are
        /// not used.
        /// </summary>
        private void SequenceModifyLeaf_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            bool isNew = IsNewNode(node);
            if (node.NodeType() == NodeKind.Leaf && !isNew)
            {
                bool panFound, found, linkFound;
                XmlNode existing = GetNodeXmlAndFlags(node, out panFound, out found, out linkFound);
                DlgModifyLeaf dialog = new DlgModifyLeaf(MainWindow.Instance, this, node, existing, null);
                dialog.ShowDialog();
            }
            else
            {
                MessageDialog.ShowInformation(StringTable.aip(-20705057));
            }
        }

        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any non-leaf can receive a new leaf. The dialog is shown only when its IsAccepted is
        /// already true after construction.
        /// </summary>
        private void SequenceNewLeaf_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            if (node.NodeType() != NodeKind.Leaf)
            {
                bool panFound, found, linkFound;
                XmlNode existing = GetNodeXmlAndFlags(node, out panFound, out found, out linkFound);
                DlgNewLeaf dialog = new DlgNewLeaf(MainWindow.Instance, this, node, existing, BuildContext.NewLeaf, null);
                if (dialog.IsAccepted)
                    dialog.ShowDialog();
            }
            else
            {
                MessageDialog.ShowInformation(StringTable.aip(-20704990));
            }
        }

        /// <summary>
        /// New nodes cannot be deleted here. Leaves and other nodes use different commands, and the
        /// leaf command also sends one attribute of its XML. After a success, the node leaves its
        /// owner's ChildList before ApplyResponseToNode, which still walks up from it through Owner
        /// to find the subtree to refresh.
        /// </summary>
        private void SequenceDelete_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            if (IsNewNode(node))
            {
                MessageDialog.ShowInformation(StringTable.aip(-20704949));
                return;
            }

            if (node.NodeType() == NodeKind.Leaf)
            {
                RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20704896), node);
                request.AddItem(StringTable.aip(-20704775), XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20661572)));
                ServiceRequestHandler handler = new ServiceRequestHandler();
                ResponseReader response = handler.SendRequest(request, true);
                if (response.IsSuccess)
                {
                    node.Owner().ChildList.Remove(node);
                    ApplyResponseToNode(response, node);
                }
            }
            else
            {
                RequestGenerator request = CreateNodeRequest(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20704791), node);
                ServiceRequestHandler handler = new ServiceRequestHandler();
                ResponseReader response = handler.SendRequest(request, true);
                if (response.IsSuccess)
                {
                    node.Owner().ChildList.Remove(node);
                    ApplyResponseToNode(response, node);
                }
            }
        }

        private void SequenceUpdateElement_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            DlgUpdateNE dialog = new DlgUpdateNE(MainWindow.Instance, this, node, false);
            dialog.ShowDialog();
        }

        private void SequenceUpdateElementAll_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            DlgUpdateNE dialog = new DlgUpdateNE(MainWindow.Instance, this, node, true);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Switches between the plain and converted sequence views.
        /// </summary>
        private void ToggleStagingView_Click(object sender, RoutedEventArgs e)
        {
            bool showStaging = !IsStagingView;
            ApplyStagingView(showStaging);
        }

        private void SequenceUpdateIndex_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            DlgUpdateIndex dialog = new DlgUpdateIndex(MainWindow.Instance, this, node);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Stores a shallow XML copy of the node and a clone of the submission in AccessPolicy.
        /// SubmitNodeCheckin and SubmitNodeChange add AccessPolicy's items to their requests and
        /// reset it on success.
        /// </summary>
        private void SequenceCopy_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            XmlNode copy = node.Source().CloneNode(false);
            AccessPolicy.CurrentXmlNode = copy;
            AccessPolicy.CurrentSubmission = Submission.Clone();
        }

        private void SequenceCheckin_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            SubmitNodeCheckin(node);
        }

        private void SequenceChange_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)SequenceTree.SelectedItem;
            SubmitNodeChange(node);
        }

        private void SequenceMoveUp_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SequenceMoveDown_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region application menu

        private void ApplicationCopy_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)ApplicationTree.SelectedItem;
            XmlNode copy = node.Source().CloneNode(false);
            AccessPolicy.CurrentXmlNode = copy;
            AccessPolicy.CurrentSubmission = Submission.Clone();
        }

        /// <summary>
        /// Shows a confirmation only after a successful copy request.
        /// </summary>
        private void ApplicationCopyToSequence_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)ApplicationTree.SelectedItem;
            if (SubmitNodeCopy(node))
                MessageDialog.ShowInformation(StringTable.aip(-20656388));
        }

        #endregion

        #region drag and drop

        private void FileList_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void FileList_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Starts a drag carrying the list's selected items whenever at least one is selected. The
        /// tree drop handlers cast them back to AttachedFile entries.
        /// </summary>
        private void FileList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (FileList.SelectedItems.Count > 0)
                DragDrop.DoDragDrop(FileList, FileList.SelectedItems, DragDropEffects.Copy | DragDropEffects.Move);
        }

        private void SequenceTree_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Highlights the item under the pointer; DragLeave and Drop set it back to white.
        /// </summary>
        private void SequenceTree_DragOver(object sender, DragEventArgs e)
        {
            TreeViewItem item = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
            if (item != null)
                item.Background = Brushes.Blue;
        }

        private void SequenceTree_DragLeave(object sender, DragEventArgs e)
        {
            TreeViewItem item = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
            if (item != null)
                item.Background = Brushes.White;
        }

        /// <summary>
        /// Reads the dragged list under one data format. A missing list returns quietly, and an
        /// empty list or a drop outside any item shows a message. The target is selected, then one
        /// file goes to HandleFileDrop and several go to HandleFilesDrop with onApplication false.
        /// Any exception, including a failed AttachedFile cast, is reported as an error.
        /// </summary>
        private void SequenceTree_Drop(object sender, DragEventArgs e)
        {
            try
            {
                object data = e.Data.GetData(StringTable.aip(-20701509));
                if (data == null)
                    return;

                IList items = (IList)data;
                if (items.Count <= 0)
                {
                    MessageBox.Show(StringTable.aip(-20701456));
                    return;
                }

                List<AttachedFile> files = items.Cast<AttachedFile>().ToList();

                TreeViewItem target = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                if (target == null)
                {
                    MessageBox.Show(StringTable.aip(-20701456));
                    return;
                }

                target.Background = Brushes.White;
                target.IsSelected = true;
                if (items.Count == 1)
                    HandleFileDrop(false, target, files[0]);
                else if (items.Count > 1)
                    HandleFilesDrop(false, target, files);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(StringTable.aip(-20701477) + ex.Message);
            }
        }

        /// <summary>
        /// Same as the sequence drop, but with onApplication true.
        /// </summary>
        private void ApplicationTree_Drop(object sender, DragEventArgs e)
        {
            try
            {
                object data = e.Data.GetData(StringTable.aip(-20701509));
                if (data == null)
                    return;

                IList items = (IList)data;
                if (items.Count <= 0)
                {
                    MessageBox.Show(StringTable.aip(-20701456));
                    return;
                }

                List<AttachedFile> files = items.Cast<AttachedFile>().ToList();

                TreeViewItem target = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                if (target == null)
                {
                    MessageBox.Show(StringTable.aip(-20701456));
                    return;
                }

                target.Background = Brushes.White;
                target.IsSelected = true;
                if (items.Count == 1)
                    HandleFileDrop(true, target, files[0]);
                else if (items.Count > 1)
                    HandleFilesDrop(true, target, files);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(StringTable.aip(-20701477) + ex.Message);
            }
        }

        /// <summary>
        /// Returns the nearest visual ancestor-or-self of type T, or null when none exists.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T)
                    return (T)current;
                current = VisualTreeHelper.GetParent(current);
            }
            return default(T);
        }

        private void ApplicationTree_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        private void ApplicationTree_DragOver(object sender, DragEventArgs e)
        {
            TreeViewItem item = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
            if (item != null)
                item.Background = Brushes.Blue;
        }

        private void ApplicationTree_DragLeave(object sender, DragEventArgs e)
        {
            TreeViewItem item = FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
            if (item != null)
                item.Background = Brushes.White;
        }

        /// <summary>
        /// A drop needs the first or third existing-node flag; otherwise the user gets a message.
        /// On an application leaf DlgNewLeaf opens with BuildContext.ReplaceLeaf, and on a new
        /// sequence leaf with ReplaceNewLeaf. An existing sequence leaf opens DlgModifyLeaf
        /// instead. Other nodes use DropOnNode. DlgNewLeaf is shown only when IsAccepted is true.
        /// </summary>
        private void HandleFileDrop(bool onApplication, TreeViewItem item, AttachedFile file)
        {
            TreeNode2 node = (TreeNode2)item.DataContext;
            bool panFound, found, linkFound;
            XmlNode existing = GetNodeXmlAndFlags(node, out panFound, out found, out linkFound);
            linkFound = panFound | linkFound;
            if (!linkFound)
            {
                MessageDialog.ShowInformation(StringTable.aip(-20701377));
                return;
            }

            if (node.NodeType() == NodeKind.Leaf)
            {
                if (onApplication)
                {
                    DlgNewLeaf dialog = new DlgNewLeaf(MainWindow.Instance, this, node, existing, BuildContext.ReplaceLeaf, file);
                    if (dialog.IsAccepted)
                        dialog.ShowDialog();
                }
                else if (IsNewNode(node))
                {
                    DlgNewLeaf dialog = new DlgNewLeaf(MainWindow.Instance, this, node, existing, BuildContext.ReplaceNewLeaf, file);
                    if (dialog.IsAccepted)
                        dialog.ShowDialog();
                }
                else
                {
                    DlgModifyLeaf dialog = new DlgModifyLeaf(MainWindow.Instance, this, node, existing, file);
                    dialog.ShowDialog();
                }
            }
            else
            {
                DlgNewLeaf dialog = new DlgNewLeaf(MainWindow.Instance, this, node, existing, BuildContext.DropOnNode, file);
                if (dialog.IsAccepted)
                    dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Several files can only go onto a non-leaf; a leaf target is ignored without a message.
        /// The same flag test applies, and the dialog is shown only when linkConfirmed is true
        /// after construction.
        /// </summary>
        private void HandleFilesDrop(bool onApplication, TreeViewItem item, List<AttachedFile> files)
        {
            TreeNode2 node = (TreeNode2)item.DataContext;
            if (node.NodeType() == NodeKind.Leaf)
                return;

            bool panFound, found, linkFound;
            XmlNode existing = GetNodeXmlAndFlags(node, out panFound, out found, out linkFound);
            linkFound = panFound | linkFound;
            if (!linkFound)
            {
                MessageDialog.ShowInformation(StringTable.aip(-20701377));
                return;
            }

            DlgMultipleLeaf dialog = new DlgMultipleLeaf(MainWindow.Instance, this, node, files, existing);
            if (dialog.linkConfirmed)
                dialog.ShowDialog();
        }

        #endregion

        #region staging area

        /// <summary>
        /// Builds the staging tree from XML, keeping the item for later folder reloads. Folders go
        /// into ChildList, while file entries go into their parent's child cache for
        /// LoadFolderFiles. The left panel is opened if it is collapsed.
        /// </summary>
        public void LoadStagingTree(string xml, StagingItem item)
        {
            stagingItem = item;
            XmlDocument xmlTreeDoc = new XmlDocument();
            xmlTreeDoc.LoadXml(xml);
            XmlNode rootNode = xmlTreeDoc.DocumentElement;

            stagingNodes.Clear();
            StagingTree.ItemsSource = stagingNodes;

            TreeNode root = new TreeNode(rootNode, FolderRole.Staging, this);
            stagingNodes.Add(root);
            root.Text = item.StagingName;

            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                AddStagingNode(rootNode.ChildNodes[i], root);
            }

            root.IsExpanded = true;
            if (LayoutGrid.ColumnDefinitions[0].MinWidth == 0d)
                ToggleLeftPanel();
        }

        private void AddStagingNode(XmlNode xmlNode, TreeNode parent)
        {
            TreeNode node = new TreeNode(xmlNode, FolderRole.Staging, this);
            if (parent == null)
            {
                stagingNodes.Add(node);
            }
            else
            {
                // File entries are kept apart from ChildList, in the parent's child cache.
                if (node.GetKind() == EntryKind.File)
                    parent.GetChildCache().Add(node);
                else
                    parent.ChildList.Add(node);
                node.SetParentNode(parent);
            }

            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                AddStagingNode(xmlNode.ChildNodes[i], node);
            }
        }

        /// <summary>
        /// Fetches fresh contents for one folder through AdmRepoManagement and replaces both its
        /// folder children and its file cache.
        /// </summary>
        public void ReloadFolderChildren(TreeNode folder, bool flag)
        {
            string xml = AdmRepoManagement.RequestStagingItem(stagingItem, folder, flag);
            XmlDocument xmlTreeDoc = new XmlDocument();
            xmlTreeDoc.LoadXml(xml);
            XmlNode rootNode = xmlTreeDoc.DocumentElement;

            folder.ChildList.Clear();
            folder.GetChildCache().Clear();
            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                AddStagingNode(rootNode.ChildNodes[i], folder);
            }
        }

        /// <summary>
        /// Lists the folder's cached file entries in FileList, each with its extension's registry
        /// description and its size.
        /// </summary>
        public void LoadFolderFiles(TreeNode folder)
        {
            ObservableCollection<AttachedFile> files = new ObservableCollection<AttachedFile>();
            for (int i = 0; i < folder.GetChildCache().Count; i++)
            {
                TreeNode child = folder.GetChildCache()[i];
                string extension = PathOptions.GetExtension(child.Text);
                string description = GetFileTypeDescription(StringTable.aip(-20654697) + extension);
                AttachedFile file = new AttachedFile(child, child.Key, child.Text, description, child.GetSize());
                files.Add(file);
            }
            FileList.ItemsSource = files;
        }

        /// <summary>
        /// Reads the default value of a key under HKEY_CLASSES_ROOT. A missing key or any other
        /// failure returns an empty string.
        /// </summary>
        public string GetFileTypeDescription(string extension)
        {
            string description = string.Empty;
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(StringTable.aip(-20672325) + extension))
                {
                    description = key.GetValue(string.Empty, string.Empty).ToString();
                }
            }
            catch
            {
            }
            return description;
        }

        /// <summary>
        /// Collapses or restores the first two columns. Collapsing sets MinWidth to 0 and stores
        /// both widths in the column Tags. Restoring sets MinWidth to 50 and reads the widths back,
        /// so it needs an earlier collapse to have stored them.
        /// </summary>
        public void ToggleLeftPanel()
        {
            if (LayoutGrid.ColumnDefinitions[0].MinWidth > 0d)
            {
                LayoutGrid.ColumnDefinitions[0].MinWidth = 0d;
                LayoutGrid.ColumnDefinitions[0].Tag = LayoutGrid.ColumnDefinitions[0].Width;
                LayoutGrid.ColumnDefinitions[1].Tag = LayoutGrid.ColumnDefinitions[1].Width;
                LayoutGrid.ColumnDefinitions[0].Width = new GridLength(0d);
                LayoutGrid.ColumnDefinitions[1].Width = new GridLength(0d);
            }
            else
            {
                LayoutGrid.ColumnDefinitions[0].MinWidth = 50d;
                LayoutGrid.ColumnDefinitions[0].Width = (GridLength)LayoutGrid.ColumnDefinitions[0].Tag;
                LayoutGrid.ColumnDefinitions[1].Width = (GridLength)LayoutGrid.ColumnDefinitions[1].Tag;
            }
        }

        /// <summary>
        /// Reloads the selected staging folder and its file list. Failures appear as an information
        /// message.
        /// </summary>
        private void StagingRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeNode folder = (TreeNode)StagingTree.SelectedItem;
                ReloadFolderChildren(folder, false);
                LoadFolderFiles(folder);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowInformation(StringTable.aip(-20704955) + ex.Message);
            }
        }

        #endregion

        #region responses

        /// <summary>
        /// Finds the first section in the sequence trees whose two attributes, joined with a fixed
        /// text, match the node's, and returns null when none match. Sections are gathered in
        /// pre-order, so the match highest in the tree wins.
        /// </summary>
        public TreeNode2 FindNodeByPath(TreeNode2 node)
        {
            TreeNode2 found = null;
            string path = XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20702220)) + StringTable.aip(-20704571) + XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20679907));

            List<TreeNode2> sections = new List<TreeNode2>();
            for (int i = 0; i < sequenceNodes.Count; i++)
            {
                CollectSections(sequenceNodes[i], sections);
            }

            for (int i = 0; i < sections.Count; i++)
            {
                XmlNode source = sections[i].Source();
                string candidate = XMLQuery.GetAttribute(source, StringTable.aip(-20702220)) + StringTable.aip(-20704571) + XMLQuery.GetAttribute(source, StringTable.aip(-20679907));
                if (TextOption.TextEquals(path, candidate))
                {
                    found = sections[i];
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Pre-order collection of every section node, including sections nested under other
        /// sections.
        /// </summary>
        private void CollectSections(TreeNode2 node, List<TreeNode2> sections)
        {
            if (node.NodeType() == NodeKind.Section)
                sections.Add(node);

            for (int i = 0; i < node.ChildList.Count; i++)
            {
                CollectSections(node.ChildList[i], sections);
            }
        }

        /// <summary>
        /// Uses the same matching as LoadSectionRows but returns the first child of the last
        /// matching entry. At least one match must exist.
        /// </summary>
        public XmlNode GetSectionXmlNode(TreeNode2 node)
        {
            string title = XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20645730));
            string sectionId = XMLQuery.GetAttribute(node.Source(), StringTable.aip(-20702220));
            XmlNodeList sections = submissionInfoDoc.SelectNodes(StringTable.aip(-20702215));
            List<XmlNode> matches = new List<XmlNode>();

            for (int i = 0; i < sections.Count; i++)
            {
                XmlNode section = sections[i];
                string sectionTitle = XMLQuery.GetAttribute(section, StringTable.aip(-20645730));
                string sectionKey = XMLQuery.GetAttribute(section, StringTable.aip(-20702220));
                if (TextOption.TextEquals(sectionTitle, title) && TextOption.TextEquals(sectionKey, sectionId))
                    matches.Add(section.FirstChild);
            }

            return matches[matches.Count - 1];
        }

        /// <summary>
        /// Only successful responses that carry the backboneView attribute change the tree. For an
        /// existing sequence node, the subtree named by the returned node path is located in the
        /// new XML and matched to the node or its nearest owner with the same name and attribute.
        /// That node's children are then replaced in place. New nodes, application nodes and failed
        /// matches instead rebuild the whole sequence tree in the current view, after the converted
        /// XML is regenerated.
        /// </summary>
        public void ApplyResponseToNode(ResponseReader response, TreeNode2 node)
        {
            if (!response.IsSuccess)
                return;

            string xml = response.GetAttributeValue("backboneView");
            if (xml == null)
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            TreeNode2 target = null;
            XmlNode targetXml = null;
            bool isNew = IsNewNode(node);
            if (node.Mode() == NodeLevel.Sequence && !isNew)
            {
                targetXml = BuildResponseTree(response, doc);
                target = FindAncestorByIdentifier(targetXml, node);
            }

            if (target != null)
            {
                // The target node itself is kept, and only its children are rebuilt from the XML.
                target.ChildList.Clear();
                for (int i = 0; i < targetXml.ChildNodes.Count; i++)
                {
                    AddSequenceNode(targetXml.ChildNodes[i], target);
                }
            }
            else
            {
                EctdXmlConverter converter = new EctdXmlConverter();
                stagingViewXml = converter.ConvertXmlDocument(xml, converterSettings);
                if (IsStagingView)
                    BuildSequenceTree(stagingViewXml, true);
                else
                    BuildSequenceTree(xml, false);
            }
        }

        /// <summary>
        /// Takes the backboneView XML as the new plain sequence XML, regenerates the converted form
        /// and rebuilds the sequence tree from the plain XML.
        /// </summary>
        public void ApplyStagingResponse(ResponseReader response)
        {
            if (!response.IsSuccess)
                return;

            string xml = response.GetAttributeValue("backboneView");
            if (xml != null)
            {
                EctdXmlConverter converter = new EctdXmlConverter();
                stagingViewXml = converter.ConvertXmlDocument(xml, converterSettings);
                IsStagingView = false;
                sequenceXml = xml;
                BuildSequenceTree(xml, true);
            }
        }

        /// <summary>
        /// Builds an identifier from the element name, a joining text and one attribute. It then
        /// walks from the node up through its owners and returns the first whose XML gives the same
        /// identifier, or null. A null XML node gives null.
        /// </summary>
        private TreeNode2 FindAncestorByIdentifier(XmlNode xmlNode, TreeNode2 node)
        {
            if (xmlNode == null)
                return null;

            string identifier = xmlNode.Name + StringTable.aip(-20654842) + XMLQuery.GetAttribute(xmlNode, StringTable.aip(-20679907));
            TreeNode2 found = null;
            while (node != null)
            {
                XmlNode source = node.Source();
                string candidate = source.Name + StringTable.aip(-20654842) + XMLQuery.GetAttribute(source, StringTable.aip(-20679907));
                if (TextOption.TextEquals(candidate, identifier))
                {
                    found = node;
                    break;
                }
                node = node.Owner();
            }
            return found;
        }

        /// <summary>
        /// Reads back the node path that AddNodePath sent and reverses it, so path[0] is the
        /// document element copy and path[1] is the top element under it; the path needs at least
        /// two entries. For node N under section S under root R, the sent order N, S, R becomes R,
        /// S, N. The first two characters of path[1]'s name choose regional or module matching.
        /// </summary>
        public XmlNode BuildResponseTree(ResponseReader response, XmlDocument doc)
        {
            string pathXml = response.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument pathDoc = new XmlDocument();
            pathDoc.LoadXml(pathXml);
            XmlNode pathRoot = pathDoc.DocumentElement;

            List<XmlNode> path = new List<XmlNode>();
            for (int i = 0; i < pathRoot.ChildNodes.Count; i++)
            {
                path.Insert(0, pathRoot.ChildNodes[i]);
            }

            string moduleCode = path[1].Name.Substring(0, 2);
            bool regional = TextOption.TextEquals(moduleCode, StringTable.aip(-20661955));
            XmlNode result = null;
            if (!regional)
                result = FindModuleNode(doc, path);
            else
                result = FindRegionalNode(doc, path);
            return result;
        }

        /// <summary>
        /// Descends from the document element one path step at a time, matching each step's name
        /// plus attribute against eCTDQuery section identifiers built with attributes. When a step
        /// has no match, it returns the deepest node reached so far.
        /// </summary>
        private XmlNode FindModuleNode(XmlDocument doc, List<XmlNode> path)
        {
            XmlNode current = doc.DocumentElement;
            for (int i = 1; i < path.Count; i++)
            {
                XmlNode step = path[i];
                string identifier = step.Name + XMLQuery.GetAttribute(step, StringTable.aip(-20679907));
                XmlNode child = FindChildBySection(current, identifier, true);
                if (child == null)
                    return current;
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Regional variant. The first step matches the name of the document element's first child.
        /// Later steps use the name, plus the attribute unless that starts with a given prefix,
        /// against identifiers built without attributes. It also returns the deepest node matched.
        /// </summary>
        private XmlNode FindRegionalNode(XmlDocument doc, List<XmlNode> path)
        {
            string firstChildName = doc.DocumentElement.ChildNodes[0].Name;
            XmlNode current = doc.DocumentElement;
            for (int i = 1; i < path.Count; i++)
            {
                XmlNode step = path[i];
                string identifier = step.Name;
                string attribute = XMLQuery.GetAttribute(step, StringTable.aip(-20679907));
                if (!attribute.StartsWith(StringTable.aip(-20704473)))
                    identifier += XMLQuery.GetAttribute(step, StringTable.aip(-20679907));
                if (i == 1)
                    identifier = firstChildName;

                XmlNode child = FindChildBySection(current, identifier, false);
                if (child == null)
                    return current;
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Returns the first child whose eCTDQuery section identifier equals the given identifier
        /// under TextOption.TextEquals, or null.
        /// </summary>
        private XmlNode FindChildBySection(XmlNode parent, string identifier, bool withAttribute)
        {
            eCTDQuery query = new eCTDQuery();
            XmlNode found = null;
            for (int i = 0; i < parent.ChildNodes.Count; i++)
            {
                XmlNode child = parent.ChildNodes[i];
                string sectionIdentifier = query.GetSectionIdentifier(child, withAttribute);
                if (TextOption.TextEquals(sectionIdentifier, identifier))
                {
                    found = child;
                    break;
                }
            }
            return found;
        }

        #endregion
    }
}
