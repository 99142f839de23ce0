/*
 * A login dialog that collects a user name and password and returns them to the code that opened
 * it. The login handler checks that both fields are non-empty, then stores the trimmed name in
 * UserName and the password through SetPassword. It sets DialogResult to true, which closes a
 * window shown with ShowDialog; Cancel sets it to false. The caller reads UserName and GetPassword
 * after the dialog returns true.
 */
using Prototype.Business.Model.Config;
using System;
using System.Windows;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for CredentialsWindow.xaml
    /// </summary>
    public sealed partial class CredentialsWindow : Window
    {
        //============================================================================================
        #region PRIVATE MEMBERS
        private string passwordValue;
        #endregion
        //============================================================================================

        //============================================================================================
        #region PUBLIC PROPERTIES
        public string UserName { get; set; }
        #endregion
        //============================================================================================

        //============================================================================================
        #region CONSTRUCTORS
        public CredentialsWindow(string windowTitle, Window owner)
        {
            InitializeComponent();
            Title = windowTitle;
            // Setting the owner keeps the dialog above the window that opened it.
            Owner = owner;
            ResizeMode = ResizeMode.NoResize;
        }
        #endregion
        //============================================================================================

        //============================================================================================
        #region PUBLIC METHODS
        public string GetPassword()
        {
            // Returns null until a successful login click or an outside call to SetPassword has
            // stored a value.
            return passwordValue;
        }//method

        public void SetPassword(string password)
        {
            passwordValue = password;
        }//method
        #endregion
        //============================================================================================

        //============================================================================================
        #region EVENT HANDLERS
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OkButton.IsEnabled = false;
                this.Cursor = Cursors.AppStarting;

                // The variable named serverName holds the trimmed user name typed in
                // UserNameTextBox.
                string serverName = UserNameTextBox.Text.Trim();
                // Leading and trailing spaces in the password are kept, since they may be part of
                // the password itself.
                string password = PasswordInput.Password; //dont Trim()

                if (serverName.Length <= 0) 
                {
                    MessageDialog.ShowWarning("Invalid server or service name. Please provide valid server or service name.");
                    UserNameTextBox.Focus();
                    return;
                }

                // Only an empty password is rejected; a password of spaces passes, because it is
                // not trimmed.
                if (password.Length <= 0) 
                {
                    MessageDialog.ShowWarning("Empty Password.");
                    PasswordInput.Focus();
                    return;
                }

                UserName = serverName;
                SetPassword(password);
                // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
                // return true; the finally block still runs afterwards.
                DialogResult = true;
            }
            finally
            {
                this.Cursor = null;
                OkButton.IsEnabled = true;
            }
        }//method

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns false to the ShowDialog caller, and UserName and the password keep whatever
            // values they held before.
            DialogResult = false;
        }//method

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus goes to the user name box on load; any exception is swallowed, so loading
                // continues.
                this.UserNameTextBox.Focus();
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
