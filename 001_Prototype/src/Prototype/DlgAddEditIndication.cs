/*
 * Adds or edits a MemberProduct: a name plus a chosen subset of the catalog's PFMember entries.
 * FormLoad splits the catalog members between two observable collections bound to the Assigned and
 * Available list boxes. The transfer handlers move members between them, and btnUpdate_Click works
 * out again which transfer buttons are enabled after every change. On save, the name and the
 * selected identifiers go out as one Edit request; only a successful response closes the dialog,
 * and SetupResponse then writes the returned values back into the catalog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class DlgAddEditIndication : Window
    {
        MemberProduct data = null;
        AdmProdManagement mgmt = null;

        /// <summary>
        /// Working copies of the two sides. Between them they hold each catalog member once, and
        /// every handler that changes them rebuilds them in catalog order.
        /// </summary>
        ObservableCollection<PFMember> availList = null;
        ObservableCollection<PFMember> selectList = null;

        public DlgAddEditIndication(AdmProdManagement pmgmt, MemberProduct pdata)
        {
            InitializeComponent();
            this.Owner = pmgmt;
            this.ResizeMode = ResizeMode.NoResize;
            this.data = pdata;
            this.mgmt = pmgmt;

            this.availList = new ObservableCollection<PFMember>();
            this.selectList = new ObservableCollection<PFMember>();

            if (this.data == null) this.Title = StringTable.GetString(-20669209);
            else { this.Title = StringTable.GetString(-20669220); }

            FormLoad();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The finally block restores the cursor and the button on every path: the early return on
        /// invalid input, a failed response, and an exception from SendRequest. A failed response
        /// leaves the dialog open for another try.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                if (!ValidateData()) return;

                RequestGenerator request = GetRequest();

                ServiceRequestHandler client = new ServiceRequestHandler();
                ResponseReader response = client.SendRequest(request, true);

                if (response.IsSuccess)
                {
                    SetupResponse(response);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                this.SaveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// A new record sends an empty identifier and one action value; an edit sends the existing
        /// identifier and another. Each selected member becomes an entry keyed by a prefix plus its
        /// zero-based index, followed by the count. For example, two members give prefix0 and
        /// prefix1 and a count of 2.
        /// </summary>
        private RequestGenerator GetRequest()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.SOM_Module, PrototypeAction.Edit, StringTable.GetString(-20669238));

            if (this.data == null)
            {
                request.AddItem(StringTable.GetString(-20669140), string.Empty);
                request.AddItem(StringTable.GetString(-20675432), StringTable.GetString(-20649621));
            }
            else
            {
                request.AddItem(StringTable.GetString(-20669140), this.data.GetIdentifier());
                request.AddItem(StringTable.GetString(-20675432), StringTable.GetString(-20675443));
            }

            request.AddItem(StringTable.GetString(-20669167), this.NameTextBox.Text.Trim());

            for (int i = 0; i < this.selectList.Count; i++)
            {
                PFMember item = this.selectList[i];
                request.AddItem(StringTable.GetString(-20669184) + i.ToString(), item.GetIdentifier());
            }

            request.AddItem(StringTable.GetString(-20669065), this.selectList.Count.ToString()); 
            return request;
        }

        /// <summary>
        /// Nothing changes locally when no records were affected, though btnSave_Click still closes
        /// the dialog. int.Parse throws if the count attribute is not an integer.
        /// </summary>
        private void SetupResponse(ResponseReader response)
        {
            if (response.RecordsAffected <= 0) return;

            string name = response.GetAttributeValue(StringTable.GetString(-20669167));
            string tmp = string.Empty;
            int count = int.Parse(response.GetAttributeValue(StringTable.GetString(-20669065)));

            // Joins the returned identifiers, each preceded by the delimiter. The Trim then strips
            // '|' characters and spaces from both ends, and a non-empty result is bracketed by the
            // delimiter again, so an empty selection is stored as an empty string.
            for (int i = 0; i < count; i++)
            {
                string ic = response.GetAttributeValue(StringTable.GetString(-20669184) + i.ToString());
                tmp = tmp + StringTable.GetString(-20654842) + ic;
            }

            tmp = tmp.Trim(new char[] { '|' }).Trim();
            if (tmp.Length > 0) tmp = StringTable.GetString(-20654842) + tmp + StringTable.GetString(-20654842);

            // A new product takes the identifier the server assigned, while an edit updates the
            // existing object in place.
            if (this.data == null)
            {
                string indId = response.GetAttributeValue(StringTable.GetString(-20675367));
                MemberProduct obj = new MemberProduct(indId, name, tmp, this.mgmt.Catalog);
                this.mgmt.Catalog.GetProducts().Add(obj);
            }
            else
            {
                this.data.Name = name;
                this.data.SetProdList(tmp);
            }
        }

        #region :: Functions ::
        private bool ValidateData()
        {
            bool blValid = false;

            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20670382));
                this.NameTextBox.Focus();
            }
            else blValid = true;
            return blValid;
        }

        private void FormLoad()
        {
            this.AddAllButton.IsEnabled = false;
            this.RemoveAllButton.IsEnabled = false;
            this.RemoveSelectedButton.IsEnabled = false;
            this.AddSelectedButton.IsEnabled = false;

            ObservableCollection<PFMember> indication = this.mgmt.Catalog.GetMembers();

            string dataIndication = string.Empty;
            // The stored list may separate identifiers with ',' or ';'. These become '|', the ends
            // are trimmed, and the whole list is bracketed by the delimiter so every identifier is
            // enclosed on both sides.
            if (this.data != null)
            {
                dataIndication = this.data.GetProdList();
                dataIndication = dataIndication.Replace(',', '|');
                dataIndication = dataIndication.Replace(';', '|');
                dataIndication = dataIndication.Trim(new char[] { '|' });
                dataIndication = StringTable.GetString(-20654842) + dataIndication.Trim() + StringTable.GetString(-20654842);
                this.NameTextBox.Text = this.data.Name;  
            }

            for (int i = 0; i < indication.Count; i++)
            {
                PFMember obj = indication[i];
                // The identifier is lowercased and trimmed before matching, as the stored list is
                // lowercased by SetProdList.
                string text = obj.GetIdentifier().ToLower().Trim();
                string texTemp = StringTable.GetString(-20654842) + text + StringTable.GetString(-20654842);
                // Matching the enclosed identifier stops one identifier from matching inside a
                // longer one, such as 1 inside 12. In add mode every member starts as available.
                if (this.data == null) { this.availList.Add(obj); }
                else if (dataIndication.Contains(texTemp)) { this.selectList.Add(obj); }
                else { this.availList.Add(obj); }
            }

            this.AssignedListBox.ItemsSource = this.selectList;
            this.AssignedListBox.DisplayMemberPath = StringTable.GetString(-20654439);

            this.AvailableListBox.ItemsSource = this.availList;
            this.AvailableListBox.DisplayMemberPath = StringTable.GetString(-20654439);

            // Called directly to set the initial button state; the null arguments are not used.
            btnUpdate_Click(null, null);
        }
        #endregion

        #region :: Events ::
        private void lbxAssign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnUpdate_Click(null, null);
        }

        private void lbxAvailable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnUpdate_Click(null, null);
        }

        /// <summary>
        /// Recomputes all four transfer buttons. The all-buttons depend on what the lists contain,
        /// and the selected-buttons depend on the current list box selection.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.AddAllButton.IsEnabled = false;
            this.RemoveAllButton.IsEnabled = false;
            this.RemoveSelectedButton.IsEnabled = false;
            this.AddSelectedButton.IsEnabled = false;

            if (this.selectList.Count > 0) { this.RemoveAllButton.IsEnabled = true; }
            if (this.availList.Count > 0) { this.AddAllButton.IsEnabled = true; }

            if (this.AssignedListBox.SelectedItems.Count > 0) { this.RemoveSelectedButton.IsEnabled = true; }
            if (this.AvailableListBox.SelectedItems.Count > 0) { this.AddSelectedButton.IsEnabled = true; }
        }

        /// <summary>
        /// Rebuilds from the catalog rather than moving items, so the list comes back in catalog
        /// order; Assign all works the same way.
        /// </summary>
        private void btnRelaseAll_Click(object sender, RoutedEventArgs e)
        {
            this.availList.Clear();
            ObservableCollection<PFMember> indication = this.mgmt.Catalog.GetMembers();
            for (int i = 0; i < indication.Count; i++)
            {
                PFMember obj = indication[i]; 
                this.availList.Add(obj);
            }
            this.selectList.Clear();
            btnUpdate_Click(null, null);
        }

        private void btnAssignAll_Click(object sender, RoutedEventArgs e)
        {
            this.selectList.Clear();
            ObservableCollection<PFMember> indication = this.mgmt.Catalog.GetMembers();
            for (int i = 0; i < indication.Count; i++)
            {
                PFMember obj = indication[i];
                this.selectList.Add(obj);
            }
            this.availList.Clear();
            btnUpdate_Click(null, null);
        }

        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (this.AssignedListBox.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20651484));
                this.AssignedListBox.Focus();
                return;
            }

            // SelectedItems is copied before anything is removed, because removing items from the
            // bound collection changes the list box selection while it is being read.
            List<PFMember> list = new List<PFMember>();
            for (int i = 0; i < this.AssignedListBox.SelectedItems.Count; i++)
            {
                PFMember obj = (PFMember)this.AssignedListBox.SelectedItems[i];
                list.Add(obj);
            }

            for (int i = 0; i < list.Count; i++)
            {
                PFMember obj = list[i];
                this.selectList.Remove(obj);
            }

            // The moved members are merged with the remaining available ones, and availList is
            // rebuilt by walking the catalog. With catalog A,B,C, assigned A,C and available B,
            // moving C gives assigned A and available B,C.
            for (int i = 0; i < this.availList.Count; i++)
            {
                PFMember obj = this.availList[i];
                list.Add(obj);
            }

            this.availList.Clear();

            ObservableCollection<PFMember> full = this.mgmt.Catalog.GetMembers();
            for (int i = 0; i < full.Count; i++)
            {
                PFMember obj = full[i];
                if (list.Contains(obj)) { this.availList.Add(obj); }
            }

            btnUpdate_Click(null, null);
        }

        /// <summary>
        /// Mirrors btnMoveDown_Click in the other direction, from Available to Assigned, with the
        /// same copy-then-rebuild steps, so selectList also stays in catalog order.
        /// </summary>
        private void btnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            if (this.AvailableListBox.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20651484));
                this.AvailableListBox.Focus();
                return;
            }

            List<PFMember> list = new List<PFMember>();
            for (int i = 0; i < this.AvailableListBox.SelectedItems.Count; i++)
            {
                PFMember obj = (PFMember)this.AvailableListBox.SelectedItems[i];
                list.Add(obj);
            }

            for (int i = 0; i < list.Count; i++)
            {
                PFMember obj = list[i];
                this.availList.Remove(obj);
            }

            for (int i = 0; i < this.selectList.Count; i++)
            {
                PFMember obj = this.selectList[i];
                list.Add(obj);
            }

            this.selectList.Clear();
            ObservableCollection<PFMember> full = this.mgmt.Catalog.GetMembers();
            for (int i = 0; i < full.Count; i++)
            {
                PFMember obj = full[i];
                if (list.Contains(obj)) { this.selectList.Add(obj); }
            }

            btnUpdate_Click(null, null);
        }
        #endregion
    }
}
