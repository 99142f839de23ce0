/*
 * Drives a modal WPF dialog that finishes creating a new sequence: it fills four lookup combos
 * from an XML lookup document, validates the form, and sends everything as one service request.
 * The constructor binds fields from the shared SequenceHost, which also holds the earlier dialogs
 * whose controls supply part of the request. On submit, IsCheckedValue gates BuildRequest, which
 * adds host-level fields, this dialog's fields through AddValue, and then indexed rows from five
 * host item lists, each followed by its count. A successful response marks the host loaded,
 * refreshes AdmManageSEQ and closes the window, and closing is cancelled while the host's
 * EnsureLoaded returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Prototype.Business.Model.Transport;

namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgNewSequenceStep3AU31.xaml
	/// </summary>
    public sealed partial class DlgNewSequenceStep3AU31 : Window
    {
        public bool IsSaved = false;

        /// <summary>
        /// Shared state for the whole sequence wizard; it exposes the step-one dialog
        /// (SequenceDialog), the step-two dialog and the item lists that BuildRequest reads.
        /// </summary>
        internal SequenceHost Context = null;

        /// <summary>
        /// Resolved by resource key in the constructor, so the key must exist in this window's XAML
        /// resources.
        /// </summary>
        CurstomDateTimeConverter ConvertDate = null;

        public DlgNewSequenceStep3AU31(SequenceHost newSequence)
        {
            // Must run before the resource lookup and BindData, because both read objects that the
            // XAML creates.
            InitializeComponent();

            // Owning the dialog from the main window keeps it above that window and ties it to the
            // main window's lifetime.
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;

            this.Context = newSequence;
            this.ConvertDate = (CurstomDateTimeConverter)this.Resources["CurstomDateTimeConvert"];

            BindData();
        }

        /// <summary>
        /// Turns each child of the node into a LookupItem, with DisplayName as the shown Text and
        /// Value as the Key sent to the service. For example, a child with DisplayName="Fine" and
        /// Value="F" gives Text "Fine" and Key "F". A null node gives an empty collection, so a
        /// missing lookup section leaves its combo empty.
        /// </summary>
        private ObservableCollection<LookupItem> BuildSource(XmlNode node)
        {
            ObservableCollection<LookupItem> source = new ObservableCollection<LookupItem>();

            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode n = node.ChildNodes[i];
                    LookupItem t = new LookupItem();
                    t.Text = XMLQuery.GetAttribute(n, "DisplayName");
                    t.Key = XMLQuery.GetAttribute(n, "Value");
                    source.Add(t);
                }
            }

            return source;
        }

        /// <summary>
        /// Overload for plain strings, where the text shown and the key sent are the same string; a
        /// null list gives an empty collection.
        /// </summary>
        private ObservableCollection<LookupItem> BuildSource(List<string> Texts)
        {
            ObservableCollection<LookupItem> source = new ObservableCollection<LookupItem>();

            if (Texts != null)
            {
                for (int i = 0; i < Texts.Count; i++)
                {
                    string t = Texts[i];
                    LookupItem v = new LookupItem();
                    v.Text = t;
                    v.Key = t;
                    source.Add(v);
                }
            }

            return source;
        }

        /// <summary>
        /// Fills the read-only and carried-over fields from the host, then narrows the lookup XML
        /// in two steps. First it takes the DOSAGE_ROUTE_P child whose Source matches Context.Key,
        /// then that node's dosage_and_route_p_category child whose Source is Excipients. Four
        /// named children of the result feed the four combos.
        /// </summary>
        private void BindData()
        {
            // Disabled so it always shows the trimmed step-one sequence number, the same text that
            // BuildRequest sends as Att_Sequence_Number.
            ProductIdBox.IsEnabled = false;
            ProductIdBox.Text = Context.SequenceDialog.SequenceNumberBox.Text.Trim();
            CodeBox.Text = Context.Summary ?? string.Empty;
            NameBox.Text = Context.Tag ?? string.Empty;

            XmlDocument xmlDoc = ConfigUtil.GetAppSubTypeLookupXML();

            XmlNode dosageroutePNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, "DOSAGE_ROUTE_P", "Source", Context.Key);
            dosageroutePNode = XMLQuery.GetSingleChildWithAttribute(dosageroutePNode, "dosage_and_route_p_category", "Source", "Excipients");

            XmlNode particleSizeNode = XMLQuery.GetSingleChild(dosageroutePNode, "Particle_Size");
            XmlNode formations = XMLQuery.GetSingleChild(dosageroutePNode, "Formations");
            XmlNode viscosities = XMLQuery.GetSingleChild(dosageroutePNode, "Viscosities");
            XmlNode surfacetensions = XMLQuery.GetSingleChild(dosageroutePNode, "Surfacetensions");

            // Any section that was not found arrives here as null and turns into an empty list
            // rather than an exception.
            ObservableCollection<LookupItem> source1 = BuildSource(particleSizeNode);
            ObservableCollection<LookupItem> source2 = BuildSource(formations);
            ObservableCollection<LookupItem> source3 = BuildSource(viscosities);
            ObservableCollection<LookupItem> source4 = BuildSource(surfacetensions);

            PrimaryCombo.ItemsSource = source1;
            PrimaryCombo.DisplayMemberPath = "Text";

            SecondaryCombo.ItemsSource = source2;
            SecondaryCombo.DisplayMemberPath = "Text";

            // The pairing is not in order: Viscosities feed QuaternaryCombo and Surfacetensions
            // feed TertiaryCombo, and AddValue and IsCheckedValue use the same pairing.
            QuaternaryCombo.ItemsSource = source3;
            QuaternaryCombo.DisplayMemberPath = "Text";

            TertiaryCombo.ItemsSource = source4;
            TertiaryCombo.DisplayMemberPath = "Text";
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// ShowDialog blocks here until the step-two dialog closes; this window stays hidden while
        /// it is open.
        /// </summary>
        private void ButtonSearchSOP_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Context.SequenceStep2Dialog.ShowDialog();
        }

        /// <summary>
        /// The window may close only when the host reports it is loaded. Otherwise the close is
        /// cancelled and the window stays open with its input intact. When closing goes ahead, the
        /// host's StepDialog reference is cleared before the host closes its other dialogs.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            bool conditions = Context.EnsureLoaded();

            if (!conditions)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                Context.StepDialog = null;
                Context.CloseDialogs();
            }
        }

        /// <summary>
        /// Writes this dialog's own fields into the request. SelectedItem and SelectedDate.Value
        /// are dereferenced directly, so this depends on IsCheckedValue having already confirmed
        /// that every combo has a selection and the date is set. ThirdValueBox and ReferenceBox are
        /// not validated and may send empty strings.
        /// </summary>
        private void AddValue(RequestGenerator request)
        {
            request.AddItem("StudySOP", CodeBox.Text.Trim());
            request.AddItem("StudyDescription", NameBox.Text.Trim());
            request.AddItem("Model", ProductIdBox.Text.Trim());
            request.AddItem("Project", ReferenceBox.Text.Trim());
            // Each combo sends its item's Key, which is the Value attribute from the lookup XML:
            // PrimaryCombo goes to Particle_Size, SecondaryCombo to Formations, TertiaryCombo to
            // Surfacetensions and QuaternaryCombo to Viscosity.
            LookupItem particleSize = (LookupItem)PrimaryCombo.SelectedItem;
            LookupItem speed = (LookupItem)SecondaryCombo.SelectedItem;
            LookupItem density = (LookupItem)TertiaryCombo.SelectedItem;
            LookupItem viscosity = (LookupItem)QuaternaryCombo.SelectedItem;
            request.AddItem("Particle_Size", particleSize.Key);
            request.AddItem("Formations", speed.Key);
            request.AddItem("Surfacetensions", density.Key);
            request.AddItem("Viscosity", viscosity.Key);
            request.AddItem("Drug_Cas_Num", FirstValueBox.Text.Trim());
            request.AddItem("Genie_Num", SecondValueBox.Text.Trim());
            request.AddItem(StringTable.Get(-20662835), ThirdValueBox.Text.Trim());
            request.AddItem("Pin", FourthValueBox.Text.Trim());
            request.AddItem(StringTable.Get(-20690415), AmountBox.Text.Trim());
            // The format gives a two-digit month, a two-digit day and a two-digit year. The "/" is
            // replaced by the current culture's date separator.
            request.AddItem("Drm_Start_Dt", EffectiveDatePicker.SelectedDate.Value.ToString("MM/dd/yy"));
        }

        /// <summary>
        /// Builds the request in a fixed order: host and step-one fields, then this dialog's
        /// fields, then the option string, then five host item lists. Each list adds keys suffixed
        /// with the index from 0 and then a count key. For two column items, that gives
        /// InputLotName0, InputLotName1 and the rest, followed by InputLotCount "2"; an empty list
        /// adds only a count of "0".
        /// </summary>
        private RequestGenerator BuildRequest()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Module6, PrototypeAction.Action2, "AddNewSequence");
            request.AddItem("appNo", Context.Identifier);
            request.AddItem("Route", Context.Key);
            request.AddItem("Att_Sequence_Number", Context.SequenceDialog.SequenceNumberBox.Text.Trim());
            // These step-one combos are read with SelectedItem.ToString(), so each needs a
            // selection made in that dialog.
            request.AddItem("Product", Context.SequenceDialog.SectionCombo.SelectedItem.ToString());
            request.AddItem("Group", Context.SequenceDialog.ParentCombo.SelectedItem.ToString());
            request.AddItem("AppType", Context.SequenceDialog.ModuleCombo.SelectedItem.ToString());

            AddValue(request);

            // Every checked option appends its code followed by a comma, so the trailing comma is
            // kept. Options 1 and 3 give "CB1,CB3,", and no checked options give an empty string.
            string productsIdentifiers = "";
            if (Context.SequenceDialog.Option1CheckBox.IsChecked == true)
            {
                productsIdentifiers += "CB1,";
            }
            if (Context.SequenceDialog.Option2CheckBox.IsChecked == true)
            {
                productsIdentifiers += "CB2,";
            }
            if (Context.SequenceDialog.Option3CheckBox.IsChecked == true)
            {
                productsIdentifiers += "CB3,";
            }
            if (Context.SequenceDialog.Option4CheckBox.IsChecked == true)
            {
                productsIdentifiers += "CB4,";
            }
            request.AddItem("ProductsIdentifiers", productsIdentifiers);

            // One variable is reused for all five lists, so each loop must finish adding its count
            // before the variable is reassigned.
            ObservableCollection<MenuNode> controlsList = null;

            controlsList = Context.GetColumnItems();
            for (int i = 0; i < controlsList.Count; i++)
            {
                MenuNode container = controlsList[i];
                request.AddItem("InputLotName" + i.ToString(), container.GetTitle());
                request.AddItem("InputLotMain" + i.ToString(), container.GetLink());
                request.AddItem("InputLotSource" + i.ToString(), container.GetIcon());
                request.AddItem("InputLotSs" + i.ToString(), container.GetGroup());
                request.AddItem("InputLotPc" + i.ToString(), container.GetSource());
            }
            request.AddItem("InputLotCount", controlsList.Count.ToString());

            controlsList = Context.GetSecondaryItems();
            for (int i = 0; i < controlsList.Count; i++)
            {
                MenuNode container = controlsList[i];
                request.AddItem("CounterionsName" + i.ToString(), container.GetOrder());
                request.AddItem("CounterionsChkbox" + i.ToString(), container.GetIcon());
                request.AddItem("CounterionsConcentration" + i.ToString(), container.GetTarget());
            }
            request.AddItem("CounterionsCount", controlsList.Count.ToString());

            controlsList = Context.GetDefaultItems();
            for (int i = 0; i < controlsList.Count; i++)
            {
                MenuNode container = controlsList[i];
                // These keys come from StringTable and have the row index appended, following the
                // same indexed-then-count pattern as the literal keys.
                request.AddItem(StringTable.Get(-20662441) + i.ToString(), container.GetLevel());
                request.AddItem(StringTable.Get(-20662438) + i.ToString(), container.GetFlags());
            }
            request.AddItem(StringTable.Get(-20662453), controlsList.Count.ToString());

            // Excipients
            controlsList = Context.GetPrimaryItems();
            for (int i = 0; i < controlsList.Count; i++)
            {
                MenuNode container = controlsList[i];
                // The name is read from the ExcipientName property, unlike the other rows, which
                // use getter methods.
                request.AddItem("ExcipientsName" + i.ToString(), container.ExcipientName);
                request.AddItem(StringTable.Get(-20662353) + i.ToString(), container.GetNote());
            }
            request.AddItem("ExcipientsCount", controlsList.Count.ToString());

            controlsList = Context.GetFilteredItems();
            for (int i = 0; i < controlsList.Count; i++)
            {
                MenuNode container = controlsList[i];
                request.AddItem(StringTable.Get(-20662390) + i.ToString(), container.GetPath());
                request.AddItem(StringTable.Get(-20662297) + i.ToString(), container.GetTitle());
            }
            request.AddItem(StringTable.Get(-20662308), controlsList.Count.ToString());

            return request;
        }

        /// <summary>
        /// Validation runs first and stops the submit without any other change. The cursor changes
        /// and the save button is disabled while the request is sent, which happens synchronously
        /// on the UI thread. On failure the button is re-enabled and the dialog stays open for
        /// correction.
        /// </summary>
        private void CommandSubmit_Click(object sender, RoutedEventArgs args)
        {
            bool conditions = IsCheckedValue();

            if (!conditions) { return; }

            this.Cursor = Cursors.AppStarting;
            SaveButton.IsEnabled = false;

            RequestGenerator request = BuildRequest();

            ServiceRequestHandler sp = new ServiceRequestHandler();
            ResponseReader response = sp.SendRequest(request, true);

            if (response.IsSuccess)
            {
                MessageDialog.ShowInformation("New sequence is generated Successful!");

                SaveButton.IsEnabled = true;
                
                // Set before Close so that the host is already marked loaded when the closing
                // handler runs its EnsureLoaded check.
                Context.IsLoaded = true;
                AdmManageSEQ.Instance.RefreshEntryState(response.Response);
                this.Close();
            }
            else
            {
                SaveButton.IsEnabled = true;
            }
            // Runs in both branches, after Close on success, so the cursor is always reset.
            this.Cursor = null;
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing its message and
        /// focusing that control. Text counts as empty when its trimmed length is zero, so
        /// whitespace alone fails.
        /// </summary>
        private bool IsCheckedValue()
        {
            if (NameBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please assign a value for STUDY DESCRIPTION.");
                NameBox.Focus();
                return false;
            }

            if (CodeBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please assign a value for STUDY SOP.");
                CodeBox.Focus();
                return false;
            }

            if (FirstValueBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please assign a value for DRUG TCN.");
                FirstValueBox.Focus();
                return false;
            }

            if (SecondValueBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please assign a value for DRUG GENIE NUMBER.");
                SecondValueBox.Focus();
                return false;
            }

            if (FourthValueBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please assign a value for PIN.");
                FourthValueBox.Focus();
                return false;
            }

            if (TertiaryCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please assign a value for SURFACE TENSION.");
                TertiaryCombo.Focus();
                return false;
            }

            if (SecondaryCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please assign a value for FORMULATION.");
                SecondaryCombo.Focus();
                return false;
            }

            if (PrimaryCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please assign a value for PARTICLE SIZE.");
                PrimaryCombo.Focus();
                return false;
            }

            if (AmountBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.Get(-20690274));
                AmountBox.Focus();
                return false;
            }

            if (QuaternaryCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please assign a value for VISCOSITY.");
                QuaternaryCombo.Focus();
                return false;
            }

            if (!EffectiveDatePicker.SelectedDate.HasValue)
            {
                MessageDialog.ShowInformation("Please assign a value for CREATED DATE.");
                EffectiveDatePicker.Focus();
                return false;
            }

            // The SOP code must be exactly seven characters after trimming: one letter followed by
            // six digits. "A123456" passes, while "AB12345" fails the digit test and "A12345"
            // fails the length test. char.IsLetter and char.IsDigit also accept non-ASCII letters
            // and decimal digits.
            string code = CodeBox.Text.Trim();
            bool isValidCode = false;
            if (code.Length == 7)
            {
                bool startsWithLetter = char.IsLetter(code, 0);
                string digits = code.Substring(1);
                isValidCode = digits.Length == 6 && digits.All(char.IsDigit) && startsWithLetter;
            }

            if (!isValidCode)
            {
                MessageDialog.ShowInformation(StringTable.Get(-20690666));
                CodeBox.Focus();
                return false;
            }
            return true;
        }
    }
}
