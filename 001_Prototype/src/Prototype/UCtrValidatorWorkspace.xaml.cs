/*
 * Shows the validation results of one linked submission: file statistics, validation attributes,
 * report attributes, a list of validation run records, the selected record's details, and a
 * filterable list of criteria. LoadSubmission fills every panel from one ResponseReader. Selecting
 * a record calls LoadRecordResult, which fetches that record's full result and rebuilds its
 * details and criteria. Refresh, stop and delete each build a request, send it either to a local
 * SpecialValidatorCtr or through ServiceRequestHandler, and reload the record list through
 * LoadRecords. A BackgroundWorker sends one completion check and triggers a refresh when it
 * succeeds. vrErrorList and vrErrorListFull are created only in LoadSubmission, so the methods
 * that clear them assume LoadSubmission has already run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
	#region Designer

	public sealed partial class UCtrValidatorWorkspace
	{
		#region Variable Declarations

		#region UnManaged

		private ObservableCollection<ExtensionStat> vrCvpList = null;		//Information from the Sequence
		private ObservableCollection<LookupItem> vrCvpReport = null;		//Information from the Validation Report
		private ObservableCollection<LookupItem> vrCvpValList = null;		//Validation Output list
		/// <summary>
		/// Rows for FileDetailsGrid: one per folder entry of the response, followed by a row for
		/// the whole sequence.
		/// </summary>
		private ObservableCollection<ModuleSummary> vrAppFiles = null;
		/// <summary>
		/// Run records bound to RecordGrid, held in reverse document order because every load
		/// inserts at index 0.
		/// </summary>
		private ObservableCollection<StepRecord> vrRecordList = null;
		/// <summary>
		/// Label and value rows for the selected record, bound to DetailsGrid.
		/// </summary>
		private ObservableCollection<LookupItem> vrRecordDetails = null;
		/// <summary>
		/// Criteria currently shown in CriteriaGrid: the subset of vrErrorListFull that passes the
		/// radio-button filter, renumbered from 1.
		/// </summary>
		private ObservableCollection<MdCriteriaRecord> vrErrorList = null;
		/// <summary>
		/// Every criterion of the selected record after sorting; FilterCriteria rebuilds
		/// vrErrorList from this list each time the filter changes.
		/// </summary>
		private ObservableCollection<MdCriteriaRecord> vrErrorListFull = null;

		/// <summary>
		/// Submission whose ids and folder paths fill every request; it is set in LoadSubmission.
		/// </summary>
		private MdLinkedSubmission vrLinkedSubmission = null;
		/// <summary>
		/// Latest full validation response; it is replaced by RefreshValidationData and by the
		/// background worker's completion check.
		/// </summary>
		private ResponseReader vrValResult = null;
		/// <summary>
		/// Non-null only while a completion watcher exists, which keeps StartVerificationWatcher to
		/// one worker at a time.
		/// </summary>
		private BackgroundWorker vrWorkerValidation = null;

		#endregion UnManaged

		#endregion Variable Declarations

		#region Constructor

		/// <summary>
		/// Binds the six display collections to their grids once. Later code clears and refills
		/// these same instances, so the bindings stay valid for the control's lifetime. The action
		/// buttons start disabled, and the details grid starts with blank label rows.
		/// </summary>
		public UCtrValidatorWorkspace()
		{
			InitializeComponent();

			vrCvpList = new ObservableCollection<ExtensionStat>();
			vrAppFiles = new ObservableCollection<ModuleSummary>();
			vrCvpValList = new ObservableCollection<LookupItem>();
			vrCvpReport = new ObservableCollection<LookupItem>();
			vrRecordList = new ObservableCollection<StepRecord>();
			vrRecordDetails = new ObservableCollection<LookupItem>();
			// The grids keep these instances as their item sources, so the methods below change
			// the lists in place instead of assigning new ones.
			SummaryGrid.ItemsSource = vrCvpList;
			FileDetailsGrid.ItemsSource = vrAppFiles;
			InformationGrid.ItemsSource = vrCvpValList;
			AttributesGrid.ItemsSource = vrCvpReport;
			RecordGrid.ItemsSource = vrRecordList;
			DetailsGrid.ItemsSource = vrRecordDetails;
			//
			StopButton.IsEnabled = false;
			DeleteButton.IsEnabled = false;
			ExportButton.IsEnabled = false;
			//
			ClearRecordDetails();
		}

		#endregion Constructor

		#region Public Methods

		//The function that will display this workspace
		public void LoadSubmission(MdLinkedSubmission linkedSubmission, ResponseReader responseReader)
		{
			// Both fields are stored first because LoadValidationFiles reads them.
			vrLinkedSubmission = linkedSubmission;
			vrValResult = responseReader;
			//
			vrErrorList = new ObservableCollection<MdCriteriaRecord>();
			// New criteria lists are made for each submission and bound to CriteriaGrid, which is
			// set to allow neither adding nor deleting rows.
			vrErrorListFull = new ObservableCollection<MdCriteriaRecord>();
			CriteriaGrid.DataSource = vrErrorList;
			CriteriaGrid.FieldLayoutSettings.AllowAddNew = false;
			CriteriaGrid.FieldLayoutSettings.AllowDelete = false;
			//
			LoadValidationFiles();
			// On this path the Response carries the file statistics, Data1 carries the report
			// attributes and Data2 carries the run records; RefreshValidationData reads the same
			// panels from different slots.
			LoadAttributes(responseReader.Response);
			LoadReport(responseReader.Data1);
			LoadValidationTOCs(responseReader.Data2);
		}

		/// <summary>
		/// Parses the response XML into two tables. The first holds one size row per matching child
		/// and a total row. The second holds one count and size row per folder child and a row for
		/// the sequence. Both lists are cleared first, so a parse error part of the way through
		/// leaves them partly filled. Example: children with sizes 120 and 30 give the rows 120 and
		/// 30 and then a total of 150.
		/// </summary>
		private void LoadAttributes(string strResponse)
		{
			vrCvpList.Clear();
			vrAppFiles.Clear();
			//
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities; the other parse
			// sites in this class do the same.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(strResponse);
			List<XmlNode> lstSeqFiles = XMLQuery.GetMultipleChildren(xmlDoc.DocumentElement, StringTable.Get(-20708313));
			List<XmlNode> lstAppFiles = XMLQuery.GetMultipleChildren(xmlDoc.DocumentElement, StringTable.Get(-20646514));
			int totalFileSize = 0;
			//
			for (int i = 0; i < lstSeqFiles.Count; i++)
			{
				XmlNode currentFile = lstSeqFiles[i];
				//
				string strFilename = XMLQuery.GetAttribute(currentFile, StringTable.Get(-20645730));
				// Leading dots are removed and the text is upper-cased, so a value such as ".xml"
				// is shown as "XML".
				strFilename = strFilename.TrimStart('.').ToUpper();
				//
				string strFileSize = XMLQuery.GetAttribute(currentFile, StringTable.Get(-20708329));
				// int.Parse throws on a size that is missing or not an integer, and the total is
				// added up in an int.
				int iFileSize = int.Parse(strFileSize);
				totalFileSize += iFileSize;
				//
				ExtensionStat stat = new ExtensionStat(strFilename, iFileSize);
				vrCvpList.Add(stat);
			}
			// The total row is added after the loop, so it is always the last row; with no
			// children it shows 0.
			ExtensionStat statTotal = new ExtensionStat(StringTable.Get(-20708352), totalFileSize);
			vrCvpList.Add(statTotal);
			for (int i = 0; i < lstAppFiles.Count; i++)
			{
				XmlNode currApp = lstAppFiles[i];
				//
				string strFilename = XMLQuery.GetAttribute(currApp, StringTable.Get(-20645730));
				string strFileCount = XMLQuery.GetAttribute(currApp, StringTable.Get(-20708329));
				string strFolder = XMLQuery.GetAttribute(currApp, StringTable.Get(-20708233));
				string strActualSize = XMLQuery.GetAttribute(currApp, StringTable.Get(-20708254));
				// The size is parsed as a double and turned into display text, while the file
				// count stays as the raw attribute string.
				string strFileSize = FileSystemOptions.GetFileSizeDisplayText(double.Parse(strActualSize));
				//
				ModuleSummary appFiles = new ModuleSummary(strFilename, strFolder, strFileCount, strFileSize);
				vrAppFiles.Add(appFiles);
			}
			// The sequence row uses the same label as the total row above. Its count, folder and
			// size come from attributes of the root element, not from a sum over the children.
			string strSequenceName = StringTable.Get(-20708352);
			string strSequenceCount = XMLQuery.GetAttribute(xmlDoc.DocumentElement, StringTable.Get(-20708270));
			string strSequenceFolder = XMLQuery.GetAttribute(xmlDoc.DocumentElement, StringTable.Get(-20708279));
			string iFileSizeSequence = XMLQuery.GetAttribute(xmlDoc.DocumentElement, StringTable.Get(-20708187));
			string strSequenceSize = FileSystemOptions.GetFileSizeDisplayText(double.Parse(iFileSizeSequence));
			ModuleSummary appFilesSequence = new ModuleSummary(strSequenceName, strSequenceFolder, strSequenceCount, strSequenceSize);
			vrAppFiles.Add(appFilesSequence);
		}

		/// <summary>
		/// Rebuilds the validation information list: four rows taken from the linked submission,
		/// then four rows read from attributes of vrValResult. As a side effect it copies three of
		/// those attribute values onto the submission's Temp version properties.
		/// </summary>
		private void LoadValidationFiles()
		{
			vrCvpValList.Clear();
			LoadValAttribute(StringTable.Get(-20703990), vrLinkedSubmission.AppName);
			LoadValAttribute(StringTable.Get(-20703903), vrLinkedSubmission.AppFolderName);
			LoadValAttribute(StringTable.Get(-20703929), vrLinkedSubmission.SubNumber);
			LoadValAttribute(StringTable.Get(-20703809), vrLinkedSubmission.RegCode);

			//Set IchVersion, Register and STF
			vrLinkedSubmission.TempIchDtdVersion = vrValResult.GetAttributeValue(StringTable.Get(-20703828));
			vrLinkedSubmission.TempRegDtdVersion = vrValResult.GetAttributeValue(StringTable.Get(-20703841));
			vrLinkedSubmission.TempStfDtdVersion = vrValResult.GetAttributeValue(StringTable.Get(-20703862));
			//
			LoadValAttribute(StringTable.Get(-20703771),
				vrValResult.GetAttributeValue(StringTable.Get(-20703828)));
			LoadValAttribute(StringTable.Get(-20703785),
				vrValResult.GetAttributeValue(StringTable.Get(-20703841)));
			LoadValAttribute(StringTable.Get(-20703794),
				vrValResult.GetAttributeValue(StringTable.Get(-20703862)));
			// The three version attributes are read a second time for display, and one more
			// attribute follows them.
			LoadValAttribute(StringTable.Get(-20703688), vrValResult.GetAttributeValue(StringTable.Get(-20703698)));
		}

		/// <summary>
		/// The key is passed as both the first and the second LookupItem argument; AddRecordDetail
		/// passes the value first instead.
		/// </summary>
		private void LoadValAttribute(string key, string value)
		{
			vrCvpValList.Add(new LookupItem(key, key, value));
		}

		private void LoadReportAtt(string key, string value)
		{
			vrCvpReport.Add(new LookupItem(key, key, value));
		}

		/// <summary>
		/// Shows each attribute of the report's root element as a row, leaving out two attribute
		/// names that are compared with TextEquals. An empty report leaves the table empty.
		/// </summary>
		private void LoadReport(string strReport) {
			vrCvpReport.Clear();
			if (!TextOption.IsEmpty(strReport)) {
				//
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strReport);
				XmlNode xmlNode = xmlDoc.DocumentElement;
				//
				if (xmlNode.Attributes.Count > 0) {
					for (int x = 0; x < xmlNode.Attributes.Count; x++) {
						string strKey = xmlNode.Attributes[x].Name;
						if (
							TextOption.TextEquals(strKey, StringTable.Get(-20665316)) ||
							TextOption.TextEquals(strKey, StringTable.Get(-20691258))
						   ) continue;

						string strValue = xmlNode.Attributes[x].Value;
						LoadReportAtt(strKey, strValue);
					}
				}
			}
		}

		/// <summary>
		/// Builds one StepRecord per child node of the root and inserts each at index 0, which
		/// reverses the order. The entry selected is the last one in the list, which is the
		/// document's first child. Example: children A, B, C give the list C, B, A, and A is
		/// selected. Unlike LoadRecords, this method does not clear or refill the details or
		/// criteria itself.
		/// </summary>
		private void LoadValidationTOCs(string strTOC) {
			vrRecordList.Clear();
			//
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(strTOC);
			XmlNode xmlMainNode = xmlDoc.DocumentElement;
			//
			int k = 0;
			while (k < (xmlMainNode.ChildNodes.Count)) {
				XmlNode xmlNode = xmlMainNode.ChildNodes[k];
				StepRecord item = new StepRecord(xmlNode);
				vrRecordList.Insert(0, item);
				k++;
			}

			//Select first item:
			if (vrRecordList.Count > 0)
			{
				StepRecord firstItem = vrRecordList[vrRecordList.Count - 1];
				RecordGrid.SelectedItem = firstItem;
				RecordGrid.ScrollIntoView(firstItem);
			}
		}

		public void OpenNewValidationDialog()
		{
			DlgNewValidation.ShowForSubmission(vrLinkedSubmission, this);
		}

		/// <summary>
		/// Acts only when a record is selected and the options dialog returns true. The dialog's
		/// three flags are passed straight to ExportReport, and the third one decides whether a
		/// save dialog is shown.
		/// </summary>
		public void ExportRecords()
		{
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			if (record != null)
			{
				DlgValExportOptions dlgOptions = new DlgValExportOptions();
				if (dlgOptions.ShowDialog() == true)
				{
					ExportReport(record, dlgOptions.radioOptionChecked, dlgOptions.checkOptionChecked, dlgOptions.confirmedExport);
				}
			}
		}

		/// <summary>
		/// On the validation tab only the record list is fetched again, through
		/// RefreshButton_Click. On any other tab every panel is reloaded through
		/// RefreshValidationData.
		/// </summary>
		public void RefreshCurrentView()
		{
			if (MainTabs.SelectedItem.Equals(ValidationTab))
			{
				RefreshButton_Click(null, null);
			}
			else
			{
				RefreshValidationData();
			}
		}

		public void UpdateMainWindowState()
		{
			// The main window's validator actions are enabled exactly when a record is selected.
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			if (record != null)
			{
				MainWindow.Instance.SetValidatorActionsEnabled(true);
			}
			else
			{
				MainWindow.Instance.SetValidatorActionsEnabled(false);
			}
		}

		/// <summary>
		/// Parses the run records from the response. If the same records are already shown, they
		/// are updated in place and the list and selection stay as they are. Otherwise the list is
		/// rebuilt in reverse order and a record is chosen for selection. After that, details and
		/// criteria are drawn for the current selection from Data1, and the selection handler runs.
		/// </summary>
		public void LoadRecords(ResponseReader responseReader, bool bStartWatcher)
		{
			ObservableCollection<StepRecord> lstRecords = new ObservableCollection<StepRecord>();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(responseReader.Response);
			XmlNode xmlMainNode = xmlDoc.DocumentElement;
			//
			for (int i = 0; i < xmlMainNode.ChildNodes.Count; i++)
			{
				XmlNode xmlNode = xmlMainNode.ChildNodes[i];
				StepRecord item = new StepRecord(xmlNode);
				lstRecords.Add(item);
			}
			//
			bool bUpdated = UpdateExistingRecords(lstRecords, vrRecordList);
			if (!bUpdated)
			{
				// The active id is read only when the list is rebuilt. The watcher starts only if
				// bStartWatcher is true and no worker exists; every call inside this class passes
				// false.
				string strActiveId = responseReader.GetAttributeValue(StringTable.Get(-20699102));
				if (bStartWatcher)
				{
					StartVerificationWatcher(strActiveId);
				}
				// The selection is read before Clear, because removing the selected item from the
				// list also clears the grid's selection.
				StepRecord selectedRecord = (StepRecord)RecordGrid.SelectedItem;
				StepRecord recordToSelect = null;
				vrRecordList.Clear();
				string strSelectedId = null;
				if (selectedRecord != null)
				{
					strSelectedId = selectedRecord.GetStartText();
				}
				// An active id from the response takes priority over the remembered selection.
				// Example: if "r1" was selected and the response names "r2" as active, "r2" is the
				// record sought.
				if (!TextOption.IsEmpty(strActiveId))
				{
					strSelectedId = strActiveId;
				}
				//
				for (int i = 0; i < lstRecords.Count; i++)
				{
					StepRecord item = lstRecords[i];
					if (!TextOption.IsEmpty(strSelectedId))
					{
						// If several records match, the last one in document order is selected.
						if (TextOption.TextEquals(item.GetStartText(), strSelectedId))
						{
							recordToSelect = item;
						}
					}
					vrRecordList.Insert(0, item);
				}
				//
				if (vrRecordList.Count == 1)
				{
					// A list with exactly one record always selects it, even when no id matched.
					recordToSelect = vrRecordList[0];
				}
				// If nothing matched, the selection is set to null, and the handler call below
				// then disables all three buttons.
				RecordGrid.SelectedItem = recordToSelect;
				if (recordToSelect != null)
				{
					RecordGrid.ScrollIntoView(recordToSelect);
				}
			}
			//
			StepRecord currentRecord = (StepRecord)RecordGrid.SelectedItem;
			// The same steps run on the in-place path, where the selected object stays the same
			// but its values have changed.
			ShowRecordDetails(currentRecord);
			LoadCriteria(currentRecord, responseReader.Data1);
			// This is called by hand because an in-place update raises no selection event, yet the
			// buttons, the main window state and the details still need refreshing. The call also
			// re-runs LoadRecordResult for the selection, so it comes last and its details,
			// criteria and note are the ones left shown.
			RecordGrid_SelectionChanged(null, null);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Clears the details and both criteria lists. A null record gets the blank label layout;
		/// otherwise the record's values are added row by row under the same labels.
		/// </summary>
		private void ShowRecordDetails(StepRecord record)
		{
			vrRecordDetails.Clear();
			vrErrorList.Clear();
			vrErrorListFull.Clear();
			//
			if (record == null)
			{
				ClearRecordDetails();
			}
			else
			{
				AddRecordDetail(StringTable.Get(-20649900), record.Counter.ToString());
				AddRecordDetail(StringTable.Get(-20703719), record.CreatedBy);
				AddRecordDetail(StringTable.Get(-20687381), record.StartTS.ToString());
				AddRecordDetail(StringTable.Get(-20687420), record.GetLocalEndTime().ToString());
				AddRecordDetail(StringTable.Get(-20687413), record.TimeTaken);
				AddRecordDetail(StringTable.Get(-20687455), record.StatusText);
				AddRecordDetail(StringTable.Get(-20706767), record.Notes);
				AddRecordDetail(StringTable.Get(-20703732), record.GetLabel());
				AddRecordDetail(StringTable.Get(-20703622), record.GetSummary());
				//
				string strCompleted = record.GetCompletedSteps().ToString() + StringTable.Get(-20655259) + record.GetTotalSteps().ToString();
				string strFailed = record.GetFailedSteps().ToString() + StringTable.Get(-20655259) + record.GetTotalSteps().ToString();
				string strRunning = record.GetRunningSteps().ToString() + StringTable.Get(-20655259) + record.GetTotalSteps().ToString();
				AddRecordDetail(StringTable.Get(-20703658), strCompleted);
				AddRecordDetail(StringTable.Get(-20703556), strFailed);
				AddRecordDetail(StringTable.Get(-20703592), strRunning);
				//
				string strPending = record.GetPendingSteps().ToString() + StringTable.Get(-20655259) + record.GetCompletedSteps().ToString();
				string strSkipped = record.GetSkippedSteps().ToString() + StringTable.Get(-20655259) + record.GetCompletedSteps().ToString();
				AddRecordDetail(StringTable.Get(-20703516), strPending);
				AddRecordDetail(StringTable.Get(-20703533), strSkipped);
				AddRecordDetail(StringTable.Get(-20703537), record.GetStatusNote());
			}
		}

		/// <summary>
		/// Fills the details grid with labels that have empty values, so the grid keeps its rows
		/// when nothing is selected.
		/// </summary>
		private void ClearRecordDetails()
		{
			vrRecordDetails.Clear();
			AddRecordDetail(StringTable.Get(-20649900), string.Empty);
			AddRecordDetail(StringTable.Get(-20703719), string.Empty);
			AddRecordDetail(StringTable.Get(-20687381), string.Empty);
			AddRecordDetail(StringTable.Get(-20687420), string.Empty);
			AddRecordDetail(StringTable.Get(-20687413), string.Empty);
			AddRecordDetail(StringTable.Get(-20687455), string.Empty);
			AddRecordDetail(StringTable.Get(-20706767), string.Empty);
			AddRecordDetail(StringTable.Get(-20703732), string.Empty);
			AddRecordDetail(StringTable.Get(-20703622), string.Empty);
			AddRecordDetail(StringTable.Get(-20703658), string.Empty);
			AddRecordDetail(StringTable.Get(-20703556), string.Empty);
			AddRecordDetail(StringTable.Get(-20703592), string.Empty);
			AddRecordDetail(StringTable.Get(-20703516), string.Empty);
			AddRecordDetail(StringTable.Get(-20703449), string.Empty);
			AddRecordDetail(StringTable.Get(-20703460), string.Empty);
			AddRecordDetail(StringTable.Get(-20703537), string.Empty);
		}

		private void AddRecordDetail(string key, string value)
		{
			// The value is passed as the first LookupItem argument and the label as the second,
			// the reverse of LoadValAttribute and LoadReportAtt.
			vrRecordDetails.Add(new LookupItem(value, key, value));
		}

		/// <summary>
		/// Changes at most one row: the first row whose Key equals a fixed label and whose
		/// lower-cased text contains a fixed substring. That row gets a separator and the note
		/// appended to its text. If no row matches, the note is not shown.
		/// </summary>
		private void AppendDetailNote(string strNote)
		{
			for (int i = 0; i < vrRecordDetails.Count; i++)
			{
				LookupItem item = vrRecordDetails[i];
				if (TextOption.TextEquals(item.Key, StringTable.Get(-20646503)))
				{
					if (item.GetText().ToLower().Contains(StringTable.Get(-20706999)))
					{
						item.Text = item.GetText() + StringTable.Get(-20651099) + strNote;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Fetches the full result of one record. Archived records go through a local
		/// SpecialValidatorCtr in a RequestReader round trip, and local failures are shown with
		/// ShowResponseError. Other records are sent through ServiceRequestHandler. On success the
		/// first child of the Response becomes a fresh StepRecord. Only if its start text matches
		/// the requested record is it copied into the existing object, after which the details and
		/// criteria are redrawn from Data1.
		/// </summary>
		private void LoadRecordResult(StepRecord record)
		{
			if (record == null) return;
			//
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703477));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			ResponseReader responseReader = null;
			// The record's own archived flag decides between local and service handling; the
			// refresh paths decide with the submission's IsLocalExternalSubmission instead.
			if (record.GetIsArchived())
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.GetValidationResultLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
				if (!responseReader.IsSuccess)
				{
					ServiceRequestHandler handler = new ServiceRequestHandler();
					handler.ShowResponseError(responseReader);
				}
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(responseReader.Response);
				XmlNode xmlNode = xmlDoc.DocumentElement.ChildNodes[0];
				StepRecord updatedRecord = new StepRecord(xmlNode);
				// A result whose id differs from the requested record is dropped, so the grid row
				// is never overwritten with another record's values.
				if (TextOption.TextEquals(updatedRecord.GetStartText(), record.GetStartText()))
				{
					record.CopyFrom(updatedRecord);
					ShowRecordDetails(record);
					LoadCriteria(record, responseReader.Data1);
				}
			}
			// Both cursors are reset only here at the end, after the request and the redraw.
			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
		}

		/// <summary>
		/// Fetches the whole validation data for the current selection and, on success, reloads
		/// every panel. Here the Response feeds LoadRecords, Data1 feeds LoadAttributes and Data2
		/// feeds LoadReport.
		/// </summary>
		private void RefreshValidationData()
		{
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20699084));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			// FolderPathApplication is sent under two keys.
			request.AddItem(FldHdr.FLD_PATH, vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20677649), vrLinkedSubmission.IsLocalExternalSubmission.ToString());
			if (record == null)
			{
				// With no record selected, the record key is sent with an empty value.
				request.AddItem(StringTable.Get(-20703392), string.Empty);
			}
			else
			{
				request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			}
			ResponseReader responseReader = null;
			if (vrLinkedSubmission.IsLocalExternalSubmission)
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.RefreshValTOCDataLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
				if (!responseReader.IsSuccess)
				{
					ServiceRequestHandler handler = new ServiceRequestHandler();
					handler.ShowResponseError(responseReader);
				}
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				// vrValResult is replaced before LoadValidationFiles runs, because that method
				// reads the attributes from it.
				vrValResult = responseReader;
				LoadValidationFiles();
				LoadAttributes(responseReader.Data1);
				LoadReport(responseReader.Data2);
				LoadRecords(responseReader, false);
			}
			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
		}

		/// <summary>
		/// Starts a completion watcher only if none exists. While one is running, further calls are
		/// ignored, including the id they pass. The field is cleared in RunWorkerCompleted, which
		/// allows the next watcher. Only index 0 of the argument array is read by DoWork.
		/// </summary>
		private void StartVerificationWatcher(string strRecordId)
		{
			if (vrWorkerValidation == null)
			{
				vrWorkerValidation = new BackgroundWorker();
				vrWorkerValidation.WorkerReportsProgress = true;
				vrWorkerValidation.WorkerSupportsCancellation = true;
				vrWorkerValidation.DoWork += new DoWorkEventHandler(VerificationWorker_DoWork);
				vrWorkerValidation.ProgressChanged += new ProgressChangedEventHandler(VerificationWorker_ProgressChanged);
				vrWorkerValidation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(VerificationWorker_RunWorkerCompleted);
				object[] arguments = new object[2];
				arguments[0] = strRecordId;
				arguments[1] = string.Empty;
				vrWorkerValidation.RunWorkerAsync(arguments);
			}
		}

		/// <summary>
		/// Returns true only when both lists have the same count and every new key is found among
		/// the current keys. Keys are start texts, lower-cased and trimmed, so " A" and "a" match.
		/// A duplicate key among the current records makes Dictionary.Add throw. Duplicates among
		/// the new records can still pass: current {a, b} and new {a, a} return true, update a
		/// twice and leave b unchanged.
		/// </summary>
		private bool UpdateExistingRecords(ObservableCollection<StepRecord> newRecords, ObservableCollection<StepRecord> currentRecords)
		{
			if (newRecords.Count != currentRecords.Count)
			{
				return false;
			}
			//
			Dictionary<string, StepRecord> dictRecords = new Dictionary<string, StepRecord>();
			for (int i = 0; i < currentRecords.Count; i++)
			{
				string strKey = currentRecords[i].GetStartText().ToLower().Trim();
				dictRecords.Add(strKey, currentRecords[i]);
			}
			for (int i = 0; i < newRecords.Count; i++)
			{
				string strKey = newRecords[i].GetStartText().ToLower().Trim();
				if (!dictRecords.ContainsKey(strKey))
				{
					return false;
				}
			}
			// Copying starts only after every key has been checked, so a mismatch returns false
			// without changing any record.
			for (int i = 0; i < newRecords.Count; i++)
			{
				StepRecord newRecord = newRecords[i];
				string strKey = newRecord.GetStartText().ToLower().Trim();
				dictRecords[strKey].CopyFrom(newRecord);
			}
			return true;
		}

		/// <summary>
		/// Sends a stop request for the record, handled locally when the record is archived. On
		/// success any general warning is shown and the record list is reloaded from the response.
		/// Only this control's cursor is set to busy, not the main window's.
		/// </summary>
		private void StopVerification(StepRecord record)
		{
			this.Cursor = Cursors.AppStarting;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20699014));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			// The key that the refresh requests fill with IsLocalExternalSubmission carries the
			// record's archived flag here.
			request.AddItem(StringTable.Get(-20677649), record.GetIsArchived().ToString());
			request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			ResponseReader responseReader = null;
			if (record.GetIsArchived())
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.StopVerificationLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
				if (!responseReader.IsSuccess)
				{
					ServiceRequestHandler handler = new ServiceRequestHandler();
					handler.ShowResponseError(responseReader);
				}
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				if (responseReader.ContainsGeneralWarning)
				{
					MessageDialog.ShowWarning(responseReader.WarningMessage);
				}
				LoadRecords(responseReader, false);
			}
			this.Cursor = null;
		}

		/// <summary>
		/// Works like StopVerification but with its own action and local method. On success the
		/// record list is reloaded from the response, so the deleted record disappears when the set
		/// no longer matches.
		/// </summary>
		private void DeleteRecord(StepRecord record)
		{
			this.Cursor = Cursors.AppStarting;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20699049));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20677649), record.GetIsArchived().ToString());
			request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			ResponseReader responseReader = null;
			if (record.GetIsArchived())
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.DeleteVerificationRecordLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
				if (!responseReader.IsSuccess)
				{
					ServiceRequestHandler handler = new ServiceRequestHandler();
					handler.ShowResponseError(responseReader);
				}
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				if (responseReader.ContainsGeneralWarning)
				{
					MessageDialog.ShowWarning(responseReader.WarningMessage);
				}
				LoadRecords(responseReader, false);
			}
			this.Cursor = null;
		}

		/// <summary>
		/// Fetches the record's full result with the same action as LoadRecordResult. It merges the
		/// record's attributes and submission data into the report XML and writes the result with
		/// ValidationReportWriter. On the local path a failed response is not shown, and the method
		/// only resets the cursors.
		/// </summary>
		private void ExportReport(StepRecord record, bool bRadioOption, bool bCheckOption, bool bAskForPath)
		{
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703477));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			ResponseReader responseReader = null;
			if (record.GetIsArchived())
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.GetValidationResultLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				XmlDocument xmlReport = new XmlDocument();
				xmlReport.XmlResolver = null;
				xmlReport.LoadXml(responseReader.Data1);
				XmlDocument xmlResult = new XmlDocument();
				xmlResult.XmlResolver = null;
				xmlResult.LoadXml(responseReader.Response);
				XmlNode xmlRecordNode = xmlResult.DocumentElement.FirstChild;
				for (int i = 0; i < xmlRecordNode.Attributes.Count; i++)
				{
					string strName = xmlRecordNode.Attributes[i].Name;
					string strValue = xmlRecordNode.Attributes[i].Value;
					// SetAttribute overwrites a report attribute that has the same name, so the
					// record's values replace the report's.
					xmlReport.DocumentElement.SetAttribute(strName, strValue);
				}
				xmlReport.DocumentElement.SetAttribute(StringTable.Get(-20686806), vrLinkedSubmission.AppFolderName);
				xmlReport.DocumentElement.SetAttribute(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
				xmlReport.DocumentElement.SetAttribute(StringTable.Get(-20699058), vrLinkedSubmission.FolderPathSequence);
				//
				int iTotal = TextOption.GetIntFromText(XMLQuery.GetAttribute(xmlReport.DocumentElement, StringTable.Get(-20707191)));
				int iFirst = TextOption.GetIntFromText(XMLQuery.GetAttribute(xmlReport.DocumentElement, StringTable.Get(-20707097)));
				int iSecond = TextOption.GetIntFromText(XMLQuery.GetAttribute(xmlReport.DocumentElement, StringTable.Get(-20707112)));
				// The remaining count is derived from three parsed attributes. Example: a total of
				// 20 with 12 and 5 gives 3.
				int iRemaining = iTotal - iFirst - iSecond;
				xmlReport.DocumentElement.SetAttribute(StringTable.Get(-20698945), iRemaining.ToString());
				// The export time uses DateTime.Now formatted with the current culture.
				xmlReport.DocumentElement.SetAttribute(StringTable.Get(-20698985), DateTime.Now.ToString());
				//
				StepRecord exportRecord = new StepRecord(xmlResult.DocumentElement.FirstChild);
				System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
				saveDialog.Title = StringTable.Get(-20699002);
				UserSettings settings = new UserSettings();
				string strLastPath = settings.GetSetting(settings.LastReportPath);
				// The suggested file name joins the record's end text, a separator, the duration
				// text and a suffix, then lower-cases and trims the whole name.
				string strFileName = exportRecord.GetEndText() + StringTable.Get(-20654539) + exportRecord.GetDurationText() + StringTable.Get(-20698908);
				strFileName = strFileName.ToLower().Trim();
				if (!TextOption.IsEmpty(strLastPath))
				{
					// The save dialog opens in the folder of the last report path, when one has
					// been stored.
					saveDialog.InitialDirectory = PathOptions.GetFolderPath(strLastPath);
				}
				//
				if (bAskForPath)
				{
					// This path writes, remembers and opens the file only when the user confirms
					// the save dialog; cancelling writes nothing.
					saveDialog.FileName = strFileName;
					saveDialog.Filter = StringTable.Get(-20698904);
					if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string strPath = saveDialog.FileName;
						ValidationReportWriter writer = new ValidationReportWriter(exportRecord, bRadioOption, bCheckOption);
						writer.FilterAndTransform(strPath, xmlReport);
						settings.SetSetting(settings.LastReportPath, strPath);
						Process.Start(strPath);
					}
				}
				else
				{
					// Without the dialog, the report goes to a fixed folder under the local
					// application data folder, with a name built from the submission's folder name
					// and number. Any earlier file with that name is deleted first.
					string strLocalData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					string strFolder = PathOptions.Combine(strLocalData, GlobalConstants.appShortFolder, StringTable.Get(-20698935));
					FileSystemOptions.CreateFolder(strFolder);
					string strPath = PathOptions.Combine(strFolder, StringTable.Get(-20698820) + vrLinkedSubmission.AppFolderName + StringTable.Get(-20654539) + vrLinkedSubmission.SubNumber + StringTable.Get(-20698908));
					// Exceptions from the existence check or the delete are swallowed, and the
					// write below is attempted anyway.
					try
					{
						if (FileSystemOptions.VerifyFileExists(strPath))
						{
							FileSystemOptions.DeleteFile(strPath);
						}
					}
					catch
					{
					}
					ValidationReportWriter writer = new ValidationReportWriter(exportRecord, bRadioOption, bCheckOption);
					writer.FilterAndTransform(strPath, xmlReport);
					// The fixed path is also stored as the last report path, so the next save
					// dialog starts in that folder.
					settings.SetSetting(settings.LastReportPath, strPath);
					Process.Start(strPath);
				}
			}
			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
		}

		/// <summary>
		/// Clears both criteria lists first, so every early return leaves the criteria grid empty.
		/// Nothing is loaded when the record is null, the data is empty, or the data's id attribute
		/// does not match the record's start text.
		/// </summary>
		private void LoadCriteria(StepRecord record, string strData)
		{
			ObservableCollection<MdCriteriaRecord> lstCriteria = new ObservableCollection<MdCriteriaRecord>();
			vrErrorList.Clear();
			vrErrorListFull.Clear();
			if (record == null) return;
			if (TextOption.IsEmpty(strData)) return;
			//
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(strData);
			XmlNode xmlMainNode = xmlDoc.DocumentElement;
			string strRecordId = XMLQuery.GetAttribute(xmlMainNode, StringTable.Get(-20686556));
			if (!TextOption.TextEquals(strRecordId, record.GetStartText())) return;
			//
			string strNote = XMLQuery.GetAttribute(xmlMainNode, StringTable.Get(-20698861));
			// A note that is not blank is appended to the details row chosen by AppendDetailNote.
			if (strNote.Trim().Length > 0)
			{
				AppendDetailNote(strNote);
			}
			//
			int iNum = 1;
			for (int i = 0; i < xmlMainNode.ChildNodes.Count; i++)
			{
				XmlNode xmlGroup = xmlMainNode.ChildNodes[i];
				for (int j = 0; j < xmlGroup.ChildNodes.Count; j++)
				{
					XmlNode xmlNode = xmlGroup.ChildNodes[j];
					MdCriteriaRecord item = new MdCriteriaRecord(xmlNode);
					item.Num = iNum;
					iNum++;
					lstCriteria.Add(item);
				}
			}
			// vrErrorListFull is passed as the sorter's second argument, and FilterCriteria reads
			// only vrErrorListFull, so criteria reach the grid only through it.
			CriteriaSorter.SortCriteriaRecords(lstCriteria, vrErrorListFull);
			FilterCriteria();
		}

		/// <summary>
		/// Does nothing while vrErrorList is still null, which is before LoadSubmission has run.
		/// Items are kept by checking Failed, Passed and Pending in that order. If none of these is
		/// checked, every item is shown.
		/// </summary>
		private void FilterCriteria()
		{
			if (vrErrorList == null) return;
			//
			vrErrorList.Clear();
			int iNum = 1;
			for (int i = 0; i < vrErrorListFull.Count; i++)
			{
				MdCriteriaRecord item = vrErrorListFull[i];
				bool bShow = false;
				if (FailedRadio.IsChecked == true)
				{
					if (item.IsFailure()) bShow = true;
				}
				else if (PassedRadio.IsChecked == true)
				{
					if (item.IsPassed()) bShow = true;
				}
				else if (PendingRadio.IsChecked == true)
				{
					if (item.IsPending()) bShow = true;
				}
				else
				{
					bShow = true;
				}
				//
				if (bShow)
				{
					// Num is rewritten on the shared objects, so the numbers set in LoadCriteria
					// are replaced. Example: 5 items with failures at positions 2 and 4 are shown
					// under Failed as 1 and 2.
					item.Num = iNum;
					iNum++;
					vrErrorList.Add(item);
				}
			}
		}

		/// <summary>
		/// Handles four categories. The first highlights the destination in the viewer workspace.
		/// The second launches a file whose path is relative to the application folder. The third
		/// opens a folder path as given. The fourth switches MainTabs to index 1. Any other
		/// category does nothing.
		/// </summary>
		private void NavigateToCriteria(string text, string category, string destination)
		{
			if (TextOption.TextEquals(category, StringTable.Get(-20661615)))
			{
				UCtrViewerWorkspace viewer = MainWindow.Instance.FindViewerWorkspace();
				if (viewer != null)
				{
					MainWindow.Instance.SelectTab(viewer.Parent);
					viewer.HighlightTreeNodeItem(1, destination);
				}
				else
				{
					MessageDialog.ShowInformation(StringTable.Get(-20698769));
				}
			}
			else if (TextOption.TextEquals(category, StringTable.Get(-20683657)))
			{
				string strFile = PathOptions.Combine(vrLinkedSubmission.FolderPathApplication, destination);
				if (FileSystemOptions.VerifyFileExists(strFile))
				{
					DocumentLauncher.LaunchFile(strFile, null);
				}
				else
				{
					MessageDialog.ShowInformation(StringTable.Get(-20698709) + strFile);
				}
			}
			else if (TextOption.TextEquals(category, StringTable.Get(-20683705)))
			{
				string strFolder = destination;
				if (FileSystemOptions.VerifyFolderExists(strFolder))
				{
					Process.Start(strFolder);
				}
				else
				{
					MessageDialog.ShowInformation(StringTable.Get(-20698626) + strFolder);
				}
			}
			else if (TextOption.TextEquals(category, StringTable.Get(-20682679)))
			{
				MainTabs.SelectedIndex = 1;
			}
		}

		#endregion Private Methods

		#region Triggers

		#region Unmanaged

		/// <summary>
		/// Function that is called when a row is double clicked for seeing the current item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RecordGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only a double click with the left button reopens the record; single clicks are left
			// to the grid's selection.
			if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
			{
				OpenSelectedRecord(null, null);
			}
		}

		/// <summary>
		/// Reloads the selected record's details and result without changing the button states.
		/// With no selection it only shows the blank details.
		/// </summary>
		private void OpenSelectedRecord(object sender, RoutedEventArgs e)
		{
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			ShowRecordDetails(record);
			vrErrorList.Clear();
			vrErrorListFull.Clear();
			LoadRecordResult(record);
		}

		/// <summary>
		/// This function is called when the selected row is changed in the data bridge
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RecordGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// LoadRecords also calls this handler directly with null arguments, so it must not use
			// sender or e. Buttons with no selection: all three off. Complete or started record:
			// Stop off, Delete and Export on. Any other record: Stop and Export on, Delete off.
			UpdateMainWindowState();
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			if (record == null)
			{
				StopButton.IsEnabled = false;
				DeleteButton.IsEnabled = false;
				ExportButton.IsEnabled = false;
			}
			else if (record.GetIsComplete() || record.GetIsStarted())
			{
				StopButton.IsEnabled = false;
				DeleteButton.IsEnabled = true;
				ExportButton.IsEnabled = true;
			}
			else
			{
				StopButton.IsEnabled = true;
				DeleteButton.IsEnabled = false;
				ExportButton.IsEnabled = true;
			}
			vrErrorList.Clear();
			vrErrorListFull.Clear();
			ShowRecordDetails(record);
			// Every selection change makes a fetch through LoadRecordResult.
			LoadRecordResult(record);
		}

		private void StopButton_Click(object sender, RoutedEventArgs e)
		{
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			if (record != null)
			{
				// The stop request is sent only after the user confirms.
				if (MessageDialog.ConfirmYesNo(StringTable.Get(-20703420)))
				{
					StopVerification(record);
				}
			}
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			if (record != null)
			{
				// The delete request is sent only after the user confirms.
				if (MessageDialog.ConfirmYesNo(StringTable.Get(-20703331)))
				{
					DeleteRecord(record);
				}
			}
		}

		private void NewButton_Click(object sender, RoutedEventArgs e)
		{
			OpenNewValidationDialog();
		}

		private void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			ExportRecords();
		}

		/// <summary>
		/// Fetches the record list for the current selection, handled locally for local external
		/// submissions, and on success reloads it through LoadRecords. RefreshCurrentView and the
		/// watcher's progress handler call it with null arguments, which this method never reads.
		/// </summary>
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;
			StepRecord record = (StepRecord)RecordGrid.SelectedItem;
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703266));
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20677649), vrLinkedSubmission.IsLocalExternalSubmission.ToString());
			if (record == null)
			{
				request.AddItem(StringTable.Get(-20703392), string.Empty);
			}
			else
			{
				request.AddItem(StringTable.Get(-20703392), record.GetStartText());
			}
			ResponseReader responseReader = null;
			if (vrLinkedSubmission.IsLocalExternalSubmission)
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.RefreshDataLocal(requestReader);
				responseReader = new ResponseReader(requestReader.Response.GetResponseXML());
				if (!responseReader.IsSuccess)
				{
					ServiceRequestHandler handler = new ServiceRequestHandler();
					handler.ShowResponseError(responseReader);
				}
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				responseReader = handler.SendRequest(request, true);
			}
			//
			if (responseReader.IsSuccess)
			{
				LoadRecords(responseReader, false);
			}
			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
		}

		/// <summary>
		/// Runs on a worker thread. It reads vrLinkedSubmission and assigns the shared vrValResult
		/// from that thread. It sends one completion request, not a polling loop. ReportProgress is
		/// raised only on success, and BackgroundWorker delivers it on the thread that called
		/// RunWorkerAsync.
		/// </summary>
		private void VerificationWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			object[] arguments = (object[])e.Argument;
			string strRecordId = (string)arguments[0];
			RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20699131));
			request.AddItem(StringTable.Get(-20690965), strRecordId);
			request.AddItem(StringTable.Get(-20645538), vrLinkedSubmission.AppID);
			request.AddItem(StringTable.Get(-20662676), vrLinkedSubmission.SubNumber);
			request.AddItem(StringTable.Get(-20686797), vrLinkedSubmission.FolderPathRepository);
			request.AddItem(StringTable.Get(-20686806), vrLinkedSubmission.FolderPathApplication);
			// FolderPathApplication is sent under two keys here.
			request.AddItem(StringTable.Get(-20686821), vrLinkedSubmission.FolderPathApplication);
			request.AddItem(StringTable.Get(-20686735), vrLinkedSubmission.FolderPathSequence);
			if (vrLinkedSubmission.IsLocalExternalSubmission)
			{
				RequestReader requestReader = new RequestReader(request.GetRequestXML());
				SpecialValidatorCtr validatorCtr = new SpecialValidatorCtr();
				validatorCtr.VerifyValidationCompletedLocal(requestReader);
				vrValResult = new ResponseReader(requestReader.Response.GetResponseXML());
			}
			else
			{
				ServiceRequestHandler handler = new ServiceRequestHandler();
				// Passes false to SendRequest, where the calls made from the user interface pass
				// true.
				vrValResult = handler.SendRequest(request, false);
			}
			//
			if (vrValResult.IsSuccess)
			{
				vrWorkerValidation.ReportProgress(100);
			}
		}

		private void VerificationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// DoWork reports only 100, so each report triggers a record list refresh.
			if (e.ProgressPercentage == 100)
			{
				RefreshButton_Click(null, null);
			}
		}

		private void VerificationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs whether DoWork succeeded, failed or threw, so the next StartVerificationWatcher
			// call can start a new worker.
			vrWorkerValidation = null;
		}

		private void AllRadio_Checked(object sender, RoutedEventArgs e)
		{
			// Each radio handler only re-filters; FilterCriteria reads which radio is checked
			// itself.
			FilterCriteria();
		}

		private void PassedRadio_Checked(object sender, RoutedEventArgs e)
		{
			FilterCriteria();
		}

		private void FailedRadio_Checked(object sender, RoutedEventArgs e)
		{
			FilterCriteria();
		}

		private void PendingRadio_Checked(object sender, RoutedEventArgs e)
		{
			FilterCriteria();
		}

		private void CriteriaDetailButton_Click(object sender, RoutedEventArgs e)
		{
			Button button = (Button)sender;
			// The button's DataContext is the Infragistics DataRecord of its row, and the record's
			// DataItem is that row's MdCriteriaRecord.
			MdCriteriaRecord detail = (MdCriteriaRecord)((Infragistics.Windows.DataPresenter.DataRecord)button.DataContext).DataItem;
			string strCategory = detail.Category;
			// An empty category and two specific categories only show an information message;
			// every other category is passed to NavigateToCriteria.
			if (TextOption.TextEquals(strCategory, StringTable.Get(-20683762)) ||
				TextOption.IsEmpty(strCategory) ||
				TextOption.TextEquals(strCategory, StringTable.Get(-20683610)))
			{
				MessageDialog.ShowInformation(StringTable.Get(-20698865));
			}
			else
			{
				NavigateToCriteria(detail.Text, strCategory, detail.Destionation);
			}
		}

		/// <summary>
		/// Function to determine the text value in Error List.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="category"></param>
		/// <param name="destination"></param>
		/// <param name="lineNumber"></param>
		/// <returns></returns>
		private int DetermineErrorListContents(string text, out string category,
		                                       out string destination, out string lineNumber)
		{
			// Looks for three line-number markers in turn and keeps the first one found. It then
			// looks separately for a category marker and a destination marker. The return code
			// reports the most specific field found, with destination first. Example: text with
			// both a category marker and a destination marker returns 1, and both out values are
			// set.
			int iReturn = 0;	//Enum: 1-Destination, 2-Category, 3-Line number, 0-Not Found
			category = null;
			destination = null;
			lineNumber = null;
			//
			text = text.Trim();
			// Matching runs on the lower-cased copy while values are cut from the original, so
			// extracted values keep their casing. A marker containing upper-case letters can never
			// match.
			string strTextOriginal = text;
			text = text.ToLower();
			//
			bool bVal = false;
			string val = null;
			//
			bVal = DetermineText(strTextOriginal, text, StringTable.Get(-20698688), out val);
			if (bVal) {
				lineNumber = val;
			} else {
				bVal = DetermineText(strTextOriginal, text, StringTable.Get(-20698572), out val);
				if (bVal) {
					lineNumber = val;
				} else {
					bVal = DetermineText(strTextOriginal, text, StringTable.Get(-20698567), out val);
					if (bVal) {
						lineNumber = val;
					}
				}
			}
			bVal = DetermineText(strTextOriginal, text, StringTable.Get(-20698578), out val);
			if (bVal) {
				category = val;
			}
			bVal = DetermineText(strTextOriginal, text, StringTable.Get(-20698606), out val);
			if (bVal) {
				destination = val;
			}
			//
			if (destination != null && destination.Trim().Length > 0) {
				// A marker found with only blanks after it gives an empty value, which counts as
				// not found. Example: text whose only marker is a category marker at the very end
				// returns 0.
				iReturn = 1;		//Enum: 1-Destination, 2-Category, 3-Line number, 0-Not Found
			} else if (category != null && category.Trim().Length > 0) {
				iReturn = 2;		//Enum: 1-Destination, 2-Category, 3-Line number, 0-Not Found
			} else if (lineNumber != null && lineNumber.Trim().Length > 0) {
				iReturn = 3;		//Enum: 1-Destination, 2-Category, 3-Line number, 0-Not Found
			}
			//
			return iReturn;
		}

		/// <summary>
		/// Finds the first occurrence of find in the lower-cased text and takes the rest of the
		/// original text from the same index. The rest is trimmed and then cut at a terminator.
		/// Finds that contain a certain marker try three terminators, others try two. The first
		/// terminator present wins, even if a later candidate occurs earlier. Example: if the
		/// chosen terminator sits at index 3, only the first three characters are kept.
		/// </summary>
		private bool DetermineText(string orig, string text, string find, out string val) {
			bool bReturn = false;
			val = null;
			//
			if (text.Contains(find))
			{
				int iIndex = text.IndexOf(find);
				// The index from the lower-cased copy is applied to the original, which relies on
				// both strings having the same length.
				string strRemaining = orig.Substring(iIndex + find.Length);
				strRemaining = strRemaining.Trim();
				//
				if (find.Contains(StringTable.Get(-20683657)))
				{
					int iIndexE = strRemaining.IndexOf(StringTable.Get(-20706315));
					if (iIndexE < 0) iIndexE = strRemaining.IndexOf(StringTable.Get(-20687863));
					if (iIndexE < 0) iIndexE = strRemaining.IndexOf(StringTable.Get(-20654643));
					// The cut happens only when the index is above 0, so a terminator at position
					// 0 leaves the whole remainder in place.
					if (iIndexE > 0) {
						strRemaining = strRemaining.Substring(0, iIndexE);
					}
				}
				else
				{
					int iIndexE = strRemaining.IndexOf(StringTable.Get(-20654643));
					if (iIndexE < 0) iIndexE = strRemaining.IndexOf(StringTable.Get(-20651099));
					if (iIndexE > 0) {
						strRemaining = strRemaining.Substring(0, iIndexE);
					}
				}
				//
				bReturn = true;
				val = strRemaining.Trim();
			}
			//
			return bReturn;
		}

		#endregion Unmanaged

		#endregion Triggers
	}

	#endregion Designer
}
