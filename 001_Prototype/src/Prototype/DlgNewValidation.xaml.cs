/*
 * A modal WPF dialog that lets the user pick a validator template for a linked submission, narrow
 * its criteria by source type, and start a validation run. ShowForSubmission fetches the template
 * XML and opens the dialog. The constructor fills the combo box from the template's validator
 * nodes. Each selection change rebuilds the criteria records and the filter check boxes from the
 * chosen node, and the check boxes drive RefreshCriteria. Validate sends a start request; on
 * success StartValidation loads its records into the workspace, closes the dialog and runs a
 * second request on a BackgroundWorker, whose result is loaded on the UI thread. Both requests run
 * in-process through SpecialValidatorCtr for local external submissions and through
 * ServiceRequestHandler otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Collections.ObjectModel;
using Prototype.Business.Controller;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype {
    public sealed partial class DlgNewValidation : Window {

        /// <summary>
        /// One entry per validator node that survives the registration-code filter in
        /// LoadValidatorTemplates; each entry carries its XML node via SetNode.
        /// </summary>
        private ObservableCollection<LookupItem>
         validatorItems = null;
        /// <summary>
        /// Every criteria record of the selected validator, unfiltered; its Count is the total
        /// quoted in the validation summary text.
        /// </summary>
        private ObservableCollection<MdCriteriaRecord>
         allCriteria = null;
        /// <summary>
        /// Bound to CriteriaGrid once in the constructor, so it is only cleared and refilled in
        /// place, never replaced.
        /// </summary>
        private ObservableCollection<MdCriteriaRecord>
         shownCriteria = null;
        /// <summary>
        /// One item per source child of the selected validator node; BuildCriteriaListXml copies
        /// the nodes of those whose type is checked.
        /// </summary>
        private List<CriteriaItem>
         criteriaItems = null;
        /// <summary>
        /// The five filter boxes in fixed order; each Tag holds a source type that is compared
        /// upper-cased and trimmed.
        /// </summary>
        private List<CheckBox>
         filterCheckBoxes = null;
        private MdLinkedSubmission
         submission = null;
        /// <summary>
        /// Parsed template; the nodes held by validatorItems and criteriaItems belong to this
        /// document.
        /// </summary>
        private XmlDocument
         templateDoc = null;
        /// <summary>
        /// Receives the records from both the start response and the background response through
        /// LoadRecords.
        /// </summary>
        private UCtrValidatorWorkspace
         workspace = null;

        /// <summary>
        /// The collections are created before LoadValidatorTemplates because
        /// ValidatorComboBox_SelectionChanged fills them once an item is selected.
        /// </summary>
        public DlgNewValidation(Window owner, MdLinkedSubmission linkedSubmission, string templateXml, UCtrValidatorWorkspace validatorWorkspace) {
            InitializeComponent();
            // The title joins app name, app number and submission number with separators taken
            // from StringTable.
            this.Title = StringTable.GetString(-20691208) + linkedSubmission.AppName + StringTable.GetString(-20655259) +
             linkedSubmission.AppNumber + StringTable.GetString(-20663975) + linkedSubmission.SubNumber;
            // The dialog is 200 units smaller than the main window's restore size in each
            // direction; a restore width of 1200 gives 1000.
            this.Width = MainWindow.
             RestoreWidth - 200;
            this.Height = MainWindow.
             RestoreHeight - 200;
            this.Owner = owner;
            submission = linkedSubmission;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            workspace = validatorWorkspace;
            allCriteria = new ObservableCollection<MdCriteriaRecord>();
            shownCriteria = new ObservableCollection<MdCriteriaRecord>();
            validatorItems = new ObservableCollection<LookupItem>();
            filterCheckBoxes = new List<CheckBox>();
            criteriaItems = new List<CriteriaItem>();
            // The order added here is the order GetCheckedFilterTypes reports types in.
            filterCheckBoxes.Add(FilterCheckBox1);
            filterCheckBoxes.Add(FilterCheckBox2);
            filterCheckBoxes.Add(FilterCheckBox3);
            filterCheckBoxes.Add(FilterCheckBox4);
            filterCheckBoxes.Add(FilterCheckBox5);

            // All boxes start checked; ShowFilterTypes later hides the types the template lacks
            // but leaves their check state alone.
            SetFilterChecks(true);
            CriteriaGrid.ItemsSource = shownCriteria;
            LoadValidatorTemplates(templateXml);
        }

        private void SetFilterChecks(bool isChecked) {
            for (int i = 0; i < filterCheckBoxes.Count; i++) {
                filterCheckBoxes[i].IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Expects sourceTypes already upper-cased and trimmed, as built in
        /// ValidatorComboBox_SelectionChanged. A box whose type is listed is checked and shown; any
        /// other box is collapsed, keeping its previous IsChecked, so a template with two types
        /// leaves three boxes hidden.
        /// </summary>
        private void ShowFilterTypes(List<string> sourceTypes) {
            for (int i = 0; i < filterCheckBoxes.Count; i++) {
                // Each box needs a non-null Tag, or ToString throws here.
                string tagType = filterCheckBoxes[i].Tag.ToString().ToUpper().Trim();
                if (sourceTypes.Contains(tagType)) {
                    filterCheckBoxes[i].IsChecked = true;
                    filterCheckBoxes[i].Visibility = Visibility.Visible;
                } else {
                    filterCheckBoxes[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Hidden boxes count too if they are still checked; IsChecked is nullable, so comparing
        /// with true excludes both false and null.
        /// </summary>
        private List<string> GetCheckedFilterTypes() {
            List<string> checkedTypes = new List<string>();
            for (int i = 0; i < filterCheckBoxes.Count; i++) {
                string tagType = filterCheckBoxes[i].Tag.ToString().ToUpper().Trim();
                if (filterCheckBoxes[i].IsChecked == true) {
                    checkedTypes.Add(tagType);
                }
            }
            return checkedTypes;
        }

        private void LoadValidatorTemplates(string templateXml) {
            templateDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // template.
            templateDoc.XmlResolver = null;
            templateDoc.LoadXml(templateXml);
            // Stays -1, leaving nothing selected, unless a default flag is found or only one
            // validator remains.
            int selectedIndex = -1;
            List<XmlNode> validatorNodes = XMLQuery.GetMultipleChildren(
             templateDoc.DocumentElement, StringTable.GetString(-20691248));
            for (int i = 0; i < validatorNodes.Count; i++) {
                XmlNode validatorNode = validatorNodes[i];
                LookupItem item = new LookupItem();
                item.
                 SetNode(validatorNode);
                item.Text = XMLQuery.GetAttribute(validatorNode, StringTable.GetString(-20661767));
                item.Key = XMLQuery.GetAttribute(validatorNode, StringTable.GetString(-20691258));
                string defaultFlag = XMLQuery.GetAttribute(validatorNode, StringTable.GetString(-20691256));
                // For one registration code, validators are split by key prefix: if the
                // submission's temporary regional DTD version starts with the prefix, only keys
                // with that prefix are kept; otherwise, including a null version, those keys are
                // dropped. Other codes keep every validator.
                if (TextOption.TextEquals(submission.RegCode, StringTable.GetString(-20663528))) {
                    if (submission.TempRegDtdVersion != null && submission.TempRegDtdVersion.StartsWith(StringTable.GetString(-20663756))) {
                        if (!item.Key.StartsWith(StringTable.GetString(-20663756))) {
                            continue;
                        }
                    } else if (item.Key.StartsWith(StringTable.GetString(-20663756))) {
                        continue;
                    }
                }
                // Any of three flag values marks the default. The index is taken before Add, so
                // skipped nodes do not shift it, and a later default replaces an earlier one.
                if (TextOption.TextEquals(defaultFlag, StringTable.GetString(-20657201)) || TextOption.TextEquals(defaultFlag, StringTable.GetString(-20651086)) ||
                 TextOption.TextEquals(defaultFlag, StringTable.GetString(-20660004))) {
                    selectedIndex = validatorItems.Count;
                }
                validatorItems.Add(item);
            }
            ValidatorComboBox.ItemsSource = validatorItems;
            ValidatorComboBox.DisplayMemberPath = StringTable.GetString(-20673877);
            // A lone validator is selected even without a default flag.
            if (validatorItems.Count==1){
                selectedIndex = 0;
            }
            ValidatorComboBox.SelectedIndex = selectedIndex;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Builds a template request from the registration code and the three temporary DTD
        /// versions and runs it in-process; the controller writes its answer into rd.Response. The
        /// dialog is only created on success, and ShowDialog blocks until it closes.
        /// </summary>
        public static void ShowForSubmission(MdLinkedSubmission linkedSubmission, UCtrValidatorWorkspace validatorWorkspace) {
            RequestGenerator rg = new RequestGenerator(PrototypeModules.
             Validator, PrototypeAction.Execute, StringTable.GetString(-20691138));
            rg.AddItem(StringTable.GetString(-20665316), linkedSubmission.RegCode);
            rg.AddItem(StringTable.GetString(-20662702), linkedSubmission.TempIchDtdVersion);
            rg.AddItem(StringTable.GetString(-20662720), linkedSubmission.TempRegDtdVersion);
            rg.AddItem(StringTable.GetString(-20662602), linkedSubmission.TempStfDtdVersion);
            string xe = rg.GetRequestXML();
            RequestReader rd = new RequestReader(xe);
            SpecialValidatorCtr svb = new SpecialValidatorCtr();
            svb.GetValidationCriteriaListTemplate(rd);
            string re = rd.Response.GetResponseXML();
            ResponseReader rdd = new ResponseReader(re);
            if (rdd.IsSuccess) {
                DlgNewValidation dlg = new DlgNewValidation(MainWindow.
                 Instance, linkedSubmission, rdd.Response, validatorWorkspace);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// All lists are cleared before the null check, so clearing the selection leaves an empty
        /// grid while the filter boxes keep their last visibility.
        /// </summary>
        private void ValidatorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            criteriaItems.Clear();
            ObservableCollection<MdCriteriaRecord>
             numbered = new ObservableCollection<MdCriteriaRecord>();
            allCriteria.Clear();
            shownCriteria.Clear();
            LookupItem selected = (LookupItem)ValidatorComboBox.
             SelectedItem;
            if (selected == null) {
                return;
            }

            XmlNode node = selected.
             GetNode();
            List<string> sourceTypes = new List<string>();
            criteriaItems.Clear();
            // Each source child supplies one filter type and one CriteriaItem.
            List<XmlNode> sourceNodes = XMLQuery.GetMultipleChildren(node,
             StringTable.GetString(-20667886));
            for (int i = 0; i < sourceNodes.Count; i++) {
                XmlNode sourceNode = sourceNodes[i];
                string sourceType = XMLQuery.GetAttribute(sourceNode, StringTable.GetString(-20654795));
                CriteriaItem criteriaItem = new CriteriaItem(sourceNode);
                criteriaItems.Add(criteriaItem);
                sourceTypes.Add(sourceType.ToUpper().Trim());
            }
            // This re-checks every present type, so the full list built below matches the filters.
            ShowFilterTypes(sourceTypes);
            // Every grandchild of the selected node becomes a record, whatever its parent, and the
            // records are added in document order.
            for (int i = 0; i < node.ChildNodes.Count; i++) {
                XmlNode sec = node.ChildNodes[i];
                for (int j = 0; j < sec.ChildNodes.Count; j++) {
                    XmlNode n = sec.ChildNodes[j];
                    MdCriteriaRecord cri = new MdCriteriaRecord(n);
                    allCriteria.Add(cri);
                }
            }

            // Records are numbered 1 to n in document order before SortCriteriaRecords fills
            // shownCriteria from the numbered list.
            int count = 1;
            for (int i = 0; i < allCriteria.Count; i++) {
                MdCriteriaRecord cri = allCriteria[i];
                cri.Num = count;
                count++;
                numbered.Add(cri);
            }
            CriteriaSorter.SortCriteriaRecords(numbered, shownCriteria);
        }

        /// <summary>
        /// Rebuilds shownCriteria from allCriteria, keeping records whose parent node's source type
        /// is checked. Num is reassigned over the kept subset, and the records are shared with
        /// allCriteria, so keeping the 2nd and 5th of five renumbers them 1 and 2 in both lists.
        /// </summary>
        private void RefreshCriteria() {
            ObservableCollection<MdCriteriaRecord>
             numbered = new ObservableCollection<MdCriteriaRecord>();
            shownCriteria.Clear();
            // Checks fired before any validator is loaded, such as the constructor's
            // SetFilterChecks, leave the grid empty here.
            if (allCriteria.Count <= 0) {
                return;
            }

            List<string> checkedTypes = GetCheckedFilterTypes();
            int count = 1;
            for (int i = 0; i < allCriteria.Count; i++) {
                MdCriteriaRecord cri = allCriteria[i];
                string soureType = XMLQuery.GetAttribute(cri.SourceNode.ParentNode,
                 StringTable.GetString(-20654795));
                soureType = soureType.Trim().ToUpper();
                if (checkedTypes.Contains(soureType)) {
                    cri.Num = count;
                    count++;
                    numbered.Add(cri);
                }
            }
            CriteriaSorter.SortCriteriaRecords(numbered, shownCriteria);
        }

        /// <summary>
        /// The button is disabled at once to block repeat clicks; each early return and each failed
        /// response enables it again.
        /// </summary>
        private void ValidateButton_Click(object sender, RoutedEventArgs e) {
            ValidateButton.IsEnabled = false;
            // With every type unchecked nothing is shown, so the user is told and focus moves to
            // the first filter box when it is visible.
            if (shownCriteria.Count <= 0) {
                MessageDialog.ShowInformation(StringTable.GetString(-20691173));
                if (FilterCheckBox1.Visibility == Visibility.Visible) {
                    FilterCheckBox1.Focus();
                }
                ValidateButton.IsEnabled = true;
                return;
            }

            // The selected option strings are concatenated, then commas at either end of the
            // result are trimmed off.
            string requiredCri = string.Empty;
            if (OptionCheckBox1.IsChecked == true) {
                requiredCri += StringTable.GetString(-20691104);
            }
            if (OptionCheckBox2.IsChecked == true) {
                requiredCri += StringTable.GetString(-20662620);
            }
            if (OptionCheckBox3.IsChecked == true) {
                requiredCri += StringTable.GetString(-20662610);
            }
            if (OptionCheckBox4.IsChecked == true) {
                requiredCri += StringTable.GetString(-20662640);
            }
            if (OptionCheckBox5.IsChecked == true) {
                requiredCri += StringTable.GetString(-20662630);
            }
            requiredCri = requiredCri.Trim(new char[] { ',' });
            // This id ties the start request, the criteria list XML and the background request to
            // one run.
            string guid = TextOption.Get34BitGUID();
            bool res = ForceCheckBox.IsChecked == true;
            string critListXmlStr = BuildCriteriaListXml(guid, requiredCri, res);
            LookupItem map = (LookupItem)ValidatorComboBox.
             SelectedItem;
            // The summary quotes shown versus total criteria, for example 12 out of 40.
            string titleText = StringTable.GetString(-20691094) + shownCriteria.Count.ToString() + StringTable.GetString(-20655259) +
             allCriteria.Count.ToString() + StringTable.GetString(-20691118);
            string fullText = StringTable.GetString(-20691110) + titleText;
            // With no option, no force and no type filtered out, a different prefix is used and
            // nothing is appended; otherwise the option list and a force note are added as they
            // apply.
            bool isEmptyCriteria = TextOption.IsEmpty(requiredCri) &&
             res == false;
            if (isEmptyCriteria && allCriteria.Count == shownCriteria.Count) {
                fullText = StringTable.GetString(-20691127) + titleText;
            } else {
                if (TextOption.IsEmpty(requiredCri) == false) {
                    fullText += StringTable.GetString(-20691011) + requiredCri;
                }
                if (res == true) {
                    fullText += StringTable.GetString(-20691049);
                }
            }
            // Start request: identifies the chosen validator by its display text and carries the
            // submission's folders, comment, options, the criteria list XML and the shown count.
            RequestGenerator rg = new RequestGenerator(PrototypeModules.
             Validator, PrototypeAction.Execute, StringTable.GetString(-20691062));
            rg.AddItem(StringTable.GetString(-20690965), guid);
            rg.AddItem(StringTable.GetString(-20691008), map.Text);
            rg.AddItem(StringTable.GetString(-20645538), submission.AppID);
            rg.AddItem(StringTable.GetString(-20662676), submission.SubNumber);
            rg.AddItem(StringTable.GetString(-20665316), submission.RegCode);
            rg.AddItem(StringTable.GetString(-20686797), submission.FolderPathRepository);
            rg.AddItem(StringTable.GetString(-20686806), submission.FolderPathApplication);
            rg.AddItem(StringTable.GetString(-20686821), submission.FolderPathApplication);
            rg.AddItem(StringTable.GetString(-20686735), submission.FolderPathSequence);
            rg.AddItem(StringTable.GetString(-20667074),
             CommentTextBox.Text.Trim());
            rg.AddItem(StringTable.GetString(-20686737), requiredCri.Trim());
            rg.AddItem(StringTable.GetString(-20686779), critListXmlStr);
            rg.AddItem(StringTable.GetString(-20686672), shownCriteria.Count.ToString());
            rg.AddItem(StringTable.GetString(-20686675), fullText);
            ResponseReader response = null;
            // A local external submission is validated in-process, and its errors are shown here.
            // Otherwise the request goes through ServiceRequestHandler.
            if (submission.IsLocalExternalSubmission) {
                string rxml = rg.GetRequestXML();
                RequestReader dd = new RequestReader(rxml);
                SpecialValidatorCtr vdct = new SpecialValidatorCtr();
                vdct.DoValidateSubmission(dd);
                string responseX = dd.Response.GetResponseXML();
                response = new
                 ResponseReader(responseX);
                if (response.IsSuccess == false) {
                    ServiceRequestHandler rem = new
                     ServiceRequestHandler();
                    rem.ShowResponseError(response);
                }
            } else {
                ServiceRequestHandler sender2 = new ServiceRequestHandler();
                response = sender2.SendRequest(rg, true);
            }
            // Only a successful start continues to the background run; on failure the dialog stays
            // open for another attempt.
            if (response.IsSuccess) {
                StartValidation(submission.IsLocalExternalSubmission, response, guid);
            } else {
                ValidateButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads the start response into the workspace and closes the dialog, then sends a second
        /// request on a BackgroundWorker. Its handlers are methods of this closed dialog and still
        /// use its submission and workspace fields. The template and validation type are echoed
        /// from the start response.
        /// </summary>
        private void StartValidation(bool isLocalSubmission, ResponseReader startResponse, string guid) {
            workspace.LoadRecords(startResponse, true);
            this.Close();

            ValidateButton.IsEnabled = false;
            BackgroundWorker dw = null;
            dw = new BackgroundWorker();
            // ReportProgress throws InvalidOperationException unless this is set, and
            // Worker_DoWork hands its result back through it.
            dw.WorkerReportsProgress = true;
            dw.WorkerSupportsCancellation = true;
            dw.DoWork += new DoWorkEventHandler(this.Worker_DoWork);
            dw.ProgressChanged += new ProgressChangedEventHandler(this.Worker_ProgressChanged);
            dw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
            string template = startResponse.GetAttributeValue(StringTable.GetString(-20686695));
            string typeOfval = startResponse.GetAttributeValue(StringTable.GetString(-20686608));
            RequestGenerator rg = new RequestGenerator(PrototypeModules.
             Validator, PrototypeAction.
             Execute, StringTable.GetString(-20686636));
            rg.AddItem(StringTable.GetString(-20690965), guid);
            rg.AddItem(StringTable.GetString(-20645538), submission.AppID);
            rg.AddItem(StringTable.GetString(-20662676), submission.SubNumber);
            rg.AddItem(StringTable.GetString(-20665316), submission.RegCode);
            rg.AddItem(StringTable.GetString(-20686797), submission.FolderPathRepository);
            rg.AddItem(StringTable.GetString(-20686806), submission.FolderPathApplication);
            rg.AddItem(StringTable.GetString(-20686821), submission.FolderPathApplication);
            rg.AddItem(StringTable.GetString(-20686735), submission.FolderPathSequence);
            rg.AddItem(StringTable.GetString(-20686695), template);
            rg.AddItem(StringTable.GetString(-20686608), typeOfval);
            // The request generator is the worker argument that Worker_DoWork reads back from
            // e.Argument.
            dw.RunWorkerAsync(rg);
        }

        /// <summary>
        /// Root attributes carry the run id, the option list and the force flag as "True" or
        /// "False". Deep copies of the source nodes whose type is currently checked are appended,
        /// so unchecked types are left out of the list sent to the validator.
        /// </summary>
        private string BuildCriteriaListXml(string guid, string requiredCriteria, bool force) {
            XmlDocument xd = XMLQuery.GetInitXmlDoc();
            xd.DocumentElement.SetAttribute(StringTable.GetString(-20686556), guid);
            xd.DocumentElement.SetAttribute(StringTable.GetString(-20686737),
             requiredCriteria);
            xd.DocumentElement.SetAttribute(StringTable.GetString(-20686571), force.ToString());

            List<XmlNode> selectedNodes = new List<XmlNode>();
            List<string> checkedTypes = GetCheckedFilterTypes();
            for (int i = 0; i < criteriaItems.Count; i++) {
                CriteriaItem criteriaItem = criteriaItems[i];
                string soureType = XMLQuery.GetAttribute(criteriaItem.GetNode(),
                 StringTable.GetString(-20654795));
                soureType = soureType.Trim().ToUpper();
                if (checkedTypes.Contains(soureType)) {
                    selectedNodes.Add(criteriaItem.GetNode());
                }
            }
            for (int i = 0; i < selectedNodes.Count; i++) {
                XmlNode node = selectedNodes[i];
                // The nodes belong to templateDoc, so they must be imported before AppendChild,
                // which rejects a node created by another document.
                XmlNode node2 = node.CloneNode(true);
                node2 = xd.ImportNode(node2, true);
                xd.DocumentElement.AppendChild(node2);
            }
            // This root attribute is set to an empty string after the children are appended.
            xd.DocumentElement.SetAttribute(StringTable.GetString(-20686585), string.Empty);
            string listXml = xd.OuterXml;
            return listXml;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no controls; it reads only the submission
        /// and the argument, and passes the response to the UI thread through ReportProgress with
        /// 100.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker bwx = (BackgroundWorker)sender;
            RequestGenerator rg = (RequestGenerator)e.Argument;
            if (submission.IsLocalExternalSubmission) {
                string x123 = rg.GetRequestXML();
                RequestReader dd = new RequestReader(x123);
                SpecialValidatorCtr vdct = new SpecialValidatorCtr();
                vdct.DoValidateSubmissionStartActualProcess(dd);
                string responseX = dd.Response.GetResponseXML();
                ResponseReader response = new ResponseReader(responseX);
                bwx.ReportProgress(100, response);
            } else {
                ServiceRequestHandler requestSender = new ServiceRequestHandler();
                ResponseReader response = requestSender.SendRequest(
                 rg, true);
                bwx.ReportProgress(100, response);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so the workspace can be
        /// updated here; 100 is the only value Worker_DoWork reports.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (e.ProgressPercentage == 100) {
                ResponseReader response = (ResponseReader)e.UserState;
                // For local runs errors are shown here; the remote path goes through SendRequest,
                // which receives the same true flag as in ValidateButton_Click.
                if (submission.IsLocalExternalSubmission) {
                    if (response.IsSuccess == false) {
                        ServiceRequestHandler rem = new
                         ServiceRequestHandler();
                        rem.ShowResponseError(response);
                    }
                }
                if (response.IsSuccess) {
                    workspace.LoadRecords(response, true);
                }
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        }

        /// <summary>
        /// Checking or unchecking any filter box rebuilds the visible list and its numbering.
        /// </summary>
        private void FilterCheckBox_Checked(object sender, RoutedEventArgs e) {
            RefreshCriteria();
        }

        private void FilterCheckBox_Unchecked(object sender, RoutedEventArgs e) {
            RefreshCriteria();
        }
    }
}
