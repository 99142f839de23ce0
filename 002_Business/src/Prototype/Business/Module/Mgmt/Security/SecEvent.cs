using System;

namespace Prototype.Business.Module.Mgmt.Security
{
    /// <summary>
    /// Events of the security log.
    /// </summary>
    public static class SecEvent
    {
        public const string USER_SIGN_IN = "USER_SIGN_IN";
        public const string USER_SIGN_IN_FAILED = "USER_SIGN_IN_FAILED";
    }
}
