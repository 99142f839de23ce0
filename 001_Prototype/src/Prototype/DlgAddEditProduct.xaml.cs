/*
 * Lets the user create or edit a product by typing a name and moving catalog items between an
 * available list and an assigned list, then saving the result through a service request. The
 * constructor stores the product being edited (null means add), and Init splits the owner's
 * catalog items between the two collections and binds them to the two list boxes. Each move
 * handler changes the collections and then calls OnSelectionChanged to refresh the four move
 * buttons. Saving checks the name, sends a request built from the assigned items, and on success
 * copies the server's reply into the owner's catalog before closing.
 */
namespace Prototype
{
    using Business.Model.Lib;
    using Business.Model.Logger;
    using Business.Model.Transport;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DlgAddEditProduct.xaml
    /// </summary>
    public sealed partial class DlgAddEditProduct
    {
        /// <summary>
        /// Null when the dialog adds a new product; every add/edit branch in this class tests this
        /// field.
        /// </summary>
        private PFMember editedProduct = null;
        private AdmProdManagement management = null;
        /// <summary>
        /// Both collections are bound to the list boxes in Init, and Init places each catalog item
        /// in exactly one of them.
        /// </summary>
        private ObservableCollection<NamedItem> availableItems = null;
        private ObservableCollection<NamedItem> assignedItems = null;

        public DlgAddEditProduct(AdmProdManagement owner, PFMember value)
        {
            this.InitializeComponent();
            this.Owner = owner;
            this.ResizeMode = ResizeMode.NoResize;

            this.editedProduct = value;
            this.management = owner;

            // Both collections must exist before Init fills them and binds the list boxes to them.
            this.availableItems = new ObservableCollection<NamedItem>();
            this.assignedItems = new ObservableCollection<NamedItem>();
            if (this.editedProduct == null)
            {
                this.Title = ConstantValue.ADD_TITLE;
            }
            else
            {
                this.Title = ConstantValue.EDIT_TITLE;
            }

            // Init reads editedProduct and management, so it has to run after those fields are
            // assigned above.
            this.Init();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnSaveCloseClick(object sender, RoutedEventArgs e)
        {
            // The button stays disabled and the busy cursor stays on while the request runs; the
            // finally block restores both on every exit, including failed validation and an
            // unsuccessful response.
            this.SaveButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            try
            {
                if (!this.ValidateInput())
                {
                    return;
                }

                RequestGenerator VarRequest = this.BuildRequest();

                //Communicate
                ServiceRequestHandler VarHandler = new ServiceRequestHandler();
                ResponseReader VarResponse = VarHandler.SendRequest(VarRequest, true);

                // On an unsuccessful response the dialog stays open with the user's input intact,
                // so the user can retry or cancel.
                if (VarResponse.IsSuccess)
                {
                    this.ApplyResponse(VarResponse);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                this.SaveButton.IsEnabled = true;
            }
        }

        private RequestGenerator BuildRequest()
        {
            // The id is empty for an add and the product's identifier for an edit. Each assigned
            // item is then sent under the prefix plus its index, followed by the count. For
            // example, assigned values "a" and "b" give PREFIX0="a", PREFIX1="b" and COUNT="2",
            // and ApplyResponse reads the same keys back.
            RequestGenerator response = new RequestGenerator(PrototypeModules.ADM, PrototypeAction.SAVE, ConstantValue.MODULE_NAME_REG_PRODUCT);

            if (this.editedProduct == null)
            {
                response.AddItem(ConstantValue.ACTION_ITEM_PROD_ID, string.Empty);
                response.AddItem(ConstantValue.ACTION_ITEM_ADD_EDIT, ConstantValue.ADD_STATE);
            }
            else
            {
                response.AddItem(ConstantValue.ACTION_ITEM_PROD_ID, this.editedProduct.GetIdentifier());
                response.AddItem(ConstantValue.ACTION_ITEM_ADD_EDIT, ConstantValue.EDIT_STATE);
            }

            response.AddItem(ConstantValue.ACTION_ITEM_NAME, this.NameTextBox.Text.Trim());
            for (int i = 0; i < this.assignedItems.Count; i++)
            {
                NamedItem value = this.assignedItems[i];
                response.AddItem(ConstantValue.ACTION_ITEM_VENDOR_PREFIX + i.ToString(), value.GetValue());
            }
            response.AddItem(ConstantValue.ACTION_ITEM_VENDOR_COUNT, this.assignedItems.Count.ToString());
            
            return response;
        }

        private void ApplyResponse(ResponseReader response)
        {
            // When no records were affected, the catalog is left as it was, although the caller
            // still closes the dialog.
            if (response.RecordsAffected <= 0)
            {
                return;
            }

            string name = response.GetAttributeValue(ConstantValue.ACTION_ITEM_NAME);
            string product = string.Empty;

            // The returned count must be integer text; int.Parse throws on anything else.
            int total = int.Parse(response.GetAttributeValue(ConstantValue.ACTION_ITEM_VENDOR_COUNT));
            // Each returned value is appended after a comma, so the values "a" and "b" build
            // ",a,b". A count of zero leaves the string empty, and the wrapping below is skipped.
            for (int x = 0; x < total; x++)
            {
                string vendor = response.GetAttributeValue(ConstantValue.ACTION_ITEM_VENDOR_PREFIX + x.ToString());
                product = product + "," + vendor;
            }

            product = product.Trim(new char[] { '|' }).Trim();
            if (product.Length > 0)
            {
                product = "," + product + ",";
            }

            if (this.editedProduct == null)
            {
                // For an add, the new identifier comes from the response under a key taken from
                // the string table.
                string prodId = response.GetAttributeValue(StringTable.GetString(-20675367));
                PFMember tp = new PFMember(prodId, name, product, this.management.Catalog);
                this.management.Catalog.GetMembers().Add(tp);
                // MemberNames is keyed by the lowercased identifier and maps it to the display
                // name.
                this.management.Catalog.MemberNames.Add(tp.GetIdentifier().ToLower(), tp.Name);
            }
            else
            {
                this.editedProduct.Name = name;
                this.editedProduct.SetProdList(product);
                // The existing entry is removed before the add, so the key ends up mapped to the
                // new name instead of clashing with the old entry.
                string key = this.editedProduct.GetIdentifier().ToLower().Trim();
                if (this.management.Catalog.MemberNames.ContainsKey(key))
                {
                    this.management.Catalog.MemberNames.Remove(key);
                }
                this.management.Catalog.MemberNames.Add(key, name);
            }
        }

        /// <summary>
        /// The only rule is a non-empty trimmed name; on failure it shows a message and puts focus
        /// back in the name box.
        /// </summary>
        private bool ValidateInput()
        {
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_VENDOR_ADD);
                this.NameTextBox.Focus();
                return false;
            }
            return true;
        }

