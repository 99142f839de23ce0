/*
 * Edits one study entry and hands its properties to the owning link dialog. The constructor stores
 * its context, builds four checklists of AttributeRow rows, and binds each one to an option combo.
 * When a parent study directory is given, it loads the stored text fields and marks the checklist
 * rows whose values appear in the stored strings. Editing the name or folder rebuilds the link
 * path from a template in the config node. Checkbox events refresh each combo's "N selected" text.
 * Save validates three fields, writes all values with an XMLPropertyWriter, passes the XML string
 * to DlgLinkStudy.SetStudyPath and closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Item;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgStudy.xaml
    /// </summary>
    public sealed partial class DlgStudy : Window
    {
        private ObservableCollection<AttributeEditor> atts = null;
        /// <summary>
        /// Tree node passed to DlgNewLeaf.ReplaceLinkTokens each time the link path is rebuilt.
        /// </summary>
        private TreeNode2 selectItem = null;
        private UCtrBuilderWorkspace builderWs = null;
        private BuildContext xmlBean = null;
        /// <summary>
        /// XML node whose doc-ref attribute supplies the link template read by UpdateStudyLink.
        /// </summary>
        private XmlNode config = null;
        private AttachedFile bean = null;
        /// <summary>
        /// Holds the four checklists. The option combos use these same collections as ItemsSource,
        /// so IsSelected changes made here show in the combos and are read back on save.
        /// </summary>
        private SectionGroup2 attsCache = null;

        /// <summary>
        /// Receives the finished property XML through SetStudyPath when Save passes validation.
        /// </summary>
        private DlgLinkStudy parent = null;

        public DlgStudy(DlgLinkStudy parent, UCtrBuilderWorkspace builderWs,
                TreeNode2 selItem, XmlNode config, BuildContext bean,
                AttachedFile rBean, string parentStudyDir)
                            : base()
        {
            this.InitializeComponent();
            this.Title = GlobalConstants.appTitle + " - Edit Study";
            this.ResizeMode = ResizeMode.NoResize;
            this.Owner = parent;
            this.builderWs = builderWs;
            this.selectItem = selItem;
            this.xmlBean = bean;
            this.config = config;
            this.bean = rBean;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.atts = new ObservableCollection<AttributeEditor>();
            // create the value checklist
            attsCache = new SectionGroup2();
            this.parent = parent;

            // fill the checklist values
            PrepareAttributeChecklists(parentStudyDir);
        }

        /// <summary>
        /// Rebuilds pathBox from the config's doc-ref template. Backslashes become slashes and
        /// outer slashes are trimmed. The whole template is lower-cased, and its lower-cased
        /// GT.RP_SCormNoAlias token is replaced by the trimmed folder text. Then
        /// "/&lt;name&gt;.html" is joined on through HrefOptions.Combine, and the remaining tokens
        /// are filled from selectItem, so only the inserted folder and name keep their case.
        /// </summary>
        private void UpdateStudyLink()
        {
            string indexHtmlAttribute = XMLQuery.GetAttribute(
                this.config, RString.ATT_DOCREF);
            indexHtmlAttribute = indexHtmlAttribute.Replace('\\', '/').Trim(new char[] { '/' });
            string studyIdentifier = this.folderBox.Text.Trim();
            string studyDir = indexHtmlAttribute.ToLower().Replace(
                GT.RP_SCormNoAlias.ToLower(), studyIdentifier);
            studyDir = studyDir.Replace('\\', '/').Trim(new char[] { '/' });
            string studyIndexHtmlName = "/" + this.nameBox.Text + ".html";
            string studyIndexHtmlAttribute = HrefOptions.Combine(
                studyDir, studyIndexHtmlName);
            this.pathBox.Text = DlgNewLeaf.ReplaceLinkTokens(studyIndexHtmlAttribute, this.selectItem);
        }

        // initialize the study attributes and fill the checklist items
        private void PrepareAttributeChecklists(string parentStudyDir)
        {
            // Clearing first makes a repeated call rebuild each list instead of appending
            // duplicate rows.
            attsCache.GetPrimaryEntries().Clear();
            attsCache.GetSecondaryEntries().Clear();
            attsCache.GetTertiaryEntries().Clear();
            attsCache.GetExtraEntries().Clear();

            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20660004), StringTable.Get(-20685159), StringTable.Get(-20685159)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20659746), StringTable.Get(-20685171), StringTable.Get(-20685171)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20659765), StringTable.Get(-20685065), StringTable.Get(-20685065)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20653764), StringTable.Get(-20685083), StringTable.Get(-20685083)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20649936), StringTable.Get(-20685104), StringTable.Get(-20685104)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20649928), StringTable.Get(-20685115), StringTable.Get(-20685115)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20685105), StringTable.Get(-20685001), StringTable.Get(-20685001)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20685009), StringTable.Get(-20685033), StringTable.Get(-20685033)));
            attsCache.GetPrimaryEntries().Add(new AttributeRow(StringTable.Get(-20649869), StringTable.Get(-20684939), StringTable.Get(-20684939)));
            firstOptionCombo.ItemsSource = attsCache.GetPrimaryEntries();

            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20660004), StringTable.Get(-20684953), StringTable.Get(-20684953)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20659746), StringTable.Get(-20684950), StringTable.Get(-20684950)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20659765), StringTable.Get(-20684988), StringTable.Get(-20684988)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20653764), StringTable.Get(-20684880), StringTable.Get(-20684880)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20649936), StringTable.Get(-20684882), StringTable.Get(-20684882)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20649928), StringTable.Get(-20684903), StringTable.Get(-20684903)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20685105), StringTable.Get(-20684918), StringTable.Get(-20684918)));
            attsCache.GetSecondaryEntries().Add(new AttributeRow(StringTable.Get(-20685009), StringTable.Get(-20684808), StringTable.Get(-20684808)));
            secondOptionCombo.ItemsSource = attsCache.GetSecondaryEntries();

            // Extra entries feed the third combo and tertiary entries the fourth; loading,
            // counting and saving all keep this same pairing.
            attsCache.GetExtraEntries().Add(new AttributeRow(StringTable.Get(-20649928), StringTable.Get(-20684820), StringTable.Get(-20684820)));
            attsCache.GetExtraEntries().Add(new AttributeRow(StringTable.Get(-20685105), StringTable.Get(-20653441), StringTable.Get(-20653441)));
            attsCache.GetExtraEntries().Add(new AttributeRow(StringTable.Get(-20685009), StringTable.Get(-20684848), StringTable.Get(-20684848)));
            thirdOptionCombo.ItemsSource = attsCache.GetExtraEntries();

            attsCache.GetTertiaryEntries().Add(new AttributeRow(StringTable.Get(-20649928), StringTable.Get(-20684837), StringTable.Get(-20684837)));
            attsCache.GetTertiaryEntries().Add(new AttributeRow(StringTable.Get(-20685105), StringTable.Get(-20684855), StringTable.Get(-20684855)));
            attsCache.GetTertiaryEntries().Add(new AttributeRow(StringTable.Get(-20685009), StringTable.Get(-20688860), StringTable.Get(-20688860)));
            attsCache.GetTertiaryEntries().Add(new AttributeRow(StringTable.Get(-20649869), StringTable.Get(-20688896), StringTable.Get(-20688896)));
            attsCache.GetTertiaryEntries().Add(new AttributeRow(StringTable.Get(-20688787), StringTable.Get(-20688810), StringTable.Get(-20688810)));
            fourthOptionCombo.ItemsSource = attsCache.GetTertiaryEntries();

            this.modeCombo.SelectedIndex = 0;

            // A null parentStudyDir means no stored study is read, so the text boxes keep their
            // current contents and no row is marked from stored data.
            bool fileExists = parentStudyDir != null;
            if (fileExists)
            {
                // read this study's attribute values
                XMLPropertyReader pr = new XMLPropertyReader(parentStudyDir);
                // nameBox and folderBox are assigned before pathBox, so any link recomputed by
                // their text-change handlers is replaced by the stored link assigned to pathBox.
                this.nameBox.Text = pr.GetProperty(RString.ENTRY_NAME);
                this.descriptionBox.Text = pr.GetProperty(RString.ENTRY_ID);
                this.folderBox.Text = pr.GetProperty(RString.XML_STUDY_INDEXHTM);
                this.pathBox.Text = pr.GetProperty(RString.XML_STUDY_DOCREF);
                // Each of these strings is matched against one checklist by InitializeAttribData
                // below.
                string strVideoValues = pr.GetProperty(StringTable.Get(-20688827));
                string strInterValues = pr.GetProperty(StringTable.Get(-20688817));
                string strCompValues = pr.GetProperty(StringTable.Get(-20688709));
                string strAccessibilityValues = pr.GetProperty(StringTable.Get(-20688726));

                // for each set of attribute values check off the ones found
                this.InitializeAttribData(attsCache.GetSecondaryEntries(), strVideoValues, secondOptionCombo);
                this.InitializeAttribData(attsCache.GetTertiaryEntries(), strInterValues, fourthOptionCombo);
                this.InitializeAttribData(attsCache.GetExtraEntries(), strCompValues, thirdOptionCombo);
                this.InitializeAttribData(attsCache.GetPrimaryEntries(), strAccessibilityValues, firstOptionCombo);
            }
        }

        // checks off the (Value, Name) items of a checklist ComboBox found in the value
        private void InitializeAttribData(System.Collections.ObjectModel.ObservableCollection<AttributeRow> attributeValues, string value, ComboBox cboChecklist)
        {
            // Matching is a substring test on AttValue. A row is checked when its value appears
            // anywhere in the stored string, including inside a longer entry, and unchecked
            // otherwise. The combo text then shows the count, e.g. two matches give "2 selected".
            int count = 0;
            string s;
            for (int x = 0; x < attributeValues.Count; x++)
            {
                AttributeRow t = attributeValues[x];
                var containsItem = value.Contains(t.AttValue);
                if (containsItem)
                {
                    count++;
                    t.IsSelected = true;
                }
                else
                    t.IsSelected = false;
            }
            s = count.ToString() + " selected";
            cboChecklist.Text = s;
        }

        // function for getting the count of items checked
        private void getSelectedCount(ObservableCollection<AttributeRow> beanList, ComboBox chkClist)
        {
            int count = 0;
            for (int x = 0; x < beanList.Count; x++)
            {
                AttributeRow t = beanList[x];
                if (t.IsSelected)
                    count++;
            }
            string s = count.ToString();
            // Writing Text on the combo makes its summary show the count, e.g. three checked rows
            // give "3 selected".
            chkClist.Text = s + " selected";
        }

        /// <summary>
        /// Checks title, ID and link in that order and stops at the first blank one, showing a
        /// message and moving focus to that box. Whitespace-only input counts as blank for all
        /// three; returns true only when all are filled.
        /// </summary>
        private bool popupDataVal()
        {
            if (this.nameBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Study title cannot be empty.");
                this.nameBox.Focus();
                return false;
            }
            if (string.IsNullOrWhiteSpace(this.descriptionBox.Text))
            {
                MessageDialog.ShowInformation("The study need an ID to set its HTML name.");
                this.descriptionBox.Focus();
                return false;
            }
            if (this.pathBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Study link cannot be empty.");
                this.pathBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing is built until validation passes. The XML goes to the parent dialog instead of
        /// being signalled through DialogResult, and the window closes through Close.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!popupDataVal())
                {
                    return;
                }

                XMLPropertyWriter updated = new XMLPropertyWriter();
                // Text values are stored trimmed; each checklist is stored as the joined AttName
                // values of its checked rows.
                updated.AddProperty(RString.ENTRY_NAME, this.nameBox.Text.Trim());
                updated.AddProperty(RString.ENTRY_ID, this.descriptionBox.Text.Trim());
                updated.AddProperty(RString.XML_STUDY_INDEXHTM, this.folderBox.Text.Trim());
                updated.AddProperty(RString.XML_STUDY_DOCREF, this.pathBox.Text.Trim());
                updated.AddProperty(RString.XML_STUDY_VIDEOS, populateCheckListValues(attsCache.GetSecondaryEntries()));
                updated.AddProperty(RString.XML_STUDY_INTERACTIONS, populateCheckListValues(attsCache.GetTertiaryEntries()));
                updated.AddProperty(RString.XML_STUDY_COMPANIONS, populateCheckListValues(attsCache.GetExtraEntries()));
                updated.AddProperty(RString.XML_STUDY_ACCESSIBILITY, populateCheckListValues(attsCache.GetPrimaryEntries()));

                parent.SetStudyPath(updated.GetXMLString());

                this.Close();
            }
            finally
            {
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; nothing is sent to the
            // parent.
            DialogResult = false;
        }
        private void window_loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch {

            }
        }

        /// <summary>
        /// Each checkbox handler recounts only the checklist behind its own combo and refreshes
        /// that combo's summary text.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetPrimaryEntries(), firstOptionCombo);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetPrimaryEntries(), firstOptionCombo);
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetSecondaryEntries(), secondOptionCombo);
        }

        private void CheckBox_Checked_2(object sender, RoutedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetExtraEntries(), thirdOptionCombo);
        }

        private void CheckBox_Checked_3(object sender, RoutedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetTertiaryEntries(), fourthOptionCombo);
        }

        private void cboAtts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.getSelectedCount(attsCache.GetPrimaryEntries(), firstOptionCombo);
        }

        /// <summary>
        /// The folder box mirrors the trimmed name, overwriting any folder typed before. The link
        /// is rebuilt here, and the folder box's own change handler may rebuild it too.
        /// </summary>
        private void name_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            folderBox.Text = nameBox.Text.Trim();
            UpdateStudyLink();
        }

        /// <summary>
        /// Each checked row appends ", " plus its AttName, then commas are trimmed from both ends.
        /// For checked A and B this builds ", A" and then ", A, B", which trims to " A, B" with the
        /// leading space kept; with nothing checked the result is empty.
        /// </summary>
        private string populateCheckListValues(System.Collections.ObjectModel.ObservableCollection<AttributeRow> strVals)
        {
            string checkOption = string.Empty;
            for (int x = 0; x < strVals.Count; x++)
            {
                AttributeRow t = strVals[x];
                if (t.IsSelected)
                {
                    checkOption = checkOption.Trim() + ", " + t.AttName;
                }
            }
            checkOption = checkOption.Trim(new char[] { ',' });
            return checkOption;
        }

        /// <summary>
        /// Typing in the folder box rebuilds the link straight away.
        /// </summary>
        private void folderBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateStudyLink();
        }
    }
}
