using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Response properties of the sign-in requests.
    /// </summary>
    public static class ResponseVars
    {
        public const string P_ACTIVITY_ID = "P_ACTIVITY_ID";
        public const string P_ASSIGNED_GROUP_COUNT = "P_ASSIGNED_GROUP_COUNT";
        public const string P_DATASTORE_ID = "P_DATASTORE_ID";
        public const string P_LAST_ACCESSED_PAGE = "P_LAST_ACCESSED_PAGE";
        public const string P_P_IS_ADMIN = "P_P_IS_ADMIN";
        public const string P_P_MODULE_OVERRIDE = "P_P_MODULE_OVERRIDE";
        public const string P_P_MODULE_PUB = "P_P_MODULE_PUB";
        public const string P_P_MODULE_TOOLS = "P_P_MODULE_TOOLS";
        public const string P_P_MODULE_VAL = "P_P_MODULE_VAL";
        public const string P_P_MODULE_VIEW = "P_P_MODULE_VIEW";
        public const string P_P_PW_CHANGE = "passwdChange";
        public const string P_P_PW_STATUS = "userLogs";
        public const string P_P_PW_STATUS_MSG = "passwdMsg";
        public const string P_P_SECTIONS = "P_P_SECTIONS";
        public const string P_P_TOTAL_SESSION_HOURS = "P_P_TOTAL_SESSION_HOURS";
        public const string P_P_TOTAL_SESSION_MINS = "P_P_TOTAL_SESSION_MINS";
        public const string P_P_VALUE_PW_STATUS_CHANGE = "YES";
        public const string P_P_VALUE_PW_STATUS_PROMPT = "PASSWORD EXPIRED";
        public const string P_SERVER_INSTANCE_ID = "P_SERVER_INSTANCE_ID";
        public const string P_TOTAL_ASSIGNED_GROUP = "P_TOTAL_ASSIGNED_GROUP";
        public const string P_USER_AUTH_LDAP = "userAuthLdap";
        public const string P_USER_ID = "P_USER_ID";
        public const string P_USER_IP_ADDRESS = "P_USER_IP_ADDRESS";
    }
}
