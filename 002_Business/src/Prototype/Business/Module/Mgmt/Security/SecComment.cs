using System;

namespace Prototype.Business.Module.Mgmt.Security
{
    /// <summary>
    /// Comments of the security log.
    /// </summary>
    public static class SecComment
    {
        public const string USER_SIGN_IN_FAILED_HAS_ACTIVE_SESSIONS = "Sign-in failed: the user has an active session. ";
        public const string USER_SIGN_IN_FAILED_INACTIVE = "Sign-in failed: the user is not active.";
        public const string USER_SIGN_IN_FAILED_INCORRECT_DS_CRENDENTIAL = "Sign-in failed: incorrect user name or password.";
        public const string USER_SIGN_IN_FAILED_LOCKED = "Sign-in failed: the user is locked.";
        public const string USER_SIGN_IN_FAILED_MAX_ATTEMPT_EXCEED = "Sign-in failed: the allowed number of attempts was exceeded; the user is locked.";
        public const string USER_SIGN_IN_INCORRECT_CREDENTIALS = "Sign-in failed: incorrect user name or password.";
    }
}
