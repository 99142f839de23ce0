/*
 * Runs a dialog that creates a user group or edits an existing one, choosing group members by
 * moving users between an available list and a member list. The group passed to the constructor
 * decides the mode: null means add, anything else means edit. SetupResources splits the model's
 * full user list into the two bound collections, and the add/remove handlers keep both collections
 * in the master list's order. On OK the name is validated, a request carrying the name,
 * description and member ids goes to the security service, and a successful response is copied
 * back into the owner window's model before the dialog closes.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgAddEditUserGroup.xaml
    /// </summary>
    public sealed partial class DlgAddEditUserGroup
    {
        /// <summary>
        /// Group being edited; null puts every method in add mode.
        /// </summary>
        SequenceGroup _admGrp = null;
        /// <summary>
        /// Owner window whose Model supplies the master user list and the group list that a newly
        /// added group is appended to.
        /// </summary>
        AdmUserManagement _MW = null;
        /// <summary>
        /// Users not in the group, bound to AvailableListBox. Being observable, the list boxes
        /// redraw as handlers change them.
        /// </summary>
        ObservableCollection<UserRecord> _ResourceUnassigned = null;
        /// <summary>
        /// Users in the group, bound to MemberListBox; this collection is what gets sent as the
        /// member list on save.
        /// </summary>
        ObservableCollection<UserRecord> _ResourceAssigned = null;
        public DlgAddEditUserGroup(AdmUserManagement ownerWindow, SequenceGroup gp)
        {
            InitializeComponent();
            this.Owner = ownerWindow;
            this.ResizeMode = ResizeMode.NoResize;

            _admGrp = gp;
            _MW = ownerWindow;
            _ResourceUnassigned = new ObservableCollection<UserRecord>();
            _ResourceAssigned = new ObservableCollection<UserRecord>();

            bool bAdd = _admGrp == null;
            if (bAdd == true)
            {
                this.Title = "Add Group";
            }
            else
            {
                this.Title = "Edit Group";
            }
            // Must run after InitializeComponent and after _admGrp and _MW are set, because it
            // reads both and fills the list boxes.
            SetupResources();
        }
        private void OnCloseWindow_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void OnApplyChangesClick(object sender, RoutedEventArgs e)
        {
            // OK is disabled during the blocking server call so a second click cannot send a
            // duplicate request; the finally block turns it back on even when validation fails or
            // the request is rejected.
            OkButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                if (ValidateGroup() == false)
                {
                    return;
                }

                var req = BuildModificationRequest();
                ServiceRequestHandler srv = new ServiceRequestHandler();
                ResponseReader resp = srv.SendRequest(req, true);
                // The dialog stays open on failure so the user can correct and retry.
                if (resp.IsSuccess == true)
                {
                    SyncClientData(resp);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                OkButton.IsEnabled = true;
            }
        }
        RequestGenerator BuildModificationRequest()
        {
            // Flag "0" with an empty grpId marks a new group; flag "2" with the existing id marks
            // an edit.
            RequestGenerator req = new RequestGenerator(PrototypeModules.SECURITY, PrototypeAction.ADD, "ModifyGroup");
            bool bAdd = _admGrp == null;
            if (bAdd == true)
            {
                req.AddItem("grpId", string.Empty);
                req.AddItem("flag", "0");
            }
            else
            {
                req.AddItem("grpId", _admGrp.GetId());
                req.AddItem("flag", "2");
            }

            req.AddItem("grpName", GroupNameTextBox.Text.Trim());
            req.AddItem("grpDesc", DescriptionTextBox.Text.Trim());

            // Members are sent as indexed keys plus a count, e.g. two members give resource0,
            // resource1 and resourceCount "2".
            for (int i = 0; i < _ResourceAssigned.Count; i++)
            {
                UserRecord rs = _ResourceAssigned[i];
                req.AddItem("resource" + i.ToString(), rs.GetUserId());
            }
            req.AddItem("resourceCount", _ResourceAssigned.Count.ToString());

            return req;
        }
        void SyncClientData(ResponseReader resp)
        {
            // Nothing is written back unless the server reports at least one affected record.
            if (resp.RecordsAffected <= 0) return;
            // Name and description come from the response rather than the text boxes, so the
            // client shows what the server stored.
            string sDesc = resp.GetAttributeValue("grpDesc");
            string sGrpName = resp.GetAttributeValue("grpName");

            bool bAdd = _admGrp == null;
            if (bAdd == true)
            {
                string sGrpId = resp.GetAttributeValue("grpId");
                SequenceGroup gp = new SequenceGroup(sGrpId, sGrpName, sDesc);
                // A new group is appended to the model's shared group list; an edited group is
                // changed in place, so views bound to that object pick up the new values.
                _MW.Model.GF_GET_ListOf_UserGroups().Add(gp);
            }
            else
            {
                _admGrp.GroupName = sGrpName;
                _admGrp.Description = sDesc;
            }
        }

        bool ValidateGroup()
        {
            bool rv;
            // Only emptiness after trimming is checked; the name is not compared with other groups
            // here.
            bool b = GroupNameTextBox.Text.Trim().Length <= 0;
            if (b == true)
            {
                MessageDialog.ShowInformation("Please enter a unique name for the group first");
                GroupNameTextBox.Focus();
                rv = false;
            }
            else
            {
                rv = true;
            }
            return rv;
        }

        void SetupResources()
        {
            AddAllButton.IsEnabled = false;
            AddButton.IsEnabled = false;
            RemoveAllButton.IsEnabled = false;
            RemoveButton.IsEnabled = false;

            ObservableCollection<UserRecord> main = _MW.Model.GF_GET_ListOf_Users();
            string sGrpResources = string.Empty;

            bool bEdit = _admGrp != null;
            if (bEdit == true)
            {
                // Normalises the group's key into a pipe-delimited, lower-cased list so each user
                // id can be matched as a whole token. Example: "A1,B2;C3" becomes "|a1|b2|c3|",
                // and user "B2" is searched as "|b2|", which matches, while "a10" would not match
                // "|a1|".
                sGrpResources = _admGrp.GetKey().ToLower();
                sGrpResources = sGrpResources.Replace(',', '|');
                sGrpResources = sGrpResources.Replace(';', '|');
                sGrpResources = sGrpResources.Trim(new char[] { '|' });
                sGrpResources = "|" + sGrpResources.Trim() + "|";

                DescriptionTextBox.Text = _admGrp.Description;
                GroupNameTextBox.Text = _admGrp.GroupName;
            }
            // Every user in the master list lands in exactly one of the two collections; in add
            // mode all start as available.
            for (int i = 0; i < main.Count; i++)
            {
                UserRecord rsr = main[i];
                string rID = (rsr.GetUserId()).ToLower().Trim();
                string sFind = "|" + rID + "|";
                bool bAdd = _admGrp == null;
                if (bAdd == true)
                {
                    _ResourceUnassigned.Add(rsr);
                }
                else
                {
                    bool bAssign = sGrpResources.Contains(sFind);
                    if (bAssign == true)
                    {
                        _ResourceAssigned.Add(rsr);
                    }
                    else
                    {
                        _ResourceUnassigned.Add(rsr);
                    }
                }
            }

            MemberListBox.ItemsSource = _ResourceAssigned;
            MemberListBox.DisplayMemberPath = "UserName";

            AvailableListBox.ItemsSource = _ResourceUnassigned;
            AvailableListBox.DisplayMemberPath = "UserName";
            RefreshViewOfButtons();
        }
        private void OnSelection_Changed(object sender, SelectionChangedEventArgs e)
        {
            RefreshViewOfButtons();
        }
        private void OnSelection_Changed2(object sender, SelectionChangedEventArgs e)
        {
            RefreshViewOfButtons();

        }
        void RefreshViewOfButtons()
        {
            AddAllButton.IsEnabled = false;
            RemoveAllButton.IsEnabled = false;

            AddButton.IsEnabled = false;
            RemoveButton.IsEnabled = false;

            bool hasItems = _ResourceAssigned.Count > 0;
            if (hasItems == true)
            {
                RemoveAllButton.IsEnabled = true;
            }

            hasItems = _ResourceUnassigned.Count > 0;
            if (hasItems == true)
            {
                AddAllButton.IsEnabled = true;
            }

            // Add and Remove depend on the current selection, while Add All and Remove All depend
            // only on whether the source list has items.
            hasItems = MemberListBox.SelectedItems.Count > 0;
            if (hasItems == true)
            {
                RemoveButton.IsEnabled = true;
            }

            hasItems = AvailableListBox.SelectedItems.Count > 0;
            if (hasItems == true)
            {
                AddButton.IsEnabled = true;
            }
        }
        private void OnAddAllButtonClick(object sender, RoutedEventArgs e)
        {
            // Rebuilds members from the master list rather than moving items across, so the member
            // list ends in master order and the available list ends empty.
            _ResourceAssigned.Clear();
            ObservableCollection<UserRecord> main = _MW.Model.GF_GET_ListOf_Users();
            for (int i = 0; i < main.Count; i++)
            {
                UserRecord rsr = main[i];
                _ResourceAssigned.Add(rsr);
            }
            _ResourceUnassigned.Clear();
            RefreshViewOfButtons();
        }

        private void OnRemoveAllButtonClick(object sender, RoutedEventArgs e)
        {
            _ResourceUnassigned.Clear();
            ObservableCollection<UserRecord> main = _MW.Model.GF_GET_ListOf_Users();
            for (int i = 0; i < main.Count; i++)
            {
                UserRecord rsr = main[i];
                _ResourceUnassigned.Add(rsr);
            }
            _ResourceAssigned.Clear();
            RefreshViewOfButtons();
        }

        private void OnRemoveResourceFromGroup(object sender, RoutedEventArgs e)
        {
           
            bool b = MemberListBox.SelectedItems.Count <= 0;
            if (b == true)
            {
                MessageDialog.ShowInformation("You need to first select some resources, please do so first");
                MemberListBox.Focus();
            }
            else
            {
                // Selected items are copied first because removing from the bound collection
                // changes MemberListBox.SelectedItems while it is being read.
                List<UserRecord> toBeRemoved = new List<UserRecord>();
                for (int i = 0; i < MemberListBox.SelectedItems.Count; i++)
                {
                    UserRecord res = (UserRecord) MemberListBox.SelectedItems[i];
                    toBeRemoved.Add(res);
                }
                for (int i = 0; i < toBeRemoved.Count; i++)
                {
                    UserRecord res = toBeRemoved[i];
                    _ResourceAssigned.Remove(res);
                }
                // The current available users are added to the same list so that the rebuild below
                // keeps them as well as the newly removed ones.
                for (int i = 0; i < _ResourceUnassigned.Count; i++)
                {
                    UserRecord res = _ResourceUnassigned[i];
                    toBeRemoved.Add(res);
                }
                _ResourceUnassigned.Clear();
                ObservableCollection<UserRecord> main = _MW.Model.GF_GET_ListOf_Users();
                // Rebuilding from the master list places the combined set back in master order
                // instead of adding moved users at the end.
                for (int i = 0; i < main.Count; i++)
                {
                    UserRecord mainRes = main[i];
                    bool bAdd = toBeRemoved.Contains(mainRes);
                    if (bAdd == true)
                    {
                        _ResourceUnassigned.Add(mainRes);
                    }
                }
                RefreshViewOfButtons();
            }
        }

        private void OnAddResourceToGroup(object sender, RoutedEventArgs e)
        {
            bool b = AvailableListBox.SelectedItems.Count <= 0;
            if (b == true)
            {
                MessageDialog.ShowInformation("You need to first select some resources, please do so first");
                AvailableListBox.Focus();
            }
            else
            {
                // Mirrors the remove handler: copy the selection, take it out of the available
                // list, merge in current members, then rebuild members in master-list order.
                List<UserRecord> toBeRemoved = new List<UserRecord>();
                for (int i = 0; i < AvailableListBox.SelectedItems.Count; i++)
                {
                    UserRecord res = (UserRecord)AvailableListBox.SelectedItems[i];
                    toBeRemoved.Add(res);
                }
                for (int i = 0; i < toBeRemoved.Count; i++)
                {
                    UserRecord res = toBeRemoved[i];
                    _ResourceUnassigned.Remove(res);
                }
                for (int i = 0; i < _ResourceAssigned.Count; i++)
                {
                    UserRecord res = _ResourceAssigned[i];
                    toBeRemoved.Add(res);
                }
                _ResourceAssigned.Clear();
                ObservableCollection<UserRecord> main = _MW.Model.GF_GET_ListOf_Users();
                for (int i = 0; i < main.Count; i++)
                {
                    UserRecord mainRes = main[i];
                    bool bAdd = toBeRemoved.Contains(mainRes);
                    if (bAdd == true)
                    {
                        _ResourceAssigned.Add(mainRes);
                    }
                }
                RefreshViewOfButtons();
            }
        }
    }
}
