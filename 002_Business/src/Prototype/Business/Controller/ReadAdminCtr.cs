/*
 * Serves administration requests against the datastore. ProcessRequest matches the request's event
 * name against a fixed chain of names and hands it to one branch, which loads records, turns them
 * into XML and marks the shared request.Response as a success with that payload. Some branches
 * also write: saving application security, signing off a user session and storing firewall
 * settings. Each of these then reads the data back, so the reply shows the stored state. The
 * security save, the sign-off and the audit records run inside explicit datastore transactions
 * that are rolled back on error, and a firewall change is followed by an audit event whose detail
 * rows come from comparing the old and new firewall records.
 */
using Prototype.Business.Model.Lib;

using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Prototype.Business.Module.Mgmt.User;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Class to handle User Management related requests
    /// </summary>
    public class ReadAdminCtr : IRequestProcessor
    {
        public ReadAdminCtr()
        { }
        /// <summary>
        /// Dispatches on request.eventName using TextOption.TextEquals, and the first matching
        /// branch wins. Each handled branch ends by calling SetStatusAsSuccess. A branch that
        /// returns several XML blocks passes them as extra arguments in a fixed order, and some
        /// branches add named blocks through SetProperty first. An exception from any branch
        /// propagates to the caller before SetStatusAsSuccess is reached.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string response = null;

            if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.GET_MONITOR_EVENT_LIST))
            {
                // Audit events filtered by a date range and a module, built as one XML document
                // with one element per record.
                response = _GetAuditEvents(request);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.GET_SINGLE_EVENT_DETAIL))
            {
                // Detail rows for the single event whose ID is sent in the request.
                response = _GetEventDetails(request);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.RESET_MONITOR_EVENT_LIST))
            {
                // The helper returns an empty string. Its effect is the new-audit-event count it
                // adds to the response as a property, so the success payload here is empty.
                response = _ResetAuditEvents(request);
                request.Response.SetStatusAsSuccess(string.Empty);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.RESET_MONITOR_ACTIVITY_LOG))
            {
                // As above: the user count goes out as a response property, and the status payload
                // is empty.
                response = _ResetUserActivity(request);
                request.Response.SetStatusAsSuccess(string.Empty);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_CONFIG))
            {
                // The configuration flags are written as response properties, so there is no
                // status payload.
                GetConfig(request);
                request.Response.SetStatusAsSuccess(string.Empty);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.GET_SECURITY_EVENT_LIST))
            {
                // Security log entries filtered by a date range and one filter value, in the same
                // element layout as audit events.
                response = _GetSecurityLog(request);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.VIEW_USER_ACTIVITY_LIST))
            {
                // Active sessions within the session timeout, with each user's name resolved from
                // the user dictionary.
                response = _GetUserActivityList(request);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.SIGN_OFF_USER))
            {
                // The sign-off runs first, so the activity list read next reflects the closed
                // session.
                _SignOffUserActivity(request);
                response = _GetUserActivityList(request);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_WG_FIREWALL))
            {
                // Reads the stored firewall record and serialises its flag and IP lists with
                // _GetAsString. This is the same key layout that _UpdateWGFirewall reads on input.
                DSFirewall firewall = new DSFirewall(request.DatastoreDB);
                firewall.ReadRecord();
                response = _GetAsString(request, firewall);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_BA_GROUP))
            {
                // Groups are the main payload, and sections are passed as a second argument.
                DSBAGroup group = new DSBAGroup(request.DatastoreDB);
                response = group.GetAllDataXML();
                DSBASections section = new DSBASections(request.DatastoreDB);
                string sectionResponse = section.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response, sectionResponse);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_USER_GROUP))
            {
                // All user groups as one payload.
                DSUserGroup userGroup = new DSUserGroup(request.DatastoreDB);
                response = userGroup.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_ROLE_LIST))
            {
                // Roles are the main payload, followed by the group list as a second argument.
                DSRole role = new DSRole(request.DatastoreDB);
                response = role.GetAllDataXML();
                DSBAGroup group = new DSBAGroup(request.DatastoreDB);
                string groupResponse = group.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response, groupResponse);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_USER_GROUP_MEMBERS))
            {
                DSUserGroupMembers userGroupMember = new DSUserGroupMembers(request.DatastoreDB);
                // The user group ID comes from a request attribute, and the member list is
                // returned exactly as GetUserMemberList builds it.
                string userGroupID = request.GetAttributeValue(DatastoreSessionSettings.ATTR_USER_GROUP_ID);
                response = userGroupMember.GetUserMemberList(userGroupID);
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.GET_USER))
            {
                // Five lookups feed one reply. Users and sections go in as named properties, while
                // roles, groups and user groups are the three status payloads, in that order.
                DSUser user = new DSUser(request.DatastoreDB);
                string userResponse = user.GetAllDataXML();
                DSRole role = new DSRole(request.DatastoreDB);
                string roleResponse = role.GetAllDataXML();
                DSBAGroup group = new DSBAGroup(request.DatastoreDB);
                string groupResponse = group.GetAllDataXML();
                DSUserGroup userGroup = new DSUserGroup(request.DatastoreDB);
                string userGroupResponse = userGroup.GetAllDataXML();
                DSBASections section = new DSBASections(request.DatastoreDB);
                string sections = section.GetAllDataXML();
                request.Response.SetProperty(DatastoreSessionSettings.USER_LIST, userResponse);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_SECTIONS, sections);
                request.Response.SetStatusAsSuccess(roleResponse, groupResponse, userGroupResponse);

            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.GET_USER_DEFINITION))
            {
                // Only the user list, with none of the role or group lists that GET_USER adds.
                DSUser user = new DSUser(request.DatastoreDB);
                response = user.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_LU_REPOSITORY))
            {
                // Repository entries are the main payload, and staging entries are the second
                // argument.
                DSRepository repository = new DSRepository(request.DatastoreDB);
                response = repository.GetAllDataXML();
                DSStaging staging = new DSStaging(request.DatastoreDB);
                string stagingResponse = staging.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response, stagingResponse);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_LU_PRODUCT))
            {
                // Product families are the main payload, followed by products and indications. The
                // local productFamilyResponse holds the products, not the families.
                DSProductFamily productFamily = new DSProductFamily(request.DatastoreDB);
                response = productFamily.GetAllDataXML();
                DSProduct product = new DSProduct(request.DatastoreDB);
                string productFamilyResponse = product.GetAllDataXML();
                DSIndication TAIndication = new DSIndication(request.DatastoreDB);
                string TAIndicationResponse = TAIndication.GetAllDataXML();
                request.Response.SetStatusAsSuccess(response, productFamilyResponse, TAIndicationResponse);
            }
            else if (TextOption.TextEquals(request.eventName, DatastoreSessionSettings.READ_APPLICATION))
            {
                // Applications are the status payload. The five lookup lists that go with them are
                // attached as named properties instead of positional arguments.
                DSProductFamily productFamily = new DSProductFamily(request.DatastoreDB);
                response = productFamily.GetAllDataXML();
                DSProduct product = new DSProduct(request.DatastoreDB);
                string productFamilyResponse = product.GetAllDataXML();
                DSIndication TAIndication = new DSIndication(request.DatastoreDB);
                string TAIndicationResponse = TAIndication.GetAllDataXML();
                DSRepository repository = new DSRepository(request.DatastoreDB);
                string repositoryResponse = repository.GetAllDataXML();
                DSApplication application = new DSApplication(request.DatastoreDB);
                string applicationResponse = application.GetAllDataXML();
                DSEctdRegion ectdRegion = new DSEctdRegion(request.DatastoreDB);
                string ectdRegionResponse = ectdRegion.GetAllDataXML();
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_PRODUCT_FAMILY, response);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_PRODUCT, productFamilyResponse);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_THERA_AREA, TAIndicationResponse);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_REPOSITORY, repositoryResponse);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_NODE_ECTD_REGION, ectdRegionResponse);
                request.Response.SetStatusAsSuccess(applicationResponse);
            }
            else if (TextOption.TextEquals(request.eventName, "LoadSecurity"))
            {
                // The save comes first, so the security tree that ReadGeneralCtr builds next
                // reflects the new settings. If the save throws, no tree is built and the
                // exception propagates.
                _SaveApplicationSecurity(request);
                response = new ReadGeneralCtr().GetSecurityTreeXMLDocument(request).OuterXml;
                request.Response.SetStatusAsSuccess(response);
            }
            else if (TextOption.TextEquals(request.eventName, "ReadGenSysSettingsInXML10"))
            {
                // General system settings are handled by EditAdminCtr, and the reply carries no
                // payload.
                EditAdminCtr.SetGenSysSettings(request);
                request.Response.SetStatusAsSuccess(string.Empty);
            }
            else
            {
                // Any event name not matched above ends here. Only PASSWORD_POLICY is accepted,
                // and it is served by the firewall update; every other name throws.
                if (!TextOption.TextEquals(request.eventName, DatastoreSessionSettings.PASSWORD_POLICY))
                {
                    // A plain System.Exception with a fixed message; no response status is set
                    // before it is thrown.
                    throw new System.Exception("Unsupported admin request");
                }

                // Returns the firewall record as reread after the insert, serialised in the same
                // layout as READ_WG_FIREWALL.
                response = _UpdateWGFirewall(request);
                request.Response.SetStatusAsSuccess(response);
            }
        }
        /// <summary>
        /// Save the security DlgApplySecurity applies: each application sent takes the security
        /// flag and, in place of those it had, the user groups and users sent
        /// </summary>
        /// <param name="request"></param>
        private void _SaveApplicationSecurity(RequestReader request)
        {
            // All four values are parsed before the transaction starts, so a value that bool.Parse
            // or int.Parse rejects throws before anything is written.
            bool isSecurityChecked = bool.Parse(request.GetAttributeValue("isSecurityChecked"));
            // The counts are read from these attribute names: UnSelectedGroupCount gives the
            // number of applications, UnSelectedPageCount the number of user groups and
            // CreatedPagesCount the number of users. The item keys are GroupCode, PageCode and
            // CreatedPageCode, each followed by a zero-based index.
            int appCount = int.Parse(request.GetAttributeValue("UnSelectedGroupCount"));
            int groupCount = int.Parse(request.GetAttributeValue("UnSelectedPageCount"));
            int userCount = int.Parse(request.GetAttributeValue("CreatedPagesCount"));
            DSApplication application = new DSApplication(request.DatastoreDB);
            DSAppGroups appGroups = new DSAppGroups(request.DatastoreDB);
            DSAppUsers appUsers = new DSAppUsers(request.DatastoreDB);
            try
            {
                // One transaction covers every application, so a failure on any of them also rolls
                // back the ones already processed.
                request.DatastoreDB.StartTransaction();
                for (int i = 0; i < appCount; i++)
                {
                    string appID = request.GetAttributeValue("GroupCode" + i);
                    // Every application receives the same security flag, stamped with the acting
                    // session's user name.
                    application.UpdateSecurityPolicy(appID, isSecurityChecked, request.session.UserName);
                    // Existing group and user links are deleted before the inserts, so the sent
                    // lists replace the old ones rather than adding to them. A count of zero
                    // leaves the application with no links of that kind. Example: 2 applications,
                    // 3 groups and 1 user give 2 policy updates, 4 deletes, 6 group inserts and 2
                    // user inserts.
                    appGroups.DeleteByApplication(appID);
                    appUsers.DeleteByApplication(appID);
                    for (int g = 0; g < groupCount; g++)
                    {
                        // The same group codes, indexed 0 to groupCount-1, are read again from the
                        // request for each application.
                        appGroups.InsertRecord(request.GetAttributeValue("PageCode" + g), appID, request.session.UserName);
                    }
                    for (int u = 0; u < userCount; u++)
                    {
                        // User codes follow the same pattern, indexed 0 to userCount-1.
                        appUsers.InsertRecord(request.GetAttributeValue("CreatedPageCode" + u), appID, request.session.UserName);
                    }
                }
                request.DatastoreDB.CommitTransaction();
            }
            catch (System.Exception)
            {
                // Rollback and then rethrow, so the caller sees the original exception and
                // ProcessRequest never marks the response as a success.
                request.DatastoreDB.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Get Audit events based on query condition
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _GetAuditEvents(RequestReader request)
        {
            DSEvent getDetailEvent = new DSEvent(request.DatastoreDB);
            // Both ends of the date range and the module filter come from request attributes. How
            // the bounds are applied is decided by DSEvent.LoadRecords.
            System.DateTime eventSatus_StartDate = request.GetDateTimeStamp(DatastoreSessionSettings.ATTR_EVT_STATUS_START_DT);
            System.DateTime eventSatus_EndDate = request.GetDateTimeStamp(DatastoreSessionSettings.ATTR_EVT_STATUS_END_DT);
            string module = request.GetAttributeValue(DatastoreSessionSettings.ATTR_EVT_STATUS_MODULE);
            List<DSEvent> recordList = getDetailEvent.LoadRecords(eventSatus_StartDate, eventSatus_EndDate, module);
            // GetInitXmlDoc must return a document that has a root element, because each record is
            // appended to DocumentElement in the order LoadRecords returned it.
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            int recordIndex = 0;
            while (recordIndex < recordList.Count)
            {
                if (recordList.Count > 5000)
                {
                    break;
                }
                DSEvent item = recordList[recordIndex];
                XmlNode xmlNode = xmlDoc.CreateElement(DatastoreSessionSettings.RESP_NODE_EVENT);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVENT_ID, item.EventID);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_USER_NAME, item.UserName);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION, item.Action);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_NODE_EVENT, item.EntityType);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ENTITY_NAME, item.EntityValue);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_COMMENTS, item.Remarks);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_STATUS, item.Status);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_MODULE, item.Module);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION, item.IpAddress);
                // The end timestamp is the only time written, formatted by
                // TextOption.ParseTimeStampIntoString.
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_END_DT, TextOption.ParseTimeStampIntoString(item.EndTS));
                xmlDoc.DocumentElement.AppendChild(xmlNode);
                recordIndex++;
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Get Details for specific event
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _GetEventDetails(RequestReader request)
        {
            string eventID = request.GetAttributeValue(DatastoreSessionSettings.ATTR_EVT_DET_ID);
            DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
            // All detail rows stored for that one event ID.
            List<DSEventDet> recordList = dsEventDet.LoadRecords(eventID);
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            int recordIndex = 0;
            while (recordIndex < recordList.Count)
            {
                if (recordList.Count > 5000)
                {
                    break;
                }
                DSEventDet item = recordList[recordIndex];
                // Detail rows use the same element name as event rows but carry the changed
                // attribute's name and its old and new values.
                XmlNode xmlNode = xmlDoc.CreateElement(DatastoreSessionSettings.RESP_NODE_EVENT);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_DOMAIN, item.AttributeName);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_FROM_VALUE, item.OldValue);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_TO_VALUE, item.CurrentValue);
                xmlDoc.DocumentElement.AppendChild(xmlNode);
                recordIndex++;
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Read the count of new audit events into the response
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _ResetAuditEvents(RequestReader request)
        {
            // This only reads. The count is fetched and stored as the RESP_ATTR_NEW_EVT_COUNT
            // property; nothing is cleared here, and the returned string is always empty.
            DatastoreSessionSettings prod = new DatastoreSessionSettings(request.DatastoreDB);
            string count = prod.GetNewAuditEventCount();
            request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_NEW_EVT_COUNT, count);
            string response = string.Empty;
            return response;
        }

        /// <summary>
        /// Read the user count into the response
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _ResetUserActivity(RequestReader request)
        {
            // UserInfoReader is scoped to the acting session's user ID. Its count is stored under
            // the same property name that _ResetAuditEvents uses.
            UserInfoReader userActProcess = new UserInfoReader(request.DatastoreDB, request.session.UserID);
            string count = userActProcess.GetUserCount();
            request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_NEW_EVT_COUNT, count);
            string response = string.Empty;
            return response;
        }

        /// <summary>
        /// Read the monitoring configuration flags into the response
        /// </summary>
        /// <param name="request"></param>
        private void GetConfig(RequestReader request)
        {
            // OverrideSession picks the source. When it is set, the shared CommonDB settings are
            // used; otherwise the datastore's own settings are used. Both paths write the same
            // five properties, each converted with ToString.
            if (request.session.OverrideSession)
            {
                CommonSessionSettings config = new CommonSessionSettings(request.CommonDB);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_AUD, config.GetIsAdvancedSearch().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_US, config.GetUserStatusConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_SEC, config.GetSecurityConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_RU, config.GetIsRemoteUserConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_CS, config.GetConfigSetConfig().ToString());
            }
            else
            {
                DatastoreSessionSettings prod = new DatastoreSessionSettings(request.DatastoreDB);
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_AUD, prod.GetIsAdvancedSearch().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_US, prod.GetUserStatusConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_SEC, prod.GetSecurityConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_RU, prod.GetIsRemoteUserConfig().ToString());
                request.Response.SetProperty(DatastoreSessionSettings.RESP_ATTR_ENABLE_CS, prod.GetConfigSetConfig().ToString());
            }
        }

        /// <summary>
        /// Get security log data
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _GetSecurityLog(RequestReader request)
        {
            DSSecurityLog getSecLog = new DSSecurityLog(request.DatastoreDB);
            System.DateTime eventSatus_StartDate = request.GetDateTimeStamp(DatastoreSessionSettings.ATTR_EVT_STATUS_START_DT);
            System.DateTime eventSatus_EndDate = request.GetDateTimeStamp(DatastoreSessionSettings.ATTR_EVT_STATUS_END_DT);
            // The filter value is read from the ATTR_EVT_STATUS_MODULE attribute, which the audit
            // query uses as a module. Here it is passed to LoadRecords as a user name.
            string userName = request.GetAttributeValue(DatastoreSessionSettings.ATTR_EVT_STATUS_MODULE);
            List<DSSecurityLog> recordList = getSecLog.LoadRecords(eventSatus_StartDate, eventSatus_EndDate, userName);
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            int recordIndex = 0;
            while (recordIndex < recordList.Count)
            {
                if (recordList.Count > 5000)
                {
                    break;
                }
                DSSecurityLog item = recordList[recordIndex];
                // Security entries use the same element and several of the same attribute names as
                // audit events. They add the machine ID and put ActivityTime in the end-date
                // attribute.
                XmlNode xmlNode = xmlDoc.CreateElement(DatastoreSessionSettings.RESP_NODE_EVENT);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVENT_ID, item.EntryID);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_USER_NAME, item.UserName);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION, item.ActionType);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_COMMENTS, item.Remarks);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_USER_SYSTEMID, item.MachineID);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION, item.IpAddress);
                XMLQuery.SetAttribute(xmlNode, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_END_DT, TextOption.ParseTimeStampIntoString(item.ActivityTime));
                xmlDoc.DocumentElement.AppendChild(xmlNode);
                recordIndex++;
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Get User Activity List
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _GetUserActivityList(RequestReader request)
        {
            DSUserActivity userActivity = new DSUserActivity(request.DatastoreDB);
            // Every session that LoadAllActiveSessions returns is read first and then filtered
            // against the session timeout read from the datastore settings.
            List<DSUserActivity> activityList = userActivity.LoadAllActiveSessions();
            XmlDocument xmlDocument = XMLQuery.GetInitXmlDoc();
            DatastoreSessionSettings usProc = new DatastoreSessionSettings(request.DatastoreDB);
            int timeout = usProc.GetSessionTimeout();

            DSUser dsUser = new DSUser(request.DatastoreDB);
            // The user ID-to-name dictionary is loaded once for the whole list, not once per
            // session.
            Dictionary<string, string> uIDName = dsUser.GetUserDictionary();

            for (int cnt = 0; cnt < activityList.Count; cnt++)
            {
                DSUserActivity item = activityList[cnt];
                // A session for which IsDiffTimeSpanOutOfLimit(timeout) is true is left out of the
                // reply entirely.
                if (item.IsDiffTimeSpanOutOfLimit(timeout))
                    continue;

                string idleDuration = item.inactiveTimeDiff;
                // The ID is lower-cased and trimmed only for the lookup, and the attribute written
                // below keeps item.UserID as stored. The lookup matches only keys held in that
                // same lower-cased, trimmed form. A user with no entry gets an empty name instead
                // of an error.
                string userID = item.UserID.ToLower().Trim();
                string uN = string.Empty;
                if (uIDName.ContainsKey(userID))
                    uN = uIDName[userID];

                XmlNode xmlAttribute = xmlDocument.CreateElement(DatastoreSessionSettings.RESP_NODE_EVENT);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVENT_ID, item.ActivityID);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_USER_ID, item.UserID);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_USER_NAME, uN);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_LOGIN_DT, TextOption.ParseTimeStampIntoString(item.StartTS));
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_INACTIVE_DT, TextOption.ParseTimeStampIntoString(item.LastActivityTS));
                // The idle text is cut at the first ". " pair; for example, "12 min. ago" becomes
                // "12 min". If the pair is absent, or sits at position 0, the text is kept whole.
                int idleDurationCutOff = idleDuration.IndexOf(". ");
                if (idleDurationCutOff > 0)
                    idleDuration = idleDuration.Substring(0, idleDurationCutOff);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_IDLE_DURATION, idleDuration);
                XMLQuery.SetAttribute(xmlAttribute, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION, item.IPAddress);
                xmlDocument.DocumentElement.AppendChild(xmlAttribute);
            }

            return xmlDocument.OuterXml;
        }

        /// <summary>
        /// Sign off User Activity by forcing End Time
        /// </summary>
        /// <param name="request"></param>
        private void _SignOffUserActivity(RequestReader request)
        {
            // The user ID selects the activity to close. The user name is used only for the audit
            // event afterwards.
            string userID = request.GetAttributeValue(DatastoreSessionSettings.RESP_ATTR_EVT_USER_ID);
            string userName = request.GetAttributeValue(DatastoreSessionSettings.RESP_ATTR_EVT_USER_NAME);
            DSUserActivity userActivity = new DSUserActivity(request.DatastoreDB);
            try
            {
                // CloseActivity runs in its own transaction, which is rolled back on failure
                // before the exception is rethrown. A failed close therefore logs no sign-off
                // event.
                request.DatastoreDB.StartTransaction();
                userActivity.CloseActivity(userID, request.session.UserName);
                request.DatastoreDB.CommitTransaction();
            }
            catch (System.Exception e)
            {
                request.DatastoreDB.RollbackTransaction();
                throw e;
            }
            // The audit event is written after the close commits, in a separate transaction, so a
            // logging failure cannot undo the sign-off.
            _UpdateSignOffEvent(request, userName);
        }

        /// <summary>
        /// Update event for sign off user event
        /// </summary>
        /// <param name="request"></param>
        /// <param name="user"></param>
        private void _UpdateSignOffEvent(RequestReader request, string user)
        {
            try
            {
                // Any failure in this method, including in the constructors, is caught and
                // dropped, so the caller never sees an audit-logging error.
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                // A fresh event ID is generated on each call.
                string eventId = TextOption.Get34BitGUID();

                try
                {
                    request.DatastoreDB.StartTransaction();

                    // Only the main event row is written. It carries the signed-off user's name,
                    // fixed sign-off constants and the acting session's user, IP address and
                    // session ID. Start and end both come from DateTime.Now, read separately.
                    int res = dsEvent.InsertRecord(eventId, request.session.UserID,
                                                       request.session.UserName,
                                                       request.session.IPAddress,
                                                       request.session.SessionID,
                                                       System.DateTime.Now,
                                                       System.DateTime.Now,
                                                       DatastoreSessionSettings.EVENT_SUCCESS, DatastoreSessionSettings.EVENT_FORCE_SIGNOFF,
                                                       DatastoreSessionSettings.EVENT_TYPE_US_SIGNOFF,
                                                       user,
                                                       DatastoreSessionSettings.EVT_TYPE_LANRATRA_WORK_PD,
                                                       "User Sign Off",
                                                       string.Empty,
                                                       string.Empty,
                                                       string.Empty,
                                                       request.session.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (System.Exception)
                {
                    // On failure the transaction is rolled back and the error is not rethrown.
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get Fire wall details
        /// </summary>
        /// <param name="request"></param>
        /// <param name="firewall"></param>
        /// <returns></returns>
        private string _GetAsString(RequestReader request, DSFirewall firewall)
        {
            // Writes flat key/value properties in this order: the all-IP flag, each allowed IP
            // under RESP_NODE_APPROVE_IP plus its zero-based index, each restricted IP under
            // RESP_NODE_RESTRICT_IP plus its index, and then both counts. Example: two allowed
            // addresses and one restricted address give approve keys with suffixes 0 and 1, a
            // restrict key with suffix 0, and counts 2 and 1.
            XMLPropertyWriter xmlProperties = new XMLPropertyWriter();
            xmlProperties.AddProperty(DatastoreSessionSettings.RESP_NODE_FULL_ACCESS_AVAIL, firewall.IsAllIPAllowed.ToString());
            for (int cnt = 0; cnt < firewall.ListAllowedIP.Count; ++cnt)
            {
                string startIpAddr = firewall.ListAllowedIP[cnt];
                xmlProperties.AddProperty(DatastoreSessionSettings.RESP_NODE_APPROVE_IP + cnt.ToString(), startIpAddr);
            }
            for (int cnt = 0; cnt < firewall.ListRestrictedIP.Count; ++cnt)
            {
                string endIpAddr = firewall.ListRestrictedIP[cnt];
                xmlProperties.AddProperty(DatastoreSessionSettings.RESP_NODE_RESTRICT_IP + cnt.ToString(), endIpAddr);
            }
            // The counts come last in the output, but _UpdateWGFirewall reads them first to know
            // how many indexed keys to fetch.
            xmlProperties.AddProperty(DatastoreSessionSettings.RESP_NODE_APPROVE_IP_COUNT, firewall.ListAllowedIP.Count.ToString());
            xmlProperties.AddProperty(DatastoreSessionSettings.RESP_NODE_RESTRICT_IP_COUNT, firewall.ListRestrictedIP.Count.ToString());
            return xmlProperties.GetXMLString();
        }

        /// <summary>
        /// Update Fire wall details
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string _UpdateWGFirewall(RequestReader request)
        {
            DSFirewall firewall = new DSFirewall(request.DatastoreDB);
            // The current record is read before the new one is stored, so that it can be compared
            // afterwards for the audit event.
            firewall.ReadRecord();
            // Parsing throws if the flag or either count is malformed, before anything is stored.
            bool availAllIP = bool.Parse(request.GetAttributeValue(DatastoreSessionSettings.RESP_NODE_FULL_ACCESS_AVAIL));
            int numApprovedIP = int.Parse(request.GetAttributeValue(DatastoreSessionSettings.RESP_NODE_APPROVE_IP_COUNT));
            int numRestrictedIP = int.Parse(request.GetAttributeValue(DatastoreSessionSettings.RESP_NODE_RESTRICT_IP_COUNT));
            List<string> approvedIPList = new List<string>();
            List<string> restrictedIPList = new List<string>();

            // The indexed keys 0 to count-1 are read in order, so the list order matches the index
            // order.
            for (int i = 0; i < numApprovedIP; ++i)
            {
                string approvedIP = request.GetAttributeValue(DatastoreSessionSettings.RESP_NODE_APPROVE_IP + i.ToString());
                approvedIPList.Add(approvedIP);
            }
            for (int i = 0; i < numRestrictedIP; ++i)
            {
                string restrictedIP = request.GetAttributeValue(DatastoreSessionSettings.RESP_NODE_RESTRICT_IP + i.ToString());
                restrictedIPList.Add(restrictedIP);
            }

            // Stores the new flag and both lists under the acting session's user name.
            firewall.InsertRecord(availAllIP, approvedIPList, restrictedIPList, request.session.UserName);

            // A new instance rereads the stored record, so both the audit comparison and the reply
            // reflect what was saved rather than what was sent.
            DSFirewall firewallNew = new DSFirewall(request.DatastoreDB);
            firewallNew.ReadRecord();
            // Audit failures are swallowed inside GetEventDetFirewall, so the reply is still built
            // from the saved record.
            GetEventDetFirewall(request, firewall, firewallNew);

            string response = _GetAsString(request, firewallNew);
            return response;
        }

        /// <summary>
        /// Create a Event given two firewall objects 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="firewallOld"></param>
        /// <param name="firewallNew"></param>
        private void GetEventDetFirewall(RequestReader request, DSFirewall firewallOld, DSFirewall firewallNew)
        {
            try
            {
                // The event row and its detail rows share one transaction, so details never commit
                // without their event. A failure rolls everything back, and the outer catch drops
                // errors raised before the transaction starts.
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                string eventId = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    // The event row is written even when nothing changed; only the detail rows
                    // depend on there being differences.
                    int result = dsEvent.InsertRecord(eventId, request.session.UserID,
                                                          request.session.UserName,
                                                          request.session.IPAddress,
                                                          request.session.SessionID,
                                                          System.DateTime.Now,
                                                          System.DateTime.Now,
                                                          DatastoreSessionSettings.EVENT_SUCCESS, DatastoreSessionSettings.EVENT_WG_UPDATE,
                                                          DatastoreSessionSettings.EVENT_TYPE_WG,
                                                          string.Empty,
                                                          "Firewall",
                                                          string.Empty,
                                                          string.Empty,
                                                          string.Empty,
                                                          string.Empty,
                                                          request.session.UserName);

                    // The all-IP flag uses the bool overload, and the two address lists use the
                    // List overload. Each call adds rows only for differences.
                    _GetEventDetailFirewallIP(dsEventDet, eventId, request.session.UserName, DatastoreSessionSettings.RESP_NODE_FULL_ACCESS_ALL, firewallOld.IsAllIPAllowed, firewallNew.IsAllIPAllowed);

                    _GetEventDetailFirewallIP(dsEventDet, eventId, request.session.UserName, DatastoreSessionSettings.RESP_NODE_APPROVED_RANGE, firewallOld.ListAllowedIP, firewallNew.ListAllowedIP);

                    _GetEventDetailFirewallIP(dsEventDet, eventId, request.session.UserName, DatastoreSessionSettings.RESP_NODE_RESTRICT_RANGE, firewallOld.ListRestrictedIP, firewallNew.ListRestrictedIP);
                    request.DatastoreDB.CommitTransaction();
                }
                catch
                {
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Create a detail for all IP
        /// </summary>
        /// <param name="dsEventDet"></param>
        /// <param name="eventId"></param>
        /// <param name="userName"></param>
        /// <param name="bucket"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void _GetEventDetailFirewallIP(DSEventDet dsEventDet, string eventId, string userName, string bucket, bool oldValue, bool newValue)
        {
            // The two labels written for the flag come from RESP_NODE_ALLOWED and
            // RESP_NODE_RESTRICTED.
            string EVENT_DETAIL_TYPE_SETTING = DatastoreSessionSettings.RESP_NODE_ALLOWED;
            string EVENT_DETAIL_TYPE_RESTRICTED = DatastoreSessionSettings.RESP_NODE_RESTRICTED;

            // No row is written when the flag is unchanged. When it changes, true maps to the
            // allowed label and false to the restricted one. Example: old true and new false give
            // an old value of RESP_NODE_ALLOWED and a new value of RESP_NODE_RESTRICTED.
            if (oldValue != newValue)
            {

                string oldSet = EVENT_DETAIL_TYPE_SETTING;
                string newSet = EVENT_DETAIL_TYPE_SETTING;
                if (!oldValue)
                    oldSet = EVENT_DETAIL_TYPE_RESTRICTED;
                if (!newValue)
                    newSet = EVENT_DETAIL_TYPE_RESTRICTED;

                dsEventDet.InsertRecord(eventId, bucket, oldSet, newSet, userName);
            }
        }

        /// <summary>
        /// Get changes for IP ranges
        /// </summary>
        /// <param name="dsEventDet"></param>
        /// <param name="eventId"></param>
        /// <param name="userName"></param>
        /// <param name="bucket"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void _GetEventDetailFirewallIP(DSEventDet dsEventDet, string eventId, string userName, string bucket, List<string> oldValue, List<string> newValue)
        {
            List<string> add = new List<string>();
            List<string> remove = new List<string>();

            // _CompareDiff fills add and remove. A removed address is written as the old value
            // with an empty new value, and an added address the other way round.
            _CompareDiff(oldValue, newValue, add, remove);

            for (int i = 0; i < remove.Count; i++)
            {
                // Removal labels are the bucket, a space, the 1-based position in the removed
                // list, a colon and RESP_NODE_START. Example: old [A, B] and new [B, C] give one
                // row labelled bucket plus " 1:" plus START, with old value A.
                int bucketNumber = i + 1;
                string oldSet = remove[i];
                string bucketName = bucket + " " + bucketNumber.ToString() + ":" + DatastoreSessionSettings.RESP_NODE_START;

                dsEventDet.InsertRecord(eventId, bucketName, oldSet, string.Empty, userName);
            }

            for (int i = 0; i < add.Count; i++)
            {
                // Numbering restarts at 1 for additions, and the labels end with RESP_NODE_END
                // instead. In the same example, C becomes a row labelled bucket plus " 1:" plus
                // END, with new value C.
                int bucketNumber = i + 1;
                string newSet = add[i];
                string bucketName = bucket + " " + bucketNumber.ToString() + ":" + DatastoreSessionSettings.RESP_NODE_END;
                dsEventDet.InsertRecord(eventId, bucketName, string.Empty, newSet, userName);
            }
        }

        /// <summary>
        /// compare full list of IP addition and removal
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <param name="listAdd"></param>
        /// <param name="listRemove"></param>
        private void _CompareDiff(List<string> oldValue, List<string> newValue, List<string> listAdd, List<string> listRemove)
        {
            // Both output lists are cleared first, so a caller may pass lists that already hold
            // items.
            listAdd.Clear();
            listRemove.Clear();
            // Output order follows the input lists. List.Contains compares strings exactly and
            // case-sensitively, so a difference only in case or spacing counts as one removal plus
            // one addition. A value missing from the other list is reported once for each time it
            // occurs.
            for (int i = 0; i < oldValue.Count; i++)
            {
                string element = oldValue[i];
                if (!newValue.Contains(element))
                    listRemove.Add(element);
            }

            for (int i = 0; i < newValue.Count; i++)
            {
                string element = newValue[i];
                if (!oldValue.Contains(element))
                    listAdd.Add(element);
            }
        }
    }
}
