namespace Prototype.Business.Model.Transport
{
    using System;

    using Prototype.Business.Model.Lib;
    using Prototype.Business.Module.Mgmt.Common;

    using ICSharpCode.SharpZipLib.Zip;



    /// <summary>Reads the Prototype Response XML</summary>
    public class ResponseReader
    {
        // Sign-in keys: each is the name the server's sign-in reads (request items, which come
        // back in the response) or writes (response properties).
        public const string USERNAME = RequestVars.U_USER_AUTH_USERNAME;
        public const string USERPASSWD = RequestVars.U_USER_AUTH_PASSWORD;
        public const string APPID = RequestVars.U_USER_AUTH_MACHINE_ID;
        public const string USERLEVEL = "USERLEVEL";
        public const string SESSIONID = ResponseVars.P_DATASTORE_ID;
        public const string EMPID = ResponseVars.P_USER_ID;
        public const string ACTIVITYACCEPTANCE = ResponseVars.P_ACTIVITY_ID;
        public const string LOGINSTATUS = ResponseVars.P_SERVER_INSTANCE_ID;
        public const string IPADDRESS = ResponseVars.P_USER_IP_ADDRESS;

        /// <summary>Session object. Hold UserSessionInfo</summary>
        public UserSessionInfo session = null;

        /// <summary>Response Module</summary>
        public PrototypeModules module;

        /// <summary>Response Action</summary>
        public PrototypeAction action;

        /// <summary>Response Event</summary>
        public string eventName;

        /// <summary>This flag will be set when the response is success or failure</summary>
        private bool isSuccess;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/> is success.</summary>
        /// <value><c>true</c> if is success; otherwise, <c>false</c>.</value>
        public bool IsSuccess
        {
            get
            {
                return this.isSuccess;
            }

            set
            {
                this.isSuccess = value;
            }
        }

        /// <summary>Holds the response string returned by the server</summary>
        private string response;

        /// <summary>Gets or sets the response.</summary>
        /// <value>The response.</value>
        public string Response
        {
            get
            {
                return this.response;
            }

            set
            {
                this.response = value;
            }
        }

        /// <summary>Contains details about general warnings raised during execution</summary>
        private bool containsGeneralWarning;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/>
        /// contains general warning.</summary>
        /// <value><c>true</c> if contains general warning; otherwise, <c>false</c>.</value>
        public bool ContainsGeneralWarning
        {
            get
            {
                return this.containsGeneralWarning;
            }

            set
            {
                this.containsGeneralWarning = value;
            }
        }

        private bool isFirewallException;
        public bool IsFirewallException
        {
            get
            {
                return this.isFirewallException;
            }

            set
            {
                this.isFirewallException = value;
            }
        }

        private bool isWrongServerInstanceException;
        public bool IsWrongServerInstanceException
        {
            get
            {
                return this.isWrongServerInstanceException;
            }

            set
            {
                this.isWrongServerInstanceException = value;
            }
        }

        /// <summary>This flag is set while handling the Session Exception</summary>
        private bool isSessionException;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/>
        /// is session exception.</summary>
        /// <value><c>true</c> if is session exception; otherwise, <c>false</c>.</value>
        public bool IsSessionException
        {
            get
            {
                return this.isSessionException;
            }

            set
            {
                this.isSessionException = value;
            }
        }

        /// <summary>This flag is set while handling the Web Exception</summary>
        private bool isWebException;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/>
        /// is web exception.</summary>
        /// <value><c>true</c> if is web exception; otherwise, <c>false</c>.</value>
        public bool IsWebException
        {
            get
            {
                return this.isWebException;
            }

            set
            {
                this.isWebException = value;
            }
        }

        /// <summary>This flag is set while handling the Service Exception</summary>
        private bool isServiceException;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Prototype.Business.Model.Transport.ResponseReader"/>
        /// is service exception.
        /// </summary>
        /// <value><c>true</c> if is service exception; otherwise, <c>false</c>.</value>
        public bool IsServiceException
        {
            get
            {
                return this.isServiceException;
            }

            set
            {
                this.isServiceException = value;
            }
        }

        /// <summary>This flag is set while handling the RTE Exception</summary>
        private bool isRTEBusinessException;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/> is RTE business exception.</summary>
        /// <value><c>true</c> if is RTE business exception; otherwise, <c>false</c>.</value>
        public bool IsRTEBusinessException
        {
            get
            {
                return this.isRTEBusinessException;
            }

            set
            {
                this.isRTEBusinessException = value;
            }
        }


        /// <summary>This flag is set while handling the business Exception</summary>
        private bool isBusinessException;

