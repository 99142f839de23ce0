/*
 * Collects a user name and password, then either opens a local configuration window or
 * authenticates against the server and opens the next window. When a ServiceRequestHandler was
 * passed in, the user name must be SysAdmins. Unless that handler reports both a request in
 * progress and a remote call made, the password is only compared with a configuration password
 * that opens ConfigServiceWindow. Otherwise ConfirmLogin sends an authenticate request, fills the
 * active session from the response, handles password-change prompts and may replace the host and
 * port fields, which is why it must run before MainWindow is created with them.
 */
using System;
using Prototype.Business;
using Prototype.Business.Model.Lib;
using System.Windows;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Config;
using Prototype.Business.Module.Mgmt.Common;

namespace Prototype
{
    /// <summary>
    ///     Interaction logic
    /// </summary>
    public sealed partial class LoginWindow : Window
    {
        private ServiceRequestHandler _BusinessLogic = null;             // business logic..
        /// <summary>
        /// Default host and port handed to MainWindow.ApplyPendingChange; ConfirmLogin overwrites
        /// both when the response carries a non-empty alarm endpoint host.
        /// </summary>
        private string _Host       = "203.0.113.10";
        private string _PortNoStr  = "1000";

        /// <summary>
        ///   constructor
        /// </summary>
        public LoginWindow(ServiceRequestHandler bl)
        {
            this.InitializeComponent();

            this.Title = GlobalConstants.GetProductDescription() + " ( Login )";
            ResizeMode = System.Windows.ResizeMode.NoResize;

           _BusinessLogic = bl;

            // Only under an attached debugger: the user name is prefilled with a test account and
            // the password is left empty.
            if(System.Diagnostics.Debugger.IsAttached)
            {
                UserNameTextBox.Text  = String.Empty;
                PasswordInput.Password = String.Empty;

                UserNameTextBox.Text = "testuser";
                PasswordInput.Password = String.Empty;
            }
        }

        /// <summary>
        ///     Ok clicked to validate entered details...
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling the button blocks a second submission while the request runs; the
                // finally block re-enables it on every path, including each early return.
                LoginButton.IsEnabled = false;
                this.Cursor = System.Windows.Input.Cursors.AppStarting;

                String userName            = this.UserNameTextBox.Text.Trim();
                String passwd               = this.PasswordInput.Password;

                if(userName.Length <= 0)
                {
                    MessageDialog.ShowWarning(
                            "Please enter User Name");
                    this.UserNameTextBox.Focus();
                    return;
                }

                if(passwd.Length <= 0)
                {
                    MessageDialog.ShowWarning(
                            "Please enter Password");
                    this.PasswordInput.Focus();
                    return;
                }

                // With no handler passed in, all of these local checks are skipped and the
                // credentials go straight to ConfirmLogin.
                if(_BusinessLogic != null)
                {
                    if(!TextOption.TextEquals(userName, "SysAdmins"))
                    {
                        MessageDialog.ShowWarning(
                            "To use this local version please enter User Name: SysAdmins");
                        this.UserNameTextBox.Focus();
                        return;
                    }

                    // The server login is reached only when both flags are true. If either is
                    // false, the only accepted password is the configuration one, compared
                    // case-sensitively, and any other entry is rejected here without contacting
                    // the server.
                    if(!(_BusinessLogic.GetRequestInProgress()
                        && _BusinessLogic.GetRemoteCallMade()))
                    {
                        if(TextOption.TextEqualsWithCase(passwd, "<CONFIG_PASSWORD>"))
                        {
                            ConfigServiceWindow serWnd = new ConfigServiceWindow(_BusinessLogic);
                            // The configuration window replaces this one; no session is created on
                            // this path.
                            serWnd.Show();
                            this.Close();
                            return;
                        }
                        else
                        {
                            MessageDialog.ShowWarning(
                                "Sorry one or more errors were detected in the User Name And password entered");
                            this.PasswordInput.Focus();
                            return;
                        }
                    }
                }

                // If we get here the ws is connected and configured..
                bool auth = ConfirmLogin(userName, passwd);

