/*
 * Edits an existing application entry. It fills the form from the item and the owner's lookup
 * lists, sends an update request, and on success writes the service's returned values back into
 * the same ApplicationItem. The region is shown as plain text rather than as a combo, and the path
 * can change only in its last segment, through a folder-name dialog that calls SetFolderName back.
 * The family, product and indication combos cascade as in the create dialog, so LoadResources sets
 * the family first, which rebuilds the product list, and only then sets the product and
 * indication. OK validates, sends, and closes the dialog only when the service reports success.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Code.PasswordGeneration;


namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgEditApplication.xaml
	/// </summary>
	public sealed partial class DlgEditApplication : Window
    {


		/// <summary>
		/// The owner window, whose Model provides the region, family, member and product lists.
		/// </summary>
		private AdmManageApp m_ParentForm = null;
		/// <summary>
		/// The entry being edited. Its item id keys the update request, and AcceptResponse writes
		/// the returned values into it.
		/// </summary>
		private ApplicationItem m_Application = null;


		public DlgEditApplication(AdmManageApp parentForm, ApplicationItem application)
        {
            InitializeComponent();
            this.Owner = parentForm;
            this.ResizeMode = ResizeMode.NoResize;
            m_ParentForm = parentForm;
            m_Application = application;
            this.Title = "Edit Application";
            // LoadResources reads both fields, so they must be assigned first.
            this.LoadResources();
        }


        /// <summary>
        /// Fills the form from the edited item. If no region key matches the item's RCode,
        /// myRCode stays null and reading its Text throws.
        /// </summary>
        private void LoadResources()
        {
            LookupItem myRCode = null;
            for (int i = 0; i < m_ParentForm.Model.GetLookupItems().Count; i++)
            {
                var pr = m_ParentForm.Model.GetLookupItems()[i];
                if (TextOption.TextEquals(pr.Key, m_Application.RCode) == true)
                {
                    myRCode = pr;
                    break;
                }
            }
            this.RegionNameTextBox.Text = myRCode.Text;
            this.NameTextBox.Text = m_Application.AppName;
            this.NumberTextBox.Text = m_Application.AppNumber;
            this.PathTextBox.Text = m_Application.PathDisplayText;
            this.ActiveCheckBox.IsChecked = m_Application.IsActive;
            // The folder box shows only the last path segment. Example: for "A", a separator, "B",
            // a separator, "C", LastIndexOf finds the separator before "C". Substring then yields
            // that separator and "C", which HrefOptions.PathTrim trims.
            string tempHRef = this.PathTextBox.Text.Trim();
            tempHRef = PathOptions.PathTrim(tempHRef);
            var href = tempHRef.Substring(tempHRef.LastIndexOf(FileOptions.FileCommandDirectorySeparatorCharacter));
            href = HrefOptions.PathTrim(href);
            this.FolderTextBox.Text = href;
            this.ProductFamilyComboBox.ItemsSource = m_ParentForm.Model.GetNamedItems();
            this.ProductFamilyComboBox.DisplayMemberPath = ManageResource.DisplayMemberName;
            // Each of the three searches below finds the item whose identifier matches the entry's
            // stored value. A variable stays null when nothing matches.
            NamedItem myType = null;
            PFMember mySigner = null;
            MemberProduct myImg = null;
            for (int i = 0; i < m_ParentForm.Model.GetMembers().Count; i++)
            {
                var pr = m_ParentForm.Model.GetMembers()[i];
                if (TextOption.TextEquals(pr.GetIdentifier(), m_Application.GetSubCategory()) == true)
                {
                    mySigner = pr;
                    break;
                }
            }
            for (int i = 0; i < m_ParentForm.Model.GetProducts().Count; i++)
            {
                var pr = m_ParentForm.Model.GetProducts()[i];
                if (TextOption.TextEquals(pr.GetIdentifier(), m_Application.GetSectionCode()) == true)
                {
                    myImg = pr;
                    break;
                }
            }
            for (int i = 0; i < m_ParentForm.Model.GetNamedItems().Count; i++)
            {
                var pr = m_ParentForm.Model.GetNamedItems()[i];
                if (TextOption.TextEquals(pr.GetValue(), m_Application.GetCategory()) == true)
                {
                    myType = pr;
                    // Selecting the family lets cbType_SelectionChanged, when attached to this
                    // combo, fill ProductComboBox with that family's members. The product can only
                    // be selected after that happens.
                    this.ProductFamilyComboBox.SelectedIndex = i;
                    break;
                }
            }
            // Any exception from setting the two selections is swallowed, so the dialog still
            // opens. In WPF, setting a SelectedItem that is not in the list simply leaves the
            // combo without a selection.
            try
            {
                this.ProductComboBox.SelectedItem = mySigner;
                // This comes after the product is set, because the product's selection handler
                // rebuilds the indication list that myImg must be found in.
                this.IndicationComboBox.SelectedItem = myImg;
            }
            catch
            {
            }



        }



		#region Window Control



		private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



		private void btnOK_Clicked(object sender, RoutedEventArgs e)
        {
            // The same busy pattern as in the create dialog. The finally block re-enables the
            // button and resets the cursor on every exit.
            this.OkButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                bool isOK = this.AreControlsOK();
                if (isOK == false)
                { return; }
                var generator = this.GenerateRequest();
                ServiceRequestHandler controller = new ServiceRequestHandler();
                ResponseReader reader = controller.SendRequest(generator, true);
                if (reader.IsSuccess == true)
                {
                    this.AcceptResponse(reader);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                this.OkButton.IsEnabled = true;
            }

        }


        /// <summary>
        /// The item is identified by its instance id. The region and repository id are not
        /// sent, so an edit cannot move an entry between repositories.
        /// </summary>
        private RequestGenerator GenerateRequest()
        {
            // Uses the same module and action as the create dialog, with a different schema
            // string. The record id is sent instead of the region and repository.
            RequestGenerator generator = new RequestGenerator(
                PrototypeModules.Administrator,
                PrototypeAction.Create,
                "btnUPDATE");

            NamedItem productFamily = (NamedItem)this.ProductFamilyComboBox.SelectedItem;
            PFMember product = (PFMember)this.ProductComboBox.SelectedItem;
            MemberProduct indication = (MemberProduct)this.IndicationComboBox.SelectedItem;
            string fullName = this.PathTextBox.Text.Trim();
            fullName = PathOptions.PathTrim(fullName);
            // Drops everything before the first separator, so the first segment is not sent.
            // Example: "Repo", a separator, "Apps", a separator, "X" becomes a separator, "Apps",
            // a separator, "X".
            string restOfPath = fullName.Substring(fullName.IndexOf(FileOptions.FileCommandDirectorySeparatorCharacter));
            restOfPath = HrefOptions.PathTrim(restOfPath);
            // The item id tells the service which existing record these values apply to.
            generator.AddItem(ModelAttribute.RecordID, m_Application.GetItemId());
            generator.AddItem(ApplicationResource.AppName, this.NameTextBox.Text.Trim());
            generator.AddItem(ApplicationResource.AppNumber, this.NumberTextBox.Text.Trim());
            generator.AddItem(ManageResource.ProductFamilyID, productFamily.GetValue());
            generator.AddItem(ManageResource.ProductID, product.GetIdentifier());
            generator.AddItem(ManageResource.IndicationID, indication.GetIdentifier());
            generator.AddItem(ManageResource.Path, restOfPath);
            // IsChecked is a nullable bool, so ToString gives "True", "False", or an empty string
            // when it is null. AcceptResponse later parses the returned value with Boolean.Parse.
            generator.AddItem(ModelAttribute.IsActive, ActiveCheckBox.IsChecked.ToString());
            generator.AddItem(DateValidation.PublishNote, string.Empty);
            return generator;
        }



        private void AcceptResponse(ResponseReader reader)
        {
            // If no records were affected, the item keeps its old values, but btnOK_Clicked still
            // closes the dialog.
            if (reader.RecordsAffected <= 0)
            { return; }
            var appName = reader.GetAttributeValue(ApplicationResource.AppName);
            var appNumber = reader.GetAttributeValue(ApplicationResource.AppNumber);
            var productFamilyID = reader.GetAttributeValue(ManageResource.ProductFamilyID);
            var productID = reader.GetAttributeValue(ManageResource.ProductID);
            var indicationID = reader.GetAttributeValue(ManageResource.IndicationID);
            var path = reader.GetAttributeValue(ManageResource.Path);
            path = HrefOptions.PathTrim(path);
            var isActive = Boolean.Parse(reader.GetAttributeValue(ModelAttribute.IsActive));
            m_Application.AppName = appName;
            m_Application.AppNumber = appNumber;
            m_Application.SetCategory(productFamilyID);
            m_Application.SetSubCategory(productID);
            m_Application.SetSectionCode(indicationID);
            m_Application.Path = path;
            m_Application.IsActive = isActive;
            // This runs last, so the display texts are rebuilt from all of the new values.
            m_Application.UpdateDisplayTexts();
        }



		/// <summary>
		/// Checks name before number, which is the reverse of the create dialog. Region and path
		/// are not checked, because neither is edited directly in this form.
		/// </summary>
		private bool AreControlsOK()
        {
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please enter an Application Name.");
                this.NameTextBox.Focus();
                return false;
            }
            if (this.NumberTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please enter an Admin Application Number.");
                this.NumberTextBox.Focus();
                return false;
            }
            if (this.ProductFamilyComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please select a Type.");
                this.ProductFamilyComboBox.Focus();
                return false;
            }
            if (this.ProductComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please select an Signer");
                this.ProductComboBox.Focus();
                return false;
            }
            if (this.IndicationComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please select an Image.");
                this.IndicationComboBox.Focus();
                return false;
            }
            return true;
        }



        /// <summary>
        /// The same delimited, case-ignoring family filter as in the create dialog. It runs during
        /// LoadResources and on every later family change.
        /// </summary>
        private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ObservableCollection<PFMember> temp = new ObservableCollection<PFMember>();
            if (this.ProductFamilyComboBox.SelectedIndex >= 0)
            {
                var pr = (NamedItem)this.ProductFamilyComboBox.SelectedItem;
                var filter = HrefOptions.Delimiter + pr.GetValue().Trim().ToLower() + HrefOptions.Delimiter;
                var all = m_ParentForm.Model.GetMembers();
                for (int i = 0; i < all.Count; i++)
                {
                    var allPr = all[i];
                    var whereIAm = HrefOptions.Delimiter + allPr.GetProdList().Trim().ToLower() + HrefOptions.Delimiter;
                    if (whereIAm.Contains(filter) == true)
                    { temp.Add(allPr); }
                }
            }
            // The product selection is cleared so that the indication list is rebuilt empty until
            // a product from the new family is chosen.
            this.ProductComboBox.SelectedIndex = -1;
            this.ProductComboBox.ItemsSource = temp;
            this.ProductComboBox.DisplayMemberPath = ManageResource.DisplayMemberName;
        }



        /// <summary>
        /// Rebuilds the indication list from the products whose delimited list contains the chosen
        /// product's identifier.
        /// </summary>
        private void cbSigner_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ObservableCollection<MemberProduct> temp = new ObservableCollection<MemberProduct>();
            if (this.ProductComboBox.SelectedIndex >= 0)
            {
                var pr = (PFMember)this.ProductComboBox.SelectedItem;
                var filter = HrefOptions.Delimiter + pr.GetIdentifier().Trim().ToLower() + HrefOptions.Delimiter;
                var all = m_ParentForm.Model.GetProducts();
                for (int i = 0; i < all.Count; i++)
                {
                    var allPr = all[i];
                    var whereIAm = HrefOptions.Delimiter + allPr.GetProdList().Trim().ToLower() + HrefOptions.Delimiter;
                    if (whereIAm.Contains(filter) == true)
                    { temp.Add(allPr); }
                }
            }
            this.IndicationComboBox.SelectedIndex = -1;
            this.IndicationComboBox.ItemsSource = temp;
            this.IndicationComboBox.DisplayMemberPath = ManageResource.DisplayMemberName;
        }



        private void cbImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { }



		/// <summary>
		/// Called back by DlgBrowseFolderName to replace the path's last segment. Example: for "A",
		/// a separator, "B", a separator, "C", and the new name "D", topPath is "A", a separator,
		/// "B". Combine then produces "A", "B" and "D" joined by separators, and the folder box
		/// shows "D".
		/// </summary>
		public void SetFolderName(string newFileName)
        {
            string currentPath = this.PathTextBox.Text.Trim();
            currentPath = PathOptions.PathTrim(currentPath);
            string topPath = currentPath.Substring(0, currentPath.LastIndexOf(FileOptions.FileCommandDirectorySeparatorCharacter));
            currentPath = PathOptions.Combine(topPath, newFileName);
            currentPath = PathOptions.PathTrim(currentPath);
            this.FolderTextBox.Text = HrefOptions.PathTrim(newFileName);
            this.PathTextBox.Text = currentPath;
        }



		/// <summary>
		/// The width is copied once after loading, because ActualWidth is zero until WPF has laid
		/// out the window.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.FolderTextBox.Width = this.NameTextBox.ActualWidth;
        }



		private void btnBrowse_Clicked(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the folder dialog closes. Any new name arrives through
            // SetFolderName, not as a return value.
            DlgBrowseFolderName myInput = new DlgBrowseFolderName(this, this.FolderTextBox.Text.Trim());
            myInput.ShowDialog();
        }


        #endregion



    }
}
