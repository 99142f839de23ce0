/*
 * Implements the third step of a new-sequence wizard: it shows a form prefilled from the shared
 * SequenceHost, checks the entries, and sends one flat key/value request that saves the whole
 * sequence. The constructor fills three lookup combo boxes from the applicant sub-type XML
 * configuration. On save, prepareRequest gathers fields from the step-one dialog, from this form
 * (through EvaluateData) and from the host's item collections. A successful response refreshes the
 * sequence manager, and closing is routed through the host, which may refuse it.
 */
using Prototype.Business.Model.AU30;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgNewSequenceStep3AU30.xaml
	/// </summary>
	public sealed partial class DlgNewSequenceStep3AU30 : Window
	{
		public bool IsConfirmed = false;

		/// <summary>
		/// Shared wizard state that links this step to the earlier dialogs and to the item
		/// collections gathered before this step.
		/// </summary>
		internal SequenceHost Context = null;
		CurstomDateTimeConverter dtConverter = null;

		/// <summary>
		/// PopulateData runs after InitializeComponent because it writes to the named controls,
		/// which exist only once the XAML is loaded.
		/// </summary>
		public DlgNewSequenceStep3AU30(SequenceHost enclosingClass)
		{
			InitializeComponent();

			this.Owner = MainWindow.Instance;
			this.ResizeMode = ResizeMode.NoResize;

			this.Context = enclosingClass;

			dtConverter = (CurstomDateTimeConverter)this.Resources["dtConverter"];

			this.PopulateData();
		}

		/// <summary>
		/// Turns each child of the given node into a LookupItem, with its sampleName attribute as
		/// display text and its id attribute as key, in document order. A null node gives an empty
		/// list, so a missing section shows an empty combo box rather than failing here.
		/// </summary>
		ObservableCollection<LookupItem> GetXMLAppSubTypeLookup(XmlNode appTypes)
		{
			ObservableCollection<LookupItem> thirtyDataList = new ObservableCollection<LookupItem>();

			if (appTypes != null)
			{
				for (int counter = 0; counter < appTypes.ChildNodes.Count; counter++)
				{
					// Get the data from the DOM
					XmlNode item = appTypes.ChildNodes[counter];
					LookupItem newData = new LookupItem();
					newData.Text = XMLQuery.GetAttribute(item, "sampleName");
					newData.Key = XMLQuery.GetAttribute(item, "id");
					thirtyDataList.Add(newData);
				}
			}

			return thirtyDataList;
		}

		private void PopulateData()
		{
			this.ReferenceTextBox.IsEnabled = false;
			// The reference is copied from the step-one sequence number box and locked, so it
			// always matches the BulkBatchTestNumber that prepareRequest sends.
			this.ReferenceTextBox.Text = Context.SequenceDialog.SequenceNumberBox.Text.Trim();
			this.CodeTextBox.Text = Context.Summary ?? string.Empty;
			this.NameTextBox.Text = Context.Tag ?? string.Empty;

			// Get the Look up for the Applicant Sub Type
			XmlDocument xmlDoc = ConfigUtil.GetAppSubTypeLookupXML();
			// Looks up the Item whose label attribute equals the host's Key, then the
			// list_compound_type Item under it; the Result, BackUp and Collection sections below
			// that feed the three combo boxes.
			XmlNode appComprimeType = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, "Item", ApplicationConfig.XmlOrScreenDataColumnLabelAtt, Context.Key);
			appComprimeType = XMLQuery.GetSingleChildWithAttribute(appComprimeType, "Item", ApplicationConfig.XmlOrScreenDataColumnLabelAtt, "list_compound_type");

            XmlNode xres = XMLQuery.GetSingleChild(appComprimeType, "Result");
			XmlNode xback = XMLQuery.GetSingleChild(appComprimeType, "BackUp");
            XmlNode xcoll = XMLQuery.GetSingleChild(appComprimeType, "Collection");

            // Result entries go to TypeComboBox, BackUp entries to SubTypeComboBox and Collection
            // entries to CategoryComboBox; EvaluateData reads the keys back from the same boxes.
            ObservableCollection<LookupItem> backupTypes = GetXMLAppSubTypeLookup(xres);
            ObservableCollection<LookupItem> resampleTypes = GetXMLAppSubTypeLookup(xback);
            ObservableCollection<LookupItem> collectionDepot = GetXMLAppSubTypeLookup(xcoll);

			// Populate the combo boxes
            this.TypeComboBox.ItemsSource = backupTypes;
			this.TypeComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            this.SubTypeComboBox.ItemsSource = resampleTypes;
			this.SubTypeComboBox.DisplayMemberPath = StringTable.aip(-20673877);
            this.CategoryComboBox.ItemsSource = collectionDepot;
			this.CategoryComboBox.DisplayMemberPath = StringTable.aip(-20673877);
		}

		void CancelCloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		void EditBatchAdvBack_Click(object sender, RoutedEventArgs e)
		{
			// The window is hidden, not closed, so the closing handler does not run and the
			// entered values stay intact; ShowDialog blocks until step two is dismissed.
			this.Hide();
			Context.SequenceStep2Dialog.ShowDialog();
		}

		/// <summary>
		/// Closing goes ahead only if the host's EnsureLoaded returns true; otherwise it is
		/// cancelled. When it goes ahead, the host's step reference is cleared and the host closes
		/// its other dialogs.
		/// </summary>
		void DialogNSStepThree_OnClosing(object sender, CancelEventArgs e)
		{
			bool backValue = Context.EnsureLoaded();

			if (!backValue)
				e.Cancel = true;
			else
			{
				Context.StepDialog = null;
				Context.CloseDialogs();
			}
		}

		/// <summary>
		/// Adds this form's values to the request. It relies on Validated having run first, because
		/// it reads the combo box selections and the collection date without checking them.
		/// </summary>
		private void EvaluateData(RequestGenerator requestG)
		{
			requestG.AddItem(ApplicationConfig.AppRefNoKey, this.CodeTextBox.Text.Trim());
			requestG.AddItem(ApplicationConfig.AppPatientNoKey, this.NameTextBox.Text.Trim());
			requestG.AddItem(ApplicationConfig.AppScreeningNo, this.ReferenceTextBox.Text.Trim());
			requestG.AddItem(ApplicationConfig.AppClinicalDetails, this.NoteTextBox.Text.Trim());

			// Details To Be Saved
			LookupItem item = (LookupItem)TypeComboBox.SelectedItem; // backupTypes
			LookupItem item1 = (LookupItem)SubTypeComboBox.SelectedItem; // resampleTypes
			LookupItem item2 = (LookupItem)CategoryComboBox.SelectedItem; // collectionDepot

			requestG.AddItem(ApplicationConfig.AppResult, item.Key);
			requestG.AddItem(ApplicationConfig.AppBackupType, item1.Key);
			requestG.AddItem(ApplicationConfig.AppCollDepotType, item2.Key);

			requestG.AddItem(ApplicationConfig.AppSendDate, this.FirstValueTextBox.Text.Trim());
			requestG.AddItem(ApplicationConfig.AppReceiptDate, this.SecondValueTextBox.Text.Trim());
			requestG.AddItem(ApplicationConfig.AppAuthorisationDate, this.ThirdValueTextBox.Text.Trim());
			// The collection date is sent as zero-padded day/month/four-digit year, for example
			// "05/03/" followed by the year.
			requestG.AddItem(ApplicationConfig.AppCollDate, this.StartDatePicker.SelectedDate.Value.ToString("dd/MM/yyyy"));
		}

		/// <summary>
		/// Builds the save request in a fixed order: host and step-one essentials, then this form's
		/// fields, then the checked sample sources, and then five indexed groups taken from the
		/// host's item collections.
		/// </summary>
		private RequestGenerator prepareRequest()
        {
            // Build a Request Generator
            RequestGenerator requestG = new RequestGenerator(PrototypeModules.TDV_APPSTOCK, PrototypeAction.TDV_EMAIL, ApplicationConfig.AppInitBulkBatch);
            // Default Essentials required for the Action
            requestG.AddItem(ApplicationConfig.AppLocation, Context.Identifier);
            requestG.AddItem(ApplicationConfig.AppSubType, Context.Key);
            requestG.AddItem(ApplicationConfig.BulkBatchTestNumber, Context.SequenceDialog.SequenceNumberBox.Text.Trim());
            requestG.AddItem(ApplicationConfig.BulkBatchTestRC, Context.SequenceDialog.SectionCombo.SelectedItem.ToString());
            requestG.AddItem(ApplicationConfig.BulkBatchTestYear, Context.SequenceDialog.ParentCombo.SelectedItem.ToString());
            requestG.AddItem(ApplicationConfig.BulkBatchTestWeek, Context.SequenceDialog.ModuleCombo.SelectedItem.ToString());

			this.EvaluateData(requestG);

            // Get samples
			string samples = string.Empty; // Samples Given
			// Each checked option adds its number and a semicolon in option order, so options 1
			// and 3 checked give "1;3;", and none checked gives an empty string.
			samples = (Context.SequenceDialog.Option1CheckBox.IsChecked == true) ? samples += "1;" : samples;
			samples = (Context.SequenceDialog.Option2CheckBox.IsChecked == true) ? samples += "2;" : samples;
			samples = (Context.SequenceDialog.Option3CheckBox.IsChecked == true) ? samples += "3;" : samples;
			samples = (Context.SequenceDialog.Option4CheckBox.IsChecked == true) ? samples += "4;" : samples;
			requestG.AddItem(ApplicationConfig.AppSampleSource, samples);

			ObservableCollection<MenuNode> controls = null;
			int count;
			// Sample Collection
			controls = Context.GetColumnItems();
			// Each collection is written as keys with a numeric suffix plus a count key. For
			// example, two column items give sampleDate0 through sampleSource1 and countSample
			// "2", and an empty collection writes only a count of "0".
			for (count = 0; count < controls.Count; count++)
			{
				MenuNode item3 = controls[count];
				requestG.AddItem("sampleDate" + count.ToString(), item3.GetTitle());
				requestG.AddItem("sampleType" + count.ToString(), item3.GetLink());
				requestG.AddItem("samplePerm" + count.ToString(), item3.GetIcon());
				requestG.AddItem("sampleStorage" + count.ToString(), item3.GetGroup());
				requestG.AddItem("sampleSource" + count.ToString(), item3.GetSource());
			}
			requestG.AddItem("countSample", controls.Count.ToString());
			// Comment details
			controls = Context.GetSecondaryItems();
			for (count = 0; count < controls.Count; count++)
			{
				MenuNode item3 = controls[count];
				requestG.AddItem("commentSignOff" + count.ToString(), item3.GetOrder());
				requestG.AddItem("commentText" + count.ToString(), item3.GetIcon());
				requestG.AddItem("commentDate" + count.ToString(), item3.GetTarget());
			}
			requestG.AddItem("countComment", controls.Count.ToString());
			// Date Information
			controls = Context.GetDefaultItems();
			for (count = 0; count < controls.Count; count++)
			{
				MenuNode item3 = controls[count];
				requestG.AddItem("dateType" + count.ToString(), item3.GetLevel());
				requestG.AddItem("dateSetDate" + count.ToString(), item3.GetFlags());
			}
			requestG.AddItem("countDate", controls.Count.ToString());
			// Set Excipient information
			controls = Context.GetPrimaryItems();
			for (count = 0; count < controls.Count; count++)
			{
				MenuNode item3 = controls[count];
				requestG.AddItem("excipientName" + count.ToString(), item3.ExcipientName);
				requestG.AddItem("excipientDetails" + count.ToString(), item3.GetNote());
			}
			requestG.AddItem("countExcipient", controls.Count.ToString());
			// Sample Set Details
			controls = Context.GetFilteredItems();
			for (count = 0; count < controls.Count; count++)
			{
				MenuNode item3 = controls[count];
				requestG.AddItem("sampleSetId" + count.ToString(), item3.GetPath());
				requestG.AddItem("sampleSetDate" + count.ToString(), item3.GetTitle());
			}
			requestG.AddItem("countSampleSet", controls.Count.ToString());

			return requestG;
		}

		/// <summary>
		/// Validation comes first. The save button is disabled and the busy cursor is shown while
		/// the request is sent, then the button is enabled again whether or not the save succeeds.
		/// </summary>
		private void Next_Step_Four_Button_Click(object sender, RoutedEventArgs e)
		{
			if (!Validated())
				return;
		   
			this.Cursor = Cursors.AppStarting;
			this.SaveButton.IsEnabled = false;

			RequestGenerator requestG = this.prepareRequest();

			// Create an Instance for Data Access
			ServiceRequestHandler dataHandler = new ServiceRequestHandler();
			ResponseReader baseResponse = dataHandler.SendRequest(requestG, true);

			if (baseResponse.IsSuccess)
			{
				MessageDialog.ShowInformation(ApplicationConfig.AppSaveInfo);

				this.SaveButton.IsEnabled = true;
				// The host is marked as loaded before Close, because Close raises the closing
				// handler, which asks the host through EnsureLoaded whether the window may close.
				this.Context.IsLoaded = true;
				// The manager window is refreshed with the raw response so the saved entry shows
				// there.
				AdmManageSEQ.Instance.RefreshEntryState(baseResponse.Response);

				this.Close();
			}
			else
				this.SaveButton.IsEnabled = true;

            this.Cursor = null;
		}

		/// <summary>
		/// Checks run in a fixed order, and only the first failure is reported: a message is shown,
		/// focus moves to that field, and false is returned. Name comes before code, then the sent
		/// and receipt dates, the sample, backup and depot combo boxes, and the collection date.
		/// </summary>
		private bool Validated()
		{
			if (this.NameTextBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation(ApplicationConfig.AppPatientLabelRequired);
				this.NameTextBox.Focus();
				return false;
			}
			else if (this.CodeTextBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation(ApplicationConfig.AppReferenceLabelRequired);
				this.CodeTextBox.Focus();
				return false;
			}
			else if (this.FirstValueTextBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation("Please input the sent date!");
				this.FirstValueTextBox.Focus();
				return false;
			}
			else if (this.SecondValueTextBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation("Please input the receipt date!");
				this.SecondValueTextBox.Focus();
				return false;
			}
			else if (this.SubTypeComboBox.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("Please Select the Sample type!");
				this.SubTypeComboBox.Focus();
				return false;
			}
			else if (this.TypeComboBox.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("Please Select the Backup type!");
				this.TypeComboBox.Focus();
				return false;
			}
			else if (this.CategoryComboBox.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("Please Select the Depot Type!");
				this.CategoryComboBox.Focus();
				return false;
			}
			else if (!this.StartDatePicker.SelectedDate.HasValue)
			{
				MessageDialog.ShowInformation("Please select the collection date!");
				this.StartDatePicker.Focus();
				return false;
			} 

			// Validate Reference Number
			string referenceNum = this.CodeTextBox.Text.Trim();
			bool isReferenceValue = false;
			// The reference must be exactly seven characters: one letter followed by six digits.
			// "A054433" passes. "AB54433" fails because its last six characters are not all
			// digits, and "A05443" fails on length.
			if (referenceNum.Length == "A054433".Length)
			{
				bool isLetter = Char.IsLetter(referenceNum, 0);
				String finalPart = referenceNum.Substring(1);
				isReferenceValue = (finalPart.Length == "054433".Length) && finalPart.All(Char.IsDigit) && isLetter;
			}
			if (!isReferenceValue)
			{
				MessageDialog.ShowInformation("Please input the reference number in a format [ 1 Character , 6 Digits] e.g A054433!");
				this.CodeTextBox.Focus();
				return false;
			}

			return true;
		}
	}
}