        /// <summary>Gets or sets a value indicating whether this
        /// <see cref="Prototype.Business.Model.Transport.ResponseReader"/>
        /// is business exception.</summary>
        /// <value><c>true</c> if is business exception; otherwise, <c>false</c>.</value>
        public bool IsBusinessException
        {
            get
            {
                return this.isBusinessException;
            }

            set
            {
                this.isBusinessException = value;
            }
        }

        /// <summary>Holds the value of warning code</summary>
        private string warningCode;

        /// <summary>Gets or sets the warning code.</summary>
        /// <value>warning code.</value>
        public string WarningCode
        {
            get
            {
                return this.warningCode;
            }

            set
            {
                this.warningCode = value;
            }
        }

        /// <summary>Holds the value of the warning message</summary>
        private string warningMessage;

        /// <summary>Gets or sets the warning message.</summary>
        /// <value>The warning message.</value>
        public string WarningMessage
        {
            get
            {
                return this.warningMessage;
            }

            set
            {
                this.warningMessage = value;
            }
        }

        /// <summary>Holds the value of the error code</summary>
        private string errorCode;

        /// <summary>Gets or sets the error code.</summary>
        /// <value>The error code.</value>
        public string ErrorCode
        {
            get
            {
                return this.errorCode;
            }

            set
            {
                this.errorCode = value;
            }
        }

        /// <summary>Holds the value of the error message</summary>
        private string errorMessage;

