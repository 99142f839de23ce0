/*
 * Third and final step of a new-sequence wizard: a window that collects unit details, shows the
 * item lists held by a shared SequenceHost, and sends everything from all steps to the service as
 * one "AddNewSequence" request. IniUI fills four lookup combos from the app sub-type lookup XML
 * and binds the grid to the host's filtered items. Saving runs AllValidation first and builds the
 * request with CreateRequest, which reads the step-one dialog through the host as well as this
 * window's own fields. On success the host is marked loaded and the window closes. The Closing
 * handler then asks the host whether the close may go ahead and, if so, closes the wizard's
 * dialogs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;
using System.ComponentModel;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;
using Prototype.Model;


namespace Prototype
{
    public sealed partial class DlgNewSequenceStep3US33 : Window
    {
        #region Variables

        public bool IsModified = false;
        /// <summary>
        /// Host shared by the wizard's steps; it holds the step-one and step-two dialogs and the
        /// item collections this window reads and edits.
        /// </summary>
        internal SequenceHost Model = null;
        CurstomDateTimeConverter cdtConv = null;
        #endregion


        #region Window

        /// <summary>
        /// The host must already hold a step-one dialog whose fields are filled, because IniUI and
        /// CreateRequest read them directly.
        /// </summary>
        public DlgNewSequenceStep3US33(SequenceHost pOps)
        {
            this.InitializeComponent();
            // Making the main window the owner keeps this dialog above it.
            Owner = MainWindow.Instance;

            this.ResizeMode = ResizeMode.NoResize;

            //Variables
            Model = pOps;

            //Value converter
            cdtConv = (CurstomDateTimeConverter)this.Resources["CDTC"];

            //Initialize UI
            IniUI();

        }

        private void IniUI()
        {

            //Initialiase window size..
            this.Width = MainWindow.RestoreWidth - 260;
            // Size is derived from the main window's restore size; for example a restore width of
            // 1280 gives a width of 1020.
            this.Height = MainWindow.RestoreHeight - 190;

            // The product field is read-only and is copied from the name entered in step one, so
            // it always matches the name sent as Att_Sequence_Number.
            ProductTextBox.IsEnabled = false;

            ProductTextBox.Text = Model.SequenceDialog.SequenceNumberBox.Text.Trim();
            // A null Summary or Tag leaves the box empty instead of failing.
            PostalCodeTextBox.Text = Model.Summary ?? string.Empty;
            CodeTextBox.Text = Model.Tag ?? string.Empty;


            //New Unit/Lines/Lanes: from XML data
            XmlDocument xml =  Business.Model.Config.ConfigUtil.GetAppSubTypeLookupXML();

            // The lookup node is found in two steps: first the category named by the host's Key,
            // then its "NEW_SEQ_CREATION_STEP3" lookup block, which holds the four sections read
            // below.
            XmlNode nLaboratory = XMLQuery.GetSingleChildWithAttribute(xml.DocumentElement, "AppLookupCategories", "CategoryName", Model.Key);
            nLaboratory = XMLQuery.GetSingleChildWithAttribute(nLaboratory, "AppLookups", "CategoryName", "NEW_SEQ_CREATION_STEP3");

            // A section that is absent comes back as null; the null checks below then leave the
            // matching combo with an empty list.
            XmlNode nTestSites = XMLQuery.GetSingleChild(nLaboratory, "EquArea");
            XmlNode nUnits = XMLQuery.GetSingleChild(nLaboratory, "SourceType");
            XmlNode nLines = XMLQuery.GetSingleChild(nLaboratory, "EquType");
            XmlNode nLanes = XMLQuery.GetSingleChild(nLaboratory, "YesNo");


            // One collection per combo: EquArea feeds CategoryComboBox, SourceType TypeComboBox,
            // EquType LevelComboBox and YesNo UnitComboBox.
            ObservableCollection<LookupItem> oTestSites = new ObservableCollection<LookupItem>();
            ObservableCollection<LookupItem> oUnits = new ObservableCollection<LookupItem>();
            ObservableCollection<LookupItem> oLines = new ObservableCollection<LookupItem>();
            ObservableCollection<LookupItem> oLanes = new ObservableCollection<LookupItem>();

            if (nTestSites != null)
            {
                // Each child node becomes one item, in document order.
                for (int i = 0; i < nTestSites.ChildNodes.Count; i++)
                {
                    XmlNode nTestSite = nTestSites.ChildNodes[i];
                    LookupItem oLib = new LookupItem();
                    // The DefaultValue attribute is the text shown to the user. The DefaultLane
                    // attribute becomes the Key, and CreateRequest sends that Key, not the text.
                    oLib.Text = XMLQuery.GetAttribute(nTestSite, "DefaultValue");
                    oLib.Key = XMLQuery.GetAttribute(nTestSite, "DefaultLane");

                    oTestSites.Add(oLib);
                }
            }

            if (nUnits != null)
            {
                for (int i = 0; i < nUnits.ChildNodes.Count; i++)
                {
                    XmlNode nUnit = nUnits.ChildNodes[i];
                    LookupItem oLib = new LookupItem();
                    oLib.Text = XMLQuery.GetAttribute(nUnit, "DefaultValue");
                    oLib.Key = XMLQuery.GetAttribute(nUnit, "DefaultLane");

                    oUnits.Add(oLib);
                }
            }

            if (nLines != null)
            {
                for (int i = 0; i < nLines.ChildNodes.Count; i++)
                {
                    XmlNode nLine = nLines.ChildNodes[i];
                    LookupItem oLib = new LookupItem();
                    oLib.Text = XMLQuery.GetAttribute(nLine, "DefaultValue");
                    oLib.Key = XMLQuery.GetAttribute(nLine, "DefaultLane");

                    oLines.Add(oLib);
                }
            }

            if (nLanes != null)
            {
                for (int i = 0; i < nLanes.ChildNodes.Count; i++)
                {
                    XmlNode nLane = nLanes.ChildNodes[i];
                    LookupItem oLib = new LookupItem();
                    oLib.Text = XMLQuery.GetAttribute(nLane, "DefaultValue");
                    oLib.Key = XMLQuery.GetAttribute(nLane, "DefaultLane");

                    oLanes.Add(oLib);
                }
            }

            CategoryComboBox.ItemsSource = oTestSites;
            TypeComboBox.ItemsSource = oUnits;
            LevelComboBox.ItemsSource = oLines;
            UnitComboBox.ItemsSource = oLanes;

            // The combos display the Text property; the selected LookupItem object itself stays
            // available for its Key.
            CategoryComboBox.DisplayMemberPath = "Text";
            TypeComboBox.DisplayMemberPath = "Text";
            LevelComboBox.DisplayMemberPath = "Text";
            UnitComboBox.DisplayMemberPath = "Text";


            // The grid's edit, delete and move handlers act on the collection returned by this
            // same GetFilteredItems call.
            ItemsDataGrid.ItemsSource = Model.GetFilteredItems();

            //Other action
            DG_RegProd_ContextMenuOpening(null, null);
            // The handlers ignore their arguments, so calling them with nulls sets the starting
            // enabled state of the menu items and buttons.
            DG_ExcipCold_ContextMenuOpening(null, null);
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            // Closing raises Window_Closing, which may cancel the close.
            this.Close();
        }

        private void BringWindowToFocus(object sender, RoutedEventArgs e)
        {
            // Hiding instead of closing keeps this window alive and skips Window_Closing, so the
            // user can step back to step two and return.
            this.Hide();

            Model.SequenceStep2Dialog.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close goes ahead only when the host's EnsureLoaded returns true; otherwise the
            // window stays open.
            bool bConfirm = Model.EnsureLoaded();
            if (!bConfirm)
            {
                e.Cancel = true;
            }
            else
            {
                // Clearing the host's StepDialog comes before CloseDialogs, which closes the
                // wizard's other dialogs.
                Model.StepDialog = null;
                Model.CloseDialogs();
            }

        }
        #endregion


        #region User Actions

        private RequestGenerator CreateRequest()
        {
            // The request targets the BusinessStructure module with the UpdateData action and the
            // "AddNewSequence" operation.
            RequestGenerator request = new RequestGenerator(PrototypeModules.BusinessStructure, PrototypeAction.UpdateData, "AddNewSequence");

            request.AddItem("appNo", Model.Identifier);
            request.AddItem("SEQCode", Model.Key);

            request.AddItem("Att_Sequence_Number", Model.SequenceDialog.SequenceNumberBox.Text.Trim());
            // SelectedItem.ToString() is used directly, so each of the three step-one combos must
            // have a selection when this runs.
            request.AddItem("Study", Model.SequenceDialog.SectionCombo.SelectedItem.ToString());
            request.AddItem("Project", Model.SequenceDialog.ParentCombo.SelectedItem.ToString());
            request.AddItem("Phase", Model.SequenceDialog.ModuleCombo.SelectedItem.ToString());

            // Types are joined into a pipe-delimited string that starts and ends with "|". With
            // options 1 and 3 checked the value is "|A|D|"; with none checked it is just "|".
            string types = "|";
            if (Model.SequenceDialog.Option1CheckBox.IsChecked == true) types += "A|";
            if (Model.SequenceDialog.Option2CheckBox.IsChecked == true) types += "AC|";
            if (Model.SequenceDialog.Option3CheckBox.IsChecked == true) types += "D|";
            if (Model.SequenceDialog.Option4CheckBox.IsChecked == true) types += "DC|";
            request.AddItem("Type", types);


            //Reg Prod

            ObservableCollection<MenuNode> oRegProds = null;
            // Each list is sent as indexed keys from 0 followed by a count key. Two items give
            // SEQRPL_RegProdCode0, SEQRPL_RegProdCode1 and so on, then Count_SEQRPL set to "2".
            oRegProds = Model.GetColumnItems();
            for (int i = 0; i < oRegProds.Count; i++)
            {
                MenuNode oRegProd = oRegProds[i];
                request.AddItem("SEQRPL_RegProdCode" + i.ToString(), oRegProd.GetTitle());
                request.AddItem("SEQRPL_RegProdName" + i.ToString(), oRegProd.GetLink());
                request.AddItem("SEQRPL_TestCode" + i.ToString(), oRegProd.GetIcon());
                request.AddItem("SEQRPL_TestName" + i.ToString(), oRegProd.GetGroup());
                request.AddItem("SEQRPL_PortionUnit" + i.ToString(), oRegProd.GetSource());
            }
            request.AddItem("Count_SEQRPL", oRegProds.Count.ToString());


            // The same local variable is reused for the secondary, default and primary lists; each
            // loop reads the list assigned just before it.
            oRegProds = Model.GetSecondaryItems();
            for (int i = 0; i < oRegProds.Count; i++)
            {
                MenuNode oExcip = oRegProds[i];
                request.AddItem("SEQEE_EquArea" + i.ToString(), oExcip.GetOrder());
                request.AddItem("SEQEE_CategoryName" + i.ToString(), oExcip.GetIcon());
                request.AddItem("SEQEE_equType" + i.ToString(), oExcip.GetTarget());
            }
            request.AddItem("Count_SEQEE", oRegProds.Count.ToString());


            //Lane
            oRegProds = Model.GetDefaultItems();
            for (int i = 0; i < oRegProds.Count; i++)
            {
                MenuNode oExcip = oRegProds[i];
                request.AddItem("PROCLNE_EquArea" + i.ToString(), oExcip.GetLevel());
                request.AddItem("PROCLNE_equType" + i.ToString(), oExcip.GetFlags());
            }
            request.AddItem("Count_PROCLNE", oRegProds.Count.ToString());


            //CIPCIP
            oRegProds = Model.GetPrimaryItems();
            for (int i = 0; i < oRegProds.Count; i++)
            {
                MenuNode oExcip = oRegProds[i];
                request.AddItem("CIPEE_EquArea" + i.ToString(), oExcip.ExcipientName);
                request.AddItem("CIPEE_EquType" + i.ToString(), oExcip.GetNote());
            }
            request.AddItem("Count_CIPEE", oRegProds.Count.ToString());


            // These casts and the Key reads below expect all four combos to have a selection.
            // AllValidation checks this before the save path calls CreateRequest.
            LookupItem oCategory = (LookupItem)CategoryComboBox.SelectedItem;
            LookupItem oType = (LookupItem)TypeComboBox.SelectedItem;
            LookupItem oLevel = (LookupItem)LevelComboBox.SelectedItem;
            LookupItem oUnit = (LookupItem)UnitComboBox.SelectedItem;


            request.AddItem("TestSite", TitleTextBox.Text.Trim());
            request.AddItem("BulkComName", CodeTextBox.Text.Trim());
            request.AddItem("FullCapLocation", CodeTextBox.Text.Trim());
            request.AddItem("PartCapLocation", DescriptionTextBox.Text.Trim());
            request.AddItem("UnitCode", PostalCodeTextBox.Text.Trim());
            request.AddItem("EquArea", oCategory.Key);
            // UnitName carries the read-only product text, which IniUI copied from the step-one
            // sequence number.
            request.AddItem("UnitName", ProductTextBox.Text.Trim());
            request.AddItem("SourceType", oType.Key);
            request.AddItem("UnitCapacity", ReferenceTextBox.Text.Trim());
            request.AddItem("EquType", oLevel.Key);
            request.AddItem("UnitType", oUnit.Key);


            return request;
        }

        private void Button_SaveStep3_US33(object sender, RoutedEventArgs e)
        {
            // Validation stops at the first problem, so no request is built while any field is
            // missing or invalid.
            bool bIsProceed = AllValidation();
            if (bIsProceed == false) return; //Quit method if error found


            //Confirmation
            MessageBox.Show(Businesses.Shared.Global.SequenceUS33_SaveConfirm);


            // The save button stays disabled while the request is sent, so a second click cannot
            // send a second request.
            this.Cursor = Cursors.AppStarting;
            SaveButton.IsEnabled = false;

            RequestGenerator request = CreateRequest();
            ServiceRequestHandler handler = new ServiceRequestHandler();
            ResponseReader reader = handler.SendRequest(request, true);
            if (reader.IsSuccess == true)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveCompleted);
                SaveButton.IsEnabled = true;
                // IsLoaded is set before Close, so the Closing handler sees the new state when it
                // calls EnsureLoaded.
                Model.IsLoaded = true;
                // The management view is refreshed from the service response before this window
                // closes.
                AdmManageSEQ.Instance.RefreshEntryState(reader.Response);
                this.Close();
            }
            else
            {
                // On failure the window stays open with all fields intact, and the button is
                // enabled again so the user can retry.
                SaveButton.IsEnabled = true;
            }

            // The cursor is reset on both paths, including after Close on success.
            this.Cursor = null;
        }

        private bool AllValidation()
        {
            // Checks run in a fixed order, and only the first failing field is reported and
            // focused. Changing the order changes which message the user sees first.
            bool bFlag = true;

            //Variable
            string sTemp;
            bool bResult;

            // Every text field is trimmed first, so input made only of spaces counts as empty.
            if (TitleTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqTestSite);
                TitleTextBox.Focus();
                bFlag = false;
            }
            else if (CodeTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqBulkCom);
                CodeTextBox.Focus();
                bFlag = false;
            }
            else if (DescriptionTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqPartCapLocation);
                DescriptionTextBox.Focus();
                bFlag = false;
            }
            else if (PostalCodeTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqUnitCode);
                PostalCodeTextBox.Focus();
                bFlag = false;
            }
            else if (CategoryComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqFullCapLacation);
                CategoryComboBox.Focus();
                bFlag = false;
            }
            else if (ProductTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqUnitName);
                ProductTextBox.Focus();
                bFlag = false;
            }
            else if (TypeComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqSourceType);
                TypeComboBox.Focus();
                bFlag = false;
            }
            else if (ReferenceTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqUnitCapacity);
                ReferenceTextBox.Focus();
                bFlag = false;
            }
            else if (LevelComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqEquType);
                LevelComboBox.Focus();
                bFlag = false;
            }
            else if (UnitComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqUnitType);
                UnitComboBox.Focus();
                bFlag = false;
            }
            else
            {
                //Check length of code (6-character)
                sTemp = PostalCodeTextBox.Text.Trim();
                // The unit code must be exactly six digits after trimming: "123456" passes, while
                // "12345" and "12 456" fail. char.IsDigit also accepts other Unicode decimal
                // digits, not only ASCII 0-9.
                bResult = (sTemp.Length == 6) && sTemp.All(char.IsDigit);
                if (bResult == false)
                {
                    MessageDialog.ShowInformation(Businesses.Shared.Global.SequenceUS33_SaveReqValidUnitCode);
                    PostalCodeTextBox.Focus();
                    bFlag = false;
                }
                else
                {
                    //Successful
                    return true;
                }
            }
            // Only failures reach this point; the success path returns true directly above.
            return bFlag;
        }
        #endregion


        #region Reg Prod

        private void Menu_PasteFromUS34_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_AddRegProd_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no grid row is selected. Otherwise the selected item and the
            // host are passed to the edit dialog, which opens modally.
            MenuNode oSelRegProd = (MenuNode)ItemsDataGrid.SelectedItem;
            if (oSelRegProd == null) return;
            DlgAddEditRegProd dlg = new DlgAddEditRegProd(Model, oSelRegProd);
            dlg.ShowDialog();
        }

        private void Menu_DelRegProd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuNode oSelRegProd = (MenuNode)ItemsDataGrid.SelectedItem;
                if (oSelRegProd == null) return;
                //Confirm for deletion
                string msg = "Are you sure to remove current review period: [" + oSelRegProd.GetTitle() + "]?";
                bool bConfirm = MessageDialog.ConfirmYesNo(msg);
                if (bConfirm == true)
                {
                    // Removal goes through the host's collection, so the grid and later requests
                    // both lose the item.
                    Model.GetFilteredItems().Remove(oSelRegProd);
                }

            }
            catch { }
        }

        private void Menu_MoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuNode oSelRegProd = (MenuNode)ItemsDataGrid.SelectedItem;
                if (oSelRegProd == null) return;
                // Moves shift the item by one place in the host's collection. The context menu
                // disables Move Up on the first item and Move Down on the last.
                int iCurPos = Model.GetFilteredItems().IndexOf(oSelRegProd);
                Model.GetFilteredItems().Move(iCurPos, iCurPos + 1);
            }
            catch { }
        }

        private void Menu_MoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuNode oSelRegProd = (MenuNode)ItemsDataGrid.SelectedItem;
                if (oSelRegProd == null) return;
                int iCurPos = Model.GetFilteredItems().IndexOf(oSelRegProd);
                Model.GetFilteredItems().Move(iCurPos, iCurPos - 1);
            }
            catch { }
        }

        private void DG_RegProd_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MenuNode oSelRegProd = (MenuNode)ItemsDataGrid.SelectedItem;
            // Every item starts disabled and is enabled only as the selection allows, so no state
            // from an earlier selection carries over.
            EditItemMenuItem.IsEnabled = false;
            DeleteItemMenuItem.IsEnabled = false;
            MoveDownItemMenuItem.IsEnabled = false;
            MoveUpItemMenuItem.IsEnabled = false;
            if (oSelRegProd != null)
            {
                EditItemMenuItem.IsEnabled = true;
                DeleteItemMenuItem.IsEnabled = true;
                int iCurPos = Model.GetFilteredItems().IndexOf(oSelRegProd);
                // Move Up needs an item above the selection, and Move Down needs one below it.
                // With three items and index 2 selected, only Move Up is enabled; an index of -1
                // enables neither.
                if (iCurPos > 0)
                {
                    MoveUpItemMenuItem.IsEnabled = true;
                }
                if (iCurPos >= 0 && iCurPos < Model.GetFilteredItems().Count - 1)
                {
                    MoveDownItemMenuItem.IsEnabled = true;
                }
            }

            //Button
            AddItemButton.IsEnabled = AddItemMenuItem.IsEnabled;
            EditItemButton.IsEnabled = EditItemMenuItem.IsEnabled;
            DeleteItemButton.IsEnabled = DeleteItemMenuItem.IsEnabled;
        }

        private void DG_RegProd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes recompute the same enabled state that is used when the context
            // menu opens.
            DG_RegProd_ContextMenuOpening(null, null);
        }

        private void BT_AddRegProd_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BT_EditRegProd_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BT_DelRegProd_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion


        #region Condition of Operation

        private void Menu_PasteFromUS34_Click_2(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_AddCondOpera_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_DelCondOpera_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_MoveUp_Click_2(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_MoveDown_Click_2(object sender, RoutedEventArgs e)
        {
        }

        private void DG_ExcipCold_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes in the second grid refresh its menu items and buttons the same
            // way.
            DG_ExcipCold_ContextMenuOpening(null, null);
        }

        private void DG_ExcipCold_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MenuNode oSelRegProd = (MenuNode)SecondDataGrid.SelectedItem;
            EditSecondMenuItem.IsEnabled = false;
            DeleteSecondMenuItem.IsEnabled = false;
            MoveDownSecondMenuItem.IsEnabled = false;
            MoveUpSecondMenuItem.IsEnabled = false;
            if (oSelRegProd != null)
            {
                EditSecondMenuItem.IsEnabled = true;
                DeleteSecondMenuItem.IsEnabled = true;
                // The position is looked up in the host's GetFilteredItems collection. If the
                // selected item is not found there, IndexOf returns -1 and both move items stay
                // disabled.
                int iCurPos = Model.GetFilteredItems().IndexOf(oSelRegProd);
                if (iCurPos > 0)
                {
                    MoveUpSecondMenuItem.IsEnabled = true;
                }
                if (iCurPos >= 0 && iCurPos < Model.GetFilteredItems().Count - 1)
                {
                    MoveDownSecondMenuItem.IsEnabled = true;
                }
            }

            //Button
            AddSecondButton.IsEnabled = AddSecondMenuItem.IsEnabled;
            EditSecondButton.IsEnabled = EditSecondMenuItem.IsEnabled;
            DeleteSecondButton.IsEnabled = DeleteSecondMenuItem.IsEnabled;
        }
        #endregion
    }
}
