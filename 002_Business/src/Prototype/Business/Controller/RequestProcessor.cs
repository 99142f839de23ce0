/*
 * Runs each request through one pipeline: open the common and datastore databases, apply the IP
 * firewall, check the session, then pick a module dispatcher by request.module and a controller by
 * request.action. Controllers write their outcome into request.Response, which the dispatcher
 * returns as XML. Login-related events skip the database opening and the firewall, and a wider set
 * of events skips authentication. Firewall and authentication rejections become status codes 202,
 * 200 or 201 on the response. Exceptions are logged and then either turned into a 999 response on
 * desktop editions or rethrown.
 */
using System;
using Prototype.Business.Config;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
    public class RequestProcessor
    {
        /// <summary>
        /// Shared by both logging helpers and by the error path in ProcessRequest; created once per
        /// processor with a fixed source label.
        /// </summary>
        AuditLogger logger = null;


        #region Constructor
        public RequestProcessor()
        {
            logger = new AuditLogger("RequestProcessor::ProcessRequest");
        }

        private void Initialize()
        { 
            
        }

        #endregion


        #region Private function
        /// <summary>
        /// Called from ProcessRequest before any work starts, so its message carries no elapsed
        /// time. Like LogEnterMethod, it absorbs any exception, such as a missing session, so
        /// logging cannot fail a request.
        /// </summary>
        private void LogSuccess(RequestReader reader, DateTime dt)
        {
            try
            {
                if (reader != null)
                {
                    TimeSpan ts = DateTime.Now - dt;
                    string timeSpn = ts.ToString();

                    string subLine = "User:" + reader.session.UserName + " RequestID:" + reader.RequestID + " ";

                    string body = reader.module.ToString() + " - " + reader.action.ToString() + " - " + reader.eventName;
                    logger.Info(" Request ID =" + body, subLine, " Successful processing. Spent time=");
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Called from the finally block of ProcessRequest with the start time. The logged span
        /// therefore covers connection opening, checks and dispatch, and is written for successful,
        /// rejected and failed requests alike.
        /// </summary>
        private void LogEnterMethod(RequestReader reader, DateTime dt)
        {
            try
            {
                if (reader != null)
                {
                    TimeSpan ts = DateTime.Now - dt;
                    string timeSpn = ts.ToString();

                    string subLine = "User:" + reader.session.UserName + " RequestID:" + reader.RequestID + " ";

                    string body = reader.module.ToString() + " - " + reader.action.ToString() + " - " + reader.eventName;
                    logger.Info(" Request ID =" + body, subLine, " Spent time=" + timeSpn);
                }
            }
            catch
            { }
        }

        #endregion


        #region Public



        /// <summary>
        /// Returns the response XML for the request. Early returns after a firewall or
        /// authentication rejection still pass through the finally block, so connections are closed
        /// and the duration is logged on every path.
        /// </summary>
        public string ProcessRequest(RequestReader request)
        { 
            string requestXML=null;

            // Log the start
            DateTime ds = DateTime.Now;
            LogSuccess(request, ds);
            // ----- done ---------

            try
            {

            // The OpenDBConnections call below must run before the two checks. The firewall reads
            // request.DatastoreDB, and authentication loads session activity from CommonDB or
            // DatastoreDB.
            PrototypeModules module = request.module;
            
            // Authenticate the request first
            OpenDBConnections(request);

            bool firewallStatus = CheckIpFirewall(request);
            if (!firewallStatus)
            {
                // CheckIpFirewall has already set a 202 failure status, so the XML returned here
                // carries that rejection.
                requestXML = request.Response.GetResponseXML();
                return requestXML;
            }

            bool authStatus = Authenticate(request);
            if (!authStatus)
            {
                // Authenticate has already put a 200 or 201 failure on the response.
                requestXML = request.Response.GetResponseXML();
                return requestXML;
            }

            // Each module dispatcher creates a controller for request.action; an unknown module or
            // action throws and lands in the catch below.
            switch (module)
            {
                case PrototypeModules.Admin:
                    requestXML = ExecuteAdminModuleCommands(request);
                    break;
                case PrototypeModules.Configuration:
                    requestXML = ExecuteConfigModuleCommands(request);
                    break;
                case PrototypeModules.General:
                    requestXML = ExecuteGeneralModuleCommands(request);
                    break;
                case PrototypeModules.Publisher:
                    requestXML = ExecutePublisherModuleCommands(request);
                    break;
                case PrototypeModules.Validator:
                    requestXML = ExecuteValidatorModuleCommands(request);
                    break;
                case PrototypeModules.Viewer:
                    requestXML = ExecuteViewerModuleCommands(request);
                    break;
                default:
                    throw new Exception("Unknown module type.");
            }


            }
            catch (Exception ex)
            {
              
                try 
                {
                    string userLoginName=String.Empty;
                    if (request != null && request.session != null)
                    {
                        userLoginName = request.session.UserName;
                    }
                    // The user name is read only when request and session exist, since the
                    // exception may come from a request without them. A failure while logging is
                    // itself ignored, so the original exception is still handled.
                    logger.Error("Request processing fails", userLoginName, ex.ToString());
                }
                catch { }

                // Desktop editions turn any exception into a 999 failure carrying the message and
                // the full exception text; other editions rethrow it to the caller.
                if (GlobalConstants.IsDesktopEdition())
                {
                    request.Response.SetStatusAsFailure("999", ex.Message, ex.ToString());
                    requestXML = request.Response.GetResponseXML();
                 }
                else 
                {
                    // if a server, then throw the exception to where it goes
                    throw ex;                
                }               
            }
            finally
            {
                if (request != null)
                {
                    // Runs for every outcome, including the early returns and a rethrow, so
                    // connections opened by OpenDBConnections are released once per request.
                    request.CloseDBConnections();
                }
                // log request processing time
                LogEnterMethod(request, ds); 
            }


            return requestXML;
        }

        /// <summary>
        /// Maps the six PrototypeAction values to the admin controllers, creating a new controller
        /// for each request. The controller writes to reader.Response, which is then returned as
        /// XML. The other module dispatchers below follow the same pattern for their own
        /// controllers.
        /// </summary>
        private string ExecuteAdminModuleCommands(RequestReader reader)
        {
            String requestXML = null;

            PrototypeAction action = reader.action;            
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddAdminCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditAdminCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadAdminCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessAdminCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeleteAdminCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialAdminCtr();
            }
            else
            {
                // Any other action value ends the request through the catch in ProcessRequest.
                throw new Exception("Unknown action");
            }

            processor.ProcessRequest(reader);
            requestXML = reader.Response.GetResponseXML();

            return requestXML;
        }

        private string ExecuteConfigModuleCommands(RequestReader reader)
        {
            String requestXML = null;

            PrototypeAction action = reader.action;
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddConfigCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditConfigCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadConfigCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessConfigCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeleteConfigCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialConfigCtr();
            }
            else
            {
                throw new Exception("Unknown action");
            }

            // For Configuration reads, the login events GetChallenge.do and Verification.do reach
            // the controller without CommonDB or DatastoreDB having been opened.
            processor.ProcessRequest(reader);
            requestXML = reader.Response.GetResponseXML();

            return requestXML;
        }


        private string ExecuteGeneralModuleCommands(RequestReader reader)
        {
            String requestXML = null;

            PrototypeAction action = reader.action;
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddGeneralCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditGeneralCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadGeneralCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessGeneralCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeleteGeneralCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialGeneralCtr();
            }
            else
            {
                throw new Exception("Unknown action");
            }

            processor.ProcessRequest(reader);
            requestXML = reader.Response.GetResponseXML();

            return requestXML;
        }

        private string ExecutePublisherModuleCommands(RequestReader request)
        {
            String requestXML = null;

            PrototypeAction action = request.action;
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddPublisherCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditPublisherCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadPublisherCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessPublisherCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeletePublisherCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialPublisherCtr();
            }
            else
            {
                throw new Exception("Unknown action");
            }

            processor.ProcessRequest(request);
            requestXML = request.Response.GetResponseXML();

            return requestXML;
        }


        private string ExecuteValidatorModuleCommands(RequestReader request)
        {
            String requestXML = null;

            PrototypeAction action = request.action;
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddValidatorCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditValidatorCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadValidatorCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessValidatorCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeleteValidatorCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialValidatorCtr();
            }
            else
            {
                throw new Exception("Unknown action");
            }

            // Validator Special requests with the exempt event reach their controller without any
            // session check.
            processor.ProcessRequest(request);
            requestXML = request.Response.GetResponseXML();

            return requestXML;
        }

        private string ExecuteViewerModuleCommands(RequestReader request)
        {
            String requestXML = null;

            PrototypeAction action = request.action;
            IRequestProcessor processor = null;

            if (action == PrototypeAction.New)
            {
                processor = new AddViewerCtr();
            }
            else if (action == PrototypeAction.Update)
            {
                processor = new EditViewerCtr();
            }
            else if (action == PrototypeAction.Read)
            {
                processor = new ReadViewerCtr();
            }
            else if (action == PrototypeAction.Process)
            {
                processor = new ProcessViewerCtr();
            }
            else if (action == PrototypeAction.Delete)
            {
                processor = new DeleteViewerCtr();
            }
            else if (action == PrototypeAction.Special)
            {
                processor = new SpecialViewerCtr();
            }
            else
            {
                throw new Exception("Unknown action");
            }

            // Viewer Read requests go to ReadViewerCtr, which answers ViewerList.do and the blank
            // event name.
            processor.ProcessRequest(request);
            requestXML = request.Response.GetResponseXML();

            return requestXML;
        }
        #endregion

        #region Authentication & Open DB

        /// <summary>
        /// Opens the connections that the checks and controllers use, except for login-related
        /// requests, which get none. The common database is an MS Access file whose path comes from
        /// ConfigUtil and is opened here directly. The datastore connection comes from BasicConfig,
        /// and the lock-docs database is set only when a datastore connection was returned.
        /// </summary>
        private void OpenDBConnections(RequestReader request)
        { 
            bool isLoginRelated = IsRequestLoginRelatedActivity(request);
            bool isValidation = !isLoginRelated;

            if (isValidation)
            {
                string dbPathCommon = ConfigUtil.GetDBCommonDatabase();
                string commonConnString = DatabaseFactory.GetMSAccessConnectionURL(dbPathCommon);
                IDatabase dbCommon = DatabaseFactory.GetDatabaseInstance(request.session,
                                                DatabaseProvider.MicrosoftAccess, commonConnString);
                dbCommon.OpenConnection();
                request.CommonDB = dbCommon;

                // open datastore connection                
              request.DatastoreDB=  BasicConfig.GetDatastoreDB(request);
                // With no datastore connection, no lock-docs database is set, and CheckIpFirewall
                // later lets the request pass without a lookup.
                if (request.DatastoreDB != null)
                {
                    request.LockDocsDB = BasicConfig.GetLockDocsDB(request, request.DatastoreLocation);
                }
            }
        }

        /// <summary>
        /// True only for Configuration module Read requests whose event is GetChallenge.do or
        /// Verification.do, compared with TextOption.TextEquals. These requests get no database
        /// connections, pass the firewall and skip authentication.
        /// </summary>
        private bool IsRequestLoginRelatedActivity(RequestReader request)
        {
            bool bIsReqRelated = false;

            bool isConfigModule = (request.module == PrototypeModules.Configuration);
            if (isConfigModule)
            {
                bool readAction = (request.action == PrototypeAction.Read);
                if (readAction)
                {
                    bool isGetChallenge = TextOption.TextEquals(request.eventName, "GetChallenge.do");
                    if (isGetChallenge)
                    {
                        bIsReqRelated = true;
                    }
                    else
                    {
                        bool isVerification = TextOption.TextEquals(request.eventName, "Verification.do");
                        if (isVerification)
                        {
                            bIsReqRelated = true;
                        }
                    }
                }
            }

            return bIsReqRelated;
        }

        /// <summary>
        /// Adds to the login-related set three Configuration Special events (U_LOGIN, U_SIGN_OUT
        /// and one taken from the string table) and one specific Special event each in the General
        /// and Validator modules. Every other request must pass the session checks in Authenticate.
        /// </summary>
        private bool IsRequestExemptFromAuthentication(RequestReader request)
        {
            bool bIsExempt = IsRequestLoginRelatedActivity(request);
            if (bIsExempt)
            {
                return bIsExempt;
            }

            bool isSpecialType = (request.action == PrototypeAction.Special);
            if (request.module == PrototypeModules.Configuration)
            {
                if (isSpecialType)
                {
                    if (TextOption.TextEquals(request.eventName, EventString.U_LOGIN))
                    {
                        bIsExempt = true;
                    }
                    else if (TextOption.TextEquals(request.eventName, StringTable.zd(1595436633)))
                    {
                        bIsExempt = true;
                    }
                    else if (TextOption.TextEquals(request.eventName, EventString.U_SIGN_OUT))
                    {
                        bIsExempt = true;
                    }
                }
            }
            else if (request.module == PrototypeModules.General)
            {
                if (isSpecialType && TextOption.TextEquals(request.eventName, "UNREADABLE_EVENT_4"))
                {
                    bIsExempt = true;
                }
            }
            else if (request.module == PrototypeModules.Validator)
            {
                if (isSpecialType && TextOption.TextEquals(request.eventName, "UNREADABLE_EVENT_5"))
                {
                    bIsExempt = true;
                }
            }

            return bIsExempt;
        }

        /// <summary>
        /// Returns true for exempt requests or when every session check passes; otherwise it sets a
        /// failure status on the response and returns false. The server-instance check runs first.
        /// Then either the common-database session (override sessions) or the datastore session is
        /// checked: the user ID must match, the session must be active and within the configured
        /// timeout, and the activity update must succeed.
        /// </summary>
        private bool Authenticate(RequestReader request)
        { 
            bool bIsAuthenticationOne = true;

            bool isExempt = IsRequestExemptFromAuthentication(request);
            if (isExempt)
            {
                return bIsAuthenticationOne;
            }

            bool bIsServerFailure = false;
            try
            {
                bool bIsServerInstance = ConfigUtil.bIsServer;
                 bool bIsSessionMatch = true;
                // When ConfigUtil reports a server instance, the session's instance ID must equal
                // the server's own. A different ID throws and is reported with code 201 instead of
                // 200.
                if (bIsServerInstance)
                {
                    bIsSessionMatch = !TextOption.TextEquals(request.session.InstanceID, ConfigUtil.GetServerInstanceID()); // Yes this has to match as well, if server
                    if (bIsSessionMatch)
                    {
                        bIsServerFailure = true;
                        String descTypeInfo = "Server Instance Fails";
                        throw new Exception(descTypeInfo);
                    }
                }


                // Override sessions are checked against SysUserActivity in the common database
                // with its timeout setting; ordinary sessions use DSUserActivity and the
                // datastore's timeout setting.
                bool bIsSessionOverride = request.session.OverrideSession;
                if (bIsSessionOverride)
                {
                    // this is to be validated with systemconfigdb
                    SysUserActivity uAct = new SysUserActivity(request.CommonDB);
                    // The session ID selects the activity row, and the loaded object replaces the
                    // empty one created above.
                    uAct = uAct.Load(request.session.SessionID);

                    // OK UserID must be same
                    bool isUserIdDiff = !TextOption.TextEquals(request.session.UserID, uAct.UserID);
                    if (isUserIdDiff)
                    { 
                        // There was some trouble in validating the user. So do not allow him access
                        string desc = "Invalid user session";
                        throw new Exception(desc);
                    }

                    // Active session is required here
                    bool isSessnActive = uAct.IsActive;
                    if (!isSessnActive)
                    {
                        // There was some trouble in validating the user. So do not allow him access
                        string desc = "User session is expired. Please try to re-login";
                        throw new Exception(desc);
                    }

                    CommonSessionSettings sessionSettings = new CommonSessionSettings(request.CommonDB);
                    // The timeout from CommonSessionSettings is passed to IsDiffTimeSpanOutOfLimit
                    // on the loaded activity. Exceeding it gives the same expiry message as an
                    // inactive session.
                    int nSessionExpireInterval = sessionSettings.GetSessionTimeoutValue();
                    bool bIsOutOfRange = uAct.IsDiffTimeSpanOutOfLimit(nSessionExpireInterval);
                    if (bIsOutOfRange)
                    {
                        string desc = "User session is expired. Please try to re-login";
                        throw new Exception(desc);
                    }


                    // now update session activity
                    try
                    {
                        // The activity update commits in its own transaction. A failure rolls back
                        // and replaces the original exception with a generic message, which still
                        // ends as status 200.
                        request.CommonDB.StartTransaction();
                        int nUpdCnt = uAct.UpdateActivity(uAct.ActivityID, request.session.UserName);
                        request.CommonDB.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        request.CommonDB.RollbackTransaction();
                        string msg = "Session activity can't be updated.";
                        throw new Exception(msg);
                    }


                }
                else
                { 
                    // this is to be validated with logindb
                    DSUserActivity uAct = new DSUserActivity(request.DatastoreDB);
                    uAct = uAct.Load(request.session.SessionID);

                    // OK UserID must be same
                    bool isUserIdDiff = !TextOption.TextEquals(request.session.UserID, uAct.UserID);
                    if (isUserIdDiff)
                    { 
                        // There was some trouble in validating the user. So do not allow him access
                        string desc = "Invalid user session";
                        throw new Exception(desc);
                    }

                    // Active session is required here
                    bool isSessnActive = uAct.IsActive;
                    if (!isSessnActive)
                    {
                        // There was some trouble in validating the user. So do not allow him access
                        string desc = "User session is expired. Please try to re-login";
                        throw new Exception(desc);
                    }

                    DatastoreSessionSettings sessionSettings = new DatastoreSessionSettings(request.DatastoreDB);                    
                    int nSessionExpireInterval = sessionSettings.GetSessionTimeoutValue();
                    bool bIsOutOfRange = uAct.IsDiffTimeSpanOutOfLimit(nSessionExpireInterval);
                    if (bIsOutOfRange)
                    {
                        string desc = "User session is expired. Please try to re-login";
                        throw new Exception(desc);
                    }


                    // now update session activity
                    try
                    {
                        request.DatastoreDB.StartTransaction();
                        int nUpdCnt = uAct.UpdateActivity(uAct.ActivityID, request.session.UserName);
                        request.DatastoreDB.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        request.DatastoreDB.RollbackTransaction();
                        string msg = "Session activity can't be updated.";
                        throw new Exception(msg);
                    }

                    MessageRepository messageRepository = new MessageRepository(request.DatastoreDB);
                    // CountUnreadMessages writes its out value into nSessionExpireInterval only
                    // after the timeout check has used it. The two results become the
                    // attempt_count and attempt_interval response properties, which override
                    // sessions never set.
                    int nAttempCount = messageRepository.CountUnreadMessages(uAct.UserID, out nSessionExpireInterval);
                    request.Response.SetProperty("attempt_count", nAttempCount.ToString());
                    request.Response.SetProperty("attempt_interval", nSessionExpireInterval.ToString());
                }
            }
            catch (Exception ex)
            {
                string udesc= ex.Message;
                // Every exception thrown in the try, including those from loading activity or
                // settings, ends here. Only the server-instance mismatch sets bIsServerFailure, so
                // it alone gets 201.
                if (bIsServerFailure)
                {
                    request.Response.SetStatusAsFailure("201", udesc, ex.ToString());
                }
                else
                { 
                    request.Response.SetStatusAsFailure("200", udesc, ex.ToString());
                }
                bIsAuthenticationOne = false;            
            }

            return bIsAuthenticationOne;
        }
    

       /// <summary>
       /// Returns true without a lookup on desktop editions, for login-related requests, for
       /// override sessions and when no datastore connection is open. Otherwise the session's IP
       /// address must be allowed by the firewall record read from the datastore. A rejected
       /// address, or any exception while reading, sets status 202 and returns false.
       /// </summary>
       internal bool CheckIpFirewall(RequestReader request)
        {
            bool bIsValidation = true;

            bool isDesk = GlobalConstants.IsDesktopEdition();
            if (isDesk)
            {
                return bIsValidation;
            }

            bIsValidation = IsRequestLoginRelatedActivity(request);
            if (bIsValidation)
            {
                return bIsValidation;
            }

            // Reset because IsRequestLoginRelatedActivity returned false just above.
            bIsValidation = true;
            try
            {
                bool allowed = request.session.OverrideSession;
                if (allowed)
                {
                    bIsValidation = true;
                }
                else
                {                    
                    // Without a datastore connection the firewall record cannot be read, so the
                    // request passes this check.
                    if (request.DatastoreDB == null)
                    {
                        return bIsValidation;
                    }

                    DSFirewall fw = new DSFirewall(request.DatastoreDB);
                    fw.ReadRecord();
                    bool isValidIP = fw.IsIPAddressCanBeAllowed(request.session.IPAddress);
                    if (!isValidIP)
                    {
                        // the user is no longer valid
                        string msg = "The user is unauthorized to login";
                        throw new Exception(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                string desc = ex.Message;
                // Code 202 marks a firewall rejection, separate from the 200 and 201 set by
                // Authenticate.
                request.Response.SetStatusAsFailure("202", desc, ex.ToString());
                bIsValidation=false;
            }


            return bIsValidation;
        }

       #endregion 
    }

    

}
