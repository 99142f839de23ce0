/*
 * Dialog window for one step of a multi-step sequence setup. It fills its selectors from the
 * configuration lookup XML section matching Context.Key, and it maintains the member list held by
 * the shared SequenceHost. It then sends the whole sequence as one save request. The type selector
 * drives the rest of the form: each type change shows or hides the value selector and rebuilds the
 * member list through ValueComboBox_SelectionChanged. Saving reads fields from the earlier
 * SequenceDialog and the host's row collections, so those must still be populated when Save is
 * pressed. Closing is vetoed unless Context.EnsureLoaded agrees.
 */
namespace Prototype {
    
    
    public sealed partial class DlgNewSequenceStep3EU301 : System.Windows.Window {

        public bool IsDirty = false;

        /// <summary>
        /// Shared host passed in by the constructor; it holds the entry collection, the row
        /// collections sent on save, the other step dialogs and the flags that the closing logic
        /// checks.
        /// </summary>
        internal SequenceHost Context = null;

        private Prototype.CurstomDateTimeConverter dateTimeConverter = null;

        /// <summary>
        /// Kept as a field rather than a local because each member editor opened from this dialog
        /// receives this list.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<LookupItem> valueItems = null;

        /// <summary>
        /// Also passed to every member editor, together with valueItems.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<LookupItem> stateItems = null;

        public DlgNewSequenceStep3EU301(SequenceHost context) {
            InitializeComponent();
            // Owned by the main window, so the dialog stays tied to it for stacking and
            // minimising.
            this.Owner = Prototype.MainWindow.Instance;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            Context = context;
            // A direct cast, so a resource of another type under this key throws here, during
            // construction.
            dateTimeConverter = ((CurstomDateTimeConverter)(this.Resources[ StringTable.aip(-20651576) ]));
            // The width tracks the main window's restore width less a fixed margin; for example,
            // 1400 gives 1200.
            this.Width = (Prototype.MainWindow.RestoreWidth - 200);
            // Runs last because it needs both the named controls created by InitializeComponent
            // and the Context assigned above.
            LoadLookups();
        }