        /// <summary>Gets or sets the error message.</summary>
        /// <value>The error message.</value>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
            }
        }

        /// <summary>Holds the value of the error tech info</summary>
        private string errorTechInfo;

        /// <summary>Gets or sets the error tech info.</summary>
        /// <value>The error tech info.</value>
        public string ErrorTechInfo
        {
            get
            {
                return this.errorTechInfo;
            }

            set
            {
                this.errorTechInfo = value;
            }
        }

        /// <summary>Generic free space in xml doc</summary>
        private string data1;

        /// <summary>Gets or sets the data1.</summary>
        /// <value>The data1.</value>
        public string Data1
        {
            get
            {
                return this.data1;
            }

            set
            {
                this.data1 = value;
            }
        }

        /// <summary>Generic free space in xml doc</summary>
        private string data2;

        /// <summary>Gets or sets the data2.</summary>
        /// <value>The data2.</value>
        public string Data2
        {
            get
            {
                return this.data2;
            }

            set
            {
                this.data2 = value;
            }
        }

        /// <summary>Holds the value of Records affected by the request</summary>
        private int recordsAffected;

        /// <summary>Gets or sets the records affected.</summary>
        /// <value>The records affected.</value>
        public int RecordsAffected
        {
            get
            {
                return this.recordsAffected;
            }

            set
            {
                this.recordsAffected = value;
            }
        }

        #region Private Members
        /// <summary>Xml Property reader instance</summary>
        private XMLPropertyReader propReader = null;

        /// <summary>Parse the Session XML from the <i>Response</i></summary>
        /// <param name="sessionXML"> Request XML</param>
        private void ParseSessionXML(string sessionXML)
        {
            XMLPropertyReader sessionReader = new XMLPropertyReader(sessionXML);
            string dataStoreID  = sessionReader.GetProperty(PrototypeTag.SESSION_DATASTORE_ID);
            string userID       = sessionReader.GetProperty(PrototypeTag.SESSION_USER_ID);
            string userName     = sessionReader.GetProperty(PrototypeTag.SESSION_USER_NAME);
            string sessionID    = sessionReader.GetProperty(PrototypeTag.SESSION_SESSION_ID);
            string machineID    = sessionReader.GetProperty(PrototypeTag.SESSION_MACHINE_ID);
            string clientTypeID = sessionReader.GetProperty(PrototypeTag.SESSION_CLIENT_TYPE_ID);
            string overrideRequest = sessionReader.GetProperty(PrototypeTag.SESSION_OVERRIDE_SESSION);
            bool isOverrideRequest = TextOption.TextEquals(overrideRequest, PrototypeConstants.TRUE);
            string instanceID = sessionReader.GetProperty(PrototypeTag.SESSION_INSTANCE_ID);
            this.session = new UserSessionInfo(dataStoreID, userID, userName, machineID, sessionID, clientTypeID, isOverrideRequest, instanceID);
            this.session.ClientTypeID = clientTypeID;
        }
        #endregion


        #region Public Members
        /// <summary>Creates an instance of Prototype Response</summary>
        /// <param name="responseXML"> Prototype Response string</param>
        public ResponseReader(string responseXML)
        {
            // Every flag is reset first, so a success response leaves all error flags false.
            this.IsWebException      = false;
            this.IsServiceException  = false;
            this.IsSessionException  = false;
            this.IsBusinessException = false;
            this.IsRTEBusinessException = false;
            this.IsFirewallException    = false;
            this.ContainsGeneralWarning = false;
            // -1 means the response carried no records-affected count; a real count replaces it
            // only on success.
            this.RecordsAffected        = -1;

            this.propReader = new XMLPropertyReader(responseXML);

            RequestMapping mapping = new RequestMapping();
            // A response is the request document with nodes added, so module, action, event and
            // session are read from the request tags.
            this.module            = mapping.GetModule(this.propReader.GetProperty(PrototypeTag.REQUEST_MODULE));
            this.action            = mapping.GetAction(this.propReader.GetProperty(PrototypeTag.REQUEST_ACTION));
            this.eventName         = this.propReader.GetProperty(PrototypeTag.REQUEST_EVENT);
            string sessionXML      = this.propReader.GetProperty(PrototypeTag.REQUEST_SESSION_INFO);
            
            this.ParseSessionXML(sessionXML);

            string responseDetails  = this.propReader.GetProperty(PrototypeTag.RESPONSE_DETAILS);
            // Only an explicit FAILURE counts as failure; a missing or unrecognised status is
            // treated as success.
            this.IsSuccess          = !TextOption.TextEquals(responseDetails, PrototypeConstants.FAILURE);


            if (this.IsSuccess)
            {
                // PopProperty is used for the large values, while RecordsAffected uses GetProperty
                // and stays readable through GetAttributeValue.
                this.Response = this.propReader.PopProperty(PrototypeTag.RESPONSE);
                if (this.propReader.ContainsKey(PrototypeTag.RESPONSE_DATA_1))
                {
                    this.Data1 = this.propReader.PopProperty(PrototypeTag.RESPONSE_DATA_1);
                }
                if (this.propReader.ContainsKey(PrototypeTag.RESPONSE_DATA_2))
                {
                    this.Data2 = this.propReader.PopProperty(PrototypeTag.RESPONSE_DATA_2);
                }
                if (this.propReader.ContainsKey(PrototypeTag.RESPONSE_RECORDS_AFFECTED))
                {
                    // The count is parsed by TextOption.GetIntFromText; what it returns for text
                    // that is not a number depends on that helper.
                    this.RecordsAffected = TextOption.GetIntFromText(this.propReader.GetProperty(PrototypeTag.RESPONSE_RECORDS_AFFECTED));
                }
                
                if (this.propReader.ContainsKey(PrototypeTag.RESPONSE_WARNING_CODE))
                {
                    this.WarningCode    = this.propReader.PopProperty(PrototypeTag.RESPONSE_WARNING_CODE);
                    // The warning message is popped whenever a warning code is present, without
                    // checking that a message exists.
                    this.WarningMessage = this.propReader.PopProperty(PrototypeTag.RESPONSE_WARNING_MESSAGE);
                    this.ContainsGeneralWarning = true;
                }
            }
            else
            {
                // This is failure scenario
                this.ErrorCode    = this.propReader.GetProperty(PrototypeTag.RESPONSE_ERROR_CODE);
                this.ErrorMessage = this.propReader.GetProperty(PrototypeTag.RESPONSE_ERROR_MESSAGE);
                this.ErrorTechInfo = this.propReader.GetProperty(PrototypeTag.RESPONSE_ERROR_DETAILS);
                
                // Each flag compares the whole code, so at most one of these flags can be true for
                // a given code.
                this.IsWebException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_WEB_EXCEPTION_CODE);
                this.IsServiceException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_SERVICE_EXCEPTION_CODE);
                this.IsFirewallException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_FIREWALL_EXCEPTION_CODE);
                this.IsSessionException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_SESSION_EXCEPTION_CODE);
                this.IsWrongServerInstanceException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_WRONG_INSTANCE_CODE);
                this.IsRTEBusinessException = TextOption.TextEquals(this.ErrorCode, PrototypeTag.ERROR_RUNTIME_EXCEPTION_CODE);

                // A null code becomes empty, so StartsWith never receives null. The code is
                // trimmed and upper-cased, so " b12" still matches a prefix written in capitals.
                string code = this.ErrorCode ?? string.Empty;
                code = code.Trim().ToUpper();
                this.IsBusinessException = code.StartsWith(PrototypeTag.ERROR_BUSINESS_EXCEPTION_CODE_STARTS_WITH);
            }
        }

        /// <summary>returns the value</summary> <param name="propName">Property Name</param>
        /// <returns>Property value</returns>
        public string GetAttributeValue(string propName)
        {
            string retValue = null;
            
            if (this.propReader.ContainsKey(propName))
            {
                retValue = this.propReader.GetProperty(propName);
            }
            return retValue;
        }
        #endregion Public Methods
    }
}
