/*
 * Shows security log entries for a date range, optionally narrowed by the text in the filter combo
 * box. The constructor creates LogStore and then calls InitializeWindow, which sizes the window,
 * presets both date pickers and runs a first search at once. Each search clears the store's log
 * list, sends one admin request with both dates and the filter text, and turns each child of the
 * XML response into a SecurityLogEntry. The grid is bound to the store's log list, so LogStore is
 * the state that the search, the loading code and the grid share.
 */
namespace Prototype
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;

    using Prototype.Business.Model.Transport;

    /// <summary>
    /// Interaction logic for AdmSecurityLogs.xaml
    /// </summary>
    public sealed partial class AdmSecurityLogs : Window
    {
        /// <summary>
        /// The busy flag
        /// </summary>
        public bool IsBusy = false;

        /// <summary>
        /// The log store
        /// </summary>
        internal AddressRuleSet LogStore = null;

        /// <summary>
        /// The _server datetime converter
        /// </summary>
        private CurstomDateTimeConverter dateTimeConverter = null;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmSecurityLogs" /> class.
        /// </summary>
        public AdmSecurityLogs()
        {
            this.InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            // LogStore must exist before InitializeWindow runs, because that method clears it and
            // the first search fills it.
            this.LogStore = new AddressRuleSet();
            this.dateTimeConverter = (CurstomDateTimeConverter)this.Resources["ConvartTimeForwardBackward"];
            this.InitializeWindow();
        }
        #endregion

        #region private method
        private void InitializeWindow()
        {
            this.LogStore.ClearAll();

            // The window opens 250 units narrower and 250 units shorter than the main window's
            // restore size.
            this.Width = MainWindow.RestoreWidth - 250;
            this.Height = MainWindow.RestoreHeight - 250;

            // The pickers are preset to span local time and UTC, with the earlier of the two in
            // From. For example, at 00:30 local time in UTC+2 the UTC time is 22:30 of the day
            // before, so the range covers both dates.
            DateTime serverTime = DateTime.Now;
            DateTime UTCTime = serverTime.ToUniversalTime();
            if (serverTime > UTCTime)
            {
                this.FromDatePicker.SelectedDate = UTCTime;
                this.ToDatePicker.SelectedDate = serverTime;
            }
            else if (UTCTime > serverTime)
            {
                this.FromDatePicker.SelectedDate = serverTime;
                this.ToDatePicker.SelectedDate = UTCTime;
            }
            else
            {
                // This branch is reached only when local time equals UTC, so both pickers get the
                // same value.
                this.FromDatePicker.SelectedDate = UTCTime;
                this.ToDatePicker.SelectedDate = UTCTime;
            }

            // This runs the first search as the window opens; the handler never reads its sender
            // or event arguments, so nulls are accepted.
            this.SearchButton_Click(null, null);
        }
        #endregion

        #region common methods
        /// <summary>
        /// Reloads the security logs.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            this.SearchButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {
                // The list is cleared before each load, so results from one search do not pile up
                // on the next.
                this.LogStore.GetSecurityLogList().Clear();
                this.LoadLogs();
            }
            finally
            {
                // The cursor and button are restored even when LoadLogs throws, for example when
                // LoadXml rejects a malformed response.
                this.Cursor = null;
                this.SearchButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads the security logs from the server.
        /// </summary>
        public void LoadLogs()
        {
            DateFormatter converter = new DateFormatter();
            RequestGenerator gen = new RequestGenerator(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "admseclogget");
            // A search needs a date in both pickers; nothing is requested while either is cleared.
            if (!this.FromDatePicker.SelectedDate.HasValue || !this.ToDatePicker.SelectedDate.HasValue)
            {
                return;
            }

            gen.AddItem("fromDate", converter.FormatFromDate(this.FromDatePicker.SelectedDate.Value));
            gen.AddItem("toDate", converter.FormatToDate(this.ToDatePicker.SelectedDate.Value));
            // The trimmed combo box text is sent as userName even when it is empty.
            gen.AddItem("userName", this.FilterComboBox.Text.Trim());
            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader rspReader = requestHandler.SendRequest(gen, true);
            if (rspReader.IsSuccess)
            {
                this.LoadLogEntries(rspReader.Response);
            }
        }

        /// <summary>
        /// Each direct child of the response root becomes one entry, in document order, and the
        /// grid is bound to the filled list after the loop.
        /// </summary>
        private void LoadLogEntries(string data)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(data);

            XmlNode rootNode = xmlDocument.DocumentElement;
            for (int repoCounter = 0; repoCounter < rootNode.ChildNodes.Count; repoCounter++)
            {
                XmlNode nodeArtina = rootNode.ChildNodes[repoCounter];

                SecurityLogEntry tempEntry = new SecurityLogEntry(nodeArtina);
                this.LogStore.GetSecurityLogList().Add(tempEntry);
            }
            this.LogsGrid.ItemsSource = this.LogStore.GetSecurityLogList();
        }

        #endregion common methods
    }
}
