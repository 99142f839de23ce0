/*
 * Adds or renames a NamedItem in the catalog through the service. The constructor picks add or
 * edit mode by whether pdata is null and prefills the name. btnSave_Click validates, sends one
 * Edit request and, on success, lets SetupResponse update both the catalog's item list and its
 * NamedItemNames lookup before closing.
 */
using System;
using System.Windows;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class DlgAddEditNavPF : Window
    {
        NamedItem data = null;
        AdmProdManagement mgmt = null; 
        public DlgAddEditNavPF(AdmProdManagement pmgmt, NamedItem pdata)
        {
            InitializeComponent();
            this.Owner = pmgmt;
            this.ResizeMode = ResizeMode.NoResize;
            this.data = pdata;
            this.mgmt = pmgmt;

            if (this.data == null) this.Title = StringTable.GetString(-20669024);
            else
            {
                this.Title = StringTable.GetString(-20669031);
                this.NavPfNameTextBox.Text = data.Name;
            }
        }

        #region :: Events ::
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The cursor and the button are restored in finally on every path, and an unsuccessful
        /// response keeps the dialog open.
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

        private RequestGenerator GetRequest()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.SOM_Module, PrototypeAction.Edit, StringTable.GetString(-20668941));

            // An empty identifier and one action value mark a new item, while the existing value
            // and another action value mark an edit.
            if (this.data == null)
            {
                request.AddItem(StringTable.GetString(-20668970), string.Empty);
                request.AddItem(StringTable.GetString(-20675432), StringTable.GetString(-20649621));
            }
            else
            {
                request.AddItem(StringTable.GetString(-20668970), this.data.GetValue());
                request.AddItem(StringTable.GetString(-20675432), StringTable.GetString(-20675443));
            }

            request.AddItem(StringTable.GetString(-20668966), this.NavPfNameTextBox.Text.Trim());

            return request;
        }

        private void SetupResponse(ResponseReader response)
        {
            // A success with no affected records changes nothing locally, yet the dialog still
            // closes.
            if (response.RecordsAffected <= 0) return;

            string name = response.GetAttributeValue(StringTable.GetString(-20668966));

            if (this.data == null)
            {
                string id = response.GetAttributeValue(StringTable.GetString(-20675367));
                NamedItem obj = new NamedItem(id, name, this.mgmt.Catalog);
                this.mgmt.Catalog.GetNamedItems().Add(obj);
                // The lookup is keyed by the lowercased value. This key is not trimmed, unlike the
                // key in the edit branch.
                this.mgmt.Catalog.NamedItemNames.Add(obj.GetValue().ToLower(), obj.Name);
            }
            else
            {
                this.data.Name = name;
                // Any existing entry is removed first, so Add replaces the name and never meets a
                // key that is already present.
                string id = this.data.GetValue().ToLower().Trim();
                if (this.mgmt.Catalog.NamedItemNames.ContainsKey(id)) this.mgmt.Catalog.NamedItemNames.Remove(id);
                this.mgmt.Catalog.NamedItemNames.Add(id, name);
            }
        }

        /// <summary>
        /// Only a non-blank name is required; no length limit is checked here.
        /// </summary>
        private bool ValidateData()
        {
            bool blValid = false;

            if (this.NavPfNameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20668984));
                this.NavPfNameTextBox.Focus();
            }
            else blValid = true;

            return blValid;
        }
        #endregion
    }
}
