using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Request items of the sign-in, sign-out and password requests.
    /// </summary>
    public static class RequestVars
    {
        public const string U_LOGIN_COMMON = "SysAdmins";
        public const string U_SESSION_ID = "U_SESSION_ID";
        public const string U_USER_AUTH_MACHINE_ID = "U_USER_AUTH_MACHINE_ID";
        public const string U_USER_AUTH_PASSWORD = "U_USER_AUTH_PASSWORD";
        public const string U_USER_AUTH_USERNAME = "U_USER_AUTH_USERNAME";
        public const string U_USER_UPDATE_PASSWORD_NEW = "PSNEW";
        public const string U_USER_UPDATE_PASSWORD_SECRET = "PSOLD";
    }
}
