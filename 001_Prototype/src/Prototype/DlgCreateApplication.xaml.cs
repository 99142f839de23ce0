/*
 * Collects the fields for a new application entry, sends a create request to the service and, when
 * the service reports success, adds an item built from the response to the owner's model. The
 * combo boxes cascade: the chosen product family filters the product list, and the chosen product
 * filters the indication list. Each filter matches an id against a delimited list carried by the
 * candidates. The path comes from a separate browse dialog, which calls SetRepositoryPath back.
 * That call stores the path text in PathTextBox and the repository object in its Tag, and
 * GenerateRequest later reads both. The OK button validates first, then builds and sends the
 * request, and closes the dialog only on success.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System.Linq;
using Prototype.Business.Model.Code.PasswordGeneration;


namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgCreateApplication.xaml
	/// </summary>
	public sealed partial class DlgCreateApplication : Window {


		/// <summary>
		/// The owner window. Its Model supplies every lookup list and receives the created item.
		/// </summary>
		private AdmManageApp m_ParentForm = null;

		public DlgCreateApplication(AdmManageApp parentForm)
        {
            InitializeComponent();
            this.Owner = parentForm;
            this.ResizeMode = ResizeMode.NoResize;
            m_ParentForm = parentForm;
            this.Title = "Create Application";
            // LoadResources reads m_ParentForm, so it must run after the field is assigned above.
            this.LoadResources();
        }


		private void LoadResources()
        {
            // Only the family and region combos get their items here. The product and indication
            // lists stay empty until the selection handlers fill them from a chosen family and
            // product.
            this.ProductFamilyComboBox.ItemsSource = m_ParentForm.Model.GetNamedItems();
            this.RegionComboBox.ItemsSource = m_ParentForm.Model.GetLookupItems();
            
            this.ProductFamilyComboBox.DisplayMemberPath = ManageResource.DisplayMemberName;
            this.RegionComboBox.DisplayMemberPath = ApplicationResource.Name;

        }



		#region Window Control



		private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



		private void btnOK_Clicked(object sender, RoutedEventArgs e)
        {
            // The button is disabled and a busy cursor is shown while the request runs. The
            // finally block restores both on every exit, including the early return after failed
            // validation and any exception.
            this.OkButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            try
            {
                bool isOK = this.AreControlsOK();
                if (isOK == false)
                { return; }
                var generator = this.GenerateRequest();
                ServiceRequestHandler controller = new ServiceRequestHandler();
                // If the reader reports failure, nothing else happens and the dialog stays open
                // with its inputs, so the user can correct them and press OK again.
                ResponseReader reader = controller.SendRequest(generator, true);
                if (reader.IsSuccess == true)
                {
                    // The model is updated before Close, so the owner already holds the new entry
                    // once the dialog is gone.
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


        private RequestGenerator GenerateRequest()
        {
            // The request targets the Administrator module with the Create action on the
            // Application schema. The fields are added below.
            RequestGenerator generator = new RequestGenerator(
                PrototypeModules.Administrator,
                PrototypeAction.Create,
                ManageSchema.Application);

            // These casts rely on AreControlsOK having passed, which guarantees that all four
            // combos have a selection. The repository comes from the Tag written by
            // SetRepositoryPath.
            LookupItem region = (LookupItem)this.RegionComboBox.SelectedItem;
            NamedItem productFamily = (NamedItem)this.ProductFamilyComboBox.SelectedItem;
            PFMember product = (PFMember)this.ProductComboBox.SelectedItem;
            MemberProduct indication = (MemberProduct)this.IndicationComboBox.SelectedItem;
            RepositoryInfo repository = (RepositoryInfo)this.PathTextBox.Tag;
            string fullName = this.PathTextBox.Text.Trim();
            // Keeps the text from the first separator onward, so the part before it is not sent.
            // The browse dialog joins the path with PathOptions.Combine, whose separator is the
            // system's, so both kinds are looked for. If the text has no separator, nothing
            // follows the first part, so an empty path is sent.
            int separatorIndex = fullName.IndexOfAny(new char[] { FileOptions.FileCommandDirectorySeparatorCharacter, PathOptions.DirectorySeparatorChar });
            // Example: for a name of "Repo", then a separator, then "Apps", the first separator is
            // at index 4. Substring(4) therefore yields the separator followed by "Apps", and
            // PathTrim then normalizes that.
            string restOfPath = separatorIndex < 0 ? string.Empty : fullName.Substring(separatorIndex);
            restOfPath = HrefOptions.PathTrim(restOfPath);
            generator.AddItem(ApplicationResource.RegionCode, region.Key);
            generator.AddItem(ApplicationResource.AppName, this.NameTextBox.Text.Trim());
            generator.AddItem(ApplicationResource.AppNumber, this.NumberTextBox.Text.Trim());
            generator.AddItem(ManageResource.ProductFamilyID, productFamily.GetValue());
            generator.AddItem(ManageResource.ProductID, product.GetIdentifier());
            generator.AddItem(ManageResource.IndicationID, indication.GetIdentifier());
            generator.AddItem(ManageResource.RepositoryID, repository.GetRepoId());
            generator.AddItem(ManageResource.Path, restOfPath);
            // New entries are always sent as active, with an empty publish note. The edit dialog
            // sends the checkbox state instead.
            generator.AddItem(ModelAttribute.IsActive, true.ToString());
            generator.AddItem(DateValidation.PublishNote, string.Empty);

            return generator;

        }


        private void AcceptResponse(ResponseReader reader)
        {
            // A successful response that affected no records leaves the model unchanged, although
            // btnOK_Clicked still closes the dialog.
            if (reader.RecordsAffected <= 0) { return; }
            var rCode = reader.GetAttributeValue(ApplicationResource.RegionCode);
            var appName = reader.GetAttributeValue(ApplicationResource.AppName);
            var appNumber = reader.GetAttributeValue(ApplicationResource.AppNumber);
            var productFamilyID = reader.GetAttributeValue(ManageResource.ProductFamilyID);
            var productID = reader.GetAttributeValue(ManageResource.ProductID);
            var indicationID = reader.GetAttributeValue(ManageResource.IndicationID);
            var repositoryID = reader.GetAttributeValue(ManageResource.RepositoryID);
            var path = reader.GetAttributeValue(ManageResource.Path);
            path = HrefOptions.PathTrim(path);
            // Boolean.Parse accepts only "True" or "False", ignoring case and surrounding
            // whitespace. Any other returned value raises a FormatException.
            var isActive = Boolean.Parse(reader.GetAttributeValue(ModelAttribute.IsActive));
            var appID = reader.GetAttributeValue(ApplicationResource.AppID);
            // The item is built from the values the service returned, not from the form, so the
            // list shows what was actually stored, including the service-assigned AppID.
            ApplicationItem myNew = new ApplicationItem(repositoryID, path, isActive, appID, appName, appNumber, productFamilyID, productID, indicationID, rCode, true, m_ParentForm.Model);
            m_ParentForm.Model.GetApplicationItems().Add(myNew);
            
        }


		/// <summary>
		/// Runs the shared region, number and name checks first, then checks path, family, product
		/// and indication. It stops at the first failure, shows a message and focuses that control,
		/// so this order decides which message the user sees.
		/// </summary>
		private bool AreControlsOK()
        {

            if (this.AreBasicControlsOK() == false)
            { return false; }
            // Only the presence of text is checked here. The repository object in the Tag is not
            // inspected.
            if (this.PathTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please select a Path.");
                this.PathTextBox.Focus();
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
        /// Rebuilds the product list for the chosen family. With family value "X", the filter is a
        /// delimiter, "x", then a delimiter. A member whose list is "x", a delimiter, then "y"
        /// becomes a delimiter, "x", a delimiter, "y", a delimiter, which contains the filter.
        /// Wrapping both sides in delimiters keeps "x" from matching inside "xy". Both sides are
        /// lower-cased, so the match ignores case.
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
            // The product selection is cleared before the source is replaced. With no product
            // selected, cbSigner_SelectionChanged produces an empty indication list, so an
            // indication can never belong to a product from the old family.
            this.ProductComboBox.SelectedIndex = -1;
            this.ProductComboBox.ItemsSource = temp;
            this.ProductComboBox.DisplayMemberPath = ManageResource.DisplayMemberName;
        }



        /// <summary>
        /// Same delimited matching as cbType_SelectionChanged, but the chosen product's identifier
        /// is searched for in each MemberProduct's list.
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
        {
        
        }



		/// <summary>
		/// The browse dialog needs the region, number and name, so these are checked first. It
		/// opens modeless and returns its result through SetRepositoryPath.
		/// </summary>
		private void btnImage_Clicked(object sender, RoutedEventArgs e)
        {
            bool isOK = this.AreBasicControlsOK();
            if (isOK == false)
            { return; }
            LookupItem region = (LookupItem)this.RegionComboBox.SelectedItem;
            // The Tag holds the repository from any earlier browse, or null before the first one.
            // It is passed on so the browse dialog can start from it.
            RepositoryInfo repository = (RepositoryInfo)this.PathTextBox.Tag;
            string appName = this.NameTextBox.Text.Trim();
            string appNumber = this.NumberTextBox.Text.Trim();
            DlgBrowseRepoPath myInput = new DlgBrowseRepoPath(this, m_ParentForm.Model, region, appNumber, appName, repository);
            myInput.Show();
        }



        /// <summary>
        /// Checks region, then number, then name. Both AreControlsOK and the browse button use it,
        /// because the browse dialog needs these three values.
        /// </summary>
        private bool AreBasicControlsOK()
        {
            if (this.RegionComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please select a RCode.");
                this.RegionComboBox.Focus();
                return false;
            }
            if (this.NumberTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please enter an Admin Application Number.");
                this.NumberTextBox.Focus();
                return false;
            }
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please enter an Application Name.");
                this.NameTextBox.Focus();
                return false;
            }
            return true;
        }



        /// <summary>
        /// Called back by the browse dialog. The text and the Tag are set together, so
        /// GenerateRequest sends the repository that matches the displayed path.
        /// </summary>
        public void SetRepositoryPath(RepositoryInfo repository, string appRepoPath)
        {
            this.PathTextBox.Text = HrefOptions.PathTrim(appRepoPath);
            this.PathTextBox.Tag = repository;
        }



		/// <summary>
		/// Changing the region clears the path, number and name, because a path chosen under
		/// the old region no longer applies. The Tag is left as it was.
		/// </summary>
		private void cbRCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.PathTextBox.Text = string.Empty;
            this.NumberTextBox.Text = string.Empty;
            this.NameTextBox.Text = string.Empty;
        }

        #endregion


    }
}
