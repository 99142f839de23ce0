/*
 * Provisions users in bulk through a connection-test, import and submit flow. The constructor
 * loads default connection values from the service. A successful test sends the five connection
 * fields, stores their trimmed values in each control's Tag and fills the role and group lists,
 * which enables import. If a field is edited after that, it no longer matches its Tag, so import
 * is disabled until the next test. Import loads an XML list of records into the grid, rows are
 * checked with the select buttons, and submit sends the checked rows as indexed items and writes
 * each returned status back onto the matching record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Collections.ObjectModel;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Config;
using Prototype.Business.Config;
using Prototype.Business.Model.Common;

namespace Prototype
{
    public partial class DlgBulkUser : Window
    {
        /// <summary>
        /// The owning user-management window; its Model is given to every UserRecord built here and
        /// to the role and group picker dialogs.
        /// </summary>
        AdmUserManagement winUserManager = null;
        /// <summary>
        /// Set true only when the template-properties request in SetDefaultView succeeds; it stays
        /// false when that request fails, and no message is shown.
        /// </summary>
        public bool DefaultsLoaded = false;
        /// <summary>
        /// Backs the grid; created in SetDefaultView, refilled by LoadUserList, and read by submit
        /// to find checked records and to apply returned statuses.
        /// </summary>
        ObservableCollection<UserRecord> bulkUserList = null;
        /// <summary>
        /// The given window becomes both Owner and the source of the model; SetDefaultView sends a
        /// service request synchronously before the constructor returns.
        /// </summary>
        public DlgBulkUser(AdmUserManagement win)
        {
            this.InitializeComponent();

            this.Title = GlobalConstants.appTitle + " - Bulk User Provisioning & Invitation"; //reset title

            this.winUserManager = win;
            this.Owner = win;
            this.ResizeMode = ResizeMode.NoResize;
            SetDefaultView();
        }

        /// <summary>
        /// Sizes the window relative to MainWindow's restore size (1200x800 gives 1040x600),
        /// disables every control that needs a successful test, then pre-fills host, port and
        /// schema from the service.
        /// </summary>
        private void SetDefaultView()
        {
            this.Width = MainWindow.RestoreWidth - 160;
            this.Height = MainWindow.RestoreHeight - 200;
            this.bulkUserList = new ObservableCollection<UserRecord>();

            // These four inputs stay disabled until BtnTest_OnClick succeeds.
            ImportButton.IsEnabled = false;
            GroupComboBox.IsEnabled = false;
            RoleComboBox.IsEnabled = false;
            ExtraTextBox.IsEnabled = false;

            // The row-action buttons are enabled later by DgUsers_OnSelectionChanged, once a row
            // is highlighted.
            this.SetReportVisibility(false);

            RequestGenerator request = new RequestGenerator(PrototypeModules.USER, PrototypeAction.GetBulkUserTemplateProperties, Keys.KW_LOAD_CONFIG.EVENT);
            ServiceRequestHandler service = new ServiceRequestHandler();

            ResponseReader reader = service.SendRequest(request, true);

            if (reader.IsSuccess)
            {
                HostTextBox.Text = reader.GetAttributeValue(Keys.KW_DATASTORE.LDAP_SERVER);
                PortTextBox.Text = reader.GetAttributeValue(Keys.KW_DATASTORE.LDAP_PORT);
                SchemaTextBox.Text = reader.GetAttributeValue(Keys.KW_DATASTORE.LDAP_CONTEXT);
                // The session user name is pre-filled only when the session is not an override
                // session; otherwise the field is left for manual entry.
                if (!ActiveSession.Instance.Session.OverrideSession)
                    UserNameTextBox.Text = ActiveSession.Instance.Session.UserName;


                DefaultsLoaded = true;
            }
        }

        /// <summary>
        /// Sends the same five connection fields as the test, plus role, group and extra text,
        /// under event eName002, then loads the response body into the grid. ImportButton is
        /// re-enabled whether or not the request succeeds.
        /// </summary>
        private void BtnChoose_OnClick(object sender, RoutedEventArgs e)
        {
            // Returning here comes before ImportButton is disabled, so a validation failure leaves
            // the button as it was.
            if (!IsValidated()) return;

            ImportButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            RequestGenerator request = new RequestGenerator(PrototypeModules.USER, PrototypeAction.PROCESS, EventName.eName002);
            request.AddItem(AttName.fDpubid, HostTextBox.Text.Trim());
            request.AddItem(AttName.fDpwdhash, PortTextBox.Text.Trim());
            request.AddItem(AttName.fDpwdsalt, SchemaTextBox.Text.Trim());
            request.AddItem(StringTable.Get(1595410430), UserNameTextBox.Text.Trim());

            DateFormatter en = new DateFormatter();
            // The trimmed password goes through DateFormatter.Encrypt before sending, the same way
            // as in BtnTest_OnClick.
            string encoded = en.Encrypt(PasswordBox.Password.Trim());
            request.AddItem(StringTable.Get(1595410323), encoded);


            request.AddItem(StringTable.Get(1595415581), RoleComboBox.Text.Trim());
            request.AddItem(StringTable.Get(1595415655), GroupComboBox.Text.Trim());
            request.AddItem(StringTable.Get(1595415615), ExtraTextBox.Text.Trim());

            ServiceRequestHandler service = new ServiceRequestHandler();
            ResponseReader reader = service.SendRequest(request, true);
            this.Cursor = null;
            if (reader.IsSuccess)
            {
                // The count in the message is read from a response attribute, not counted from the
                // nodes that LoadUserList parses.
                int counter = TextOption.GetIntFromText(reader.GetAttributeValue(StringTable.Get(1595415937)));
                MessageDialog.ShowInformation("Total number of user records is " + counter.ToString());
                string list = reader.Response;
                LoadUserList(list);
            }

            ImportButton.IsEnabled = true;
        }
        /// <summary>
        /// Replaces the grid contents: each child node of the document root becomes one UserRecord
        /// built with the manager's model, in document order. An empty root leaves an empty grid,
        /// and malformed XML throws from LoadXml after the list has already been cleared.
        /// </summary>
        private void LoadUserList(string xml)
        {
            bulkUserList.Clear();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode root = doc.DocumentElement;
            int count = 0;

            while (count < root.ChildNodes.Count)
            {
                XmlNode node = root.ChildNodes[count];
                UserRecord bulk = new UserRecord(node, winUserManager.Model);
                bulkUserList.Add(bulk);
                count++;
            }

            // Later loads assign the same collection instance again, so the grid keeps showing
            // bulkUserList.
            UsersGrid.ItemsSource = bulkUserList;
        }




        /// <summary>
        /// Collects records whose Selected flag is set (the check state, not the grid's highlighted
        /// rows) and needs at least one. It stops at the first checked record that lacks an email,
        /// a role key or member input, showing a message before any request is sent.
        /// </summary>
        private void BtnSubmit_OnClick(object sender, RoutedEventArgs e)
        {
            ObservableCollection<UserRecord> selectedList = new ObservableCollection<UserRecord>();
            int count = 0;
            while (count < bulkUserList.Count)
            {
                UserRecord u = bulkUserList[count];
                if (u.Selected)
                {
                    selectedList.Add(u);
                }
                count++;
            }


            if (selectedList.Count <= 0)
            {
                MessageDialog.ShowInformation("At least one record has to be checked to submit user cart.");
                return;
            }
            else
            {
                for (int i = 0; i < selectedList.Count; i++)
                {
                    UserRecord u1 = selectedList[i];
                    if (TextOption.IsEmpty(u1.Email))
                    {
                        MessageDialog.ShowInformation("Email: Cannot be empty.");
                        return;
                    }
                    else if (TextOption.IsEmpty(u1.GetRoleKey()))
                    {
                        MessageDialog.ShowInformation("Password: Cannot be empty.");
                        return;
                    }
                    else if (TextOption.IsEmpty(u1.GetMemberInput()))
                    {
                        MessageDialog.ShowInformation("Name: Cannot be empty.");
                        return;
                    }
                }
                // Submit is reached only when every checked record has passed all three checks.
                Submit(selectedList);
            }
        }
        /// <summary>
        /// Disables the save button and shows a busy cursor during the synchronous bulk request.
        /// The finally block restores both even if building or sending the request throws, and
        /// statuses are updated only on a successful response.
        /// </summary>
        private void Submit(ObservableCollection<UserRecord> source)
        {  
            SaveButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;
            try
            {

                RequestGenerator request = BulkGetRequest(source);
                ServiceRequestHandler service = new ServiceRequestHandler();
                ResponseReader reader = service.SendRequest(request, true);

                if (reader.IsSuccess)
                {
                    this.PostSubmit(reader);
                }
            }
            finally
            {
                this.Cursor = null;
                SaveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the checked set from bulkUserList instead of using the list given to Submit. It
        /// then matches each userName-n/status-n pair in the response to a record by user name;
        /// names that match no record are ignored and are not counted.
        /// </summary>
        private void PostSubmit(ResponseReader reader)
        {
            ObservableCollection<UserRecord> success = new ObservableCollection<UserRecord>();
            int count = 0;
            while (count < bulkUserList.Count)
            {
                UserRecord u = bulkUserList[count];
                if (u.Selected)
                {
                    success.Add(u);
                }
                count++;
            }


            Dictionary<string, UserRecord> dicUserList = new Dictionary<string, UserRecord>();
            count = 0;
            while (count < success.Count)
            {
                UserRecord u = success[count];
                string username = u.UserName.ToLower().Trim();
                // Names that differ only in case or surrounding spaces share one key, so only the
                // first such record receives a status.
                if (!dicUserList.ContainsKey(username))
                {
                    dicUserList.Add(username, u);
                }
                count++;
            }



            // The response count drives how many indexed userName-n/status-n pairs are read,
            // starting at index 0.
            int recordCount = TextOption.GetIntFromText(reader.GetAttributeValue("RecordCount"));

            int successCount = 0;
            int failCount = 0;

            int n = 0;

            while (n < recordCount)
            {

                string u1 = reader.GetAttributeValue("userName-" + n.ToString());
                string u1status = reader.GetAttributeValue("status-" + n.ToString());

                // Normalised the same way as the keys above, so a returned " Alice" matches a
                // record named "alice".
                string username = u1.ToLower().Trim();


                if (dicUserList.ContainsKey(username))
                {
                    UserRecord u = dicUserList[username];
                    u.Status = u1status;

                    // Any status that does not match "success" by TextOption.TextEquals counts as
                    // a failure, but it is still written to the record.
                    if (TextOption.TextEquals(u1status, "success"))
                    {
                        successCount++;
                    }
                    else
                    {
                        failCount++;
                    }
                }
                n++;
            }

            // With 3 matched statuses of which 2 are success, the message is "Some records have
            // been submitted."; with no successes, including when nothing matched, it is "No
            // record is submitted due to errors."
            if (successCount > 0)
            {
                if (failCount == 0)
                {
                    MessageDialog.ShowInformation("All records submitted.");
                }
                else
                {
                    MessageDialog.ShowInformation("Some records have been submitted.");
                }
            }
            else
            {
                MessageDialog.ShowInformation("No record is submitted due to errors.");
            }
        }

        /// <summary>
        /// Builds one BulkCreateUserList request: recordCount first, then, for each record in list
        /// order, items suffixed with its 0-based index ("userName-0", "email-0", ...) so the
        /// service can pair fields by index. Text fields are trimmed; the role key, active flag,
        /// module flags and extra text are sent as they are.
        /// </summary>
        private RequestGenerator BulkGetRequest(ObservableCollection<UserRecord> source)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.ACCOUNT, PrototypeAction.BulkCreateUserList, string.Empty);

            request.AddItem("recordCount", source.Count.ToString());

            int count = 0;
            while (count < source.Count)
            {
                UserRecord bulk = source[count];

                request.AddItem("userName-" + count.ToString(), bulk.UserName.Trim());
                request.AddItem("firstName-" + count.ToString(), bulk.FirstName.Trim());
                request.AddItem("lastName-" + count.ToString(), bulk.LastName.Trim());
                request.AddItem("title-" + count.ToString(), bulk.Title.Trim());
                request.AddItem("comments-" + count.ToString(), bulk.Comments.Trim());
                request.AddItem("phone-" + count.ToString(), bulk.Phone.Trim());
                request.AddItem("department-" + count.ToString(), bulk.Department.Trim());
                request.AddItem("email-" + count.ToString(), bulk.Email.Trim());

                // The "name-n" item carries GetRoleKey(), not a name field.
                request.AddItem("name-" + count.ToString(), bulk.GetRoleKey());

                request.AddItem("active-" + count.ToString(), bulk.Active.ToString());

                // A module equal to "employee" (by TextOption.TextEquals) sets all three flags
                // true. Otherwise each flag is a case-insensitive substring test: "Admin,Preview"
                // gives admin and preview true and designer false.
                bool includePackager = true;
                bool includeDesigner = true;
                bool includeAdmin = true;
                if (!TextOption.TextEquals("employee", bulk.Module))
                {
                    includeAdmin = bulk.Module.ToLower().Contains("admin");
                    includeDesigner = bulk.Module.ToLower().Contains("designer");
                    includePackager = bulk.Module.ToLower().Contains("preview");
                }

                // isEmployee-n carries the admin flag and isPreview-n carries the packager flag.
                request.AddItem("isEmployee-" + count.ToString(), includeAdmin.ToString());
                request.AddItem("isDesigner-" + count.ToString(), includeDesigner.ToString());
                request.AddItem("isPreview-" + count.ToString(), includePackager.ToString());
                // password-n carries GetExtraText().
                request.AddItem("password-" + count.ToString(), bulk.GetExtraText());

                count++;
            }

            return request;
        }


        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sends the five connection fields under event eName001. On success it stores the trimmed
        /// values in each control's Tag as the baseline for InfoModified, refills the role and
        /// group lists and enables the import inputs; ConnectButton stays disabled until a field
        /// changes. On failure only ConnectButton is re-enabled.
        /// </summary>
        private void BtnTest_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsValidated()) return;

            ConnectButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            RequestGenerator request = new RequestGenerator(PrototypeModules.USER, PrototypeAction.PROCESS, EventName.eName001);
            request.AddItem(AttName.fDpubid, HostTextBox.Text.Trim());
            request.AddItem(AttName.fDpwdhash, PortTextBox.Text.Trim());
            request.AddItem(AttName.fDpwdsalt, SchemaTextBox.Text.Trim());
            request.AddItem(StringTable.Get(1595410430), UserNameTextBox.Text.Trim());

            DateFormatter en = new DateFormatter();
            string encoded = en.Encrypt(PasswordBox.Password.Trim());
            request.AddItem(StringTable.Get(1595410323), encoded);

            ServiceRequestHandler service = new ServiceRequestHandler();
            ResponseReader reader = service.SendRequest(request, true);
            this.Cursor = null;
            if (reader.IsSuccess)
            {
                MessageDialog.ShowInformation("Test successfully.");
                // Tags hold trimmed values, password included, because InfoModified compares them
                // with the trimmed current text and password.
                HostTextBox.Tag = HostTextBox.Text.Trim();
                PortTextBox.Tag = PortTextBox.Text.Trim();
                SchemaTextBox.Tag = SchemaTextBox.Text.Trim();
                UserNameTextBox.Tag = UserNameTextBox.Text.Trim();
                PasswordBox.Tag = PasswordBox.Password.Trim();

                // Each count drives a loop that reads attributes named by a prefix plus a 0-based
                // index, so a count of 0 leaves that combo box empty.
                int recordCount = TextOption.GetIntFromText(reader.GetAttributeValue(StringTable.Get(1595415671)));
                int templateCount = TextOption.GetIntFromText(reader.GetAttributeValue(StringTable.Get(1595415641)));
                RoleComboBox.Items.Clear();
                for (int n = 0; n < recordCount; n++)
                {
                    string layout = reader.GetAttributeValue(StringTable.Get(1595415624) + n.ToString());
                    RoleComboBox.Items.Add(layout);
                }
                GroupComboBox.Items.Clear();
                for (int n = 0; n < templateCount; n++)
                {
                    string layout = reader.GetAttributeValue(StringTable.Get(1595415635) + n.ToString());
                    GroupComboBox.Items.Add(layout);
                }
                ConnectButton.IsEnabled = false;
                ImportButton.IsEnabled = true;
                GroupComboBox.IsEnabled = true;
                RoleComboBox.IsEnabled = true;
                ExtraTextBox.IsEnabled = true;
            }
            else
            {
                ConnectButton.IsEnabled = true;
            }

        }

        /// <summary>
        /// Checks the five connection fields in order after trimming. The first empty field shows
        /// its message, takes focus if it is enabled, and makes the method return false; role,
        /// group and extra text are not checked.
        /// </summary>
        private bool IsValidated()
        {
            if (HostTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Path to user template: Cannot be empty.");
                if (HostTextBox.IsEnabled)
                    HostTextBox.Focus();
                return false;
            }
            else if (PortTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("User template filename: Cannot be empty.");
                if (PortTextBox.IsEnabled)
                    PortTextBox.Focus();
                return false;
            }
            else if (SchemaTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Archive location: Cannot be empty.");
                if (SchemaTextBox.IsEnabled)
                    SchemaTextBox.Focus();
                return false;
            }
            else if (UserNameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Admin user name for system login: Cannot be empty.");
                if (UserNameTextBox.IsEnabled)
                    UserNameTextBox.Focus();
                return false;
            }
            else if (PasswordBox.Password.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Admin user password for system login: Cannot be empty.");
                if (PasswordBox.IsEnabled)
                    PasswordBox.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Text-box edits and password edits (below) both lead to the same comparison in
        /// InfoModified.
        /// </summary>
        private void InfoModified_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            InfoModified();
        }

        private void PassModified_Changed(object sender, RoutedEventArgs e)
        {
            InfoModified();
        }

        /// <summary>
        /// Acts only while import is enabled, that is, after a successful test. If any trimmed
        /// field differs from its Tag, import is disabled and ConnectButton is re-enabled, so a new
        /// test is needed. A Tag that was never set makes ToString throw, and the empty catch then
        /// leaves the buttons unchanged.
        /// </summary>
        private void InfoModified()
        {
            try
            {
                if (!ImportButton.IsEnabled)
                    return;

                bool same = false;

                same = TextOption.TextEquals(HostTextBox.Tag.ToString(), HostTextBox.Text.Trim());
                same = same && TextOption.TextEquals(PortTextBox.Tag.ToString(), PortTextBox.Text.Trim());
                same = same && TextOption.TextEquals(SchemaTextBox.Tag.ToString(), SchemaTextBox.Text.Trim());
                same = same && TextOption.TextEquals(UserNameTextBox.Tag.ToString(), UserNameTextBox.Text.Trim());
                same = same && TextOption.TextEquals(PasswordBox.Tag.ToString(), PasswordBox.Password.Trim());


                bool changed = !same;
                if (changed)
                {
                    ImportButton.IsEnabled = false;
                    ConnectButton.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Checks every highlighted grid row by setting Selected; submit uses this flag, not the
        /// highlight.
        /// </summary>
        private void BtnSelectRow_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UsersGrid.SelectedItems.Count > 0)
                {
                    int count = 0;
                    while (count < UsersGrid.SelectedItems.Count)
                    {
                        UserRecord u = (UserRecord)UsersGrid.SelectedItems[count];
                        u.Selected = true;
                        count++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the Selected check on every highlighted row.
        /// </summary>
        private void BtnUnselectRow_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UsersGrid.SelectedItems.Count > 0)
                {
                    int count = 0;
                    while (count < UsersGrid.SelectedItems.Count)
                    {
                        UserRecord u = (UserRecord)UsersGrid.SelectedItems[count];
                        u.Selected = false;
                        count++;
                    }
                }
            }
            catch { }
        }



        /// <summary>
        /// Passes the highlighted rows, not the checked ones, to a modal ChooseRole dialog along
        /// with this window and the manager's model; if no row is highlighted, nothing opens.
        /// </summary>
        private void BtnRoleDelegate_OnClick(object sender, RoutedEventArgs e)
        {
            List<UserRecord> selectedList = new List<UserRecord>();
            try
            {
                if (UsersGrid.SelectedItems.Count > 0)
                {
                    int count = 0;
                    while (count < UsersGrid.SelectedItems.Count)
                    {
                        UserRecord u = (UserRecord)UsersGrid.SelectedItems[count];
                        selectedList.Add(u);

                        count++;
                    }
                }
            }
            catch { }

            if (selectedList.Count > 0)
            {
                ChooseRole win = new ChooseRole(this, winUserManager.Model, selectedList);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Same as the role action, but opens ChooseGroups for the highlighted rows.
        /// </summary>
        private void BtnRoleGroup_OnClick(object sender, RoutedEventArgs e)
        {
            List<UserRecord> selectedList = new List<UserRecord>();
            try
            {
                if (UsersGrid.SelectedItems.Count > 0)
                {
                    int count = 0;
                    while (count < UsersGrid.SelectedItems.Count)
                    {
                        UserRecord u = (UserRecord)UsersGrid.SelectedItems[count];
                        selectedList.Add(u);

                        count++;
                    }
                }
            }
            catch { }

            if (selectedList.Count > 0)
            {
                ChooseGroups win = new ChooseGroups(this, winUserManager.Model, selectedList);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Enables or disables the four row-action buttons; nothing is hidden.
        /// </summary>
        private void SetReportVisibility(bool isVisible)
        {
            SelectAllButton.IsEnabled = isVisible;
            DeselectAllButton.IsEnabled = isVisible;
            ChooseRoleButton.IsEnabled = isVisible;
            ChooseGroupsButton.IsEnabled = isVisible;
        }

        /// <summary>
        /// The row-action buttons end up enabled exactly when at least one grid row is highlighted.
        /// </summary>
        private void DgUsers_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                SetReportVisibility(false);
                bool selected = UsersGrid.SelectedItems.Count > 0;
                if (selected)
                {
                    SetReportVisibility(true);
                }
            }
            catch { }
        }
    }
}
