using System;
using System.Collections.Generic;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// The data store's session and security settings, read from its settings table (Sys_PROP)
    /// by name; a setting that is not stored reads as its default. Also the event names,
    /// request items and response names of the administration read requests.
    /// </summary>
    public class DatastoreSessionSettings
    {
        public const string ATTR_EVT_DET_ID = "PUNCH";
        public const string ATTR_EVT_STATUS_END_DT = "toDate";
        public const string ATTR_EVT_STATUS_MODULE = "userName";
        public const string ATTR_EVT_STATUS_START_DT = "fromDate";
        public const string ATTR_USER_GROUP_ID = "gusg_GroupID";
        public const string EVENT_FORCE_SIGNOFF = "EVENT_FORCE_SIGNOFF";
        public const string EVENT_SUCCESS = "EVENT_SUCCESS";
        public const string EVENT_TYPE_US_SIGNOFF = "EVENT_TYPE_US_SIGNOFF";
        public const string EVENT_TYPE_WG = "EVENT_TYPE_WG";
        public const string EVENT_WG_UPDATE = "EVENT_WG_UPDATE";
        public const string EVT_TYPE_LANRATRA_WORK_PD = "EVT_TYPE_LANRATRA_WORK_PD";
        public const string GET_MONITOR_EVENT_LIST = "GET_AUDIT_TRAIL";
        public const string GET_SECURITY_EVENT_LIST = "admseclogget";
        public const string GET_SINGLE_EVENT_DETAIL = "GET_PUNCH";
        public const string GET_USER = "gusr";
        public const string GET_USER_DEFINITION = "GETDIRGROUPS";
        public const string PASSWORD_POLICY = "CMD_Firewall_Setting_001";
        public const string READ_APPLICATION = "GETAPPS";
        public const string READ_BA_GROUP = "READ_BA_GROUP";
        public const string READ_CONFIG = "READ_CONFIG";
        public const string READ_LU_PRODUCT = "Refresh All From Main ";
        public const string READ_LU_REPOSITORY = "admrepos";
        public const string READ_ROLE_LIST = "READ_ROLE_LIST";
        public const string READ_USER_GROUP = "READ_USER_GROUP";
        public const string READ_USER_GROUP_MEMBERS = "gusgi";
        public const string READ_WG_FIREWALL = "CMD_Firewall_Setting_000";
        public const string RESET_MONITOR_ACTIVITY_LOG = "RESET_MONITOR_ACTIVITY_LOG";
        public const string RESET_MONITOR_EVENT_LIST = "RESET_MONITOR_EVENT_LIST";
        public const string RESP_ATTR_ENABLE_AUD = "RESP_ATTR_ENABLE_AUD";
        public const string RESP_ATTR_ENABLE_CS = "RESP_ATTR_ENABLE_CS";
        public const string RESP_ATTR_ENABLE_RU = "RESP_ATTR_ENABLE_RU";
        public const string RESP_ATTR_ENABLE_SEC = "RESP_ATTR_ENABLE_SEC";
        public const string RESP_ATTR_ENABLE_US = "RESP_ATTR_ENABLE_US";
        public const string RESP_ATTR_EVENT_ID = "RESP_ATTR_EVENT_ID";
        public const string RESP_ATTR_EVTDET_CONFIG_DOMAIN = "RESP_ATTR_EVTDET_CONFIG_DOMAIN";
        public const string RESP_ATTR_EVTDET_CONFIG_FROM_VALUE = "RESP_ATTR_EVTDET_CONFIG_FROM_VALUE";
        public const string RESP_ATTR_EVTDET_CONFIG_TO_VALUE = "RESP_ATTR_EVTDET_CONFIG_TO_VALUE";
        public const string RESP_ATTR_EVT_IDLE_DURATION = "RESP_ATTR_EVT_IDLE_DURATION";
        public const string RESP_ATTR_EVT_INACTIVE_DT = "RESP_ATTR_EVT_INACTIVE_DT";
        public const string RESP_ATTR_EVT_LOCATION = "RESP_ATTR_EVT_LOCATION";
        public const string RESP_ATTR_EVT_LOGIN_DT = "RESP_ATTR_EVT_LOGIN_DT";
        public const string RESP_ATTR_EVT_STATUS_ACTION = "RESP_ATTR_EVT_STATUS_ACTION";
        public const string RESP_ATTR_EVT_STATUS_COMMENTS = "RESP_ATTR_EVT_STATUS_COMMENTS";
        public const string RESP_ATTR_EVT_STATUS_END_DT = "RESP_ATTR_EVT_STATUS_END_DT";
        public const string RESP_ATTR_EVT_STATUS_ENTITY_NAME = "RESP_ATTR_EVT_STATUS_ENTITY_NAME";
        public const string RESP_ATTR_EVT_STATUS_MODULE = "RESP_ATTR_EVT_STATUS_MODULE";
        public const string RESP_ATTR_EVT_STATUS_STATUS = "RESP_ATTR_EVT_STATUS_STATUS";
        public const string RESP_ATTR_EVT_STATUS_USER_NAME = "RESP_ATTR_EVT_STATUS_USER_NAME";
        public const string RESP_ATTR_EVT_USER_ID = "gssm_SessionID";
        public const string RESP_ATTR_EVT_USER_NAME = "gssm_UserName";
        public const string RESP_ATTR_EVT_USER_SYSTEMID = "RESP_ATTR_EVT_USER_SYSTEMID";
        public const string RESP_ATTR_NEW_EVT_COUNT = "RESP_ATTR_NEW_EVT_COUNT";
        public const string RESP_NODE_ALLOWED = "RESP_NODE_ALLOWED";
        public const string RESP_NODE_APPROVED_RANGE = "RESP_NODE_APPROVED_RANGE";
        public const string RESP_NODE_APPROVE_IP = "P_Firewall_Setting_IPIn";
        public const string RESP_NODE_APPROVE_IP_COUNT = "P_Firewall_Setting_001";
        public const string RESP_NODE_ECTD_REGION = "DateTime";
        public const string RESP_NODE_END = "RESP_NODE_END";
        public const string RESP_NODE_EVENT = "RESP_NODE_EVENT";
        public const string RESP_NODE_FULL_ACCESS_ALL = "RESP_NODE_FULL_ACCESS_ALL";
        public const string RESP_NODE_FULL_ACCESS_AVAIL = "P_Firewall_Setting_000";
        public const string RESP_NODE_PRODUCT = "Security";
        public const string RESP_NODE_PRODUCT_FAMILY = "Repository";
        public static readonly string RESP_NODE_REPOSITORY = StringTable.GetString(-20645848);
        public const string RESP_NODE_RESTRICTED = "RESP_NODE_RESTRICTED";
        public const string RESP_NODE_RESTRICT_IP = "P_Firewall_Setting_IPOut";
        public const string RESP_NODE_RESTRICT_IP_COUNT = "P_Firewall_Setting_002";
        public const string RESP_NODE_RESTRICT_RANGE = "RESP_NODE_RESTRICT_RANGE";
        public const string RESP_NODE_SECTIONS = "gusg_KeyList";
        public const string RESP_NODE_START = "RESP_NODE_START";
        public const string RESP_NODE_THERA_AREA = "BatchRules";
        public const string SIGN_OFF_USER = "glssp";
        public const string USER_LIST = "gusg_DataCR1";
        public const string VIEW_USER_ACTIVITY_LIST = "gussm";
        // Names of the settings rows
        public const string PROP_SESSION_HOUR = "SessionHour";
        public const string PROP_SESSION_MIN = "SessionMin";
        public const string PROP_PASSWORD_POLICY = "PasswordPolicy";
        public const string PROP_PASSWORD_PERIOD_DAYS = "PasswordPeriodDays";
        public const string PROP_PASSWORD_PROMPT_EXPIRY_DAYS = "PasswordPromptExpiryDays";
        public const string PROP_ALLOW_LOCKING = "AllowLocking";
        public const string PROP_PASSWORD_FAIL_ATTEMPTS = "PasswordFailAttempts";
        public const string PROP_ALLOW_FAIL_ALERT = "AllowFailAlert";
        public const string PROP_PASSWORD_FAIL_TIME_FRAME = "PasswordFailTimeFrame";
        public const string PROP_FAIL_ALERT_ATTEMPTS = "FailAlertAttempts";
        public const string PROP_ADVANCED_SEARCH = "AdvancedSearch";
        public const string PROP_USER_STATUS = "UserStatusConfig";
        public const string PROP_SECURITY = "SecurityConfig";
        public const string PROP_REMOTE_USER = "RemoteUserConfig";
        public const string PROP_CONFIG_SET = "ConfigSetConfig";

        private IDatabase oDB = null;

        public DatastoreSessionSettings(IDatabase databaseImpl)
        {
            this.oDB = databaseImpl;
        }

        private string GetValue(string propName, string defaultValue)
        {
            DSSettings setting = new DSSettings(this.oDB).LoadFromName(propName);
            if (setting == null || TextOption.IsEmpty(setting.PropValue))
                return defaultValue;
            return setting.PropValue;
        }

        private int GetInt(string propName, int defaultValue)
        {
            int value;
            if (int.TryParse(GetValue(propName, string.Empty), out value))
                return value;
            return defaultValue;
        }

        private bool GetBool(string propName, bool defaultValue)
        {
            string value = GetValue(propName, string.Empty);
            if (TextOption.IsEmpty(value))
                return defaultValue;
            return TextOption.GetBoolFromString(value);
        }

        public int GetSessionHour()
        {
            return GetInt(PROP_SESSION_HOUR, 8);
        }

        public int GetSessionMin()
        {
            return GetInt(PROP_SESSION_MIN, 0);
        }

        /// <summary>
        /// The session length in seconds, as DSUserActivity.IsDiffTimeSpanOutOfLimit takes it.
        /// </summary>
        public int GetSessionTimeoutValue()
        {
            return (GetSessionHour() * 60 + GetSessionMin()) * 60;
        }

        public int GetSessionTimeout()
        {
            return GetSessionTimeoutValue();
        }

        public bool IsPasswordPolicy()
        {
            return GetBool(PROP_PASSWORD_POLICY, false);
        }

        public int GetPasswordPeriodDays()
        {
            return GetInt(PROP_PASSWORD_PERIOD_DAYS, 90);
        }

        public int GetPasswordPromptExpiryDays()
        {
            return GetInt(PROP_PASSWORD_PROMPT_EXPIRY_DAYS, 0);
        }

        public bool IsAllowLocking()
        {
            return GetBool(PROP_ALLOW_LOCKING, false);
        }

        public int GetPasswordFailAttempts()
        {
            return GetInt(PROP_PASSWORD_FAIL_ATTEMPTS, 3);
        }

        public bool IsAllowFailAlert()
        {
            return GetBool(PROP_ALLOW_FAIL_ALERT, false);
        }

        public int GetPasswordFailTimeFrame()
        {
            return GetInt(PROP_PASSWORD_FAIL_TIME_FRAME, 60);
        }

        public int GetFailAlertAttempts()
        {
            return GetInt(PROP_FAIL_ALERT_ATTEMPTS, 5);
        }

        public bool GetIsAdvancedSearch()
        {
            return GetBool(PROP_ADVANCED_SEARCH, false);
        }

        public bool GetUserStatusConfig()
        {
            return GetBool(PROP_USER_STATUS, false);
        }

        public bool GetSecurityConfig()
        {
            return GetBool(PROP_SECURITY, false);
        }

        public bool GetIsRemoteUserConfig()
        {
            return GetBool(PROP_REMOTE_USER, false);
        }

        public bool GetConfigSetConfig()
        {
            return GetBool(PROP_CONFIG_SET, false);
        }

        /// <summary>
        /// The number of audit events written since the start of the current (UTC) day.
        /// </summary>
        public string GetNewAuditEventCount()
        {
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("@FromDate", DateTime.Now.ToUniversalTime().Date, DatabaseParamType.DateTime));
            string count = oDB.GetTableDataColumn("SELECT COUNT(*) FROM [Event] WHERE CreatedTS >= @FromDate", oParameters);
            return TextOption.IsEmpty(count) ? "0" : count;
        }
    }
}