        /// <summary>
        /// Turns each child element of the node into a LookupItem, taking its display text from one
        /// attribute and its extra text from another; a null node yields an empty collection rather
        /// than null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<LookupItem> BuildItems(System.Xml.XmlNode node) {
            System.Collections.ObjectModel.ObservableCollection<LookupItem> items = new System.Collections.ObjectModel.ObservableCollection<LookupItem>();
            if ((node != null)) {
                for (int index = 0; (index < node.ChildNodes.Count); index = (index + 1)) {
                    System.Xml.XmlNode child = node.ChildNodes[index];
                    LookupItem item = new LookupItem();
                    item.Text = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(child, StringTable.aip(-20662937));
                    item.SetExtraText(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(child, StringTable.aip(-20645730)));
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// List overload: each string serves as both the display text and the extra text, and a
        /// null list gives an empty collection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<LookupItem> BuildItems(System.Collections.Generic.List<string> values) {
            System.Collections.ObjectModel.ObservableCollection<LookupItem> items = new System.Collections.ObjectModel.ObservableCollection<LookupItem>();
            if ((values != null)) {
                for (int index = 0; (index < values.Count); index = (index + 1)) {
                    string value = values[index];
                    LookupItem item = new LookupItem();
                    item.Text = value;
                    item.SetExtraText(value);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Walks the lookup XML from the element whose attribute equals Context.Key, then into a
        /// fixed sub-section, then to six child lists that feed the selectors.
        /// </summary>
        private void LoadLookups() {
            System.Xml.XmlDocument lookupDocument = Prototype.Business.Model.Config.ConfigUtil.GetAppSubTypeLookupXML();
            System.Xml.XmlNode sectionNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChildWithAttribute(lookupDocument.DocumentElement, StringTable.aip(-20665316), StringTable.aip(-20668647), Context.Key);
            sectionNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChildWithAttribute(sectionNode, StringTable.aip(-20661767), StringTable.aip(-20668647), StringTable.aip(-20688999));
            System.Xml.XmlNode primaryNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20689011));
            System.Xml.XmlNode secondaryNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20688900));
            System.Xml.XmlNode stateNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20688920));
            System.Xml.XmlNode typeNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20688931));
            System.Xml.XmlNode valueNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20660262));
            System.Xml.XmlNode tertiaryNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(sectionNode, StringTable.aip(-20690466));
            // Every child list is built even when its node was not found; BuildItems turns a
            // missing node into an empty list, so the matching selector is simply empty.
            System.Collections.ObjectModel.ObservableCollection<LookupItem> primaryItems = BuildItems(primaryNode);
            System.Collections.ObjectModel.ObservableCollection<LookupItem> secondaryItems = BuildItems(secondaryNode);
            stateItems = BuildItems(stateNode);
            System.Collections.ObjectModel.ObservableCollection<LookupItem> typeItems = BuildItems(typeNode);
            valueItems = BuildItems(valueNode);
            System.Collections.ObjectModel.ObservableCollection<LookupItem> tertiaryItems = BuildItems(tertiaryNode);
            // All five selectors display the same member of LookupItem, while the code elsewhere
            // reads GetExtraText for the values it sends and compares.
            PrimaryComboBox.ItemsSource = primaryItems;
            PrimaryComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            SecondaryComboBox.ItemsSource = secondaryItems;
            SecondaryComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            TypeComboBox.ItemsSource = typeItems;
            TypeComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            ValueComboBox.ItemsSource = valueItems;
            ValueComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            TertiaryComboBox.ItemsSource = tertiaryItems;
            TertiaryComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            // The grid shows the same entry collection that the add, remove and value handlers
            // change, so those changes appear in the grid.
            MembersGrid.ItemsSource = Context.GetEntryItems();
            // Uses the same key string that the type handlers compare extra text against, so that
            // type becomes the starting selection.
            Prototype.ComboBinder.SelectByValue(TypeComboBox, typeItems, StringTable.aip(-20688947));
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Hide rather than Close, so Window_Closing does not run and this dialog keeps its state
        /// while the earlier step is shown.
        /// </summary>
        private void ManageButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Hide();
            // ShowDialog blocks here until the step-2 dialog closes.
            Context.SequenceStep2Dialog.ShowDialog();
        }

        /// <summary>
        /// Every close path, including Save and Cancel, passes through here, and
        /// Context.EnsureLoaded decides whether the window may go.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            bool canClose = Context.EnsureLoaded();
            if ((canClose == false)) {
                // Cancelling leaves the window open and every reference to it in place.
                e.Cancel = true;
            }
            else {
                // Clears the host's reference to this dialog before asking the host to close the
                // rest of the wizard's dialogs.
                Context.StepDialog = null;
                Context.CloseDialogs();
            }
        }

        /// <summary>
        /// Writes the member count first, then one group of fields per entry, each key carrying
        /// that entry's index.
        /// </summary>
        private void AddMembers(Prototype.Business.Model.Transport.RequestGenerator request) {
            request.AddItem(StringTable.aip(-20692932), Context.GetEntryItems().Count.ToString());
            for (int index = 0; (index < Context.GetEntryItems().Count); index = (index + 1)) {
                EntryItem member = Context.GetEntryItems()[index];
                // These selections are the same for every member; SaveButton_Click runs
                // ValidateInput first, which requires all four selectors to have a selected item.
                LookupItem primary = ((LookupItem)(PrimaryComboBox.SelectedItem));
                LookupItem secondary = ((LookupItem)(SecondaryComboBox.SelectedItem));
                LookupItem type = ((LookupItem)(TypeComboBox.SelectedItem));
                LookupItem tertiary = ((LookupItem)(TertiaryComboBox.SelectedItem));
                // index + string is string concatenation in C#, so for index 3 the prefix is the
                // first key string, then "3", then the suffix string.
                string prefix = ((StringTable.aip(-20692948) 
                            + (index + StringTable.aip(-20654539))));
                // The name typed in this dialog is repeated in every member's group.
                request.AddItem((prefix + StringTable.aip(-20692969)), NameTextBox.Text.Trim());
                request.AddItem((prefix + StringTable.aip(-20665232)), member.GetValue7().Trim());
                request.AddItem((prefix + StringTable.aip(-20662865)), member.GetValue5().Trim());
                request.AddItem((prefix + StringTable.aip(-20670794)), member.GetValue6().Trim());
                request.AddItem((prefix + StringTable.aip(-20662881)), member.GetValue10().Trim());
                // Value3 and Value1 go out as stored; most other member values are trimmed.
                request.AddItem((prefix + StringTable.aip(-20660262)), member.GetValue3());
                request.AddItem((prefix + StringTable.aip(-20662948)), primary.GetExtraText());
                request.AddItem((prefix + StringTable.aip(-20688920)), member.GetValue1());
                request.AddItem((prefix + StringTable.aip(-20688900)), secondary.GetExtraText());
                request.AddItem((prefix + StringTable.aip(-20690466)), tertiary.GetExtraText());
                request.AddItem((prefix + StringTable.aip(-20688931)), type.GetExtraText());
                request.AddItem((prefix + StringTable.aip(-20692966)), member.GetValue8().Trim());
                request.AddItem((prefix + StringTable.aip(-20692874)), member.GetValue9().Trim());
                request.AddItem((prefix + StringTable.aip(-20662903)), member.GetValue11().Trim());
            }
        }

        /// <summary>
        /// Builds the request from three sources: fields of the earlier SequenceDialog, the members
        /// from AddMembers, and five row collections from the host.
        /// </summary>
        private Prototype.Business.Model.Transport.RequestGenerator BuildSaveRequest() {
            Prototype.Business.Model.Transport.RequestGenerator request = new Prototype.Business.Model.Transport.RequestGenerator(Prototype.Business.Model.Transport.PrototypeModules.generator, Prototype.Business.Model.Transport.PrototypeAction.save, StringTable.aip(-20662777));
            request.AddItem(StringTable.aip(-20645538), Context.Identifier);
            request.AddItem(StringTable.aip(-20645051), Context.Key);
            request.AddItem(StringTable.aip(-20662676), Context.SequenceDialog.SequenceNumberBox.Text.Trim());
            // SelectedItem.ToString() needs each selector on the earlier dialog to have a
            // selection; the value sent is the item's string form.
            request.AddItem(StringTable.aip(-20662702), Context.SequenceDialog.SectionCombo.SelectedItem.ToString());
            request.AddItem(StringTable.aip(-20662720), Context.SequenceDialog.ParentCombo.SelectedItem.ToString());
            request.AddItem(StringTable.aip(-20662602), Context.SequenceDialog.ModuleCombo.SelectedItem.ToString());
            AddMembers(request);
            // Starts from a base string and adds one fragment for each checked option, always in
            // the order 1 to 4.
            string options = StringTable.aip(-20661955);
            // IsChecked is a nullable bool, so an indeterminate box compares unequal to true and
            // adds nothing.
            if ((Context.SequenceDialog.Option1CheckBox.IsChecked == true)) {
                options = (options + StringTable.aip(-20662620));
            }
            if ((Context.SequenceDialog.Option2CheckBox.IsChecked == true)) {
                options = (options + StringTable.aip(-20662610));
            }
            if ((Context.SequenceDialog.Option3CheckBox.IsChecked == true)) {
                options = (options + StringTable.aip(-20662640));
            }
            if ((Context.SequenceDialog.Option4CheckBox.IsChecked == true)) {
                options = (options + StringTable.aip(-20662630));
            }
            request.AddItem(StringTable.aip(-20662644), options);
            // One variable is reused for all five collections; each loop writes index-suffixed
            // keys and then a count key after the loop, unlike the members, whose count comes
            // first.
            System.Collections.ObjectModel.ObservableCollection<MenuNode> rows = null;
            rows = Context.GetColumnItems();
            // For two rows, the keys for index 0 and 1 are written, and the count key below sends
            // "2".
            for (int index = 0; (index < rows.Count); index = (index + 1)) {
                MenuNode row = rows[index];
                request.AddItem((StringTable.aip(-20662530) 
                            + index.ToString()), row.GetTitle());
                request.AddItem((StringTable.aip(-20662558) 
                            + index.ToString()), row.GetLink());
                request.AddItem((StringTable.aip(-20662576) 
                            + index.ToString()), row.GetIcon());
                request.AddItem((StringTable.aip(-20662585) 
                            + index.ToString()), row.GetGroup());
                request.AddItem((StringTable.aip(-20662479) 
                            + index.ToString()), row.GetSource());
            }
            request.AddItem(StringTable.aip(-20662494), rows.Count.ToString());
            rows = Context.GetSecondaryItems();
            for (int index = 0; (index < rows.Count); index = (index + 1)) {
                MenuNode row = rows[index];
                request.AddItem((StringTable.aip(-20662509) 
                            + index.ToString()), row.GetOrder());
                request.AddItem((StringTable.aip(-20662522) 
                            + index.ToString()), row.GetIcon());
                request.AddItem((StringTable.aip(-20662412) 
                            + index.ToString()), row.GetTarget());
            }
            request.AddItem(StringTable.aip(-20662427), rows.Count.ToString());
            rows = Context.GetDefaultItems();
            for (int index = 0; (index < rows.Count); index = (index + 1)) {
                MenuNode row = rows[index];
                request.AddItem((StringTable.aip(-20662441) 
                            + index.ToString()), row.GetLevel());
                request.AddItem((StringTable.aip(-20662438) 
                            + index.ToString()), row.GetFlags());
            }
            request.AddItem(StringTable.aip(-20662453), rows.Count.ToString());
            rows = Context.GetPrimaryItems();
            for (int index = 0; (index < rows.Count); index = (index + 1)) {
                // This collection sends the ExcipientName property directly plus a note, not the
                // getter methods used by the other collections.
                MenuNode row = rows[index];
                request.AddItem((StringTable.aip(-20662341) 
                            + index.ToString()), row.ExcipientName);
                request.AddItem((StringTable.aip(-20662353) 
                            + index.ToString()), row.GetNote());
            }
            request.AddItem(StringTable.aip(-20662375), rows.Count.ToString());
            rows = Context.GetFilteredItems();
            for (int index = 0; (index < rows.Count); index = (index + 1)) {
                MenuNode row = rows[index];
                request.AddItem((StringTable.aip(-20662390) 
                            + index.ToString()), row.GetPath());
                request.AddItem((StringTable.aip(-20662297) 
                            + index.ToString()), row.GetTitle());
            }
            request.AddItem(StringTable.aip(-20662308), rows.Count.ToString());
            return request;
        }

        /// <summary>
        /// Validation runs first, so no request is built or sent while any required field is
        /// missing.
        /// </summary>
        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            if ((ValidateInput() == false)) {
                return;
            }
            // Busy cursor plus a disabled button keeps the button from being pressed again while
            // the call is in progress.
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            SaveButton.IsEnabled = false;
            Prototype.Business.Model.Transport.RequestGenerator request = BuildSaveRequest();
            ServiceRequestHandler sender1 = new ServiceRequestHandler();
            // The call returns the response to this handler, and the code below reads its result
            // right away.
            Prototype.Business.Model.Transport.ResponseReader response = sender1.SendRequest(request, true);
            if ((response.IsSuccess == true)) {
                MessageDialog.ShowInformation(StringTable.aip(-20662327));
                SaveButton.IsEnabled = true;
                // Sets the host's loaded flag, then refreshes the management window from the
                // server response before closing.
                Context.IsLoaded = true;
                Prototype.AdmManageSEQ.Instance.RefreshEntryState(response.Response);
                // Close runs Window_Closing, which may still veto the close through
                // Context.EnsureLoaded.
                Close();
            }
            else {
                // On failure the dialog stays open with the input kept, so the user can correct it
                // and retry.
                SaveButton.IsEnabled = true;
            }
            // Restored on both paths, including after Close.
            this.Cursor = null;
        }

        /// <summary>
        /// Checks run in a fixed order; the first failure shows its message, moves focus to the
        /// offending control and stops further checks.
        /// </summary>
        private bool ValidateInput() {
            if ((NameTextBox.Text.Trim().Length <= 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692891));
                NameTextBox.Focus();
                return false;
            }
            if ((TypeComboBox.SelectedIndex < 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692902));
                TypeComboBox.Focus();
                return false;
            }
            // The value selector is required only while visible, which
            // TypeComboBox_SelectionChanged allows only for the one type key it compares against.
            if ((ValueComboBox.Visibility == System.Windows.Visibility.Visible)) {
                if ((ValueComboBox.SelectedIndex < 0)) {
                    MessageDialog.ShowInformation(StringTable.aip(-20692828));
                    ValueComboBox.Focus();
                    return false;
                }
            }
            if ((PrimaryComboBox.SelectedIndex < 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692860));
                PrimaryComboBox.Focus();
                return false;
            }
            if ((SecondaryComboBox.SelectedIndex < 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692756));
                SecondaryComboBox.Focus();
                return false;
            }
            if ((TertiaryComboBox.SelectedIndex < 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692687));
                TertiaryComboBox.Focus();
                return false;
            }
            // The list may not be empty, whether it was filled by hand or generated by
            // ValueComboBox_SelectionChanged.
            if ((Context.GetEntryItems().Count == 0)) {
                MessageDialog.ShowInformation(StringTable.aip(-20692711));
                MembersGrid.Focus();
                return false;
            }
            // With exactly one entry, that entry's Value1 must not be empty; the message shows its
            // Value4 so the user can tell which entry is meant.
            if ((Context.GetEntryItems().Count == 1)) {
                EntryItem member = Context.GetEntryItems()[0];
                if (Prototype.Business.Model.Lib.TextOption.IsEmpty(member.GetValue1())) {
                    MessageDialog.ShowInformation((StringTable.aip(-20692638) + member.GetValue4()));
                    MembersGrid.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the member editor without blocking and with a null member; the shared host and
        /// both lookup lists go with it.
        /// </summary>
        private void AddMemberButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Prototype.DlgNewSequenceStep3EU301MemberState dialog = new Prototype.DlgNewSequenceStep3EU301MemberState(Context, null, stateItems, valueItems);
            // Show, not ShowDialog, so this window stays usable while the editor is open.
            dialog.Show();
        }

        /// <summary>
        /// Same editor, but given the selected entry; with nothing selected the click does nothing.
        /// </summary>
        private void EditMemberButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            EntryItem member = ((EntryItem)(MembersGrid.SelectedItem));
            if ((member == null)) {
                return;
            }
            Prototype.DlgNewSequenceStep3EU301MemberState dialog = new Prototype.DlgNewSequenceStep3EU301MemberState(Context, member, stateItems, valueItems);
            dialog.Show();
        }

        /// <summary>
        /// Removes only after a yes/no prompt naming the entry by its Value4; any exception here is
        /// caught and ignored.
        /// </summary>
        private void RemoveMemberButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                EntryItem member = ((EntryItem)(MembersGrid.SelectedItem));
                if ((member == null)) {
                    return;
                }
                string question = ((StringTable.aip(-20692552) 
                            + (member.GetValue4() + StringTable.aip(-20650105))));
                bool confirmed = MessageDialog.ConfirmYesNo(question);
                if ((confirmed == true)) {
                    Context.GetEntryItems().Remove(member);
                }
            }
            catch {
            }
        }

        private void MembersGrid_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
        }

        /// <summary>
        /// Edit and Remove follow whether the grid has a selection at all.
        /// </summary>
        private void MembersGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if ((MembersGrid.SelectedItems.Count > 0)) {
                EditMemberButton.IsEnabled = true;
                RemoveMemberButton.IsEnabled = true;
                // With a type past the first entry whose extra text matches the value-type key,
                // removal stays disabled, because that single entry is generated from the value
                // selector.
                if ((TypeComboBox.SelectedIndex > 0)) {
                    LookupItem type = ((LookupItem)(TypeComboBox.SelectedItem));
                    if (Prototype.Business.Model.Lib.TextOption.TextEquals(type.GetExtraText(), StringTable.aip(-20688947))) {
                        RemoveMemberButton.IsEnabled = false;
                    }
                }
            }
            else {
                EditMemberButton.IsEnabled = false;
                RemoveMemberButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows the value label and selector only when the selected type's extra text matches the
        /// value-type key; no type, or an exception, leaves them collapsed.
        /// </summary>
        private void TypeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            bool showValue = false;
            try {
                LookupItem type = ((LookupItem)(TypeComboBox.SelectedItem));
                if ((type != null)) {
                    string typeValue = type.GetExtraText();
                    if (Prototype.Business.Model.Lib.TextOption.TextEquals(typeValue, StringTable.aip(-20688947))) {
                        showValue = true;
                    }
                }
            }
            catch {
            }
            if ((showValue == false)) {
                ValueLabel.Visibility = System.Windows.Visibility.Collapsed;
                ValueComboBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                ValueLabel.Visibility = System.Windows.Visibility.Visible;
                ValueComboBox.Visibility = System.Windows.Visibility.Visible;
            }
            // Called directly, with null arguments, so that every type change also rebuilds the
            // member list.
            ValueComboBox_SelectionChanged(null, null);
        }

        /// <summary>
        /// Every call starts by clearing the shared entry list and disabling Add and Remove, so any
        /// members added before a type or value change are lost.
        /// </summary>
        private void ValueComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            try {
                Context.GetEntryItems().Clear();
                AddMemberButton.IsEnabled = false;
                RemoveMemberButton.IsEnabled = false;
                // With no type selected, the list stays empty and both buttons stay disabled.
                if ((TypeComboBox.SelectedIndex < 0)) {
                    return;
                }
                LookupItem type = ((LookupItem)(TypeComboBox.SelectedItem));
                bool isValueType = Prototype.Business.Model.Lib.TextOption.TextEquals(type.GetExtraText(), StringTable.aip(-20688947));
                // Two type keys lead to one generated entry; every other type enables Add so the
                // user builds the list by hand.
                bool isFixedType = Prototype.Business.Model.Lib.TextOption.TextEquals(type.GetExtraText(), StringTable.aip(-20692601));
                if ((isValueType 
                            || isFixedType)) {
                    AddMemberButton.IsEnabled = false;
                    Context.GetEntryItems().Clear();
                    EntryItem member = new EntryItem();
                    Context.GetEntryItems().Add(member);
                    // The fixed type sets Value5 and Value4 to one constant string; the value type
                    // copies the text and extra text of the chosen value item.
                    if (isFixedType) {
                        member.SetValue5(StringTable.aip(-20692495));
                        member.SetValue4(StringTable.aip(-20692495));
                    }
                    else {
                        LookupItem value = ((LookupItem)(ValueComboBox.SelectedItem));
                        member.SetValue5(value.Text);
                        member.SetValue4(value.GetExtraText());
                    }
                    // The generated entry takes its Value7 from the sequence number on the earlier
                    // dialog, and Summary and Tag from the host, with null turned into an empty
                    // string.
                    member.SetValue7(Context.SequenceDialog.SequenceNumberBox.Text.Trim());
                    member.SetValue8((Context.Summary ?? string.Empty));
                    member.SetValue6((Context.Tag ?? string.Empty));
                }
                else {
                    // Manual types start with an empty list; Add fills it through the member
                    // editor.
                    AddMemberButton.IsEnabled = true;
                }
            }
            catch {
            }
        }
    }
}
