/*
 * Dialog that changes the current user's password. The constructor loads the password policy from
 * the server into the g* fields. btnChange_Click then checks the three boxes in a fixed order and
 * validates the new password against that policy through IsPasswordValid. Only if every check
 * passes does ChangePassword run the old and new values through Encrypt and send a CHANGE_PASSWORD
 * save request. DialogResult becomes true only on a successful save and false on cancel.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Windows;
using System.Windows.Input;

using Prototype.Business;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ChangePWDWindow.xaml
    /// </summary>
    public sealed partial class ChangePWDWindow : Window
    {
        /// <summary>
        /// Policy defaults, used when the policy request fails: minimum length 8 with all four
        /// rules enabled. LoadPasswordSecurity overwrites them on success.
        /// </summary>
        private int gPasswordSecurity = 8;
        private bool gPasswordLengthval = true;
        private bool gPasswordCaseval = true;
        private bool gPasswordCharval = true;
        private bool gPasswordSpeval = true;
        /// <summary>
        /// Becomes true only after all five policy values have parsed, so callers can tell whether
        /// the defaults are still in force.
        /// </summary>
        public bool policyLoaded = false;

        private int mChangeMode = 0;

        #region :: Constructor ::

        public ChangePWDWindow(int changeMode)
        {
            InitializeComponent();
            mChangeMode = changeMode;

            Title = GlobalConstants.appTitle + " :: Change Password";
            ResizeMode = ResizeMode.NoResize;

            // With no main window to position against, the dialog is centred on the screen
            // instead.
            if (MainWindow.Instance == null)
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            
            // The policy request is a server round trip made in the constructor, so the rules are
            // known before the dialog is shown.
            LoadPasswordSecurity();
        }

        #endregion

        #region :: Load security settings ::

        private void LoadPasswordSecurity()
        {
            this.Cursor = Cursors.AppStarting;

            RequestGenerator gen = new RequestGenerator(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "PASSWORD_SECURITY_SETTINGS");
            ServiceRequestHandler transportClient = new ServiceRequestHandler();
            ResponseReader res = transportClient.SendRequest(gen, true);

            if (res.IsSuccess)
            {
                // bool.Parse accepts only True or False, in any case, and int.Parse only an
                // integer. Any other value throws out of the constructor. Fields parsed before the
                // failure keep their new values, and policyLoaded stays false.
                gPasswordLengthval = bool.Parse(res.GetAttributeValue("PWDLENEBL"));
                gPasswordSecurity = int.Parse(res.GetAttributeValue("PWDLENSEC"));
                gPasswordCaseval = bool.Parse(res.GetAttributeValue("PWDCASEEBL"));
                gPasswordCharval = bool.Parse(res.GetAttributeValue("PWDCHAREBL"));
                gPasswordSpeval = bool.Parse(res.GetAttributeValue("PWDSPEEBL"));

                policyLoaded = true;
            }

            this.Cursor = null;
        }

        #endregion

        #region :: Loaded event ::

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                currentPasswordBox.Focus();
            }
            catch
            {
            }
        }

        #endregion

        #region :: Change Password click event ::

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                saveButton.IsEnabled = false;
                this.Cursor = Cursors.AppStarting;

                // The trimmed values are what get validated and sent, so leading or trailing
                // spaces in any box are dropped.
                string strPasswordOld = currentPasswordBox.Password.Trim();
                string strPasswordNew = newPasswordBox.Password.Trim();
                string strPasswordConfirm = confirmPasswordBox.Password.Trim();

                // The checks stop at the first failure, in this order: present password empty, new
                // password empty, policy check, confirmation empty, mismatch. Each return still
                // runs the finally block that restores the cursor and re-enables the button.
                if (strPasswordOld.Trim().Length <= 0)
                {
                    MessageDialog.ShowWarning("Present Password cannot be empty");
                    currentPasswordBox.Focus();

                    return;
                }

                if (strPasswordNew.Trim().Length <= 0)
                {
                    MessageDialog.ShowWarning("New Password cannot be empty");
                    newPasswordBox.Focus();

                    return;
                }

                // IsPasswordValid shows its own message listing the rules, so this branch only
                // moves focus.
                if (!IsPasswordValid(strPasswordNew))
                {
                    newPasswordBox.Focus();

                    return;
                }

                if (strPasswordConfirm.Trim().Length <= 0)
                {
                    MessageDialog.ShowWarning("Confirm Password cannot be empty");
                    confirmPasswordBox.Focus();

                    return;
                }

                if (!TextOption.TextEqualsWithCase(strPasswordNew, strPasswordConfirm))
                {
                    MessageDialog.ShowWarning("Password mismatch");
                    confirmPasswordBox.Focus();

                    return;
                }

                ChangePassword(strPasswordOld, strPasswordNew);
            }
            finally
            {
                this.Cursor = null;
                saveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Method to change password
        /// </summary>        
        /// <param name="strPasswordOld"></param>
        /// <param name="strPasswordNew"></param>
        private void ChangePassword(string strPasswordOld, string strPasswordNew)
        {
            DateFormatter obj = new DateFormatter();
            // Both values pass through Encrypt before being placed in the PSOLD and PSNEW items.
            strPasswordOld = obj.Encrypt(strPasswordOld);
            strPasswordNew = obj.Encrypt(strPasswordNew);

            RequestGenerator generator = new RequestGenerator(PrototypeModules.SECURITY_AUTHENTICATION, PrototypeAction.SAVE, "CHANGE_PASSWORD");

            generator.AddItem("PSOLD", strPasswordOld);
            generator.AddItem("PSNEW", strPasswordNew);

            ServiceRequestHandler transportClient = new ServiceRequestHandler();
            ResponseReader reader = transportClient.SendRequest(generator, true);

            // On failure the dialog stays open and this method shows no message. Setting
            // DialogResult on success closes a window opened with ShowDialog.
            if (reader.IsSuccess)
            {
                MessageDialog.ShowInformation("Password changed successfully");
                DialogResult = true;
            }
        }

        #endregion        

        #region :: Cancel change password click event ::

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

        #region :: Check password validity as per requirements ::

        /// <summary>
        /// Method that validates password complexity
        /// </summary>
        /// <param name="strPassword">Password to validate</param>
        /// <returns>true if validated else false</returns>
        private bool IsPasswordValid(string strPassword)
        {
            // Each enabled rule adds its line to the message and can clear blVal. Disabled rules
            // neither check nor appear.
            bool blVal = true;
            string strMsg = "Password must satisfy the below rules,\n\n";

            if (gPasswordLengthval)
            {
                strMsg += "Password length must be atleast " + gPasswordSecurity.ToString() + " characters long. \n";

                if (strPassword.Trim().Length < gPasswordSecurity)
                    blVal = false;
            }

            bool isUpperCase = false;
            bool isLowerCase = false;
            bool isHavingNumber = false;
            bool isHavingSpecialCharacter = false;

            // A single pass sets all four flags. A special character is anything that is neither a
            // letter, a digit nor a space. char.IsNumber also accepts non-ASCII numerals such as
            // superscripts.
            foreach (char password in strPassword.ToCharArray())
            {
                isLowerCase = isLowerCase || char.IsLower(password);
                isUpperCase = isUpperCase || char.IsUpper(password);
                isHavingNumber = isHavingNumber || char.IsNumber(password);
                if (!char.IsLetterOrDigit(password) && !TextOption.TextEquals(password.ToString(), " "))
                    isHavingSpecialCharacter = true;
            }

            // With the default policy, "Abcdef1!" passes: 8 characters, upper A, lower b, digit 1
            // and special !. "abc" fails the length, case, number and special rules.
            if (gPasswordCaseval)
            {
                strMsg += "Include both upper and lower case characters. \n";
                if (!(isUpperCase && isLowerCase))
                    blVal = false;
            }
            if (gPasswordCharval)
            {
                strMsg += "Include numbers (0-9). \n";
                if (!isHavingNumber)
                    blVal = false;
            }
            if (gPasswordSpeval)
            {
                strMsg += "Include special characters (e.g. ~!@#$%^*+=?). \n";
                if (!isHavingSpecialCharacter) blVal = false;
            }

            // The message lists every enabled rule, whether passed or not. With all rules disabled
            // the method returns true and shows nothing.
            if (!blVal)
            {
                MessageDialog.ShowInformation(strMsg);
            }

            return blVal;
        }

        #endregion
    }
}