        private void Init()
        {
            // All move buttons start disabled; the OnSelectionChanged call at the end of Init
            // enables those that apply.
            this.AddAllButton.IsEnabled = false;
            this.RemoveSelectedButton.IsEnabled = false;
            this.RemoveAllButton.IsEnabled = false;
            this.AddSelectedButton.IsEnabled = false;

            ObservableCollection<NamedItem> lst_all = this.management.Catalog.GetNamedItems();
            
            string cur_prod_list = string.Empty;
            if (this.editedProduct != null)
            {
                // Commas and semicolons in the stored list become '|', outer pipes are trimmed,
                // and the result is wrapped in CHAR_COMMA, the same way compare_value wraps each
                // catalog key, so membership becomes a substring test.
                cur_prod_list = this.editedProduct.GetProdList();
                cur_prod_list = cur_prod_list.Replace(',', '|');
                cur_prod_list = cur_prod_list.Replace(';', '|');
                cur_prod_list = cur_prod_list.Trim(new char[] { '|' });
                cur_prod_list = ConstantValue.CHAR_COMMA + cur_prod_list.Trim() + ConstantValue.CHAR_COMMA;
                this.NameTextBox.Text = this.editedProduct.Name;
            }

            // When adding, every catalog item goes to the available list. When editing, items
            // whose wrapped, lowercased value occurs in the stored list go to the assigned list
            // and the rest go to the available list.
            for (int y = 0; y < lst_all.Count; y++)
            {
                NamedItem dr = lst_all[y];
                string compare_key = dr.GetValue().ToLower().Trim();
                string compare_value = ConstantValue.CHAR_COMMA + compare_key + ConstantValue.CHAR_COMMA;
                if (this.editedProduct == null)
                {
                    this.availableItems.Add(dr);
                }
                else
                {
                    if (cur_prod_list.Contains(compare_value))
                    {
                        this.assignedItems.Add(dr);
                    }
                    else
                    {
                        this.availableItems.Add(dr);
                    }
                }
            }

            this.AssignedList.ItemsSource = this.assignedItems;
            // Both lists show the COLUMN_NAME member of each NamedItem.
            this.AssignedList.DisplayMemberPath = ConstantValue.COLUMN_NAME;
            this.AvailableList.ItemsSource = this.availableItems;
            this.AvailableList.DisplayMemberPath = ConstantValue.COLUMN_NAME;

            this.OnSelectionChanged();
        }

        private void OnAvailableSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OnSelectionChanged();
        }

