/*
 * Lets the user view and change the address of the local service, then saves it to the
 * application's config file. On load, ConfigureWindow splits the current service URL into three
 * controls and locks them; the Change button toggles between editing and restoring the original
 * values. Connect builds a candidate URL and installs it through ServiceRequestHandler's static
 * setter. It then checks the URL with a test request and only writes it into the user settings
 * section of the exe config after the test succeeds. Every failure path puts the previous URL
 * back, and a full success opens the splash window and closes this one.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Windows;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ConfigServiceWindow.xaml
    /// </summary>
    public sealed partial class ConfigServiceWindow : Window
    {
        //============================================================================================
        #region PRIVATE MEMBERS
        private ServiceRequestHandler communicator = null;
        #endregion
        //============================================================================================

        //============================================================================================
        #region CONSTRUCTORS
        public ConfigServiceWindow(ServiceRequestHandler comm)
        {
            InitializeComponent();
            Title = GlobalConstants.appTitle + "- Configure Local APP Server";

            // The window is owned by the main window instance, so it stays above that window and
            // closes with it.
            Owner = MainWindow.Instance;
            communicator = comm;

            // Must run after InitializeComponent, because it writes into the named controls
            // created there.
            this.ConfigureWindow();

            ResizeMode = ResizeMode.NoResize;
        }//method
        #endregion
        //============================================================================================

        //============================================================================================
        #region PRIVATE METHODS
        private void ConfigureWindow()
        {
            // Reads the URL currently in use so the form can show its parts; the out values stay
            // empty unless validation fills them.
            string urlString = ServiceRequestHandler.GetServiceUrl();
            string serverName = string.Empty;
            string serverHost = string.Empty;
            bool useSSL = false;

            // Only a URL that ConfigUtil can split gets shown in read-only mode; otherwise the
            // fields stay editable and Change is hidden.
            if (ConfigUtil.ValidateUrlComponents(urlString, out serverName, out serverHost, out useSSL) == true)
            {
                this.HostTextBox.Text = serverName;
                this.ServiceNameTextBox.Text = serverHost;
                this.SecureCheckBox.IsChecked = useSSL;

                // The Tag of each control keeps the original value, so btnEdit_Click can put it
                // back when the user cancels an edit.
                this.HostTextBox.Tag = serverName;
                this.ServiceNameTextBox.Tag = serverHost;
                this.SecureCheckBox.Tag = useSSL;

                // Fields start locked; EditButton.Tag 0 means the next click enters edit mode, and
                // 1 means the next click cancels the edit.
                HostTextBox.IsReadOnly = true;
                ServiceNameTextBox.IsReadOnly = true;
                SecureCheckBox.IsEnabled = false;
                EditButton.Tag = 0;
            }
            else
            {
                // With no valid current URL there is nothing to revert to, so the edit toggle is
                // hidden and the editable fields are used directly.
                EditButton.Visibility = Visibility.Collapsed;
            }
        }//method

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled and the cursor shows busy while the test request runs;
                // the finally block undoes both on every exit, including the early returns.
                SaveButton.IsEnabled = false;
                this.Cursor = Cursors.AppStarting;

                // IsChecked is a nullable bool, so comparing with true turns null (indeterminate)
                // into false.
                bool useSSL = SecureCheckBox.IsChecked == true ? true : false;
                string serverName = HostTextBox.Text.Trim();
                string serverHost = ServiceNameTextBox.Text.Trim();
                // The URL is built before the fields are validated, but it is only used after both
                // checks below pass.
                string urlString = ConfigUtil.GetServerServiceURL(serverName, serverHost, useSSL);

                // After trimming, an input of only spaces has length 0 and is rejected here, with
                // focus moved back to the offending box.
                if (serverName.Length <= 0)
                {
                    MessageDialog.ShowWarning("Invalid server or service name. Please provide valid server or service name.");
                    HostTextBox.Focus();
                    return;
                }

                if (serverHost.Length <= 0)
                {
                    MessageDialog.ShowWarning("Invalid server host. Please provide valid server host.");
                    ServiceNameTextBox.Focus();
                    return;
                }

                //save new URL, 
                //test URL
                //if test succeeds save XML settings
                string previousUrl = ServiceRequestHandler.GetServiceUrl();
                // The candidate URL is installed before TestConnect runs, and each failure path
                // below restores previousUrl so a rejected address is not left active.
                ServiceRequestHandler.SetServiceUrl(urlString);

                if (TestConnect() == true)
                {
                    // A good test is not enough: if the config file cannot be written, the
                    // in-memory URL is rolled back too, keeping memory and file in step.
                    if (SaveServerServiceSettings() == false)
                    {
                        ServiceRequestHandler.SetServiceUrl(previousUrl);
                        return;
                    }

                    // On full success the application restarts its startup flow from the splash
                    // window, and this window closes.
                    SplashWindow sw = new SplashWindow();
                    sw.Show();
                    this.Close();
                }
                else
                {
                    // A failed or non-"ok" test leaves the saved settings untouched and only
                    // restores the in-memory URL.
                    ServiceRequestHandler.SetServiceUrl(previousUrl);
                    MessageDialog.ShowWarning("Path does not point to a valid SCL server host. Please provide a valid server host name.");
                }
            }
            finally
            {
                SaveButton.IsEnabled = true;
                this.Cursor = null;
            }
        }//method

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }//method

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds a boxed int set by ConfigureWindow or by this method, so the unboxing
            // cast expects exactly an int.
            int param = (int)EditButton.Tag;
            bool doCommit = param == 0;

            if (doCommit == true)
            {
                HostTextBox.IsReadOnly = false;
                ServiceNameTextBox.IsReadOnly = false;
                SecureCheckBox.IsEnabled = true;
                EditButton.Tag = 1;
                EditButton.Content = "Cancel";
            }
            else
            {
                // Cancel path: restores the values saved in each Tag when the window was set up,
                // discarding whatever the user typed.
                HostTextBox.Text = HostTextBox.Tag.ToString();
                ServiceNameTextBox.Text = ServiceNameTextBox.Tag.ToString();
                // The bool stored in the Tag becomes "True" or "False" through ToString, which
                // bool.Parse turns back into the value.
                SecureCheckBox.IsChecked = bool.Parse(SecureCheckBox.Tag.ToString());

                HostTextBox.IsReadOnly = true;
                ServiceNameTextBox.IsReadOnly = true;
                SecureCheckBox.IsEnabled = false;
                EditButton.Tag = 0;
                EditButton.Content = "Change";
            }
        }//method

        private bool TestConnect()
        {
            bool success = false;

            try
            {
                // A TestConnect request to the "Verification.do" endpoint through a fresh handler,
                // which also replaces the communicator field.
                RequestGenerator request = new RequestGenerator(PrototypeModules.System, PrototypeAction.TestConnect, "Verification.do");
                communicator = new ServiceRequestHandler();
                ResponseReader response = communicator.SendRequest(request, false);

                if (response.IsSuccess)
                {
                    // The test passes only when the call reports success and the response body
                    // matches "ok" as judged by TextOption.TextEquals.
                    if (TextOption.TextEquals(response.Response, "ok"))
                    {
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during the request counts as a failed test rather than reaching
                // the click handler.
                success = false;
            }

            return success;
        }//method

        private bool SaveServerServiceSettings()
        {
            bool resultOk = false;

            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // A null XmlResolver stops XmlDocument from resolving external resources such as
                // DTDs while loading the config file.
                doc.XmlResolver = null;
                // The path is that of the executable's own config file
                // (ConfigurationUserLevel.None), and it is saved back to the same path below.
                doc.Load(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath);

                // Without a userSettings node nothing is written and the method returns false
                // without a warning, so the caller rolls back the URL.
                System.Xml.XmlNode applicationSettingsNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChild(doc.DocumentElement, "userSettings");

                if (applicationSettingsNode != null)
                {
                    // Looks for the setting element whose name attribute is "Setting"; if it
                    // exists, its value attribute is overwritten with the URL now installed.
                    System.Xml.XmlNode serialzerNode = Prototype.Business.Model.Lib.XMLQuery.GetSingleChildWithAttribute(applicationSettingsNode, "setting", "name", "Setting");

                    if (serialzerNode != null)
                    {
                        Prototype.Business.Model.Lib.XMLQuery.SetAttribute(serialzerNode, "value", ServiceRequestHandler.GetServiceUrl());

                        doc.Save(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath);
                        resultOk = true;
                    }
                    else
                    {
                        // When no such setting exists, a new element is appended under
                        // userSettings and given both its name and value attributes before saving.
                        serialzerNode = doc.CreateElement("setting");
                        applicationSettingsNode.AppendChild(serialzerNode);

                        Prototype.Business.Model.Lib.XMLQuery.SetAttribute(serialzerNode, "name", "Setting");
                        Prototype.Business.Model.Lib.XMLQuery.SetAttribute(serialzerNode, "value", ServiceRequestHandler.GetServiceUrl());

                        doc.Save(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath);
                        resultOk = true;
                    }
                }

                // Marks the section for re-reading, so later ConfigurationManager reads of
                // userSettings come from the saved file rather than the cached copy.
                System.Configuration.ConfigurationManager.RefreshSection("userSettings");
            }
            catch (Exception)
            {
                // Load, save or refresh errors are reported once here and reported to the caller
                // as false.
                resultOk = false;
                MessageDialog.ShowWarning("Failed saving current server configuration.");
            }

            return resultOk;
        }//method
        #endregion
        //============================================================================================

        //============================================================================================
        #region EVENT HANDLERS
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from setting focus is ignored, so the window still opens.
                this.HostTextBox.Focus();
            }
            catch
            {
                ; //do nothing
            }
        }//method
        #endregion
        //============================================================================================
    }//class
}//namespace
