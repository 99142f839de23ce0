/*
 * Adds a new user or edits an existing one in a dialog owned by the user-management window. When
 * the dialog is built it splits the model's group list into assigned and available lists and fills
 * the form from the user, if one was given. The accept button validates the form and builds a
 * keyed request from the form fields and assigned groups. It sends the request and, on success,
 * copies the values the response echoes back under the same keys into a new or existing
 * UserRecord. A null user means add mode, and every method branches on that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype {

    public sealed partial class DlgAddEditUser : Window {

        /// <summary>
        /// Null in add mode; in edit mode this is the record that DoSaveUser changes in place.
        /// </summary>
        private UserRecord _user = null;
        /// <summary>
        /// Owner window whose Model supplies the role list, the group list and the user list that
        /// new records join.
        /// </summary>
        private AdmUserManagement _mainWindow = null;
        /// <summary>
        /// Groups not assigned to the user, bound to AvailableListBox; together with
        /// _obsRolesSelected it splits the model's group list.
        /// </summary>
        private ObservableCollection<SequenceGroup> _obsRolesAvailables = null;
        /// <summary>
        /// Groups assigned to the user, bound to AssignedListBox; their ids are sent with the
        /// request in this list's order.
        /// </summary>
        private ObservableCollection<SequenceGroup> _obsRolesSelected = null;

        /// <summary>
        /// Both fields are assigned before DoLoadRoles and WindowLoader run, because both read
        /// them.
        /// </summary>
        public DlgAddEditUser(AdmUserManagement mainWindow, UserRecord user) {
            this.InitializeComponent();
            base.Owner = mainWindow;
            base.ResizeMode = ResizeMode.NoResize;
            _user = user;
            _mainWindow = mainWindow;

            // The dialog takes the owner's height; ResizeMode.NoResize above keeps it fixed.
            this.Height = mainWindow.Height;

            _obsRolesAvailables = new ObservableCollection<SequenceGroup>();
            _obsRolesSelected = new ObservableCollection<SequenceGroup>();
            bool isNew = (_user == null);
            if (isNew) {
                this.Title = "004_TITLE_ADD_USER";
            } else {
                this.Title = "005_TITLE_EDIT_USER";
            }

            // The group lists are split before the form fields are filled; neither step depends on
            // the other's controls.
            DoLoadRoles();
            WindowLoader();
        }

        private void WindowLoader() {
            // The combo box lists role permissions, and its selected item is later cast to
            // RolePermission when the request is built.
            OptionComboBox.ItemsSource = _mainWindow.Model.GF_GET_ListOf_UserRoles();
            OptionComboBox.DisplayMemberPath = "RoleName";

            bool isNew = (_user == null);
            if (isNew) {
                // New users start checked as active, and their module checkboxes start unchecked.
                ActiveCheckBox.IsChecked = true;
            } else {
                UserNameTextBox.Text = _user.UserName;
                FirstNameTextBox.Text = _user.FirstName;
                LastNameTextBox.Text = _user.LastName;
                EmailTextBox.Text = _user.Email;
                PhoneTextBox.Text = _user.Phone;
                CommentsTextBox.Text = _user.Comments;
                DepartmentTextBox.Text = _user.Department;
                TitleTextBox.Text = _user.Title;

                string modules = _user.Module.ToLower();
                ViewCheckBox.IsChecked = ((modules.Contains("gis")) || (modules.Contains("todos")));
                ExportCheckBox.IsChecked = ((modules.Contains("db")) || (modules.Contains("todos")));
                EditCheckBox.IsChecked = ((modules.Contains("qa")) || (modules.Contains("todos")));
                ActiveCheckBox.IsChecked = _user.Active;

                // Selects the combo entry whose role id equals the user's role key. Any exception
                // while matching is ignored, which leaves the combo box with no selection, and
                // validation then asks for one.
                try {
                    for (int index = 0; index < _mainWindow.Model.GF_GET_ListOf_UserRoles().Count; index++) {
                        string id = _mainWindow.Model.GF_GET_ListOf_UserRoles()[index].GetRoleId();
                        bool areEquals = TextOption.TextEquals(id, _user.GetRoleKey());
                        if (areEquals) {
                            OptionComboBox.SelectedIndex = index;
                            break;
                        }
                    }
                } catch {
                }
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs args) {
            this.Close();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs args) {
            // The button is disabled and the busy cursor shown for the whole operation. The
            // finally block restores both, even after the early return on failed validation.
            OkButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try {
                bool isValid = IsValidWindow();
                if (isValid == false) {
                    return;
                }
                RequestGenerator request = GetRequestGenerator();
                ServiceRequestHandler security = new ServiceRequestHandler();
                ResponseReader response = security.SendRequest(request, true);
                // On failure the dialog stays open with the entered values so the user can retry;
                // only a successful response closes it.
                if (response.IsSuccess) {
                    DoSaveUser(response);
                    this.Close();
                }
            } finally {
                this.Cursor = null;
                OkButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Add and edit send the same keys and differ only in the two leading items: add mode sends
        /// an empty id, edit mode the user's id. The trimmed text fields, the role id, the four
        /// checkbox states and the assigned groups follow.
        /// </summary>
        private RequestGenerator GetRequestGenerator() {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Administration, PrototypeAction.ManageUser, "Registro de Usuarios");
            bool isNew = (_user == null);
            if (isNew) {
                request.AddItem("EvX1Hq2W8XOWwWKY", string.Empty);
                request.AddItem("AbdH1W6Fk6AhRqW5", "ARZAEwEYD9Uf3_y8");
            } else {
                request.AddItem("EvX1Hq2W8XOWwWKY", _user.GetUserId());
                request.AddItem("AbdH1W6Fk6AhRqW5", "CEMHJNxeavaMrlCf");
            }
            request.AddItem("EvX1Hq2W8XOWwWKz", UserNameTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWwWKh", FirstNameTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWwWKK", LastNameTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWwWMf", TitleTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWw6Ea", CommentsTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWr6Qy", PhoneTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWr2Nj", DepartmentTextBox.Text.Trim());
            request.AddItem("EvX1Hq2W8XOWr6QF", EmailTextBox.Text.Trim());
            // The cast assumes a selection exists, which IsValidWindow has already checked before
            // this runs.
            RolePermission combo = (RolePermission)OptionComboBox.SelectedItem;
            request.AddItem("Co1EH93lc7IcyhzZ", combo.GetRoleId());
            request.AddItem("EvX1Hq2W8XOSwWsR", ActiveCheckBox.IsChecked.ToString());
            request.AddItem("EvX1Hq2W8XOSwWuH", ViewCheckBox.IsChecked.ToString());
            request.AddItem("EvX1Hq2W8XOSwWtX", EditCheckBox.IsChecked.ToString());
            request.AddItem("EvX1Hq2W8XOSwWtw", ExportCheckBox.IsChecked.ToString());
            // Each assigned group id goes under the same key plus its index (0, 1, 2…), and the
            // count follows so the response can be read back by index.
            for (int i = 0; i < _obsRolesSelected.Count; i++) {
                SequenceGroup item = _obsRolesSelected[i];
                request.AddItem("EvX1Hq2W8XOWw6Eb" + i.ToString(), item.GetId());
            }
            request.AddItem("EvX1Hq2W8XOWwWK2", _obsRolesSelected.Count.ToString());
            return request;
        }

        /// <summary>
        /// Responses that affected no records leave the model untouched. Otherwise every field is
        /// rebuilt from the response, not from the form, so the model holds what the service
        /// returned.
        /// </summary>
        private void DoSaveUser(ResponseReader response) {
            if (response.RecordsAffected <= 0) {
                return;
            }
            string login = response.GetAttributeValue("EvX1Hq2W8XOWwWKz");
            string firtsName = response.GetAttributeValue("EvX1Hq2W8XOWwWKh");
            string lastName = response.GetAttributeValue("EvX1Hq2W8XOWwWKK");
            string title = response.GetAttributeValue("EvX1Hq2W8XOWwWMf");
            string comments = response.GetAttributeValue("EvX1Hq2W8XOWw6Ea");
            string phone = response.GetAttributeValue("EvX1Hq2W8XOWr6Qy");
            string department = response.GetAttributeValue("EvX1Hq2W8XOWr2Nj");
            string email = response.GetAttributeValue("EvX1Hq2W8XOWr6QF");
            string status = response.GetAttributeValue("Co1EH93lc7IcyhzZ");
            bool isActive = Boolean.Parse(response.GetAttributeValue("EvX1Hq2W8XOSwWsR"));
            bool showGIS = Boolean.Parse(response.GetAttributeValue("EvX1Hq2W8XOSwWuH"));
            bool showQA = Boolean.Parse(response.GetAttributeValue("EvX1Hq2W8XOSwWtX"));
            bool showDB = Boolean.Parse(response.GetAttributeValue("EvX1Hq2W8XOSwWtw"));
            // The three module flags are turned back into the text form that WindowLoader parses.
            string modules = DoWriteModules(showGIS, showDB, showQA);
            string rolecodes = string.Empty;
            // Reads back the indexed group ids that GetRequestGenerator wrote, using the count
            // echoed in the response.
            int countRolesSelected = Int32.Parse(response.GetAttributeValue("EvX1Hq2W8XOWwWK2"));
            for (int i = 0; i < countRolesSelected; i++) {
                string code = response.GetAttributeValue("EvX1Hq2W8XOWw6Eb" + i.ToString());
                rolecodes = rolecodes + "|" + code;
            }
            // Strips the leading separator and wraps the result in pipes, so ids "a" and "b" build
            // "|a|b" and end up as "|a|b|". With no groups the value stays empty.
            rolecodes = rolecodes.Trim(new char[] { '|' }).Trim();
            if (rolecodes.Length > 0) {
                rolecodes = "|" + rolecodes + "|";
            }

            bool isNew = (_user == null);
            // A new record is built and appended to the model's user list; in edit mode the
            // existing record is updated in place instead.
            if (isNew) {
                string register = response.GetAttributeValue("AbdH1W6Fk6AhRqW5");
                UserRecord user = new UserRecord(null, _mainWindow.Model);
                user.UserName = login;
                user.FirstName = firtsName;
                user.LastName = lastName;
                user.Title = title;
                user.Comments = comments;
                user.Phone = phone;
                user.Department = department;
                user.Email = email;
                user.SetRoleKey(status);
                user.Active = isActive;
                user.Module = modules;
                user.SetMemberInput(rolecodes);
                // The role name is reloaded after SetRoleKey so the record shows the role that was
                // just saved.
                user.LoadRoleName(_mainWindow.Model);
                _mainWindow.Model.GF_GET_ListOf_Users().Add(user);
            } else {
                UserRecord user = _user;
                user.UserName = login;
                user.FirstName = firtsName;
                user.LastName = lastName;
                user.Title = title;
                user.Comments = comments;
                user.Phone = phone;
                user.Department = department;
                user.Email = email;
                user.SetRoleKey(status);
                user.Active = isActive;
                user.Module = modules;
                user.SetMemberInput(rolecodes);
                user.LoadRoleName(_mainWindow.Model);
            }
        }

        private string DoWriteModules(bool gis, bool db, bool qa) {
            string listModules = string.Empty;
            if (gis) {
                listModules = "GIS";
            }
            if (db) {
                listModules = listModules + ", DB";
            }
            if (qa) {
                listModules = listModules + "QA";
            }
            if ((gis && db) && qa) {
                listModules = "Todos";
            }
            listModules = listModules.Trim(new char[] { ',' }).Trim();
            return listModules;
        }

        /// <summary>
        /// Checks login, email and role selection in that order. It stops at the first gap, shows
        /// its message and focuses that control.
        /// </summary>
        private bool IsValidWindow() {
            bool hasLogin = UserNameTextBox.Text.Trim().Length > 0;
            if (hasLogin == false) {
                MessageDialog.ShowInformation("003_USER_LOGIN");
                UserNameTextBox.Focus();
                return false;
            }
            bool hasEmail = EmailTextBox.Text.Trim().Length > 0;
            if (hasEmail == false) {
                MessageDialog.ShowInformation("007_USER_EMAIL");
                EmailTextBox.Focus();
                return false;
            }
            bool hasStatus = OptionComboBox.SelectedIndex >= 0;
            if (hasStatus == false) {
                MessageDialog.ShowInformation("008_USER_STATUS");
                OptionComboBox.Focus();
                return false;
            }
            return true;
        }

        private void lsbRolesAvailables_SelectionChanged(object sender, SelectionChangedEventArgs args) {
            EnableWindow();
        }

        private void lsbRolesSelected_SelectionChanged(object sender, SelectionChangedEventArgs args) {
            EnableWindow();
        }

        /// <summary>
        /// Resets all four move buttons and then enables each one from the current list counts and
        /// selections. Every change to either list or its selection calls this method.
        /// </summary>
        private void EnableWindow() {
            AddAllButton.IsEnabled = false;
            RemoveAllButton.IsEnabled = false;
            AddButton.IsEnabled = false;
            RemoveButton.IsEnabled = false;
            bool hasRolesAvailable = _obsRolesAvailables.Count > 0;
            if (hasRolesAvailable) {
                AddAllButton.IsEnabled = true;
            }
            bool hasRolesSelected = _obsRolesSelected.Count > 0;
            if (hasRolesSelected) {
                RemoveAllButton.IsEnabled = true;
            }
            bool hasATDAvailableSelected = AvailableListBox.SelectedItems.Count > 0;
            if (hasATDAvailableSelected) {
                AddButton.IsEnabled = true;
            }
            bool hasATDSelectedSelected = AssignedListBox.SelectedItems.Count > 0;
            if (hasATDSelectedSelected) {
                RemoveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Moves every group to the assigned side by rebuilding it from the model's full list, so
        /// the order follows the model.
        /// </summary>
        private void btnAddAll_Click(object sender, RoutedEventArgs args) {
            _obsRolesSelected.Clear();
            ObservableCollection<SequenceGroup> roles = _mainWindow.Model.GF_GET_ListOf_UserGroups();
            for (int i = 0; i < roles.Count; i++) {
                SequenceGroup item = roles[i];
                _obsRolesSelected.Add(item);
            }
            _obsRolesAvailables.Clear();
            EnableWindow();
        }

        /// <summary>
        /// The opposite of add-all: every group returns to the available side in model order, and
        /// nothing stays assigned.
        /// </summary>
        private void btnDelAll_Click(object sender, RoutedEventArgs args) {
            _obsRolesAvailables.Clear();
            ObservableCollection<SequenceGroup> roles = _mainWindow.Model.GF_GET_ListOf_UserGroups();
            for (int i = 0; i < roles.Count; i++) {
                SequenceGroup item = roles[i];
                _obsRolesAvailables.Add(item);
            }
            _obsRolesSelected.Clear();
            EnableWindow();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs args) {
            bool hasSelected = AvailableListBox.SelectedItems.Count > 0;
            if (hasSelected == false) {
                MessageDialog.ShowInformation("009_GRID_ROW");
                AvailableListBox.Focus();
                return;
            }
            // The selection is copied first, because removing items from the bound collection also
            // drops them from the list box's SelectedItems during the loop.
            List<SequenceGroup> listToAdd = new List<SequenceGroup>();
            for (int i = 0; i < AvailableListBox.SelectedItems.Count; i++) {
                SequenceGroup item = (SequenceGroup)AvailableListBox.SelectedItems[i];
                listToAdd.Add(item);
            }
            for (int i = 0; i < listToAdd.Count; i++) {
                SequenceGroup item = listToAdd[i];
                _obsRolesAvailables.Remove(item);
            }
            // The groups already assigned join the newly chosen ones, and the assigned list is
            // then rebuilt from the model's group list. This keeps the model's order, not the
            // click order.
            for (int i = 0; i < _obsRolesSelected.Count; i++) {
                SequenceGroup item = _obsRolesSelected[i];
                listToAdd.Add(item);
            }
            _obsRolesSelected.Clear();
            ObservableCollection<SequenceGroup> roles = _mainWindow.Model.GF_GET_ListOf_UserGroups();
            for (int i = 0; i < roles.Count; i++) {
                SequenceGroup item = roles[i];
                bool toInclude = listToAdd.Contains(item);
                if (toInclude) {
                    _obsRolesSelected.Add(item);
                }
            }
            EnableWindow();
        }

        private void btnDel_Click(object sender, RoutedEventArgs args) {
            bool hasSelected = AssignedListBox.SelectedItems.Count > 0;
            if (hasSelected == false) {
                MessageDialog.ShowInformation("009_GRID_ROW");
                AssignedListBox.Focus();
                return;
            }
            // Mirrors btnAdd_Click: the selected assigned groups are copied, removed and merged
            // with the available ones. The available list is then rebuilt in model order.
            List<SequenceGroup> listToAdd = new List<SequenceGroup>();
            for (int i = 0; i < AssignedListBox.SelectedItems.Count; i++) {
                SequenceGroup item = (SequenceGroup)AssignedListBox.SelectedItems[i];
                listToAdd.Add(item);
            }
            for (int i = 0; i < listToAdd.Count; i++) {
                SequenceGroup item = listToAdd[i];
                _obsRolesSelected.Remove(item);
            }
            for (int i = 0; i < _obsRolesAvailables.Count; i++) {
                SequenceGroup item = _obsRolesAvailables[i];
                listToAdd.Add(item);
            }
            _obsRolesAvailables.Clear();
            ObservableCollection<SequenceGroup> roles = _mainWindow.Model.GF_GET_ListOf_UserGroups();
            for (int i = 0; i < roles.Count; i++) {
                SequenceGroup item = roles[i];
                bool toInclude = listToAdd.Contains(item);
                if (toInclude) {
                    _obsRolesAvailables.Add(item);
                }
            }
            EnableWindow();
        }

        /// <summary>
        /// Splits the model's groups between the two lists. In add mode every group is available;
        /// in edit mode a group is assigned when its id appears in the user's stored member codes.
        /// </summary>
        private void DoLoadRoles() {
            this.AddAllButton.IsEnabled = false;
            this.AddButton.IsEnabled = false;
            this.RemoveAllButton.IsEnabled = false;
            this.RemoveButton.IsEnabled = false;
            ObservableCollection<SequenceGroup> roles = _mainWindow.Model.GF_GET_ListOf_UserGroups();
            string rolecodes = string.Empty;
            bool isEdition = _user != null;
            if (isEdition) {
                rolecodes = _user.GetMemberInput();
                // Commas and semicolons become pipes, and the codes are lower-cased and wrapped in
                // pipes. For example, "A,B" becomes "|a|b|", so the check below matches whole ids
                // only: "|b|" matches but "|ab|" does not.
                rolecodes = rolecodes.Replace(',', '|');
                rolecodes = rolecodes.Replace(';', '|');
                rolecodes = rolecodes.Trim(new char[] { '|' });
                rolecodes = "|" + rolecodes.Trim().ToLower() + "|";
            }
            for (int i = 0; i < roles.Count; i++) {
                SequenceGroup item = roles[i];
                string role = item.GetId().ToLower().Trim();
                string rolecode = "|" + role + "|";
                bool isNew = _user == null;
                if (isNew) {
                    _obsRolesAvailables.Add(item);
                } else {
                    bool toInclude = rolecodes.Contains(rolecode);
                    if (toInclude) {
                        _obsRolesSelected.Add(item);
                    } else {
                        _obsRolesAvailables.Add(item);
                    }
                }
            }
            // The collections are bound only after they are filled. Later moves change them in
            // place, so the list boxes update without rebinding.
            AssignedListBox.ItemsSource = _obsRolesSelected;
            AssignedListBox.DisplayMemberPath = "GroupName";
            AvailableListBox.ItemsSource = _obsRolesAvailables;
            AvailableListBox.DisplayMemberPath = "GroupName";
            EnableWindow();
        }
    }
}
