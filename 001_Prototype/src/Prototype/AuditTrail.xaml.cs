/*
 * Shows audit trail entries for a date range and an optional user name, and the punch details of
 * whichever entry is selected. Fetch_Click clears PunchTrail and calls Search, which sends a
 * GET_AUDIT_TRAIL request and turns each child node of the XML reply into an AuditEntry row in
 * entriesGrid. Selecting a row clears RawPunches and calls GetTrails, which sends a GET_PUNCH
 * request for that entry's punch id; GetPunchData turns the reply into AuditDetail rows in
 * detailsGrid. The two observable collections are the only state the steps share.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for AuditTrail.xaml
    /// </summary>
    public sealed partial class AuditTrail : Window
    {
        /// <summary>
        /// Backs entriesGrid; Fetch_Click clears it before every search, so the grid shows only the
        /// rows from the latest reply.
        /// </summary>
        ObservableCollection<AuditEntry> PunchTrail = new ObservableCollection<AuditEntry>();
        /// <summary>
        /// Backs detailsGrid and holds the details of the one selected entry; it is cleared both on
        /// selection change and in GetPunchData.
        /// </summary>
        ObservableCollection<AuditDetail> RawPunches = new ObservableCollection<AuditDetail>();

        public AuditTrail()
        {
            InitializeComponent();

            Title = GlobalConstants.appTitle + " :: Punch Audit Trail";
            Owner = MainWindow.Instance;
            ResizeMode = ResizeMode.NoResize;

            SetDetails();
        }

        private void SetDetails()
        {
            // Makes the window 100 units narrower and shorter than MainWindow's restore size;
            // ResizeMode.NoResize keeps that size fixed.
            Width = (MainWindow.RestoreWidth - 100);
            Height = (MainWindow.RestoreHeight - 100);
            
            DateTime dtNow = DateTime.Now;
            DateTime dtUTCNow = dtNow.ToUniversalTime();

            // Puts the earlier of local and UTC now in the from picker and the later in the to
            // picker, because DateTime comparison looks only at ticks and ignores Kind. For
            // example, at 10:00 local time in UTC+5:30, UTC is 04:30, so the range runs from 04:30
            // to 10:00. At a zero offset both pickers get the same value.
            if (dtNow > dtUTCNow)
            {
                fromDatePicker.SelectedDate = dtUTCNow;
                toDatePicker.SelectedDate = dtNow;
            }
            else if (dtUTCNow > dtNow)
            {
                fromDatePicker.SelectedDate = dtNow;
                toDatePicker.SelectedDate = dtUTCNow;
            }
            else
            {
                fromDatePicker.SelectedDate = dtUTCNow;
                toDatePicker.SelectedDate = dtUTCNow;
            }
        }

        /// <summary>
        /// Sends no request if the user cleared either date picker.
        /// </summary>
        public void Search()
        {
            if (!fromDatePicker.SelectedDate.HasValue || !toDatePicker.SelectedDate.HasValue)
                return;

            DateFormatter utilCase = new DateFormatter();

            RequestGenerator generator = new RequestGenerator(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_AUDIT_TRAIL");
            generator.AddItem("fromDate", utilCase.FormatFromDate(fromDatePicker.SelectedDate.Value));
            generator.AddItem("toDate", utilCase.FormatToDate(toDatePicker.SelectedDate.Value));
            // The trimmed combo text is sent as is, so an empty box sends an empty userName.
            generator.AddItem("userName", searchComboBox.Text.Trim());
            
            ServiceRequestHandler transportClient = new ServiceRequestHandler();
            ResponseReader response = transportClient.SendRequest(generator, true);

            // If the request fails, the grid is not touched. After Fetch_Click that means no rows.
            // Search does not clear PunchTrail itself, so calling it directly appends to earlier
            // results.
            if (response.IsSuccess)
                FillDataIntoGrid(response.Response);
        }

        private void Fetch_Click(object sender, RoutedEventArgs e)
        {
            searchButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;            

            try
            {
                PunchTrail.Clear();

                Search();
            }
            finally
            {
                this.Cursor = null;
                searchButton.IsEnabled = true;
            }
        }

        private void FillDataIntoGrid(string response)
        {
            XmlDocument XDoc = new XmlDocument();
            // LoadXml throws on malformed XML and nothing here catches it. When called from
            // Fetch_Click, the exception leaves after the finally block has restored the cursor
            // and button.
            XDoc.LoadXml(response);
            XmlNode root = XDoc.DocumentElement;

            // Each direct child of the root becomes one AuditEntry, in document order.
            for (int iLoop = 0; iLoop < root.ChildNodes.Count; iLoop++)
            {
                XmlNode nodPunches = root.ChildNodes[iLoop];

                AuditEntry punchTrans = new AuditEntry(nodPunches);
                PunchTrail.Add(punchTrans);
            }

            entriesGrid.ItemsSource = PunchTrail;
        }


        private void GetPunchData(string response)
        {
            XmlDocument XDoc = new XmlDocument();
            XDoc.LoadXml(response);

            // Clearing here as well as in the selection handler means each call replaces the
            // detail rows rather than adding to them.
            RawPunches.Clear();

            XmlNode root = XDoc.DocumentElement;

            for (int iLoop = 0; iLoop < root.ChildNodes.Count; iLoop++)
            {
                XmlNode EmployeeNode = root.ChildNodes[iLoop];

                AuditDetail punchData = new AuditDetail(EmployeeNode);
                RawPunches.Add(punchData);
            }

            detailsGrid.ItemsSource = RawPunches;
        }

        private void grdPunchTrail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception from the request or from parsing is swallowed. detailsGrid is then
            // left empty or holds only the rows added before the failure.
            try
            {
                RawPunches.Clear();

                // SelectedItem is null once the selection is emptied, for example after
                // PunchTrail.Clear removes the selected row, and then no request is sent.
                AuditEntry trans = (AuditEntry)entriesGrid.SelectedItem;

                if (trans != null)
                    GetTrails(trans);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Method to load the punch data of the selected audit entry
        /// </summary>        
        private void GetTrails(AuditEntry selectedTrans)
        {

            RequestGenerator generator = new RequestGenerator(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_PUNCH");
            // The request carries only the selected entry's punch id; each child node of the reply
            // becomes one AuditDetail row.
            generator.AddItem("PUNCH", selectedTrans.GetPunchId());

            ServiceRequestHandler transportClient = new ServiceRequestHandler();
            ResponseReader response = transportClient.SendRequest(generator, true);

            if (response.IsSuccess)
                GetPunchData(response.Response);
        }
    }
}
