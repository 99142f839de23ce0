/*
 * Asks again for the password after the session has expired and renews the session with the
 * service. The login click rejects an empty password. ReLogin then encrypts it and sends a LOGIN
 * request marked as a re-login, together with the machine id. On success it stores the new session
 * id in the shared ActiveSession, registers the user and public ids with AppState and sets
 * DialogResult to true. A failed response leaves the window open for another try.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Prototype
{
    /// <summary>
    /// Prompt for password if session expires
    /// </summary>
    public sealed partial class ReLoginWindow : Window
    {
        public ReLoginWindow()
        {
            InitializeComponent();

            Title                           = GlobalConstants.appTitle + " - Session Expired";

            ResizeMode                      = ResizeMode.NoResize;
        }
        
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The finally block re-enables the button and resets the cursor on every exit,
            // including the early return for an empty password and any exception thrown by the
            // request.
            try
            {
                this.LoginButton.IsEnabled  = false;
                this.Cursor                 = Cursors.AppStarting;

                string password             = this.PasswordInput.Password;

                // An empty password is rejected here, so no request is sent, and focus goes back
                // to the box for a new entry.
                if (password.Length <= 0)
                {
                    MessageDialog.ShowWarning(LOGIN.PASSWORD_EMPTY);
                    this.PasswordInput.Focus();
                    return;
                }

                ReLogin(password);
            }
            finally
            {
                this.Cursor                 = null;
                this.LoginButton.IsEnabled  = true;
            }
        }

        

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult closes it and hands false
            // back to the caller.
            DialogResult                    = false;
        }

        private void ReLogin(string password)
        {
            RequestGenerator reqGen         = new RequestGenerator(PrototypeModules.WINDOW, PrototypeAction.WORK, OperationRequest.LOGIN);
            DateFormatter secCls            = new DateFormatter();
            // The password is encrypted as the sign-in encrypts it before it is added to the request.
            password                        = secCls.Encrypt(password);

            reqGen.AddItem(OperationRequest.LoginInfo.PASSWORD, password);
            // The current session id travels in the request's session and comes back as the
            // response's SESSION_ID; the machine id is the one the sign-in sent.
            reqGen.AddItem(RequestVars.U_USER_AUTH_MACHINE_ID, AppState._VersionInfo);
            reqGen.AddItem(OperationRequest.LoginInfo.ORIGINAL_ACTION, OperationRequest.LoginInfo.ORIGINAL_ACTION_RELOGIN);

            ServiceRequestHandler transporter   = new ServiceRequestHandler();
            ResponseReader response             = transporter.SendRequest(reqGen, true);

            if (response.IsSuccess == true)
            {
                // RegNewUser runs first, so the shared session already holds the renewed id before
                // the ids below are registered.
                RegNewUser(response);

                string alfusid                  = response.GetAttributeValue(PrototypeAttribute.ATTR_USER_ID);
                string alfpdid                  = response.GetAttributeValue(PrototypeAttribute.ATTR_PUBLIC_ID);
                string sessionId                = response.GetAttributeValue(OperationRequest.LoginInfo.SESSION_ID);
                AppState.AddUserSession(alfusid, alfpdid);
                LaunchMode newWindow            = new LaunchMode(sessionId);
                
                // Setting true closes the dialog and reports the renewal to the caller; on a
                // failed response this block is skipped and the window stays open.
                DialogResult                    = true;
            }
        }

        private void RegNewUser(ResponseReader response)
        {
            string sessionId                = response.GetAttributeValue(OperationRequest.LoginInfo.SESSION_ID);
            ActiveSession.Instance.Session.SessionID = sessionId;
        }

        private void window1_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception from focusing on load is swallowed, so it cannot stop the window from
            // opening.
            try
            {
                this.PasswordInput.Focus();
            }
            catch
            {
            }
        }
    }
}
