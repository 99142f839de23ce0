/*
 * Dialog that chooses one set of groups for a list of users. The full group list comes from
 * mGroupManagement.GF_GET_ListOf_UserGroups, and SetDescription splits it into assigned and
 * available lists. Groups start as assigned only when every user has the same member input and
 * that input names them. The add and remove buttons move groups between the two observable
 * collections, which are bound to the list boxes. After each move the target list is rebuilt in
 * the order of the full list and SelectButtonSettings refreshes the buttons. OK writes the
 * assigned ids and names, joined by commas, into every user and sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Prototype.Business;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ChooseGroups.xaml
    /// </summary>
    public sealed partial class ChooseGroups : Window
    {
        /// <summary>
        /// Source of the full group list. Every rebuild asks it again and follows its order.
        /// </summary>
        private AddressRuleSet mGroupManagement = null;
        /// <summary>
        /// The users being edited. btnPreview_Click writes the chosen groups into each of them.
        /// </summary>
        private List<UserRecord> mUserList = null;
        /// <summary>
        /// Bound to assignedGroupsList and availableGroupsList in SetDescription. Each rebuild
        /// splits the full list between these two collections.
        /// </summary>
        private ObservableCollection<SequenceGroup> mMemberGroups = null;
        private ObservableCollection<SequenceGroup> mNonMemberGroups = null;

        public ChooseGroups(Window owner, AddressRuleSet userGrpManage, List<UserRecord> userList)
        {
            InitializeComponent();

            Owner = owner;
            ResizeMode = ResizeMode.NoResize;

            mGroupManagement = userGrpManage;

            mMemberGroups = new ObservableCollection<SequenceGroup>();
            mNonMemberGroups = new ObservableCollection<SequenceGroup>();

            Title = GlobalConstants.appTitle + " :: Select Group(s)";

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            mUserList = userList;

            SetDescription();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            okButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;

            try
            {
                string strXMLGrp = string.Empty;
                string StrGrpName = string.Empty;

                // Joins ids and names in assigned-list order without a trailing comma. For
                // example, groups with ids 3 and 7 named Admin and Ops give "3,7" and "Admin,Ops".
                for (int iLoop = 0; iLoop < mMemberGroups.Count; iLoop++)
                {
                    SequenceGroup objClsGrp = mMemberGroups[iLoop];

                    if (iLoop == 0)
                    {
                        strXMLGrp = objClsGrp.GetId();
                        StrGrpName = objClsGrp.GroupName;
                    }
                    else
                    {
                        strXMLGrp += "," + objClsGrp.GetId();
                        StrGrpName += "," + objClsGrp.GroupName;
                    }
                }

                // Every user gets the same values. With no assigned groups, all three are set to
                // empty strings.
                for (int iLoop = 0; iLoop < mUserList.Count; iLoop++)
                {
                    UserRecord objClsUser = mUserList[iLoop];
                    objClsUser.SetExtraText(strXMLGrp);
                    objClsUser.SetMemberInput(strXMLGrp);
                    objClsUser.MemberListText = StrGrpName;
                }
            }
            finally
            {
                Cursor = null;
                okButton.IsEnabled = true;
            }

            // Reached only if the loops finish without throwing, so a failure leaves the users
            // partly updated and the dialog open.
            DialogResult = true;
        }

        private void lstMembers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectButtonSettings();
        }

        private void lstNonMembers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectButtonSettings();
        }

        /// <summary>
        /// Resets all four buttons and then enables each from the current state: the "all" buttons
        /// when the source list is non-empty, and the single buttons when that list has a
        /// selection.
        /// </summary>
        private void SelectButtonSettings()
        {
            removeButton.IsEnabled = false;
            removeAllButton.IsEnabled = false;
            addButton.IsEnabled = false;
            addAllButton.IsEnabled = false;

            if (mMemberGroups.Count > 0)
                removeAllButton.IsEnabled = true;
            if (mNonMemberGroups.Count > 0)
                addAllButton.IsEnabled = true;
            if (availableGroupsList.SelectedItems.Count > 0)
                addButton.IsEnabled = true;
            if (assignedGroupsList.SelectedItems.Count > 0)
                removeButton.IsEnabled = true;
        }

        private void btnAddAll_Click(object sender, RoutedEventArgs e)
        {
            mMemberGroups.Clear();

            // Copies the full list in its own order, so the assigned list ends up holding every
            // group and the available list none.
            ObservableCollection<SequenceGroup> allGroups = mGroupManagement.GF_GET_ListOf_UserGroups();

            for (int iLoop = 0; iLoop < allGroups.Count; iLoop++)
            {
                SequenceGroup grp = allGroups[iLoop];
                mMemberGroups.Add(grp);
            }

            mNonMemberGroups.Clear();
            SelectButtonSettings();
        }

        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            mNonMemberGroups.Clear();

            ObservableCollection<SequenceGroup> allGroups = mGroupManagement.GF_GET_ListOf_UserGroups();

            for (int iLoop = 0; iLoop < allGroups.Count; iLoop++)
            {
                SequenceGroup grp = allGroups[iLoop];
                mNonMemberGroups.Add(grp);
            }

            mMemberGroups.Clear();
            SelectButtonSettings();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (assignedGroupsList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("Select group(s) to remove");
                assignedGroupsList.Focus();
            }
            else
            {
                // The selected items are copied first, because removing an item from mMemberGroups
                // also removes it from the bound list's SelectedItems while the loop would still
                // be reading them.
                List<SequenceGroup> removeGroupList = new List<SequenceGroup>();

                for (int iLoop = 0; iLoop < assignedGroupsList.SelectedItems.Count; iLoop++)
                {
                    SequenceGroup grp = (SequenceGroup)assignedGroupsList.SelectedItems[iLoop];
                    removeGroupList.Add(grp);
                }

                for (int iLoop = 0; iLoop < removeGroupList.Count; iLoop++)
                {
                    SequenceGroup grp = removeGroupList[iLoop];
                    mMemberGroups.Remove(grp);
                }

                // Adds the groups that are already available to the removed ones, so the rebuild
                // below keeps both.
                for (int iLoop = 0; iLoop < mNonMemberGroups.Count; iLoop++)
                {
                    SequenceGroup grp = mNonMemberGroups[iLoop];
                    removeGroupList.Add(grp);
                }

                mNonMemberGroups.Clear();

                // Rebuilding from the full list, rather than appending, keeps the available list
                // in the full list's order. A group goes back only if List.Contains finds it equal
                // to one in removeGroupList.
                ObservableCollection<SequenceGroup> allGroups = mGroupManagement.GF_GET_ListOf_UserGroups();

                for (int iLoop = 0; iLoop < allGroups.Count; iLoop++)
                {
                    SequenceGroup grp = allGroups[iLoop];
                    if (removeGroupList.Contains(grp))
                        mNonMemberGroups.Add(grp);
                }

                SelectButtonSettings();
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (availableGroupsList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("Select group(s) to add");
                availableGroupsList.Focus();
            }
            else
            {
                List<SequenceGroup> addGroupList = new List<SequenceGroup>();

                for (int iLoop = 0; iLoop < availableGroupsList.SelectedItems.Count; iLoop++)
                {
                    SequenceGroup grp = (SequenceGroup)availableGroupsList.SelectedItems[iLoop];
                    addGroupList.Add(grp);
                }

                // Mirror of btnRemove_Click: the selection is copied before removal, the current
                // members are added to the list, and mMemberGroups is rebuilt in full-list order.
                for (int iLoop = 0; iLoop < addGroupList.Count; iLoop++)
                {
                    SequenceGroup grp = addGroupList[iLoop];
                    mNonMemberGroups.Remove(grp);
                }

                for (int iLoop = 0; iLoop < mMemberGroups.Count; iLoop++)
                {
                    SequenceGroup grp = mMemberGroups[iLoop];
                    addGroupList.Add(grp);
                }

                mMemberGroups.Clear();

                ObservableCollection<SequenceGroup> allGroups = mGroupManagement.GF_GET_ListOf_UserGroups();

                for (int iLoop = 0; iLoop < allGroups.Count; iLoop++)
                {
                    SequenceGroup grp = allGroups[iLoop];
                    if (addGroupList.Contains(grp))
                        mMemberGroups.Add(grp);
                }

                SelectButtonSettings();
            }
        }

        private void SetDescription()
        {
            removeButton.IsEnabled = false;
            addButton.IsEnabled = false;
            removeAllButton.IsEnabled = false;
            addAllButton.IsEnabled = false;

            ObservableCollection<SequenceGroup> allGroups = mGroupManagement.GF_GET_ListOf_UserGroups();
            string removeThisGroup = string.Empty;

            // A group is pre-assigned only when all users agree. With differing member inputs or
            // no users, removeThisGroup stays empty.
            bool isSameGroup = true;

            //Finds the groups shared by all users
            if (mUserList.Count > 0)
            {
                UserRecord objClsUser = mUserList[0];
                isSameGroup = true;
                for (int i = 1; i < mUserList.Count; i++)
                {
                    UserRecord objNextClsuser = mUserList[i];
                    // Every user after the first is compared with the first with
                    // TextOption.TextEquals, and one mismatch makes the result false.
                    isSameGroup = (isSameGroup && TextOption.TextEquals(objNextClsuser.GetMemberInput(), objClsUser.GetMemberInput()));
                }

                if (isSameGroup)
                {
                    removeThisGroup = objClsUser.GetMemberInput();
                }
            }

            // Normalises comma or semicolon separators to a pipe-delimited string that also starts
            // and ends with a pipe. For example, "3,7;" becomes "3|7|" and then "|3|7|"; an empty
            // input becomes "||".
            removeThisGroup = removeThisGroup.Replace(',', '|');
            removeThisGroup = removeThisGroup.Replace(';', '|');
            removeThisGroup = removeThisGroup.Trim(new char[] { '|' });
            removeThisGroup = "|" + removeThisGroup.Trim() + "|";

            for (int iLoop = 0; iLoop < allGroups.Count; iLoop++)
            {
                SequenceGroup objGrp = allGroups[iLoop];

                // Wrapping each id in pipes makes the check match whole entries only, so id 1 does
                // not match inside "|13|". With an empty removeThisGroup, every group with a
                // non-empty id lands in the available list.
                string tempGroup = "|" + objGrp.GetId().Trim().ToLower() + "|";

                if (removeThisGroup.Contains(tempGroup))
                    mMemberGroups.Add(objGrp);
                else
                    mNonMemberGroups.Add(objGrp);
            }

            assignedGroupsList.ItemsSource = mMemberGroups;
            assignedGroupsList.DisplayMemberPath = "GroupName";

            availableGroupsList.ItemsSource = mNonMemberGroups;
            availableGroupsList.DisplayMemberPath = "GroupName";

            SelectButtonSettings();
        }
    }
}
