/*
 * Shows a modal window for adding a new role or editing an existing one, chosen by whether the
 * role passed in is null. The constructor fills the group combo from the owning window's model,
 * restores the radio and combo state from the role, then shows or hides the field rows to match
 * the checked radio. Save checks the input and builds a POST request for "Role" with an add or
 * edit action. It sends the request and, on success, writes the attributes the server returns back
 * into the owner's model before closing. The three radio handlers only re-run the visibility
 * refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgAddEditRole.xaml
    /// </summary>
    public sealed partial class DlgAddEditRole : Window
    {
        /// <summary>
        /// Role under edit; null puts the dialog in add mode, which decides the title, the initial
        /// radio, the request action and whether UpdateRequest creates a role or changes this one.
        /// </summary>
        private RolePermission item = null;
        /// <summary>
        /// Owning window; its Model supplies the group list and the role collections and lookups
        /// that a successful save updates.
        /// </summary>
        private AdmUserManagement parent = null;

        /// <summary>
        /// InitializeComponent must run first because every later step touches named XAML controls.
        /// </summary>
        public DlgAddEditRole(AdmUserManagement sender, RolePermission p_item)
            : base()
        {
            InitializeComponent();
            this.Owner = sender;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;

            this.item = p_item;
            this.parent = sender;

            if (item == null)
            {
                this.Title = @"Add Role";
            }
            else
            {
                this.Title = @"Edit Role";
            }

            // InitializeDialog sets the radios before RefreshDataModel reads them; swapping these
            // calls would size the rows for the wrong mode.
            InitializeDialog();
            RefreshDataModel();
        }

        private void InitializeDialog()
        {
            // Auth
            GroupCombo.ItemsSource = parent.Model.GF_GET_ListOf_Groups();
            // The combo shows each group's GroupName, while saving and preselection use the
            // group's section id.
            GroupCombo.DisplayMemberPath = "GroupName";

            if (item == null)
            {
                DefaultRadio.IsChecked = true;
            }
            else
            {
                RoleNameBox.Text = item.RoleName;

                // Full access takes priority: a role that also has a category still opens with the
                // All radio checked.
                if (item.GetFullAccess())
                {
                    AllRadio.IsChecked = true;
                }
                else
                {
                    // A non-empty category checks the Group radio and tries to select the matching
                    // group; an empty one falls back to the Default radio.
                    if (!TextOption.IsEmpty(item.GetRoleCategory()))
                    {
                        GroupRadio.IsChecked = true;
                        try
                        {
                            // The loop index becomes the combo's SelectedIndex, so this assumes
                            // the list returned here has the same order as the one bound above; if
                            // no section id matches, nothing is selected and IsDataValid will ask
                            // for a choice.
                            for (int i = 0; i < parent.Model.GF_GET_ListOf_Groups().Count; i++)
                            {
                                string crole = parent.Model.GF_GET_ListOf_Groups()[i].GetSectionId();
                                if (TextOption.TextEquals(crole, item.GetRoleCategory()))
                                {
                                    GroupCombo.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        catch (Exception er)
                        {
                        }
                    }
                    else
                    {
                        DefaultRadio.IsChecked = true;
                    }
                }
                
            }
        }

        private void ButtonCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The button is disabled and the cursor changed for the length of the call, and the
        /// finally block restores both on every exit, so a failed check or an unsuccessful response
        /// leaves the dialog open for another try.
        /// </summary>
        private void ButtonSave(object sender, RoutedEventArgs e)
        {
            // Disable button
            SaveButton.IsEnabled = false;
            // Set courser
            this.Cursor = Cursors.AppStarting;
            try
            {
                // Returning here still runs the finally block, so the button comes back enabled.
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

        /// <summary>
        /// Add mode sends an empty role_uid and action "add"; edit mode sends the existing id and
        /// "edit". With All checked, role_admin is CONST_YES and every module field and role_code
        /// is empty. Otherwise role_admin is CONST_NO, role_code holds the chosen group's section
        /// id or is empty, and each module field carries the literal marker "&lt;NULL&gt;".
        /// </summary>
        private RequestGenerator PrepareRequestData()
        {
            RequestGenerator requestGenerator = new RequestGenerator(
                PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Role");
            if (this.item == null)
            {
                requestGenerator.AddItem("role_uid", "");
                requestGenerator.AddItem("action", "add");
            }
            else
            {
                requestGenerator.AddItem("role_uid", item.GetRoleId());
                requestGenerator.AddItem("action", "edit");
            }
            requestGenerator.AddItem("role_name", RoleNameBox.Text.Trim());

            if ((bool)AllRadio.IsChecked)
            {
                requestGenerator.AddItem("role_admin", Prototype.Resources.CONST_YES);
                requestGenerator.AddItem("mod_pub", String.Empty);
                requestGenerator.AddItem("mod_tool", String.Empty);
                requestGenerator.AddItem("mod_val", String.Empty);
                requestGenerator.AddItem("mod_view", String.Empty);
                requestGenerator.AddItem("role_code", String.Empty);
            }
            else
            {
                requestGenerator.AddItem("role_admin", Prototype.Resources.CONST_NO);
                if ((bool)GroupRadio.IsChecked)
                {
                    // When GroupRadio is checked, IsDataValid has already required a selection, so
                    // SelectedItem is not null at this point.
                    requestGenerator.AddItem("role_code", ((SectionGroup)GroupCombo.SelectedItem).GetSectionId());
                }
                else
                {
                    requestGenerator.AddItem("role_code", String.Empty);
                }
                string NULL_STR = "<NULL>";
                requestGenerator.AddItem("mod_pub", NULL_STR);
                requestGenerator.AddItem("mod_tool", NULL_STR);
                requestGenerator.AddItem("mod_val", NULL_STR);
                requestGenerator.AddItem("mod_view", NULL_STR);
            }

            return requestGenerator;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void UpdateRequest(ResponseReader responseReader)
        {
            // With no affected records the local model is left as it is, although ButtonSave still
            // closes the dialog.
            if (responseReader.RecordsAffected <= 0) return;

            string role_name = responseReader.GetAttributeValue("role_name");
            string mod_pub = responseReader.GetAttributeValue("mod_pub");
            string mod_tool = responseReader.GetAttributeValue("mod_tool");
            string mod_val = responseReader.GetAttributeValue("mod_val");
            string role_code = responseReader.GetAttributeValue("role_code");
            string mod_view = responseReader.GetAttributeValue("mod_view");
            // bool.Parse accepts only "True" or "False" (case-insensitive, surrounding whitespace
            // allowed); any other value throws a FormatException out of ButtonSave after its
            // finally block has run.
            bool role_admin = bool.Parse(responseReader.GetAttributeValue("role_admin"));

            if (item == null)
            {
                // New added role
                string roleUid = responseReader.GetAttributeValue("role_uid");
                // The new role is built only from values the server returned, including the
                // role_uid the server assigned.
                RolePermission roleItem = new RolePermission(null, parent.Model);
                roleItem.SetRoleId(roleUid);
                roleItem.RoleName = role_name;
                roleItem.SetFullAccess(role_admin);
                roleItem.SetRoleCategory(role_code);
                roleItem.ModPub = mod_pub;
                roleItem.ModTool = mod_tool;
                roleItem.ModVal = mod_val;
                roleItem.ModView = mod_view;
                roleItem.SetRoleDetail(String.Empty);
                // The group detail is looked up by the lowercased, trimmed code, so " GRP1 " and
                // "grp1" find the same entry; when no entry is found the detail stays empty.
                string code = role_code.ToLower().Trim();
                if (parent.Model.HashGroupName.ContainsKey(code))
                {
                    roleItem.SetRoleDetail(parent.Model.HashGroupName[code]);
                }
                // Both the role list and the id-to-name lookup are updated, with the lookup keyed
                // by the lowercased role id.
                parent.Model.GF_GET_ListOf_UserRoles().Add(roleItem);
                parent.Model.HashRoleName.Add(roleItem.GetRoleId().ToLower(), roleItem.RoleName);
            }
            else
            {
                // Edited Role
                item.RoleName = role_name;
                // Edit mode changes the existing object in place and does not touch the role list
                // or HashRoleName.
                item.SetFullAccess(role_admin);
                item.SetRoleCategory(role_code);
                item.ModPub = mod_pub;
                item.ModTool = mod_tool;
                item.ModVal = mod_val;
                item.SetRoleDetail(String.Empty);
                string code = role_code.ToLower().Trim();
                if (parent.Model.HashGroupName.ContainsKey(code))
                {
                    item.SetRoleDetail(parent.Model.HashGroupName[code]);
                }
                item.ModView = mod_view;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a message, focuses the
        /// control and returns false; a name of only spaces counts as blank.
        /// </summary>
        private bool IsDataValid()
        {
            if (RoleNameBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(@"Role name can't be left blank");
                RoleNameBox.Focus();
                return false;
            }
            else
            {
                if ((bool)GroupRadio.IsChecked)
                {
                    if (GroupCombo.SelectedIndex < 0)
                    {
                        MessageDialog.ShowInformation(@"Please select a Validation code");
                        GroupCombo.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// All three radio handlers do the same thing: re-apply the row visibility for the newly
        /// checked radio.
        /// </summary>
        private void AuthSelection(object sender, RoutedEventArgs e)
        {
            RefreshDataModel();
        }

        private void AuthSelection2(object sender, RoutedEventArgs e)
        {
            RefreshDataModel();
        }

        private void AuthSelection3(object sender, RoutedEventArgs e)
        {
            RefreshDataModel();
        }

        /// <summary>
        /// All hides all five label/combo rows; Group shows all five; any other choice shows rows
        /// two to five and hides only the group row. Any exception here is swallowed, leaving the
        /// visibility as it was.
        /// </summary>
        private void RefreshDataModel()
        {
            try
            {
                if ((bool)AllRadio.IsChecked)
                {
                    GroupLabel.Visibility = System.Windows.Visibility.Collapsed;
                    SecondLabel.Visibility = System.Windows.Visibility.Collapsed;
                    ThirdLabel.Visibility = System.Windows.Visibility.Collapsed;
                    FourthLabel.Visibility = System.Windows.Visibility.Collapsed;
                    FifthLabel.Visibility = System.Windows.Visibility.Collapsed;

                    GroupCombo.Visibility = System.Windows.Visibility.Collapsed;
                    SecondCombo.Visibility = System.Windows.Visibility.Collapsed;
                    ThirdCombo.Visibility = System.Windows.Visibility.Collapsed;
                    FourthCombo.Visibility = System.Windows.Visibility.Collapsed;
                    FifthCombo.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if ((bool)GroupRadio.IsChecked)
                    {
                        GroupLabel.Visibility = System.Windows.Visibility.Visible;
                        SecondLabel.Visibility = System.Windows.Visibility.Visible;
                        ThirdLabel.Visibility = System.Windows.Visibility.Visible;
                        FourthLabel.Visibility = System.Windows.Visibility.Visible;
                        FifthLabel.Visibility = System.Windows.Visibility.Visible;

                        GroupCombo.Visibility = System.Windows.Visibility.Visible;
                        SecondCombo.Visibility = System.Windows.Visibility.Visible;
                        ThirdCombo.Visibility = System.Windows.Visibility.Visible;
                        FourthCombo.Visibility = System.Windows.Visibility.Visible;
                        FifthCombo.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        GroupLabel.Visibility = System.Windows.Visibility.Collapsed;
                        SecondLabel.Visibility = System.Windows.Visibility.Visible;
                        ThirdLabel.Visibility = System.Windows.Visibility.Visible;
                        FourthLabel.Visibility = System.Windows.Visibility.Visible;
                        FifthLabel.Visibility = System.Windows.Visibility.Visible;

                        GroupCombo.Visibility = System.Windows.Visibility.Collapsed;
                        SecondCombo.Visibility = System.Windows.Visibility.Visible;
                        ThirdCombo.Visibility = System.Windows.Visibility.Visible;
                        FourthCombo.Visibility = System.Windows.Visibility.Visible;
                        FifthCombo.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            catch (Exception er)
            {
            }
        }
    }
}
