using System;

namespace Prototype.Business.Config
{
    /// <summary>
    /// Events, request items and response names of the configuration read requests.
    /// </summary>
    public static class Keys
    {
        public const string ZIP_NAME = "config.md5";
        public const string DOC_ZIP_NAME = "doc.md5";
        public static class FIELDS
        {
            public const string CHECK_DATASTORE_ACCESS = "CHECK_DATASTORE_ACCESS";
            public const string CHECK_FILE_ACCESS = "CHECK_FILE_ACCESS";
            public const string DATASTORE_FILE_LIST = "DATASTORE_FILE_LIST";
            public const string ERROR_MESSAGE = "ERROR_MESSAGE";
            public const string REQUIRED_FILE_LIST = "REQUIRED_FILE_LIST";
            public const string UPDATE_FILES = "UPDATE_FILES";
        }
        public static class KW_DATASTORE
        {
            public const string AUTH_MODE = "AUTH_MODE";
            public const string COMMENTS = "COMMENTS";
            public const string DSTORE_CODE = "DSTORE_CODE";
            public const string DSTORE_ID = "DSTORE_ID";
            public const string DSTORE_NAME = "DSTORE_NAME";
            public const string DSTORE_PATH = "DSTORE_PATH";
            public const string INS_ID = "INS_ID";
            public const string LDAP_ADMIN_USR = "LDAP_ADMIN_USR";
            public const string LDAP_CONTEXT = "archive";
            public const string LDAP_PORT = "file";
            public const string LDAP_SERVER = "location";
        }
        public static class KW_GET_CHECK_VALID_FILES
        {
            public const string EVENT = "KW_GET_CHECK_VALID_FILES";
        }
        public static class KW_LOAD_CONFIG
        {
            public const string EVENT = "KW_LOAD_CONFIG";
        }
        public static class KW_READ_DSTORE
        {
            public const string EVENT = "KW_READ_DSTORE";
        }
        public static class KW_RETRIEVE_REPO
        {
            public const string EVENT = "KW_RETRIEVE_REPO";
        }
        public static class REQ_STATUS
        {
            public const string SUCCESS = "ok";
        }
    }
}