        private void OnSelectedItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OnSelectionChanged();
        }

        /// <summary>
        /// Button state is rebuilt from scratch each time. The two all-buttons depend on whether
        /// their collection has items, and the two selected-buttons depend on the current
        /// selection. Every handler that changes the lists calls this.
        /// </summary>
        private void OnSelectionChanged()
        {
            this.AddAllButton.IsEnabled = false;
            this.RemoveAllButton.IsEnabled = false;
            this.RemoveSelectedButton.IsEnabled = false;
            this.AddSelectedButton.IsEnabled = false;

            if (this.assignedItems.Count > 0)
            {
                this.RemoveAllButton.IsEnabled = true;
            }
            if (this.availableItems.Count > 0)
            {
                this.AddAllButton.IsEnabled = true;
            }
            if (this.AssignedList.SelectedItems.Count > 0)
            {
                this.RemoveSelectedButton.IsEnabled = true;
            }
            if (this.AvailableList.SelectedItems.Count > 0)
            {
                this.AddSelectedButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Puts every catalog item into the assigned list and empties the available list, whatever
        /// is selected.
        /// </summary>
        private void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            this.assignedItems.Clear();

            ObservableCollection<NamedItem> lst_all = this.management.Catalog.GetNamedItems();
            for (int y = 0; y < lst_all.Count; y++)
            {
                NamedItem dr = lst_all[y];
                this.assignedItems.Add(dr);
            }

            this.availableItems.Clear();
            this.OnSelectionChanged();
        }

        /// <summary>
        /// The reverse of OnMoveUpClick: every catalog item goes to the available list and the
        /// assigned list is emptied.
        /// </summary>
        private void OnMoveDnClick(object sender, RoutedEventArgs e)
        {
            this.availableItems.Clear();

            ObservableCollection<NamedItem> lst_all = this.management.Catalog.GetNamedItems();
            for (int y = 0; y < lst_all.Count; y++)
            {
                NamedItem dr = lst_all[y];
                this.availableItems.Add(dr);
            }

            this.assignedItems.Clear();
            this.OnSelectionChanged();
        }

        /// <summary>
        /// Selected items are copied out first because removing items from the bound collection
        /// also drops them from SelectedItems during iteration.
        /// </summary>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            if (this.AvailableList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_SELECT);
                this.AvailableList.Focus();
                return;
            }

            List<NamedItem> lstValueAll = new List<NamedItem>();
            for (int x = 0; x < this.AvailableList.SelectedItems.Count; x++)
            {
                NamedItem dr = (NamedItem)this.AvailableList.SelectedItems[x];
                lstValueAll.Add(dr);
            }

            for (int i = 0; i < lstValueAll.Count; i++)
            {
                NamedItem dr = lstValueAll[i];
                this.availableItems.Remove(dr);
            }

            // The current assigned items join the moved ones, and the assigned list is rebuilt by
            // walking the catalog, so it keeps catalog order. For example, with catalog [A,B,C]
            // and assigned [C], moving A gives assigned [A,C].
            for (int i = 0; i < this.assignedItems.Count; i++)
            {
                NamedItem dr = this.assignedItems[i];
                lstValueAll.Add(dr);
            }

            this.assignedItems.Clear();

            ObservableCollection<NamedItem> lst_all = this.management.Catalog.GetNamedItems();
            for (int y = 0; y < lst_all.Count; y++)
            {
                NamedItem dr = lst_all[y];
                if (lstValueAll.Contains(dr))
                {
                    this.assignedItems.Add(dr);
                }
            }

            this.OnSelectionChanged();
        }

        /// <summary>
        /// Mirrors OnAddClick: the selected assigned items move back, and the available list is
        /// rebuilt in catalog order.
        /// </summary>
        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            if (this.AssignedList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_SELECT);
                this.AssignedList.Focus();
                return;
            }

            List<NamedItem> lstValueAll = new List<NamedItem>();
            for (int x = 0; x < this.AssignedList.SelectedItems.Count; x++)
            {
                NamedItem dr = (NamedItem)this.AssignedList.SelectedItems[x];
                lstValueAll.Add(dr);
            }

            for (int i = 0; i < lstValueAll.Count; i++)
            {
                NamedItem dr = lstValueAll[i];
                this.assignedItems.Remove(dr);
            }

            for (int i = 0; i < this.availableItems.Count; i++)
            {
                NamedItem dr = this.availableItems[i];
                lstValueAll.Add(dr);
            }

            this.availableItems.Clear();

            ObservableCollection<NamedItem> lst_all = this.management.Catalog.GetNamedItems();
            for (int y = 0; y < lst_all.Count; y++)
            {
                NamedItem dr = lst_all[y];
                if (lstValueAll.Contains(dr))
                {
                    this.availableItems.Add(dr);
                }
            }

            this.OnSelectionChanged();
        }
    }
}
