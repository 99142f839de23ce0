namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// Property names of the request and response documents, and the error codes a failure
    /// response carries. The request and response names must not be used as request item names.
    /// </summary>
    public static class PrototypeTag
    {
        public const string REQUEST_MODULE = "req.module";
        public const string REQUEST_ACTION = "req.action";
        public const string REQUEST_EVENT = "req.event";
        public const string REQUEST_SESSION_INFO = "req.session";

        public const string SESSION_DATASTORE_ID = "datastoreID";
        public const string SESSION_USER_ID = "userID";
        public const string SESSION_USER_NAME = "userName";
        public const string SESSION_SESSION_ID = "sessionID";
        public const string SESSION_MACHINE_ID = "machineID";
        public const string SESSION_CLIENT_TYPE_ID = "clientTypeID";
        public const string SESSION_OVERRIDE_SESSION = "overrideSession";
        public const string SESSION_INSTANCE_ID = "instanceID";

        public const string RESPONSE = "resp.response";
        public const string RESPONSE_DETAILS = "resp.details";
        public const string RESPONSE_DATA_1 = "resp.data1";
        public const string RESPONSE_DATA_2 = "resp.data2";
        public const string RESPONSE_RECORDS_AFFECTED = "resp.recordsAffected";
        public const string RESPONSE_WARNING_CODE = "resp.warningCode";
        public const string RESPONSE_WARNING_MESSAGE = "resp.warningMessage";
        public const string RESPONSE_ERROR_CODE = "resp.errorCode";
        public const string RESPONSE_ERROR_MESSAGE = "resp.errorMessage";
        public const string RESPONSE_ERROR_DETAILS = "resp.errorDetails";

        // The codes RequestProcessor fails a request with: session, server instance, firewall,
        // and any other exception in the desktop edition.
        public const string ERROR_SESSION_EXCEPTION_CODE = "200";
        public const string ERROR_WRONG_INSTANCE_CODE = "201";
        public const string ERROR_FIREWALL_EXCEPTION_CODE = "202";
        public const string ERROR_RUNTIME_EXCEPTION_CODE = "999";
        public const string ERROR_WEB_EXCEPTION_CODE = "100";
        public const string ERROR_SERVICE_EXCEPTION_CODE = "101";
        // Business failures use codes such as EAPP1, EAVL2 and ERR_FAILED_LOADING_RECORD_FROM_DB.
        public const string ERROR_BUSINESS_EXCEPTION_CODE_STARTS_WITH = "E";
    }
}
