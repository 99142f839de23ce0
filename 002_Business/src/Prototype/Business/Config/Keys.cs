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
            public const string AUTH_MODE = "AliasUpperCase";
            public const string COMMENTS = "TaxIdentifier";
            public const string DSTORE_CODE = "Value";
            public const string DSTORE_ID = "Id";
            public const string DSTORE_NAME = "Number";
            public const string DSTORE_PATH = "CorporateName";
            public const string INS_ID = "INS_ID";
            public const string LDAP_ADMIN_USR = "LastUsedNumberSizes";
            public const string LDAP_CONTEXT = "LastCompanyNumberSizes";
            public const string LDAP_PORT = "LastUsedNumber";
            public const string LDAP_SERVER = "LastCompanyNumber";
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
            public const string EVENT = "Base";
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
