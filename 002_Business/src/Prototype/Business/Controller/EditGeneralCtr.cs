/*
 * Routes four request events for an application's submission sequences and favourites.
 * SaveFavToDatabase hands off to FavouritesHandler. DeleteAllSequences applies a batch of new,
 * deleted and modified sequence rows sent as XML, and AddNewSequence creates one sequence with its
 * metadata rows. Both sequence paths write inside one database transaction and set the
 * application's writable flag within it. After commit they rebuild the full list through
 * DSSubmission.GetAllDataXML and ManageSeqProcess.GetSequenceList, and that list becomes the
 * success payload. Write errors roll back and reply failure, while errors during the rebuild are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using System.Xml;
using Prototype.Data;
using Prototype.Data.SysUser;
using Prototype.Business.Builder;
using Prototype.Business.Entity.Status;
using Prototype.Business.Util;

namespace Prototype.Business.Controller
{
    public class EditGeneralCtr : IRequestProcessor
    {
        /// <summary>
        /// Audit log tagged with the concrete type's full name. Only AddNewSequence uses it, to
        /// record exceptions before replying failure.
        /// </summary>
        AuditLogger auditLogger = null;

        public EditGeneralCtr()
        {
            auditLogger = new AuditLogger(this.GetType().ToString());
        }

        /// <summary>
        /// Picks a handler by event name through TextOption.TextEquals. Each handler sets the
        /// response itself, and every handled branch returns at once, so only one handler runs per
        /// request.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            String strEvt = null;
            string eventName = request.eventName;
            if (TextOption.TextEquals(eventName, "GetAppXML"))
            {
                // GetAppXML needs no work here: the reply is a bare success carrying the result
                // event name.
                strEvt = "GetAppXMLResult";
                request.Response.SetStatusAsSuccess(strEvt);
                return;
            }
            else if(TextOption.TextEquals(eventName, "SaveFavToDatabase"))
            {
                SaveFavToDatabase(request);
                return;
            }
            else if (TextOption.TextEquals(eventName, "DeleteAllSequences"))
            {
                DeleteAllSequence(request);
                return;
            }
            else if(TextOption.TextEquals(eventName, "AddNewSequence"))
            {
                AddNewSequence(request);
                return;
            }
            else
            {
                // An unrecognised event name throws instead of setting a failure status, so the
                // exception leaves ProcessRequest.
                throw new Exception(PRNSeqCaption.Err_Invalid_Event);
            }
        }

        /// <summary>
        /// Reads the application ID, submission number and favourite name, and stores them as one
        /// favourite for the session user. FavouritesHandler rolls back and rethrows on error, so a
        /// failure here propagates out of ProcessRequest instead of becoming a failure status.
        /// </summary>
        private void SaveFavToDatabase(RequestReader request)
        {
            String appID = request.GetAttributeValue(PRNSeqCaption.Att_App_ID);
            String subNumber = request.GetAttributeValue(PRNSeqCaption.Att_SubNumber);
            String favName = request.GetAttributeValue(PRNSeqCaption.Att_FavName);

            FavouritesHandler favouritesHandler = new FavouritesHandler(request);
            favouritesHandler.SaveEntryToDatabase(appID, subNumber, favName);
            // Success carries an empty payload, and no favourites list is sent back.
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Applies a batch of edits to one application's sequence rows. The sequence-data attribute
        /// holds an XML document in which each child of the root describes one row, and its status
        /// selects insert, delete or update. On success the reply holds the rebuilt sequence list.
        /// </summary>
        private void DeleteAllSequence(RequestReader request)
        {
            String appID = request.GetAttributeValue(PRNSeqCaption.Att_App_ID);
            String strSequenceDataXML = request.GetAttributeValue(PRNSeqCaption.Att_Sequence_Data_XML);

            //load the content in the XML First
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, LoadXml does not fetch external DTDs or entities referenced by
            // the incoming document.
            xmlDoc.XmlResolver = null;
            // An empty or malformed string throws here, before any transaction opens, and the
            // exception leaves ProcessRequest.
            xmlDoc.LoadXml(strSequenceDataXML);

            String sqlErrorMessage = string.Empty;
            try
            {
                request.DatastoreDB.StartTransaction();

                // Becomes true if any inserted or modified row is report-only. Deleted rows never
                // set it, and neither do new rows that carry an associated file. Example: children
                // with statuses new (report-only), modified (not report-only) and delete give
                // true.
                bool updateAppWritable = false;
                DSSubmission ds = null;
                // The loop index i is both the node's position and the order index written to
                // inserted and updated rows. The client's node order therefore defines the stored
                // order.
                for (int i = 0; i < xmlDoc.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode aNode = xmlDoc.DocumentElement.ChildNodes[i];

                    //Get the ID
                    string dataId = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_ID);
                    // A node without an ID gets a fresh one from TextOption.Get34BitGUID, and that
                    // value becomes the row ID for whichever action follows.
                    if (TextOption.IsEmpty(dataId))
                        dataId = TextOption.Get34BitGUID();


                    //Get other Value
                    String seqNumber = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Sequence_Number);

                    String strSubArea = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Submission_Area);
                    String strSubUnit = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Submission_Unit);
                    String strSubType = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Submission_Type);


                    bool IsHousekeep = TextOption.GetBoolFromString(XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Is_HouseKeeping));
                    bool IsReportOnly = TextOption.GetBoolFromString(XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Is_ReportOnly));
                    bool IsUnique = TextOption.GetBoolFromString(XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Is_Unique));
                    String strApplicationUnique = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Application_Unique);

                    String strTemplateFile = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Template_File);
                    String strSubFolder = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Sub_Folder);

                    // The timestamp is parsed as local time and converted to UTC before storage.
                    // An empty or unparsable value stays null and is passed on as null.
                    DateTime? dRecvDate = TextOption.ParseTimeStampFromStringToLocalDS(XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Submission_Receive_Date));
                    if (dRecvDate.HasValue)
                        dRecvDate = dRecvDate.Value.ToUniversalTime();

                    String strStatus = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Status);

                    // A new DSSubmission is built for each node, each on the same DatastoreDB that
                    // the transaction was started on.
                    ds = new DSSubmission(request.DatastoreDB);

                    // The status decides the action. A status matching none of new, delete or
                    // modified leaves that row untouched.
                    if (TextOption.TextEquals(strStatus, PRNSeqStatus.PRN_SEQ_NEW))
                    {
                        //Insert the new record into the database
                        String strAssociatedFile = XMLQuery.GetAttribute(aNode, PRNSeqCaption.Att_Associated_File);
                        
                        // A new row that already names an associated file is skipped entirely:
                        // nothing is inserted and it does not count toward the writable flag.
                        if (TextOption.IsEmpty(strAssociatedFile))
                        {
                            updateAppWritable |= IsReportOnly;

                            // The current sub-area and sub-unit also fill the two slots that
                            // AddNewSequence leaves empty, and i becomes the order index.
                            int resInsNewData = ds.InsertRecord(dataId,
                                                                  appID,
                                                                  seqNumber,
                                                                  strSubArea,
                                                                  strSubUnit,
                                                                  strSubType,
                                                                  IsHousekeep,
                                                                  IsReportOnly,
                                                                  IsUnique,
                                                                  strApplicationUnique,
                                                                  strSubArea,
                                                                  strSubUnit,
                                                                  string.Empty,
                                                                  i,
                                                                  dRecvDate,
                                                                  strSubFolder,
                                                                  strTemplateFile,
                                                                  request.session.UserName);
                        }

                    }
                    else if (TextOption.TextEquals(strStatus, PRNSeqStatus.PRN_SEQ_DELETE))
                    {
                        //update the database
                        int resDelData = ds.DeleteRecord( dataId);
                    }
                    else if (TextOption.TextEquals(strStatus, PRNSeqStatus.PRN_SEQ_MODIFIED))
                    {
                        //update the database                        
                        updateAppWritable |= IsReportOnly;
                        // Writes only the three flags, the application-unique value and the order
                        // index. The sequence number, area, unit, type, receive date, folder and
                        // template read from the node are not stored for modified rows.
                        int resUpDateData = ds.UpdateRecord(dataId, IsHousekeep, IsReportOnly, IsUnique, strApplicationUnique, i, request.session.UserName);
                    }
                }

                //Update the Application Writable Flag
                DSApplication dsApp = new DSApplication(request.DatastoreDB);
                //if at least one is reportOnly then return true
                //else just return false
                dsApp.UpdateWritable(appID, updateAppWritable, request.session.UserName);
                // The commit is reached only after every row and the writable flag have succeeded,
                // so the whole batch stands or falls together.
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception exp)
            {
                // Any exception from a row or from the flag undoes the whole batch, and the client
                // gets the fixed failure captions.
                request.DatastoreDB.RollbackTransaction();
                request.Response.SetStatusAsFailure(PRNSeqCaption.Err_EditConfigCtr_Error, PRNSeqCaption.Err_EditConfigCtr_Error_Details, string.Empty);
                return;
            }

            // Blanks the response property named by the lower-cased sequence-data attribute before
            // the list is rebuilt.
            request.Response.ReplaceProperty(PRNSeqCaption.Att_Sequence_Data_XML.ToLower(), string.Empty);
            String strXML = string.Empty;

            // The list is rebuilt after commit so that it reflects what was stored. Any error in
            // this block is swallowed and the reply is still success, carrying whatever strXML
            // last held, which is empty if GetAllDataXML itself failed.
            try
            {
                PBSubmissionRecord pbsubmission = new PBSubmissionRecord();
                if (!pbsubmission.LoadApplication(request, appID))
                {
                    // Returns without setting a status of its own, even though the batch is
                    // already committed.
                    return;
                }

                DSSubmission ds = new DSSubmission(request.DatastoreDB);
                Dictionary<String, DSSubmission> subDic = new Dictionary<string, DSSubmission>();

                // GetAllDataXML fills subDic as it returns the stored rows' XML. Both go to
                // GetSequenceList, which returns the final list XML.
                strXML = ds.GetAllDataXML(appID, ref subDic);

                // The folder path comes from the loaded record, so LoadApplication must have
                // succeeded before this point.
                ManageSeqProcess managerProc = new ManageSeqProcess(pbsubmission.ApplicationFolderPath);
                strXML = managerProc.GetSequenceList(appID, subDic, strXML, request.DatastoreDB);

            }
            catch
            {
            }

            request.Response.SetStatusAsSuccess(strXML, string.Empty);
        }

        /// <summary>
        /// Creates one sequence for an application. It rejects a sequence number whose folder
        /// already exists and runs the new-submission template. It then inserts the sequence row
        /// and its metadata rows in one transaction and replies with the rebuilt sequence list.
        /// </summary>
        private void AddNewSequence(RequestReader request)
        {
            String appID = request.GetAttributeValue(PRNSeqCaption.Att_App_ID);
            String strXML = string.Empty;
            try
            {
                String subNumber = request.GetAttributeValue(PRNSeqCaption.Att_Sequence_Number);

                PBSubmissionRecord pbsubmission = new PBSubmissionRecord();
                if (!pbsubmission.LoadApplication(request, appID))
                {
                    // A failed load returns before anything is written, with no status set here.
                    return;
                }

                // Called before SequenceFolderPath is read for the existence check below.
                pbsubmission.SetActiveSequenceNumber(subNumber);
                // An existing folder for this sequence number is rejected before any template or
                // database work.
                if (FileSystemOptions.VerifyFolderExists(pbsubmission.SequenceFolderPath))
                {
                    request.Response.SetStatusAsFailure(PRNSeqCaption.Err_Sequence_Records_Found, PRNSeqCaption.Err_Sequence_Records_Found_Detail, string.Empty);
                    return;
                }

                // This ID keys the new sequence row and links every metadata row inserted below to
                // it.
                string strRecordID = TextOption.Get34BitGUID();
                string strSubArea = request.GetAttributeValue(PRNSeqCaption.Att_Submission_Area);
                string strSubUnit = request.GetAttributeValue(PRNSeqCaption.Att_Submission_Unit);
                string strSubType = request.GetAttributeValue(PRNSeqCaption.Att_Submission_Type);

                NewSubmissionTemplate addTemplate = new NewSubmissionTemplate();
                // Runs before the database transaction opens, so a later rollback does not undo
                // anything this call does. On false the method returns without setting a status of
                // its own.
                bool resSucess = addTemplate.CreateNewSubmissionSequence(request, pbsubmission);

                if (!resSucess)
                {
                    return;
                }

                //set default value
                bool IsHousekeep = false;
                // A new sequence always starts report-only, which is why the application's
                // writable flag is set to true below instead of being computed.
                bool IsReportOnly = true;
                bool IsUnique = false;
                string strApplicationUnique = String.Empty;
                string strTemplateFile = request.GetAttributeValue(PRNSeqCaption.Att_Template_File);
                string strSubFolder = request.GetAttributeValue(PRNSeqCaption.Att_Sub_Folder);
                // Counts of indexed attribute groups. Each loop below reads that many groups, and
                // a zero or negative count inserts nothing for that group.
                int sizeOfSourceDoc = TextOption.GetIntFromText(request.GetAttributeValue(PRNSeqCaption.Att_Content_Num_Source_Document));
                int sizeOfSubstanceDoc = TextOption.GetIntFromText(request.GetAttributeValue(PRNSeqCaption.Att_Content_Num_Substance));
                int sizeOfExcipientDoc = TextOption.GetIntFromText(request.GetAttributeValue(PRNSeqCaption.Att_Content_Num_Excipient));
                int sizeOfIndication = TextOption.GetIntFromText(request.GetAttributeValue(PRNSeqCaption.Att_Content_Num_Indication));

                // The original sub-area and sub-unit stay empty for a new sequence, whereas
                // DeleteAllSequences copies the current values into those slots.
                String strOrigSubArea = String.Empty;
                String strOrigSubUnit = String.Empty;

                // Parsed as local time and converted to UTC, as in DeleteAllSequences.
                DateTime? dRecvDate = TextOption.ParseTimeStampFromStringToLocalDS(request.GetAttributeValue(PRNSeqCaption.Att_Submission_Receive_Date));
                if (dRecvDate.HasValue)
                    dRecvDate = dRecvDate.Value.ToUniversalTime();

                // A missing or unparsable receive date falls back to a fixed default, so the row
                // always has a date.
                if (!dRecvDate.HasValue)
                {
                    dRecvDate = new DateTime(2000, 3, 3);
                }


                DSSubmission ds = new DSSubmission(request.DatastoreDB);
                DSApplication dsApp = new DSApplication(request.DatastoreDB);

                // The new row goes after the existing ones: if the largest stored index is 4, it
                // gets 5. This read happens before the transaction starts.
                int rsMaxIndex = ds.GetMaxIndex(appID) + 1;
                try
                {
                    // The sequence row, the writable flag and all metadata rows commit or roll
                    // back together.
                    request.DatastoreDB.StartTransaction();
                    int insRes = ds.InsertRecord(strRecordID,
                                                     appID,
                                                     subNumber,
                                                     strSubArea,
                                                     strSubUnit,
                                                     strSubType,
                                                     IsHousekeep,
                                                     IsReportOnly,
                                                     IsUnique,
                                                     strApplicationUnique,
                                                     strOrigSubArea,
                                                     strOrigSubUnit,
                                                     string.Empty,
                                                     rsMaxIndex,
                                                     dRecvDate,
                                                     strSubFolder,
                                                     strTemplateFile,
                                                     request.session.UserName);


                    dsApp.UpdateWritable(appID, true, request.session.UserName);

                    // Attribute names are the caption plus the zero-based index. With
                    // sizeOfSourceDoc at 2, the loop reads the five source-document attributes
                    // suffixed 0 and then 1, and stores each group under the sequence ID with its
                    // index.
                    for (int docCount = 0; docCount < sizeOfSourceDoc; docCount++)
                    {
                        string strSourceDocAssocFile = request.GetAttributeValue(PRNSeqCaption.Att_Source_Doc_Assoc_File + docCount.ToString());
                        string strSourceDocIsFork = request.GetAttributeValue(PRNSeqCaption.Att_Source_Doc_Is_Fork + docCount.ToString());
                        string strSourceDocVersion = request.GetAttributeValue(PRNSeqCaption.Att_Source_Doc_Version + docCount.ToString());
                        string strSourceDocSubUnit = request.GetAttributeValue(PRNSeqCaption.Att_Source_Doc_Sub_Unit + docCount.ToString());
                        string strSourceDocSubArea = request.GetAttributeValue(PRNSeqCaption.Att_Source_Doc_Sub_Area + docCount.ToString());

                        DSSeqMetadataProduct dsSeqMetaDataProduct = new DSSeqMetadataProduct(request.DatastoreDB);
                        dsSeqMetaDataProduct.InsertRecord(strRecordID,
                                                          docCount,
                                                          strSourceDocSubUnit,
                                                          strSourceDocAssocFile,
                                                          strSourceDocIsFork,
                                                          strSourceDocVersion,
                                                          strSourceDocSubArea,
                                                          request.session.UserName);
                    }
                    // Substance rows follow the same indexed pattern, with three attributes per
                    // group.
                    for (int docCount = 0; docCount < sizeOfSubstanceDoc; docCount++)
                    {
                        string strSubstanceAssocFile = request.GetAttributeValue(PRNSeqCaption.Att_Substance_Assoc_File + docCount.ToString());
                        string strSubstanceSubUnit = request.GetAttributeValue(PRNSeqCaption.Att_Substance_Sub_Unit + docCount.ToString());
                        string strSubstanceSubArea = request.GetAttributeValue(PRNSeqCaption.Att_Substance_Sub_Area + docCount.ToString());

                        DSSeqMetadataSubstance dsSeqMetadataSubstance = new DSSeqMetadataSubstance(request.DatastoreDB);
                        dsSeqMetadataSubstance.InsertRecord(strRecordID,
                                                            docCount,
                                                            strSubstanceSubArea,
                                                            strSubstanceAssocFile,
                                                            strSubstanceSubUnit,
                                                            request.session.UserName);
                    }
                    // Indication rows read two attributes per index and are inserted before the
                    // excipients, whatever order the counts were read in.
                    for (int docCount = 0; docCount < sizeOfIndication; docCount++)
                    {
                        string strIndicationAssoc = request.GetAttributeValue(PRNSeqCaption.Att_Indication_Assoc_File + docCount.ToString());
                        string strIndication = request.GetAttributeValue(PRNSeqCaption.Att_Indication + docCount.ToString());

                        DSSeqMetadataIndication dsSeqMetaIndication = new DSSeqMetadataIndication(request.DatastoreDB);
                        dsSeqMetaIndication.InsertRecord(strRecordID,
                                                         docCount,
                                                         strIndication,
                                                         strIndicationAssoc,
                                                         request.session.UserName);
                    }
                    for (int docCount = 0; docCount < sizeOfExcipientDoc; docCount++)
                    {
                        string strExcipientNumber = request.GetAttributeValue(PRNSeqCaption.Att_Excipient + docCount.ToString());
                        string strExcipientName = request.GetAttributeValue(PRNSeqCaption.Att_Excipient_Name + docCount.ToString());

                        DSSeqMetadataExcipient dsSeqMetaExcipient = new DSSeqMetadataExcipient(request.DatastoreDB);
                        // Each excipient row gets its own fresh ID in addition to the sequence ID
                        // and index, unlike the other metadata rows.
                        String recordID = TextOption.Get34BitGUID();
                        dsSeqMetaExcipient.InsertRecord(recordID,
                                                        strRecordID,
                                                        docCount,
                                                        strExcipientName,
                                                        strExcipientNumber,
                                                        request.session.UserName);
                    }

                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception exp)
                {
                    // The exception is logged with the user name before the rollback, and the
                    // client sees only the generic failure captions.
                    auditLogger.Error(PRNSeqCaption.Err_EditConfigCtr_error, request.session.UserName,exp.ToString());
                    request.DatastoreDB.RollbackTransaction();
                    request.Response.SetStatusAsFailure(PRNSeqCaption.Err_EditConfigCtr_Error, PRNSeqCaption.Err_EditConfigCtr_Error_Details, string.Empty);
                    return;
                }

                // Rebuilds the list after commit. Failures here are swallowed and the reply is
                // still success, carrying whatever strXML holds.
                try
                {
                    DSSubmission dsSubmission = new DSSubmission(request.DatastoreDB);
                    Dictionary<String, DSSubmission> subDic = new Dictionary<string, DSSubmission>();
                    strXML = dsSubmission.GetAllDataXML(appID, ref subDic);
                    ManageSeqProcess managerProc = new ManageSeqProcess(pbsubmission.ApplicationFolderPath);
                    strXML = managerProc.GetSequenceList(appID, subDic, strXML, request.DatastoreDB);
                }
                catch
                {
                }
            }
            catch(Exception exp)
            {
                // Catches errors outside the transaction block, such as those from loading the
                // application, the folder check or the template step. The failure reply is itself
                // guarded, so an error while setting it cannot escape.
                auditLogger.Error(PRNSeqCaption.Err_EditConfigCtr_error, request.session.UserName, exp.ToString());
                try
                {
                    request.Response.SetStatusAsFailure(PRNSeqCaption.Err_EditConfigCtr_Error, PRNSeqCaption.Err_EditConfigCtr_Error_Details, string.Empty);
                }
                catch
                {
                }
                return;
            }

            // Reached after a committed insert, even when the list rebuild failed and strXML is
            // still empty.
            request.Response.SetStatusAsSuccess(strXML, string.Empty);
            return;
        }
    }
}
