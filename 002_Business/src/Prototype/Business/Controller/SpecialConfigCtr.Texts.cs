using System;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// The texts that SpecialConfigCtr puts together into its failure, security-log and
    /// password-status messages.
    /// </summary>
    public partial class SpecialConfigCtr
    {
        private const string MSG_ATTEMPTS_REMAINING = " attempt(s) remaining.";
        private const string MSG_ACTIVE_SESSION = " Active session: ";
        private const string CLOSE_BRACKET = "]";
        private const string MSG_REQUESTED_FROM = " Requested from: ";
        private const string MODULE_SEPARATOR = "|";
        private const string MSG_PASSWORD_EXPIRED = "Your password has expired. Please change your password.";
        private const string MSG_PASSWORD_EXPIRES_IN = "Your password will expire in ";
        private const string MSG_DAYS_CHANGE_PASSWORD_NOW = " days. Do you want to change your password now?";
        private const string MSG_PASSWORD_EXPIRES_TODAY = "Your password will expire today. Do you want to change your password now?";
        private const string MSG_PASSWORD_EXPIRES_TOMORROW = "Your password will expire tomorrow. Do you want to change your password now?";
    }
}
