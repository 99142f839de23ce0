/*
 * Step one of creating a new sequence in a SequenceHost. It reads tilde-delimited type codes,
 * display codes and descriptions from the host's reader attributes, fills three combo boxes and
 * suggests the next four-digit sequence number. On create it checks the input, passes
 * "Key~typecode" to the host's SelectStepDialog, hides itself and shows the host's step-two dialog
 * modally. Closing is cancelled whenever the host's EnsureLoaded returns false; otherwise the
 * dialog clears the host's SequenceDialog reference and asks the host to close its dialogs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgNewSequence.xaml
    /// </summary>
    public sealed partial class DlgNewSequence : Window
    {
        public bool Saved = false;
        internal SequenceHost Document = null;
        private CurstomDateTimeConverter convDateTime = null;
        public DlgNewSequence(SequenceHost ectdApp)
        {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Document = ectdApp;
            convDateTime = (CurstomDateTimeConverter)base.Resources["convDateTime"];
            // Depends on Document, which is assigned just above.
            LoadSeqTypes();
        }
        private void LoadSeqTypes()
        {
            // Get the Sequence Types
            string strSequenceTypes = Document.Reader.GetAttributeValue("SequenceTypes");
            string strSequenceTypesDisplay = Document.Reader.GetAttributeValue("SequenceTypesDisplay");
            string strSequenceTypesDescr = Document.Reader.GetAttributeValue("SequenceTypesDescr");

            List<string> liSequenceTypes = TextOption.ParseStringComponentsFromDelimeter(strSequenceTypes, "~", false);
            List<string> liSequenceTypesDispls = TextOption.ParseStringComponentsFromDelimeter(strSequenceTypesDisplay, "~", false);
            List<string> liSequenceTypesDescr = TextOption.ParseStringComponentsFromDelimeter(strSequenceTypesDescr, "~", false);
            
            // Get the most recent Sequence Type
            string strMostRecentSequence = string.Empty;
            string strMostRecentSqType = string.Empty;
            bool bMostRecentFound = false;
            bool bMostRecentTypeFound = false;
            // Scans Groups from index 0 and stops at the first group that has a non-empty title or
            // app number. Both values are read from that same group, so a group with only a title
            // leaves the app number empty.
            for (int i = 0; i < Document.Groups.Count; i++ )
            {
                SequenceInfo aSequence = Document.Groups[i];
                if (TextOption.IsEmpty(aSequence.GetSequenceTitle()) == false)
                {
                    bMostRecentTypeFound = true;
                    strMostRecentSqType = aSequence.GetSequenceTitle();
                }
                if (TextOption.IsEmpty(aSequence.GetAppNumber()) == false)
                {
                    bMostRecentFound = true;
                    strMostRecentSequence = aSequence.GetAppNumber();
                    
                }
                if (bMostRecentFound || bMostRecentTypeFound)
                    break;
            }
            // Tag is always overwritten and becomes empty when no title was found, while Summary
            // changes only when an app number was found.
            Document.Tag = strMostRecentSqType;
            if (bMostRecentFound)
            {
                Document.Summary = strMostRecentSequence;
            }
            // In the r-submissions flow, if any group's RegDTD starts with "response", every
            // display code starting with "submission" is removed. The loop runs backwards so that
            // RemoveAt does not shift entries that are still unchecked.
            if (TextOption.TextEquals(Document.Key, Model.Constants.Constants.FLOW_RSUBMISSIONS))
            {
                for (int i = 0; i < Document.Groups.Count; i++)
                {
                    SequenceInfo aSequence = Document.Groups[i];
                    if (aSequence.RegDTD.StartsWith("response"))
                    {
                        for (int j = liSequenceTypesDispls.Count - 1; j >= 0; j--)
                        {
                            if (liSequenceTypesDispls[j].StartsWith("submission"))
                                liSequenceTypesDispls.RemoveAt(j);
                        }
                    }
                }
            }

            // Populate the comboBoxes
            this.SequenceNumberBox.Text = GetNextSequenceNum();
            // Tag keeps the suggested number so that ParentCombo_SelectionChanged can restore it
            // after the text changes.
            this.SequenceNumberBox.Tag = this.SequenceNumberBox.Text;

            PopulateComboBox(this.SectionCombo, liSequenceTypes);
            PopulateComboBox(this.ParentCombo, liSequenceTypesDispls);
            PopulateComboBox(this.ModuleCombo, liSequenceTypesDescr);
        }
        private string GetNextSequenceNum()
        {
            // Starting at -1 makes a host with no groups yield "0000"; otherwise the result is the
            // highest SeqName plus one, e.g. 0003 and 0007 give "0008". int.Parse throws on a
            // non-numeric SeqName.
            int iNewSequenceValue = -1;
            for (int i = 0; i < Document.Groups.Count; i++)
            {
                int iSequence = int.Parse(Document.Groups[i].SeqName);
                if (iSequence > iNewSequenceValue)
                    iNewSequenceValue = iSequence;
            }
            iNewSequenceValue++;
            string strString = iNewSequenceValue.ToString("0000");
            return strString;
        }
        private void PopulateComboBox(System.Windows.Controls.ComboBox targetComboBox, List<string> liValues)
        {
            targetComboBox.Items.Clear();
            for (int i = 0; i < liValues.Count; i++)
            {
                targetComboBox.Items.Add(liValues[i]);
            }
            // A list with a single option is preselected, so that combo passes ProcessUserInput
            // without any user action.
            if (targetComboBox.Items.Count == 1)
                targetComboBox.SelectedIndex = 0;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Returns false at the first failed check, after showing a message and focusing the
        /// control. The order is: three combo selections, a non-empty number, the four-digit
        /// format, the r-submissions rule for 0000, and uniqueness.
        /// </summary>
        private bool ProcessUserInput()
        {
            if (SectionCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Select sequence type.");
                SectionCombo.Focus();
                return false;
            }
            if (ParentCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Select sequence type code.");
                ParentCombo.Focus();
                return false;
            }
            if (ModuleCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Select sequence type description.");
                ModuleCombo.Focus();
                return false;
            }
            if (SequenceNumberBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Enter a valid sequence number.");
                SequenceNumberBox.Focus();
                return false;
            }
            eCTDQuery eQuery = new eCTDQuery();
            if (eQuery.Is4DigitSequence(SequenceNumberBox.Text.Trim()) == false)
            {
                MessageDialog.ShowInformation("Enter a valid sequence number.");
                SequenceNumberBox.Focus();
                return false;
            }
            // For r-submissions, sequence 0000 may not use a type code starting with "response".
            if (TextOption.TextEquals(Document.Key, Model.Constants.Constants.FLOW_RSUBMISSIONS))
            {
                if (TextOption.TextEquals(SequenceNumberBox.Text.Trim(), "0000"))
                {
                    string strTypeCode = (string)ParentCombo.SelectedItem;
                    if (strTypeCode.StartsWith("response"))
                    {
                        MessageDialog.ShowInformation("You cannot use response sequence type code" +
                            " for sequence 0000 - valid sequence type for r-submissions"
                             + strTypeCode);
                        SequenceNumberBox.Focus();
                        return false;
                    }
                }

            }

            // Make sure the Sequence#, appears ONLY ONCE
            for (int i = 0; i < Document.Groups.Count; i++ )
            {
                SequenceInfo aSequence = Document.Groups[i];
                if(TextOption.TextEquals(aSequence.SeqName, SequenceNumberBox.Text.Trim()))
                {
                    MessageDialog.ShowInformation("Sequence already exists. Please provide " +
                        "a unique sequence number.");
                    SequenceNumberBox.Focus();
                    return false;
                }
            }
            return true;
        }
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (!ProcessUserInput())
                return;

            string strTypeCodeItem = (string)ParentCombo.SelectedItem;

            // Create sequence
            string strTypeCode = (Document.Key + "~" + strTypeCodeItem);
            strTypeCode = strTypeCode.Trim();
            Document.SelectStepDialog(strTypeCode);

            // Hiding rather than closing keeps window_Closing from running here. ShowDialog blocks
            // until the step-two dialog closes.
            this.Hide();
            Document.SequenceStep2Dialog.ShowDialog();
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When EnsureLoaded returns false, the close is cancelled and the host's dialog
            // references are left as they are.
            bool bHasChanges = Document.EnsureLoaded();
            if (bHasChanges == false)
            {
                e.Cancel = true;
                return;
            }
            Document.SequenceDialog = null;
            Document.CloseDialogs();
        }
        private void ParentCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only selections after the first entry adjust the number, and only in the
                // r-submissions flow.
                if (ParentCombo.SelectedIndex > 0)
                {
                    bool bRval = TextOption.TextEquals(Document.Key, Model.Constants.Constants.FLOW_RSUBMISSIONS);
                    if (bRval == true)
                    {
                        // Works from the suggested number in Tag rather than the current text.
                        // When the suggestion was 0000, a "response" code switches the number to
                        // 0001 and a "submission" code puts 0000 back. Any exception in this
                        // handler is swallowed.
                        string strSeqCode = SequenceNumberBox.Tag.ToString();
                        if (TextOption.TextEquals(strSeqCode, "0000"))
                        {
                            string strType = (string)ParentCombo.SelectedItem;
                            if (strType.StartsWith("response"))
                                SequenceNumberBox.Text = "0001";
                            else if (strType.StartsWith("submission"))
                                SequenceNumberBox.Text = strSeqCode;
                        }
                    }
                }
            }
            catch { }
        }
    }
}
