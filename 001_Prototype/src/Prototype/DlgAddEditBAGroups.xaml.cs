/*
 * Dialog for adding or editing a business access group: a name, a description, and a set of member
 * entries picked from the model's UserCred list. Two list boxes hold the members
 * (currSelectedBaList) and the non-members (allBaAvailableBaList), and each move button shifts
 * items between them. After a move, the target list is rebuilt from a fresh model list so it stays
 * in model order, and ChangeSelection re-enables the buttons. Save sends an add or update request
 * carrying the delimited member keys. After a reply, ProcessResponse either adds a new
 * SectionGroup to the model or updates the edited one in place. A null group passed to the
 * constructor means add mode throughout.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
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
    /// Interaction logic for DlgAddEditBAGroups.xaml
    /// </summary>
    public sealed partial class DlgAddEditBAGroups : Window
    {
        //=============================================================================================
        #region PRIVATE MEMBERS
        //=============================================================================================
        private SectionGroup theBAGroup = null;
        
        /// <summary>
        /// The owning admin window, kept to reach its Model for the master list, the group list and
        /// the group-name table.
        /// </summary>
        private AdmUserManagement admUserManagement = null;
        /// <summary>
        /// Items not yet in the group, bound to NonMemberGroupsListBox; together with
        /// currSelectedBaList it splits the model list.
        /// </summary>
        private ObservableCollection<OptionItem> allBaAvailableBaList = null; 
        /// <summary>
        /// Items in the group, bound to MemberGroupsListBox; GenerateRequest sends their keys on
        /// save.
        /// </summary>
        private ObservableCollection<OptionItem> currSelectedBaList = null;
        #endregion
        //=============================================================================================

        //=============================================================================================
        #region CONSTRUCTORS
        public DlgAddEditBAGroups(AdmUserManagement owner, SectionGroup supplyChainGroup)
        {
            InitializeComponent();

            Owner = owner;
            ResizeMode = ResizeMode.NoResize;

            theBAGroup = supplyChainGroup;
            admUserManagement = owner;
            allBaAvailableBaList = new ObservableCollection<OptionItem>();
            currSelectedBaList = new ObservableCollection<OptionItem>();

            // Whether supplyChainGroup is null decides add or edit mode here and in ConfigureDlg,
            // GenerateRequest and ProcessResponse.
            if (theBAGroup == null)
            {
                Title = "Dlg-Add Business Access Group";
            }
            else
            {
                Title = "Dlg-Edit Business Access Group";
            }

            ConfigureDlg();
        }//method
        #endregion
        //=============================================================================================

        //=============================================================================================
        #region DIALOG HANDLERS
        //=============================================================================================
        private void ConfigureDlg()
        {
            //update state
            MoveAllRightButton.IsEnabled = false;
            MoveAllLeftButton.IsEnabled = false;
            MoveLeftButton.IsEnabled = false;
            MoveRightButton.IsEnabled = false;

            // Master list of candidate items; each entry goes into exactly one of the two bound
            // collections below.
            ObservableCollection<OptionItem> allSupplyBaGroupIds = admUserManagement.Model.GF_GET_ListOf_UserCred();
            string currentBusinessGroupIdsCsv = string.Empty;

            //get current selection and related items
            if (theBAGroup != null)
            {
                //connected business groups
                currentBusinessGroupIdsCsv = theBAGroup.GetSectionNames().Trim().ToLower();
                // Makes the stored names one '|'-separated string: for "Ab,Cd;" the trimmed,
                // lowercased "ab,cd;" becomes "ab|cd|" and then "ab|cd".
                currentBusinessGroupIdsCsv = currentBusinessGroupIdsCsv.Replace(',', '|');
                currentBusinessGroupIdsCsv = currentBusinessGroupIdsCsv.Replace(';', '|');
                currentBusinessGroupIdsCsv = currentBusinessGroupIdsCsv.Trim(new char[] { '|' });
                // The string is wrapped with ConfigConstants.keyResgex on both ends, and each key
                // is wrapped the same way below before the Contains test.
                currentBusinessGroupIdsCsv = ConfigConstants.keyResgex + currentBusinessGroupIdsCsv.Trim() + ConfigConstants.keyResgex;

                //get group properties
                DescriptionTextBox.Text = theBAGroup.Description;
                GroupNameTextBox.Text = theBAGroup.GroupName;
            }

            // In add mode every item starts as a non-member; in edit mode each item is sorted by a
            // substring test of its wrapped, lowercased key against the group's string.
            for (int i = 0; i < allSupplyBaGroupIds.Count; ++i)
            {
                OptionItem partnerGroup = allSupplyBaGroupIds[i];
                string rgxPartnerId = partnerGroup.Key.ToLower().Trim();
                string rgxPartnerIdTerms = ConfigConstants.keyResgex + rgxPartnerId + ConfigConstants.keyResgex;

                if (theBAGroup == null)
                {
                    allBaAvailableBaList.Add(partnerGroup);
                }
                else
                {
                    if (currentBusinessGroupIdsCsv.Contains(rgxPartnerIdTerms))
                    {
                        currSelectedBaList.Add(partnerGroup);
                    }
                    else
                    {
                        allBaAvailableBaList.Add(partnerGroup);
                    }
                }
            }

            // The bound collections are ObservableCollections, so the later Add, Remove and Clear
            // calls refresh both list boxes without rebinding.
            MemberGroupsListBox.ItemsSource = currSelectedBaList;
            MemberGroupsListBox.DisplayMemberPath = PropertyNames.Description;

            NonMemberGroupsListBox.ItemsSource = allBaAvailableBaList;
            NonMemberGroupsListBox.DisplayMemberPath = PropertyNames.Description;

            // Sets the initial button state from the contents just loaded, since both lists start
            // with no selection.
            ChangeSelection();
        }//method

        private void lbSupplyChain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeSelection();
        }//method

        private void lbSellerGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeSelection();
        }//method

        private void ChangeSelection()
        {
            // All four buttons are reset first, then each is enabled only when its source has
            // items or a selection; for example, an empty member list turns off both left-moving
            // buttons.
            MoveAllRightButton.IsEnabled = false;
            MoveAllLeftButton.IsEnabled = false;
            MoveLeftButton.IsEnabled = false;
            MoveRightButton.IsEnabled = false;

            if (currSelectedBaList.Count > 0)
            {
                MoveAllLeftButton.IsEnabled = true;
            }

            if (allBaAvailableBaList.Count > 0)
            {
                MoveAllRightButton.IsEnabled = true;
            }

            // The single-item buttons depend on the current selection, which is why both
            // SelectionChanged handlers call this method.
            if (MemberGroupsListBox.SelectedItems.Count > 0)
            {
                MoveLeftButton.IsEnabled = true;
            }

            if (NonMemberGroupsListBox.SelectedItems.Count > 0)
            {
                MoveRightButton.IsEnabled = true;
            }
        }//method

        private void add_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the user gets a notice and focus moves to the source list; no
            // collection changes.
            if (NonMemberGroupsListBox.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("No selected group");
                NonMemberGroupsListBox.Focus();
            }
            else
            {
                // Selected items are copied into a separate list first, because removing them from
                // the bound collection changes SelectedItems during the loop.
                List<OptionItem> list = new List<OptionItem>();

                //collect selected items
                for (int i = 0; i < NonMemberGroupsListBox.SelectedItems.Count; ++i)
                {
                    OptionItem group = (OptionItem)NonMemberGroupsListBox.SelectedItems[i];

                    list.Add(group);
                }

                //remove selected items
                for (int i = 0; i < list.Count; ++i)
                {
                    OptionItem group = list[i];

                    // Remove matches each item through the collection's equality check; the list
                    // then gets the current members added to it.
                    allBaAvailableBaList.Remove(group);
                }

                //populate current items to list
                for (int i = 0; i < currSelectedBaList.Count; ++i)
                {
                    OptionItem partnerGroup = currSelectedBaList[i];

                    list.Add(partnerGroup);
                }

                //rebuild the available items
                currSelectedBaList.Clear();
                // The member list is rebuilt in the model list's order, keeping each model item
                // found in the combined list, so added items do not just go to the end.
                ObservableCollection<OptionItem> supplyPartnersGroups = admUserManagement.Model.GF_GET_ListOf_UserCred();

                for (int i = 0; i < supplyPartnersGroups.Count; ++i)
                {
                    OptionItem group = supplyPartnersGroups[i];

                    // List.Contains uses OptionItem equality, so only model items equal to a moved
                    // or existing member are kept.
                    if (list.Contains(group) == true)
                    {
                        currSelectedBaList.Add(group);
                    }
                }
                ChangeSelection();
            }//else
        }//method

        private void addAll_Click(object sender, RoutedEventArgs e)
        {
            // Add all: every model item becomes a member and the non-member list is emptied.
            currSelectedBaList.Clear();

            //restore available
            ObservableCollection<OptionItem> supplyPartnersGroups = admUserManagement.Model.GF_GET_ListOf_UserCred();

            for (int i = 0; i < supplyPartnersGroups.Count; ++i)
            {
                OptionItem group = supplyPartnersGroups[i];

                currSelectedBaList.Add(group);
            }

            allBaAvailableBaList.Clear();
            ChangeSelection();
        }//method

        private void removeAll_Click(object sender, RoutedEventArgs e)
        {
            // Remove all, the reverse of addAll_Click: every model item becomes a non-member and
            // the member list is emptied.
            allBaAvailableBaList.Clear();

            //restore available
            ObservableCollection<OptionItem> supplyPartnersGroups = admUserManagement.Model.GF_GET_ListOf_UserCred();

            for (int i = 0; i < supplyPartnersGroups.Count; ++i)
            {
                OptionItem group = supplyPartnersGroups[i];

                allBaAvailableBaList.Add(group);
            }

            currSelectedBaList.Clear();
            ChangeSelection();
        }//method

        private void remove_Click(object sender, RoutedEventArgs e)
        {
            if (MemberGroupsListBox.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("No selected group");
                MemberGroupsListBox.Focus();
            }
            else
            {
                // Mirrors add_Click in the other direction: selected members move out, and the
                // non-member list is rebuilt in model order.
                List<OptionItem> list = new List<OptionItem>();

                //collect selected items
                for (int i = 0; i < MemberGroupsListBox.SelectedItems.Count; ++i)
                {
                    OptionItem group = (OptionItem)MemberGroupsListBox.SelectedItems[i];

                    list.Add(group);
                }

                //remove selected items
                for (int i = 0; i < list.Count; ++i)
                {
                    OptionItem group = list[i];

                    currSelectedBaList.Remove(group);
                }

                //populate current items to list
                for (int i = 0; i < allBaAvailableBaList.Count; ++i)
                {
                    OptionItem partnerGroup = allBaAvailableBaList[i];

                    list.Add(partnerGroup);
                }

                //rebuild the available items
                allBaAvailableBaList.Clear();
                // The list now holds the removed items plus the previous non-members, which are
                // the items the rebuilt non-member list keeps.
                ObservableCollection<OptionItem> supplyPartnersGroups = admUserManagement.Model.GF_GET_ListOf_UserCred();

                for (int i = 0; i < supplyPartnersGroups.Count; ++i)
                {
                    OptionItem group = supplyPartnersGroups[i];

                    if (list.Contains(group) == true)
                    {
                        allBaAvailableBaList.Add(group);
                    }
                }

                ChangeSelection();
            }
        }//method

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }//method

        private void save_Click(object sender, RoutedEventArgs e)
        {
            // Controls are disabled before the try, and the finally restores them on every exit,
            // including a failed validation.
            SaveButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            try
            {
                // A blank group name stops the save here; the dialog stays open and no request is
                // sent.
                if (ValidateEdits() == false) return;

                RequestGenerator asr = GenerateRequest();

                ServiceRequestHandler client = new ServiceRequestHandler();
                // The dialog closes only if the call succeeds; otherwise it stays open with the
                // user's edits intact.
                ResponseReader response = client.SendRequest(asr, true);

                if (response.IsSuccess)
                {
                    // ProcessResponse must run before Close, because it updates the owner's model
                    // with the saved values.
                    ProcessResponse(response);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                SaveButton.IsEnabled = true;
            }
        }//method
        #endregion
        //=============================================================================================

        //=============================================================================================
        #region PRIVATE METHODS
        private RequestGenerator GenerateRequest()
        {
            // The request is tied to the active session's SessionID.
            RequestGenerator adr = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.SetSupplyChainPartnersGroup, ActiveSession.Instance.Session.SessionID);
            string supplyChainIds = string.Empty;

            for (int i = 0; i < currSelectedBaList.Count; ++i)
            {
                // Each member key gets a ConfigConstants.csdelimgroup prefix, so keys "x" and "y"
                // give delimiter+"x"+delimiter+"y".
                supplyChainIds = supplyChainIds + ConfigConstants.csdelimgroup + currSelectedBaList[i].Key;
            }

            // Only '|' characters are trimmed from the ends, then the delimiter is added back on
            // both sides.
            supplyChainIds = supplyChainIds.Trim(new char[] { '|' });

            if (supplyChainIds.Length > 0)
            {
                // An empty member list sends an empty string, without delimiters.
                supplyChainIds = ConfigConstants.csdelimgroup + supplyChainIds + ConfigConstants.csdelimgroup;
            }

            // Add mode sends an empty Operation and Key Op_Add; edit mode sends the group's
            // section id in Operation and Key Op_Update.
            if (theBAGroup == null)
            {
                adr.AddItem(PropertyNames.Operation, "");
                adr.AddItem(PropertyNames.Key, PrototypeActionCommands.Op_Add);
            }
            else
            {
                adr.AddItem(PropertyNames.Operation, theBAGroup.GetSectionId());
                adr.AddItem(PropertyNames.Key, PrototypeActionCommands.Op_Update);
            }

            adr.AddItem(PropertyNames.GroupName, GroupNameTextBox.Text.Trim());
            adr.AddItem(PropertyNames.Description, DescriptionTextBox.Text.Trim());
            adr.AddItem(PropertyNames.SupplyChainGroupId, supplyChainIds);

            return adr;
        }//method

        private void ProcessResponse(ResponseReader response)
        {
            // When the reply reports no affected records, the local model is left unchanged even
            // though the dialog still closes.
            if (response.RecordsAffected <= 0) return;

            string supplyChainIds = response.GetAttributeValue(PropertyNames.SupplyChainGroupId);
            string description = response.GetAttributeValue(PropertyNames.Description);
            string groupName = response.GetAttributeValue(PropertyNames.GroupName);

            if (theBAGroup == null)
            {
                // For a new group, the server returns the new id in the Operation attribute, the
                // same attribute that carries the id on update requests.
                string supplyChainPartogid = response.GetAttributeValue(PropertyNames.Operation);

                SectionGroup scPartGrp = new SectionGroup(supplyChainPartogid, groupName, description, supplyChainIds, this.admUserManagement.Model);
                this.admUserManagement.Model.GF_GET_ListOf_Groups().Add(scPartGrp);
                // The new group is added both to the model's group list and to HashGroupName under
                // its lowercased id, so both lookups see it.
                this.admUserManagement.Model.HashGroupName.Add(scPartGrp.GetSectionId().ToLower(), scPartGrp.GroupName);
            }
            else
            {
                // In edit mode, the existing SectionGroup object is changed in place, so views
                // holding that object see the new values.
                theBAGroup.GroupName = groupName;
                theBAGroup.Description = description;
                theBAGroup.SetSectionNames(supplyChainIds);
            }
        }//method

        private bool ValidateEdits()
        {
            // Only the group name is required; the description and the member list may be empty.
            bool isValid = GroupNameTextBox.Text.Trim().Length > 0;

            if (isValid == false)
            {
                MessageDialog.ShowInformation(PropertyNames.GroupName);
                GroupNameTextBox.Focus();
            }

            return isValid;
        }//method
        #endregion
        //=============================================================================================
    }//class
}//namespace
