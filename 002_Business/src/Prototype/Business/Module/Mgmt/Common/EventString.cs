using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Events of the sign-in, sign-out and password requests.
    /// </summary>
    public static class EventString
    {
        public const string U_LOGIN = "SessionDetails";
        public const string U_SIGN_OUT = "U_SIGN_OUT";
        public const string U_USER_UPDATE_PASSWORD = "CHANGE_PASSWORD";
    }
}
