/*
 * Builds a modal dialog in which the user pairs a study with a leaf type. On confirmation it
 * serialises the choice into an XML property string, leaves it in ResultXml and sets DialogResult
 * to true. The constructor stores its context and calls init(), which fills the leaf combo from
 * the configured file-tag XML. It fills the study combo either with one locked entry for a given
 * source schema node or with the Leaf children of the parent tree node. SetStudyPath can insert
 * another study entry at the top of that list, and the confirm handler treats an entry without an
 * XML node as a new study. An option combo is shown, validated and written only while the selected
 * leaf key is a staging key for the workspace.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;


namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgLinkStudy.xaml
    /// </summary>
    public sealed partial class DlgLinkStudy : Window
    {
        private TreeNode2  m_ParentNode  = null;

        /// <summary>
        /// Supplies the ancestor lookup and the staging-key test, and is passed with m_SoftLink,
        /// m_Project and m_AttachedFile to DlgStudy, the only place those three are used here.
        /// </summary>
        private UCtrBuilderWorkspace m_Workspace = null;
        private BuildContext m_Project;
        private XmlNode m_SoftLink = null;
        private AttachedFile m_AttachedFile = null;
        /// <summary>
        /// Last string given to SetStudyPath; while it is non-null, index 0 of StudyCombo holds the
        /// entry built from it.
        /// </summary>
        private string strIcsrXMLstring = null;
        /// <summary>
        /// Filled only by the confirm handler, so it stays null after a cancel.
        /// </summary>
        public string ResultXml = null;
        private XmlNode m_SourceSchemaNS = null;
        /// <summary>
        /// When set, init() picks the matching leaf type and locks the leaf combo.
        /// </summary>
        private XmlNode linkxml = null;


        public DlgLinkStudy(Window owner, UCtrBuilderWorkspace ws, TreeNode2 parentNode, XmlNode softLink, BuildContext prj, AttachedFile attachedFile, XmlNode ssns, XmlNode schMatJa)
        {
            this.InitializeComponent();
            this.Title          = GlobalConstants.appTitle + StringTable.aip(-20666673);
            this.ResizeMode     = ResizeMode.NoResize;
            this.Owner          = owner;
            m_Workspace = ws;
            m_ParentNode = parentNode;
            m_Project = prj;
            m_SoftLink = softLink;
            m_AttachedFile = attachedFile;
            m_SourceSchemaNS = ssns;
            linkxml = schMatJa;

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // init() must run after InitializeComponent because it fills the combos declared in
            // XAML.
            init();
        }

        private void init()
        {
            // The option controls start hidden; combo_leafType_SelectionChanged reveals them for
            // staging keys.
            OptionLabel.Visibility = Visibility.Collapsed;
            OptionCombo.Visibility = Visibility.Collapsed;

            StudyCombo.DisplayMemberPath = StringTable.aip(-20673877);
            XmlDocument taginfodoc = ConfigUtil.GetFileTagXML();
            XmlNodeList nodelist = taginfodoc.SelectNodes(StringTable.aip(-20666584));
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlNode exnode = nodelist[i];
                string name = XMLQuery.GetAttribute(exnode, StringTable.aip(-20666497));
                string titlename = XMLQuery.GetAttribute(exnode, StringTable.aip(-20645730));
                LookupItem item = new LookupItem(titlename, titlename, name);
                item.SetNode(exnode);
                LeafCombo.Items.Add(item);
            }
            LeafCombo.DisplayMemberPath = StringTable.aip(-20673877);

            // Selects the first leaf item whose key matches the link node's attribute and locks
            // the combo; with no match the combo stays enabled with nothing selected.
            if (linkxml != null)
            {
                string target = XMLQuery.GetAttribute(linkxml, StringTable.aip(-20645730));
                int    i      = 0;
                for (i = 0; i < LeafCombo.Items.Count; i++)
                {
                    LookupItem      host        = (LookupItem)LeafCombo.Items[i];
                    string  selectedvalue = host.Key;
                    if (TextOption.TextEquals(selectedvalue, target)==true)
                    {
                        LeafCombo.SelectedIndex = i;
                        LeafCombo.IsEnabled = false;
                        break;
                    }
                }
            }
            // A given source schema node becomes the single study entry, selected and locked, and
            // browsing is disabled as well.
            if (m_SourceSchemaNS != null)
            {
                string target = XMLQuery.GetAttribute(m_SourceSchemaNS, StringTable.aip(-20645730));
                LookupItem item = new LookupItem(target, target, target);
                item.SetNode(m_SourceSchemaNS);
                StudyCombo.Items.Add(item);
                StudyCombo.SelectedIndex = 0;
                StudyCombo.IsEnabled = false;
                BrowseButton.IsEnabled = false;
            }
            else
            {
                // For logical entry, module or part nodes, the study list comes from the nearest
                // non-container ancestor rather than from the node itself.
                TreeNode2    node    =  m_ParentNode;
                if (node.NodeType() == NodeKind.LogicalEntry || node.NodeType() == NodeKind.LogicalModule
                    || node.NodeType() == NodeKind.LogicalPart || node.NodeType() == NodeKind.LogicalPart)
                    node = m_Workspace.GetNearestNonContainerAncestor(m_ParentNode);

                // Only direct children of kind Leaf are listed; nothing deeper is searched and no
                // item is preselected.
                for (int i = 0; i < node.ChildList.Count; i++)
                {
                    TreeNode2 tmpnode = node.ChildList[i];
                    if (tmpnode.NodeType() == NodeKind.Leaf)
                    {
                        string target = XMLQuery.GetAttribute(tmpnode.Source(), StringTable.aip(-20645730));
                        LookupItem      soloitem = new LookupItem(target, target,target);
                        soloitem.SetNode(tmpnode.Source());
                        StudyCombo.Items.Add(soloitem);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the study, then the leaf, then the option only when it is shown; the first empty
        /// field shows a message, takes focus and ends the check. Text that is only whitespace
        /// counts as empty.
        /// </summary>
        private bool ValidateInputs()
        {

            if (StudyCombo.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.aip(-20666525));
                StudyCombo.Focus();
                return false;
            }
            if (LeafCombo.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.aip(-20666558));
                LeafCombo.Focus();
                return false;
            }
       
            if (OptionCombo.Visibility == Visibility.Visible)
            {
                if (OptionCombo.Text.Trim().Length <= 0)
                {
                    MessageDialog.ShowInformation(StringTable.aip(-20666452));
                    OptionCombo.Focus();
                    return false;
                }
            }



            return true;
        }

        /// <summary>
        /// Confirm handler: after validation it builds the result XML from the selected items and
        /// closes the dialog by setting DialogResult.
        /// </summary>
        private void init(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidateInputs())
                {
                    return;
                }
                LookupItem leafItem = (LookupItem)LeafCombo.SelectedItem;
                string leafKey = leafItem.Key;

                LookupItem studyItem = (LookupItem)StudyCombo.SelectedItem;
                string selecttype = studyItem.Text;
                XmlNode exnode      = studyItem.GetNode();

                bool isNewStudy = false;
                XMLPropertyWriter       writer = null;

                // An item without an XML node seeds the writer from its extra text and is flagged
                // as new. An example is an entry added by SetStudyPath when no source schema node
                // was given. Otherwise the study name and the node's id attribute are written.
                if (exnode == null)
                {
                    writer = new XMLPropertyWriter(studyItem.GetExtraText());
                    isNewStudy = true;
                }
                else
                {
                    string studyId = XMLQuery.GetAttribute(exnode, StringTable.aip(-20667407));
                    writer = new XMLPropertyWriter();
                    writer.AddProperty(StringTable.aip(-20666495), selecttype);
                    writer.AddProperty(StringTable.aip(-20666372), studyId);
                }
                // bool.ToString writes "True" or "False" here.
                writer.AddProperty(StringTable.aip(-20666387), isNewStudy.ToString());
                writer.AddProperty(StringTable.aip(-20666403), selecttype);
                writer.AddProperty(StringTable.aip(-20666417), leafKey);
                // The option is written only when the combo is visible and has a selection.
                if (OptionCombo.Visibility == Visibility.Visible && !(OptionCombo.SelectedIndex < 0))
                {
                    string option = OptionCombo.SelectedItem.ToString();
                    writer.AddProperty(StringTable.aip(-20662216), option);
                }

                // ResultXml is set before DialogResult, because setting DialogResult closes the
                // modal window.
                ResultXml = writer.GetXMLString();
                DialogResult = true;

               
            }
            finally
            {
            }
        }

        private void cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void DlgLinkStudy_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch
            {
            }
        }


        /// <summary>
        /// Puts a study entry built from the given property XML at the top of StudyCombo and
        /// selects it. On repeat calls the entry inserted earlier at index 0 is removed first, so
        /// only one such entry remains. The namespace property read from the string supplies two of
        /// the item's texts and the full string the third.
        /// </summary>
        public void SetStudyPath(string xmlstring)
        {
            if (strIcsrXMLstring != null)
                StudyCombo.Items.RemoveAt(0);
            strIcsrXMLstring = xmlstring;
            XMLPropertyReader reader = new XMLPropertyReader(xmlstring);
            string nameSpace = reader.GetProperty(StringTable.aip(-20662231));

            LookupItem item = new LookupItem(strIcsrXMLstring, nameSpace, nameSpace);
            // The entry carries m_SourceSchemaNS as its node, so the confirm handler treats it as
            // new only when that field is null.
            item.SetNode(m_SourceSchemaNS);
            StudyCombo.Items.Insert(0, item);
            StudyCombo.SelectedIndex = 0;
        }
        private void copyFolder(object sender, RoutedEventArgs e)
        {
            // Passes the current study XML string to a nested study dialog owned by this one; the
            // string is null before any SetStudyPath call.
            DlgStudy studydlg = new DlgStudy(this, m_Workspace, m_ParentNode, m_SoftLink, m_Project, m_AttachedFile, strIcsrXMLstring);
            studydlg.ShowDialog();
        }
        private void combo_leafType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hides the option controls first so they disappear when the new leaf is not a staging
            // key or nothing is selected.
            OptionLabel.Visibility = Visibility.Collapsed;
            OptionCombo.Visibility = Visibility.Collapsed;

            if (LeafCombo.SelectedIndex >= 0)
            {
                LookupItem      combo       = (LookupItem)LeafCombo.SelectedItem;
                if (m_Workspace.IsStagingKey(combo.Key))
                {
                    OptionLabel.Visibility = Visibility.Visible;
                    OptionCombo.Visibility = Visibility.Visible;
                }
            }
        }
    }



}
