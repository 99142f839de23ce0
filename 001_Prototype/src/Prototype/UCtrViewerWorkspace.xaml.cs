/*
 * Displays one loaded submission in a WPF control as four trees plus property, lifecycle and
 * cross-reference grids, and opens the files the nodes point to. PopulateTreeview feeds three XML
 * strings from a ResponseReader into an application tree with a parallel submission tree, a module
 * output tree and a folder tree, and keeps the admin XML for later queries. While the first pair
 * is built, RegisterLeaf fills the leaf dictionaries that the module output pass and every later
 * selection read, so the input trees must be built first. ChangeSequence rebuilds only the module
 * output and folder trees for another sequence. The root node shows admin data rendered through
 * XSLT in a browser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Xsl;
using Prototype.Business;
using Prototype.Business.CV;
using Prototype.Business.Controller;
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for UCtrViewerWorkspace.xaml
    /// </summary>
    public partial class UCtrViewerWorkspace : System.Windows.Controls.UserControl
    {
        #region All global variables
        /// <summary>
        /// Items source of applicationTree. Its single root is created in PopulateInputNodes, and
        /// non-editable XML nodes are folded away, so it can hold fewer nodes than the submission
        /// tree.
        /// </summary>
        private ObservableCollection<TreeNode2> mobsvTreeInput = null;
        /// <summary>
        /// Items source of submissionTree. It gets one submission-level node for every non-comment
        /// XML node, and each one is linked through Parent() to its application-tree twin when that
        /// twin exists.
        /// </summary>
        private ObservableCollection<TreeNode2> mobsvTreeSequence = null;

        /// <summary>
        /// Items source of sequenceTree. Index 0 is the root, which DisplayProperty,
        /// HighlightTreeNodeItem and RecursiveCountUpdate address directly.
        /// </summary>
        private ObservableCollection<TreeNode2> mobsvTreeModuleOutput = null;
        /// <summary>
        /// Items source of folderTree. It holds TreeNode objects rather than TreeNode2, so the
        /// folder tree has its own ExpandAll and OpenMetaDataFile overloads.
        /// </summary>
        private ObservableCollection<TreeNode> mobsvLSs = null;

        /// <summary>
        /// The submission currently shown. Its folder names, region code and paths feed path
        /// normalization, file opening and the service requests, and ChangeSequence replaces it
        /// after a successful reload.
        /// </summary>
        public MdLinkedSubmission submissionInput = null;

        /// <summary>
        /// Document leaves of the submission tree keyed by node Key. RegisterLeaf uses Add, so a
        /// second leaf with the same key throws. Captions are also looked up here as keys of other
        /// leaves to follow lifecycle chains.
        /// </summary>
        Dictionary<string, TreeNode2> mhtLeaves = null;
        /// <summary>
        /// Holds the first leaf registered for each normalized href. A second leaf with the same
        /// href moves that path into mhtValidLeavesWithDuplicates.
        /// </summary>
        Dictionary<string, TreeNode2> mhtInvalidLeaves = null;

        /// <summary>
        /// Maps a normalized href to every leaf sharing it. An entry exists only for hrefs seen at
        /// least twice, and its list starts with the first leaf.
        /// </summary>
        Dictionary<string, List<TreeNode2>> mhtValidLeavesWithDuplicates = null;

        /// <summary>
        /// Maps a target leaf's Key to the leaves whose caption names that target. DisplayLC uses
        /// it to add referring leaves to a lifecycle.
        /// </summary>
        Dictionary<string, List<TreeNode2>> mhtInvalidRefLeafListWithDuplicates = null;

        /// <summary>
        /// Module output documents picked by CollectReference. RelocateCrossReferences moves them
        /// once the whole tree is built.
        /// </summary>
        List<TreeNode2> mlstRefs = null;

        /// <summary>
        /// Sequence numbers for the selector and dialogs. Null means not fetched yet;
        /// SetRegionalSpecificInfo fills it on first use and ClearReferenceDataSourceCollections
        /// resets it.
        /// </summary>
        ObservableCollection<LookupItem> mobsvLCNode = null;
        /// <summary>
        /// Admin XML loaded once per PopulateTreeview. DisplayStudyLC queries it and ViewAdminInfo
        /// passes it to its dialog.
        /// </summary>
        XmlDocument mxmlAdmin = null;
        /// <summary>
        /// Expanded-state map read by RestoreExpandState on every node built. The clear routine
        /// does not empty it, so the state carries over between loads.
        /// </summary>
        Dictionary<string, string> mhtTreeState = null;

        /// <summary>
        /// Document and Study nodes of the module output tree in creation order.
        /// HighlightTreeNodeItem searches it in this order and stops at the first match.
        /// </summary>
        List<TreeNode2> mlstRefLeaves = null;

        /// <summary>
        /// Hands out the same dictionary instance. Assigning a new one changes what the next tree
        /// build restores.
        /// </summary>
        public Dictionary<string, string> HtTreeState
        {
            get { return mhtTreeState; }
            set { mhtTreeState = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates every collection once, so later loads clear them instead of reallocating and the
        /// bound trees keep the same instances.
        /// </summary>
        public UCtrViewerWorkspace()
        {
            // Named controls such as htmlTab exist only after InitializeComponent, so it has to
            // run before the lines below.
            InitializeComponent();

            mobsvTreeInput = new ObservableCollection<TreeNode2>();

            mobsvTreeSequence = new ObservableCollection<TreeNode2>();

            mobsvTreeModuleOutput = new ObservableCollection<TreeNode2>();

            mlstRefLeaves = new List<TreeNode2>();
            mhtLeaves = new Dictionary<string, TreeNode2>();
            mhtInvalidLeaves = new Dictionary<string, TreeNode2>();

            mhtValidLeavesWithDuplicates = new Dictionary<string, List<TreeNode2>>();
            mobsvLSs = new ObservableCollection<TreeNode>();

            mlstRefs = new List<TreeNode2>();
            mhtInvalidRefLeafListWithDuplicates = new Dictionary<string, List<TreeNode2>>();
            mhtTreeState = new Dictionary<string, string>();

            mxmlAdmin = new XmlDocument();

            // The properties tab is the default view. DisplayProperty switches to the HTML tab
            // only for a root node.
            htmlTab.Visibility = System.Windows.Visibility.Collapsed;
            propertiesTab.Visibility = System.Windows.Visibility.Visible;

            viewTabs.SelectedItem = propertiesTab;

            // The radio whose Tag is non-null is treated as the active stylesheet mode. The
            // Checked handlers compare these tags to decide whether a switch needs confirmation,
            // so the AJAX option starts out active.
            radioButtonAJAXStyleSheet.Tag = GlobalConstants.DROPDOWN_MENU_OPTION_AJAXSTYLESHEET;
            alternateRadio.Tag = null;
            radioButtonAJAXStyleSheet.IsChecked = true;
        }
        #endregion

        #region XSLT Special Methods      

        /// <summary>
        /// Compiles the stylesheet at xsltPath1 on every call, with no caching, and writes the
        /// transform of the input file to htmlPath. LoadAdminFile uses it to render the admin view.
        /// </summary>
        public static void TransformXMLToHTML1(string inputXmlPath1,
            string xsltPath1,string htmlPath) 
        {
            // document() is allowed so the stylesheet can read other XML files, while embedded
            // script blocks are refused.
            XsltSettings settings = new XsltSettings(enableDocumentFunction: true, enableScript: false);

            XmlReaderSettings xrsSettings = new XmlReaderSettings();

            // With Ignore, a stylesheet that carries a DOCTYPE still loads; the default Prohibit
            // setting would throw.
            xrsSettings.DtdProcessing = System.Xml.DtdProcessing.Ignore;

            XslCompiledTransform transformer = new XslCompiledTransform();

            // The stylesheet resolver passed is null, so xsl:import and xsl:include references are
            // not resolved.
            using (XmlReader xmrXMLReader = XmlReader.Create(xsltPath1, xrsSettings))
                transformer.Load(xmrXMLReader, settings, null);

            // Reads the input by path and creates or overwrites the output file.
            transformer.Transform(inputXmlPath1, htmlPath);

        }

        /// <summary>
        /// Cache of compiled transforms keyed by the full XSLT text, shared by all instances.
        /// Entries are never removed, so each distinct stylesheet string stays compiled for the
        /// life of the process.
        /// </summary>
        static Dictionary<string, XslCompiledTransform> htTransform =
            new Dictionary<string, XslCompiledTransform>();
        /// <summary>
        /// Transforms XML text with XSLT text and returns the output as a string. Repeated calls
        /// with the same XSLT text reuse the compiled transform from htTransform.
        /// </summary>
        public static string TransformXMLToHTML(string inputXml, string xsltString)
        {
            XslCompiledTransform transform = CreateXslCompiledTransform(xsltString);
            StringWriter results = new StringWriter();

            // A reader created with default settings prohibits DTDs, so input that has a DOCTYPE
            // throws here.
            using (XmlReader reader = XmlReader.Create(new StringReader(inputXml)))
            {
                transform.Transform(reader, null, results);
            }

            return results.ToString();
        }

        /// <summary>
        /// Looks up the exact XSLT string and compiles it with default settings only on a miss. If
        /// Load throws, nothing is added, so the next call tries again.
        /// </summary>
        private static XslCompiledTransform CreateXslCompiledTransform(string xsltString)
        {
            XslCompiledTransform transform;

            if (!htTransform.TryGetValue(xsltString, out transform))
            {
                transform = new XslCompiledTransform();

                using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
                {
                    transform.Load(reader);
                }

                htTransform.Add(xsltString, transform);
            }

            return transform;
        }

        /// <summary>
        /// After the browser finishes a page, sets a property of the loaded document through late
        /// binding and reloads it. Any failure is swallowed, so it cannot break navigation.
        /// </summary>
        private void WBPrototypeViewer_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                WebBrowser wbr = sender as WebBrowser;

                if (wbr == null)
                    return;

                object document = wbr.Document;
                // WebBrowser.Document is typed as object, so the property is set by name through
                // reflection on the COM object.
                document.GetType().InvokeMember(GlobalConstants.XSLTSCRIPTCLOSE, BindingFlags.SetProperty, null, document, new object[] { GlobalConstants.XSLTSCRIPTLANGUAGE });
                wbr.Refresh();
            }
            catch
            {

            }
        }

        #endregion

        #region Special function String/Xml document operations

        /// <summary>
        /// Returns the trimmed inner text, not an attribute, of the first node the XPath selects
        /// from the document, or an empty string when nothing matches.
        /// </summary>
        private string GetAttribute(XmlDocument xmlDoc, string strSelectPath)
        {
            string value = string.Empty;

            XmlNode xndNode = xmlDoc.SelectSingleNode(strSelectPath);

            if (xndNode != null)
            {
                value = xndNode.InnerText.Trim();
            }

            return value;
        }

        /// <summary>
        /// Same as the document overload, but the XPath is evaluated relative to the given node.
        /// </summary>
        private string GetAttribute(XmlNode xndNodeParent, string strChildSelectPath)
        {
            string value = string.Empty;

            XmlNode xndNode = xndNodeParent.SelectSingleNode(strChildSelectPath);

            if (xndNode != null)
            {
                value = xndNode.InnerText.Trim();
            }

            return value;
        }

        /// <summary>
        /// Finds the child through XMLQuery.GetSingleChild instead of XPath and returns its trimmed
        /// inner text, or an empty string when there is no such child.
        /// </summary>
        private string GetSingleChildInnerText(XmlNode xndNodeParent, string strChildSelectPath)
        {
            string value = string.Empty;

            XmlNode xndNode = XMLQuery.GetSingleChild(xndNodeParent, strChildSelectPath);

            if (xndNode != null)
            {
                value = xndNode.InnerText.Trim();
            }

            return value;
        }

        /// <summary>
        /// Reads one attribute of a single child. An empty string comes back when the child is
        /// absent; a missing attribute gives whatever XMLQuery.GetAttribute returns.
        /// </summary>
        private string GetSingleChildAttributeValue(XmlNode xndNodeParent, string strChildSelectPath, string strAttKey)
        {
            string value = string.Empty;

            XmlNode xndNode = XMLQuery.GetSingleChild(xndNodeParent, strChildSelectPath);

            if (xndNode != null)
            {
                value = XMLQuery.GetAttribute(xndNode, strAttKey);
            }

            return value;
        }

        /// <summary>
        /// Returns an attribute of the first node the XPath selects from the document, or an empty
        /// string when no node matches.
        /// </summary>
        private string GetAttribute(XmlDocument xmlDoc, string strSelectPath, string strAttKey)
        {
            string value = string.Empty;

            //First get the node

            XmlNode xndNode = xmlDoc.SelectSingleNode(strSelectPath);

            //Now get the attribute
            if (xndNode != null)
            {
                value = XMLQuery.GetAttribute(xndNode, strAttKey);

            }
            return value;
        }

        /// <summary>
        /// Same as the document overload, with the XPath relative to the given parent node.
        /// </summary>
        private string GetAttribute(XmlNode xndNodeParent, string strNodePath, string strAttKey)
        {
            string value = string.Empty;

            //First get the node

            XmlNode xndNode = xndNodeParent.SelectSingleNode(strNodePath);

            //Now get the attribute
            if (xndNode != null)
            {
                value = XMLQuery.GetAttribute(xndNode, strAttKey);

            }
            return value;
        }

        /// <summary>
        /// Joins the trimmed inner text of every match with DELIMITER_INNERTEXT_BLANKSPACE between
        /// items. For matches " A" and "B " the result is "A", the delimiter, then "B". No matches
        /// gives an empty string, and empty nodes still add a delimiter.
        /// </summary>
        private string GetConcatAllNodeElements(XmlDocument xmlDoc, string strSelectPath)
        {
            string value = string.Empty;

            XmlNodeList lstNodelist = xmlDoc.SelectNodes(strSelectPath);

            for (int i = 0; i < lstNodelist.Count; i++)
            {
                XmlNode xndNode = lstNodelist[i];

                if (i == 0)
                {
                    value = xndNode.InnerText.Trim();
                }
                else
                {
                    value = value + GlobalConstants.DELIMITER_INNERTEXT_BLANKSPACE + xndNode.InnerText.Trim();
                }
            }

            return value;
        }

        /// <summary>
        /// Same join as the document overload, with the XPath evaluated relative to the parent
        /// node.
        /// </summary>
        private string GetConcatAllNodeElements(XmlNode xndNodeParent, string strSelectPath)
        {
            string value = string.Empty;

            XmlNodeList lstNodelist = xndNodeParent.SelectNodes(strSelectPath);

            for (int i = 0; i < lstNodelist.Count; i++)
            {
                XmlNode xndNode = lstNodelist[i];

                if (i == 0)
                {
                    value = xndNode.InnerText.Trim();
                }
                else
                {
                    value = value + GlobalConstants.DELIMITER_INNERTEXT_BLANKSPACE + xndNode.InnerText.Trim();
                }
            }

            return value;
        }

        /// <summary>
        /// Same join rule as GetConcatAllNodeElements, but the children come from
        /// XMLQuery.GetMultipleChildren instead of XPath.
        /// </summary>
        private string GetAllChildInnerText(XmlNode xmlNode, string strPath)
        {
            string strValue = string.Empty;

            List<XmlNode> lstChild = XMLQuery.GetMultipleChildren(xmlNode, strPath);
            for (int i = 0; i < lstChild.Count; i++)
            {
                XmlNode xndNode = lstChild[i];

                if (i == 0)
                {
                    strValue = xndNode.InnerText.Trim();
                }
                else
                {
                    strValue = strValue + GlobalConstants.DELIMITER_INNERTEXT_BLANKSPACE + xndNode.InnerText.Trim();
                }
            }
            return strValue;
        }

        /// <summary>
        /// Joins one attribute value per child with the blank-space delimiter. The first value has
        /// no delimiter in front, and empty values still take a slot.
        /// </summary>
        private string GetAllChildAttriubuteValue(XmlNode xmlNode, string strPath, string strAttKey)
        {
            string strValue = string.Empty;

            List<XmlNode> lstChild = XMLQuery.GetMultipleChildren(xmlNode, strPath);
            for (int i = 0; i < lstChild.Count; i++)
            {
                XmlNode xndNode = lstChild[i];

                if (i == 0)
                {
                    strValue = XMLQuery.GetAttribute(xndNode, strAttKey);
                }
                else
                {
                    strValue = strValue + GlobalConstants.DELIMITER_INNERTEXT_BLANKSPACE + XMLQuery.GetAttribute(xndNode, strAttKey);
                }
            }
            return strValue;
        }
        #endregion

        #region Viewer Methods

        /// <summary>
        /// Empties every tree and lookup collection and unbinds the four grids before a fresh load.
        /// mobsvLCNode is set to null so that SetRegionalSpecificInfo fetches the sequence list
        /// again; mxmlAdmin and mhtTreeState are left alone.
        /// </summary>
        private void ClearReferenceDataSourceCollections()
        {
            mobsvLCNode = null;

            mobsvTreeInput.Clear();
            mobsvTreeSequence.Clear();
            mobsvTreeModuleOutput.Clear();
            mlstRefLeaves.Clear();

            mhtLeaves.Clear();
            mhtInvalidLeaves.Clear();
            mhtValidLeavesWithDuplicates.Clear();
            mobsvLSs.Clear();

            mlstRefs.Clear();
            mhtInvalidRefLeafListWithDuplicates.Clear();

            lifecycleGrid.ItemsSource = null;
            crossRefGrid.ItemsSource = null;
            propertiesGrid.ItemsSource = null;
            attributesGrid.ItemsSource = null;
        }

        private void TreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void applicationTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void submissionTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void sequenceTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void folderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void TVItemGotoPage(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// ExpandAll returns at once for a null node, so the menu does nothing when no node is
        /// selected.
        /// </summary>
        private void expandAllNodesMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)applicationTree.SelectedItem;
            ExpandAll(wsItem, true);
        }

        private void collapseAllNodesMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)applicationTree.SelectedItem;
            ExpandAll(wsItem, false);
        }

        private void expandCrossRefMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)submissionTree.SelectedItem;
            ExpandAll(wsItem, true);
        }

        private void expandAllModuleOutputNodesMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)sequenceTree.SelectedItem;
            ExpandAll(wsItem, true);
        }

        /// <summary>
        /// Only Document nodes open. bOpenDirect true skips the pre-check in OpenMetaDataFile, but
        /// LaunchFileInFileSystem still checks a local path, so a missing file gets the same
        /// warning.
        /// </summary>
        private void miContextOpenFileDocumentOnCrossRef_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)submissionTree.SelectedItem;

            if (node.NodeType() == NodeKind.Document)
            {
                OpenMetaDataFile(node, true);
            }
        }

        private void miContextOpenFileDocumentOnModOutputTree_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)sequenceTree.SelectedItem;

            if (node.NodeType() == NodeKind.Document)
            {
                OpenMetaDataFile(node, true);
            }
        }

        private void miContextOpenFileDocument_Click(object sender, RoutedEventArgs e)
        {
            TreeNode2 node = (TreeNode2)applicationTree.SelectedItem;

            if (node.NodeType() == NodeKind.Document)
            {
                OpenMetaDataFile(node, true);
            }
        }

        /// <summary>
        /// When the selected folder node is the root, which has no parent node, the work starts
        /// from its first child. Children of the start node are loaded before the recursive expand
        /// so ChildList has entries to walk, and the root itself is expanded as well.
        /// </summary>
        private void TVSeqExpandAllMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode wsItem = (TreeNode)folderTree.SelectedItem;
            TreeNode wsItemRoot = wsItem;

            if (wsItem.GetParentNode() == null)
            {
                wsItem = wsItem.ChildList[0];
            }

            wsItem.LoadChildren(true);
            wsItemRoot.IsExpanded = true;
            ExpandAll(wsItem, true);
        }

        private void collapseCrossRefMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)submissionTree.SelectedItem;
            ExpandAll(wsItem, false);
        }

        private void collapseAllModuleOutputNodesMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode2 wsItem = (TreeNode2)sequenceTree.SelectedItem;
            ExpandAll(wsItem, false);
        }

        /// <summary>
        /// Unlike the expand handler this loads nothing, and it collapses the selected node and all
        /// its descendants.
        /// </summary>
        private void TVSeqCollapseAllMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            TreeNode wsItem = (TreeNode)folderTree.SelectedItem;
            ExpandAll(wsItem, false);
        }

        /// <summary>
        /// Folder nodes open only when their kind is File; directories are ignored.
        /// </summary>
        private void miContextOpenFileDocumentonSEQ_Click(object sender, RoutedEventArgs e)
        {
            TreeNode node = (TreeNode)folderTree.SelectedItem;

            if (node.GetKind() == EntryKind.File)
            {
                OpenMetaDataFile(node, true);
            }
        }

        /// <summary>
        /// Sets IsExpanded on the node and every descendant depth-first. Recursion depth equals the
        /// tree depth.
        /// </summary>
        private void ExpandAll(TreeNode2 wsItem, bool bExpand)
        {
            if (wsItem == null)
            {
                return;
            }

            wsItem.IsExpanded = bExpand;

            for (int i = 0; i < wsItem.ChildList.Count; i++)
            {
                TreeNode2 wsChild = wsItem.ChildList[i];
                ExpandAll(wsChild, bExpand);
            }
        }

        /// <summary>
        /// Same depth-first walk for folder-tree nodes.
        /// </summary>
        private void ExpandAll(TreeNode wsItem, bool bExpand)
        {
            if (wsItem == null)
            {
                return;
            }

            wsItem.IsExpanded = bExpand;

            for (int i = 0; i < wsItem.ChildList.Count; i++)
            {
                TreeNode wsChild = wsItem.ChildList[i];
                ExpandAll(wsChild, bExpand);
            }
        }

        /// <summary>
        /// Entry point for a fresh load. It resets every collection, turns all five filter boxes
        /// on, stores the submission and builds the trees in a fixed order. The stylesheet radios
        /// are made visible only for the US region and are not hidden again here for other regions.
        /// </summary>
        public void PopulateTreeview(MdLinkedSubmission param, ResponseReader reader)
        {
            ClearReferenceDataSourceCollections();

            applicationCheck.IsChecked = true;
            sequenceCheck.IsChecked = true;
            submissionCheck.IsChecked = true;
            folderCheck.IsChecked = true;
            crossRefCheck.IsChecked =  true;

            if (TextOption.TextEquals(param.RegCode, GlobalConstants.US))
            {
                radioButtonAJAXStyleSheet.Visibility = Visibility.Visible;
                alternateRadio.Visibility = Visibility.Visible;
            }

            //Set some objects in global variables so that they can be modified later
            submissionInput = param;

            string strTree = reader.Response;
            string strLCNodes = reader.Data1;
            string strSeqNumNodes = reader.Data2;
           
            // The tree XML is already held in strTree, so the response string is cleared to drop
            // the reader's copy.
            reader.Response = string.Empty;

            // The admin XML comes from a named response attribute. LoadXml below throws on empty
            // or malformed text before any tree is built.
            string strAdminInfo = reader.GetAttributeValue(StringTable.zd(1595425206));

            //Set Admin Info
            mxmlAdmin.LoadXml(strAdminInfo);

            // Must run first: RegisterLeaf fills mhtLeaves and the duplicate map that
            // MarkCrossReference and RelocateCrossReferences read in the module output pass.
            PopulateInputNodes(strTree);
            PopulateModuleOutputNodes(strLCNodes);

            PopulateSequenceNodes(strSeqNumNodes);

            // The module output root has no owner, so DisplayProperty opens the HTML tab and
            // renders the admin file.
            if (mobsvTreeModuleOutput.Count > 0)
            {
                DisplayProperty(mobsvTreeModuleOutput[0]);
            }
        }

        /// <summary>
        /// Builds the application tree and the submission tree from one XML document, starting both
        /// from the document element with the same "name/number" text. AddInputNode grows both in
        /// step. Afterwards the application tree is pruned so that only nodes leading to a Document
        /// remain. This top-level loop does not skip comment nodes, unlike the recursive one.
        /// </summary>
        private void PopulateInputNodes(string strInput)
        {
            mhtInvalidLeaves.Clear();
            mhtLeaves.Clear();
            mobsvTreeInput.Clear();
            mobsvTreeSequence.Clear();
            mhtValidLeavesWithDuplicates.Clear();
            mhtInvalidRefLeafListWithDuplicates.Clear();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strInput);

            XmlNode xndTOCNode = doc.DocumentElement;

            // Both trees are rebound to the same collection instances that were just cleared.
            applicationTree.ItemsSource = mobsvTreeInput;
            submissionTree.ItemsSource = mobsvTreeSequence;

            TreeNode2 wsItem1 = new TreeNode2(xndTOCNode, NodeLevel.Application, this);
            mobsvTreeInput.Add(wsItem1);
            wsItem1.Text = submissionInput.AppName + GlobalConstants.ES_FORWARDSLASHASCIICHAR + submissionInput.AppNumber;
            // A null owner marks the root. DisplayProperty, MarkResolvedPath and
            // LoadLeafTreeItemInLocalCopyTree rely on it to know where to stop.
            wsItem1.Owner(null);

            TreeNode2 wsItemSeq1 = new TreeNode2(xndTOCNode, NodeLevel.Application, this);
            mobsvTreeSequence.Add(wsItemSeq1);
            wsItemSeq1.Text = wsItem1.Text;
            wsItemSeq1.Owner(null);

            //Add the remainder of the nodes

            for (int i = 0; i < xndTOCNode.ChildNodes.Count; i++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[i];
                AddInputNode(xndChild, wsItem1, wsItemSeq1);
            }

            // lstNode gathers every non-Document node in pre-order; lstPathResolved gathers the
            // nodes that lead to at least one document.
            List<TreeNode2> lstNode = new List<TreeNode2>();
            List<TreeNode2> lstPathResolved = new List<TreeNode2>();
            // The root is marked resolved in advance. It is also in lstNode, and without this
            // RemoveDummyNodes would call Owner() on it, which is null.
            lstPathResolved.Add(wsItem1);

            // Marks every ancestor chain that ends in a document.
            RemoveBlankPathNode(wsItem1, lstNode, lstPathResolved);

            // Removes what was not marked.
            RemoveDummyNodes(lstNode, lstPathResolved);

            wsItem1.IsExpanded = true;
            wsItemSeq1.IsExpanded = true;
        }

        /// <summary>
        /// Adds one XML node to both trees. The submission tree always gets a leaf. The application
        /// tree gets a node only when it is Editable; otherwise its children are attached to the
        /// parent, which flattens the application tree. The two nodes point at each other through
        /// Parent(), and a leaf whose twin was folded away gets a null Parent.
        /// </summary>
        private void AddInputNode(XmlNode xndTOCNode, TreeNode2 wsItemParent, TreeNode2 wsItemSeqParent)
        {
            //Create new tree item
            TreeNode2 wsItem = new TreeNode2(xndTOCNode, NodeLevel.Application, this);

            TreeNode2 wsItemHidden = wsItem;
            TreeNode2 wsItemLeaf = null;

            if (wsItemParent == null)
            {
                mobsvTreeInput.Add(wsItem);
            }
            else
            {
                if (wsItem.Editable())
                {
                    wsItemParent.ChildList.Add(wsItem);
                    wsItem.Owner(wsItemParent);
                }
                else
                {
                    // Null here means the leaf has no application twin, so RegisterLeaf's
                    // cross-reference flag cannot reach one.
                    wsItemHidden = null;

                    // Children of the folded node will attach to the parent instead.
                    wsItem = wsItemParent;
                }
            }

            wsItemLeaf = new TreeNode2(xndTOCNode, NodeLevel.Submission, this);

            // The two-way link is set before RegisterLeaf runs because that method flags the twin
            // through Parent().
            wsItemLeaf.Parent(wsItemHidden);

            if (wsItemHidden != null)
            {
                wsItemHidden.Parent(wsItemLeaf);
            }

            // Only Document leaves enter the lookup maps.
            if (wsItemLeaf.NodeType() == NodeKind.Document)
            {
                RegisterLeaf(wsItemLeaf);
            }

            if (wsItemSeqParent == null)
            {
                mobsvTreeSequence.Add(wsItemLeaf);
            }
            else
            {
                wsItemSeqParent.ChildList.Add(wsItemLeaf);
                wsItemLeaf.Owner(wsItemSeqParent);
            }


            for (int j = 0; j < xndTOCNode.ChildNodes.Count; j++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[j];

                // Comment nodes are skipped at every level below the root.
                if (xndChild.NodeType == XmlNodeType.Comment)
                    continue;
                AddInputNode(xndChild, wsItem, wsItemLeaf);
            }

            //Populate Node Position Once
            wsItem.RestoreExpandState(mhtTreeState);
            // Restores the leaf's expanded state; the line above does the same for the application
            // node, which is the parent again when this node was folded.
            wsItemLeaf.RestoreExpandState(mhtTreeState);
        }

        /// <summary>
        /// Walks the application tree depth-first. A Document marks the path from its nearest
        /// non-Document owner up to the root, and its own children are not visited. Any other node
        /// is recorded in lstNode before its children, so the list ends up in pre-order.
        /// </summary>
        private void RemoveBlankPathNode(TreeNode2 wsItemJParent, List<TreeNode2> lstNode, List<TreeNode2> lstPathResolved)
        {
            if (wsItemJParent.NodeType() == NodeKind.Document)
            {
                TreeNode2 wsItemContainer = FindContainer(wsItemJParent);
                MarkResolvedPath(wsItemContainer, lstPathResolved);
            }
            else
            {
                lstNode.Add(wsItemJParent);
                for (int i = 0; i < wsItemJParent.ChildList.Count; i++)
                {
                    TreeNode2 wsItemIChild = wsItemJParent.ChildList[i];
                    RemoveBlankPathNode(wsItemIChild, lstNode, lstPathResolved);
                }
            }
        }

        /// <summary>
        /// Climbs the Owner chain past Document nodes and returns the first ancestor that is not a
        /// Document, so a document nested inside another document resolves to the same folder.
        /// </summary>
        private TreeNode2 FindContainer(TreeNode2 wsItem)
        {
            TreeNode2 wsItemOwner = wsItem.Owner();

            while (wsItemOwner.NodeType() == NodeKind.Document)
            {
                wsItemOwner = wsItemOwner.Owner();
            }

            return wsItemOwner;
        }

        /// <summary>
        /// Adds each node from wsItem upward until a Root-kind node or an already-marked node is
        /// reached. Stopping early is enough because marking always continues to the top: with
        /// documents D1 and D2 under folder F under module M, D1 marks F and M, and D2 stops at F
        /// at once.
        /// </summary>
        private void MarkResolvedPath(TreeNode2 wsItem, List<TreeNode2> lstPathResolved)
        {
            //Walk up to the root, stop at the first item already resolved
            while (wsItem.NodeType() != NodeKind.Root)
            {
                if (!lstPathResolved.Contains(wsItem))
                {
                    lstPathResolved.Add(wsItem);
                }
                else
                {
                    break;
                }

                wsItem = wsItem.Owner();
            }
        }

        /// <summary>
        /// Walks lstNode backwards, so descendants are removed before their ancestors, and detaches
        /// every node that no document path passed through. A folder tree with no documents
        /// anywhere beneath it therefore disappears entirely.
        /// </summary>
        private void RemoveDummyNodes(List<TreeNode2> lstNode, List<TreeNode2> lstPathResolved)
        {
            for (int i = lstNode.Count - 1; i >= 0; i--)
            {
                //Remove the node if it is not the ancestor of any leaf

                TreeNode2 wsItemNodeI = lstNode[i];
                bool bNotResolved = !lstPathResolved.Contains(wsItemNodeI);

                if (bNotResolved)
                {
                    wsItemNodeI.Owner().ChildList.Remove(wsItemNodeI);
                }
            }
        }

        //Generate Module Output View

        private void PopulateModuleOutputNodes(string strOutputTree)
        {
            // Builds the module output tree shown in sequenceTree. Every non-comment XML node is
            // kept, documents are flagged and collected as they are created, and the collected
            // references are moved only after the whole tree exists.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strOutputTree);

            XmlNode xndTOCNode = doc.DocumentElement;

            // Cleared here as well because ChangeSequence calls this without the full clear
            // routine.
            mlstRefs.Clear();
            mobsvTreeModuleOutput.Clear();
            mlstRefLeaves.Clear();

            sequenceTree.ItemsSource = mobsvTreeModuleOutput;

            TreeNode2 wsItem = new TreeNode2(xndTOCNode, NodeLevel.Sequence, this);

            mobsvTreeModuleOutput.Add(wsItem);
            wsItem.Text = XMLQuery.GetAttribute(xndTOCNode, WorkspaceAttribute.FileName);
            // The tag holds the sequence that is now loaded. It is set before SelectComboBox so
            // that the SelectionChanged handler sees the same value and does not start another
            // reload.
            sequenceSelector.Tag = XMLQuery.GetAttribute(xndTOCNode, WorkspaceAttribute.FileName);
            SelectComboBox(XMLQuery.GetAttribute(xndTOCNode, WorkspaceAttribute.FileName));
            wsItem.Owner(null);

            //Add the remainder of the nodes
            for (int i = 0; i < xndTOCNode.ChildNodes.Count; i++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[i];
                AddModuleOutputNode(xndChild, wsItem);
            }

            // Needs all of mlstRefs and the whole tree in place, so it runs after the recursive
            // build.
            RelocateCrossReferences();

            wsItem.IsExpanded = true;

            // Reapplies the current checkbox states to the new tree, one filter text per box. Each
            // call affects at most one direct child of the root.
            RecursiveCountUpdate(GlobalConstants.DROPDOWN_MENU_OPTION_AJAXSTYLESHEET, applicationCheck.IsChecked == true, mobsvTreeModuleOutput);
            RecursiveCountUpdate(GlobalConstants.FILTER_SEQUENCE_TEXT, sequenceCheck.IsChecked == true, mobsvTreeModuleOutput);
            RecursiveCountUpdate(GlobalConstants.FILTER_SUBMISSION_TEXT, submissionCheck.IsChecked == true, mobsvTreeModuleOutput);
            RecursiveCountUpdate(GlobalConstants.FILTER_FOLDER_TEXT, folderCheck.IsChecked == true, mobsvTreeModuleOutput);
            RecursiveCountUpdate(GlobalConstants.FILTER_CROSSREF_TEXT, crossRefCheck.IsChecked == true, mobsvTreeModuleOutput);
        }


        /// <summary>
        /// Adds one XML node and its non-comment descendants under wsItemParent. Documents go into
        /// mlstRefLeaves, get a cross-reference flag and may be queued for relocation; Study nodes
        /// only go into mlstRefLeaves. The expanded state is restored after the children are added.
        /// </summary>
        private void AddModuleOutputNode(XmlNode xndTOCNode, TreeNode2 wsItemParent)
        {
            //Create new tree item

            TreeNode2 wsItem = new TreeNode2(xndTOCNode, NodeLevel.Sequence, this);

            if (wsItemParent == null)
            {
                mobsvTreeModuleOutput.Add(wsItem);
            }
            else
            {
                wsItemParent.ChildList.Add(wsItem);
                wsItem.Owner(wsItemParent);

                if (wsItem.NodeType() == NodeKind.Document)
                {
                    mlstRefLeaves.Add(wsItem);
                    MarkCrossReference(wsItem);
                    CollectReference(wsItem);
                }
                else if (wsItem.NodeType() == NodeKind.Study)
                {
                    mlstRefLeaves.Add(wsItem);
                }
            }

            for (int j = 0; j < xndTOCNode.ChildNodes.Count; j++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[j];

                if (xndChild.NodeType == XmlNodeType.Comment)
                    continue;
                AddModuleOutputNode(xndChild, wsItem);
            }

            //Populate Node Position
            wsItem.RestoreExpandState(mhtTreeState);
        }

        /// <summary>
        /// Indexes one Document leaf of the submission tree. It stores the leaf by key, flags it as
        /// a cross reference when its normalized href leaves the application folder, groups leaves
        /// that share a normalized href, and records the leaf as referring to an earlier leaf whose
        /// key equals its caption.
        /// </summary>
        private void RegisterLeaf(TreeNode2 wsItemLeaf)
        {
            // Add throws on a repeated key, so each Document key in the input XML has to be
            // unique.
            mhtLeaves.Add(wsItemLeaf.Key, wsItemLeaf);

            string strHref = wsItemLeaf.ImageSource();

            // A leaf with no href is kept only in mhtLeaves and takes part in neither duplicate
            // nor caption tracking.
            if (TextOption.IsEmpty(strHref))
                return;

            strHref = GetNormalizedPath(wsItemLeaf);
            string strAppPrefix = submissionInput.AppFolderName.ToLower() + GlobalConstants.ES_FORWARDSLASHASCIICHAR;

            //Leaves outside of the application are cross references
            if (!strHref.StartsWith(strAppPrefix))
            {
                // The application-tree twin is flagged as well, so both trees show the mark.
                wsItemLeaf.CrossRefEnabled(true);

                if (wsItemLeaf.Parent() != null)
                {
                    wsItemLeaf.Parent().CrossRefEnabled(true);
                }
            }

            // Duplicate tracking: for three leaves A, B and C with the same path p, A is stored
            // here; B creates the list [A, B] and flags both; C extends it to [A, B, C].
            if (!mhtInvalidLeaves.ContainsKey(strHref))
            {
                mhtInvalidLeaves.Add(strHref, wsItemLeaf);
            }
            else
            {
                TreeNode2 wsItemFirst = mhtInvalidLeaves[strHref];
                List<TreeNode2> lstDuplicates = null;

                // The first leaf is added to the list and flagged only when the second occurrence
                // arrives, because until then it was not known to be shared.
                if (!mhtValidLeavesWithDuplicates.ContainsKey(strHref))
                {
                    lstDuplicates = new List<TreeNode2>();
                    mhtValidLeavesWithDuplicates.Add(strHref, lstDuplicates);
                    lstDuplicates.Add(wsItemFirst);

                    wsItemFirst.CrossRefEnabled(true);

                    if (wsItemFirst.Parent() != null)
                    {
                        wsItemFirst.Parent().CrossRefEnabled(true);
                    }
                }
                else
                {
                    lstDuplicates = mhtValidLeavesWithDuplicates[strHref];
                }

                wsItemLeaf.CrossRefEnabled(true);

                if (wsItemLeaf.Parent() != null)
                {
                    wsItemLeaf.Parent().CrossRefEnabled(true);
                }

                lstDuplicates.Add(wsItemLeaf);
            }

            string strIcon = wsItemLeaf.IconSource();

            // Leaves with the new-leaf icon are not linked to a predecessor.
            if (!TextOption.TextEquals(strIcon, GlobalConstants.ICON_LEAFNEW))
            {
                string strCaption = wsItemLeaf.Caption();

                if (!TextOption.IsEmpty(strCaption))
                {
                    // The lookup happens at registration time, so only a target registered earlier
                    // in document order is found.
                    if (mhtLeaves.ContainsKey(strCaption))
                    {
                        TreeNode2 wsItemTarget = mhtLeaves[strCaption];
                        List<TreeNode2> lstRefs = null;
                        string strTargetKey = wsItemTarget.Key;

                        if (!mhtInvalidRefLeafListWithDuplicates.ContainsKey(strTargetKey))
                        {
                            lstRefs = new List<TreeNode2>();
                            mhtInvalidRefLeafListWithDuplicates.Add(strTargetKey, lstRefs);
                        }
                        else
                        {
                            lstRefs = mhtInvalidRefLeafListWithDuplicates[strTargetKey];
                        }

                        lstRefs.Add(wsItemLeaf);
                    }
                }
            }
        }

        /// <summary>
        /// Flags a module output document as a cross reference when its normalized href leaves the
        /// application folder or is shared by several input leaves. It reads the maps filled by
        /// RegisterLeaf, which ChangeSequence does not rebuild, so after a sequence change they
        /// still describe the first load's input tree.
        /// </summary>
        private void MarkCrossReference(TreeNode2 wsItem)
        {
            string strHref = wsItem.ImageSource();

            if (TextOption.IsEmpty(strHref))
                return;

            strHref = GetNormalizedPath(wsItem);
            string strAppPrefix = submissionInput.AppFolderName.ToLower() + GlobalConstants.ES_FORWARDSLASHASCIICHAR;

            if (!strHref.StartsWith(strAppPrefix))
            {
                wsItem.CrossRefEnabled(true);
            }
            else if (mhtValidLeavesWithDuplicates.ContainsKey(strHref))
            {
                wsItem.CrossRefEnabled(true);
            }
        }

        /// <summary>
        /// Builds a lowercase path relative to the repository: application folder, separator, item
        /// name, plus the regional suffix and region code for keys with REGIONMARKER, then
        /// separator and href. After canonicalization a relative href whose ".." segments climb
        /// above the application folder no longer starts with the application prefix, which is the
        /// test every caller applies.
        /// </summary>
        private string GetNormalizedPath(TreeNode2 wsItem)
        {
            bool bRegional = wsItem.Key.Contains(GlobalConstants.REGIONMARKER);
            string strPath = wsItem.ImageSource();
            strPath = strPath.Trim().ToLower();

            string strBase = submissionInput.AppFolderName.ToLower() + GlobalConstants.ES_FORWARDSLASHASCIICHAR + wsItem.ItemName();

            if (bRegional)
            {
                strBase = strBase + GlobalConstants.DELIMITER_REGIONALFOLDER + submissionInput.RegCode.ToLower();
            }

            strPath = strBase + GlobalConstants.ES_FORWARDSLASHASCIICHAR + strPath;
            strPath = HrefOptions.PathTrim(strPath);
            strPath = PathOptions.GetCanonicalPathForRelativePath(strPath);
            // The final ToLower makes the whole path lowercase, including the item name, so it
            // compares with the lowercase prefix the callers build.
            strPath = HrefOptions.PathTrim(strPath).ToLower();

            return strPath;
        }

        /// <summary>
        /// Queues a document for relocation only if it has the reference icon, its key is not
        /// regional and the module code of its XML node is one of the two cross-reference codes.
        /// </summary>
        private void CollectReference(TreeNode2 wsItem)
        {
            string strIcon = wsItem.IconSource();

            if (!TextOption.TextEquals(strIcon, GlobalConstants.ICON_LEAFREFERENCE))
                return;

            if (wsItem.Key.Contains(GlobalConstants.REGIONMARKER))
                return;

            string strModuleCode = GetModuleCode(wsItem.Source());

            if (!TextOption.TextEquals(strModuleCode, GlobalConstants.CROSSREFMODULECODE1) && !TextOption.TextEquals(strModuleCode, GlobalConstants.CROSSREFMODULECODE2))
                return;

            mlstRefs.Add(wsItem);
        }

        /// <summary>
        /// For each queued reference whose caption names a known input leaf, finds that leaf's
        /// container. When the container is a Module or SubModule, the reference is moved under
        /// copies of the target's owner, module and optional sub-module. References whose caption
        /// matches no leaf, or whose target sits in another kind of container, stay where they are.
        /// </summary>
        private void RelocateCrossReferences()
        {
            for (int i = 0; i < mlstRefs.Count; i++)
            {
                TreeNode2 wsItemRef = mlstRefs[i];
                string strCaption = wsItemRef.Caption();

                if (!mhtLeaves.ContainsKey(strCaption))
                    continue;

                TreeNode2 wsItemTarget = mhtLeaves[strCaption];
                TreeNode2 wsItemContainer = FindContainer(wsItemTarget);

                if (wsItemContainer.NodeType() == NodeKind.Module || wsItemContainer.NodeType() == NodeKind.SubModule)
                {
                    TreeNode2 wsItemGrand = null;
                    TreeNode2 wsItemModule = null;
                    TreeNode2 wsItemSub = null;

                    if (wsItemContainer.NodeType() == NodeKind.SubModule)
                    {
                        wsItemSub = wsItemContainer;
                        wsItemModule = wsItemSub.Owner();
                    }
                    else
                    {
                        wsItemModule = wsItemContainer;
                    }

                    // For a SubModule container the grandparent is two levels above the container,
                    // otherwise one.
                    wsItemGrand = wsItemModule.Owner();
                    RelocateReference(wsItemRef, wsItemGrand, wsItemModule, wsItemSub);
                }
            }
        }

        /// <summary>
        /// Reproduces the target's owner, module and sub-module chain inside the reference's
        /// current owner and moves the reference to its bottom. FindMatchingChild reuses an
        /// existing copy, so a second reference to the same module joins the same branch.
        /// </summary>
        private void RelocateReference(TreeNode2 wsItemRef, TreeNode2 wsItemGrand, TreeNode2 wsItemModule, TreeNode2 wsItemSub)
        {
            TreeNode2 wsItemOwner = wsItemRef.Owner();
            // Trace: reference R under owner O, target in sub-module S of module M under G. G's
            // copy is inserted where R sat, M's copy and S's copy are appended below it, and R is
            // moved into S's copy. A later R2 under O with the same target reuses all three
            // copies.
            TreeNode2 wsItemGrandCopy = FindMatchingChild(wsItemOwner, wsItemGrand);

            if (wsItemGrandCopy == null)
            {
                wsItemGrandCopy = wsItemGrand.Clone();
                wsItemGrandCopy.Owner(wsItemOwner);
                // The owner copy takes the reference's former index so the branch appears where
                // the reference used to be.
                int iIndex = wsItemOwner.ChildList.IndexOf(wsItemRef);
                wsItemOwner.ChildList.Insert(iIndex, wsItemGrandCopy);
            }

            TreeNode2 wsItemModuleCopy = FindMatchingChild(wsItemGrandCopy, wsItemModule);

            if (wsItemModuleCopy == null)
            {
                wsItemModuleCopy = wsItemModule.Clone();
                wsItemModuleCopy.Owner(wsItemGrandCopy);
                wsItemGrandCopy.ChildList.Add(wsItemModuleCopy);
            }

            if (wsItemSub == null)
            {
                wsItemOwner.ChildList.Remove(wsItemRef);
                wsItemModuleCopy.ChildList.Add(wsItemRef);
            }
            else
            {
                TreeNode2 wsItemSubCopy = FindMatchingChild(wsItemModuleCopy, wsItemSub);

                if (wsItemSubCopy == null)
                {
                    wsItemSubCopy = wsItemSub.Clone();
                    wsItemSubCopy.Owner(wsItemModuleCopy);
                    wsItemModuleCopy.ChildList.Add(wsItemSubCopy);
                }

                wsItemOwner.ChildList.Remove(wsItemRef);
                wsItemSubCopy.ChildList.Add(wsItemRef);
            }
        }

        /// <summary>
        /// Climbs the XML ancestors and returns the first two characters of the first element name
        /// that is a direct child of the document element or starts with one of the two module
        /// prefixes. For a node under a top-level element named "abcd" with no prefixed ancestor,
        /// the result is "ab". If the walk runs out of parents, the result is an empty string.
        /// </summary>
        private string GetModuleCode(XmlNode xndNode)
        {
            string strCode = string.Empty;

            while (xndNode != null)
            {
                XmlNode xndParent = xndNode.ParentNode;

                if (xndNode.OwnerDocument.DocumentElement.Equals(xndParent))
                {
                    strCode = xndNode.Name.Substring(0, 2);
                    break;
                }

                if (xndNode.Name.StartsWith(GlobalConstants.MODULEPREFIX1) || xndNode.Name.StartsWith(GlobalConstants.MODULEPREFIX2))
                {
                    strCode = xndNode.Name.Substring(0, 2);
                    break;
                }

                xndNode = xndParent;
            }

            return strCode;
        }

        /// <summary>
        /// Returns the first child with the same node kind and a key equal by
        /// TextOption.TextEquals, or null when none matches or the list is empty.
        /// </summary>
        private TreeNode2 FindMatchingChild(TreeNode2 wsItemParent, TreeNode2 wsItemTemplate)
        {
            TreeNode2 wsItemMatch = null;

            if (wsItemParent.ChildList != null && wsItemParent.ChildList.Count > 0)
            {
                for (int i = 0; i < wsItemParent.ChildList.Count; i++)
                {
                    TreeNode2 wsChild = wsItemParent.ChildList[i];

                    if (wsItemTemplate.NodeType() == wsChild.NodeType())
                    {
                        if (TextOption.TextEquals(wsItemTemplate.Key, wsChild.Key))
                        {
                            wsItemMatch = wsChild;
                            break;
                        }
                    }
                }
            }

            return wsItemMatch;
        }

        //Generate Folder View

        private void PopulateSequenceNodes(string strXML)
        {
            // Builds the folder tree from the folder XML. The root shows the application folder
            // name, and every XML child node becomes a node with no pruning or comment skipping.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXML);

            XmlNode xndTOCNode = doc.DocumentElement;

            mobsvLSs.Clear();

            folderTree.ItemsSource = mobsvLSs;

            TreeNode wsItem = new TreeNode(xndTOCNode, FolderRole.Viewer, this);

            mobsvLSs.Add(wsItem);
            wsItem.Text = submissionInput.AppFolderName;

            // Add the remainder of the nodes
            for (int i = 0; i < xndTOCNode.ChildNodes.Count; i++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[i];
                AddSequenceNodes(xndChild, wsItem);
            }

            wsItem.IsExpanded = true;
        }

        private void AddSequenceNodes(XmlNode xndTOCNode, TreeNode wsItemSeqParent)
        {
            // Adds the node and its whole subtree. SetParentNode gives each child the upward link
            // that TVSeqExpandAllMenuItem_Clicked uses to recognise the root.
            TreeNode wsItem = new TreeNode(xndTOCNode, FolderRole.Viewer, this);

            if (wsItemSeqParent == null)
            {
                mobsvLSs.Add(wsItem);
            }
            else
            {
                wsItemSeqParent.ChildList.Add(wsItem);
                // The parent link is set only for children; the root keeps none.
                wsItem.SetParentNode(wsItemSeqParent);
            }

            for (int i = 0; i < xndTOCNode.ChildNodes.Count; i++)
            {
                XmlNode xndChild = xndTOCNode.ChildNodes[i];
                AddSequenceNodes(xndChild, wsItem);
            }
        }

        //Section to promote selection of items
        public void SelectNode(TreeNode2 node)
        {
            // Study nodes skip this because DisplayStudyLC, reached through DisplayLC, builds the
            // properties grid itself and then appends to it.
            if (node.NodeType() != NodeKind.Study)
            {
                DisplayProperty(node);
            }

            DisplayLC(node);
            DisplayCrossRef(node);
        }

        /// <summary>
        /// Loads up the datagrid with the property collection
        /// </summary>
        /// <param name="node"></param>
        public void DisplayProperty(TreeNode2 node)
        {
            // A root node shows the rendered admin file in the HTML tab. Any other node lists its
            // XML attributes in the properties grid, leaving out names that start with NAVIGATION,
            // and Document nodes have their key rows moved to the top.
            if (node.Owner() == null)
            {
                htmlTab.Visibility = Visibility.Visible;
                propertiesTab.Visibility = Visibility.Collapsed;

                viewTabs.SelectedItem = htmlTab;

                LoadAdminFile();
            }
            else
            {
                htmlTab.Visibility = Visibility.Collapsed;
                propertiesTab.Visibility = Visibility.Visible;

                viewTabs.SelectedItem = propertiesTab;

                ObservableCollection<AttributeRow> lstProperties = new ObservableCollection<AttributeRow>();

                XmlNode xndItem = node.Source();

                // A node with no attributes gives an empty grid.
                if (xndItem.Attributes.Count > 0)
                {
                    for (int i = 0; i < xndItem.Attributes.Count; i++)
                    {
                        string strAttName = xndItem.Attributes[i].Name;

                        if (strAttName.StartsWith(GlobalConstants.NAVIGATION))
                            continue;

                        string strAttValue = xndItem.Attributes[i].Value;

                        // The attribute name serves both as label and as key;
                        // ConstructProperyCollection matches rows on that key.
                        AttributeRow newProNode = new AttributeRow(strAttName, strAttName, strAttValue);
                        lstProperties.Add(newProNode);
                    }

                    if (node.NodeType() == NodeKind.Document)
                    {
                        ConstructProperyCollection(lstProperties);
                    }
                }

                // Sorting is allowed here; DisplayStudyLC turns it off for its fixed block of
                // rows.
                propertiesGrid.CanUserSortColumns = true;
                propertiesGrid.ItemsSource = lstProperties;
            }
        }

        #region The core functions

        public void DisplayLC(TreeNode2 node)
        {
            // A non-null tag means the selection came from a double-click on a row of this grid.
            // The tag is cleared and the grid is left as it is, so the row the user clicked stays
            // in view.
            if (lifecycleGrid.Tag != null)
            {
                lifecycleGrid.Tag = null;
                return;
            }

            ObservableCollection<ChangeEntry> obsvLc = new ObservableCollection<ChangeEntry>();

            if (node.NodeType() == NodeKind.Document)
            {
                // Swaps in the registered submission leaf with the same key, so a module output
                // node shows the lifecycle of its input counterpart.
                node = mhtLeaves[node.Key];
                ObservableCollection<TreeNode2> lstItems = new ObservableCollection<TreeNode2>();
                lstItems.Add(node);

                // Follows captions backwards: each caption is the key of an earlier leaf. The walk
                // stops on an empty caption, an unknown key or a leaf naming itself. For C with
                // caption "B" and B with caption "A", the list becomes [C, B, A].
                while (true)
                {
                    string strKey = node.Caption();

                    TreeNode2 nodeParent = null;

                    if (TextOption.IsEmpty(strKey))
                    {
                        break;
                    }

                    if (!mhtLeaves.ContainsKey(strKey))
                    {
                        break;
                    }

                    nodeParent = mhtLeaves[strKey];


                    if (nodeParent.Equals(node))
                    {
                        break;
                    }

                    if (!lstItems.Contains(nodeParent))
                    {
                        lstItems.Add(nodeParent);
                    }

                    node = nodeParent;
                }


                // Count is read on every pass, so leaves appended here are examined as well. If D
                // has caption "B", D is added while B is processed, and leaves that name D are
                // picked up when D's turn comes.
                for (int i = 0; i < lstItems.Count; i++)
                {
                    TreeNode2 nodei = lstItems[i];
                    string strKey = nodei.Key;

                    if (mhtInvalidRefLeafListWithDuplicates.ContainsKey(strKey))
                    {
                        List<TreeNode2> lstDup = (mhtInvalidRefLeafListWithDuplicates[strKey]);

                        for (int j = 0; j < lstDup.Count; j++)
                        {
                            if (!lstItems.Contains(lstDup[j]))
                            {
                                lstItems.Add(lstDup[j]);
                            }
                        }
                    }

                }

                for (int i = 0; i < lstItems.Count; i++)
                {
                    ChangeEntry item = new ChangeEntry(lstItems[i]);
                    // Contains relies on ChangeEntry equality to drop repeated rows.
                    if (!obsvLc.Contains(item))
                        obsvLc.Add(item);

                }

                SortLCCollection(obsvLc);
            }
            else if (node.NodeType() == NodeKind.Study)
            {
                // Study nodes read their lifecycle from the admin XML instead of the leaf maps;
                // every other kind gets an empty grid.
                DisplayStudyLC(node, obsvLc);
            }

            lifecycleGrid.ItemsSource = obsvLc;
        }

        /// <summary>
        /// Lifecycle for a study node, read from the admin XML. Every admin entry whose segment
        /// number and module code match the node's contributes its first child as a history row.
        /// For a sequence-tree node, the entry whose parent's segment number equals the current
        /// submission number is also picked for the properties pane. Otherwise the last matching
        /// entry is shown; with no matching entry the node gets no lifecycle rows.
        /// </summary>
        public void DisplayStudyLC(TreeNode2 node, ObservableCollection<ChangeEntry> lstLC)
        {
            string strQSegmentNum = XMLQuery.GetAttribute(node.Source(), WorkspaceAttribute.SegmentNumber);
            string strCode = XMLQuery.GetAttribute(node.Source(), WorkspaceAttribute.ModuleCode);

            // All admin entries are scanned, and each one is checked against both selection rules
            // below.
            XmlNodeList lstNodes = mxmlAdmin.SelectNodes(GlobalConstants.SELECTREGIONADMINSTUDYCLIENTID);
            List<XmlNode> lstMatchingFiles = new List<XmlNode>();
            XmlNode xndMatchFileSeqAndSubmission = null;


            for (int i = 0; i < lstNodes.Count; i++)
            {

                XmlNode xndSeqInfo = lstNodes[i];

                string strSeqNum = XMLQuery.GetAttribute(xndSeqInfo, WorkspaceAttribute.SegmentNumber);
                string strModuleCode = XMLQuery.GetAttribute(xndSeqInfo, WorkspaceAttribute.ModuleCode);

                // Both segment number and module code must equal the node's values for the entry
                // to join the history.
                if (TextOption.TextEquals(strSeqNum, strQSegmentNum) && TextOption.TextEquals(strCode, strModuleCode))
                {
                    lstMatchingFiles.Add(xndSeqInfo.FirstChild);
                }

                // This check does not depend on the match above, so for a sequence-tree node it
                // can pick an entry outside lstMatchingFiles. When several qualify, the last one
                // wins.
                string strModuleRef = XMLQuery.GetAttribute(xndSeqInfo.ParentNode, WorkspaceAttribute.SegmentNumber);

                if (node.Mode() == NodeLevel.Sequence)
                {
                    if (TextOption.TextEquals(this.submissionInput.SubNumber, strModuleRef))
                    {
                        xndMatchFileSeqAndSubmission = xndSeqInfo.FirstChild;
                    }
                }
            }

            if (xndMatchFileSeqAndSubmission == null)
            {
                // Without any match the method returns with no rows, and the properties grid is
                // not refreshed here.
                if (lstMatchingFiles.Count == 0)
                    return;
                xndMatchFileSeqAndSubmission = lstMatchingFiles[lstMatchingFiles.Count - 1];
            }

            // A temporary node wraps the chosen admin entry so that DisplayProperty can list its
            // attributes.
            TreeNode2 wsItem = new TreeNode2(xndMatchFileSeqAndSubmission, NodeLevel.Sequence, null);
            DisplayProperty(wsItem);

            for (int i = 0; i < lstMatchingFiles.Count; i++)
            {
                XmlNode xndModuleInfo = lstMatchingFiles[i];

                TreeNode2 wsItemModule = new TreeNode2(xndModuleInfo, NodeLevel.Sequence, null);

                ChangeEntry item = new ChangeEntry(wsItemModule);
                // The row's source is set to the real study node, so a double-click navigates to
                // that node and not to the temporary one.
                item.SetSource(node);
                if (!lstLC.Contains(item))
                {
                    lstLC.Add(item);
                }

            }

            propertiesGrid.CanUserSortColumns = false;

            SortLCCollection(lstLC);
            lifecycleGrid.ItemsSource = lstLC;

            // Relies on DisplayProperty above having bound an ObservableCollection of
            // AttributeRow; rows added to it appear in the grid at once.
            ObservableCollection<AttributeRow> lstProperties = (ObservableCollection<AttributeRow>)propertiesGrid.ItemsSource;

            // A blank row separates the entry's attributes from the processing details below it.
            AttributeRow prodNode = new AttributeRow(GlobalConstants.Blank, string.Empty, string.Empty);
            lstProperties.Add(prodNode);

            // The details come from the chosen entry's parent, and the last row takes the segment
            // number from the grandparent.
            XmlNode xndModuleInfoParent = xndMatchFileSeqAndSubmission.ParentNode;
            string strSeqNumber  = XMLQuery.GetAttribute(xndModuleInfoParent, WorkspaceAttribute.SegmentNumber);
            string strOccurrence = XMLQuery.GetAttribute(xndModuleInfoParent, WorkspaceAttribute.OccuranceSequence);

            AttributeRow process = new AttributeRow(GlobalConstants.TagProcessing, GlobalConstants.TagProcessingKey, strSeqNumber);

            lstProperties.Add(process);

            AttributeRow processingName = new AttributeRow(GlobalConstants.TagProcessingName, GlobalConstants.TagProcessingNameKey, strOccurrence);

            lstProperties.Add(processingName);

            string strAttName = GlobalConstants.TagProcessingTime;
            // Each timing and user attribute is added only when the parent carries it.
            if (xndModuleInfoParent.Attributes.GetNamedItem(strAttName) != null)
            {
                string strTime = XMLQuery.GetAttribute(xndModuleInfoParent, strAttName);

                AttributeRow strProcessedTime = new AttributeRow(strAttName, strAttName, strTime);
                lstProperties.Add(strProcessedTime);
            }

            strAttName = GlobalConstants.TagOperationalTime;
            if (xndModuleInfoParent.Attributes.GetNamedItem(strAttName) != null)
            {
                string strOpTime = XMLQuery.GetAttribute(xndModuleInfoParent, strAttName);

                AttributeRow strProcessedTimeTsb = new AttributeRow(strAttName, strAttName, strOpTime);
                lstProperties.Add(strProcessedTimeTsb);
            }

            strAttName = GlobalConstants.TagProcessingUser;
            if (xndModuleInfoParent.Attributes.GetNamedItem(strAttName) != null)
            {
                string strUser = XMLQuery.GetAttribute(xndModuleInfoParent, strAttName);

                AttributeRow userNode = new AttributeRow(strAttName, strAttName, strUser);
                lstProperties.Add(userNode);
            }

            strAttName = GlobalConstants.TagProcessingDate;
            if (xndModuleInfoParent.Attributes.GetNamedItem(strAttName) != null)
            {
                string strDate = XMLQuery.GetAttribute(xndModuleInfoParent, strAttName);

                AttributeRow dateNode = new AttributeRow(strAttName, strAttName, strDate);
                lstProperties.Add(dateNode);
            }

            string strSeqNum1 = XMLQuery.GetAttribute(xndModuleInfoParent.ParentNode, WorkspaceAttribute.SegmentNumber);
            AttributeRow seqNum = new AttributeRow(GlobalConstants.TagSegment, GlobalConstants.TagSegment, strSeqNum1);
            lstProperties.Add(seqNum);
        }

        public void DisplayCrossRef(TreeNode2 leaf)
        {
            // Same one-shot skip as DisplayLC, set by dgrdCrossRef_MouseDoubleClick.
            if (crossRefGrid.Tag != null)
            {
                crossRefGrid.Tag = null;
                return;
            }

            ObservableCollection<ChangeEntry> obsvCrossRef = new ObservableCollection<ChangeEntry>();

            // Only Document nodes with an href can have rows; every other node clears the grid.
            if (leaf.NodeType() == NodeKind.Document)
            {
                string strHref = leaf.ImageSource();

                if (!TextOption.IsEmpty(strHref))
                {
                    bool bShow = false;
                    string strPath = GetNormalizedPath(leaf);
                    string strAppPrefix = submissionInput.AppFolderName.ToLower() + GlobalConstants.ES_FORWARDSLASHASCIICHAR;

                    // A path outside the application folder is shown as a single row for this
                    // leaf, unless the path is also shared by other leaves.
                    if (!strPath.StartsWith(strAppPrefix))
                    {
                        bShow = true;
                    }

                    List<TreeNode2> lstRefs = null;

                    // A shared path lists every leaf in the duplicate group, the selected one
                    // included, and these rows point to submission-tree leaves.
                    if (mhtValidLeavesWithDuplicates.ContainsKey(strPath))
                    {
                        bShow = true;
                        lstRefs = mhtValidLeavesWithDuplicates[strPath];
                    }
                    else
                    {
                        lstRefs = new List<TreeNode2>();

                        if (bShow)
                        {
                            lstRefs.Add(leaf);
                        }
                    }

                    if (bShow)
                    {
                        for (int i = 0; i < lstRefs.Count; i++)
                        {
                            TreeNode2 wsItemRef = lstRefs[i];
                            ChangeEntry item = new ChangeEntry(wsItemRef);
                            item.Section = wsItemRef.FindAncestorText();
                            item.Module = wsItemRef.FindSectionCode();
                            obsvCrossRef.Add(item);
                        }

                        SortLCCollection(obsvCrossRef);
                    }
                }
            }

            crossRefGrid.ItemsSource = obsvCrossRef;
        }

        #endregion

        /// <summary>
        /// Bubble-sorts in place by StringLogicalComparer.Compare on Sequence, swapping only on a
        /// strictly greater result, so rows with equal sequences keep their order. With three rows,
        /// n is 2: the first pass compares pairs 1 and 2, the second only pair 1. Zero or one row
        /// skips the loop.
        /// </summary>
        private void SortLCCollection(ObservableCollection<ChangeEntry> lstLCollection)
        {
            int n = lstLCollection.Count - 1;

            for (int i = 0; i <= n - 1; i++)
            {
                int f = n - i;

                for (int j = 1; j <= f; j++)
                {
                    ChangeEntry a = lstLCollection[j - 1];
                    ChangeEntry b = lstLCollection[j];

                    if (StringLogicalComparer.Compare(a.Sequence, b.Sequence) > 0)
                    {
                        // Writes through the indexer, so the bound grid receives a replace
                        // notification for each swap.
                        lstLCollection[j - 1] = b;
                        lstLCollection[j] = a;
                    }
                }
            }
        }

        /// <summary>
        /// Moves up to five key rows to the top of the properties list. Each is inserted at index 0
        /// in the order mapping, component, key, parent, occurrence, so the final order is
        /// occurrence, parent, key, component, mapping, followed by the rest in their original
        /// order. When a key occurs more than once, the last row found is the one moved.
        /// </summary>
        private void ConstructProperyCollection(ObservableCollection<AttributeRow> obsCol)
        {
            AttributeRow opKeyParent = null;
            AttributeRow seqNumStar = null;
            AttributeRow opKey = null;
            AttributeRow opKeyComponent = null;
            AttributeRow mappingRecord = null;

            for (int i = 0; i < obsCol.Count; i++)
            {
                AttributeRow item = obsCol[i];
                if (TextOption.TextEquals(item.AttKey, WorkspaceAttribute.OpModuleKeyComponent))
                {
                    opKeyComponent = item;
                    continue;
                }

                // The main and alternate module keys share one slot, so if both are present only
                // the later one is moved.
                if (TextOption.TextEquals(item.AttKey, WorkspaceAttribute.OpModuleKey) || TextOption.TextEquals(item.AttKey, WorkspaceAttribute.OpModuleKeyAlternate))
                {
                    opKey = item;
                    continue;
                }
                if (TextOption.TextEquals(item.AttKey, WorkspaceAttribute.ParentIdRef))
                {
                    opKeyParent = item;
                    continue;
                }
                if (TextOption.TextEquals(item.AttKey, WorkspaceAttribute.OccuranceSequence))
                {
                    seqNumStar = item;
                    continue;
                }
                if (TextOption.TextEquals(item.AttKey, WorkspaceAttribute.MappingKey))
                {
                    mappingRecord = item;
                    continue;
                }

            }
            if (mappingRecord != null)
            {
                obsCol.Remove(mappingRecord);
                obsCol.Insert(0, mappingRecord);
            }

            if (opKeyComponent != null)
            {
                obsCol.Remove(opKeyComponent);
                obsCol.Insert(0, opKeyComponent);
            }

            if (opKey != null)
            {
                obsCol.Remove(opKey);
                obsCol.Insert(0, opKey);
            }
            if (opKeyParent != null)
            {
                obsCol.Remove(opKeyParent);
                obsCol.Insert(0, opKeyParent);
            }
            if (seqNumStar != null)
            {
                obsCol.Remove(seqNumStar);
                obsCol.Insert(0, seqNumStar);
            }


        }

        /// <summary>
        /// Makes sure the sequence list is loaded, lets the user pick a sequence in a modal dialog
        /// and reloads with its extra text, which SetRegionalSpecificInfo set to the sequence
        /// number. Cancel or close leaves everything unchanged.
        /// </summary>
        public void ChangeSequence()
        {
            SetRegionalSpecificInfo();


            ChooseSEQ csfrm = new ChooseSEQ(this, mobsvLCNode);
            bool? result = csfrm.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                string myString = csfrm.SelectedSequence.GetExtraText();
                ChangeSequence(myString);
            }
        }

        /// <summary>
        /// Changes Sequences
        /// </summary>
        /// <param name="targetSEQ"></param>
        public void ChangeSequence(string targetSEQ)
        {
            // Requests the table of contents of another sequence, from the service or by local
            // execution for a local external submission. On success only the module output and
            // folder trees are rebuilt; the input trees and leaf maps stay from the earlier load.
            // On failure nothing changes and no message is shown.
            RequestGenerator ctsh = new RequestGenerator(PrototypeModules.ViewerDataStore, PrototypeAction.GetTOCForTargetSeq, _eCTDDOCActionType.DoCVData);
            ctsh.AddItem(Constants.Attributes.ApplicationId, submissionInput.AppID);
            ctsh.AddItem(Constants.Attributes.SequenceNumber, targetSEQ);

            ResponseReader response = null;

            if (!submissionInput.IsLocalExternalSubmission)
            {
                ServiceRequestHandler qrq = new ServiceRequestHandler();
                response = qrq.SendRequest(ctsh, true);
            }
            else
            {
                // Local execution needs the application folder path, which the service request
                // does not carry.
                ctsh.AddItem(Constants.Attributes.ApplicationFolder, submissionInput.FolderPathApplication);

                RequestReader requestReader = new RequestReader(ctsh.GetRequestXML());
                response = ExecuteSequenceRequest(requestReader);
            }

            if (response.IsSuccess)
            {
                MdLinkedSubmission sub = new MdLinkedSubmission(MdLinkedSubmission.ModeViewer, response);

                string str = response.Response;
                string strLCPath = response.Data1;

                // Both builders run while submissionInput still holds the previous submission, so
                // path normalization and the folder root text use its folder name and region code.
                PopulateModuleOutputNodes(str);
                PopulateSequenceNodes(strLCPath);

                // The payload strings have been parsed, so the response copies are cleared.
                response.Response = string.Empty;
                response.Data1 = string.Empty;

                submissionInput = sub;

                // Expects the control to be hosted directly in a HostContainer, whose tag and
                // title are updated to the new submission.
                HostContainer tw = (HostContainer)this.Parent;
                tw.Tag = submissionInput;
                tw.Title = "Viewer :  " + submissionInput.AppName + " - "
                          + submissionInput.SubNumber + " - Prototype";

                if (mobsvTreeModuleOutput.Count > 0)
                {
                    DisplayProperty(mobsvTreeModuleOutput[0]);
                }
            }
        }

        /// <summary>
        /// Selects a certain Combobox
        /// </summary>
        /// <param name="targetSEQ"></param>
        private void SelectComboBox(string targetSEQ)
        {

            // Loads the sequence list on first use, clears the selection and selects the first
            // entry equal to targetSEQ by TextOption.TextEquals. With no match the index stays at
            // -1, which the SelectionChanged handler ignores.
            SetRegionalSpecificInfo();


            sequenceSelector.SelectedIndex = -1;
            for (int i = 0; i < sequenceSelector.Items.Count; i++)
            {
                string myString = sequenceSelector.Items[i].ToString();

                if (TextOption.TextEquals(targetSEQ, myString))
                {
                    sequenceSelector.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// This method sets the localcopy list
        /// </summary>
        private void SetRegionalSpecificInfo()
        {

            // Fetches the list only while mobsvLCNode is null, so it runs once per load. A failed
            // request leaves it null, and the next caller tries again.
            if (mobsvLCNode == null)
            {
                mobsvLCNode = null;
                // Clearing the items resets the selection to -1, which the SelectionChanged
                // handler ignores.
                sequenceSelector.Items.Clear();

                RequestGenerator reqConstruct = new RequestGenerator(PrototypeModules.ClientViewer, PrototypeAction.GetLocalCopyList, GlobalConstants.Blank);
                reqConstruct.AddItem(Constants.Attributes.ApplicationId, submissionInput.AppID);
                reqConstruct.AddItem(Constants.Attributes.ApplicationFolder, submissionInput.FolderPathApplication);

                ResponseReader response = null;

                if (!submissionInput.IsLocalExternalSubmission)
                {
                    var request = new ServiceRequestHandler();
                    response = request.SendRequest(reqConstruct, true);
                }
                else
                {
                    var reqReader = new RequestReader(reqConstruct.GetRequestXML());
                    // For local submissions the list comes from the sequence folders on disk,
                    // which ExecuteLocalCopyList returns as one delimited string.
                    response = ExecuteLocalCopyList(reqReader);
                }

                if (response.IsSuccess)
                {
                    mobsvLCNode = new ObservableCollection<LookupItem>();

                    string strChilds = response.Response;
                    // Each parsed entry becomes a dialog item and a selector item with identical
                    // text, so both lists stay in the same order.
                    List<string> lstSeqNums = TextOption.ParseStringComponentsFromDelimeter(strChilds, GlobalConstants.DELIMITER_PIPE, true);

                    for (int i = 0; i < lstSeqNums.Count; i++)
                    {
                        string seqNo = lstSeqNums[i];

                        LookupItem newItem = new LookupItem();
                        newItem.SetExtraText(seqNo);
                        newItem.Text = seqNo;


                        mobsvLCNode.Add(newItem);

                        sequenceSelector.Items.Add(seqNo);
                    }
                }
            }
        }

        private void dgrdCrossRef_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Expands the target's ancestors, selects it in the tree that matches its mode and
            // switches to that tab, then opens its file with an existence check.
            DataGridRow row = sender as DataGridRow;
            ChangeEntry entry = (ChangeEntry)row.Item;
            TreeNode2 wsItem = entry.GetSource();

            LoadLeafTreeItemInLocalCopyTree(wsItem);

            if (wsItem.Mode() == NodeLevel.Sequence)
            {
                if (!wsItem.IsSelected)
                {
                    // The tag is set only when the selection will really change; the next
                    // DisplayCrossRef call clears it and keeps the grid unchanged.
                    crossRefGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                sequenceTab.IsSelected = true;
            }
            else if (wsItem.Mode() == NodeLevel.Application)
            {
                if (!wsItem.IsSelected)
                {
                    crossRefGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                applicationTab.IsSelected = true;
            }
            else
            {
                if (!wsItem.IsSelected)
                {
                    crossRefGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                submissionTab.IsSelected = true;
            }

            OpenMetaDataFile(wsItem, false);
        }

        private void dgrdLC_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same navigation as the cross-reference grid, using the lifecycle grid's tag.
            DataGridRow row = sender as DataGridRow;
            ChangeEntry entry = (ChangeEntry)row.Item;
            TreeNode2 wsItem = entry.GetSource();

            LoadLeafTreeItemInLocalCopyTree(wsItem);

            if (wsItem.Mode() == NodeLevel.Sequence)
            {
                if (!wsItem.IsSelected)
                {
                    lifecycleGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                sequenceTab.IsSelected = true;
            }
            else if (wsItem.Mode() == NodeLevel.Application)
            {
                if (!wsItem.IsSelected)
                {
                    lifecycleGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                applicationTab.IsSelected = true;
            }
            else
            {
                if (!wsItem.IsSelected)
                {
                    lifecycleGrid.Tag = GlobalConstants.GRID_SELECTION_TAG;
                    wsItem.IsSelected = true;
                }
                submissionTab.IsSelected = true;
            }

            OpenMetaDataFile(wsItem, false);
        }

        /// <summary>
        /// Expands every ancestor but not the node itself, so the node becomes visible without its
        /// own children opening.
        /// </summary>
        private void LoadLeafTreeItemInLocalCopyTree(TreeNode2 wsItem)
        {
            wsItem = wsItem.Owner();

            while (wsItem != null)
            {
                if (!wsItem.IsExpanded)
                {
                    wsItem.IsExpanded = true;
                }

                wsItem = wsItem.Owner();
            }
        }

        /// <summary>
        /// The dialog receives the sequence list, so it is loaded first.
        /// </summary>
        public void ViewAdminInfo()
        {
            SetRegionalSpecificInfo();

            RegAdminInfo raif = new RegAdminInfo(MainWindow.Instance, mobsvLCNode, mxmlAdmin, submissionInput);

            raif.ShowDialog();

        }

        public void ViewSubmissionStatistics()
        {
            // Same order: fill the sequence list, then show the statistics dialog modally.
            SetRegionalSpecificInfo();

            SEQStatistics stats = new SEQStatistics(MainWindow.Instance, mobsvLCNode, submissionInput);

            stats.ShowDialog();
        }

        /// <summary>
        /// Opens the file of a tree node. The folder is the node's item name, plus the regional
        /// code folder and region code for regional sections. The desktop edition and local
        /// submissions open the file from the application folder on disk. Other cases build a proxy
        /// URL from host, datastore, user, session, repository, application path, folder and href,
        /// in that order, with forward slashes and a trailing slash.
        /// </summary>
        private void OpenMetaDataFile(TreeNode2 wsItem, bool bOpenDirect)
        {
            string strHref = wsItem.ImageSource();

            if (TextOption.IsEmpty(strHref))
                return;

            string strFolder = wsItem.ItemName();

            if (TextOption.TextEquals(wsItem.FindSectionCode(), GlobalConstants.REGIONALSECTIONCODE))
            {
                strFolder = PathOptions.Combine(strFolder, GlobalConstants.REGIONALSECTIONCODE, submissionInput.RegCode);
            }

            bool bValid = GlobalConstants.IsDesktopEdition() || submissionInput.IsLocalExternalSubmission;

            if (bValid)
            {
                string strApplicationPath = submissionInput.FolderPathApplication;
                string strPathTemp = PathOptions.Combine(strApplicationPath, strFolder, strHref);

                // false checks existence first and warns; true leaves the check to
                // LaunchFileInFileSystem, which warns in the same way.
                if (!bOpenDirect)
                {
                    bValid = FileSystemOptions.VerifyFileExists(strPathTemp);

                    if (!bValid)
                    {
                        MessageDialog.ShowWarning("File does not exist on local system.");
                    }
                    else
                    {
                        LaunchFileInFileSystem(strPathTemp, false, wsItem.DisplayText());
                    }
                }
                else
                {
                    LaunchFileInFileSystem(strPathTemp, false, wsItem.DisplayText());
                }
            }
            else
            {
                string strHost = ServiceRequestHandler.GetProxyUrl();

                //Return the string of the path
                string strPathTemp = PathOptions.Combine(submissionInput.AppRelativePath, strFolder, strHref);
                strPathTemp = PathOptions.Combine(submissionInput.RepoID, strPathTemp);
                strPathTemp = PathOptions.Combine(ActiveSession.Instance.Session.SessionID, strPathTemp);
                // Nested Combine calls put the datastore and user in front of session, repository
                // and relative path.
                strPathTemp = PathOptions.Combine(ActiveSession.Instance.Session.DatastoreID, ActiveSession.Instance.Session.UserID, strPathTemp);

                // Turns separators into URL slashes and trims both ends before the host is
                // prepended.
                strPathTemp = strPathTemp.Replace('\\', '/');
                strPathTemp = strPathTemp.Trim('/');

                string strFile = strHost.TrimEnd('/') + GlobalConstants.ES_FORWARDSLASHASCIICHAR + strPathTemp;
                strFile = strFile.TrimEnd('/') + GlobalConstants.ES_FORWARDSLASHASCIICHAR;

                if (!bOpenDirect)
                {
                    LaunchFileInFileSystem(strFile, true, wsItem.DisplayText());
                }
                else
                {
                    LaunchFileInFileSystem(strFile, true, wsItem.DisplayText());
                }
            }
        }

        /// <summary>
        /// Folder-tree overload: the node key is already a full local path. For the server URL, the
        /// repository folder prefix is cut off by its length, so the key is expected to start with
        /// FolderPathRepository.
        /// </summary>
        private void OpenMetaDataFile(TreeNode wsItem, bool bOpenDirect)
        {
            string strPath = wsItem.Key;

            bool bValid = GlobalConstants.IsDesktopEdition() || submissionInput.IsLocalExternalSubmission;

            if (bValid)
            {
                if (!bOpenDirect)
                {
                    bValid = FileSystemOptions.VerifyFileExists(strPath);

                    if (!bValid)
                    {
                        MessageDialog.ShowWarning("File does not exist on local system.");
                    }
                    else
                    {
                        LaunchFileInFileSystem(strPath, false, null);
                    }
                }
                else
                {
                    LaunchFileInFileSystem(strPath, false, null);
                }
            }
            else
            {
                string strHost = ServiceRequestHandler.GetProxyUrl();

                //Return the string of the path
                string strPathTemp = strPath.Substring(submissionInput.FolderPathRepository.Length);
                // Only the path below the repository is kept, then the same session prefixes as
                // the other overload are added.
                strPathTemp = strPathTemp.Replace('\\', '/');
                strPathTemp = strPathTemp.Trim('/');

                strPathTemp = PathOptions.Combine(submissionInput.RepoID, strPathTemp);
                strPathTemp = PathOptions.Combine(ActiveSession.Instance.Session.SessionID, strPathTemp);
                strPathTemp = PathOptions.Combine(ActiveSession.Instance.Session.DatastoreID, ActiveSession.Instance.Session.UserID, strPathTemp);

                strPathTemp = strPathTemp.Replace('\\', '/');
                strPathTemp = strPathTemp.Trim('/');

                string strFile = strHost.TrimEnd('/') + GlobalConstants.ES_FORWARDSLASHASCIICHAR + strPathTemp;
                strFile = strFile.TrimEnd('/') + GlobalConstants.ES_FORWARDSLASHASCIICHAR;

                if (!bOpenDirect)
                {
                    LaunchFileInFileSystem(strFile, true, null);
                }
                else
                {
                    LaunchFileInFileSystem(strFile, true, null);
                }
            }
        }

        /// <summary>
        /// Opens Document nodes from the three TreeNode2 trees and File entries from the folder
        /// tree; any other header is treated as a folder-tree node.
        /// </summary>
        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                TreeViewItem tvItem = (TreeViewItem)sender;
                if (tvItem.Header is TreeNode2)
                {
                    TreeNode2 wsitem = (TreeNode2)tvItem.Header;
                    if (wsitem.NodeType() == NodeKind.Document)
                    {
                        OpenMetaDataFile(wsitem, false);
                    }
                }
                else
                {
                    TreeNode wsitemSeq = (TreeNode)tvItem.Header;
                    if (wsitemSeq.GetKind() == EntryKind.File)
                    {
                        OpenMetaDataFile(wsitemSeq, false);
                    }
                }
            }
        }

        /// <summary>
        /// Local counterpart of the table-of-contents service call. When the sequence lookup
        /// reports no error, the submission info and the TOC are written into the request's
        /// response. Either way the response XML is wrapped in a ResponseReader, so the caller's
        /// IsSuccess check sees its status.
        /// </summary>
        private ResponseReader ExecuteSequenceRequest(RequestReader request)
        {
            SequenceBasicDbInfo seqInfo = new SequenceBasicDbInfo(request);

            if (!seqInfo.IsError)
            {
                seqInfo.IncludeSubmissionInfoInResponse(request);

                CVManager cvManager = new CVManager(request, seqInfo);
                cvManager.GetCVSequenceViewTOC();
            }

            string strResponseAsXML = request.Response.GetResponseXML();
            ResponseReader response = new ResponseReader(strResponseAsXML);

            return response;
        }

        /// <summary>
        /// Lists the four-digit sequence folders of the application folder and returns them joined
        /// with DELIMITER_PIPE as a successful response. An empty folder list still succeeds, with
        /// an empty string and zero records.
        /// </summary>
        private ResponseReader ExecuteLocalCopyList(RequestReader request)
        {
            string appPath = request.GetAttributeValue(Constants.Attributes.ApplicationFolder);

            eCTDQuery eCTD = new eCTDQuery();

            List<string> lstStr = eCTD.Get4DigitSequenceFolders(appPath);

            string strResult = string.Empty;
            for (int i = 0; i < lstStr.Count; i++)
            {
                string message = lstStr[i];
                // Every entry gets the delimiter in front, so the string starts with one extra
                // delimiter that the next step strips.
                strResult = strResult + GlobalConstants.DELIMITER_PIPE + message;
            }

            strResult = strResult.TrimStart('|');


            request.Response.SetRecordsAffected(lstStr.Count);
            request.Response.SetStatusAsSuccess(strResult);

            string strResponseAsXML = request.Response.GetResponseXML();
            ResponseReader response = new ResponseReader(strResponseAsXML);

            return response;
        }

        //Handle items for tree nodes

        private void miContextExpandModOutput_Loaded(object sender, RoutedEventArgs e)
        {
            // Indexes the menu's named items, collapses all of them, then shows expand and
            // collapse for any selection, file opening for Document nodes and the logging tools
            // for the root. The indexers throw if the menu lacks one of these names, and a null
            // selection hides the whole menu.
            Dictionary<string, MenuItem> htMenuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> htSeparators = new Dictionary<string, Separator>();

            ContextMenu miGrid = (ContextMenu)sender;

            RecursiveLoadMenuItems(miGrid, htMenuItems, htSeparators, true);


            htSeparators[GlobalConstants.SEQPROPMENUSEPARATOR].Visibility = Visibility.Collapsed;
            htSeparators[GlobalConstants.VALIDATORMENUSEPARATOR].Visibility = Visibility.Collapsed;
            htMenuItems[GlobalConstants.LOGREQUESTMENUTOOLSITEM].Visibility = Visibility.Collapsed;


            TreeNode2 node = (TreeNode2)sequenceTree.SelectedItem;

            if (node == null)
            {
                miGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                htMenuItems[GlobalConstants.SEQPROPEXPANDMENUITEM].Visibility = Visibility.Visible;
                htMenuItems[GlobalConstants.SEQPROPCOLLAPSEMENUITEM].Visibility = Visibility.Visible;

                if (node.NodeType() == NodeKind.Document)
                {
                    htSeparators[GlobalConstants.SEQPROPMENUSEPARATOR].Visibility = Visibility.Visible;
                    htMenuItems[GlobalConstants.SEQPROPOPENFILEMENUITEM].Visibility = Visibility.Visible;
                }
                if (node.NodeType() == NodeKind.Root)
                {
                    htSeparators[GlobalConstants.VALIDATORMENUSEPARATOR].Visibility = Visibility.Visible;
                    htMenuItems[GlobalConstants.LOGREQUESTMENUTOOLSITEM].Visibility = Visibility.Visible;
                }
            }
        }

        private void miContextOpenDocument_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern for the application tree: expand and collapse for any node, file
            // opening only for Document nodes.
            Dictionary<string, MenuItem> htMenuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> htSeparators = new Dictionary<string, Separator>();

            ContextMenu miGrid = (ContextMenu)sender;
            RecursiveLoadMenuItems(miGrid, htMenuItems, htSeparators, true);
            htSeparators[GlobalConstants.OPENFILEMENUSEPARATOR].Visibility = Visibility.Collapsed;

            TreeNode2 node = (TreeNode2)applicationTree.SelectedItem;

            if (node == null)
            {
                miGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                htMenuItems[GlobalConstants.OPENDOCUMENTMENUITEM].Visibility = Visibility.Visible;
                htMenuItems[GlobalConstants.OPENDOCUMENTCOLLAPSEMENUITEM].Visibility = Visibility.Visible;

                if (node.NodeType() == NodeKind.Document)
                {
                    htSeparators[GlobalConstants.OPENFILEMENUSEPARATOR].Visibility = Visibility.Visible;
                    htMenuItems[GlobalConstants.OPENFILEDOCUMENTMENUITEM].Visibility = Visibility.Visible;
                }
            }
        }

        private void miContextExpandCrossRef_Loaded(object sender, RoutedEventArgs e)
        {

            // Same pattern for the submission tree's menu.
            Dictionary<string, MenuItem> htMenuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> htSeparators = new Dictionary<string, Separator>();

            ContextMenu miGrid = (ContextMenu)sender;

            RecursiveLoadMenuItems(miGrid, htMenuItems, htSeparators, true);

            htSeparators[GlobalConstants.CROSSREFMENUSEPARATOR].Visibility = Visibility.Collapsed;

            TreeNode2 node = (TreeNode2)submissionTree.SelectedItem;

            if (node == null)
            {
                miGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                htMenuItems[GlobalConstants.CROSSREFEXPANDMENUITEM].Visibility = Visibility.Visible;
                htMenuItems[GlobalConstants.CROSSREFCOLLAPSEMENUITEM].Visibility = Visibility.Visible;

                if (node.NodeType() == NodeKind.Document)
                {
                    htSeparators[GlobalConstants.CROSSREFMENUSEPARATOR].Visibility = Visibility.Visible;
                    htMenuItems[GlobalConstants.CROSSREFOPENFILEMENUITEM].Visibility = Visibility.Visible;
                }
            }
        }

        private void miContextOpenTVSeq_Loaded(object sender, RoutedEventArgs e)
        {

            // Same pattern for the folder tree, where file opening depends on the File entry kind.
            Dictionary<string, MenuItem> htMenuItems = new Dictionary<string, MenuItem>();
            Dictionary<string, Separator> htSeparators = new Dictionary<string, Separator>();

            ContextMenu miGrid = (ContextMenu)sender;

            RecursiveLoadMenuItems(miGrid, htMenuItems, htSeparators, true);

            htSeparators[GlobalConstants.TVSEQOPENFILEMENUSEPARATOR].Visibility = Visibility.Collapsed;

            TreeNode node = (TreeNode)folderTree.SelectedItem;

            if (node == null)
            {
                miGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                htMenuItems[GlobalConstants.TVSEQOPENDOCUMENTMENUITEM].Visibility = Visibility.Visible;
                htMenuItems[GlobalConstants.TVOPENDOCUMENTCOLLAPSEMENUITEM].Visibility = Visibility.Visible;

                if (node.GetKind() == EntryKind.File)
                {
                    htSeparators[GlobalConstants.TVSEQOPENFILEMENUSEPARATOR].Visibility = Visibility.Visible;
                    htMenuItems[GlobalConstants.TVOPENFILEDOCUMENTMENUITEM].Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// This method creates the internal collections that will 
        /// be used for searching contextmenu properties
        /// </summary>
        /// <param name="miGrid"></param>
        /// <param name="htMenuItems"></param>
        /// <param name="htSeparators"></param>
        /// <param name="bAvoid"></param>
        private void RecursiveLoadMenuItems(ContextMenu miGrid, Dictionary<string, MenuItem> htMenuItems, Dictionary<string, Separator> htSeparators, bool bAvoid)
        {
            // Scans only the menu's direct items and identifies them by their lowercase type name.
            // Items are stored under their trimmed Name, and Add throws on a repeated name. With
            // bAvoid, menu items are collapsed and separators made visible, which the Loaded
            // handlers then adjust.
            for (int i = 0; i < miGrid.Items.Count; ++i)
            {
                object t = miGrid.Items[i];
                string strType = t.GetType().ToString().ToLower();

                if (strType.Contains("menuitem"))
                {
                    MenuItem mItem = (MenuItem)t;

                    htMenuItems.Add(mItem.Name.Trim(), mItem);

                    if (bAvoid)
                    {
                        mItem.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (strType.Contains("separator"))
                    {
                        Separator mml = (Separator)t;
                        htSeparators.Add(mml.Name.Trim(), mml);

                        if (bAvoid)
                        {
                            mml.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Local paths are checked for existence, while external URLs are passed on unchecked. Any
        /// failure while launching is shown as an error dialog instead of propagating.
        /// </summary>
        private void LaunchFileInFileSystem(string strPath, bool bExternal, string strTitle)
        {
            try
            {
                if (!bExternal)
                {
                    if (!FileSystemOptions.VerifyFileExists(strPath))
                    {
                        MessageDialog.ShowWarning("File does not exist on local system.");
                        return;
                    }
                }

                DocumentLauncher launcher = new DocumentLauncher();
                launcher.OpenFile(strPath, strTitle);
            }
            catch (Exception e)
            {
                MessageDialog.ShowError("Unable to launch file : " + e.Message);
            }
        }

        /// <summary>
        /// Selects the sequence tab and searches the module output documents and studies. Type 1
        /// compares each node's Hint with input; type 3 compares the path key of the node's href
        /// under the sequence folder with input taken relative to both the application and the
        /// sequence folder. Other types match nothing. The first match is revealed, selected and
        /// focused; without one, the current selection moves to the root.
        /// </summary>
        public void HighlightTreeNodeItem(int iType, string input)
        {
            bool bFoundPath = false;

            string strAppPath = PathOptions.Combine(submissionInput.FolderPathApplication, input);
            string strSeqPath = PathOptions.Combine(submissionInput.FolderPathSequence, input);

            strAppPath = PathOptions.GetPathKey(strAppPath);
            strSeqPath = PathOptions.GetPathKey(strSeqPath);

            sequenceTab.IsSelected = true;


            for (int i = 0; i < mlstRefLeaves.Count; i++)
            {
                TreeNode2 wsItemLeaf = mlstRefLeaves[i];

                if (iType == 1)
                {

                    string strConstructPath = wsItemLeaf.Hint();

                    if (TextOption.TextEquals(strConstructPath, input))
                    {
                        bFoundPath = true;
                        LoadLeafTreeItemInLocalCopyTree(wsItemLeaf);
                        wsItemLeaf.IsSelected = true;
                        sequenceTree.Focus();
                        break;
                    }
                }
                else
                {
                    if (iType == 3)
                    {
                        // Empty or blank input matches nothing.
                        if (input.Trim().Length > 0)
                        {
                            string strConstructPath = PathOptions.Combine(submissionInput.FolderPathSequence, wsItemLeaf.ImageSource());
                            strConstructPath = PathOptions.GetPathKey(strConstructPath);

                            if (TextOption.TextEquals(strAppPath, strConstructPath) || TextOption.TextEquals(strSeqPath, strConstructPath))
                            {
                                bFoundPath = true;
                                LoadLeafTreeItemInLocalCopyTree(wsItemLeaf);
                                wsItemLeaf.IsSelected = true;
                                sequenceTree.Focus();
                                break;
                            }
                        }
                    }
                }
            }

            if (!bFoundPath)
                if (sequenceTree.SelectedItem != null)
                {
                    TreeNode2 item = (TreeNode2)sequenceTree.SelectedItem;

                    if (item != null)
                        item.IsSelected = false;

                    mobsvTreeModuleOutput[0].IsSelected = true;
                }
        }

        /// <summary>
        /// Set check boxes for values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chbModuleLink_Checked(object sender, RoutedEventArgs e)
        {
            // Reacts only when the box has focus, so the IsChecked assignments in
            // PopulateTreeview, made while focus is elsewhere, do not trigger a filter update.
            CheckBox chb = (CheckBox)sender;

            if (!chb.IsFocused)
                return;

            SetSearchCount(chb.Tag.ToString(), true);
        }

        private void chbModuleLink_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chb = (CheckBox)sender;

            if (!chb.IsFocused)
                return;

            SetSearchCount(chb.Tag.ToString(), false);
        }

        /// <summary>
        /// Normalizes the filter text: lowercase, RAWDATA removed and trimmed. It then applies the
        /// filter to all three TreeNode2 trees; the folder tree is not affected.
        /// </summary>
        private void SetSearchCount(string findItem, bool include)
        {
            findItem = findItem.ToLower().Replace(GlobalConstants.RAWDATA, string.Empty).Trim();

            RecursiveCountUpdate(findItem, include, mobsvTreeInput);
            RecursiveCountUpdate(findItem, include, mobsvTreeSequence);
            RecursiveCountUpdate(findItem, include, mobsvTreeModuleOutput);
        }

        /// <summary>
        /// Method to handle check/unchecking checkboxes for searching.
        /// </summary>
        /// <param name="mobsvTreeSeq"></param>
        private void RecursiveCountUpdate(string findItem, bool include, ObservableCollection<TreeNode2> mobsvTreeSeq)
        {
            // Looks only at the direct children of the first root, expanding that root if needed.
            // The first child whose Text contains findItem, compared by case and character, is
            // shown or collapsed, and the search stops there. An empty tree is left untouched.
            if (mobsvTreeSeq.Count > 0)
            {
                TreeNode2 mobsvTItem = mobsvTreeSeq[0];
                if (mobsvTItem != null)
                {
                    if (!mobsvTItem.IsExpanded)
                        mobsvTItem.IsExpanded = true;

                    for (int i = 0; i < mobsvTItem.ChildList.Count; i++)
                    {
                        TreeNode2 child = mobsvTItem.ChildList[i];

                        if (child.Text.Contains(findItem) == true)
                        {
                            if (include == true)
                            {
                                child.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                child.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function handles the selected change of combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadComboSequenceNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 comes from clearing or an unmatched SelectComboBox and is ignored. A reload
            // happens only when the chosen text differs from the sequence recorded in the tag, and
            // the tag is updated first.
            if (sequenceSelector.SelectedIndex >= 0)
            {
                this.Cursor = Cursors.AppStarting;
                string strSelctedItem = GetLastClickedComboBoxItem();
                string strSelctedItemToString = sequenceSelector.SelectedItem.ToString();

                if (strSelctedItemToString != strSelctedItem)
                {
                    sequenceSelector.Tag = strSelctedItemToString;
                    ChangeSequence(strSelctedItemToString);
                }
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Null when no sequence has been recorded yet, which makes any real selection count as a
        /// change.
        /// </summary>
        private string GetLastClickedComboBoxItem()
        {
            string strResult = null;
            if (sequenceSelector.Tag != null)
                strResult = sequenceSelector.Tag.ToString();

            return strResult;
        }

        private void miContextOpenRepoSync_Click(object sender, RoutedEventArgs e)
        {
            // Opens the validator tab only when the region code passes
            // CodeCatalog.ValidateRequired.
            if (!CodeCatalog.ValidateRequired(submissionInput.RegCode))
                return;

            MainWindow.Instance.OpenSpecialValidatorTab(submissionInput.FolderPathApplication, submissionInput.SubNumber);
        }

        /// <summary>
        /// This method handles the loading of admin file
        /// </summary>
        private void LoadAdminFile()
        {
            // Renders the regional admin file in the HTML tab. It tries the revision folder, then
            // the original folder, then an alternative file name in the revision folder. A US file
            // with the ONRULE actuate value is rebuilt by TranformUS33Doc and styled with a
            // configured stylesheet. Other files are reduced to their first root child and styled
            // with a sheet from GetRegionalStyleSheet, or shown as raw XML when none is found. Any
            // failure is shown as an error dialog.
            try
            {
                string strPath = PathOptions.Combine(submissionInput.FolderPathSequence, GlobalConstants.PATHREVISION + submissionInput.RegCode, submissionInput.RegCode + GlobalConstants.PATHREGIONFILESUFFIX);

                if (!FileSystemOptions.VerifyFileExists(strPath))
                {
                    strPath = PathOptions.Combine(submissionInput.FolderPathSequence, GlobalConstants.PATHORIGINAL + submissionInput.RegCode, submissionInput.RegCode + GlobalConstants.PATHREGIONFILESUFFIX);
                }
                // The third path is used even when that file is absent too, and Load then throws
                // into the catch below.
                if (!FileSystemOptions.VerifyFileExists(strPath))
                {
                    strPath = PathOptions.Combine(submissionInput.FolderPathSequence, GlobalConstants.PATHREVISION + submissionInput.RegCode, submissionInput.RegCode + GlobalConstants.FILERELATIVELOCATIONAME);
                }

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the DOM load from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strPath);

                string strValue = XMLQuery.GetAttribute(xmlDoc.DocumentElement, GlobalConstants.XLINKACTUATE);

                // The actuate value is read under two spellings of the attribute name.
                if (TextOption.IsEmpty(strValue))
                {
                    strValue = XMLQuery.GetAttribute(xmlDoc.DocumentElement, GlobalConstants.XLINK + @":" + GlobalConstants.ACTUATE);
                }

                bool bOracle = TextOption.TextEquals(submissionInput.RegCode, GlobalConstants.US) && TextOption.TextEquals(strValue, GlobalConstants.ONRULE);
                string strXml = null;
                bool bUSOracle = false;
                string strTransformLookup = null;

                if (bOracle)
                {
                    //XML Transform
                    strXml = TranformUS33Doc(xmlDoc);
                    bUSOracle = true;
                    strTransformLookup = ConfigUtil.GetRegionalUS33LookUpConfigXML(GlobalConstants.XSLTFILEADMINURIPATH);
                }
                else
                {
                    xmlDoc.DocumentElement.RemoveAllAttributes();
                    string strRootName = xmlDoc.DocumentElement.Name;
                    string strFirstItemToDeleteCondition = GlobalConstants.TAGBEGIN + strRootName;

                    // The raw text is read again and cut at the first occurrence of "<" plus the
                    // root name, which drops everything before the root element, such as the
                    // declaration and processing instructions.
                    string strIntermediatryTransform = File.ReadAllText(strPath);
                    int iIndexOfFirstItemToDelete = strIntermediatryTransform.IndexOf(strFirstItemToDeleteCondition);
                    string strAfterTransformedString = strIntermediatryTransform.Substring(iIndexOfFirstItemToDelete);

                    if (TextOption.TextEquals(submissionInput.RegCode, GlobalConstants.CA))
                    {
                        string removeCanadiaXslFileName = GlobalConstants.CA_XSLFILENAME;
                        strAfterTransformedString = strAfterTransformedString.Replace(removeCanadiaXslFileName, string.Empty);
                    }

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(strAfterTransformedString);
                    xmlDocument.DocumentElement.RemoveAllAttributes();

                    List<XmlNode> lstXndCollection = new List<XmlNode>();

                    // Children after the first are gathered before removal, because removing
                    // inside this loop would shift the indices of ChildNodes.
                    for (int i = 1; i < xmlDocument.DocumentElement.ChildNodes.Count; i++)
                    {
                        lstXndCollection.Add(xmlDocument.DocumentElement.ChildNodes[i]);
                    }

                    for (int i = 0; i < lstXndCollection.Count; i++)
                    {
                        xmlDocument.DocumentElement.RemoveChild(lstXndCollection[i]);
                    }

                    strXml = xmlDocument.OuterXml;
                    bUSOracle = false;
                    // bUSOracle is reused as the configured flag. True means the lookup is a
                    // configuration key whose contents still have to be read; false means it is a
                    // stylesheet path found on disk.
                    strTransformLookup = GetRegionalStyleSheet(strValue, out bUSOracle);
                }

                if (strTransformLookup == null)
                {
                    string strTotalLcLrtPath = FileSystemOptions.GetTempFileFullPath(GlobalConstants.XSLTADMINGENFILENAME);
                    File.WriteAllText(strTotalLcLrtPath, strXml);

                    // Without a stylesheet the browser shows the reduced XML file directly.
                    htmlBrowser.Navigate(strTotalLcLrtPath);
                }
                else
                {
                    string strTotalLcPath = FileSystemOptions.GetTempFileFullPath(GlobalConstants.XSLTADMINGENFILENAME);
                    File.WriteAllText(strTotalLcPath, strXml);

                    strPath = strTotalLcPath;

                    string strLcXsltPath = string.Empty;

                    if (bUSOracle)
                    {
                        // The configured stylesheet text is written to a temp file because
                        // TransformXMLToHTML1 loads stylesheets by path.
                        strLcXsltPath = ConfigUtil.GetConfigContents(strTransformLookup);
                        string uniquestylesheetname = FileSystemOptions.GetTempFileFullPath("stylesheetnumber2a.xsl");

                        File.WriteAllText(uniquestylesheetname, strLcXsltPath);
                        strTransformLookup = uniquestylesheetname;

                    }

                    string strTotalLcLrtPath = FileSystemOptions.GetTempFileFullPath(GlobalConstants.XSLTADMINHTMLFILENAME);

                    TransformXMLToHTML1(strPath, strTransformLookup, strTotalLcLrtPath);

                    htmlBrowser.Navigate(strTotalLcLrtPath);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(ex.ToString());
            }
        }

        /// <summary>
        /// This method picks the regional values from the US document
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        private string TranformUS33Doc(XmlDocument xmldoc)
        {
            // Builds a new XML document for the US admin view. It stores three regional values as
            // attributes of one element, one element per study with its id, id type name, program
            // ids and references, and one element per document item with ids, codes and texts.
            // Each code passes through LookUpRegionalValue, so codes without a lookup entry appear
            // unchanged.
            XmlDocument doclr = XMLQuery.GetInitXmlDoc();
            XmlNode xndRootLr = xmldoc.DocumentElement;

            XmlNode xnd = XMLQuery.GetSingleChild(xndRootLr, GlobalConstants.DOCTROOTAPPINFORMATION);

            xndRootLr = XMLQuery.GetSingleChild(xnd, GlobalConstants.APPINFOREGIONALSPECIFICNODE);

            string regOrgName = XMLQuery.GetSingleChild(xndRootLr, GlobalConstants.APPINFOREGIONALSPECIFICREGISTEREDORG).InnerText;
            string regUName = XMLQuery.GetSingleChild(xndRootLr, GlobalConstants.APPINFOREGIONALSPECIFICREGISTEREDUNIT).InnerText;
            string submDocType = XMLQuery.GetSingleChild(xndRootLr, GlobalConstants.APPINFOREGIONALSPECIFICNODEAPTYPE).InnerText;

            XmlElement xteLr = doclr.CreateElement(GlobalConstants.ELEMENTLRREGIONALSPECIFICNODEROOT);
            xteLr.SetAttribute(GlobalConstants.ELEMENTLRREGIONALSPECIFICREGISTEREDORGATTRIBNAME, GlobalConstants.xlinklable + regOrgName);
            xteLr.SetAttribute(GlobalConstants.ELEMENTLRREGIONALSPECIFICREGISTEREDUNITATTRIBNAME, GlobalConstants.xlinklable + regUName);
            xteLr.SetAttribute(GlobalConstants.ELEMENTLRREGIONALSPECIFICSUBMDOCTYPEATTRIBNAME, GlobalConstants.xlinklable + submDocType);

            doclr.DocumentElement.AppendChild(xteLr);

            XmlNodeList xnlStd = xmldoc.SelectNodes(GlobalConstants.DOCTXPATH);

            for (int i = 0; i < xnlStd.Count; ++i)
            {
                XmlNode xndStd = xnlStd[i];
                string studyID = GetAttribute(xndStd, GlobalConstants.XPATHSTUDYID);
                string studyIDType = GetAttribute(xndStd, GlobalConstants.XPATHSTUDYID, GlobalConstants.ATTSTUDYIDTYPE);
                string progID = GetConcatAllNodeElements(xndStd, GlobalConstants.XPATHPROGRAMID);
                // The study id type code is translated to its display name.
                string studyIDTypeName = LookUpRegionalValue(GlobalConstants.LOOKUPSTUDYIDTYPE, studyIDType);

                string strReferences = string.Empty;
                XmlNodeList xnlRefs = xndStd.SelectNodes(GlobalConstants.XPATHREFERENCEID);

                // Each reference adds prefix, text and its looked-up type name in brackets, so two
                // references give two such groups one after the other.
                for (int j = 0; j < xnlRefs.Count; j++)
                {
                    XmlNode xndRef = xnlRefs[j];
                    string strRefType = XMLQuery.GetAttribute(xndRef, GlobalConstants.RESOURCEALTERATION);
                    strRefType = strRefType.Trim().ToLower();
                    string strRefText = xndRef.InnerText.Trim();
                    string strRefTypeName = LookUpRegionalValue(GlobalConstants.LOOKUPREFERENCETYPE, strRefType);

                    strReferences = strReferences + GlobalConstants.REFERENCEPREFIX + strRefText + GlobalConstants.REFERENCETYPEOPEN + strRefTypeName + GlobalConstants.REFERENCETYPECLOSE;
                }

                XmlElement xteStd = doclr.CreateElement(GlobalConstants.NODESTUDYTAG);

                XMLQuery.SetAttribute(xteStd, WorkspaceAttribute.SegmentNumber
                    , GlobalConstants.xlinklable + studyID + GlobalConstants.REFERENCETYPEOPEN + studyIDTypeName + GlobalConstants.REFERENCETYPECLOSE);

                XMLQuery.SetAttribute(xteStd, GlobalConstants.NODETAGREFID
                    , GlobalConstants.xlinklable + strReferences.Trim());

                XMLQuery.SetAttribute(xteStd, GlobalConstants.NODETAGPROGID, progID);

                doclr.DocumentElement.AppendChild(xteStd);
            }

            XmlNodeList xnlDoc = xmldoc.SelectNodes(GlobalConstants.XPATHDOCITEM);

            for (int i = 0; i < xnlDoc.Count; ++i)
            {
                XmlNode xndDoc = xnlDoc[i];

                string strDocId = XMLQuery.GetAttribute(xndDoc, GlobalConstants.ATTDOCID);
                string strCategoryText = GetAttribute(xndDoc, GlobalConstants.XPATHDOCCATEGORY);
                string strCategoryCode = GetAttribute(xndDoc, GlobalConstants.XPATHDOCCATEGORY, GlobalConstants.ATTDOCCATEGORYCODE);
                string strContentText = GetAttribute(xndDoc, GlobalConstants.XPATHDOCCONTENT);
                string strVersionText = GetAttribute(xndDoc, GlobalConstants.XPATHDOCVERSION);
                string strContentCode = GetAttribute(xndDoc, GlobalConstants.XPATHDOCCONTENT, GlobalConstants.ATTDOCCONTENTCODE);
                string strVersionCode = GetAttribute(xndDoc, GlobalConstants.XPATHDOCVERSION, GlobalConstants.ATTDOCVERSIONCODE);

                // Category, content and version codes are replaced by their looked-up values,
                // while the texts are copied as read.
                strCategoryCode = LookUpRegionalValue(GlobalConstants.LOOKUPDOCCATEGORY, strCategoryCode);
                strContentCode = LookUpRegionalValue(GlobalConstants.LOOKUPDOCCONTENT, strContentCode);
                strVersionCode = LookUpRegionalValue(GlobalConstants.LOOKUPDOCVERSION, strVersionCode);

                XmlElement xteDoc = doclr.CreateElement(GlobalConstants.NODEDOCUMENTTAG);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCID, GlobalConstants.xlinklable + strDocId);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCCATEGORY, GlobalConstants.xlinklable + strCategoryCode);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCCATEGORYTEXT, GlobalConstants.xlinklable + strCategoryText);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCCONTENT, GlobalConstants.xlinklable + strContentCode);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCCONTENTTEXT, GlobalConstants.xlinklable + strContentText);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCVERSION, GlobalConstants.xlinklable + strVersionCode);
                XMLQuery.SetAttribute(xteDoc, GlobalConstants.NODETAGDOCVERSIONTEXT, GlobalConstants.xlinklable + strVersionText);

                doclr.DocumentElement.AppendChild(xteDoc);
            }

            return doclr.OuterXml;
        }

        /// <summary>
        /// Loads the lookup configuration named by strLookup on every call, with no caching, and
        /// returns the value attribute of the child whose key attribute equals strKey. Without a
        /// match the key itself comes back, so key "x" with no entry gives "x".
        /// </summary>
        private string LookUpRegionalValue(string strLookup, string strKey)
        {
            string strResult = strKey;

            string strConfig = ConfigUtil.GetRegionalUS33LookUpConfigXML(strLookup);
            XmlDocument xmlLookup = ConfigUtil.GetXmlDocument(strConfig);
            XmlNode xndRoot = xmlLookup.DocumentElement;

            XmlNode xndMatch = XMLQuery.GetSingleChildWithAttribute(xndRoot, GlobalConstants.LOOKUPKEYATTRIBUTE, strKey);

            if (xndMatch != null)
            {
                strResult = XMLQuery.GetAttribute(xndMatch, GlobalConstants.LOOKUPVALUEATTRIBUTE);
            }

            return strResult;
        }

        /// <summary>
        /// Prefers a stylesheet configured for the region and actuate value, and sets bConfigured
        /// when one exists. Otherwise it scans the regional utility folder for .xsl files and
        /// returns the first file that meets any of four name rules. The rules are tried per file,
        /// so an earlier file matching a later rule beats a later file matching an earlier rule.
        /// With no folder or no match it returns null.
        /// </summary>
        private string GetRegionalStyleSheet(string strActuate, out bool bConfigured)
        {
            string strStyleSheet = null;
            bConfigured = false;

            strStyleSheet = ConfigUtil.GetRegionalStyleSheetXSL(submissionInput.RegCode, strActuate);

            if (strStyleSheet != null && strStyleSheet.Length > 0)
            {
                bConfigured = true;
                return strStyleSheet;
            }

            string strRegionName = GlobalConstants.REGIONALSTYLESHEETNAME;
            // Only this name part is lowercased here; the other name constants are compared as
            // they are defined.
            strRegionName = strRegionName.ToLower().Trim();

            string strFolder = PathOptions.Combine(submissionInput.FolderPathSequence, GlobalConstants.REGIONALUTILFOLDER);
            DirectoryInfo diFolder = new DirectoryInfo(strFolder);

            if (diFolder.Exists)
            {
                FileInfo[] lstFiles = diFolder.GetFiles();

                for (int i = 0; i < lstFiles.Length; i++)
                {
                    string strName = lstFiles[i].Name.ToLower();
                    string strFullName = lstFiles[i].FullName;

                    if (!strName.EndsWith(GlobalConstants.FILEEXTENSIONXSL))
                        continue;

                    if (strName.Contains(GlobalConstants.STYLESHEETNAMEPART1))
                    {
                        strStyleSheet = strFullName;
                        break;
                    }

                    if (strName.Contains(strRegionName))
                    {
                        strStyleSheet = strFullName;
                        break;
                    }

                    if (strName.Contains(GlobalConstants.STYLESHEETNAMEPART2))
                    {
                        strStyleSheet = strFullName;
                        break;
                    }

                    if (strName.StartsWith(GlobalConstants.STYLESHEETPREFIX) && strName.EndsWith("stylesheetnumber2a.xsl"))
                    {
                        strStyleSheet = strFullName;
                        break;
                    }
                }
            }

            return strStyleSheet;
        }
        #endregion
    }

    #region StyleSheet Handling

    /// <summary>
    /// To Handle multiple stylesheet option
    /// </summary>
    public partial class UCtrViewerWorkspace : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Reacts only to a click by the user. When the alternate mode is active, the user must
        /// confirm; yes moves the active tag to this radio and asks the main window to request the
        /// submission again, no puts the check back on the alternate radio. That programmatic check
        /// does not reach its handler's logic because the alternate radio lacks focus.
        /// </summary>
        private void radioButtonAJAXStyleSheet_Checked(object sender, RoutedEventArgs e)
        {
            if (!radioButtonAJAXStyleSheet.IsFocused)
                return;


            if (alternateRadio.Tag != null)
            {

                string msg = "Changing stylesheet type will cause local cache of program state to be lost. " +
                    "\n Do You wish to proceed ? ";

                bool status = MessageDialog.ConfirmYesNo(msg);
                if (status)
                {
                    radioButtonAJAXStyleSheet.Tag = GlobalConstants.DROPDOWN_MENU_OPTION_AJAXSTYLESHEET;
                    alternateRadio.Tag = null;
                    MainWindow.Instance.OnRequestSubmissionClick(null, null);
                }
                else
                {
                    alternateRadio.IsChecked = true;
                }
            }
        }

        private void radioButtonAJAXStyleSheet_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Mirror of the AJAX handler: after confirmation the active tag moves to the alternate
        /// radio and the submission is requested again, and refusal restores the AJAX check.
        /// </summary>
        private void radioButtonNoStyleSheet_Checked(object sender, RoutedEventArgs e)
        {
            if (!alternateRadio.IsFocused)
                return;

            if (radioButtonAJAXStyleSheet.Tag != null)
            {
                string msg = "Changing stylesheet type will cause local cache of program state to be lost. " +
                    "\n Do You wish to proceed ? ";

                bool status = MessageDialog.ConfirmYesNo(msg);
                if (status)
                {
                    radioButtonAJAXStyleSheet.Tag = null;
                    alternateRadio.Tag = GlobalConstants.DROPDOWN_MENU_OPTION_AJAXSTYLESHEET;

                    MainWindow.Instance.OnRequestSubmissionClick(null, null);
                }
                else
                {
                    radioButtonAJAXStyleSheet.IsChecked = true;
                }
            }
        }

        private void radioButtonNoStyleSheet_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns a code only for the CN region: the US constant when the alternate radio is
        /// checked, otherwise the no-stylesheet constant. Every other region gets an empty string.
        /// </summary>
        public string GetChinaLangCode()
        {
            string result = string.Empty;

            if (TextOption.TextEquals(submissionInput.RegCode, GlobalConstants.CN))
            {
                if (alternateRadio.IsChecked == true)
                {
                    result = GlobalConstants.US;
                }
                else
                {
                    result = GlobalConstants.DROPDOWN_MENU_OPTION_NOSTYLESHEET;
                }
            }
            return result;
        }
    }
    #endregion
}
