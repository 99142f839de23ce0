/*
 * Administration window that fetches three XML lists (navigation items, products and indications)
 * from the service in one request, shows each in its own grid, and builds a tree that links them.
 * LoadCatalogData fills the Catalog collections through the three Load methods, then
 * processTemplate reads those same collections to nest products under navigation items and
 * indications under products, matching names from each item's product list. Add and edit go
 * through modal dialogs that receive this window and the selected item. Deletes send a request and
 * drop the item locally only when the service reports affected records. BuildTree separately turns
 * a report XML document into a node tree held in Catalog's report nodes.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using System.Windows.Controls;
using Microsoft.Win32;



using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class AdmProdManagement : Window
    {
       public bool IsBusy = false;
       /// <summary>
       /// Holds every collection the grids and the tree bind to, plus the name dictionaries keyed
       /// by lowercased text; created once in the constructor, then cleared and refilled on each
       /// reload.
       /// </summary>
       internal AddressRuleSet Catalog = null;
       /// <summary>
       /// The cast in the constructor throws if the "dtConverter" resource is missing or of another
       /// type.
       /// </summary>
       CurstomDateTimeConverter _cdt = null;
       public AdmProdManagement()
        {
            // Must run before the Resources lookup below, since the XAML resources and named
            // controls are created here.
            InitializeComponent();
            // Setting Owner ties this window to the main window for stacking and minimising.
            this.Owner = MainWindow.Instance;

            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Catalog has to exist before SetupWindow, which clears it and loads data into it.
            Catalog = new AddressRuleSet();
            _cdt = (CurstomDateTimeConverter)Resources["dtConverter"];
            SetupWindow();
        }
        /// <summary>
        /// Sizes the window from MainWindow.RestoreHeight (for example 900 gives a height of 650),
        /// disables every edit and delete button until a grid selection enables it, and performs
        /// the first data load.
        /// </summary>
        void SetupWindow()
        {
            Catalog.ClearAll();

			this.Width = 600;
            this.Height = MainWindow.RestoreHeight - 250;

            EditIndicationButton.IsEnabled = false;
            DeleteIndicationButton.IsEnabled = false;
            EditProductButton.IsEnabled = false;
            DeleteProductButton.IsEnabled = false;
           
            EditNavigationButton.IsEnabled = false;
            DeleteNavigationButton.IsEnabled = false;
            LoadCatalogData();
        }
        #region refresh all
        /// <summary>
        /// Reloads all three lists with one GetAdmIndProd request. The response carries navigation
        /// XML in Response, product XML in Data1 and indication XML in Data2. All three must be
        /// loaded before processTemplate, which builds the tree from the filled collections.
        /// </summary>
        public void LoadCatalogData()
        {
            this.Cursor = Cursors.AppStarting;
            // Clearing before the request means an unsuccessful response leaves all three lists
            // empty and the tree is not rebuilt.
            Catalog.GetNamedItems().Clear();
            Catalog.GetMembers().Clear();
            Catalog.GetProducts().Clear();
            RequestGenerator rGen = new RequestGenerator(
                PrototypeModules.Administrant, 
                PrototypeAction.GetAdmIndProd,
                "Refresh All From Main ");

            ServiceRequestHandler _ops = new ServiceRequestHandler();
            ResponseReader response = _ops.SendRequest(rGen, true);

            if (response.IsSuccess)
            {
                string xml_1 = response.Response;
                string xml_2 = response.Data1;
                string xml_3 = response.Data2;
                LoadNavigationItems(xml_1);
                LoadProductItems(xml_2);
                LoadIndicationItems(xml_3);
                // processTemplate receives null sender and args here; it reads only the Catalog
                // collections.
                processTemplate(null, null );
            }
            this.Cursor = null;
        }
        /// <summary>
        /// Replaces the navigation list from XML. Each child node of the document element becomes
        /// one NamedItem, and NamedItemNames maps its lowercased, trimmed value to its display
        /// name, so lookups by value ignore case and surrounding spaces.
        /// </summary>
        private void LoadNavigationItems(string xmlPrdtlist)
        {
            Catalog.GetNamedItems().Clear();
            Catalog.NamedItemNames.Clear();

            NavigationGrid.ItemsSource = Catalog.GetNamedItems();

            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching any external DTD or entity the XML
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(xmlPrdtlist);
            XmlNode reader = doc.DocumentElement;

            for (int i = 0; i < reader.ChildNodes.Count; i++)
            {
                XmlNode depNode = reader.ChildNodes[i];

                NamedItem _prdt = new NamedItem(depNode, Catalog);

                Catalog.GetNamedItems().Add(_prdt);
                Catalog.NamedItemNames.Add((_prdt.GetValue()).ToLower().Trim(), _prdt.Name); //save navigation dictionary
            }
        }
        /// <summary>
        /// Same pattern as the navigation load, for products: each child node becomes a PFMember
        /// keyed in MemberNames by its lowercased, trimmed identifier.
        /// </summary>
        private void LoadProductItems(string xmlPkgdlist)
        {
            Catalog.GetMembers().Clear();
            Catalog.MemberNames.Clear();

            ProductGrid.ItemsSource = Catalog.GetMembers();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlPkgdlist);
            XmlNode reader = doc.DocumentElement;

            for (int i = 0; i < reader.ChildNodes.Count; i++)
            {
                XmlNode depNode = reader.ChildNodes[i];

                PFMember _pkd = new PFMember(depNode, Catalog);

                Catalog.GetMembers().Add(_pkd);
                Catalog.MemberNames.Add((_pkd.GetIdentifier()).ToLower().Trim(), _pkd.Name); //save Product dictionarys
            }
        }
        /// <summary>
        /// Same pattern for indications: each child node becomes a MemberProduct keyed in
        /// ProductNames by its lowercased, trimmed identifier.
        /// </summary>
        private void LoadIndicationItems(string xmlIndclist)
        {
            Catalog.GetProducts().Clear();
            Catalog.ProductNames.Clear();

            IndicationGrid.ItemsSource = Catalog.GetProducts();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlIndclist);
            XmlNode reader = doc.DocumentElement;

            for (int i = 0; i < reader.ChildNodes.Count; i++)
            {
                XmlNode depNode = reader.ChildNodes[i];

                MemberProduct _alt = new MemberProduct(depNode, Catalog);

                Catalog.GetProducts().Add(_alt);
                Catalog.ProductNames.Add((_alt.GetIdentifier()).ToLower().Trim(), _alt.Name); //save Indication dictionarys
            }
        }
        #endregion

        #region Product
        /// <summary>
        /// Each of the three refresh handlers reloads all three lists, not only its own grid; the
        /// matching refresh button is disabled while the synchronous reload runs.
        /// </summary>
        private void BtnAddPrdtExist_Click(object sender, RoutedEventArgs e)
        {
            RefreshNavigationButton.IsEnabled = false;
            LoadCatalogData();
            RefreshNavigationButton.IsEnabled = true;
        }

         private void BtnAddPkgExist_Click(object sender, RoutedEventArgs e)
        {
            RefreshProductButton.IsEnabled = false;
            LoadCatalogData();
            RefreshProductButton.IsEnabled = true;
        }

        private void BtnAddIndExist_Click(object sender, RoutedEventArgs e)
        {
            RefreshIndicationButton.IsEnabled = false;
            LoadCatalogData();
            RefreshIndicationButton.IsEnabled = true;
        }

        /// <summary>
        /// Opens the navigation dialog in add mode by passing null as the item; ShowDialog blocks
        /// until the dialog closes.
        /// </summary>
        private void btnAddPrdtExd_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditNavPF addEditWindown = new DlgAddEditNavPF(this, null);
            addEditWindown.ShowDialog();
        }

        /// <summary>
        /// Edit needs a selected row; the dialog receives this window and the selected NamedItem.
        /// </summary>
        private void btnEditPrdtExd_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
            }
            else
            {
                NamedItem _loadObject = (NamedItem)NavigationGrid.SelectedItem;
                DlgAddEditNavPF addEditWindown = new DlgAddEditNavPF(this, _loadObject);
                addEditWindown.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes only after the user confirms a message made of the ConfirmRemove text, the
        /// item's name and a question mark.
        /// </summary>
        private void btnDelPrdtExd_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
                return;
            }

            NamedItem _curQ = (NamedItem)NavigationGrid.SelectedItem;
            string m = MsgSystem.Details.ConfirmRemove + _curQ.Name + "?";

            if (MessageDialog.ConfirmYesNo(m))
            {
                DeleteObject(_curQ);
            }
        }
        #endregion

        #region Pkg
        /// <summary>
        /// Product add and edit mirror the navigation handlers, using DlgAddEditProduct with a
        /// PFMember or null.
        /// </summary>
        private void btnAddPkgExd_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditProduct addEditWindown = new DlgAddEditProduct(this, null);
            addEditWindown.ShowDialog();
        }

        private void btnEditPkgExd_Click(object sender, RoutedEventArgs e)
        {
            if (ProductGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
            }
            else
            {
                PFMember _loadObject = (PFMember)ProductGrid.SelectedItem;
                DlgAddEditProduct addEditWindown = new DlgAddEditProduct(this, _loadObject);
                addEditWindown.ShowDialog();
            }
        }

        private void btnDelPkgExd_Click(object sender, RoutedEventArgs e)
        {
            if (ProductGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
                return;
            }

            PFMember _curQ = (PFMember)ProductGrid.SelectedItem;
            string m = MsgSystem.Details.ConfirmRemove + _curQ.Name + "?";

            if (MessageDialog.ConfirmYesNo(m))
            {
                DeleteObject(_curQ);
            }
        }
        #endregion

        #region Indication
        /// <summary>
        /// Indication add, edit and delete follow the same pattern, using DlgAddEditIndication with
        /// a MemberProduct or null.
        /// </summary>
        private void btnAddIndExd_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditIndication addEditWindown = new DlgAddEditIndication(this, null);
            addEditWindown.ShowDialog();
        }

        private void btnEditIndExd_Click(object sender, RoutedEventArgs e)
        {
            if (IndicationGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
            }
            else
            {
                MemberProduct _loadObject = (MemberProduct)IndicationGrid.SelectedItem;
                DlgAddEditIndication addEditWindown = new DlgAddEditIndication(this, _loadObject);
                addEditWindown.ShowDialog();
            }
        }

        private void btnDelIndExd_Click(object sender, RoutedEventArgs e)
        {
            if (IndicationGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(MsgSystem.Details.NoItemSelSts);
                return;
            }

            MemberProduct _wrt = (MemberProduct)IndicationGrid.SelectedItem;
            string m = MsgSystem.Details.ConfirmRemove + _wrt.Name + "?";

            if (MessageDialog.ConfirmYesNo(m))
            {
                DeleteObject(_wrt);
            }
        }
        #endregion

        
        #region Delete
        /// <summary>
        /// All three DeleteObject overloads send DelExistingProduct with the item's ID. They differ
        /// only in the description text, the ID getter, and which collection and button they touch.
        /// The item leaves the local collection only when the call succeeds and RecordsAffected is
        /// above zero, so a delete that affects zero rows keeps the item in the grid.
        /// </summary>
        private void DeleteObject(MemberProduct _role)
        {
            DeleteIndicationButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            // The finally restores the cursor and re-enables the delete button even if SendRequest
            // throws.
            try
            {
                RequestGenerator rGen = new RequestGenerator(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct,
                    "Delete Exs Indication ");
                rGen.AddItem("ID", _role.GetIdentifier());

                ServiceRequestHandler _ops = new ServiceRequestHandler();
                ResponseReader response = _ops.SendRequest(rGen, true);
                if (response.IsSuccess) 
                {
                    if (response.RecordsAffected > 0)
                        Catalog.GetProducts().Remove(_role);
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteIndicationButton.IsEnabled = true;
            }
        }

        private void DeleteObject(PFMember _role)
        {
            DeleteProductButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                RequestGenerator rGen = new RequestGenerator(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct,
                    "Delete Exs Package ");
                rGen.AddItem("ID", _role.GetIdentifier());
                ServiceRequestHandler _ops = new ServiceRequestHandler();
                ResponseReader response = _ops.SendRequest(rGen, true);
                if (response.IsSuccess)
                {
                    if (response.RecordsAffected > 0)
                        Catalog.GetMembers().Remove(_role);
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteProductButton.IsEnabled = true;
            }
        }

        private void DeleteObject(NamedItem _role)
        {
            DeleteNavigationButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                RequestGenerator rGen = new RequestGenerator(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct,
                    "Delete Existing Product ");
                // Navigation items are identified by GetValue rather than GetIdentifier; this is
                // the same value used as their key in NamedItemNames and in the tree.
                rGen.AddItem("ID", _role.GetValue());
                ServiceRequestHandler _ops = new ServiceRequestHandler();
                ResponseReader response = _ops.SendRequest(rGen, true);
                if (response.IsSuccess)
                {
                    if (response.RecordsAffected > 0)
                        Catalog.GetNamedItems().Remove(_role);
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteNavigationButton.IsEnabled = true;
            }
        }

        #endregion
        #region DataGrid _SelectionChanged

        /// <summary>
        /// Edit and delete are enabled only when exactly one row is selected; zero or several
        /// selected rows leave both buttons disabled. Any exception here is caught and ignored.
        /// </summary>
        private void dgvIndExd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EditIndicationButton.IsEnabled = DeleteIndicationButton.IsEnabled = false;
                if (IndicationGrid.SelectedItems.Count == 1)
                {
                    EditIndicationButton.IsEnabled = DeleteIndicationButton.IsEnabled = true;
                }
            }
            catch
            {

            }
        }
        private void dgvPkgExd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EditProductButton.IsEnabled = DeleteProductButton.IsEnabled = false;
                if (ProductGrid.SelectedItems.Count == 1)
                {
                    EditProductButton.IsEnabled = DeleteProductButton.IsEnabled = true;
                }
            }
            catch
            {

            }
        }

        private void dgvPrdtExd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EditNavigationButton.IsEnabled = DeleteNavigationButton.IsEnabled = false;
                if (NavigationGrid.SelectedItems.Count == 1)
                {
                    EditNavigationButton.IsEnabled = DeleteNavigationButton.IsEnabled = true;
                }
            }
            catch
            {

            }
        }
        #endregion

        #region Process View Template
        /// <summary>
        /// Rebuilds the catalog tree in three passes over the loaded collections. Navigation items
        /// become root nodes. Each product is placed under every root named in its product list,
        /// and each indication under every copy of every product it lists. Names match without
        /// regard to case because both the keys and the lists are lowercased and trimmed; names
        /// with no match are skipped.
        /// </summary>
        private void processTemplate(object sender, RoutedEventArgs e)
        {
            this.LoadTreeButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            Catalog.GetTreeItems().Clear();
            CatalogTree.ItemsSource = Catalog.GetTreeItems();
            // Maps PREFIX_PPM plus the lowercased, trimmed navigation value to that item's root
            // node.
            Dictionary<string, AppCache> idxProdPP = new Dictionary<string, AppCache>();
            // Maps PREFIX_GDE plus a lowercased product identifier to every tree node created for
            // that product; one product can sit under several roots, and indications must attach
            // to each copy.
            Dictionary<string, List<AppCache>> idxTemplate = new Dictionary<string, List<AppCache>>();

             /*---------------process navigation items------------------*/
            for (int _i = 0; _i < Catalog.GetNamedItems().Count; _i++)
            {
                NamedItem _prod = Catalog.GetNamedItems()[_i];
                string _pId = Globals.PREFIX_PPM + _prod.GetValue().ToLower().Trim();
                AppCache _pp = new AppCache(_prod.GetValue(), _prod.Name, Globals.PrdtEx_OBJECT, null);
                Catalog.GetTreeItems().Add(_pp);
                // Dictionary.Add throws ArgumentException if two navigation values are equal after
                // lowercasing and trimming.
                idxProdPP.Add(_pId, _pp);
                _pp.IsExpanded = true;
            } 
            /*---------------process product items-----------------*/
            for (int i = 0; i < Catalog.GetMembers().Count; i++)
            {
                PFMember _depmt = Catalog.GetMembers()[i];
                string _depId = Globals.PREFIX_GDE + _depmt.GetIdentifier().ToLower().Trim();
                // Normalises the product list: for GetProdList "A,B;C" the text becomes "a|b|c"
                // and loses any leading or trailing '|'. It is then wrapped in the StringTable
                // string that is also passed to ParseStringComponentsFromDelimeter as the
                // delimiter, and each resulting piece is looked up as a navigation key.
                String _div = _depmt.GetProdList().ToLower().Trim(); 
                _div = _div.Replace(',', '|');
                _div = _div.Replace(';', '|');
                _div = _div.Trim('|');
                _div = StringTable.GetString(-20654842) + _div.Trim() + StringTable.GetString(-20654842);
                List<string> _names = TextOption.ParseStringComponentsFromDelimeter(_div, StringTable.GetString(-20654842), true);
                for (int n = 0; n < _names.Count; n++)
                {
                    String _dtx = Globals.PREFIX_PPM + _names[n];
                    // A piece that names no navigation item is ignored, so a product whose list
                    // matches nothing never appears in the tree.
                    if (idxProdPP.ContainsKey(_dtx))
                    {
                        AppCache _pdt = idxProdPP[_dtx];
                        // A new node is created for each parent, so a product listed under two
                        // roots appears as two separate nodes.
                        AppCache _d = new AppCache(_depmt.GetIdentifier(), _depmt.Name,    Globals.PkgdEx_OBJECT, null);
                        _pdt.ChildList.Add(_d);
                        _d.IsExpanded = true;
                        List<AppCache> _al;
                        if (idxTemplate.ContainsKey(_depId))
                        {
                            _al = idxTemplate[_depId];
                        }
                        else
                        {
                            _al = new List<AppCache>();
                            idxTemplate.Add(_depId, _al);
                        }
                        _al.Add(_d);
                    }
                }
            }
            /*---------------process indication items-----------------*/
            for (int it = 0; it < Catalog.GetProducts().Count; it++)
            {
                // Indications link to products the same way, but the pieces of their list are
                // matched against PREFIX_GDE keys, which are product identifiers, not navigation
                // values.
                MemberProduct _hazD = Catalog.GetProducts()[it];
                String _div1 = _hazD.GetProdList().ToLower().Trim();
                _div1 = _div1.Replace(',', '|');
                _div1 = _div1.Replace(';', '|');
                _div1 = _div1.Trim('|');
                _div1 = StringTable.GetString(-20654842) + _div1.Trim() + StringTable.GetString(-20654842);
                List<string> _names1 = TextOption.ParseStringComponentsFromDelimeter(_div1, StringTable.GetString(-20654842), true);
                for (int j = 0; j < _names1.Count; j++)
                {
                    String _pkdxx = Globals.PREFIX_GDE + _names1[j];
                    if (idxTemplate.ContainsKey(_pkdxx))
                    {
                        List<AppCache> _pkl = idxTemplate[_pkdxx];
                        for (int k = 0; k < _pkl.Count; k++)
                        {
                            AppCache _ec = _pkl[k];
                            // A fresh node is made for each product copy: if a product is shown
                            // under two roots, an indication listing it gets two nodes. Indication
                            // nodes keep their default expansion state.
                            AppCache _hz = new AppCache(_hazD.GetIdentifier(), _hazD.Name, Globals.IndcEx_OBJECT, null);
                            _ec.ChildList.Add(_hz);
                        }
                    }
                }
            }
            LoadTreeButton.IsEnabled = true;
            this.Cursor = null;
        }
        #endregion 
        
        #region ReportTree Action
        /// <summary>
        /// Expands every tree node; button58 below collapses them all. Both go through BtnEXP_COL.
        /// </summary>
        private void button59_Click(object sender, RoutedEventArgs e)
        {
            BtnEXP_COL(true);
        }

        private void button58_Click(object sender, RoutedEventArgs e)
        {
            BtnEXP_COL(false);

        }
        private void BtnEXP_COL(Boolean _IsExpanded)
        {
            for (int i = 0; i < Catalog.GetTreeItems().Count; i++)
            {
                AppCache _emt = Catalog.GetTreeItems()[i];
                BtnEXP_COL(_emt, _IsExpanded);
            }
        }

        /// <summary>
        /// Sets the flag on the node, then recurses into each child, so the whole subtree follows.
        /// The roots come only from GetTreeItems, so report nodes are not affected.
        /// </summary>
        private void BtnEXP_COL(AppCache _item, Boolean check)
        {
           _item.IsExpanded = check;

            for (int j = 0; j < _item.ChildList.Count; j++)
            {
                AppCache _vit = _item.ChildList[j];
                BtnEXP_COL(_vit, check);
            }
        }
        #endregion

        #region Report Action
        /// <summary>
        /// Turns a report XML string into Catalog's report nodes. Previous nodes are cleared, then
        /// one master node is built from Globals.PM_PID holding the whole document element, and
        /// every child node of the root is added beneath it recursively. The master is expanded
        /// last.
        /// </summary>
        public void BuildTree(string _rxml)
        {
            Catalog.GetReportNodes().Clear();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(_rxml);
            AppCache _master = new AppCache(Globals.PM_PID, Globals.PM_PID, Globals.MASTER_OBJECT, doc.DocumentElement);
            Catalog.GetReportNodes().Add(_master);
            XmlNode pnode = doc.DocumentElement;
            for (int i = 0; i < pnode.ChildNodes.Count; i++)
            {
                XmlNode cnode = pnode.ChildNodes[i];
                addXmlNode(cnode, _master);
            }
            _master.IsExpanded = true;
        }
        /// <summary>
        /// Creates a node from cNode's ID, name and set-type attributes, keeps the XmlNode itself
        /// on it, and attaches it to pdt, or to the top level of the report nodes when pdt is null.
        /// It then recurses into all ChildNodes, which include text and comment nodes, so those
        /// also become tree nodes.
        /// </summary>
        private void addXmlNode(XmlNode cNode, AppCache pdt)
        {
            string _code = XMLQuery.GetAttribute(cNode, "ID");
            string _name = XMLQuery.GetAttribute(cNode, Globals.IndcEx_NAME);
            string _sect = XMLQuery.GetAttribute(cNode, Globals.IndcEx_SET_TYPE);
            AppCache _tm = new AppCache(_code, _name, _sect, cNode);
            if (pdt == null)
            {
                Catalog.GetReportNodes().Add(_tm);
            }
            else
            {
                pdt.ChildList.Add(_tm);
            }

            for (int i = 0; i < cNode.ChildNodes.Count; i++)
            {
                XmlNode _cnd = cNode.ChildNodes[i];
                addXmlNode(_cnd, _tm);
            }
        }
        #endregion

        #region Close Management
        /// <summary>
        /// Each of the four close handlers only calls Close.
        /// </summary>
        private void processCloseAdmin(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void CloseAdmin(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCloseAdmin(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnCloseAdmin2(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
