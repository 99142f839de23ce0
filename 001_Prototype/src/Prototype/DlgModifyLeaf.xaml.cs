/*
 * Edits a leaf node in a modal dialog. Name, type, id and href are edited in combos, and a fixed
 * set of further attributes in a grid whose check boxes decide which ones are kept. init() fills
 * the combos with the node's current values plus suggestions built from the main XML node, the
 * attached file and the submission's registration code. It also seeds the grid from the node's
 * existing attributes. The OK handler sends the values to the workspace through SubmitNodeEdit and
 * writes them back to the node's XML and tree text only when that call succeeds. The check box
 * handlers keep each row's Required flag in step with its tick, and OK reads that flag.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgModifyLeaf.xaml
    /// </summary>
    public sealed partial class DlgModifyLeaf : Window
    {
        /// <summary>
        /// Bound as the grid's ItemsSource, so rows added in init() appear in the grid.
        /// </summary>
        private ObservableCollection<AttributeEditor>   m_AttributeList       = null;
        private TreeNode2                               m_CurNode             = null;
        private UCtrBuilderWorkspace                    m_Workspace           = null;
        /// <summary>
        /// Attached file, which may be null; when set, its file name adds href and name
        /// suggestions, and it is passed to SubmitNodeEdit.
        /// </summary>
        private AttachedFile                            m_Project             = null;
        /// <summary>
        /// Supplies the href prefix attribute and the reference child used to build suggestions.
        /// </summary>
        private XmlNode                                 m_MainNode            = null;

        public DlgModifyLeaf(Window owner, UCtrBuilderWorkspace ws, TreeNode2 currentNode, XmlNode mainXmlNode, AttachedFile prj)
        {
            InitializeComponent();
            this.Title          = GlobalConstants.appTitle + StringTable.aip(-20662078);
            this.ResizeMode     = ResizeMode.NoResize;
            this.Owner          = owner;
            m_Workspace         = ws;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            m_CurNode         = currentNode;
            m_Project           = prj;
            m_MainNode          = mainXmlNode;

            m_AttributeList      = new ObservableCollection<AttributeEditor>();
            AttributeGrid.ItemsSource = m_AttributeList;

            init();
        }

        /// <summary>
        /// Selects the first item whose content text matches searchValue by TextOption.TextEquals,
        /// else defaultIndex. Every item must be a ComboBoxItem or the cast throws. For example, a
        /// value that matches no item with defaultIndex 0 selects the first item.
        /// </summary>
        public static void SelectComboItem(ComboBox combo, string searchValue, int defaultIndex)
        {
            bool found = false;
            for (int i = 0; i < combo.Items.Count; i++)
            {
                ComboBoxItem combotItem = (ComboBoxItem)combo.Items[i];

                string comboVal = combotItem.Content.ToString();
                if (TextOption.TextEquals(comboVal, searchValue))
                {
                    found = true;
                    combo.SelectedIndex = i;
                    break;
                }
            }
            if (!found)
            {
                combo.SelectedIndex = defaultIndex;
            }
        }


        /// <summary>
        /// Builds the suggested id added to IdCombo. For one section code it joins the lower-cased
        /// registration code with fixed parts; for any other code it uses a fixed text. Both
        /// results end with the same suffix.
        /// </summary>
        private string init(TreeNode2 node)
        {
            string  classCode   = node.Hint();
            string  strLOT      = node.FindSectionCode();
            string  ret         = string.Empty;
            if (TextOption.TextEquals(strLOT, StringTable.aip(-20661955)) == true)
            {
                string  nsid            = m_Workspace.Submission.RegCode.ToLower() + StringTable.aip(-20661978);

                string  reportType      = StringTable.aip(-20661998) + m_Workspace.Submission.RegCode.ToLower() + StringTable.aip(-20655259) + nsid;
                string  icsrfilename    = StringTable.aip(-20662012) + reportType;

                ret         = icsrfilename;
                ret = ret + StringTable.aip(-20661889);
            }
            else
            {
                string icsrfilename   = StringTable.aip(-20661917);
                icsrfilename += StringTable.aip(-20661889);
                ret = icsrfilename;
            }

            return ret;
        }
        private void init()
        {
            // Name, href and id combos each get the node's current value as text and as an item,
            // so the original stays selectable next to the suggestions.
            XmlNode    xmlnode         = m_CurNode.Source();
            string          strTitle        = XMLQuery.GetAttribute(xmlnode, StringTable.aip(-20671422));
            NameCombo.Items.Add(strTitle);
            NameCombo.Text                  = strTitle;

            string          strHref         = XMLQuery.GetEctdLeafHref(xmlnode);
            HrefCombo.Text                  = strHref;
            HrefCombo.Items.Add(strHref);

            string          strId           = XMLQuery.GetAttribute(xmlnode, StringTable.aip(-20661951));
            IdCombo.Text                    = strId;
            IdCombo.Items.Add(strId);

            string          strReference    = init(m_CurNode);
            IdCombo.Items.Add(strReference);

            string          strLinkType     = XMLQuery.GetAttribute(xmlnode, StringTable.aip(-20661827));
            // The type combo falls back to its first item when the stored type matches none.
            SelectComboItem(TypeCombo, strLinkType, 0);

            // Collects the node's remaining attributes. Names with a given prefix are skipped, as
            // are the four attributes written from the combos and one further key.
            Dictionary<string, string>      dic     = new Dictionary<string, string>();

            for (int i = 0; i < xmlnode.Attributes.Count; i++)
            {
                string  tmpKey      = xmlnode.Attributes[i].Name                            ;
                if (tmpKey.StartsWith(StringTable.aip(-20661843)))
                {
                    continue;
                }
                if   (TextOption.TextEquals(tmpKey, StringTable.aip(-20671422)) 
                    || TextOption.TextEquals(tmpKey, StringTable.aip(-20661951))
                    || TextOption.TextEquals(tmpKey, StringTable.aip(-20661827))
                    || TextOption.TextEquals(tmpKey, StringTable.aip(-20667407))
                    || TextOption.TextEquals(tmpKey, StringTable.aip(-20661866))
                    )
                {
                    continue;
                }

                string      value       = xmlnode.Attributes[i].Value;
                dic.Add(tmpKey, value);

            }
            string      strCode         = m_CurNode.FindSectionCode();
            // Twelve keys are sorted, then one more is inserted at index 0 so it stays first. The
            // grid therefore always has these thirteen rows in this order, whatever the node
            // holds, and attributes in dic outside the list get no row.
            List<string>    lstHardCodedKey    = new List<string>();
            lstHardCodedKey.Add(StringTable.aip(-20661881));
            lstHardCodedKey.Add(StringTable.aip(-20661767));
            lstHardCodedKey.Add(StringTable.aip(-20661777));
            lstHardCodedKey.Add(StringTable.aip(-20661798));
            lstHardCodedKey.Add(StringTable.aip(-20661815));
            lstHardCodedKey.Add(StringTable.aip(-20661723));
            lstHardCodedKey.Add(StringTable.aip(-20661740));
            lstHardCodedKey.Add(StringTable.aip(-20661754));
            lstHardCodedKey.Add(StringTable.aip(-20661641));
            lstHardCodedKey.Add(StringTable.aip(-20661664));
            lstHardCodedKey.Add(StringTable.aip(-20661679));
            lstHardCodedKey.Add(StringTable.aip(-20661683));
            lstHardCodedKey.Sort();
            lstHardCodedKey.Insert(0, StringTable.aip(-20661572));

            for (int i = 0; i < lstHardCodedKey.Count; i++)
            {
                string      iterKey         = lstHardCodedKey[i]                        ;
                string      iterValue       = string.Empty                              ;
                if (dic.ContainsKey(iterKey))
                {
                    iterValue               = dic[iterKey]                              ;
                }
                // Each row shows the node's value or empty text, and is ticked exactly when the
                // node already has that attribute, even if its value is empty.
                AttributeEditor attrVal = new AttributeEditor(iterKey, iterKey, iterValue, false, strCode, m_Workspace.Submission.RegCode);

                attrVal.Required        = dic.ContainsKey(iterKey);
                m_AttributeList.Add(attrVal);
            }

            string      refVal      = XMLQuery.GetAttribute(m_MainNode, StringTable.aip(-20661595));
            // Backslashes become slashes and slashes at both ends are trimmed, so a value of
            // \docs\m1\ becomes docs/m1.
            refVal = refVal.Replace('\\', '/').Trim(new char[] { '/' });
            XmlNode    refNode     = XMLQuery.GetSingleChild(m_MainNode, StringTable.aip(-20661615));

            string      framenm      = XMLQuery.GetAttribute(refNode, StringTable.aip(-20661628));
            string      strName     = XMLQuery.GetAttribute(refNode, StringTable.aip(-20661518));
            // A fixed default frame name is used when the reference child gives none.
            if (TextOption.IsEmpty(framenm))
            {
                framenm = StringTable.aip(-20661523);
            }
            string      strRef      = refVal + StringTable.aip(-20655259) + framenm;
            // Leading slashes are removed so the suggestion never starts with one, for instance
            // when refVal is empty.
            strRef                  = strRef.TrimStart(new char[] { '/' });
            // Suggestions are added only when not already listed, so they do not duplicate the
            // current values.
            if (!HrefCombo.Items.Contains(strRef))
            {
                HrefCombo.Items.Add(strRef);
            }
            if (!NameCombo.Items.Contains(strName))
            {
                NameCombo.Items.Add(strName);
            }
            if (m_Project !=null)
            {
                string      attname     = refVal + StringTable.aip(-20655259) + m_Project.FileName;
                attname                 = attname.TrimStart(new char[] { '/' });
                string      tyname      = m_Project.FileName;
                if (!HrefCombo.Items.Contains(attname))
                {
                    HrefCombo.Items.Add(attname);
                }
                if (!NameCombo.Items.Contains(tyname))
                {
                    NameCombo.Items.Add(tyname);
                }
            }
            // Runs after every suggestion has been added, so the DlgNewLeaf helpers see the
            // complete item lists.
            DlgNewLeaf.ApplyLeafReplacements(HrefCombo, m_CurNode);
            DlgNewLeaf.ApplyLinkReplacements(NameCombo, m_CurNode);

        }

        private void btn_ok(object sender, RoutedEventArgs e)
        {
            try
            {
                // The four combo values plus each ticked row form the submitted set.
                // Dictionary.Add throws if a ticked row repeats a key already present.
                Dictionary<string, string>      refDic      = new Dictionary<string, string>();
                refDic.Add(StringTable.aip(-20671422), NameCombo.Text.Trim());
                refDic.Add(StringTable.aip(-20661827), TypeCombo.Text.Trim());
                refDic.Add(StringTable.aip(-20661951), IdCombo.Text.Trim());
                refDic.Add(StringTable.aip(-20661866), HrefCombo.Text.Trim());
                for (int i = 0; i < m_AttributeList.Count; i++)
                {
                    if (m_AttributeList[i].Required)
                    {
                        string      attName     = m_AttributeList[i].AttName;
                        string      attVal      = m_AttributeList[i].AttValue;
                        refDic.Add(attName, attVal);
                    }
                }

                // When the workspace rejects the edit, nothing is written back and the dialog
                // stays open.
                bool        bRet        = m_Workspace.SubmitNodeEdit(m_CurNode, refDic, m_Project);
                if (bRet)
                {
                    XMLQuery.SetAttribute(m_CurNode.Source(), StringTable.aip(-20671422), NameCombo.Text.Trim());
                    XMLQuery.SetAttribute(m_CurNode.Source(), StringTable.aip(-20661827), TypeCombo.Text.Trim());
                    XMLQuery.SetAttribute(m_CurNode.Source(), StringTable.aip(-20661951), IdCombo.Text.Trim());
                    XMLQuery.SetAttribute(m_CurNode.Source(), StringTable.aip(-20661866), HrefCombo.Text.Trim());

                    // The tree label follows the new name.
                    m_CurNode.Text = NameCombo.Text.Trim();

                    // Only ticked grid rows are written and unticked ones removed, matching what
                    // was submitted to the workspace, which drops the attributes not sent.
                    for (int i = 0; i < m_AttributeList.Count; i++)
                    {
                        if (!m_AttributeList[i].Required)
                        {
                            XMLQuery.RemoveAttribute(m_CurNode.Source(), m_AttributeList[i].AttName);
                            continue;
                        }
                        string      attName     = m_AttributeList[i].AttName;
                        string      attVal      = m_AttributeList[i].AttValue;
                        XMLQuery.SetAttribute(m_CurNode.Source(), attName, attVal);
                    }
                    this.Close();
                }
            }
            finally
            {
            }

        }

        private void btn_cancel(object sender, RoutedEventArgs e)
        {
            // Cancelling leaves both the node and the workspace untouched.
            DialogResult = false;
        }

        private void init(object sender, RoutedEventArgs e)
        {
            try
            {


            }
            catch
            {
                // fail silently
            }

        }

        /// <summary>
        /// Ticking a grid check box marks that row's AttributeEditor, taken from the box's
        /// DataContext, as Required. That flag decides whether OK sends and keeps the attribute.
        /// </summary>
        private void chk_attribute_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox      chk     = (System.Windows.Controls.CheckBox)sender;
            AttributeEditor  att     = (AttributeEditor)chk.DataContext;
            att.Required    = true;
        }

        /// <summary>
        /// Unticking clears Required, so OK leaves the attribute out of the submission and removes
        /// it from the node.
        /// </summary>
        private void chk_attribute_Unchecked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox      chk     = (System.Windows.Controls.CheckBox)sender;
            AttributeEditor  att     = (AttributeEditor)chk.DataContext;
            att.Required    = false;
        }
    }
}
