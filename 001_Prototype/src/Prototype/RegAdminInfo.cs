/*
 * Shows a submission's regional administrative entries from its XML in a grid, with columns built
 * from the attribute names found. The user can narrow the rows by the value of the first column.
 * The constructor prepares the filter list with a leading blank entry and loads every matching
 * node once into _dataList. The filter button then rebuilds _bindingList, the grid's source, from
 * that list without reading the XML again. Both lists hold the same MdAdminInfo objects.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml;
using Prototype.Business.Model.Entity;


namespace Prototype
{
    /// <summary>
    /// Interaction logic for RegAdminInfo.xaml
    /// </summary>
    public sealed partial class RegAdminInfo : Window
    {
        
        #region [ FIELDS ]

        private XmlDocument _xmlDoc                                         = null;
        private ObservableCollection<LookupItem> _fieldList                 = null; 
        /// <summary>
        /// DataGrid binding list
        /// </summary>
        private ObservableCollection<MdAdminInfo> _bindingList              = null;
        /// <summary>
        /// Every row read from the XML; _bindingList holds the subset currently shown.
        /// </summary>
        private List<MdAdminInfo> _dataList                                 = null;
        MdLinkedSubmission _submission                                      = null;

        #endregion

        #region [ CONSTRUCTOR AND INITIALIZATION ]

        public RegAdminInfo( Window parentWindow, 
                             ObservableCollection<LookupItem> fieldList, 
                             XmlDocument xmlDoc,
                             MdLinkedSubmission submission)
        {
            InitializeComponent();

            Title = ESTRCommon.REG_ADMIN + submission.AppName + " / " + submission.AppNumber;

            Owner = parentWindow;
            _xmlDoc = xmlDoc;
            // A new collection is built with a blank entry first, followed by the caller's items
            // in order, so the caller's collection is not changed.
            _fieldList = AddBlankItem(fieldList);
            _submission = submission;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.ItemComboBox.ItemsSource = _fieldList;
            this.ItemComboBox.DisplayMemberPath = @"Text";

            _bindingList = new ObservableCollection<MdAdminInfo>();
            _dataList = new List<MdAdminInfo>();

            LoadFieldDataWithoutFiltering();
        }

        private ObservableCollection<LookupItem> AddBlankItem(ObservableCollection<LookupItem> list)
        {
            ObservableCollection<LookupItem> newList = new ObservableCollection<LookupItem>();

            LookupItem blankItem        = new LookupItem();
            blankItem.Text              = String.Empty;
            newList.Add(blankItem);

            for (int i = 0; i < list.Count; i++)
            {
                LookupItem item         = list[i];
                newList.Add(item);
            }

            return newList;
        }

        #endregion

        #region [ EVENT HANDLING ]

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Event handler for the filter button
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            LoadFieldDataWithFiltering();
        }

        #endregion

        #region [ MAIN FUNCTIONS ]

        /// <summary>
        /// Load data
        /// </summary>
        private void LoadFieldDataWithoutFiltering()
        {
            _bindingList.Clear();
            _dataList.Clear();

            XmlNode systemRoot          = XMLQuery.GetSingleChild(this._xmlDoc.DocumentElement, ESTRXML.SYSTEM_ROOT);
            XmlNodeList nodes           = systemRoot.ChildNodes;

            // For an eCTD submission the nodes come from an XPath query over the whole document
            // instead of the children of the system root node.
            if (TextOption.TextEquals(_submission.RegCode, ESTRCommon.SeqNode_eCTD) == true)
            {
                nodes                   = this._xmlDoc.SelectNodes(ESTRXML.CTD_APPLICATION_REGIONAL_INFORMATION);
            }

            List<string> attrKeys       = new List<string>();
            Dictionary<string, string> attrKeyMaps = new Dictionary<string, string>();

            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node            = nodes[i];
                // Only nodes whose names equal one of these two constants become rows; all other
                // nodes are skipped.
                if(TextOption.TextEquals(node.Name, XML_NODE_NAME.REGIONAL_ADMINISTRATIVE_INFO) == false &&
                    TextOption.TextEquals(node.Name, ESTRXML.CTD_APPLICATION_REGIONAL_INFORMATION) == false)
                {
                    continue;
                }

                MdAdminInfo regAdminInfo    = new MdAdminInfo();

                for (int j = 0; j < node.Attributes.Count; j++)
                {
                    string key              = node.Attributes[j].Name;
                    string keyTrim          = key.ToLower().Trim();
                    
                    // Each distinct attribute name, lowercased and trimmed, gets a generic key in
                    // first-seen order across all nodes. If the first node has Region-Code and
                    // Link, they become field1 and field2, and a name met only on a later node
                    // becomes field3. A node without some attribute gets no SetValue call for that
                    // key.
                    if(attrKeyMaps.ContainsKey(keyTrim) == false)
                    {
                        attrKeys.Add(keyTrim);
                        attrKeyMaps.Add(keyTrim, "field" + attrKeys.Count.ToString());
                    }

                    string trueKey          = attrKeyMaps[keyTrim];
                    string value            = node.Attributes[j].Value.Trim();
                    regAdminInfo.SetValue(trueKey, value);
                }
                _bindingList.Add(regAdminInfo);
                _dataList.Add(regAdminInfo);
            }

            // Columns are built only when the grid has none, one per key in first-seen order, so
            // the first column is field1, the value the filter compares.
            if (this.AdminGrid.Columns.Count <= 0)
            {
                // create columns
                this.AdminGrid.Columns.Clear();
                for (int i = 0; i < attrKeys.Count; i++)
                {
                    string key              = attrKeys[i];
                    string keyTrue          = attrKeyMaps[key];

                    DataGridTextColumn col  = new DataGridTextColumn();
                    // The header is the attribute name in upper case, except that the region-code
                    // attribute becomes REGION. The next line checks the result against the link
                    // attribute constant for the SYSTEMFILE header.
                    key = key == ESTRAttribute.ATTR_REGION_CODE ? "REGION" : key.ToUpper();
                    key = key == ESTRAttribute.ATTR_LINK_STF ? "SYSTEMFILE" : key.ToUpper();

                    col.Header              = key;
                    
                    // Capitalising the key turns field2 into Field2, the form of the MdAdminInfo
                    // property name also used as Field1 by the filter.
                    col.Binding             = new Binding(keyTrue.Replace('f', 'F'));
                    this.AdminGrid.Columns.Add(col);
                }
            }

            this.AdminGrid.ItemsSource          = this._bindingList;
        }

        /// <summary>
        /// Load data
        /// </summary>
        private void LoadFieldDataWithFiltering()
        {
            LookupItem selItem          = (LookupItem)this.ItemComboBox.SelectedItem;

            string input                = null;
            // Filtering is on only when an item is selected and its extra text is not empty;
            // otherwise input stays null and every row is shown. The value compared is the item's
            // Text, not its extra text.
            bool filter                 = selItem != null && TextOption.IsEmpty(selItem.GetExtraText()) == false;

            if (filter == true)
            {
                input                   = selItem.Text;
            }

            this._bindingList.Clear();
            for (int i = 0; i < _dataList.Count; i++)
            {
                // apply filter
                MdAdminInfo regAdminInfo    = this._dataList[i];
                string actualText           = regAdminInfo.Field1;
                // A row stays when its Field1 equals the chosen text under TextEquals;
                // _bindingList is observable, so the grid updates without rebinding.
                if( input != null &&
                    TextOption.TextEquals(actualText, input) == false)
                {
                    continue;
                }

                this._bindingList.Add(regAdminInfo);
            }
        }

        #endregion
    }
}
