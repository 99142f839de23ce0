/*
 * Lets the user split three caller-supplied lists (users, groups and roles) between an available
 * list box on the left and an assigned list box on the right, then sends the assigned ids to the
 * server and hands the response to the owner window. The constructor sorts each master list once,
 * by matching ids against a pipe-delimited string. The move and select-all handlers keep that
 * split and rebuild the target list in master order. After every change, each
 * *LatestSelectionChanged method works out the four button states for its pair again. OK needs at
 * least one assigned group; it builds the request in GetJSONForSecurity and, on success, passes
 * the response to the owner's BuildTree and sets DialogResult.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgApplySecurity.xaml
    /// </summary>
    public sealed partial class DlgApplySecurity : Window
    {
        /// <summary>
        /// Set from the constructor argument; it chooses between the two window titles and is sent
        /// as the isSecurityChecked item of the request.
        /// </summary>
        private bool isSecurityChecked = false;
        /// <summary>
        /// Master list of roles, holding the caller's own collection object and never modified
        /// here. Its order decides the order of both role list boxes, because every move rebuilds
        /// the target list by walking it.
        /// </summary>
        private ObservableCollection<UserRecord> bindableRole = null;
        /// <summary>
        /// Master list of groups, used the same way as the role master list; GetItemId supplies its
        /// GroupCode ids.
        /// </summary>
        private ObservableCollection<ApplicationItem> bindableGroup = null;
        /// <summary>
        /// Master list of users; GetId supplies the ids matched at construction and sent as
        /// PageCode items.
        /// </summary>
        private ObservableCollection<SequenceGroup> bindableUser = null;
        /// <summary>
        /// Each available/assigned pair is the ItemsSource of a left and a right list box.
        /// Construction places every master item in one of the two, and the handlers only move
        /// items between them or refill both from the master list.
        /// </summary>
        private ObservableCollection<SequenceGroup> availableUsers = null;
        private ObservableCollection<SequenceGroup> assignedUsers = null;
        private ObservableCollection<ApplicationItem> availableGroups = null;
        private ObservableCollection<ApplicationItem> assignedGroups = null;
        private ObservableCollection<UserRecord> availableRoles = null;
        private ObservableCollection<UserRecord> assignedRoles = null;

        /// <summary>
        /// The txtUsed* strings list the ids that start out assigned, matched as "|id|" substrings,
        /// as AdmManageApp joins them. Each must start and end with a pipe, and the ids must be lower
        /// case. For example "|r1|r2|" puts roles "R1" and "r2 " on the right and all others on the left. A null
        /// string makes Contains throw, and an empty string leaves every item available.
        /// </summary>
        public DlgApplySecurity(Window parent, string txtUsedRoles, string txtUsedUsers, string txtUsedGroups, ObservableCollection<UserRecord> allRoles, ObservableCollection<SequenceGroup> allUsers, ObservableCollection<ApplicationItem> allGroups, bool securityChecked)
        {
            // Must come first: it creates the named list boxes and buttons that the
            // txtUsed*Changed calls below read and enable.
            this.InitializeComponent();

            //Set Parent Window
            this.Owner = parent;
            this.ResizeMode = ResizeMode.NoResize;
            // The six working collections are created empty before the filter calls, because those
            // calls only append to them.
            this.availableUsers = new ObservableCollection<SequenceGroup>();
            this.assignedUsers = new ObservableCollection<SequenceGroup>();
            this.availableGroups = new ObservableCollection<ApplicationItem>();
            this.assignedGroups = new ObservableCollection<ApplicationItem>();
            this.availableRoles = new ObservableCollection<UserRecord>();
            this.assignedRoles = new ObservableCollection<UserRecord>();


            this.isSecurityChecked = securityChecked;
            // The flag only switches between two fixed title strings here; the same flag goes into
            // the request later.
            if (securityChecked)
            {
                this.Title = "txtSecurityApply";
            }else
            {
                this.Title = "txtSecurityRemove";
            }
            // The dialog is centred on the owner and made 50 pixels shorter, so a 700-pixel owner
            // gives a 650-pixel dialog. parent must be non-null here, and an owner shorter than 50
            // pixels gives a negative height, which WPF rejects with an exception.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Height = parent.Height - 50;
            this.Width = 650;

            // The master lists must be stored before the filter calls, which iterate them. The
            // three pairs share no state, so the order groups, roles, users does not change the
            // result.
            this.bindableUser = allUsers;
            this.bindableGroup = allGroups;
            this.bindableRole = allRoles;
            txtUsedGroupsChanged(txtUsedGroups);
            txtUsedRolesChanged(txtUsedRoles);
            txtUsedUsersChanged(txtUsedUsers);

        }

        #region Button_Events

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, and nothing is
            // sent.
            this.Close();
        }

        private void btnOKClick(object sender, RoutedEventArgs e)
        {
            // While the blocking request runs on the UI thread, the button stays disabled and the
            // busy cursor shows. The finally block restores both whether validation fails, the
            // response fails or an exception escapes.
            this.ApplyButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                // Only groups are required; users and roles may both be empty, in which case their
                // counts go out as 0 with no code items.
                if (this.assignedGroups.Count <= 0)
                {
                    MessageDialog.ShowInformation("txtSecurityValidationEmptyGroup");
                    AssignedGroupsList.Focus();
                }
                else
                {
                    Prototype.Business.Model.Transport.RequestGenerator rqGenSecure = this.GetJSONForSecurity();
                    ServiceRequestHandler cacheMang = new ServiceRequestHandler();
                    Prototype.Business.Model.Transport.ResponseReader resp = cacheMang.SendRequest(rqGenSecure, true);
                    // On a failed response the dialog stays open with the lists as the user left
                    // them, and this method shows no message.
                    if (resp.IsSuccess)
                    {
                        // The cast needs the owner given to the constructor to be an AdmManageApp.
                        // The owner's tree is rebuilt from the response before the dialog closes.
                        AdmManageApp parent = (AdmManageApp)Owner;
                        parent.BuildTree(resp.Response);
                        // Setting DialogResult closes the window and makes ShowDialog return true;
                        // this needs the dialog to have been opened with ShowDialog.
                        this.DialogResult = true;
                    }
                }
            }
            finally
            {
                // This also runs after DialogResult has closed the window, where resetting the
                // cursor and button has no visible effect.
                this.Cursor = null;
                this.ApplyButton.IsEnabled = true;
            }
        }



        /// <summary>
        /// Builds the request: the flag, three counts, then one indexed item for each assigned
        /// user, role and group, in list order. Example: users [A,B], role [R] and group [G] give
        /// UnSelectedGroupCount 1, UnSelectedPageCount 2, CreatedPagesCount 1, PageCode0 and
        /// PageCode1 from the users, CreatedPageCode0 from the role and GroupCode0 from the group.
        /// </summary>
        private Prototype.Business.Model.Transport.RequestGenerator GetJSONForSecurity()
        {

            Prototype.Business.Model.Transport.RequestGenerator rqGenSecure = new Prototype.Business.Model.Transport.RequestGenerator(Prototype.Business.Model.Transport.PrototypeModules.ADMIN
                                                                      , Prototype.Business.Model.Transport.PrototypeAction.SECURITY
                                                                      , "LoadSecurity");

            // bool.ToString gives "True" or "False".
            rqGenSecure.AddItem("isSecurityChecked", this.isSecurityChecked.ToString());
            // Each count tells how many indexed keys follow: UnSelectedGroupCount pairs with
            // GroupCode, UnSelectedPageCount with PageCode from the users, and CreatedPagesCount
            // with CreatedPageCode from the roles.
            rqGenSecure.AddItem("UnSelectedGroupCount", this.assignedGroups.Count.ToString());
            rqGenSecure.AddItem("UnSelectedPageCount", this.assignedUsers.Count.ToString());
            rqGenSecure.AddItem("CreatedPagesCount", this.assignedRoles.Count.ToString());
            // Indexes start at 0 and follow the assigned list's current order, which is master
            // order because every move and select-all builds it that way.
            for (int cnt = 0; cnt < this.assignedUsers.Count; cnt++)
            {
                SequenceGroup assignedUser = this.assignedUsers[cnt];
                rqGenSecure.AddItem("PageCode" + cnt, assignedUser.GetId());
            }

            for(int cnt = 0;cnt < this.assignedRoles.Count; cnt++)
            {
                UserRecord assignedRole = this.assignedRoles[cnt];
                rqGenSecure.AddItem("CreatedPageCode" + cnt, assignedRole.GetUserId());
            }

            //Add AppGroups
            for (int gcnt = 0; gcnt < this.assignedGroups.Count; gcnt++)
            {
                ApplicationItem appGroup = this.assignedGroups[gcnt];
                rqGenSecure.AddItem("GroupCode" + gcnt, appGroup.GetItemId());
            }
            return rqGenSecure;
        }

        #region Users_Moving_Events

        //Select all users
        private void btnSelectAllUsersClick(object sender, RoutedEventArgs e)
        {
            // The right list is refilled from the master list rather than appended to, so users
            // already assigned are not added twice and the order matches the master list.
            this.assignedUsers.Clear();
            foreach (SequenceGroup user in this.bindableUser)
            {
                this.assignedUsers.Add(user);
            }
            // The left list is cleared only after the copy. UserLatestSelectionChanged then works
            // out all four buttons again from the new counts and selections.
            this.availableUsers.Clear();
            this.UserLatestSelectionChanged();
        }

        //Deselect all users
        private void btnDeselectAllUsersClick(object sender, RoutedEventArgs e)
        {
            // Mirror of select-all: every master user goes to the left in master order and the
            // right list is emptied.
            this.availableUsers.Clear();
            foreach (SequenceGroup user in this.bindableUser)
            {
                this.availableUsers.Add(user);
            }
            this.assignedUsers.Clear();
            this.UserLatestSelectionChanged();
        }

        //Move selected users to left list
        private void btnMoveSelectedUsersLeftClick(object sender, RoutedEventArgs e)
        {
            // RemoveUserButton is only enabled while the right list has a selection, so this
            // branch is a fallback. All six move handlers use the same message key.
            if (AssignedUsersList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AssignedUsersList.Focus();
            }
            else
            {
                // SelectedItems is copied first because removing an item from the bound collection
                // also drops it from the list box's selection, which would shift the indexes of a
                // loop over SelectedItems.
                System.Collections.Generic.List<SequenceGroup> selectedUsers = new System.Collections.Generic.List<SequenceGroup>();
                for (int sCnt = 0; sCnt < this.AssignedUsersList.SelectedItems.Count; sCnt++)
                {
                    SequenceGroup user = (SequenceGroup)this.AssignedUsersList.SelectedItems[sCnt];
                    selectedUsers.Add(user);
                }

                for (int slCnt = 0; slCnt < selectedUsers.Count; slCnt++)
                {
                    SequenceGroup user = selectedUsers[slCnt];
                    this.assignedUsers.Remove(user);
                }

                // The copy is then reused: adding the users already on the left turns it into the
                // full set the left list should hold afterwards.
                for (int lCnt = 0; lCnt < this.availableUsers.Count; lCnt++)
                {
                    SequenceGroup user = this.availableUsers[lCnt];
                    selectedUsers.Add(user);
                }

                // Rebuilding from the master list keeps the left list in master order instead of
                // appending moved users at the end. Example: master [A,B,C,D], left [B], and
                // moving C and A from the right gives the set {C,A,B} and the left list [A,B,C].
                // Contains is a linear search using Equals, so a rebuild costs the master size
                // times the set size.
                this.availableUsers.Clear();
                for (int nCnt = 0; nCnt < this.bindableUser.Count; nCnt++)
                {
                    SequenceGroup user = this.bindableUser[nCnt];
                    if (selectedUsers.Contains(user))
                    {
                        this.availableUsers.Add(user);
                    }
                }
                // Every selected user was moved, so the right list has no selection left and the
                // refresh disables Remove.
                this.UserLatestSelectionChanged();
            }
        }

        //Move selected users to right list
        private void btnMoveSelectedUsersRightClick(object sender, RoutedEventArgs e)
        {
            // Mirror of the left move with the two lists swapped; the right list ends in master
            // order.
            if (AvailableUsersList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AvailableUsersList.Focus();
            }
            else
            {
                // Copied before any removal for the same reason as in the left move.
                System.Collections.Generic.List<SequenceGroup> selectedUsers = new System.Collections.Generic.List<SequenceGroup>();
                for (int sCnt = 0; sCnt < this.AvailableUsersList.SelectedItems.Count; sCnt++)
                {
                    SequenceGroup user = (SequenceGroup)this.AvailableUsersList.SelectedItems[sCnt];
                    selectedUsers.Add(user);
                }

                for (int slCnt = 0; slCnt < selectedUsers.Count; slCnt++)
                {
                    SequenceGroup user = selectedUsers[slCnt];
                    this.availableUsers.Remove(user);
                }

                for (int lCnt = 0; lCnt < this.assignedUsers.Count; lCnt++)
                {
                    SequenceGroup user = this.assignedUsers[lCnt];
                    selectedUsers.Add(user);
                }

                // The right list is rebuilt from the master list, so the request's PageCode
                // indexes follow master order, not click order.
                this.assignedUsers.Clear();
                for (int nCnt = 0; nCnt < this.bindableUser.Count; nCnt++)
                {
                    SequenceGroup user = this.bindableUser[nCnt];
                    if (selectedUsers.Contains(user))
                    {
                        this.assignedUsers.Add(user);
                    }
                }
                this.UserLatestSelectionChanged();
            }
        }
        #endregion

        #region Groups_Moving_Events

        //Select all Groups
        private void btnSelectAllGroupsClick(object sender, RoutedEventArgs e)
        {
            // Same pattern as the user select-all, applied to groups; afterwards OK's non-empty
            // group check passes if the master list has any group.
            this.assignedGroups.Clear();
            foreach (ApplicationItem appGroup in this.bindableGroup)
            {
                this.assignedGroups.Add(appGroup);
            }
            this.availableGroups.Clear();
            this.GroupLatestSelectionChanged();
        }

        //Deselect all Groups
        private void btnDeselectAllGroupsClick(object sender, RoutedEventArgs e)
        {
            // Deselecting all groups empties the right list, so OK will refuse to send until a
            // group is moved back.
            this.availableGroups.Clear();
            foreach (ApplicationItem appGroup in this.bindableGroup)
            {
                this.availableGroups.Add(appGroup);
            }
            this.assignedGroups.Clear();
            this.GroupLatestSelectionChanged();
        }

        //Move selected groups to left list
        private void btnMoveSelectedGroupsLeftClick(object sender, RoutedEventArgs e)
        {
            // The same fallback guard as the user lists; RemoveGroupButton is already disabled
            // without a selection.
            if (AssignedGroupsList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AssignedGroupsList.Focus();
            }
            else
            {
                // Copied before removal because removing items from the bound collection changes
                // SelectedItems.
                System.Collections.Generic.List<ApplicationItem> selectedAppGroup = new System.Collections.Generic.List<ApplicationItem>();
                for (int sCnt = 0; sCnt < this.AssignedGroupsList.SelectedItems.Count; sCnt++)
                {
                    ApplicationItem appGroup = (ApplicationItem)this.AssignedGroupsList.SelectedItems[sCnt];
                    selectedAppGroup.Add(appGroup);
                }

                for (int slCnt = 0; slCnt < selectedAppGroup.Count; slCnt++)
                {
                    ApplicationItem appGroup = selectedAppGroup[slCnt];
                    this.assignedGroups.Remove(appGroup);
                }

                // Groups already on the left join the moved ones so that the rebuild below covers
                // the whole left set.
                for (int lCnt = 0; lCnt < this.availableGroups.Count; lCnt++)
                {
                    ApplicationItem appGroup = this.availableGroups[lCnt];
                    selectedAppGroup.Add(appGroup);
                }

                // The left list is rebuilt in master order; see the user left move for a worked
                // example.
                this.availableGroups.Clear();
                for (int nCnt = 0; nCnt < this.bindableGroup.Count; nCnt++)
                {
                    ApplicationItem appGroup = this.bindableGroup[nCnt];
                    if (selectedAppGroup.Contains(appGroup))
                    {
                        this.availableGroups.Add(appGroup);
                    }
                }
                this.GroupLatestSelectionChanged();
            }
        }

        //Move selected groups to right list
        private void btnMoveSelectedGroupsRightClick(object sender, RoutedEventArgs e)
        {
            // Moving groups right is what lets OK pass its non-empty group check.
            if (AvailableGroupsList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AvailableGroupsList.Focus();
            }
            else
            {

                // The selection is copied before the available list is changed, because removals
                // also drop items from the selection.
                System.Collections.Generic.List<ApplicationItem> selectedAppGroup = new System.Collections.Generic.List<ApplicationItem>();


                for (int sCnt = 0; sCnt < this.AvailableGroupsList.SelectedItems.Count; sCnt++)
                {
                    ApplicationItem appGroup = (ApplicationItem)this.AvailableGroupsList.SelectedItems[sCnt];
                    selectedAppGroup.Add(appGroup);
                }

                for (int slCnt = 0; slCnt < selectedAppGroup.Count; slCnt++)
                {
                    ApplicationItem appGroup = selectedAppGroup[slCnt];
                    this.availableGroups.Remove(appGroup);
                }

                // The current right-hand groups join the moved ones so that the rebuild keeps
                // them.
                for (int lCnt = 0; lCnt < this.assignedGroups.Count; lCnt++)
                {
                    ApplicationItem appGroup = this.assignedGroups[lCnt];
                    selectedAppGroup.Add(appGroup);
                }

                // The rebuild in master order fixes the GroupCode indexes sent by
                // GetJSONForSecurity.
                this.assignedGroups.Clear();
                for (int nCnt = 0; nCnt < this.bindableGroup.Count; nCnt++)
                {
                    ApplicationItem bmGroup = this.bindableGroup[nCnt];
                    if (selectedAppGroup.Contains(bmGroup))
                    {
                        this.assignedGroups.Add(bmGroup);
                    }
                }
                this.GroupLatestSelectionChanged();
            }
        }
        #endregion

        #region Roles_Moving_Events

        //Select all roles
        private void btnSelectAllRolesClick(object sender, RoutedEventArgs e)
        {
            // Same pattern for roles: the right list becomes the whole master list in master order
            // and the left list is emptied.
            this.assignedRoles.Clear();
            foreach (UserRecord role in this.bindableRole)
            {
                this.assignedRoles.Add(role);
            }
            this.availableRoles.Clear();
            this.RoleLatestSelectionChanged();
        }

        //Deselect all roles
        private void btnDeselectAllRolesClick(object sender, RoutedEventArgs e)
        {
            // Every role goes back to the left, so CreatedPagesCount will be sent as 0.
            this.availableRoles.Clear();
            foreach (UserRecord role in this.bindableRole)
            {
                this.availableRoles.Add(role);
            }
            this.assignedRoles.Clear();
            this.RoleLatestSelectionChanged();
        }

        //Move selected roles to left list
        private void btnMoveSelectedRolesLeftClick(object sender, RoutedEventArgs e)
        {
            // Fallback guard; RemoveRoleButton is disabled while the right list has no selection.
            if (AssignedRolesList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AssignedRolesList.Focus();
            }
            else
            {
                // Copied before removal, as in the user and group moves.
                System.Collections.Generic.List<UserRecord> selectedRoles = new System.Collections.Generic.List<UserRecord>();
                for (int sCnt = 0; sCnt < this.AssignedRolesList.SelectedItems.Count; sCnt++)
                {
                    UserRecord role = (UserRecord)this.AssignedRolesList.SelectedItems[sCnt];
                    selectedRoles.Add(role);
                }

                for (int slCnt = 0; slCnt < selectedRoles.Count; slCnt++)
                {
                    UserRecord role = selectedRoles[slCnt];
                    this.assignedRoles.Remove(role);
                }

                // Roles already on the left are added so that the rebuild keeps them.
                for (int lCnt = 0; lCnt < this.availableRoles.Count; lCnt++)
                {
                    UserRecord role = this.availableRoles[lCnt];
                    selectedRoles.Add(role);
                }

                // Rebuilt in master order, so the left list does not depend on the order of
                // clicks.
                this.availableRoles.Clear();
                for (int nCnt = 0; nCnt < this.bindableRole.Count; nCnt++)
                {
                    UserRecord role = this.bindableRole[nCnt];
                    if (selectedRoles.Contains(role))
                    {
                        this.availableRoles.Add(role);
                    }
                }
                this.RoleLatestSelectionChanged();
            }
        }

        //Move selected roles to right list
        private void btnMoveSelectedRolesRightClick(object sender, RoutedEventArgs e)
        {
            // Fallback guard for the left role list with nothing selected.
            if (AvailableRolesList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("txtSecuritySelectGroups");
                AvailableRolesList.Focus();
            }
            else
            {
                // The selection is copied before the available roles are changed.
                System.Collections.Generic.List<UserRecord> selectedRoles = new System.Collections.Generic.List<UserRecord>();
                for (int sCnt = 0; sCnt < this.AvailableRolesList.SelectedItems.Count; sCnt++)
                {
                    UserRecord role = (UserRecord)this.AvailableRolesList.SelectedItems[sCnt];
                    selectedRoles.Add(role);
                }

                for (int slCnt = 0; slCnt < selectedRoles.Count; slCnt++)
                {
                    UserRecord role = selectedRoles[slCnt];
                    this.availableRoles.Remove(role);
                }

                // The roles already assigned join the moved ones for the rebuild.
                for (int lCnt = 0; lCnt < this.assignedRoles.Count; lCnt++)
                {
                    UserRecord role = this.assignedRoles[lCnt];
                    selectedRoles.Add(role);
                }

                // The rebuild fixes the CreatedPageCode indexes in master order.
                this.assignedRoles.Clear();
                for (int nCnt = 0; nCnt < this.bindableRole.Count; nCnt++)
                {
                    UserRecord role = this.bindableRole[nCnt];
                    if (selectedRoles.Contains(role))
                    {
                        this.assignedRoles.Add(role);
                    }
                }
                this.RoleLatestSelectionChanged();
            }
        }
        #endregion

        #endregion

        #region changing_lists
        /// <summary>
        /// Sorts the master users once, at construction. It only appends, so it relies on the
        /// constructor having left both collections empty, and a second call would list each user
        /// twice. The key is the id lowercased and trimmed: an id of " U7 " is looked up as "|u7|".
        /// The surrounding pipes stop id u1 from matching inside "|u12|".
        /// </summary>
        private void txtUsedUsersChanged(string filterTXT)
        {
            // These four disables are overwritten by the UserLatestSelectionChanged call at the
            // end.
            this.AddAllUsersButton.IsEnabled = false;
            this.AddUserButton.IsEnabled = false;
            this.RemoveAllUsersButton.IsEnabled = false;
            this.RemoveUserButton.IsEnabled = false;

            for (int cnt = 0; cnt < this.bindableUser.Count; cnt++)
            {
                SequenceGroup user = bindableUser[cnt];
                bool isPresent = filterTXT.Contains("|" + user.GetId().ToLower().Trim() + "|");
                if (isPresent)
                {
                    this.assignedUsers.Add(user);
                }
                else
                {
                    this.availableUsers.Add(user);
                }
            }

            // ItemsSource is set only after filling. Later moves change these same collection
            // objects, so the list boxes follow through collection-change notifications without
            // being bound again.
            this.AssignedUsersList.ItemsSource = this.assignedUsers;
            this.AssignedUsersList.DisplayMemberPath = "GroupName";

            this.AvailableUsersList.ItemsSource = this.availableUsers;
            this.AvailableUsersList.DisplayMemberPath = "GroupName";

            //Enable controls based on recordcount
            this.UserLatestSelectionChanged();
        }


        /// <summary>
        /// Both list boxes' selection events lead to the same refresh, because the Add and Remove
        /// buttons each depend on one list's selection.
        /// </summary>
        private void lstAssignedUsersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UserLatestSelectionChanged();
        }

        private void lstAvailableUsersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UserLatestSelectionChanged();
        }

        /// <summary>
        /// Works out all four user buttons again from scratch. Remove all needs a non-empty right
        /// list, Add all a non-empty left list, Remove a selection on the right, and Add a
        /// selection on the left. Example: left [A,B] with A selected and an empty right list
        /// enable only Add all and Add.
        /// </summary>
        private void UserLatestSelectionChanged()
        {
            this.AddAllUsersButton.IsEnabled = false;
            this.RemoveAllUsersButton.IsEnabled = false;
            this.AddUserButton.IsEnabled = false;
            this.RemoveUserButton.IsEnabled = false;

            if (this.assignedUsers.Count > 0)
            {
                this.RemoveAllUsersButton.IsEnabled = true;
            }

            if (this.availableUsers.Count > 0)
            {
                this.AddAllUsersButton.IsEnabled = true;
            }

            if (AssignedUsersList.SelectedItems.Count > 0)
            {
                this.RemoveUserButton.IsEnabled = true;
            }

            if (AvailableUsersList.SelectedItems.Count > 0)
            {
                this.AddUserButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sorts the master groups with the same pipe-delimited lowercase, trimmed match on
        /// GetItemId, and also relies on empty collections.
        /// </summary>
        private void txtUsedGroupsChanged(string filterTXT)
        {
            this.AddAllGroupsButton.IsEnabled = false;
            this.AddGroupButton.IsEnabled = false;
            this.RemoveAllGroupsButton.IsEnabled = false;
            this.RemoveGroupButton.IsEnabled = false;

            for (int cnt = 0; cnt < this.bindableGroup.Count; cnt++)
            {
                ApplicationItem appGroup = bindableGroup[cnt];
                bool isPresent = filterTXT.Contains("|" + appGroup.GetItemId().ToLower().Trim() + "|");
                if (isPresent)
                {
                    this.assignedGroups.Add(appGroup);
                }
                else
                {
                    this.availableGroups.Add(appGroup);
                }
            }

            // Bound once after filling; group rows show the AppName property.
            this.AssignedGroupsList.ItemsSource = this.assignedGroups;
            this.AssignedGroupsList.DisplayMemberPath = "AppName";

            this.AvailableGroupsList.ItemsSource = this.availableGroups;
            this.AvailableGroupsList.DisplayMemberPath = "AppName";


            //Enable controls based on recordcount
            this.GroupLatestSelectionChanged();
        }


        /// <summary>
        /// Selection in either group list can change which of the single-move buttons apply.
        /// </summary>
        private void lstAssignedGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GroupLatestSelectionChanged();
        }

        private void lstAvailableGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GroupLatestSelectionChanged();
        }


        /// <summary>
        /// Same four rules as the user refresh, applied to the group lists and buttons.
        /// </summary>
        private void GroupLatestSelectionChanged()
        {
            this.AddAllGroupsButton.IsEnabled = false;
            this.RemoveAllGroupsButton.IsEnabled = false;
            this.AddGroupButton.IsEnabled = false;
            this.RemoveGroupButton.IsEnabled = false;

            if (this.assignedGroups.Count > 0)
            {
                this.RemoveAllGroupsButton.IsEnabled = true;
            }

            if (this.availableGroups.Count > 0)
            {
                this.AddAllGroupsButton.IsEnabled = true;
            }

            if (AssignedGroupsList.SelectedItems.Count > 0)
            {
                this.RemoveGroupButton.IsEnabled = true;
            }

            if (AvailableGroupsList.SelectedItems.Count > 0)
            {
                this.AddGroupButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sorts the master roles by matching GetUserId, lowercased and trimmed, against the
        /// pipe-delimited string.
        /// </summary>
        private void txtUsedRolesChanged(string filterTXT)
        {
            this.AddAllRolesButton.IsEnabled = false;
            this.AddRoleButton.IsEnabled = false;
            this.RemoveAllRolesButton.IsEnabled = false;
            this.RemoveRoleButton.IsEnabled = false;

            for (int cnt = 0; cnt < this.bindableRole.Count; cnt++)
            {
                UserRecord role = bindableRole[cnt];
                bool isPresent = filterTXT.Contains("|" + role.GetUserId().ToLower().Trim() + "|");
                if (isPresent)
                {
                    this.assignedRoles.Add(role);
                }
                else
                {
                    this.availableRoles.Add(role);
                }
            }

            // Bound once after filling; role rows show the UserName property.
            this.AssignedRolesList.ItemsSource = this.assignedRoles;
            this.AssignedRolesList.DisplayMemberPath = "UserName";

            this.AvailableRolesList.ItemsSource = this.availableRoles;
            this.AvailableRolesList.DisplayMemberPath = "UserName";

            //Enable controls based on recordcount
            this.RoleLatestSelectionChanged();
        }


        /// <summary>
        /// Selection in either role list leads to the role refresh.
        /// </summary>
        private void lstAssignedRolesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RoleLatestSelectionChanged();
        }

        private void lstAvailableRolesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RoleLatestSelectionChanged();
        }

        /// <summary>
        /// Same four rules as the user refresh, applied to the role lists and buttons.
        /// </summary>
        private void RoleLatestSelectionChanged()
        {
            this.AddAllRolesButton.IsEnabled = false;
            this.RemoveAllRolesButton.IsEnabled = false;
            this.AddRoleButton.IsEnabled = false;
            this.RemoveRoleButton.IsEnabled = false;

            if (this.assignedRoles.Count > 0)
            {
                this.RemoveAllRolesButton.IsEnabled = true;
            }

            if (this.availableRoles.Count > 0)
            {
                this.AddAllRolesButton.IsEnabled = true;
            }

            if (AssignedRolesList.SelectedItems.Count > 0)
            {
                this.RemoveRoleButton.IsEnabled = true;
            }

            if (AvailableRolesList.SelectedItems.Count > 0)
            {
                this.AddRoleButton.IsEnabled = true;
            }
        }

        #endregion
    }
}