                // return back to calling window..
                if(auth)
                {
                    // we are done, so open the next window and close this one
                    if(_BusinessLogic != null && _BusinessLogic.GetRetryEnabled())
                    {
                        // When retry is enabled on the handler, the user goes to the system admin
                        // window instead of the main window.
                        SysAdminWindow.OpenWindow();
                    }
                    else
                    {
                        MainWindow wnd = new MainWindow();
                        // By now _Host and _PortNoStr hold either the defaults or the override
                        // read by ConfirmLogin.
                        wnd.ApplyPendingChange(_Host, _PortNoStr);
                        wnd.Show();
                    }
                    this.Close();
                }

            }
            finally
            {
                this.Cursor = null;
                LoginButton.IsEnabled = true;
            }
        }

        /// <summary>
        ///   Cancel click...
        /// </summary>

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        ///  Send a message to the server to authenticate the user
        /// </summary>
        private bool ConfirmLogin(string userName, String passwd )
        {
            // Stays false unless the response reports success; a refused password change also
            // returns false after shutting the application down.
            bool          _loggedIn = false;

            // Build a logon request
            RequestGenerator request =
                new RequestGenerator(
                PrototypeModules.AUTHENTICATE,
                PrototypeAction.DO,
                "SessionDetails");

            request.AddItem(RequestVars.U_USER_AUTH_USERNAME, userName);

            // encrypt the details.
            DateFormatter _encrypt = new DateFormatter();
            // The password is replaced by the output of _encrypt.Encrypt before it is added, so
            // the typed text itself is not placed in the request.
            passwd = _encrypt.Encrypt(passwd);

            request.AddItem(RequestVars.U_USER_AUTH_PASSWORD, passwd);
            request.AddItem(RequestVars.U_USER_AUTH_MACHINE_ID, AppState._VersionInfo);
            request.AddItem("USERLEVEL", "JUST_REMOVE_THIS");

            // Perform the request
            ServiceRequestHandler http = new ServiceRequestHandler();
            // The request goes through a newly created handler rather than the _BusinessLogic
            // instance given to the constructor.
            ResponseReader response = http.SendRequest(request, true);

            // set message in display box from the response reader obj
            if(response.IsSuccess)
            {
                // Session data and user role authorization are both built from the same successful
                // response and stored on the shared ActiveSession instance.
                ActiveSession.Instance.Session = AssignSessionInfo(response);
                ActiveSession.Instance.UserRoleDet = new UserAutherization(response);

                string host = response.GetAttributeValue("gmapHost");
                string port = response.GetAttributeValue("gmapPort");
                // gmapHost and gmapPort become the application's system URI regardless of the
                // override handled below.
                AppState.SetSysUri(host, port);

                // Save host and port details for user who logged
                try
                {
					string h = response.GetAttributeValue("alarmEndpointHost");
					string p = response.GetAttributeValue("alarmEndpointPort");

                    // Only a non-empty host triggers the override, and the port is then copied as
                    // returned, even if it is empty. Any exception while reading leaves the
                    // defaults in place.
                    bool hostnameOverrideExists
                        = (!TextOption.IsEmpty(h));
                    if (hostnameOverrideExists)
                    {
                        this._Host = h;
                        this._PortNoStr = p;
                    }
                }
                catch{}

                string  userRole        = response.GetAttributeValue("userLogs");

                // A userLogs value of YES forces a password change before login finishes; PASSWORD
                // EXPIRED only offers one.
                if(TextOption.TextEquals(userRole, "YES"))
                {
                    string message = response.GetAttributeValue("passwdMsg");
                    MessageDialog.ShowInformation(message);
                    ChangePWDWindow dlg = new ChangePWDWindow(2);

                    // The login window is hidden while the change dialog runs and is not shown
                    // again. A false dialog result shuts the whole application down and reports
                    // failure.
                    this.Hide();
                    bool? result = dlg.ShowDialog();
                    if(result == false)
                    {
                        _loggedIn = false;
                        // note: just close all, as window hasn't been fully shown at this stage
                        System.Windows.Application.Current.Shutdown();
                        return _loggedIn;
                    }
                }
                else if(TextOption.TextEquals(userRole, "PASSWORD EXPIRED"))
                {
                    string optionToChange =
                        response.GetAttributeValue("passwdChange");

                    if(TextOption.TextEquals(optionToChange, "YES"))
                    {
                        string message = response.GetAttributeValue("passwdMsg");
                        // Declining, or any outcome of the change dialog, still lets the login
                        // succeed, since the result is not examined.
                        if(MessageDialog.ConfirmYesNo(message))
                        {
                            ChangePWDWindow dlg = new ChangePWDWindow(1);
                            bool? result = dlg.ShowDialog();
                            dlg.Close();
                        }
                    }
                }

                _loggedIn = true;
            }

            return _loggedIn;
        }

        /// <summary>
        ///     Converts the Response object to a SessionInfo Object..
        /// </summary>
        private UserSessionInfo AssignSessionInfo(
          ResponseReader response)
        {
          // Maps response attributes into a UserSessionInfo; the user name and machine id are read
          // back using the request's own key names.
          String  _sessionID      = response.GetAttributeValue(
            ResponseVars.P_DATASTORE_ID);
          String _empId           = response.GetAttributeValue(
            ResponseVars.P_USER_ID);
          String _userName        = response.GetAttributeValue(
            RequestVars.U_USER_AUTH_USERNAME);
          String _appIdValue      = response.GetAttributeValue(
            RequestVars.U_USER_AUTH_MACHINE_ID);
          String _activityAccept  = response.GetAttributeValue(
            ResponseVars.P_ACTIVITY_ID);
          String _ipAddressQry    = response.GetAttributeValue(
            ResponseVars.P_USER_IP_ADDRESS);
          String _loginStatus     = response.GetAttributeValue(
            ResponseVars.P_SERVER_INSTANCE_ID);

          // The admin-group flag comes from the returned user name matching SysAdmins, not from
          // the user role data.
          bool isSysAdminGp = TextOption.TextEquals(_userName, "SysAdmins");

          string appId = PrototypeConstants.APPID_FULLUSER;
          // Desktop edition builds get the open-source application id; all other builds keep the
          // full-user id.
          if(GlobalConstants.IsDesktopEdition()) appId = PrototypeConstants.APPID_OPENSOURCE;

          // Save into ClientSession Data.
          UserSessionInfo _session         = new UserSessionInfo(
            _sessionID,
            _empId,
            _userName,
            _appIdValue,
            _activityAccept,
            appId,
            isSysAdminGp,
            _loginStatus);

          // The IP address is not a constructor argument, so it is set on the finished object.
          _session.IPAddress = _ipAddressQry;


          return _session;
        }

        /// <summary>
        ///     Called when the window is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focuses the user name box on load; focus failures are ignored.
                UserNameTextBox.Focus();
            }
            catch
            {
            }
        }
    }
}
