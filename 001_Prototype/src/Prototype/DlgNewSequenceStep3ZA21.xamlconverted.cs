/*
 * Third step of a wizard that builds an "AddNewSequence" request: the window fills its fields from
 * a shared SequenceHost and the step-1 dialog it exposes, and loads dosage-form and shape choices
 * from the sub-type lookup XML. Next hides this window and shows the step-2 dialog modally, while
 * Back just closes it. Submit validates the fields, then GenerateRQ merges step-1 values, this
 * window's fields, the option check boxes and five item lists from the host into one request and
 * sends it. On success the host is marked loaded, AdmManageSEQ is refreshed from the response and
 * the window closes. Closing is cancelled unless the host's EnsureLoaded returns true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Common;
using System.Collections.ObjectModel;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgNewSequenceStep3ZA21.xaml
    /// </summary>
    public sealed partial class DlgNewSequenceStep3ZA21 : Window
    {
        public bool IsConfirmed = false;
        /// <summary>
        /// Shared wizard state passed in by the constructor; every read of step-1 controls and item
        /// lists goes through it.
        /// </summary>
        internal SequenceHost editState = null;
        CurstomDateTimeConverter m_DateTimeConverter = null;

        public DlgNewSequenceStep3ZA21(SequenceHost _DlgNewSequenceStep1)
        {
            InitializeComponent();

            // Owning the window to the main window keeps it above that window.
            this.Owner = MainWindow.Instance;
            ResizeMode = ResizeMode.NoResize;

            editState = _DlgNewSequenceStep1;
            // The converter is looked up by key from the window's resources, so the XAML has to
            // define a resource named c_dateConvertor of this type.
            m_DateTimeConverter = (CurstomDateTimeConverter)Resources["c_dateConvertor"];

            this.Init();
        }

        private void Init()
        {
            TitleTextBox.IsEnabled = false;
            // The title mirrors the batch ID from step 1 and is read-only, so it always matches
            // the Att_Sequence_Number sent in GenerateRQ.
            TitleTextBox.Text = editState.SequenceDialog.SequenceNumberBox.Text.Trim();
            // Batch code and summary start from the host's Summary and Tag, falling back to empty
            // text when these are null.
            CodeTextBox.Text = editState.Summary ?? string.Empty; ;
            NameTextBox.Text = editState.Tag ?? string.Empty; ;

            #region dosage, shape
                XmlDocument _NodeInfoXML = Prototype.Business.Model.Config.ConfigUtil.GetAppSubTypeLookupXML();

                XmlNode distributeTypeNode = _NodeInfoXML.DocumentElement;
                // The lookup XML is narrowed in two steps, first by the host's Key and then by a
                // fixed value, before the dosage_form and appearance_shape children are read from
                // the result.
                distributeTypeNode = XMLQuery.GetSingleChildWithAttribute(distributeTypeNode, "key1", "value1", editState.Key);
                distributeTypeNode = XMLQuery.GetSingleChildWithAttribute(distributeTypeNode, "g", "value1", "zac11");

                XmlNode dosageNode = XMLQuery.GetSingleChild(distributeTypeNode, "dosage_form");
                XmlNode shapeNode = XMLQuery.GetSingleChild(distributeTypeNode, "appearance_shape");

                // A node that was not found still yields an empty list, because
                // GenerateListFromXML returns an empty collection for null.
                ObservableCollection<LookupItem> dosageList = GenerateListFromXML(dosageNode);
                ObservableCollection<LookupItem> shapeList = GenerateListFromXML(shapeNode);

                SubTypeComboBox.ItemsSource = dosageList;
                SubTypeComboBox.DisplayMemberPath = "Text";

                SecondaryComboBox.ItemsSource = shapeList;
                SecondaryComboBox.DisplayMemberPath = "Text";
            #endregion
        }

        /// <summary>
        /// Each direct child of the node becomes one LookupItem whose Text comes from its "name"
        /// attribute and whose Key comes from its "value1" attribute, in document order.
        /// </summary>
        private ObservableCollection<LookupItem> GenerateListFromXML(XmlNode _XmlNode)
        {
            ObservableCollection<LookupItem> dbClassCollection = new ObservableCollection<LookupItem>();

            if (_XmlNode != null)
            {
                for (int i = 0; i < _XmlNode.ChildNodes.Count; i++)
                {
                    XmlNode nodeChild = _XmlNode.ChildNodes[i];

                    LookupItem item = new LookupItem();
                    item.Text = XMLQuery.GetAttribute(nodeChild, "name");
                    item.Key = XMLQuery.GetAttribute(nodeChild, "value1");

                    dbClassCollection.Add(item);
                }
            }

            return dbClassCollection;

        }

        /// <summary>
        /// String overload: each entry is used as both Text and Key, so the list ["A", "B"] gives
        /// items A/A and B/B, and a null list gives an empty collection.
        /// </summary>
        private ObservableCollection<LookupItem> GenerateListFromXML(List<string> _List)
        {
            ObservableCollection<LookupItem> dbClassCollection = new ObservableCollection<LookupItem>();

            if (_List != null)
            {
                for (int i = 0; i < _List.Count; i++)
                {
                    string text = _List[i];

                    LookupItem item = new LookupItem();
                    item.Text = text;
                    item.Key = text;

                    dbClassCollection.Add(item);
                }
            }

            return dbClassCollection;

        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps this window and its field values alive behind the modal step-2 dialog,
            // whereas Close would end the window.
            Hide();
            editState.SequenceStep2Dialog.ShowDialog();
        }

        private void DlgNewSequenceStep1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When EnsureLoaded returns false the close is cancelled and the window stays open;
            // otherwise the host drops its step-dialog reference and closes its dialogs.
            bool isCanceled = !(editState.EnsureLoaded());
            if (isCanceled)
            {
                e.Cancel = true;
            }
            else
            {
                editState.StepDialog = null;
                editState.CloseDialogs();
            }
        }

        /// <summary>
        /// Adds this window's fields under keys taken from the string table, with text trimmed. The
        /// shape key is the literal "appearance_shape".
        /// </summary>
        private void AddStep3Info(RequestGenerator Request)
        {
            Request.AddItem(StringTable.GetString(-20665232), CodeTextBox.Text.Trim());
            Request.AddItem(StringTable.GetString(-20662865), NameTextBox.Text.Trim());
            Request.AddItem(StringTable.GetString(-20670794), TitleTextBox.Text.Trim());
            Request.AddItem(StringTable.GetString(-20662881), RemarkTextBox.Text.Trim());

            // Both combo boxes must have a selection here; Check enforces this before
            // SubmitButton_Click builds the request.
            LookupItem dosageItem = (LookupItem)SubTypeComboBox.SelectedItem;
            LookupItem shapeItem = (LookupItem)SecondaryComboBox.SelectedItem;
            Request.AddItem(StringTable.GetString(-20662948), dosageItem.Key);
            Request.AddItem("appearance_shape", shapeItem.Key);

            Request.AddItem(StringTable.GetString(-20691425), OwnerTextBox.Text.Trim());
            Request.AddItem(StringTable.GetString(-20689728), SourceTextBox.Text.Trim());
            Request.AddItem(StringTable.GetString(-20660799), CommentTextBox.Text.Trim());
        }

        private RequestGenerator GenerateRQ()
        {
            // Builds the whole submit request. The fixed-name items come first, then the step-3
            // fields, the report-state string and the indexed item lists.
            RequestGenerator Request = new RequestGenerator(PrototypeModules.ADMIN_MANAGE_SEQUENCE, PrototypeAction.SUBMIT, "AddNewSequence");

            // These organization and subtype IDs identify which record the AddNewSequence request
            // applies to.
            Request.AddItem("appNo", editState.Identifier);
            Request.AddItem("m_SubTypeID", editState.Key);

            Request.AddItem("Att_Sequence_Number", editState.SequenceDialog.SequenceNumberBox.Text.Trim());
            // These values are the string form of each step-1 combo box's selected item.
            Request.AddItem("DrugName", editState.SequenceDialog.SectionCombo.SelectedItem.ToString());
            Request.AddItem("MedicineName", editState.SequenceDialog.ParentCombo.SelectedItem.ToString());
            Request.AddItem("ApplicationName", editState.SequenceDialog.ModuleCombo.SelectedItem.ToString());

            AddStep3Info(Request);

            //项目状态
            string itemReportStatus = string.Empty;
            // Each checked option appends its marker in a fixed order. Options 1 and 3 give
            // "^-1^-3", and no checked option sends an empty string.
            if (editState.SequenceDialog.Option1CheckBox.IsChecked == true)
            {
                itemReportStatus += "^-1";

            }
            if (editState.SequenceDialog.Option2CheckBox.IsChecked == true)
            {
                itemReportStatus += "^-2";
            }
            if (editState.SequenceDialog.Option3CheckBox.IsChecked == true)
            {
                itemReportStatus += "^-3";
            }
            if (editState.SequenceDialog.Option4CheckBox.IsChecked == true)
            {
                itemReportStatus += "^-4";
            }

            Request.AddItem("ReportStateInfoID", itemReportStatus);

            //成品安定性试验
            ObservableCollection<MenuNode> areaList = null;
            #region 成品安定性试验
            {
                #region 影响因素试验
                areaList = editState.GetColumnItems();
                // Each list is sent as indexed keys followed by a count. Two items give
                // A1_FQ1_Item0, A1_FQ1_Item1 and so on, then A1_FQ1_Count "2"; an empty list sends
                // only a count of "0".
                for (int i = 0; i < areaList.Count; i++)
                {
                    MenuNode _Area = areaList[i];
                    Request.AddItem("A1_FQ1_Item" + i.ToString(), _Area.GetTitle());
                    Request.AddItem("A1_FQ1_Item_UID" + i.ToString(), _Area.GetLink());
                    Request.AddItem("A1_FQ1_Norm" + i.ToString(), _Area.GetIcon());
                    Request.AddItem("A1_FQ1_Judge" + i.ToString(), _Area.GetGroup());
                    Request.AddItem("A1_FQ1_Result" + i.ToString(), _Area.GetSource());
                }
                Request.AddItem("A1_FQ1_Count", areaList.Count.ToString());
                #endregion

                #region 加速试验
                // The second list uses a different set of MenuNode getters and key prefix from the
                // first, with its own count.
                areaList = editState.GetSecondaryItems();
                for (int i = 0; i < areaList.Count; i++)
                {
                    MenuNode _Area = areaList[i];
                    Request.AddItem("A1_FQ2_Item" + i.ToString(), _Area.GetOrder());
                    Request.AddItem("A1_FQ2_Norm" + i.ToString(), _Area.GetIcon());
                    Request.AddItem("A1_FQ2_Result" + i.ToString(), _Area.GetTarget());
                }
                Request.AddItem("A1_FQ2_Count", areaList.Count.ToString());
                #endregion

                #region 长期留样
                areaList = editState.GetDefaultItems();
                for (int i = 0; i < areaList.Count; i++)
                {
                    MenuNode _Area = areaList[i];
                    Request.AddItem("A1_FQ3_Item" + i.ToString(), _Area.GetLevel());
                    Request.AddItem("A1_FQ3_Result" + i.ToString(), _Area.GetFlags());
                }
                Request.AddItem("A1_FQ3_Count", areaList.Count.ToString());
                #endregion

                #region 处方辅料
                // The fourth list reads the ExcipientName property directly; the other fields come
                // from getter methods.
                areaList = editState.GetPrimaryItems();
                for (int i = 0; i < areaList.Count; i++)
                {
                    MenuNode _Area = areaList[i];
                    Request.AddItem("A1_FL_Item" + i.ToString(), _Area.ExcipientName);
                    Request.AddItem("A1_FL_Source" + i.ToString(), _Area.GetNote());
                }
                Request.AddItem("A1_FL_Count", areaList.Count.ToString());
                #endregion

                #region 包材
                // The package list sends GetPath as the type and GetTitle as the code.
                areaList = editState.GetFilteredItems();
                for (int i = 0; i < areaList.Count; i++)
                {
                    MenuNode _Area = areaList[i];
                    Request.AddItem("A2_T1_PackageType" + i.ToString(), _Area.GetPath());
                    Request.AddItem("A2_T1_PackageCode" + i.ToString(), _Area.GetTitle());
                }
                Request.AddItem("A2_T1_Count", areaList.Count.ToString());
                #endregion
            }
            #endregion

            return Request;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first empty field stops the check. Its message is
        /// shown, focus moves to that control and false is returned. Trimming means text made only
        /// of whitespace counts as empty.
        /// </summary>
        private bool Check()
        {
            if (this.NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("请填写申请概述!");
                this.NameTextBox.Focus();

                return false;
            }

            if (this.CodeTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("请填写批号!");
                this.CodeTextBox.Focus();

                return false;
            }

            if (this.TitleTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("请填写品种档案!");
                this.TitleTextBox.Focus();

                return false;
            }

            // SelectedIndex below zero means nothing is chosen, which also covers an empty lookup
            // list.
            if (this.SubTypeComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("请填写剂型!");
                this.SubTypeComboBox.Focus();

                return false;
            }

            if (this.SecondaryComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("请填写形态!");
                this.SecondaryComboBox.Focus();

                return false;
            }

            return true;
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Check())
                return;


            // The request is sent synchronously. The busy cursor and the disabled save button show
            // the wait and block a second submit until the response arrives.
            this.Cursor = Cursors.AppStarting;
            SaveButton.IsEnabled = false;
            RequestGenerator re = GenerateRQ();
            ServiceRequestHandler gen = new ServiceRequestHandler();
            ResponseReader reader = gen.SendRequest(re, true);
            if (reader.IsSuccess)
            {
                MessageDialog.ShowInformation("提交成功");
                SaveButton.IsEnabled = true;
                // IsLoaded is set before Close so that the flag is already in place when the
                // Closing handler runs.
                editState.IsLoaded = true;
                AdmManageSEQ.Instance.RefreshEntryState(reader.Response);
                Close();
            }
            else
            {
                // On failure the button is enabled again so that the user can retry with the same
                // field values.
                SaveButton.IsEnabled = true;
            }
            // The cursor is reset on both paths, and on success this happens after Close.
            this.Cursor = null;

        }
    }
}
