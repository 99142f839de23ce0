/*
 * Adds or edits a repository entry with a display name, a path and an active flag, then saves it
 * through a service request. The constructor keeps the entry being edited (null means add) and
 * fills the fields from it. Saving validates the input, builds the request, and on success either
 * appends a new RepositoryInfo to the owner's store or updates the edited one in place before
 * closing.
 */
namespace Prototype
{
    using Business.Model.Lib;
    using Business.Model.Transport;
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DlgAddEditRepository.xaml
    /// </summary>
    public sealed partial class DlgAddEditRepository : Window
    {
        /// <summary>
        /// Null when adding; BuildRequest and ApplyResponse both branch on it.
        /// </summary>
        private RepositoryInfo editedRepository = null;
        private AdmRepoManagement management = null;

        public DlgAddEditRepository(AdmRepoManagement owner, RepositoryInfo value)
        {
            this.InitializeComponent();
            this.Owner = owner;
            this.ResizeMode = ResizeMode.NoResize;

            this.editedRepository = value;
            this.management = owner;

            if (this.editedRepository == null)
            {
                this.Title = ConstantValue.ADD_TITLE;
            }
            else
            {
                this.Title = ConstantValue.EDIT_TITLE;
                
                this.NameTextBox.Text = this.editedRepository.RepoName;
                this.PathTextBox.Text = this.editedRepository.Path;
                // For an edit, the fields start with the entry's current values.
                this.ActiveCheckBox.IsChecked = this.editedRepository.IsActive;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnSaveCloseClick(object sender, RoutedEventArgs e)
        {
            // The button stays disabled and the busy cursor stays on for the request; the finally
            // block restores both on every exit path.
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

                // On an unsuccessful response the dialog stays open with the input kept.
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
            RequestGenerator response = new RequestGenerator(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, ConstantValue.MODULE_NAME_REPOSITORY);

            // An add sends an empty repository id, and an edit sends the existing one, each with
            // the matching add/edit state.
            if (this.editedRepository == null)
            {
                response.AddItem(ConstantValue.ACTION_ITEM_REPO_ID, string.Empty);
                response.AddItem(ConstantValue.ACTION_ITEM_ADD_EDIT, ConstantValue.ADD_STATE);
            }
            else
            {
                response.AddItem(ConstantValue.ACTION_ITEM_REPO_ID, this.editedRepository.GetRepoId());
                response.AddItem(ConstantValue.ACTION_ITEM_ADD_EDIT, ConstantValue.EDIT_STATE);
            }

            response.AddItem(ConstantValue.ACTION_ITEM_REPO_DISPLAY_NAME, this.NameTextBox.Text.Trim());
            response.AddItem(ConstantValue.ACTION_ITEM_PATH, this.PathTextBox.Text.Trim());
            // IsChecked is a nullable bool, so a checked or unchecked box sends "True" or "False";
            // ApplyResponse parses this value back.
            response.AddItem(ConstantValue.ACTION_ITEM_IS_ACTIVE, this.ActiveCheckBox.IsChecked.ToString().Trim());

            return response;
        }

        private void ApplyResponse(ResponseReader response)
        {
            // When no records were affected, the store and the edited entry stay unchanged.
            if (response.RecordsAffected <= 0)
            {
                return;
            }

            string path = response.GetAttributeValue(ConstantValue.ACTION_ITEM_PATH);
            string displayname = response.GetAttributeValue(ConstantValue.ACTION_ITEM_REPO_DISPLAY_NAME);

            // bool.Parse accepts only "True" or "False" text in any case and throws on anything
            // else.
            bool isActive = bool.Parse(response.GetAttributeValue(ConstantValue.ACTION_ITEM_IS_ACTIVE));

            if (editedRepository == null)
            {
                // Only an add reads the id assigned by the server.
                string repoid = response.GetAttributeValue(ConstantValue.ACTION_ITEM_REPO_ID);
                RepositoryInfo tp = new RepositoryInfo(repoid, displayname, path, isActive, this.management.Store);
                this.management.Store.GetRepositories().Add(tp);
            }
            else
            {
                this.editedRepository.RepoName = displayname;
                this.editedRepository.Path = path;
                this.editedRepository.IsActive = isActive;
            }
        }

        private bool ValidateInput()
        {
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_DESP_NAME);
                this.NameTextBox.Focus();
                return false;
            }

            string taskname = this.NameTextBox.Text.Trim();
            // The name is rejected if it contains any of CHAR_SPACE, CHAR_BACK_SLASH,
            // CHAR_SEMICOLON or CHAR_FWD_SLASH. The checks run in order (empty name, these
            // characters, empty path), and the first failure shows its message and focuses its
            // field.
            bool find_inv = taskname.Contains(ConstantValue.CHAR_SPACE) || taskname.Contains(ConstantValue.CHAR_BACK_SLASH) || taskname.Contains(ConstantValue.CHAR_SEMICOLON) || taskname.Contains(ConstantValue.CHAR_FWD_SLASH);
            if (find_inv)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_DESP_NAME_INVALID);
                this.NameTextBox.Focus();
                return false;
            }

            if (this.PathTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_PATH);
                this.PathTextBox.Focus();
                return false;
            }

            return true;
        }
    }
}
