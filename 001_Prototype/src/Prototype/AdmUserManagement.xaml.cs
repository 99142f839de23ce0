/*
 * Loads business-area groups, roles, user groups, users and a key list from one service request
 * and shows the first four in grids, where they can be added, edited, deleted or made inactive.
 * The constructor calls LoadComponents, which calls ReloadData; on success CF_AddRoleGroups hands
 * each payload to a GF_Parse_ method. Each parse method clears one list and one id-to-name table
 * on Model, then refills them. Add and edit open modal dialogs that receive this window. Deletes
 * send a request and drop the row only when the service reports affected records, and the
 * SelectionChanged handlers enable edit and delete buttons only for a single selected row.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public partial class AdmUserManagement : Window
    {
        public Boolean HasChanges = false;
        /// <summary>
        /// Created once in the constructor and kept for the life of the window; the grids'
        /// ItemsSource point at its lists, which are cleared and refilled in place on each reload
        /// rather than replaced.
        /// </summary>
        internal AddressRuleSet Model = null;
        CurstomDateTimeConverter csdt = null;
        /// <summary>
        /// InitializeComponent must run first, because the resource lookup and LoadComponents both
        /// use objects and named buttons created from the XAML.
        /// </summary>
        public AdmUserManagement()
        {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            this.Model = new AddressRuleSet();
            // The cast throws if a resource exists under this key but has a different type.
            this.csdt = (CurstomDateTimeConverter)this.Resources[CD.stf];
            LoadComponents();
        }
        #region "Fetch Data"
        /// <summary>
        /// Resets Model, sizes the window and disables every edit, delete and remove button, so
        /// nothing can act on a row until a SelectionChanged handler sees exactly one selected.
        /// </summary>
        private void LoadComponents()
        {
            this.Model.ClearAll();
            // The window is 100 units smaller than the main window's restore size each way, e.g.
            // 1280 x 800 gives 1180 x 700.
            this.Width = MainWindow.RestoreWidth - 100d;
            this.Height = MainWindow.RestoreHeight - 100d;
            EditBusinessAreaGroupButton.IsEnabled = false;
            EditRoleButton.IsEnabled = false;
            EditUserGroupButton.IsEnabled = false;
            EditUserButton.IsEnabled = false;
            DeleteRoleButton.IsEnabled = false;
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            RemoveUserButton.IsEnabled = false;
            DeleteUserGroupButton.IsEnabled = false;
            DeleteUserButton.IsEnabled = false;
            // In LDAP mode the delete-user button is hidden outright; dgUsers_SelectionChanged
            // also enables it only in database mode.
            Boolean _windowsauth = Business.Model.Transport.ActiveSession.Instance.UserRoleDet.IsAuthModeLdap;
            if (_windowsauth == true)
            {
                DeleteUserButton.Visibility = Visibility.Collapsed;
            }
            ReloadData();
        }
        /// <summary>
        /// Public so that code holding this window can ask for a full refresh. A failed request
        /// still leaves the lists empty, because they are cleared before it is sent.
        /// </summary>
        public void ReloadData()
        {
            // Shows a busy cursor while the blocking request runs on the UI thread; it is reset at
            // the end of the method.
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            this.Model.GF_GET_ListOf_Groups().Clear();
            this.Model.GF_GET_ListOf_UserRoles().Clear();
            this.Model.GF_GET_ListOf_UserGroups().Clear();
            this.Model.GF_GET_ListOf_Users().Clear();
            RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Create, CD.gusr);
            ServiceRequestHandler _execDet = new ServiceRequestHandler();
            ResponseReader _responseData = _execDet.SendRequest(_reqResponse, true);
            if (_responseData.IsSuccess == true)
            {
                CF_AddRoleGroups(_responseData);
            }
            this.Cursor = null;
        }
        /// <summary>
        /// Maps the payloads to parsers: the key-list attribute goes to GF_Parse_Key, Data1 to
        /// groups, Response to roles, Data2 to user groups and the DataCR1 attribute to users.
        /// </summary>
        private void CF_AddRoleGroups(ResponseReader _responseData)
        {
            String _responseKey = _responseData.GetAttributeValue(CD.gusg_KeyList);
            String _DataCR1 = _responseData.GetAttributeValue(CD.gusg_DataCR1);
            String _Records = _responseData.Response;
            String _DataCur1 = _responseData.Data1;
            String _DataCur3 = _responseData.Data2;
            // The grids are bound again on each reload, but to the same list instances that the
            // parsers then fill.
            BusinessAreaGroupsGrid.ItemsSource = this.Model.GF_GET_ListOf_Groups();
            RolesGrid.ItemsSource = this.Model.GF_GET_ListOf_UserRoles();
            UserGroupsGrid.ItemsSource = this.Model.GF_GET_ListOf_UserGroups();
            UsersGrid.ItemsSource = this.Model.GF_GET_ListOf_Users();
            // The key list, business-area groups, roles and user groups are parsed before users,
            // so every lookup table on Model is already filled when each UserRecord is built with
            // that Model.
            GF_Parse_Key(_responseKey);
            GF_Parse_DataCur1(_DataCur1);
            GF_Parse_Response(_Records);
            GF_Parse_DataCur3(_DataCur3);
            GF_Parse_DataCR1(_DataCR1);
        }
        /// <summary>
        /// Builds one SectionGroup per child of the root element. LoadXml throws an XmlException on
        /// an empty or malformed string, which stops the remaining parsers in CF_AddRoleGroups.
        /// </summary>
        private void GF_Parse_DataCur1(String _DataCur1)
        {
            this.Model.GF_GET_ListOf_Groups().Clear();
            this.Model.HashGroupName.Clear();
            XmlDocument _DOC = new XmlDocument();
            // A null resolver stops LoadXml from fetching external DTDs or entities named in the
            // payload.
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_DataCur1);
            XmlNode _TS = _DOC.DocumentElement;
            // Every child node of the root, not only elements, is passed to a record constructor.
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                // The group gets Model so that it can reach Model's lookup data while it is built.
                SectionGroup _SBAGroup = new SectionGroup(_TBL, this.Model);
                this.Model.GF_GET_ListOf_Groups().Add(_SBAGroup);
                // Table keys are trimmed and lowercased, e.g. id " BA01 " is stored as "ba01", so
                // ids that differ only by case or spacing map to the same key.
                this.Model.HashGroupName.Add(_SBAGroup.GetSectionId().ToLower().Trim(), _SBAGroup.GroupName);
            }
        }
        /// <summary>
        /// Users are parsed last: UserRecord receives Model and is built after the other tables
        /// have been filled.
        /// </summary>
        private void GF_Parse_DataCR1(String _DataCR1)
        {
            this.Model.GF_GET_ListOf_Users().Clear();
            XmlDocument _DOC = new XmlDocument();
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_DataCR1);
            XmlNode _TS = _DOC.DocumentElement;
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                UserRecord _SUser = new UserRecord(_TBL, this.Model);
                this.Model.GF_GET_ListOf_Users().Add(_SUser);
            }
        }
        /// <summary>
        /// Unlike the other records, SequenceGroup is built without Model; its id and GroupName
        /// fill HashUserGroupName.
        /// </summary>
        private void GF_Parse_DataCur3(String _DataCur3)
        {
            this.Model.GF_GET_ListOf_UserGroups().Clear();
            this.Model.HashUserGroupName.Clear();
            XmlDocument _DOC = new XmlDocument();
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_DataCur3);
            XmlNode _TS = _DOC.DocumentElement;
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                SequenceGroup _SURGroup = new SequenceGroup(_TBL);
                this.Model.GF_GET_ListOf_UserGroups().Add(_SURGroup);
                this.Model.HashUserGroupName.Add(_SURGroup.GetId().ToLower().Trim(), _SURGroup.GroupName);
            }
        }
        /// <summary>
        /// Receives the key-list attribute despite the parameter name. Fills the UserCred list and
        /// HashCRKey, which maps each normalised Key to its Text.
        /// </summary>
        private void GF_Parse_Key(String _DataCur2)
        {
            this.Model.GF_GET_ListOf_UserCred().Clear();
            this.Model.HashCRKey.Clear();
            XmlDocument _DOC = new XmlDocument();
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_DataCur2);
            XmlNode _TS = _DOC.DocumentElement;
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                OptionItem _UserCredKey = new OptionItem(_TBL);
                this.Model.GF_GET_ListOf_UserCred().Add(_UserCredKey);
                this.Model.HashCRKey.Add(_UserCredKey.Key.ToLower().Trim(), _UserCredKey.Text);
            }
        }
        /// <summary>
        /// Roles come from the response body itself; each role's normalised id maps to RoleName in
        /// HashRoleName.
        /// </summary>
        private void GF_Parse_Response(String _Records)
        {
            this.Model.GF_GET_ListOf_UserRoles().Clear();
            this.Model.HashRoleName.Clear();
            XmlDocument _DOC = new XmlDocument();
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_Records);
            XmlNode _TS = _DOC.DocumentElement;
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                RolePermission _SRole = new RolePermission(_TBL, this.Model);
                this.Model.GF_GET_ListOf_UserRoles().Add(_SRole);
                this.Model.HashRoleName.Add(_SRole.GetRoleId().ToLower().Trim(), _SRole.RoleName);
            }
        }
        #endregion
        #region "Events Area"
        /// <summary>
        /// Each of the four refresh buttons reloads all four lists, not only its own grid; the
        /// button stays disabled while the synchronous reload runs.
        /// </summary>
        private void RefreshUsersButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshUsersButton.IsEnabled = false;
            ReloadData();
            RefreshUsersButton.IsEnabled = true;
        }
        private void RefreshUserGroupsButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshUserGroupsButton.IsEnabled = false;
            ReloadData();
            RefreshUserGroupsButton.IsEnabled = true;
        }
        private void RefreshRolesButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshRolesButton.IsEnabled = false;
            ReloadData();
            RefreshRolesButton.IsEnabled = true;
        }
        private void RefreshBusinessAreaGroupsButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshBusinessAreaGroupsButton.IsEnabled = false;
            ReloadData();
            RefreshBusinessAreaGroupsButton.IsEnabled = true;
        }
        /// <summary>
        /// Passing null as the item opens the dialog for a new entry; the edit handlers pass the
        /// selected row instead.
        /// </summary>
        private void mnuBAGroupAdd_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            DlgAddEditBAGroups _DlgAddEditUAcc = new DlgAddEditBAGroups(this, null);
            _DlgAddEditUAcc.ShowDialog();
        }
        private void mnuUserRoleAdd_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditRole _DlgAddEditUAcc = new DlgAddEditRole(this, null);
            _DlgAddEditUAcc.ShowDialog();
        }
        private void mnuUserGrpsAdd_Click(object sender, RoutedEventArgs e)
        {
            DlgAddEditUserGroup _DlgAddEditUAcc = new DlgAddEditUserGroup(this, null);
            _DlgAddEditUAcc.ShowDialog();
        }
        /// <summary>
        /// In LDAP mode users are added through the bulk dialog, which is shown only if its
        /// defaults loaded; otherwise nothing opens. In other modes the single-user dialog opens
        /// for a new user.
        /// </summary>
        private void mnuUserAdd_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Boolean _isAuthModeLdap = Prototype.Business.Model.Transport.ActiveSession.Instance.UserRoleDet.IsAuthModeLdap;
            if (_isAuthModeLdap == true)
            {
                DlgBulkUser _DlgBulkUser = new DlgBulkUser(this);
                if (_DlgBulkUser.DefaultsLoaded == true)
                {
                    _DlgBulkUser.ShowDialog();
                }
                return;
            }
            DlgAddEditUser _DlgAddEditUAcc = new DlgAddEditUser(this, null);
            _DlgAddEditUAcc.ShowDialog();
        }
        /// <summary>
        /// The null check covers menu items, which are not tied to the edit button's enabled state.
        /// </summary>
        private void mnuBAGroupEdit_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (BusinessAreaGroupsGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            SectionGroup _SBAGroup = (SectionGroup)BusinessAreaGroupsGrid.SelectedItem;
            DlgAddEditBAGroups _DlgEditGroup = new DlgAddEditBAGroups(this, _SBAGroup);
            _DlgEditGroup.ShowDialog();
        }
        /// <summary>
        /// Opens the role dialog for the row selected in RolesGrid.
        /// </summary>
        private void mnuUserGrpsEdit_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (RolesGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            RolePermission _SRole = (RolePermission)RolesGrid.SelectedItem;
            DlgAddEditRole _DlgAddEditRole = new DlgAddEditRole(this, _SRole);
            _DlgAddEditRole.ShowDialog();
        }
        /// <summary>
        /// Before the user-group dialog opens, a request keyed by the group id fetches extra data,
        /// which SetKey stores on the selected object. If the request fails the dialog is not
        /// shown.
        /// </summary>
        private void mnuUsrLvlEdit_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (UserGroupsGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            SequenceGroup _SUL = (SequenceGroup)UserGroupsGrid.SelectedItem;
            RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Create, CD.gusgi);
            _reqResponse.AddItem(CD.gusg_GroupID, _SUL.GetId());
            ServiceRequestHandler _execDet = new ServiceRequestHandler();
            ResponseReader _responseData = _execDet.SendRequest(_reqResponse, true);
            if (_responseData.IsSuccess == true)
            {
                _SUL.SetKey(_responseData.Response);
                DlgAddEditUserGroup _DlgAddEditUL = new DlgAddEditUserGroup(this, _SUL);
                _DlgAddEditUL.ShowDialog();
            }
        }
        private void mnuUserEdit_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (UsersGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            UserRecord _SUser = (UserRecord)UsersGrid.SelectedItem;
            DlgAddEditUser _DlgAddEditUAcc = new DlgAddEditUser(this, _SUser);
            _DlgAddEditUAcc.ShowDialog();
        }
        /// <summary>
        /// The confirmation text is the warning prefix, the role name and the suffix joined
        /// together; only a Yes answer sends the delete.
        /// </summary>
        private void mnuUserRoleDel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RolePermission _SUser = null;
            String _DeleteWarn = null;
            if (RolesGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            _SUser = (RolePermission)RolesGrid.SelectedItem;
            _DeleteWarn = CD.UserRoleDel_W01 + _SUser.RoleName + CD.OnetimeResume;
            if (MessageDialog.ConfirmYesNo(_DeleteWarn) == true)
            {
                GF_RemoveRole(_SUser);
            }
        }
        /// <summary>
        /// The row leaves the bound list only if the call succeeds and RecordsAffected is above
        /// zero, so a reply of zero records leaves it shown. The finally block restores the cursor
        /// and re-enables DeleteBusinessAreaGroupButton even if the request throws.
        /// </summary>
        private void GF_RemoveRole(RolePermission _SUser)
        {
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Delete, CD.grls);
                _reqResponse.AddItem(CD.gusg_Key, _SUser.GetRoleId());
                ServiceRequestHandler _transDet = new ServiceRequestHandler();
                ResponseReader _reqData = _transDet.SendRequest(_reqResponse, true);
                if (_reqData.IsSuccess == true)
                {
                    if (_reqData.RecordsAffected > 0)
                    {
                        this.Model.GF_GET_ListOf_UserRoles().Remove(_SUser);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteBusinessAreaGroupButton.IsEnabled = true;
            }
        }
        private void mnuBAGroupDel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SectionGroup _SBAGroup = null;
            String _DeleteWarn = null;
            if (BusinessAreaGroupsGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            _SBAGroup = (SectionGroup)BusinessAreaGroupsGrid.SelectedItem;
            _DeleteWarn = CD.BAGroupDel_W01 + _SBAGroup.GroupName + CD.OnetimeResume;
            if (MessageDialog.ConfirmYesNo(_DeleteWarn) == true)
            {
                GF_RemoveBAGroup(_SBAGroup);
            }
        }
        /// <summary>
        /// Same pattern as GF_RemoveRole, keyed by the section id and removing from the groups
        /// list.
        /// </summary>
        private void GF_RemoveBAGroup(SectionGroup _SBAGroup)
        {
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Delete, CD.gbagd);
                _reqResponse.AddItem(CD.gusg_Key, _SBAGroup.GetSectionId());
                ServiceRequestHandler _transDet = new ServiceRequestHandler();
                ResponseReader _reqData = _transDet.SendRequest(_reqResponse, true);
                if (_reqData.IsSuccess == true)
                {
                    if (_reqData.RecordsAffected > 0)
                    {
                        this.Model.GF_GET_ListOf_Groups().Remove(_SBAGroup);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteBusinessAreaGroupButton.IsEnabled = true;
            }
        }
        private void mnuUserGrpsDel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SequenceGroup _SUser = null;
            String _DeleteWarn = null;
            if (UserGroupsGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            _SUser = (SequenceGroup)UserGroupsGrid.SelectedItem;
            _DeleteWarn = CD.UserGroupsDel_W01 + _SUser.GroupName + CD.OnetimeResume;
            if(MessageDialog.ConfirmYesNo(_DeleteWarn) == true)
            {
                GF_RemoveUSERGROUPS(_SUser);
            }
        }
        /// <summary>
        /// Same pattern, keyed by the user-group id and removing from the user-groups list.
        /// </summary>
        private void GF_RemoveUSERGROUPS(SequenceGroup _SUser)
        {
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Delete, CD.gusgd);
                _reqResponse.AddItem(CD.gusg_Key, _SUser.GetId());
                ServiceRequestHandler _transDet = new ServiceRequestHandler();
                ResponseReader _reqData = _transDet.SendRequest(_reqResponse, true);
                if (_reqData.IsSuccess == true)
                {
                    if (_reqData.RecordsAffected > 0)
                    {
                        this.Model.GF_GET_ListOf_UserGroups().Remove(_SUser);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteBusinessAreaGroupButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Stops the signed-in user from deleting their own account by comparing the row's user id
        /// with the session's through TextEquals before any confirmation.
        /// </summary>
        private void mnuUserDel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            UserRecord _SUser = null;
            String _DeleteWarn = null;
            if (UsersGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            _SUser = (UserRecord)UsersGrid.SelectedItem;
            if(TextOption.TextEquals(_SUser.GetUserId(), Prototype.Business.Model.Transport.ActiveSession.Instance.Session.UserID))
            {
                MessageDialog.ShowInformation(CD.UserAccessDel_W02);
                return;
            }
            _DeleteWarn = CD.UserAccessDel_W1 + _SUser.UserName + CD.OnetimeResume;
            if (MessageDialog.ConfirmYesNo(_DeleteWarn) == true)
            {
                GF_RemoveUSERACC(_SUser);
            }
        }
        /// <summary>
        /// Unlike delete, there is no check against the signed-in user here.
        /// </summary>
        private void mnuUserInActive_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            UserRecord _SUser = null;
            String _InActiveWarn = null;
            if (UsersGrid.SelectedItem == null)
            {
                MessageDialog.ShowInformation(CD.NoItemToView);
                return;
            }
            _SUser = (UserRecord)UsersGrid.SelectedItem;
            _InActiveWarn = CD.UserAccessInActive_W1 + _SUser.UserName + CD.OnetimeResume;
            if (MessageDialog.ConfirmYesNo(_InActiveWarn) == true)
            {
                GF_InActivateUSERACC(_SUser);
            }
        }
        /// <summary>
        /// Same delete pattern, keyed by the user id and removing the row from the users list.
        /// </summary>
        private void GF_RemoveUSERACC(UserRecord _SUser)
        {
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Delete, CD.gus);
                _reqResponse.AddItem(CD.gusg_Key, _SUser.GetUserId());
                ServiceRequestHandler _transDet = new ServiceRequestHandler();
                ResponseReader _reqData = _transDet.SendRequest(_reqResponse, true);
                if (_reqData.IsSuccess == true)
                {
                    if (_reqData.RecordsAffected > 0)
                    {
                        this.Model.GF_GET_ListOf_Users().Remove(_SUser);
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteBusinessAreaGroupButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Sends an update rather than a delete, so the user row stays in the grid. The return
        /// inside try still runs the finally block, so the cursor and button are restored after the
        /// message.
        /// </summary>
        private void GF_InActivateUSERACC(UserRecord _SUser)
        {
            DeleteBusinessAreaGroupButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Update, CD.gusi);
                _reqResponse.AddItem(CD.gusg_Key, _SUser.GetUserId());
                ServiceRequestHandler _transDet = new ServiceRequestHandler();
                ResponseReader _reqData = _transDet.SendRequest(_reqResponse, true);
                if (_reqData.IsSuccess == true)
                {
                    if (_reqData.RecordsAffected > 0)
                    {
                        MessageDialog.ShowInformation(CD.UserAccessInActive_W2);
                        return;
                    }
                }
            }
            finally
            {
                this.Cursor = null;
                DeleteBusinessAreaGroupButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// The buttons are turned off first, then back on only when exactly one row is selected;
        /// selecting two or more rows leaves them disabled. Any exception is swallowed, which also
        /// leaves them disabled.
        /// </summary>
        private void dgBAGroups_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                EditBusinessAreaGroupButton.IsEnabled = false;
                DeleteBusinessAreaGroupButton.IsEnabled = false;
                if (BusinessAreaGroupsGrid.SelectedItems.Count == 1)
                {
                    EditBusinessAreaGroupButton.IsEnabled = true;
                    DeleteBusinessAreaGroupButton.IsEnabled = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Edit and remove need exactly one selected user; delete additionally needs database
        /// authentication mode.
        /// </summary>
        private void dgUsers_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                EditUserButton.IsEnabled = false;
                RemoveUserButton.IsEnabled = false;
                DeleteUserButton.IsEnabled = false;
                if (UsersGrid.SelectedItems.Count == 1)
                {
                    EditUserButton.IsEnabled = true;
                    RemoveUserButton.IsEnabled = true;
                    Boolean _isAuthModeDatabase = Prototype.Business.Model.Transport.ActiveSession.Instance.UserRoleDet.IsAuthModeDatabase;
                    if (_isAuthModeDatabase == true)
                    {
                        DeleteUserButton.IsEnabled = true;
                    }
                }
            }
            catch
            { }
        }
        private void dgUserGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EditUserGroupButton.IsEnabled = false;
                DeleteUserGroupButton.IsEnabled = false;
                if (UserGroupsGrid.SelectedItems.Count == 1)
                {
                    EditUserGroupButton.IsEnabled = true;
                    DeleteUserGroupButton.IsEnabled = true;
                }
            }
            catch
            { }
        }
        private void dgUserRoles_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                EditRoleButton.IsEnabled = false;
                DeleteRoleButton.IsEnabled = false;
                if (RolesGrid.SelectedItems.Count == 1)
                {
                    EditRoleButton.IsEnabled = true;
                    DeleteRoleButton.IsEnabled = true;
                }
            }
            catch
            { }
        }
        private void btCancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
