/*
 * Third and last step of the wizard that adds a new sequence: it shows fields carried over from
 * the earlier steps, fills the unit, quantity and form pickers from the application sub-type
 * lookup XML, and on save sends one add-sequence request. The shared SequenceHost in Source holds
 * the earlier dialogs and the item lists, and every request field is read from it or from this
 * window. Init must run after Source is set. ValidateAllRequiredInfo must pass before
 * BuildRequest, because the request code casts and dereferences the combo selections without
 * checks. Closing this window, by cancel or after a save, runs OnWindowClosing, which can veto the
 * close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System.Windows.Controls;
using Prototype.Business.Model.Config;
using Prototype.Model.Constants;

namespace Prototype
{
    /// <summary>
    /// Class to handle the window to add the new sequence - Step 3
    /// </summary>
    public sealed partial class DlgNewSequenceStep3CA22 : Window
    {
        #region Members
        /// <summary>
        /// Public flag with a default of false.
        /// </summary>
        public bool IsDirty = false;
        /// <summary>
        /// The required parameters for the windows
        /// </summary>
        internal SequenceHost Source = null;
        /// <summary>
        /// The date time converter taken from the window resources
        /// </summary>
        private CurstomDateTimeConverter mDateTimeConverter = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the window
        /// </summary>
        /// <param name="pParams">ref the parameters required for this windows</param>
        public DlgNewSequenceStep3CA22(SequenceHost pParams)
        {
            // InitializeComponent loads the XAML, so the controls and the window resources must
            // exist before the resource lookup below.
            InitializeComponent();
            Owner = MainWindow.Instance;
            ResizeMode = ResizeMode.NoResize;

            // Source must be assigned before Init, which reads the earlier step dialog, Summary,
            // Tag and Key from it.
            Source = pParams;

            // The cast throws if the resource under this key is of another type.
            mDateTimeConverter = (CurstomDateTimeConverter)this.Resources["dateTimeConverter2"];

            Init();
        }
        #endregion

        #region Private Methods
        /// <summary>
		/// Create the observable collection using the pass in xml list
		/// </summary>
		/// <param name="pListXML">ref the xml node that has the list</param>
		/// <returns>Returns the observable collection</returns>
        private ObservableCollection<LookupItem> CreateCollection(XmlNode pListXML)
        {
            // Builds one LookupItem per child node of the list node, taking Text and Key from the
            // lookup text and value attributes. A null node yields an empty collection, so the
            // combo bound to it has nothing to select and validation will stop the save.
            ObservableCollection<LookupItem> lReturn = new ObservableCollection<LookupItem>();
            if (pListXML != null)
            {
                for (int i = 0; i < pListXML.ChildNodes.Count; ++i)
                {
                    var lChild = pListXML.ChildNodes[i];
                    LookupItem lVal = new LookupItem();
                    lVal.Text = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(lChild, Constants.LOOKUP_TEXT_ATTRIBUTE);
                    lVal.Key = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(lChild, Constants.LOOKUP_VALUE_ATTRIBUTE);
                    lReturn.Add(lVal);
                }
            }

            return lReturn;
        }

        /// <summary>
		/// Create the observable collection using the pass in string list
		/// </summary>
		/// <param name="pListXML">ref the string list</param>
		/// <returns>Returns the observable collection</returns>
        private ObservableCollection<LookupItem> CreateCollection(List<string> pListXML)
        {
            // Each string becomes both Text and Key, so an entry "ml" is shown as "ml" and sent as
            // "ml". A null list yields an empty collection.
            ObservableCollection<LookupItem> lReturn = new ObservableCollection<LookupItem>();
            if (pListXML != null)
            {
                for (int i = 0; i < pListXML.Count; ++i)
                {
                    string lChild = pListXML[i];
                    LookupItem lVal = new LookupItem();
                    lVal.Text = lChild;
                    lVal.Key = lChild;
                    lReturn.Add(lVal);
                }
            }

            return lReturn;
        }

        /// <summary>
        /// Set up the control in the window
        /// </summary>
        private void Init()
        {
            // The template box is read-only here and mirrors the sequence number typed in step
            // one. Its required-field check in ValidateAllRequiredInfo therefore depends on that
            // earlier entry.
            TemplateTextBox.IsEnabled = false;
            TemplateTextBox.Text = Source.SequenceDialog.SequenceNumberBox.Text.Trim();
            // Null Summary or Tag values become empty strings, so the Trim calls in validation and
            // AddBasicItem never see null.
            CodeTextBox.Text = Source.Summary != null ? Source.Summary : string.Empty;
            NameTextBox.Text = Source.Tag != null ? Source.Tag : string.Empty;

            /// Start with the lookup list and look for the selected item to extract nodes
            XmlDocument lLookupDoc = ConfigUtil.GetAppSubTypeLookupXML();
            // Narrows the lookup document to the entry matching Source.Key, then to its period
            // lookup list. The unit, quantity and form lists are children of that list.
            XmlNode lPerNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChildWithAttribute(lLookupDoc.DocumentElement, Constants.SUBTYPE_ID_ATTRIBUTE, Constants.APP_TYPE_ATTRIBUTE_TEXTBOX, Source.Key);
            lPerNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChildWithAttribute(lPerNode, Constants.APP_LIST_ATTRIBUTE, Constants.APP_TYPE_ATTRIBUTE_TEXTBOX, Constants.APP_PERIOD_LOOKUP_TAG);
            XmlNode lUnitNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(lPerNode, Constants.APP_UNIT_TAG);
            XmlNode lQtyNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(lPerNode, Constants.APP_QTY_TAG);
            XmlNode lFormNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(lPerNode, Constants.APP_FORM_TAG);

            // If a lookup step finds nothing, CreateCollection turns the null node into an empty
            // list rather than failing here.
            ObservableCollection<LookupItem> lFormCol = CreateCollection(lFormNode);
            ObservableCollection<LookupItem> lQtyCol = CreateCollection(lQtyNode);
            TertiaryComboBox.ItemsSource = lFormCol;
            // DisplayMemberPath names the LookupItem property each combo displays, while Key is
            // what AddBasicItem sends.
            TertiaryComboBox.DisplayMemberPath = Constants.APP_TYPE_NAME_ATTRIBUTE;
            SecondaryComboBox.ItemsSource = lQtyCol;
            SecondaryComboBox.DisplayMemberPath = Constants.APP_TYPE_NAME_ATTRIBUTE;

            /// load the unit collection
            ObservableCollection<LookupItem> lColl = CreateCollection(lUnitNode);
            PrimaryItemComboBox.ItemsSource = lColl;
            PrimaryItemComboBox.DisplayMemberPath = Constants.APP_TYPE_NAME_ATTRIBUTE;
        }

        /// <summary>
        /// User cancel the creation
        /// </summary>
        /// <param name="sender">ref object</param>
        /// <param name="e">ref the argument</param>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            /// We have closed the window
            Close();
        }

        /// <summary>
        /// user want to go back to previous window
        /// </summary>
        /// <param name="sender">ref object</param>
        /// <param name="e">ref the argument</param>
        private void OnBackBtnClick(object sender, RoutedEventArgs e)
        {
            // Hide rather than Close, so OnWindowClosing does not run, and this window keeps its
            // entries for when the user comes forward again. ShowDialog blocks until step two is
            // dismissed.
            this.Hide();
            Source.SequenceStep2Dialog.ShowDialog();
        }

        /// <summary>
		/// user want to close the window
		/// </summary>
		/// <param name="sender">ref object</param>
		/// <param name="e">ref the argument</param>
		private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // A false result from EnsureLoaded cancels the close and leaves the wizard open.
            bool bContinueClosing = Source.EnsureLoaded();
            if (!bContinueClosing)
            {
                e.Cancel = true;
            }
            else
            {
                // On an accepted close the host drops its reference to this step and closes the
                // other wizard dialogs.
                Source.StepDialog = null;
                Source.CloseDialogs();
            }
        }

        /// <summary>
        /// Adds the fields entered on this step. The three casts give null when a combo has no
        /// selection, and the Key reads would then throw, so this must only run after
        /// ValidateAllRequiredInfo has passed.
        /// </summary>
        private void AddBasicItem(RequestGenerator pReq)
        {
            pReq.AddItem(Constants.ADD_OTHER_NUMBER, CodeTextBox.Text.Trim());
            pReq.AddItem(Constants.ADD_CHAIN_NUMBER, NameTextBox.Text.Trim());
            LookupItem lUnitVal = (LookupItem)PrimaryItemComboBox.SelectedItem;
            LookupItem lQtyVal = (LookupItem)SecondaryComboBox.SelectedItem;
            LookupItem lFormVal = (LookupItem)TertiaryComboBox.SelectedItem;
            pReq.AddItem(Constants.APP_UNIT_TAG, lUnitVal.Key);
            pReq.AddItem(Constants.APP_QTY_TAG, lQtyVal.Key);
            pReq.AddItem(Constants.APP_FORM_TAG, lFormVal.Key);
            // The selected form key is sent twice, under the form tag and under the period type
            // code.
            pReq.AddItem(Constants.ADD_PERIOD_TYPE_CODE, lFormVal.Key);
            pReq.AddItem(Constants.ADD_DOSE_UNIT, TemplateTextBox.Text.Trim());
            pReq.AddItem(Constants.ADD_DOSE_LIST, QuantityTextBox.Text.Trim());
            pReq.AddItem(Constants.ADD_PER_HOLD, NotesTextBox.Text.Trim());
        }

        /// <summary>
        /// Assembles the add-sequence request from the host identity and key, the step one
        /// controls, this step's fields, and five item lists from Source. Step one's combos must
        /// all have a selection, because SelectedItem.ToString() throws on null.
        /// </summary>
        private RequestGenerator BuildRequest()
        {
            RequestGenerator lReq = new RequestGenerator(PrototypeModules.SEQUENCE_MANAGER, PrototypeAction.ADD_SEQUENCE, AddSequenceProgress.APP_MODULE_ID);
            /// now add the required parameter
            lReq.AddItem(AddSequenceProgress.FIELD_USER_AUTH_ID, Source.Identifier);
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_APPTYPE, Source.Key);
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_PERGRP, Source.SequenceDialog.SequenceNumberBox.Text.Trim());
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_SEQLBL, Source.SequenceDialog.SectionCombo.SelectedItem.ToString());
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_CORRSTATUS, Source.SequenceDialog.ParentCombo.SelectedItem.ToString());
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_ADDTLINDSTATUS, Source.SequenceDialog.ModuleCombo.SelectedItem.ToString());

            AddBasicItem(lReq);
            // The worklist value is the base tag followed by one suffix per checked option, in the
            // order 1 to 4. For example, options 1 and 3 checked give base + request suffix +
            // sample suffix. IsChecked is a nullable bool, so an indeterminate box (null) counts
            // as unchecked.
            string lWL = AddSequenceProgress.TAG_WORKLIST_IND;
            if (Source.SequenceDialog.Option1CheckBox.IsChecked == true)
            {
                lWL += Constants.ADDTIONAL_WL_REQUEST;
            }
            if (Source.SequenceDialog.Option2CheckBox.IsChecked == true)
            {
                lWL += Constants.ADDTIONAL_WL_SHIP;
            }
            if (Source.SequenceDialog.Option3CheckBox.IsChecked == true)
            {
                lWL += Constants.ADDTIONAL_WL_SAMPLE;
            }
            if (Source.SequenceDialog.Option4CheckBox.IsChecked == true)
            {
                lWL += Constants.ADDTIONAL_WL_ASSIGN;
            }
            lReq.AddItem(AddSequenceProgress.FIELD_ADDSEQ_WORKLIST_TYPE, lWL);
            ObservableCollection<MenuNode> lItems = null;
            lItems = Source.GetColumnItems();
            // List fields are numbered by appending the index to the field name. For two column
            // items, each field is sent with suffix 0 and suffix 1, and the count field below is
            // then "2".
            for (int i = 0; i < lItems.Count; ++i)
            {
                MenuNode lItem = lItems[i];
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_ITEM_ID + i.ToString(), lItem.GetTitle());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_INTVAL + i.ToString(), lItem.GetLink());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_LBLBY + i.ToString(), lItem.GetIcon());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_LBLDT + i.ToString(), lItem.GetGroup());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_LOCATION + i.ToString(), lItem.GetSource());
            }
            // The count is always sent after the loop. An empty list therefore sends only a count
            // of "0" and no numbered fields.
            lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_MAN_INV_CNT, lItems.Count.ToString());

            // The same numbering applies to each following list, and each list has its own field
            // names and count.
            lItems = Source.GetSecondaryItems();
            for (int i = 0; i < lItems.Count; ++i)
            {
                MenuNode lItem = lItems[i];
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_QC_INV_ITEM_ID + i.ToString(), lItem.GetOrder());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_QC_INV_INTVAL + i.ToString(), lItem.GetIcon());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_QC_INV_LBLBY + i.ToString(), lItem.GetTarget());
            }
            lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_QC_INV_CNT, lItems.Count.ToString());

            lItems = Source.GetDefaultItems();
            for (int i = 0; i < lItems.Count; ++i)
            {
                MenuNode lItem = lItems[i];
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEFAULT_LEVEL + i.ToString(), lItem.GetLevel());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEFAULT_FLAGS + i.ToString(), lItem.GetFlags());
            }
            lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEFAULT_CNT, lItems.Count.ToString());

            lItems = Source.GetPrimaryItems();
            for (int i = 0; i < lItems.Count; ++i)
            {
                MenuNode lItem = lItems[i];
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEBLIST_INV_ITEM_ID + i.ToString(), lItem.ExcipientName);
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEBLIST_INV_INTVAL + i.ToString(), lItem.GetNote());
            }
            lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_DEBLIST_INV_CNT, lItems.Count.ToString());

            lItems = Source.GetFilteredItems();
            for (int i = 0; i < lItems.Count; ++i)
            {
                MenuNode lItem = lItems[i];
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_FILTERED_PATH + i.ToString(), lItem.GetPath());
                lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_FILTERED_TITLE + i.ToString(), lItem.GetTitle());
            }
            lReq.AddItem(AddSequenceProgress.FIELD_ADDITEM_FILTERED_CNT, lItems.Count.ToString());
            return lReq;
        }

        /// <summary>
		/// user want to save the sequence
		/// </summary>
		/// <param name="sender">ref object</param>
		/// <param name="e">ref the argument</param>
		private void OnAddBtnClick(object sender, RoutedEventArgs e)
        {
            // Validation shows its own message and focuses the bad field, so a failure simply
            // returns here.
            if (!ValidateAllRequiredInfo())
            {
                return;
            }
            else
            {
                // SendRequest is called synchronously on the UI thread. The busy cursor and the
                // disabled save button cover that wait, and disabling the button stops a second
                // click from sending a duplicate request.
                this.Cursor = System.Windows.Input.Cursors.AppStarting;
                SaveButton.IsEnabled = false;
                RequestGenerator lReq = BuildRequest();
                ServiceRequestHandler lLoader = new ServiceRequestHandler();
                Prototype.Business.Model.Transport.ResponseReader lRes = lLoader.SendRequest(lReq, true);
                // Only a successful response closes the window. A failed response re-enables the
                // save button so the user can retry, and no message is shown from this method.
                if (lRes.IsSuccess)
                {
                    MessageDialog.ShowInformation(Constants.MAX_ITEM_SUCCESS);
                    SaveButton.IsEnabled = true;
                    // IsLoaded is set before Close so the host already holds that state when
                    // OnWindowClosing calls EnsureLoaded.
                    Source.IsLoaded = true;
                    // The response is passed on to the management view so it can update the entry
                    // state from it.
                    AdmManageSEQ.Instance.RefreshEntryState(lRes.Response);
                    /// done close this window
                    Close();
                }
                else
                {
                    SaveButton.IsEnabled = true;
                }
                // Restores the default cursor on both the success and the failure path.
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Validate the inputs and ensure they are valid
        /// </summary>
        /// <returns>Returns true if okay, false otherwise</returns>
        private bool ValidateAllRequiredInfo()
        {
            // Fields are checked in a fixed order. The first empty or unselected one shows its
            // message, gets focus and ends validation, so the user sees one problem at a time.
            if (NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Constants.MSG_QR_ENTER_CHAIN_1);
                NameTextBox.Focus();
                return false;
            }
            if (NotesTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Constants.MSG_PERIOD_HOLD_NEEDED);
                NotesTextBox.Focus();
                return false;
            }
            if (CodeTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Constants.QR_ENTER_OTHER_NUM);
                CodeTextBox.Focus();
                return false;
            }
            // SelectedIndex is -1 when nothing is chosen, which includes the case where the lookup
            // list came back empty.
            if (PrimaryItemComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Constants.MSG_UNIT_NEEDED);
                PrimaryItemComboBox.Focus();
                return false;
            }
            if (TemplateTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Constants.MSG_DOSE_UNIT_REQUIRED);
                TemplateTextBox.Focus();
                return false;
            }
            if (SecondaryComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Constants.APP_SUB_WIZ_QUANTITY_REQUIRED);
                SecondaryComboBox.Focus();
                return false;
            }
            if (TertiaryComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Constants.APP_FORM_REQUIRED);
                TertiaryComboBox.Focus();
                return false;
            }
            if (QuantityTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Constants.APP_SUB_WIZ_DOSE_LIST_REQUIRED);
                QuantityTextBox.Focus();
                return false;
            }
            // Final format check on the code box, which is known to be non-empty at this point.
            string lValue = CodeTextBox.Text.Trim();
            bool lHasError = false;
            // The value must be exactly 7 characters long and start with one of the two prefixes.
            // Substring(1) then drops only the first character, and the remaining 6 must all be
            // digits. With a one-character prefix P, "P123456" passes, while "P12345" (too short)
            // and "P12345A" (a letter in the number) fail. char.IsDigit also accepts Unicode
            // decimal digits other than 0 to 9.
            if ((lValue.Length == 7) &&
                (lValue.StartsWith(Constants.MASTER_BIVALENCE_PREFIX) ||
                lValue.StartsWith(Constants.ACTIVE_BIVALENCE_PREFIX)))
            {
                string lActualNumber = lValue.Substring(1);
                lHasError = (lActualNumber.Length == 6) &&
                    lActualNumber.All(char.IsDigit);
            }
            // Despite its name, lHasError is true only when the code passed the format check, so
            // false here means an invalid code.
            if (!lHasError)
            {
                MessageDialog.ShowInformation(Constants.STR_INVALID_BIVALENCE);
                CodeTextBox.Focus();
                return false;
            }
            return true;
        }
        #endregion
    }
}
