namespace Prototype.Business.Model.Transport
{
    using System.Collections.Generic;
    using System.Xml;
    using Prototype.Business.Model.Lib;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Xml Request generator
    /// </summary>
    public class RequestGenerator
    {
        /// <summary>Module enum</summary>
        private PrototypeModules module;

        /// <summary>SubModule enum</summary>
        private PrototypeAction action;

        /// <summary>Event of the action to be performed</summary>
        private string eventString;
        
        /// <summary>Request parameters mapping object</summary>
        private Dictionary<string, string> requestProperties = null;
        /// <summary>
        /// Holds the keys in the order AddItem received them, so properties are written in
        /// insertion order rather than the dictionary's enumeration order.
        /// </summary>
        private List<string> keyList = null;


        /// <summary>Constructor</summary>
        /// <param name="module">    Request module. </param>
        /// <param name="action"> Request action</param>
        /// <param name="eventName">  Request event</param>
        public RequestGenerator(PrototypeModules module, PrototypeAction action, string eventName)
        {
            this.module      = module;
            this.action      = action;
            this.eventString = eventName;

            // Both collections are created together and must stay in step: every key in keyList
            // has exactly one entry in requestProperties.
            this.requestProperties = new Dictionary<string, string>();
            this.keyList = new List<string>();
        }

        /// <summary>Returns Request Xml as Xml Document</summary>
        /// <returns>Request Xml document</returns>
        public string GetRequestXML()
        {
            // Element order in the request is fixed: session info first, then module, action and
            // event, then the caller's properties.
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

            // The session is serialised as its own XML document and embedded as the text of one
            // property, so the reader must parse it a second time.
            string sessionXml = this.GetSessionXML();
            XMLQuery.AddPropertyElement(xmlDoc, PrototypeTag.REQUEST_SESSION_INFO, sessionXml);

            RequestMapping mapping = new RequestMapping();
            // An enum value with no mapping produces an empty module or action string, which the
            // reader turns back into GENERAL or READ.
            XMLQuery.AddPropertyElement(xmlDoc, PrototypeTag.REQUEST_MODULE, mapping.GetModule(this.module));
            XMLQuery.AddPropertyElement(xmlDoc, PrototypeTag.REQUEST_ACTION, mapping.GetAction(this.action));
            XMLQuery.AddPropertyElement(xmlDoc, PrototypeTag.REQUEST_EVENT,  this.eventString);

            // Add all properties
            for (int index = 0; index < this.keyList.Count; index++)
            {
                // Walking keyList instead of the dictionary keeps the order stable; the lookup
                // cannot miss because AddItem fills both collections.
                string key   = this.keyList[index];
                string value = this.requestProperties[key];
                XMLQuery.AddPropertyElement(xmlDoc, key, value);
            }

            // get the Outer XML as string
            string requestXML = xmlDoc.OuterXml;
            return requestXML;
        }

        /// <summary>Returns Request Session Info Xml as Xml Document</summary>
        /// <returns>Request Session Info Xml document</returns>
        private string GetSessionXML()
        {
            // Reads the shared active session at call time, so a request built later carries
            // whatever session is current then.
            UserSessionInfo session = ActiveSession.Instance.Session;

            XmlDocument sessionXMLDoc = XMLQuery.GetInitXmlDoc();
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_DATASTORE_ID,    session.DatastoreID);
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_USER_ID,         session.UserID);
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_USER_NAME,       session.UserName);
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_SESSION_ID,      session.SessionID);
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_MACHINE_ID,      session.MachineID);
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_CLIENT_TYPE_ID,  session.ClientTypeID);
            // Sent as bool.ToString(), that is "True" or "False"; the reader treats it as set only
            // when it matches PrototypeConstants.TRUE through TextOption.TextEquals.
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_OVERRIDE_SESSION, session.OverrideSession.ToString());
            XMLQuery.AddPropertyElement(sessionXMLDoc, PrototypeTag.SESSION_INSTANCE_ID,     session.InstanceID);
            string sessionXML = sessionXMLDoc.OuterXml;
            return sessionXML;
        }

        /// <summary>Add property name and value</summary>
        /// <param name="key">   key  value</param>
        /// <param name="value"> Value to be added</param>
        public void AddItem(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key, and it runs before keyList.Add, so a
            // duplicate leaves both collections unchanged.
            this.requestProperties.Add(key, value);
            this.keyList.Add(key);
        }
    }
}
