/*
 * Builds a batch of leaf entries for several attached files under one tree node, and gathers the
 * properties they share. The constructor first calls GetValidLStudy to decide where those shared
 * properties come from. If it finds a study, the user confirms it in DlgLinkStudy and that
 * dialog's XML result is kept. Otherwise SavePromptSettingLightTable derives the properties from
 * the tree nodes. Either way they end up in the propertyReader field, which PopulateLeafData uses
 * to prefill the destination path and BuildCommonProperties uses on OK. okButton_Click then pairs
 * one property dictionary per file with those common properties and hands the whole batch to the
 * workspace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Controls;

using Prototype.Business;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgMultipleLeaf.xaml
    /// </summary>
    public sealed partial class DlgMultipleLeaf : Window
    {
        private TreeNode2 targetNode = null;
        /// <summary>
        /// Public flag that starts true and becomes false only when DlgLinkStudy is shown and not
        /// confirmed; the constructor still finishes and populates the path either way.
        /// </summary>
        public bool linkConfirmed = true;

        private UCtrBuilderWorkspace workspace = null;
        private List<AttachedFile> files = null;
        private XmlNode lightTableNode = null;
        /// <summary>
        /// Stays null when the link dialog is cancelled, or when the fallback path sees a node kind
        /// other than IBIM360 or Leaf; PopulateLeafData then skips the deliverable substitution and
        /// BuildCommonProperties returns null.
        /// </summary>
        private XMLPropertyReader propertyReader = null;

        public DlgMultipleLeaf(Window wOwner, UCtrBuilderWorkspace ucRef, TreeNode2 nodeType, List<AttachedFile> fileDescriptors, XmlNode lightTableNode)
        {
            InitializeComponent();

            this.Title = GlobalConstants.appTitle + StringTable.GetString("PREVITERATION_TITLE");

            this.ResizeMode = ResizeMode.NoResize;
            this.Owner = wOwner;
            workspace = ucRef;
            targetNode = nodeType;
            this.lightTableNode = lightTableNode;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.files = fileDescriptors;
            this.parentComboBox.SelectedIndex = 0;

            XmlNode parentLStudy = null;
            XmlNode deliverableNode = null;

            // The out nodes are only filled for an LFolder node or a Leaf node whose path is a
            // staging key; in every other case both stay null and are passed to DlgLinkStudy as
            // null.
            bool bDlgLinkStudy = GetValidLStudy(lightTableNode, nodeType, out parentLStudy, out deliverableNode);
            
            if (bDlgLinkStudy == true)
            {
                // Only the first descriptor is passed to the link dialog, so this line needs the
                // list to hold at least one file; an empty list makes the indexer throw.
                DlgLinkStudy dlgLinkStudy = new DlgLinkStudy(wOwner, ucRef, nodeType, lightTableNode, BuildContext.BIM360, fileDescriptors[0], parentLStudy, deliverableNode);
                bool? isOK = dlgLinkStudy.ShowDialog();
                // A null result (window closed without a result) counts as not confirmed, just
                // like false.
                if (isOK != true)
                {
                    linkConfirmed = false;
                }
                else
                {
                    propertyReader = new XMLPropertyReader(dlgLinkStudy.ResultXml);
                }
            }
            else
            {
                // Passing false leaves out the section href and name, so BuildCommonProperties
                // finds no section keys on this path.
                SavePromptSettingLightTable(nodeType, false);
            }
            
            PopulateLeafData();
        }

        /// <summary>
        /// Walks up from the node to the study and the leaf. For an IBIM360 node the chain is file,
        /// then leaf, then study; for a Leaf node the leaf's owner is the study. It writes the
        /// values as XML and reads them back, so BuildCommonProperties sees the same keys it would
        /// get from DlgLinkStudy.
        /// </summary>
        private void SavePromptSettingLightTable(TreeNode2 nodeType, bool val)
        {
            NodeKind kind = nodeType.NodeType();

            if (kind == NodeKind.IBIM360 || kind == NodeKind.Leaf)
            {
                XMLPropertyWriter properties = new XMLPropertyWriter();

                TreeNode2 parent = null;
                XmlNode nodeLStudy = null;
                XmlNode nodeLeaf = null;
                XmlNode nodeFile = null;
                string NewLTableSaveAs = string.Empty;

                if (kind == NodeKind.IBIM360)
                {
                    parent = nodeType.Owner().Owner();
                    nodeLStudy = nodeType.Owner().Owner().Source();
                    nodeLeaf = nodeType.Owner().Source();
                    nodeFile = nodeType.Source();
                    NewLTableSaveAs = XMLQuery.GetAttribute(nodeFile, GlobalConstants.cint_FilePath_AttrName);

                    // Only the IBIM360 path records the file's path under this key;
                    // BuildCommonProperties later republishes it as the light-table save-as
                    // property.
                    properties.AddProperty(GlobalConstants.cint_NewLTableSaveAs_AttrName, NewLTableSaveAs);
                }
                else
                {
                    parent = nodeType.Owner();
                    nodeLStudy = nodeType.Owner().Source();
                    nodeLeaf = nodeType.Source();
                }

                string l_i_orig = XMLQuery.GetAttribute(nodeLStudy, GlobalConstants.cint_FilePath_AttrName);
                string l_i_full = XMLQuery.GetAttribute(nodeLStudy, GlobalConstants.cint_FileName_AttrName);
                string l_s_orig = XMLQuery.GetAttribute(nodeLeaf, GlobalConstants.cint_FilePath_AttrName);
                string platform = XMLQuery.GetAttribute(nodeLStudy, GlobalConstants.cint_PlatformType_AttrName);

                // The study's file path is stored under both the vaulted-original-path and
                // deliverable keys, and the leaf path under the UseSheetColBlocks key, which
                // BuildCommonProperties reads back as the title. No EnableIFST key is written, so
                // a batch built from here is never marked as a fast file.
                properties.AddProperty(GlobalConstants.cint_VaultedOriginalPath_AttrName, l_i_orig);
                properties.AddProperty(GlobalConstants.cint_UseSheetColBlocks_AttrName, l_s_orig);
                properties.AddProperty(GlobalConstants.cint_DELIVERABLE_AttrName, l_i_orig);
                properties.AddProperty(GlobalConstants.cint_PLATFORM_AttrName, platform);
                properties.AddProperty(GlobalConstants.cint_OriginalFilename_AttrName, l_i_full);

                if (val)
                {
                    XmlNode sectionNode = workspace.GetSectionXmlNode(parent);
                    string sectionPath = XMLQuery.GetAttribute(sectionNode, GlobalConstants.cint_SectionPath_AttrName);
                    string sectionName = XMLQuery.GetAttribute(sectionNode, GlobalConstants.cint_Name_AttrName);

                    properties.AddProperty(GlobalConstants.cint_SectionHref_AttrName, sectionPath);
                    properties.AddProperty(GlobalConstants.cint_SectionName_AttrName, sectionName);
                }

                propertyReader = new XMLPropertyReader(properties.GetXMLString());
            }
        }
        
        /// <summary>
        /// Returns true for an LFolder node, using that node as the study with no deliverable.
        /// Returns false for an IBIM360 node. For a Leaf node it returns true only when the leaf
        /// path is a workspace staging key, and then the owner is the study and the leaf is the
        /// deliverable. For any other kind the result is the light table's IBIM360 attribute
        /// compared with the boolean true string.
        /// </summary>
        private bool GetValidLStudy(XmlNode lighttableNode, TreeNode2 nodeType, out XmlNode nodeLStudy, out XmlNode nodeDeliverable)
        {
            nodeLStudy = null;
            nodeDeliverable = null;

            // Read for every node kind, but it decides the result only in the final fallback
            // branch.
            bool bIBIM360 = TextOption.TextEquals(XMLQuery.GetAttribute(lighttableNode, GlobalConstants.cint_IBIM360_AttrName), bool.TrueString);

            bool validLStudy;

            if (nodeType.NodeType() == NodeKind.LFolder)
            {
                nodeLStudy = nodeType.Source();
                nodeDeliverable = null;

                validLStudy = true;
            }
            else if (nodeType.NodeType() == NodeKind.IBIM360)
            {
                validLStudy = false;
            }
            else if (nodeType.NodeType() == NodeKind.Leaf)
            {
                string leafHref = XMLQuery.GetAttribute(nodeType.Source(), GlobalConstants.cint_FilePath_AttrName);

                if (!workspace.IsStagingKey(leafHref))
                {
                    validLStudy = false;
                }
                else
                {
                    nodeLStudy = nodeType.Owner().Source();
                    nodeDeliverable = nodeType.Source();

                    validLStudy = true;
                }
            }
            else
            {
                validLStudy = bIBIM360;
            }

            return validLStudy;
        }

        private void PopulateLeafData()
        {
            string leafpath = XMLQuery.GetAttribute(lightTableNode, GlobalConstants.cint_Hhref_AttrName);
            // Normalises separators and strips slashes at both ends; for example "\a\b\" becomes
            // "a/b".
            leafpath = leafpath.Replace('\\', '/').Trim(new char[] { '/' });

            if (propertyReader != null)
            {
                // force the use of the deliverable to create the enclosing folder
                string deliverableType = propertyReader.GetProperty(GlobalConstants.cint_DELIVERABLE_AttrName);
                // string.Replace swaps every occurrence of the generic folder name, not just the
                // first, for the deliverable value.
                leafpath = leafpath.Replace(GlobalConstants.appENCLOSING_GENERIC_FOLDER_NAME, deliverableType);
            }

            // The leading-slash trim matters when the light-table path was empty, so the result
            // does not start with a separator.
            string leaffullpath = leafpath + GlobalConstants.DiffuserEnclosingFolderBoundary;
            leaffullpath = leaffullpath.TrimStart(new char[] { '/' });

            // The result is empty only when the joined text was nothing but slashes; the untrimmed
            // boundary is then used as the whole path.
            if (leaffullpath.Length == 0)
            {
                leaffullpath = GlobalConstants.DiffuserEnclosingFolderBoundary;
            }

            pathComboBox.Items.Add(leaffullpath);

            pathComboBox.Text = leaffullpath;

            // Runs after the text is set, so the leaf replacements act on the computed path rather
            // than on an empty box.
            DlgNewLeaf.ApplyLeafReplacements(pathComboBox, targetNode);
        }

        private bool ValidateInput()
        {
            // Whitespace-only input is rejected and focus is returned to the box; the trimmed
            // value is used only for this check.
            if (pathComboBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString("VALIDATION_EMPTY"));
                pathComboBox.Focus();
                return(false);
            }

            return(true);
        }

        /// <summary>
        /// Builds one dictionary per attached file, in the same order as the files list, because
        /// both lists are submitted together. The dialog closes only when the workspace reports
        /// success; on failure it stays open so the user can change the path and retry.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidateInput())
                    return;

                Dictionary<string, string> commonProperties = BuildCommonProperties();
                List<Dictionary<string, string>> fileProperties = new List<Dictionary<string, string>>();

                for (int i = 0; i < files.Count; i++)
                {
                    string fileName = files[i].FileName;

                    Dictionary<string, string> fileEntry = new Dictionary<string, string>();
                    fileEntry.Add(GlobalConstants.cint_FileName_AttrName, fileName.Trim());
                    fileEntry.Add(GlobalConstants.cint_DocType_AttrName, GlobalConstants.cint_DrawingDocType_Value);
                    // Uses the path text as it stands at click time, untrimmed, joined with each
                    // file name, so every file lands under the same folder.
                    fileEntry.Add(GlobalConstants.cint_Href_AttrName, HrefOptions.Combine(pathComboBox.Text, fileName));
                    fileEntry.Add(GlobalConstants.cint_Facility_AttrName, string.Empty);
                    fileEntry.Add(GlobalConstants.cint_Discipline_AttrName, string.Empty);
                    fileEntry.Add(GlobalConstants.cint_Deliverable_AttrName, string.Empty);
                    fileEntry.Add(GlobalConstants.cint_ContentDate_AttrName, string.Empty);
                    fileEntry.Add(GlobalConstants.cint_SchemaVersion_AttrName, GlobalConstants.cint_ThisSchemaVersion_Value);
                    fileEntry.Add(GlobalConstants.cint_Revision_AttrName, string.Empty);
                    // Each file gets its own newly generated identifier as its name, so two files
                    // with the same file name still receive distinct names.
                    fileEntry.Add(GlobalConstants.cint_Name_AttrName, TextOption.Get34BitGUID());

                    fileProperties.Add(fileEntry);
                }

                // commonProperties may be null here when no property source was set up.
                bool isOK = workspace.SubmitBatchNodes(targetNode, fileProperties, files, commonProperties);

                if (isOK == true)
                {
                    this.Close();
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns null when propertyReader is null. Otherwise it maps the reader's keys onto the
        /// submission's common keys. Five fast-file fields are copied only when EnableIFST parses
        /// as true, and bool.Parse throws on any text other than true or false. IsUnread is always
        /// written as false.
        /// </summary>
        private Dictionary<string, string> BuildCommonProperties()
        {
            Dictionary<string, string> commonProperties = null;

            if (propertyReader != null)
            {
                commonProperties = new Dictionary<string, string>();

                string originalPath = propertyReader.GetProperty(GlobalConstants.cint_VaultedOriginalPath_AttrName);
                string title = propertyReader.GetProperty(GlobalConstants.cint_UseSheetColBlocks_AttrName);
                string platform = propertyReader.GetProperty(GlobalConstants.cint_PLATFORM_AttrName);

                bool isFastFile = false;
                bool isUnread = false;
                string lightTableSavedAs = null;

                if (propertyReader.ContainsKey(GlobalConstants.cint_NewLTableSaveAs_AttrName)) 
                    lightTableSavedAs = propertyReader.GetProperty(GlobalConstants.cint_NewLTableSaveAs_AttrName);  

                if (propertyReader.ContainsKey(GlobalConstants.cint_EnableIFST_AttrName))
                {
                    var strfastFile = propertyReader.GetProperty(GlobalConstants.cint_EnableIFST_AttrName);
                    isFastFile = bool.Parse(strfastFile);

                    if (isFastFile == true)
                    {
                        commonProperties.Add(GlobalConstants.cint_OriginalFilename_AttrName, propertyReader.GetProperty(GlobalConstants.cint_OriginalFilename_AttrName));
                        commonProperties.Add(GlobalConstants.cint_Phase_AttrName, propertyReader.GetProperty(GlobalConstants.cint_Phase_AttrName));
                        commonProperties.Add(GlobalConstants.cint_Role_AttrName, propertyReader.GetProperty(GlobalConstants.cint_Role_AttrName));
                        commonProperties.Add(GlobalConstants.cint_Sequence_AttrName, propertyReader.GetProperty(GlobalConstants.cint_Sequence_AttrName));
                        commonProperties.Add(GlobalConstants.cint_Class_AttrName, propertyReader.GetProperty(GlobalConstants.cint_Class_AttrName));
                    }
                }

                if (propertyReader.ContainsKey(GlobalConstants.cint_SectionHref_AttrName))
                {
                    commonProperties.Add(GlobalConstants.cint_SectionHref_AttrName, propertyReader.GetProperty(GlobalConstants.cint_SectionHref_AttrName));
                    commonProperties.Add(GlobalConstants.cint_SectionName_AttrName, propertyReader.GetProperty(GlobalConstants.cint_SectionName_AttrName));
                }

                // The fast-file branch may already have added the original filename; this check
                // stops a second Add, which would throw on the duplicate key.
                if (propertyReader.ContainsKey(GlobalConstants.cint_OriginalFilename_AttrName) && !commonProperties.ContainsKey(GlobalConstants.cint_OriginalFilename_AttrName))
                {
                    commonProperties.Add(GlobalConstants.cint_OriginalFilename_AttrName, propertyReader.GetProperty(GlobalConstants.cint_OriginalFilename_AttrName));
                }

                commonProperties.Add(GlobalConstants.cint_PLATFORM_AttrName, platform);
                commonProperties.Add(GlobalConstants.cint_OriginalPath_AttrName, originalPath);
                commonProperties.Add(GlobalConstants.cint_Title_AttrName, title);

                // Present only when the reader held NewLTableSaveAs, which the fallback path
                // writes for IBIM360 nodes.
                if (lightTableSavedAs != null)
                {
                    commonProperties.Add(GlobalConstants.cint_LTableSaveAs_AttrName, lightTableSavedAs);
                }

                commonProperties.Add(GlobalConstants.cint_IsFastFile_AttrName, isFastFile.ToString());
                commonProperties.Add(GlobalConstants.cint_IsUnread_AttrName, isUnread.ToString());
            }

            return (commonProperties);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog, and that call
            // returns false to its caller.
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            finally
            {
            }
        }
    }
}
