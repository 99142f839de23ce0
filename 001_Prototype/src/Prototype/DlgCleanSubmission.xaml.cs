/*
 * Lists what a builder workspace reports about submissions and sends a cleanup request back
 * through it. A scan fills two grids: one row for each child of the response's main XML, and one
 * row for each child of its Data1 XML. Clean sends the five check-box states as items of an
 * eName017 request and, on success, passes the response to the workspace to apply. Both grids are
 * bound once in the constructor to collections that later scans only clear and refill.
 */
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;

namespace Prototype
{
    public partial class DlgCleanSubmission : Window
    {
        /// <summary>
        /// Sends the scan and cleanup requests; a successful cleanup response is applied back to
        /// it.
        /// </summary>
        UCtrBuilderWorkspace builderWorkspace = null;
        /// <summary>
        /// Bound to CandidateGrid; its rows are built from the main Response XML of a scan.
        /// </summary>
        ObservableCollection<TocEntry> userProfileSource = null;
        /// <summary>
        /// Bound to ResultsGrid; its rows are built from the Data1 XML of a scan.
        /// </summary>
        ObservableCollection<TocEntry> webformSource = null;

        public DlgCleanSubmission(Window win, UCtrBuilderWorkspace workspace)
        {
            InitializeComponent();

            this.Title = GlobalConstants.appTitle + " - Cleanup Submission"; //reset title

            this.ResizeMode = ResizeMode.NoResize;
            this.Owner = win;
            this.builderWorkspace = workspace;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            userProfileSource = new ObservableCollection<TocEntry>();
            webformSource = new ObservableCollection<TocEntry>();
            this.Width = MainWindow.RestoreWidth - 160;
            this.Height = MainWindow.RestoreHeight - 200;

            // Binding once is enough, because each scan clears and refills these same observable
            // collections.
            this.CandidateGrid.ItemsSource = userProfileSource;
            this.ResultsGrid.ItemsSource = webformSource;
        }

        /// <summary>
        /// Setting DialogResult closes the window when it was opened with ShowDialog.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        #region toolbar
        /// <summary>
        /// Clears both grids first, so a failed request leaves them empty. The finally block
        /// restores the button and cursor, including after the early return.
        /// </summary>
        private void BtnGetInfo_OnClick(object sender, RoutedEventArgs e)
        {
            ScanButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            userProfileSource.Clear();
            webformSource.Clear();

            try
            {
                ResponseReader reader = this.builderWorkspace.RequestSubmissionInfo();
                if (!reader.IsSuccess)
                    return;

                XmlDocument xmlInfos = new XmlDocument();
                XmlDocument xmlMappings = new XmlDocument();

                xmlInfos.LoadXml(reader.Response);
                xmlMappings.LoadXml(reader.Data1);

                int count = 0;
                while (count < xmlInfos.DocumentElement.ChildNodes.Count)
                {
                    XmlNode node = xmlInfos.DocumentElement.ChildNodes[count];

                    // Each info row shows the node's applicationType in brackets followed by "
                    // Process Definition"; the entry's other two fields are empty.
                    string name = "[" + XMLQuery.GetAttribute(node, "applicationType") + "] Process Definition";

                    
                    TocEntry vmInfo = new TocEntry(string.Empty, name, string.Empty);
                    // Serial numbers are 1-based positions, so the third row gets 3.
                    vmInfo.SerialNum = userProfileSource.Count + 1;
                    this.userProfileSource.Add(vmInfo);
                    count++;
                }


                count = 0;

                while (count < xmlMappings.DocumentElement.ChildNodes.Count)
                {
                    XmlNode node = xmlMappings.DocumentElement.ChildNodes[count];

                    string name = XMLQuery.GetAttribute(node, "triggererFormTitle");
                    string processName = XMLQuery.GetAttribute(node, "processName");
                    string processVersion = XMLQuery.GetAttribute(node, "processVersion");

                    // Mapping rows carry the process name, the triggering form's title and the
                    // process version.
                    TocEntry vmInfo = new TocEntry(processName, name, processVersion);
                    vmInfo.SerialNum = webformSource.Count + 1;
                    this.webformSource.Add(vmInfo);
                    count++;
                }
            }
            finally
            {
                ScanButton.IsEnabled = true;
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Sends each check box's IsChecked as a string under an item name that differs from the
        /// box name; for example, DeleteUsersCheckBox goes as processInfo. An indeterminate box
        /// sends an empty string, and getRecordCount is always "False".
        /// </summary>
        private void BtnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            CleanButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            try
            {
                RequestGenerator request = new RequestGenerator(PrototypeModules.BUILDER, PrototypeAction.Process, Prototype.Business.Model.Common.EventName.eName017);
                request.AddItem("processInfo", DeleteUsersCheckBox.IsChecked.ToString());
                request.AddItem("cartInstance", DeleteGroupsCheckBox.IsChecked.ToString());
                request.AddItem("workitemInstance", DeleteRolesCheckBox.IsChecked.ToString());
                request.AddItem("historyLog", DeleteDataCheckBox.IsChecked.ToString());
                request.AddItem("userProfile", ArchiveCheckBox.IsChecked.ToString());
                request.AddItem("getRecordCount", false.ToString());

                ResponseReader reader = this.builderWorkspace.SendRequest(request);
                if (reader.IsSuccess)
                {
                    // Only a successful response reaches ApplyStagingResponse; a failure returns
                    // through the finally block without any message.
                    this.builderWorkspace.ApplyStagingResponse(reader);
                }
                else
                {
                    return;
                }
            }
            finally
            {
                CleanButton.IsEnabled = true;
                this.Cursor = null;
            }
        }
        #endregion
    }
}
