using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Status codes and texts of the sign-in and password requests.
    /// </summary>
    public static class ErrorString
    {
        public const string ERR_SIGN_IN_ACCESS_DENIED = "ERR_SIGN_IN_ACCESS_DENIED";
        public const string ERR_SIGN_IN_DS_FILE_NOT_FOUND = "ERR_SIGN_IN_DS_FILE_NOT_FOUND";
        public const string ERR_SIGN_IN_DS_NOT_FOUND = "ERR_SIGN_IN_DS_NOT_FOUND";
        public const string ERR_SIGN_IN_DS_NOT_PROVIDED = "ERR_SIGN_IN_DS_NOT_PROVIDED";
        public const string ERR_SIGN_IN_INCORRECT_CREDENTIALS = "ERR_SIGN_IN_INCORRECT_CREDENTIALS";
        public const string ERR_SIGN_IN_LOCKED = "ERR_SIGN_IN_LOCKED";
        public const string ERR_SIGN_IN_NOT_ACTIVE = "ERR_SIGN_IN_NOT_ACTIVE";
        public const string ERR_SIGN_IN_NO_DATASTORE_FOUND = "ERR_SIGN_IN_NO_DATASTORE_FOUND";
        public const string ERR_SIGN_IN_OTHER_SESSION_EXISTS = "ERR_SIGN_IN_OTHER_SESSION_EXISTS";
        public const string ERR_SIGN_IN_SUCCESSFUL = "ERR_SIGN_IN_SUCCESSFUL";
        public const string ERR_SIGN_OUT_NO_CHANGE_PASSWORD = "ERR_SIGN_OUT_NO_CHANGE_PASSWORD";
        public const string ERR_SIGN_OUT_SAME_PASSWORD = "ERR_SIGN_OUT_SAME_PASSWORD";
        public const string MSG_SIGN_IN_ACCESS_DENIED = "Access denied: incorrect user name or password";
        public const string MSG_SIGN_IN_DS_FILE_NOT_FOUND = "The data store file was not found.";
        public const string MSG_SIGN_IN_DS_NOT_FOUND = "The data store was not found.";
        public const string MSG_SIGN_IN_DS_NOT_PROVIDED = "No data store was given with the user name.";
        public const string MSG_SIGN_IN_INCORRECT_CREDENTIALS = "Incorrect user name or password.";
        public const string MSG_SIGN_IN_INCORRECT_DS_CRENDENTIAL = "Incorrect user name or password";
        public const string MSG_SIGN_IN_LOCKED = "The user account is locked.";
        public const string MSG_SIGN_IN_NOT_ACTIVE = "The user account is not active.";
        public const string MSG_SIGN_IN_NO_DATASTORE_FOUND = "No data store is set up.";
        public const string MSG_SIGN_IN_OTHER_SESSION_EXISTS = "The user is signed in on another machine.";
        public const string MSG_SIGN_OUT_NO_CHANGE_PASSWORD = "The new password is the same as the old one.";
        public const string MSG_SIGN_OUT_SAME_PASSWORD = "The old password is not correct.";
    }
}
