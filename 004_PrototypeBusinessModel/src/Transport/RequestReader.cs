namespace Prototype.Business.Model.Transport
{
    using System;

    using Prototype.Business.Model.Data;
    using Prototype.Business.Model.Lib;

    using ICSharpCode.SharpZipLib.Zip;



    /// <summary>Reads the Prototype Request XML</summary>
    public class RequestReader
    {
        /// <summary>Session object. Hold UserSessionInfo</summary>
        public UserSessionInfo session = null;

        /// <summary>Request Module</summary>
        public PrototypeModules module;

        /// <summary>Request Action</summary>
        public PrototypeAction action;

        /// <summary>Request Event</summary>
        public string eventName;

        /// <summary>Request XML string</summary>
        internal string xmlRequestString = null;

        /// <summary>Request ID</summary>
        private string requestID;

        /// <summary>Gets the <b>Request ID</b></summary>
        /// <value>Request ID</value>
        public string RequestID
        {
            get
            {
                return this.requestID;
            }

            set
            {
                this.requestID = value;
            }
        }

        /// <summary>Response writer instance</summary>
        private ResponseWriter respWriter;

        /// <summary>Gets or sets the Response.</summary>
        /// <value>The Response.</value>
        public ResponseWriter Response
        {
            get
            {
                return this.respWriter;
            }

            set
            {
                this.respWriter = value;
            }
        }

        /// <summary>Common DB instance</summary>
        private IDatabase commonDB;

        /// <summary>Gets or sets the Common Db instance.</summary>
        /// <value>Common Db instance.</value>
        public IDatabase CommonDB
        {
            get
            {
                return this.commonDB;
            }

            set
            {
                this.commonDB = value;
            }
        }

        /// <summary>Datastore DB instance</summary>
        private IDatabase datastoreDB;

        /// <summary>Gets or sets the DatastoreDB instance.</summary>
        /// <value>DatastoreDB instance.</value>
        public IDatabase DatastoreDB
        {
            get
            {
                return this.datastoreDB;
            }

            set
            {
                this.datastoreDB = value;
            }
        }

        /// <summary>Lock Docs DB instance</summary>
        private IDatabase lockDocsDB;

        /// <summary>Gets or sets the LockDocsDB instance.</summary>
        /// <value>LockDocsDB instance.</value>
        public IDatabase LockDocsDB
        {
            get
            {
                return this.lockDocsDB;
            }

            set
            {
                this.lockDocsDB = value;
            }
        }

        /// <summary>Datastore location</summary>
        private string datastoreLocation;

        /// <summary>Gets or sets the Datastore location.</summary>
        /// <value>Datastore location.</value>
        public string DatastoreLocation
        {
            get
            {
                return this.datastoreLocation;
            }

            set
            {
                this.datastoreLocation = value;
            }
        }


        #region Private Members
        /// <summary>Xml Property reader instance</summary>
        private XMLPropertyReader propReader = null;

        /// <summary>Parse the Session XML</summary>
        /// <param name="sessionXML"> Session XML</param>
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
            // Only a value equal to PrototypeConstants.TRUE counts; any other text, or none, gives
            // false.
            bool isOverrideRequest = TextOption.TextEquals(overrideRequest, PrototypeConstants.TRUE);
            string instanceID = sessionReader.GetProperty(PrototypeTag.SESSION_INSTANCE_ID);
            this.session = new UserSessionInfo(dataStoreID, userID, userName, machineID, sessionID, clientTypeID, isOverrideRequest, instanceID);
            // ClientTypeID is set again after the constructor; it is the same value already passed
            // in.
            this.session.ClientTypeID = clientTypeID;
        }

        #endregion


        #region Public Methods


        /// <summary>Creates an instance of Prototype Request reader</summary>
        /// <param name="requestXML"> Prototype Request string</param>
        public RequestReader(string requestXML)
        {
            // Each reader gets a fresh ID, so two readers built from the same XML still have
            // different RequestIDs.
            this.RequestID           = TextOption.Get34BitGUID();
            // Stored before the response writer is created, because ResponseWriter copies this
            // string as the base of the response document.
            this.xmlRequestString    = requestXML;
            this.propReader          = new XMLPropertyReader(requestXML);
            
            RequestMapping mapping   = new RequestMapping();
            // Missing or unknown values fall back through RequestMapping to GENERAL and READ.
            this.module              = mapping.GetModule(this.propReader.GetProperty(PrototypeTag.REQUEST_MODULE));
            this.action              = mapping.GetAction(this.propReader.GetProperty(PrototypeTag.REQUEST_ACTION));
            this.eventName           = this.propReader.GetProperty(PrototypeTag.REQUEST_EVENT);

            // Get Session Xml as string and parse the session from to the xml
            string sessionXML = this.propReader.GetProperty(PrototypeTag.REQUEST_SESSION_INFO);
            // The session property holds a nested XML document and is parsed separately into a new
            // UserSessionInfo.
            this.ParseSessionXML(sessionXML);

            // Create empty response writer instance
            this.Response    = new ResponseWriter(this);
        }

        /// <summary>returns the value</summary> <param name="propName">Property Name</param>
        /// <returns>Property value</returns>
        public string GetAttributeValue(string propName)
        {
            string retValue = null;
            
            // Returns null for an absent property, so callers can tell "missing" apart from an
            // empty value.
            if (this.propReader.ContainsKey(propName))
            {
                retValue = this.propReader.GetProperty(propName);
            }
            return retValue;
        }

        /// <summary>Get the TimeStamp value</summary>
        /// <param name="propName"> Property name</param>
        /// <returns>DateTime value</returns>
        public DateTime GetDateTimeStamp(string propName)
        {
            string timeStamp = this.propReader.GetProperty(propName);
            // Casting the nullable result throws InvalidOperationException when the text cannot be
            // parsed; use GetDateTimeStampN if the value may be missing.
            DateTime? retValue = TextOption.ParseTimeStampFromString(timeStamp);
            return (DateTime)retValue;
        }

        /// <summary>Get the nullable TimeStamp value</summary>
        /// <param name="propName"> Property name</param>
        /// <returns>DateTime value or null</returns>
        public DateTime? GetDateTimeStampN(string propName)
        {
            DateTime? retValue = null;
            // Returns null when the property is absent; a present but unparseable value gives
            // whatever the parser returns.
            if (this.propReader.ContainsKey(propName))
            {
                string timeStamp = this.propReader.GetProperty(propName);
                retValue = TextOption.ParseTimeStampFromString(timeStamp);
            }
            return retValue;
        }


        /// <summary>This function closes all the DB connections if open</summary>
        public void CloseDBConnections()
        {
            // Each connection closes in its own try block, so a failure on one does not stop the
            // others from closing; all errors are swallowed.
            try
            {
                if (this.CommonDB != null)
                {
                    this.CommonDB.CloseConnection();
                }
            }
            catch
            {
                // DO NOT LOG EXCEPTION
            }
            try
            {
                if (this.DatastoreDB != null)
                {
                    this.DatastoreDB.CloseConnection();
                }
            }
            catch
            {
                // DO NOT LOG EXCEPTION
            }
            try
            {
                if (this.LockDocsDB != null)
                {
                    this.LockDocsDB.CloseConnection();
                }
            }
            catch
            {
                // DO NOT LOG EXCEPTION
            }
        }
        #endregion Public Methods
    }
}
