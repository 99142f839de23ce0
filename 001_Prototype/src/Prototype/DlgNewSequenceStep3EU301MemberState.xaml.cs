/*
 * A WPF dialog step that creates or edits one EntryItem of a SequenceHost, using a type combo box,
 * a member combo box and several text boxes. The constructor stores the host, the optional entry
 * and the two lookup lists, then LoadData fills the controls from the entry or, with no entry,
 * from the host. Picking a member narrows the type list to IDs that begin with the member's ID. OK
 * runs ValidateInput, then writes the combo selections and the trimmed texts into the entry. Back
 * hides this window and reopens the host's step 2 dialog modally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    /// Lógica de interacción para DlgNewSequenceStep3EU301MemberState.xaml
    /// </summary>
    public sealed partial class DlgNewSequenceStep3EU301MemberState : Window
    {
        public bool IsCompleted = false;
        /// <summary>
        /// The host supplies the sequence number box, Summary, Tag, the step 2 dialog and the entry
        /// list that a new entry is added to.
        /// </summary>
        internal SequenceHost Sequence = null;

        private CurstomDateTimeConverter dateTimeConverter = null;
        /// <summary>
        /// Null means OK creates a new entry; otherwise OK overwrites this entry's values.
        /// </summary>
        private EntryItem entryItem = null;

        /// <summary>
        /// Full type list as passed in; the member handler filters it but never changes it, so the
        /// whole list can be restored.
        /// </summary>
        private ObservableCollection<LookupItem> typeItems = null;
        private ObservableCollection<LookupItem> memberItems = null;

        public DlgNewSequenceStep3EU301MemberState(SequenceHost sequence, EntryItem item,
            ObservableCollection<LookupItem> typeList, ObservableCollection<LookupItem> memberList)
        {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            this.Sequence = sequence;
            this.entryItem = item;
            // Taken from the window resources, so InitializeComponent must run first.
            this.dateTimeConverter = (CurstomDateTimeConverter)this.Resources["CurstomDateTimeConverter"];
            this.typeItems = typeList;
            this.memberItems = memberList;
           
            // Called last because it reads Sequence, entryItem and both lookup lists set above.
            this.LoadData();
        }
        /// <summary>
        /// Builds one LookupItem per child node, with DESCRIPTION as the shown text and ID as the
        /// extra text; a null parent gives an empty collection.
        /// </summary>
        private ObservableCollection<LookupItem> ToLookupItems(XmlNode parent)
        {
            ObservableCollection<LookupItem> items = new ObservableCollection<LookupItem>();
            if (parent != null)
            {
                for (int i = 0; i < parent.ChildNodes.Count; i++)
                {
                    XmlNode node = parent.ChildNodes[i];
                    LookupItem item4 = new LookupItem();
                    item4.Text = XMLQuery.GetAttribute(node, "DESCRIPTION");
                    item4.SetExtraText(XMLQuery.GetAttribute(node, "ID"));
                    items.Add(item4);
                }
            }
            return items;
        }
        /// <summary>
        /// Each string becomes both the shown text and the extra text of its item; a null list
        /// gives an empty collection.
        /// </summary>
        private ObservableCollection<LookupItem> ToLookupItems(List<string> values)
        {
            ObservableCollection<LookupItem> items = new ObservableCollection<LookupItem>();
            if (values != null)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    string modelclass = values[i];
                    LookupItem item = new LookupItem();
                    item.Text = modelclass;
                    item.SetExtraText(modelclass);
                    items.Add(item);
                }
            }
            return items;
        }
        private void LoadData()
        {
            this.ReferenceTextBox.IsEnabled = false;
            // The reference box is read-only here and by default shows the sequence number typed
            // in the host dialog.
            this.ReferenceTextBox.Text = this.Sequence.SequenceDialog.SequenceNumberBox.Text.Trim();

            this.SecondaryTextBox.Text = this.Sequence.Summary == null ? string.Empty : this.Sequence.Summary;
            this.PrimaryTextBox.Text = this.Sequence.Tag == null ? string.Empty : this.Sequence.Tag;

            this.TypeComboBox.ItemsSource = typeItems;
            this.TypeComboBox.DisplayMemberPath = "Text";

            this.MemberComboBox.ItemsSource = memberItems;
            this.MemberComboBox.DisplayMemberPath = "Text";

            // An existing entry replaces the host defaults set above, including the reference
            // text.
            if (this.entryItem != null)
            {
                this.PrimaryTextBox.Text = this.entryItem.GetValue3();
                this.SecondaryTextBox.Text = this.entryItem.GetValue6();
                this.ThirdTextBox.Text = this.entryItem.GetValue8();
                this.FourthTextBox.Text = this.entryItem.GetValue9();
                this.ReferenceTextBox.Text = this.entryItem.GetValue7();
                this.FifthTextBox.Text = this.entryItem.GetValue10();
                this.LastTextBox.Text = this.entryItem.GetValue11();

               // Selects the first type whose extra text matches the entry's Value1; with no match
               // the type combo stays unselected.
               for (int i = 0; i < this.typeItems.Count; i++)
                {
                    if (TextOption.TextEquals(this.typeItems[i].GetExtraText(), this.entryItem.GetValue1()))
                    {
                        this.TypeComboBox.SelectedIndex = i;
                        break;
                    }
                }

               // Same lookup for the member combo, matched against Value4.
               for (int i = 0; i < this.memberItems.Count; i++)
                {
                    if (TextOption.TextEquals(this.memberItems[i].GetExtraText(), this.entryItem.GetValue4()))
                    {
                        this.MemberComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            // Hide rather than Close keeps this window's state while the previous step is shown.
            this.Sequence.SequenceStep2Dialog.ShowDialog();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateInput()) return;

            this.Cursor = Cursors.AppStarting;
            this.OkButton.IsEnabled = false;

            // A new entry is added to the host list before it is filled; the same instance is then
            // populated below.
            EntryItem db = this.entryItem;
            if (db == null)
            {
                db = new EntryItem();
                this.Sequence.GetEntryItems().Add(db);
            }

            // ValidateInput has already required a selection in both combo boxes. The member's
            // text and ID go to Value5 and Value4, and the type's text and ID go to Value2 and
            // Value1.
            LookupItem item10 = (LookupItem)this.MemberComboBox.SelectedItem;
            LookupItem item11 = (LookupItem)this.TypeComboBox.SelectedItem;
            db.SetValue5(item10.Text);
            db.SetValue4(item10.GetExtraText());
            db.SetValue2(item11.Text);
            db.SetValue1(item11.GetExtraText());
            db.SetValue3(this.PrimaryTextBox.Text.Trim());
            db.SetValue6(this.SecondaryTextBox.Text.Trim());
            db.SetValue8(this.ThirdTextBox.Text.Trim());
            db.SetValue9(this.FourthTextBox.Text.Trim());
            db.SetValue7(this.ReferenceTextBox.Text.Trim());
            db.SetValue10(this.FifthTextBox.Text.Trim());
            db.SetValue11(this.LastTextBox.Text.Trim());
            this.OkButton.IsEnabled = true;
            this.Cursor = null;
            this.Close();
        }
        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure: it shows that field's
        /// message and moves focus there. FifthTextBox is not checked, so it may be left blank.
        /// </summary>
        private bool ValidateInput()
        {
            if (this.MemberComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("MsgPleaseSelectAnAction");
                this.MemberComboBox.Focus();
                return false;
            }
            else if (this.PrimaryTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputActionDesp");
                this.PrimaryTextBox.Focus();
                return false;
            }
            else if (this.SecondaryTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputActionRemark");
                this.SecondaryTextBox.Focus();
                return false;
            }
            else if (this.TypeComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("MsgPleaseSelectAResult");
                this.TypeComboBox.Focus();
                return false;
            }
            else if (this.ThirdTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputMethod");
                this.ThirdTextBox.Focus();
                return false;
            }
            else if (this.FourthTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputPassingCriteria");
                this.FourthTextBox.Focus();
                return false;
            }
            else if (this.ReferenceTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputPerformedTime");
                this.ReferenceTextBox.Focus();
                return false;
            }
            else if (this.LastTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("MsgPleaseInputOperator");
                this.LastTextBox.Focus();
                return false;
            }
            else
            {
                return true;
            }
        }
        private void MemberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                LookupItem item13 = (LookupItem)this.MemberComboBox.SelectedItem;
                if (item13 == null) return;

                // The member ID, upper-cased, becomes the prefix that type IDs must match; an ID
                // equal to REMESACRITERIA is mapped to the prefix RESULT.
                string str11 = item13.GetExtraText().ToUpper();
                if (TextOption.TextEquals(str11, "REMESACRITERIA"))
                {
                    str11 = "RESULT";
                }
                ObservableCollection<LookupItem> _from = new ObservableCollection<LookupItem>();
                // Example: member ID "Test" gives the prefix "TEST". Type IDs "TEST_PASS" and
                // "OTHER" then leave only TEST_PASS.
                for (int i = 0; i < this.typeItems.Count; i++)
                {
                    LookupItem item14 = this.typeItems[i];
                    if (item14.GetExtraText().ToUpper().StartsWith(str11))
                    {
                        _from.Add(item14);
                    }
                }
                // When no type ID matches, the full type list is shown again.
                if (_from.Count <= 0)
                {
                    _from = this.typeItems;
                }
                this.TypeComboBox.ItemsSource = _from;
                this.TypeComboBox.DisplayMemberPath = "Text";
                // A single remaining choice is selected automatically.
                if (_from.Count == 1)
                {
                    this.TypeComboBox.SelectedIndex = 0;
                }
            }
            catch
            {

            }
        }
    }
}
