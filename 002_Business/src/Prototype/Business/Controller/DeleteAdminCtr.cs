/*
 * Handles administrator requests to delete one record of a given kind: business area groups,
 * roles, user groups, users, repositories, stagings, indications, products, product families and
 * applications. ProcessRequest matches the request's event name and hands the request to one
 * Delete method. Each Delete method loads the record first, deletes it in its own transaction,
 * then writes an audit entry in a second transaction and fills the response. The audit entry is
 * one DSEvent row plus DSEventDet rows, one per field, all sharing a generated log ID. Because the
 * record is loaded before it is deleted, its values are still there for the audit entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Events;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Request processor for the administrative delete events; it holds no fields, so all state
    /// travels through the RequestReader passed to each call.
    /// </summary>
    public class DeleteAdminCtr : IRequestProcessor
    {
        /// <summary>
        /// Compares the request's event name with each delete event constant in turn, using
        /// TextOption.TextEquals, and runs the first handler that matches. Each branch returns
        /// straight away, so only one handler runs per request.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string eName = request.eventName;

            //delete
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DLT_BA_GROUP))
            {
                DeleteBAGroup(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DLT_ROLE))
            {
                DeleteRole(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_USER_GROUP))
            {
                DeleteUserGroup(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_USER))
            {
                DeleteUser(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DLT_REPO))
            {
                DeleteRepository(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DLT_STAGING))
            {
                DeleteStaging(request);
                return;
            }

            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_INDICATION))
            {
                DeleteIndication(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_PRODUCT))
            {
                DeleteProduct(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_P_FAMILY))
            {
                DeleteProductFamily(request);
                return;
            }
            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_DEL_APP))
            {
                DeleteApp(request);
                return;
            }

            // No delete event matched, so the request is rejected by throwing rather than by
            // setting a failure status on the response.
            throw new Exception(TextPhrasesIndex.ADM0_LOG_APPD_ERR_EVENT_NOT_FOUND);
        }

        /// <summary>
        /// Deletes the business area group named by the request's GID attribute, then logs it.
        /// Every Delete method below follows these same steps, so a change to the flow here usually
        /// needs the same change in each of them.
        /// </summary>
        private void DeleteBAGroup(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSBAGroup dsg = new DSBAGroup(request.DatastoreDB);
            // The record is loaded before the delete for two reasons: a missing record gives a
            // not-found response without starting a transaction, and the loaded values are what
            // the audit log records once the row is gone.
            DSBAGroup detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }


            // Holds the row count returned by DeleteRecord; it stays 0 unless the delete commits,
            // and it is reported back through SetRecordsAffected.
            int rdx = 0;
            try
            {
                // The delete runs in a transaction of its own, which is committed before any audit
                // logging starts. A failure while logging therefore cannot undo a delete that has
                // already committed.
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rollback comes first, so no transaction is left open whichever way the exception
                // is then handled.
                request.DatastoreDB.RollbackTransaction();
                // When the datastore reports that other records still refer to this one, the
                // result is a related-records failure status instead of an exception. Any other
                // error is thrown again to the caller.
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }


            // Logging runs only after a successful commit. Its exceptions are all caught inside
            // the log method, so success is still reported even if no audit entry gets written.
            LogEventDeletedBAG(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a role by GID, following the same load, transactional delete, log and respond
        /// sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteRole(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSRole dsg = new DSRole(request.DatastoreDB);
            DSRole detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedRole(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a user group by GID, following the same sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteUserGroup(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSUserGroup dsg = new DSUserGroup(request.DatastoreDB);
            DSUserGroup detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedUserGroup(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a user. The ID comes from the generic GID attribute, and the user is loaded with
        /// Load rather than LoadRecord. Unlike the simpler handlers, this one also collects the
        /// user's group memberships for the log.
        /// </summary>
        private void DeleteUser(RequestReader request)
        {
            string UID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSUser dsg = new DSUser(request.DatastoreDB);
            DSUser detail = dsg.Load(UID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            // The group IDs are read before the delete so that the log written afterwards can list
            // the groups the user belonged to. They are lowered and trimmed so that
            // GetUserGroupString can match them against group records normalized the same way.
            List<string> grpIDs = new List<string>();
            DSUserGroupMembers dugm = new DSUserGroupMembers(request.DatastoreDB);
            List<DSUserGroupMembers> ugms = dugm.LoadRecordByUserID(UID);
            for (int i = 0; i < ugms.Count;i++ )
            {
                grpIDs.Add(ugms[i].GroupID.ToLower().Trim());
            }
            
            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(UID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            // Passes the membership IDs gathered before the delete, so the user's groups appear in
            // the audit entry.
            LogEventDeletedUser(request, detail, grpIDs);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a repository by GID, following the same sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteRepository(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSRepository dsg = new DSRepository(request.DatastoreDB);
            DSRepository detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }


            LogEventDeletedRepository(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a staging record by GID, following the same sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteStaging(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSStaging dsg = new DSStaging(request.DatastoreDB);
            DSStaging detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedStaging(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes an indication by GID. The IDs of its linked products are captured first so the
        /// audit entry can name those products.
        /// </summary>
        private void DeleteIndication(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSIndication dsg = new DSIndication(request.DatastoreDB);
            DSIndication detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            // Product IDs are taken from DSProductMembers rows keyed by this indication and
            // normalized to lower case with no surrounding spaces, the same form GetProductString
            // builds for comparison.
            List<string> prodIDs = new List<string>();
            DSProductMembers dugm = new DSProductMembers(request.DatastoreDB);
            List<DSProductMembers> ugms = dugm.LoadRecordByIndicationID(GID);
            for (int i = 0; i < ugms.Count; i++)
            {
                prodIDs.Add(ugms[i].ProductID.ToLower().Trim());
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedIndication(request, detail, prodIDs);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a product by GID. The IDs of the product families it belongs to are captured
        /// first for the audit entry.
        /// </summary>
        private void DeleteProduct(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSProduct dsg = new DSProduct(request.DatastoreDB);
            DSProduct detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            // Despite its name, prodIDs here holds product family IDs read from
            // DSProductFamilyMembers. They are lowered and trimmed so that GetProductFamilyString
            // can match them.
            List<string> prodIDs = new List<string>();
            DSProductFamilyMembers dup = new DSProductFamilyMembers(request.DatastoreDB);
            List<DSProductFamilyMembers> ups = dup.LoadRecordByProductID(GID);
            for (int i = 0; i < ups.Count; i++)
            {
                prodIDs.Add(ups[i].ProdFamilyID.ToLower().Trim());
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedProduct(request, detail, prodIDs);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Deletes a product family by GID, following the same sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteProductFamily(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSProductFamily dsg = new DSProductFamily(request.DatastoreDB);
            DSProductFamily detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }

            LogEventDeletedProductFamily(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        #region [Event Logs]

        /// <summary>
        /// Writes the audit entry for a deleted business area group: an event row naming the group,
        /// then detail rows for name, description and the resolved section names.
        /// </summary>
        private void LogEventDeletedBAG(RequestReader request, DSBAGroup detail)
        {
            // The outer catch discards any failure, including failures in the section dictionary
            // lookup made before the transaction opens, so logging can never change the outcome of
            // the delete.
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSBASections dbs = new DSBASections(request.DatastoreDB);
                // Section ID to name map, loaded before the transaction opens; GetBAGSecText uses
                // it to turn the group's stored section list into readable names.
                Dictionary<string, string> secData = dbs.GetAllDataDictionary();

                // One log ID ties the event row and all its detail rows together; each
                // LogEventDeletedAttr call below reuses it.
                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    // Event and detail rows go into a single transaction, so an entry is kept only
                    // if every row is written; any exception rolls all of them back.
                    request.DatastoreDB.StartTransaction();
                    // Both time arguments are DateTime.Now, evaluated separately, and the state is
                    // passed as done, because the deletion has already completed when this runs.
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_BAG, detail.GroupName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    string val3 = string.Empty;
                    val1 = detail.GroupName;
                    val2 = detail.Description;
                    // Converts the stored section list into a comma-joined list of section names,
                    // sorted by the normalized section IDs.
                    val3 = GetBAGSecText(secData, detail.Sections);

                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_BA_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_DESC);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val3, TextPhrasesIndex.ADM0_LOG_EVM_FLD_SECTIONS);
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
        /// Converts a delimited list of section IDs into a comma-joined list of section names. For
        /// example, "B2;A1,C3" becomes "|b2|a1|c3|". If the parser returns those three IDs, sorting
        /// gives a1, b2, c3, and each one found in secData adds ",Name". The leading comma is
        /// trimmed at the end.
        /// </summary>
        private string GetBAGSecText(Dictionary<string, string> secData, string secLst)
        {
            // A null section list is treated as empty, which yields an empty result string.
            secLst = secLst ?? string.Empty;

            // IDs are lowered and trimmed, so they only match dictionary keys stored in that same
            // form.
            string okSecLst = (secLst).ToLower().Trim();
            // Both commas and semicolons are accepted as separators by rewriting them to the pipe
            // delimiter the parser expects.
            okSecLst = okSecLst.Replace(',', '|');
            okSecLst = okSecLst.Replace(';', '|');
            // Stray pipes at either end are stripped, then exactly one pipe is added on each side,
            // so a list such as "a1|" and a list such as "|a1" normalize to the same string.
            okSecLst = okSecLst.Trim(new char[] { '|' });
            okSecLst = "|" + okSecLst.Trim() + "|";
            int tot = 0;
            string val = string.Empty;
            List<string> tokens = TextOption.ParseStringComponentsFromDelimeter(okSecLst, "|", true);
            // Sorting makes the output order follow the section IDs rather than the order in which
            // the list was stored.
            tokens.Sort();

            for (int i = 0; i < tokens.Count; i++)
            {
                string junk = tokens[i];
                // Unknown IDs are skipped silently rather than reported, so a section that has
                // since been removed simply disappears from the text.
                if (secData.ContainsKey(junk))
                {
                    string user = secData[junk];
                    val += ("," + user);
                    tot++;
                }
            }

            // Each match was prefixed with a comma, so trimming commas removes the leading one. An
            // empty input, or one with no matches, returns an empty string.
            val = val.Trim(new char[] { ',' });
            return val;
        }

        /// <summary>
        /// Adds one detail row under the given log ID, pairing a field label with the value it had
        /// before the delete. It must run inside the caller's open transaction so it commits or
        /// rolls back together with the event row.
        /// </summary>
        private void LogEventDeletedAttr(DSEventDet dsED, string logID, string userName, string value, string fldDesc)
        {
            dsED.InsertRecord(logID, fldDesc, value, string.Empty, userName);
        }

        /// <summary>
        /// Writes the audit entry for a deleted user group: an event row naming the group, plus
        /// detail rows for its name and description.
        /// </summary>
        private void LogEventDeletedUserGroup(RequestReader request, DSUserGroup detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSBASections dbs = new DSBASections(request.DatastoreDB);
                Dictionary<string, string> secData = dbs.GetAllDataDictionary();

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_USG, detail.GroupName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    val1 = detail.GroupName;
                    val2 = detail.Description;
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_BA_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_DESC);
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
        /// Builds the access text for a role. Admin roles get "All Business Areas". A role with a
        /// business area group ID gets "Business Area Group", followed by the group's name in
        /// parentheses when the ID is found in gData. Otherwise the text is "None".
        /// </summary>
        private string GetRoleAccessText(Dictionary<string, string> gData, bool isAdmin, string baGroupID)
        {
            string val = string.Empty;
            // Admin is checked first, so an admin role that also carries a group ID is still shown
            // as having all business areas.
            if (isAdmin)
            {
                val = "All Business Areas";
            }
            else if (!TextOption.IsEmpty(baGroupID))
            {
                val = "Business Area Group";
                // The ID is lowered and trimmed before the lookup. A group ID "G1" therefore
                // matches only the key "g1", and if there is no match the text stays plain
                // "Business Area Group".
                baGroupID = baGroupID.ToLower().Trim();
                if (gData.ContainsKey(baGroupID))
                {
                    val = val + " (" + gData[baGroupID] + ")";
                }
            }
            else
            {
                val = "None";
            }
            return val;
        }

        /// <summary>
        /// Joins the permission labels that apply, always in the order Administrator, Publisher,
        /// Validator. For example, isAdmin false, canVal true and canPub true gives
        /// "Publisher,Validator,", and the trailing comma is then trimmed to "Publisher,Validator".
        /// All false gives an empty string.
        /// </summary>
        private string GetPermissionString(bool isAdmin, bool canVal, bool canPub)
        {
            string val = string.Empty;
            if (isAdmin)
            {
                val += "Administrator,";
            }
            if (canPub)
            {
                val += "Publisher,";
            }
            if (canVal)
            {
                val += "Validator,";
            }
            val = val.Trim(new char[] { ',' });
            return val;
        }

        /// <summary>
        /// Writes the audit entry for a deleted role, including its name, an access summary and its
        /// four module values as stored.
        /// </summary>
        private void LogEventDeletedRole(RequestReader request, DSRole detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSBAGroup dsg = new DSBAGroup(request.DatastoreDB);
                // Business area group ID to name map, used by GetRoleAccessText to show a readable
                // group name in place of the raw ID.
                Dictionary<string, string> gData = dsg.GetAllDataDictionary();

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_RLE, detail.RoleName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    string val3 = string.Empty;
                    string val4 = string.Empty;
                    string val5 = string.Empty;
                    string val6 = string.Empty;
                    string val7 = string.Empty;

                    val1 = detail.RoleName;
                    val2 = detail.BAGroupID;
                    val3 = detail.ModuleVal;
                    val4 = detail.ModulePub;
                    val5 = detail.ModuleView;
                    val6 = detail.ModuleTools;
                    // The access summary is worked out from the admin flag and the raw group ID in
                    // val2. val2 itself is never written as a detail row; only this derived text
                    // is logged.
                    val7 = GetRoleAccessText(gData, detail.IsAdmin, val2);

                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_ROLE_NAME);
                    // The access summary is logged under the permissions label, right after the
                    // role name and before the module fields.
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val7, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PERMISSIONS);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val3, TextPhrasesIndex.ADM0_LOG_EVM_FLD_MODULE_VAL);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val4, TextPhrasesIndex.ADM0_LOG_EVM_FLD_MODULE_PUB);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val5, TextPhrasesIndex.ADM0_LOG_EVM_FLD_MODULE_VIEW);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val6, TextPhrasesIndex.ADM0_LOG_EVM_FLD_MODULE_TOOLS);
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
        /// Returns the names of the groups in grpz whose normalized IDs appear in grpIDs, joined
        /// with commas. The names come out in grpz order, not grpIDs order, and an empty string is
        /// returned when nothing matches.
        /// </summary>
        private string GetUserGroupString(List<string> grpIDs, List<DSUserGroup> grpz)
        {
            string val = string.Empty;
            for (int i = 0; i < grpz.Count; i++)
            {
                DSUserGroup grp = grpz[i];
                // IDs are normalized the same way as in DeleteUser, so the Contains check compares
                // like with like.
                string junk = grp.GroupID.ToLower().Trim();
                if (grpIDs.Contains(junk))
                {
                    val += "," + grp.GroupName;
                }
            }

            // Only the leading comma left by the ",Name" appends is removed. Commas inside group
            // names are left alone.
            val = val.TrimStart(new char[] { ',' });
            return val;
        }

        /// <summary>
        /// Writes the audit entry for a deleted user. Profile fields are logged as stored, while
        /// the role name, permission list, active flag and group names are each derived before
        /// logging.
        /// </summary>
        private void LogEventDeletedUser(RequestReader request, DSUser detail, List<string> grpIDs)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSRole rldsg = new DSRole(request.DatastoreDB);
                // Role ID to role name map; it resolves the user's RoleID into a readable name for
                // the role detail row.
                Dictionary<string, string> rlData = rldsg.GetAllDataDictionary();
                DSUserGroup ugrpdsg = new DSUserGroup(request.DatastoreDB);
                // All user groups are loaded so that the membership IDs captured before the delete
                // can be turned into group names.
                List<DSUserGroup> grpz = ugrpdsg.LoadAllRecords();

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_USR, detail.UserName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    string val3 = string.Empty;
                    string val4 = string.Empty;
                    string val5 = string.Empty;
                    string val6 = string.Empty;
                    string val7 = string.Empty;
                    string val8 = string.Empty;
                    string val9 = string.Empty;
                    string val10 = string.Empty;
                    string val11 = string.Empty;
                    string val12 = string.Empty;
                    string val13 = string.Empty;

                    val1 = detail.UserName;
                    val2 = detail.FirstName;
                    val3 = detail.LastName;
                    // The active flag is turned into its string form and passed through
                    // TextOption.GetTransText, so the log stores display text rather than a raw
                    // boolean.
                    val11 = TextOption.GetTransText(detail.IsActive.ToString());
                    val4 = detail.Email;
                    val5 = detail.Phone;
                    val6 = detail.Department;
                    val7 = detail.Title;
                    val8 = detail.Comments;
                    // The role ID is lowered and trimmed to match the lookup below. If the ID is
                    // not in rlData, val12 stays empty and the role row is logged with an empty
                    // value.
                    val9 = detail.RoleID.ToLower().Trim();
                    // isAdmin is passed as false, so a user's permission text only ever lists
                    // Publisher and Validator.
                    val10 = GetPermissionString(false, detail.IsModuleVal, detail.IsModulePub);
                    val13 = GetUserGroupString(grpIDs, grpz);

                    if (rlData.ContainsKey(val9))
                    {
                        val12 = rlData[val9];
                    }
                    
                    // The order of these calls is the order in which the detail rows are inserted:
                    // comments are written before title, and the role name before permissions.
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_FIRST_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val3, TextPhrasesIndex.ADM0_LOG_EVM_FLD_LAST_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val4, TextPhrasesIndex.ADM0_LOG_EVM_FLD_EMAIL);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val5, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PHONE);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val6, TextPhrasesIndex.ADM0_LOG_EVM_FLD_DEPT);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val8, TextPhrasesIndex.ADM0_LOG_EVM_FLD_COMMENTS);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val7, TextPhrasesIndex.ADM0_LOG_EVM_FLD_TITLE);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val12, TextPhrasesIndex.ADM0_LOG_EVM_FLD_ROLE_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val10, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PERMISSIONS);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val11, TextPhrasesIndex.ADM0_LOG_EVM_FLD_ACTIVE);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val13, TextPhrasesIndex.ADM0_LOG_EVM_FLD_GROUPS);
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
        /// Writes the audit entry for a deleted repository: its name, its path, and the active flag
        /// as translated text.
        /// </summary>
        private void LogEventDeletedRepository(RequestReader request, DSRepository detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_REPO, detail.RepoName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    string val3 = string.Empty;
                    val1 = detail.RepoName;
                    val2 = detail.RepoPath;
                    val3 = TextOption.GetTransText(detail.IsActive.ToString());
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PATH);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val3, TextPhrasesIndex.ADM0_LOG_EVM_FLD_ACTIVE);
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
        /// Writes the audit entry for a deleted staging record: its name, its type as readable
        /// text, its path and its active flag.
        /// </summary>
        private void LogEventDeletedStaging(RequestReader request, DSStaging detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_STG, detail.StageName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;
                    string val3 = string.Empty;
                    string val4 = string.Empty;
                    val1 = detail.StageName;
                    val2 = detail.StagePath;
                    val3 = TextOption.GetTransText(detail.IsActive.ToString());
                    // The numeric or coded stage type is turned into display text by
                    // DSStaging.GetStagingTypeText and logged right after the name.
                    val4 = DSStaging.GetStagingTypeText(detail.StageType);

                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val4, TextPhrasesIndex.ADM0_LOG_EVM_FLD_STAGE_TYPE);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PATH);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val3, TextPhrasesIndex.ADM0_LOG_EVM_FLD_ACTIVE);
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
        /// Writes the audit entry for a deleted product family. Only its name is recorded as a
        /// detail row.
        /// </summary>
        private void LogEventDeletedProductFamily(RequestReader request, DSProductFamily detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_PF, detail.ProdFamilyName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    val1 = detail.ProdFamilyName;
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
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
        /// Returns the names of the product families in grpz whose normalized IDs appear in grpIDs,
        /// joined with commas, in grpz order. An empty string is returned when none match.
        /// </summary>
        private string GetProductFamilyString(List<string> grpIDs, List<DSProductFamily> grpz)
        {
            string val = string.Empty;
            for (int i = 0; i < grpz.Count; i++)
            {
                DSProductFamily grp = grpz[i];
                string junk = grp.ProdFamilyID.ToLower().Trim();
                if (grpIDs.Contains(junk))
                {
                    val += "," + grp.ProdFamilyName;
                }
            }

            val = val.TrimStart(new char[] { ',' });
            return val;
        }

        /// <summary>
        /// Writes the audit entry for a deleted product: its name, plus the names of the product
        /// families it belonged to before the delete.
        /// </summary>
        private void LogEventDeletedProduct(RequestReader request, DSProduct detail, List<string> prodFmizIDs)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSProductFamily dspr = new DSProductFamily(request.DatastoreDB);
                // Every product family is loaded so that the IDs passed in can be resolved to
                // names. Families no longer found simply drop out of the list.
                List<DSProductFamily> dprlist = dspr.LoadAllRecords();

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_PRD, detail.ProdName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;

                    val1 = detail.ProdName;
                    // Uses the family IDs gathered by DeleteProduct before the delete, since the
                    // deleted product can no longer be used to look them up.
                    val2 = GetProductFamilyString(prodFmizIDs, dprlist);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_P_FAMILIES);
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
        /// Returns the names of the products in dprz whose lowered, trimmed IDs appear in repIDs,
        /// joined with commas, in dprz order. An empty string is returned when none match.
        /// </summary>
        private string GetProductString(List<string> repIDs, List<DSProduct> dprz)
        {
            string val = string.Empty;
            for (int i = 0; i < dprz.Count; i++)
            {
                DSProduct grp = dprz[i];
                string junk = grp.ProdID.ToLower().Trim();
                if (repIDs.Contains(junk))
                {
                    val += "," + grp.ProdName;
                }
            }

            val = val.TrimStart(new char[] { ',' });
            return val;
        }

        /// <summary>
        /// Writes the audit entry for a deleted indication: its name, plus the names of the
        /// products linked to it before the delete.
        /// </summary>
        private void LogEventDeletedIndication(RequestReader request, DSIndication detail, List<string> prodIDs)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);
                DSProduct dspr = new DSProduct(request.DatastoreDB);
                // All products are loaded so that the product IDs captured by DeleteIndication can
                // be turned into names.
                List<DSProduct> dprlist = dspr.LoadAllRecords();

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_IND, detail.IndicationName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    string val1 = string.Empty;
                    string val2 = string.Empty;

                    
                    val1 = detail.IndicationName;
                    val2 = GetProductString(prodIDs, dprlist);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val1, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NAME);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, val2, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PRODUCTS);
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
        /// Deletes an application by GID, following the same load, transactional delete, log and
        /// respond sequence as DeleteBAGroup.
        /// </summary>
        private void DeleteApp(RequestReader request)
        {
            string GID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSApplication dsg = new DSApplication(request.DatastoreDB);
            DSApplication detail = dsg.LoadRecord(GID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsg.DeleteRecord(GID);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                request.DatastoreDB.RollbackTransaction();
                bool relExists = request.DatastoreDB.IsRelatedRecordsException(ex);
                if (relExists)
                {
                    request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RELATED_RECORDS,
                        TextPhrasesIndex.ADM0_FAIL_RELATED_RECORDS_EXIST, string.Empty);
                    return;
                }
                throw ex;
            }


            // The application record loaded before the delete still holds its repository, product
            // family, product and indication IDs, and LogEventDeletedApp needs those to resolve
            // the names.
            LogEventDeletedApp(request, detail);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Writes the audit entry for a deleted application. The IDs it refers to are resolved into
        /// the names of the repository, product family, product and indication.
        /// </summary>
        private void LogEventDeletedApp(RequestReader request, DSApplication detail)
        {
            try
            {
                DSEvent dsE = new DSEvent(request.DatastoreDB);
                DSEventDet dsED = new DSEventDet(request.DatastoreDB);

                string logID = TextOption.Get34BitGUID();
                string dbEventID = TextPhrasesIndex.ATRAIL_EVM_DELETED;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    dsE.InsertRecord(logID, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, eEventLogState.EL_STATE_DONE, dbEventID, TextPhrasesIndex.ADM0_LOG_EVM_APP, detail.AppName,
                        TextPhrasesIndex.ADM0_LOG_EVM_A_HAS_BEEN_D, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);

                    // These lookups run inside the logging transaction. Any exception they raise,
                    // including one from using a lookup result, is caught below, and the whole
                    // entry is rolled back.
                    DSRepository dsrepo = new DSRepository(request.DatastoreDB);
                    DSProductFamily dspf = new DSProductFamily(request.DatastoreDB);
                    DSProduct dspro = new DSProduct(request.DatastoreDB);
                    DSIndication dsind = new DSIndication(request.DatastoreDB);

                    // Each linked record is loaded by the ID stored on the deleted application,
                    // and each result is dereferenced for its name in the detail rows below.
                    DSRepository dsr = dsrepo.LoadRecord(detail.RepoID);
                    DSProductFamily dsf = dspf.LoadRecord(detail.PfID);
                    DSProduct dsp = dspro.LoadRecord(detail.ProdID);
                    DSIndication dsi = dsind.LoadRecord(detail.IndID);                    

                    LogEventDeletedAttr(dsED, logID, request.session.UserName, detail.AppName, TextPhrasesIndex.ADM0_LOG_EVM_FLD_APP);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, detail.AppNumber, TextPhrasesIndex.ADM0_LOG_EVM_FLD_NUMBER);
                    // The linked names are logged under the labels used for event names
                    // (repository, product family, product, indication), not under field labels.
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, dsr.RepoName, TextPhrasesIndex.ADM0_LOG_EVM_REPO);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, detail.RelPath, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PATH);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, dsf.ProdFamilyName, TextPhrasesIndex.ADM0_LOG_EVM_PF);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, dsp.ProdName, TextPhrasesIndex.ADM0_LOG_EVM_PRD);
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, dsi.IndicationName, TextPhrasesIndex.ADM0_LOG_EVM_IND);
                    // The active flag is translated the same way as in the user, repository and
                    // staging logs, so all of them record the same display text for that flag.
                    LogEventDeletedAttr(dsED, logID, request.session.UserName, TextOption.GetTransText(detail.IsActive.ToString()), TextPhrasesIndex.ADM0_LOG_EVM_FLD_ACTIVE);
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
        #endregion
    }
}
