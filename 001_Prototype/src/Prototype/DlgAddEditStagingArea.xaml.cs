/*
 * Shows a modal window for adding or editing a staging area, with add mode chosen when the item
 * passed in is null. The constructor starts with the credential fields hidden and, in edit mode,
 * fills the name, path and active flag and picks a type radio from the item's type. Each type
 * radio calls UpdateUIState with whether the Credentials radio is checked, which shows or hides
 * the access-key fields and sets the path label and window height. Save checks the input, posts a
 * "Staging" add or edit request and, on success, appends a new StagingItem to the owner's store or
 * updates the existing item.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgAddEditStagingArea.xaml
    /// </summary>
    public sealed partial class DlgAddEditStagingArea : Window
    {
        /// <summary>
        /// Staging area under edit; null selects add mode for the title, the request action and
        /// UpdateRequest.
        /// </summary>
        private StagingItem item = null;
        /// <summary>
        /// Owning window whose Store receives a newly added item.
        /// </summary>
        private AdmRepoManagement parent = null;

        public DlgAddEditStagingArea(AdmRepoManagement sender, StagingItem p_item)
            : base()
        {
            InitializeComponent();
            this.Owner = sender;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;

            this.item = p_item;
            this.parent = sender;

            // This is called before any radio is restored, so the dialog always starts in the
            // short, credential-free layout.
            UpdateUIState(false);

            if (item == null)
            {
                this.Title = @"Add Staging Area";
            }
            else
            {
                this.Title = @"Edit Staging Area";
                PathBox.Text = item.Path;
                NameBox.Text = item.StagingName;
                ActiveCheck.IsChecked = item.IsActive;
                // Folder type maps to the Credentials radio, which PrepareRequestData sends as
                // "aws"; file type maps to ReadOnly, sent as "shared"; anything else maps to None,
                // sent as "local".
                if (p_item.IsFolderType())
                {
                    CredentialsRadio.IsChecked = true;
                }
                else
                {
                    if (p_item.IsFileType())
                    {
                        ReadOnlyRadio.IsChecked = true;
                    }
                    else
                    {
                        NoneRadio.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Update UI state based on the parameter
        /// </summary>
        private void UpdateUIState(bool flag)
        {
            try
            {
                if (flag)
                {
                    // Set User and Password Visible
                    PasswordLabel.Visibility = System.Windows.Visibility.Visible;
                    UserLabel.Visibility = System.Windows.Visibility.Visible;
                    PasswordInput.Visibility = System.Windows.Visibility.Visible;
                    UserBox.Visibility = System.Windows.Visibility.Visible;
                    PathLabel.Content = "Bucket : ";
                    this.Height = 320;
                }
                else
                {
                    // Set User and Password Invisible
                    PasswordLabel.Visibility = System.Windows.Visibility.Collapsed;
                    UserLabel.Visibility = System.Windows.Visibility.Collapsed;
                    PasswordInput.Visibility = System.Windows.Visibility.Collapsed;
                    UserBox.Visibility = System.Windows.Visibility.Collapsed;
                    if ((bool)ReadOnlyRadio.IsChecked)
                    {
                        PathLabel.Content = "Bucket : ";
                    }
                    else
                    {
                        PathLabel.Content = "Path to Directory : ";
                    }
                    
                    this.Height = 240;
                }
            }
            catch (Exception er)
            {
            }
        }

        private void ButtonCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The button is disabled and the cursor set for the whole request; the finally block
        /// restores both, so the dialog stays open and usable after a failed check or an
        /// unsuccessful response.
        /// </summary>
        private void ButtonSave(object sender, RoutedEventArgs e)
        {
            // Disable button
            SaveButton.IsEnabled = false;
            // Set courser
            this.Cursor = Cursors.AppStarting;
            try
            {
                if (!IsDataValid()) return;

                var request = PrepareRequestData();
                ServiceRequestHandler client = new ServiceRequestHandler();
                ResponseReader responseReader = client.SendRequest(request, true);
                if (responseReader.IsSuccess)
                {
                    // update request
                    UpdateRequest(responseReader);

                    // close dialog
                    this.Close();
                }
            }
            finally
            {
                // rest
                this.Cursor = null;
                // enable button
                SaveButton.IsEnabled = true;
            }
        }

        private RequestGenerator PrepareRequestData()
        {
            RequestGenerator requestGenerator = 
                new RequestGenerator(
                PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Staging");

            if (this.item == null)
            {
                requestGenerator.AddItem("staging_uid", "");
                requestGenerator.AddItem("action", "add");
            }
            else
            {
                requestGenerator.AddItem("staging_uid", item.GetItemId());
                requestGenerator.AddItem("action", "edit");
            }

            requestGenerator.AddItem("staging_name", NameBox.Text.Trim());
            requestGenerator.AddItem("path", PathBox.Text.Trim());
            // The type is "shared" for ReadOnly, "aws" for Credentials and "local" for anything
            // else, including no radio checked.
            if ((bool)ReadOnlyRadio.IsChecked)
            {
                requestGenerator.AddItem("type", "shared");
            }
            else
            {
                if ((bool)CredentialsRadio.IsChecked)
                {
                    requestGenerator.AddItem("type", "aws");
                }
                else
                {
                    requestGenerator.AddItem("type", "local");
                }
                
            }
            // A nullable bool prints as "True" or "False", the same forms UpdateRequest later
            // parses from the response.
            requestGenerator.AddItem("active", ActiveCheck.IsChecked.ToString().Trim());
            // The access key and secret are sent only for the aws type; other types send no
            // credential fields.
            if ((bool)CredentialsRadio.IsChecked)
            {
                requestGenerator.AddItem("aws_access_key", UserBox.Text.Trim());
                requestGenerator.AddItem("aws_secret_key", PasswordInput.Password.Trim());
            }

            return requestGenerator;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void UpdateRequest(ResponseReader responseReader)
        {
            // When no records are affected the local data is left unchanged, though the dialog
            // still closes.
            if (responseReader.RecordsAffected <= 0) return;

            string xname = responseReader.GetAttributeValue("staging_name");
            string xpath = responseReader.GetAttributeValue("path");
            string xtype = responseReader.GetAttributeValue("type");
            // A returned "active" value other than a true/false string makes bool.Parse throw,
            // which escapes ButtonSave.
            bool xactive = bool.Parse(responseReader.GetAttributeValue("active"));

            if (item == null)
            {
                string uid = responseReader.GetAttributeValue("staging_uid");
                // The new item takes the uid assigned by the server and is appended to the store's
                // admin depot list.
                StagingItem stagingItem = new StagingItem(uid, xname, xpath, xtype, String.Empty, xactive, parent.Store);
                parent.Store.GetAdminDepotList().Add(stagingItem);
            }
            else
            {
                // Edit mode updates only the name, path, type and active flag on the existing
                // object; entered credentials are not kept locally.
                item.StagingName = xname;
                item.Path = xpath;
                item.SetItemType(xtype);
                item.IsActive = xactive;
            }
        }

        /// <summary>
        /// Checks run in order: name, path, then for the aws type the access key and the secret.
        /// The first failure shows a message, focuses that control and returns false. The path
        /// message uses the current PathLabel text, so it reads "Bucket" or "Path to Directory" to
        /// match the mode.
        /// </summary>
        private bool IsDataValid()
        {
            if (NameBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Staging Area name can't be left blank");
                NameBox.Focus();
                return false;
            }
            else
            {
                if (PathBox.Text.Trim().Length <= 0)
                {
                    MessageDialog.ShowInformation("Please enter a " + PathLabel.Content + "\r\ne.g. { staging drive}:/staging_area");
                    PathBox.Focus();
                    return false;
                }
                else
                {
                    if ((bool)CredentialsRadio.IsChecked)
                    {
                        if (UserBox.Text.Trim().Length <= 0)
                        {
                            MessageDialog.ShowInformation("Please enter a AWS access key for AWS staging area");
                            UserBox.Focus();
                            return false;
                        }
                        else
                        {
                            if (PasswordInput.Password.Trim().Length <= 0)
                            {
                                MessageDialog.ShowInformation("Please enter a AWS secret key");
                                PasswordInput.Focus();
                                return false;
                            }
                        }

                    }
                }
            }

            return true;
        }

        /// <summary>
        /// All three type radios share this behaviour: re-apply the layout based only on whether
        /// Credentials is checked.
        /// </summary>
        private void TypeSelection(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateUIState((bool)CredentialsRadio.IsChecked);
            }
            catch
            {
            }
        }

        private void TypeSelection2(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateUIState((bool)CredentialsRadio.IsChecked);
            }
            catch
            {
            }
        }

        private void TypeSelection3(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateUIState((bool)CredentialsRadio.IsChecked);
            }
            catch
            {
            }
        }
    }
}
