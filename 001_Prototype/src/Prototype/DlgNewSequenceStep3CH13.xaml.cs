/*
 * Builds the third step of a new-sequence wizard for category CH13: it fills the form from the
 * shared SequenceHost and an XML lookup, then validates the fields and posts everything to the
 * Sequencing service as one save request. Init loads the galenic-form combo box and the
 * overage-day choices from the node for the host's Key under category CH13, and binds the grid to
 * the host's group items. Add, edit, delete and move actions on that grid change the host's
 * collection in place, so those rows reach the request only when Save is clicked. The request
 * mixes this window's fields with the step-one dialog's controls and the host's column, secondary,
 * default, primary and filtered lists. Closing is cancelled until the host's EnsureLoaded check
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Reporting;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgNewSequenceStep3CH13.xaml
    /// </summary>
    public sealed partial class DlgNewSequenceStep3CH13 : Window
    {
        public bool IsSaved = false;
        /// <summary>
        /// Host shared by the wizard's dialogs; it supplies the step-one and step-two dialogs, the
        /// item collections and the identifiers sent on save.
        /// </summary>
        internal SequenceHost editContext = null;
        /// <summary>
        /// Taken from the window resources under the key XDateConverter; the cast throws if that
        /// resource is of another type.
        /// </summary>
        private CurstomDateTimeConverter _dateconverter = null;
        /// <summary>
        /// Overage-day choices from the lookup's overageDays node, handed to every add or edit
        /// dialog for the grid rows.
        /// </summary>
        private ObservableCollection<LookupItem> _galenic = null;

        public DlgNewSequenceStep3CH13(SequenceHost parent)
        {
            // Named controls exist only after InitializeComponent, so Init must run after it.
            InitializeComponent();
            // Owning the window to the main window keeps it above that window and ties its
            // lifetime to it.
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            this.editContext = parent;
            _dateconverter = (CurstomDateTimeConverter)this.Resources["XDateConverter"];

            Init();
        }

      

        /// <summary>
        /// Turns each child of node into a LookupItem, with Text from its name attribute and Key
        /// from its label attribute. A null node gives an empty collection rather than null, so
        /// bindings always get a list.
        /// </summary>
        private ObservableCollection<LookupItem> Init(XmlNode node)
        {

            ObservableCollection<LookupItem> ret = new ObservableCollection<LookupItem>();

            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var kid = node.ChildNodes[i];
                    LookupItem pair = new LookupItem();
                    pair.Text = XMLQuery.GetAttribute(kid, "name");
                    pair.Key = XMLQuery.GetAttribute(kid, "label");
                    ret.Add(pair);
                }
            }

            return ret;
        }

        /// <summary>
        /// Makes one LookupItem per string, with the same string as both Text and Key; a null list
        /// gives an empty collection.
        /// </summary>
        private ObservableCollection<LookupItem> Init(List<string> list)
        {

            ObservableCollection<LookupItem> ret = new ObservableCollection<LookupItem>();

            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    string kid = list[i];
                    LookupItem pair = new LookupItem();
                    pair.Text = kid;
                    pair.Key = kid;
                    ret.Add(pair);
                }
            }

            return ret;
        }

        private void Init()
        {
            // The product code is read-only here and always mirrors the sequence number typed in
            // step one; RequestCopyLab sends that same text again as the expiry-date parameter.
            this.ProductCodeTextBox.IsEnabled = false;
            this.ProductCodeTextBox.Text = this.editContext.SequenceDialog.SequenceNumberBox.Text.Trim();
            this.NumberTextBox.Text = this.editContext.Summary == null ? string.Empty : this.editContext.Summary;
            this.NameTextBox.Text = this.editContext.Tag == null ? string.Empty : this.editContext.Tag;
            // These four fields start at the zero text, so CheckForError's non-empty checks pass
            // for them unless the user clears them.
            this.DoseTextBox.Text = ConstantClass.TEXT_ZERO_NUM;
            this.StrengthTextBox.Text = ConstantClass.TEXT_ZERO_NUM;
            this.ConcentrationTextBox.Text = ConstantClass.TEXT_ZERO_NUM;
            this.UnitTextBox.Text = ConstantClass.TEXT_ZERO_NUM;

            XmlDocument xml = ConfigUtil.GetAppSubTypeLookupXML();
            // Picks the type element whose code attribute equals the host's Key, then its category
            // with code CH13. If no match is found, the galenicForms and overageDays lookups below
            // start from whatever these calls return.
            XmlNode prodtype = XMLQuery.GetSingleChildWithAttribute(xml.DocumentElement, "type", "code", this.editContext.Key);
            prodtype = XMLQuery.GetSingleChildWithAttribute(prodtype, "category", "code", "CH13");

            var galenicForms = XMLQuery.GetSingleChild(prodtype, "galenicForms");
            // The combo box items come from the galenicForms children; a missing node just leaves
            // the list empty.
            var galenics = Init(galenicForms);
            this.SubTypeComboBox.ItemsSource = galenics;
            SubTypeComboBox.DisplayMemberPath = "EnglishDescription";

            //-- list day
            XmlNode typelistDay = XMLQuery.GetSingleChild(prodtype, "overageDays");
            _galenic = Init(typelistDay);
            // The grid shows the host's group items directly, so edits made through the grid's
            // dialogs land in the host and not in a copy.
            ItemsDataGrid.ItemsSource = this.editContext.GetGroupItems();
        }

        #region private void WindowClose(object sender, System.Windows.RoutedEventArgs e)
        private void WindowClose(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region private void NavigateButton_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// Hide, unlike Close, does not raise Closing, so the host is left as it is. ShowDialog
        /// blocks here until step two closes.
        /// </summary>
        private void NavigateButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            this.editContext.SequenceStep2Dialog.ShowDialog();
        }
        #endregion

        #region private void MyWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        private void MyWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {


            // Closing is refused while the host reports it is not loaded. SaveButton_Click sets
            // IsLoaded before it calls Close, which lets a successful save leave the window.
            if (this.editContext.EnsureLoaded() == false)
            {
                e.Cancel = true; return;
            }

            // The step reference is cleared before CloseDialogs runs, so the host no longer points
            // at a window that is going away.
            this.editContext.StepDialog = null;
            this.editContext.CloseDialogs();
        }
        #endregion

        #region private void AddSequenceParameters(RequestGenerator rg)
        /// <summary>
        /// Adds this window's own fields to rg. The parameter keys do not follow the text-box
        /// names: NumberTextBox is sent as the lot number, NameTextBox as the strength, DoseTextBox
        /// as the 0–3-month cell number, and so on, so change keys and boxes together.
        /// </summary>
        private void AddSequenceParameters(RequestGenerator rg)
        {
            rg.AddItem(RequestParam.API_OBJ_LOT_NUMBER, this.NumberTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_OBJ_STRENGTH, this.NameTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_OBJ_MANUFACTURING_SITE, this.ProductCodeTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_OBJ_REFERENCE, this.ReferenceTextBox.Text.Trim());

            // CheckForError has already ensured a selection, so p is not null when called from
            // Save; its Key, the label attribute, is what gets sent.
            LookupItem p = (LookupItem)this.SubTypeComboBox.SelectedItem;
            rg.AddItem(RequestParam.API_SEQ_GALENIC_FORM, p.Key);

            rg.AddItem(RequestParam.API_SEQ_BATCH, this.BatchTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_EXPIRY, this.ExpiryTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_CELL_NUMBERR_9_MONTHS, this.StrengthTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_CELL_NUMBER_0_3_MONTHS, this.DoseTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_CELL_TARGET_VALUE, this.UnitTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_CELL_NUMBER_12_18_MONTHS, this.ConcentrationTextBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_NOTE, this.NoteTextBox.Text.Trim());

            // IsChecked is a nullable bool, so an indeterminate box sends "false".
            if (this.IsActiveCheckBox.IsChecked == true)
            {
                rg.AddItem(RequestParam.API_SEQ_IS_BIOEQUIVALENCY, "true");
            }
            else
            {
                rg.AddItem(RequestParam.API_SEQ_IS_BIOEQUIVALENCY, "false");
            }

            // The row count goes first, then four keys per row, each suffixed with the row index.
            // For two rows that gives VALUE0, ORDER0, TEXT0, FUTURE0, VALUE1 and so on. GetFourth
            // is not sent.
            rg.AddItem(RequestParam.API_LAB_OVERAGE_DAYS_SIZE, this.editContext.GetGroupItems().Count.ToString());
            for (int i = 0; i < this.editContext.GetGroupItems().Count; i++)
            {
                GalenicItem item = this.editContext.GetGroupItems()[i];
                rg.AddItem(RequestParam.API_LAB_OVERAGE_DAYS_VALUE + i, item.GetFirst());
                rg.AddItem(RequestParam.API_LAB_OVERAGE_DAYS_ORDER + i, item.GetSecond());
                rg.AddItem(RequestParam.API_LAB_OVERAGE_DAYS_TEXT + i, item.GetThird());
                rg.AddItem(RequestParam.API_LAB_OVERAGE_DAYS_FUTURE + i, item.GetFifth());
            }

        }
        #endregion

        #region private RequestGenerator RequestCopyLab()
        /// <summary>
        /// Builds the whole save request: identifiers and step-one choices first, then
        /// AddSequenceParameters, the OOS flags and the five host lists. The step-one combo boxes
        /// must each have a selection, or the ToString calls fail.
        /// </summary>
        private RequestGenerator RequestCopyLab()
        {
            RequestGenerator rg = new RequestGenerator(PrototypeModules.Sequencing, PrototypeAction.save,
                SequenceRequest.SEQUENCE_CHANGEHC);

            rg.AddItem(RequestParam.API_SEQ_ID, this.editContext.Identifier);
            rg.AddItem(RequestParam.API_SEQ_PRODUCT_CODE, this.editContext.Key);
            rg.AddItem(RequestParam.API_SEQ_DATE_EXPIRY, this.editContext.SequenceDialog.SequenceNumberBox.Text.Trim());
            rg.AddItem(RequestParam.API_SEQ_LOB_TEST_REQUEST_CODE, this.editContext.SequenceDialog.SectionCombo.SelectedItem.ToString());
            rg.AddItem(RequestParam.API_SEQ_LOB_TEST_REQUEST_TYPE, this.editContext.SequenceDialog.ParentCombo.SelectedItem.ToString());
            rg.AddItem(RequestParam.API_SEQ_CULTURAL_OPTION, this.editContext.SequenceDialog.ModuleCombo.SelectedItem.ToString());

            this.AddSequenceParameters(rg);

            // Each checked option adds its label and a pipe. With options 1 and 3 checked the
            // value is the alert label, a pipe, the low-OOS label and a pipe. With none checked an
            // empty string is sent.
            string strOOSResult = "";
            if (this.editContext.SequenceDialog.Option1CheckBox.IsChecked == true)
            {
                strOOSResult += ConstantClass.TEXT_ALERT_LABEL + "|";
            }
            if (this.editContext.SequenceDialog.Option2CheckBox.IsChecked == true)
            {
                strOOSResult += ConstantClass.TEXT_WARNING_LABEL + "|";
            }
            if (this.editContext.SequenceDialog.Option3CheckBox.IsChecked == true)
            {
                strOOSResult += ConstantClass.TEXT_LOW_OOS_LABEL + "|";
            }
            if (this.editContext.SequenceDialog.Option4CheckBox.IsChecked == true)
            {
                strOOSResult += ConstantClass.TEXT_HIGH_OOS_LABEL + "|";
            }
            rg.AddItem(RequestParam.API_SEQ_OOS, strOOSResult);

            // For each host list, every item adds index-suffixed keys and the list's size key
            // follows the items. That is the reverse of the overage-day block, where the size
            // comes first.
            ObservableCollection<MenuNode> nodes = this.editContext.GetColumnItems();
            for (int i = 0; i < nodes.Count; ++i)
            {
                MenuNode item = nodes[i];
                rg.AddItem(RequestParam.API_SEQ_COLUMN_TITLE + i, item.GetTitle());
                rg.AddItem(RequestParam.API_SEQ_COLUMN_LINK + i, item.GetLink());
                rg.AddItem(RequestParam.API_SEQ_COLUMN_ICON + i, item.GetIcon());
                rg.AddItem(RequestParam.API_SEQ_COLUMN_GROUP + i, item.GetGroup());
                rg.AddItem(RequestParam.API_SEQ_COLUMN_SOURCE + i, item.GetSource());
            }
            rg.AddItem(RequestParam.API_SEQ_COLUMN_SIZE, nodes.Count.ToString());

            nodes = this.editContext.GetSecondaryItems();
            for (int i = 0; i < nodes.Count; ++i)
            {
                MenuNode item = nodes[i];
                rg.AddItem(RequestParam.API_SEQ_SECONDARY_ORDER + i, item.GetOrder());
                rg.AddItem(RequestParam.API_SEQ_SECONDARY_ICON + i, item.GetIcon());
                rg.AddItem(RequestParam.API_SEQ_SECONDARY_TARGET + i, item.GetTarget());
            }
            rg.AddItem(RequestParam.API_SEQ_SECONDARY_SIZE, nodes.Count.ToString());

            nodes = this.editContext.GetDefaultItems();
            for (int i = 0; i < nodes.Count; ++i)
            {
                MenuNode item = nodes[i];
                rg.AddItem(RequestParam.API_SEQ_DEFAULT_LEVEL + i, item.GetLevel());
                rg.AddItem(RequestParam.API_SEQ_DEFAULT_FLAGS + i, item.GetFlags());
            }
            rg.AddItem(RequestParam.API_SEQ_DEFAULT_SIZE, nodes.Count.ToString());

            // Primary items send the ExcipientName property directly rather than through a getter
            // like the others.
            nodes = this.editContext.GetPrimaryItems();
            for (int i = 0; i < nodes.Count; ++i)
            {
                MenuNode item = nodes[i];
                rg.AddItem(RequestParam.API_SEQ_PRIMARY_EXCIPIENT_NAME + i, item.ExcipientName);
                rg.AddItem(RequestParam.API_SEQ_PRIMARY_NOTE + i, item.GetNote());
            }
            rg.AddItem(RequestParam.API_SEQ_PRIMARY_SIZE, nodes.Count.ToString());

            nodes = this.editContext.GetFilteredItems();
            for (int i = 0; i < nodes.Count; ++i)
            {
                MenuNode item = nodes[i];
                rg.AddItem(RequestParam.API_SEQ_FILTERED_PATH + i, item.GetPath());
                rg.AddItem(RequestParam.API_SEQ_FILTERED_TITLE + i, item.GetTitle());
            }
            rg.AddItem(RequestParam.API_SEQ_FILTERED_SIZE, nodes.Count.ToString());

            return rg;
        }
        #endregion

        #region private void SaveButton_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// Runs validation, then sends the request with the button disabled so it cannot be clicked
        /// again during the call. On success it reports, marks the host loaded, refreshes the
        /// management view from the response and closes; on failure it only enables the button
        /// again.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            RequestGenerator rg;
            ServiceRequestHandler cc;
            ResponseReader rr;

            if (this.CheckForError() == false)
            {
                // Stops here when a required field is missing; CheckForError has already shown the
                // message and moved focus.
                return; //不符合要不要填，那些不填就直接return
            }

            // set the cursor to wait
            this.Cursor = Cursors.AppStarting;
            this.SubmitButton.IsEnabled = false;

            rg = this.RequestCopyLab();

            cc = new ServiceRequestHandler();
            rr = cc.SendRequest(rg, true);

            if (rr.IsSuccess == true)
            {
                MessageDialog.ShowInformation(ConstantClass.INFO_SAVE_SUCCESS);
                this.SubmitButton.IsEnabled = true;
                // Must come before Close, because Close runs MyWindow_Closing and its EnsureLoaded
                // check.
                this.editContext.IsLoaded = true;

                AdmManageSEQ.Instance.RefreshEntryState(rr.Response);
                this.Close();
            }
            else
            {
                this.SubmitButton.IsEnabled = true;
            }
            // Restores the default cursor on both paths, including after Close.
            this.Cursor = null;
        }
        #endregion

        #region private bool CheckForError()
        /// <summary>
        /// Checks the fields in on-screen order and stops at the first failure, showing its message
        /// and focusing that control. Whitespace-only input counts as empty because every value is
        /// trimmed.
        /// </summary>
        private bool CheckForError()
        {
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_STRENGTH);
                this.NameTextBox.Focus();
                return false;
            }

            if (this.NumberTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_BATCH);
                this.NumberTextBox.Focus();
                return false;
            }

            if (this.SubTypeComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_SELECT_GALENIC);
                this.SubTypeComboBox.Focus();
                return false;
            }

            if (this.ProductCodeTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_PRODUCT_CODE);
                this.ProductCodeTextBox.Focus();
                return false;
            }

            if (this.BatchTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_LOT);
                this.BatchTextBox.Focus();
                return false;
            }

            if (this.ExpiryTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_EXPIRY);
                this.ExpiryTextBox.Focus();
                return false;
            }

            if (this.UnitTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_CELL_NUMBER_TARGET);
                this.UnitTextBox.Focus();
                return false;
            }

            if (this.ConcentrationTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_CELL_NUMBER_12_MONTHS);
                this.ConcentrationTextBox.Focus();
                return false;
            }

            if (this.StrengthTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_CELL_NUMBER_6_MONTHS);
                this.StrengthTextBox.Focus();
                return false;
            }

            if (this.DoseTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_CELL_NUMBER_3_MONTHS);
                this.DoseTextBox.Focus();
                return false;
            }

            if (this.NoteTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_NOTE);
                this.NoteTextBox.Focus();
                return false;
            }

            // The value is taken from NumberTextBox, the same box checked for the batch message
            // above, and not from ExpiryTextBox.
            string date = NumberTextBox.Text.Trim();

            bool valid = TextOption.TextEqualsWithCase(date, ConstantClass.TEXT_NULL_OBJECT);

            // Accepts the null-object text, compared with case, or exactly nine digits. For
            // example, "123456789" passes, while "12345678" or "12345678A" fails.
            bool pass = valid || ((date.Length == 9) && date.All(Char.IsDigit));
            if (pass == false)
            {
                MessageDialog.ShowInformation(ConstantClass.ERROR_PLEASE_KEYIN_DATE_EXPIRY);
                this.NumberTextBox.Focus();
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// The new row is added by the dialog itself through the host it is given; nothing is
        /// passed back here.
        /// </summary>
        private void AddGalenic(object sender, RoutedEventArgs e)
        {
            DlgAddEditCHGalenic dlg = new DlgAddEditCHGalenic(this.editContext, null, _galenic);
            dlg.ShowDialog();
        }

        /// <summary>
        /// With no row selected nothing happens; otherwise the dialog edits that item in place.
        /// </summary>
        private void EditGalenic(object sender, RoutedEventArgs e)
        {
            GalenicItem item = (GalenicItem)this.ItemsDataGrid.SelectedItem;
            if (item == null)
            {
                return;
            }
            DlgAddEditCHGalenic dlg = new DlgAddEditCHGalenic(this.editContext, item, _galenic);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Asks for confirmation using the row's first value in the message, then removes the row
        /// from the host collection the grid is bound to. Any exception is swallowed, so a failure
        /// leaves the list unchanged and shows no message.
        /// </summary>
        private void DeleteGalenic(object sender, RoutedEventArgs e)
        {
            try
            {
                GalenicItem item = (GalenicItem)this.ItemsDataGrid.SelectedItem;
                if (item == null)
                {
                    return;
                }

                string s = ConstantClass.INFO_DELETE_ITEM_BEGIN + item.GetFirst() + ConstantClass.INFO_DELETE_ITEM_END;
                bool y = MessageDialog.ConfirmYesNo(s);
                if (y)
                {
                    this.editContext.GetGroupItems().Remove(item);
                }


            }
            catch {}
        }

        /// <summary>
        /// Moves the selected row one place up. On the top row Move(0, -1) throws, and the empty
        /// catch turns that into doing nothing.
        /// </summary>
        private void MyMoveUp(object sender, RoutedEventArgs e)
        {
            try
            {
                GalenicItem item = (GalenicItem)this.ItemsDataGrid.SelectedItem;
                if (item == null)
                {

                    return;
                }

                int index = this.editContext.GetGroupItems().IndexOf(item);

                this.editContext.GetGroupItems().Move(index, index - 1);



            }
            catch {}

        }

        /// <summary>
        /// Moves the selected row one place down. On the last row the target index is past the end,
        /// Move throws, and the catch leaves the list as it was.
        /// </summary>
        private void MyMoveDown(object sender, RoutedEventArgs e)
        {
            try
            {
                GalenicItem item = (GalenicItem)this.ItemsDataGrid.SelectedItem;
                if (item == null)
                {
                    return;
                }
                int index = this.editContext.GetGroupItems().IndexOf(item);

               

                this.editContext.GetGroupItems().Move(index, index + 1);



            }
            catch {}
        }

        /// <summary>
        /// The context-menu items reuse the toolbar handlers; those handlers ignore sender and
        /// args, so passing nulls is enough.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteGalenic(null, null);
        }

        private void MiEdit_Click(object sender, RoutedEventArgs e)
        {
            this.EditGalenic(null, null);
        }

        private void MiAdd_Click(object sender, RoutedEventArgs e)
        {
            this.AddGalenic(null, null);
        }


        /// <summary>
        /// Selection changes in the grid need no action here; every grid action reads SelectedItem
        /// when it runs.
        /// </summary>
        private void DataGridOverageDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// No action on context-menu opening; the menu items act on the current selection when
        /// clicked.
        /// </summary>
        private void DataGridOverageDays_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }
    }
}
