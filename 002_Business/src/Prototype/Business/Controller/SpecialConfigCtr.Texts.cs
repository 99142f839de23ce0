using System;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// The texts that SpecialConfigCtr puts together into its failure, security-log and
    /// password-status messages.
    /// </summary>
    public partial class SpecialConfigCtr
    {
        private const string STR_1 = " attempt(s) remaining.";
        private const string STR_2 = " Active session: ";
        private const string STR_3 = "]";
        private const string STR_4 = " Requested from: ";
        private const string STR_5 = "|";
        private const string STR_6 = "Your password has expired. Please change your password.";
        private const string STR_7 = "Your password will expire in ";
        private const string STR_8 = " days. Do you want to change your password now?";
        private const string STR_9 = "Your password will expire today. Do you want to change your password now?";
        private const string STR_10 = "Your password will expire tomorrow. Do you want to change your password now?";
    }
}
