/*
 * Handles the validation requests for one submission sequence: starting a validation run, listing
 * runs, reading results, stopping a run, deleting it and waiting for it to finish. ProcessRequest
 * matches the event name and calls one handler, and each handler reads request attributes and
 * writes its outcome into request.Response. Local submissions keep an XML index file from
 * XmlFileStore, with each run's criteria and result files in the index file's folder. Other
 * submissions keep runs as DSSeqVerifications rows in request.DatastoreDB and keep the files under
 * ValTOC/appID/seqNum beneath request.DatastoreLocation. Starting a run takes two requests in
 * order: DoValidateSubmission creates the record and criteria file and returns their paths, then
 * DoValidateSubmissionStartActualProcess takes those paths back and runs SequenceRunner.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Util;
using System.Xml;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model;
using Prototype.Business;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.DocUtil;
using Prototype.Data.SysUser;
using System.Threading;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Declares no fields. Each handler builds its own stores, readers and database wrappers from
    /// the request it is given, so no state carries from one call to the next.
    /// </summary>
    public class SpecialValidatorCtr : IRequestProcessor
    {
        #region IRequestProcessor Members

        /// <summary>
        /// Checks the event name against each known name in turn with TextOption.TextEquals, and
        /// the first match wins. An unknown name throws an Exception carrying
        /// ControllerRes.InvalidNodeContent rather than setting a failure response, so the caller
        /// must handle it as an exception.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string eventName = request.eventName;
            // This event name is a literal string, while every other branch looks its name up in
            // StringTable.
            if (TextOption.TextEquals(eventName, "GetValToc"))
            {
                GetValToc(request);
            }
            else
                if (TextOption.TextEquals(eventName, StringTable.Get(-20699084)))
                {
                    RefreshValTOCData(request);
                }
                else
                    if (TextOption.TextEquals(eventName, StringTable.GetString(-20691138)))
                    {
                        GetValidationCriteriaListTemplate(request);
                    }
                    else
                        if (TextOption.TextEquals(eventName, StringTable.GetString(-20691062))) //UPDATED 12/13 NO NEED TO TREAT DIFFERENTLY SEPARATELY FOr LOCAL AND SERVER
                        {
                            DoValidateSubmission(request);
                        }
                        else
                            if (TextOption.TextEquals(eventName, StringTable.GetString(-20686636)))
                            {
                                DoValidateSubmissionStartActualProcess(request);
                            }
                            else
                                if (TextOption.TextEquals(eventName, StringTable.Get(-20703266))) //UPDATED 12/13 TREAT SEPARATELY FOR LOCAL BECAUSE IT IS MORE INVOLVED
                                {
                                    RefreshData(request);
                                }
                                else
                                    if (TextOption.TextEquals(eventName, StringTable.Get(-20703477))) //UPDATED 12/13 NO NEED TO TREAT DIFFERENTLY SEPARATELY FOr LOCAL AND SERVER
                                    {
                                        GetValidationResult(request);
                                    }
                                    else
                                        if (TextOption.TextEquals(eventName, StringTable.Get(-20699014))) //UPDATED 12/13 NO NEED TO TREAT DIFFERENTLY SEPARATELY FOr LOCAL AND SERVER
                                        {
                                            StopVerification(request);
                                        }
                                        else
                                            if (TextOption.TextEquals(eventName, StringTable.Get(-20699049))) //UPDATED 12/13 NO NEED TO TREAT DIFFERENTLY SEPARATELY FOr LOCAL AND SERVER
                                            {
                                                DeleteVerificationRecord(request);
                                            }
                                            else
                                                if (TextOption.TextEquals(eventName, StringTable.Get(-20699131))) //UPDATED 12/13 NO NEED TO TREAT DIFFERENTLY SEPARATELY FOr LOCAL AND SERVER
                                                {
                                                    VerifyValidationCompleted(request);
                                                }
                                                else
                                                {
                                                    // This is the only branch that reaches the throw.
                                                    // Every matched event returns after its handler.
                                                    throw new Exception(ControllerRes.InvalidNodeContent);
                                                }
        }

        #endregion

        /// <summary>
        /// Gathers everything the validation contents view needs in one response: submission info,
        /// statistics, backbone versions and the list of validation runs. The success payloads go
        /// out in the order statistics, admin data, run list. RefreshValTOCData sends the same
        /// kinds of data in a different order, so each client must read them by the event it sent.
        /// </summary>
        public void GetValToc(RequestReader request)
        {
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(request);
            // When IsError is set, the SequenceBasicDbInfo constructor has already written the
            // error to the response, so returning here leaves that failure in place.
            if (sequenceInfo.IsError)
            {
                //error will be sent in response
                return;
            }
            else
            {
                sequenceInfo.IncludeSubmissionInfoInResponse(request);
            }

            string sequenceFolder = sequenceInfo.sequenceFolder;

            //Get the statistical data
            eCTDSeqStatisticalData seqStatReader = new eCTDSeqStatisticalData();
            string statData = seqStatReader.GetStatisticalData(sequenceFolder);

            // Built with the extra false argument here, while both refresh handlers use the
            // single-argument constructor.
            Val.eCTDBackbone sequenceBackbone = new Val.eCTDBackbone(sequenceFolder, false);

            // These four backbone values go out as named response properties, separate from the
            // three payloads passed to SetStatusAsSuccess.
            request.Response.SetProperty(StringTable.Get(-20703828), sequenceBackbone.ICHVersion);
            request.Response.SetProperty(StringTable.Get(-20703841), sequenceBackbone.RegVersion);
            request.Response.SetProperty(StringTable.Get(-20703862), sequenceBackbone.STFVersion);
            request.Response.SetProperty(StringTable.Get(-20703698), sequenceBackbone.ModuleList);

            string validationSearchingResultXML = string.Empty;

            // Local submissions read the stored run list straight from the file store. Other
            // submissions first record the visit in the recent-sequence list and then query the
            // database.
            if (sequenceInfo.IsLocalSubmission)
            {
                XmlFileStore fileStore = new XmlFileStore();
                // TouchEntryId turns the application folder into the datastore location, and
                // ReadStoredFile then reads the stored content for this sequence number.
                string datastoreLocation = fileStore.TouchEntryId(sequenceInfo.applicationFolder);
                validationSearchingResultXML = fileStore.ReadStoredFile(datastoreLocation, sequenceInfo.sequenceNum);
            }
            else
            {
                RecentSeqList recentSeqList = new RecentSeqList(request);
                // Only the database path logs the sequence to the recent list, under the fixed tag
                // GetValidationStatistics.
                recentSeqList.SaveEntryToRecentList(sequenceInfo, "GetValidationStatistics");

                DSSeqVerifications dsseqList = new DSSeqVerifications(request.DatastoreDB);
                validationSearchingResultXML = dsseqList.GetAllDataXML(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum);
            }

            request.Response.SetStatusAsSuccess(statData, sequenceBackbone.AdminDataXML, validationSearchingResultXML);
        }

        /// <summary>
        /// Returns the validation criteria template with only the rules that apply to the requested
        /// region. A null template from ConfigUtil becomes a failure response, not an exception.
        /// </summary>
        public void GetValidationCriteriaListTemplate(RequestReader request)
        {
            string valCriteriaType = request.GetAttributeValue(StringTable.GetString(-20665316));
            string haValType = request.GetAttributeValue("haValType");
            string region = request.GetAttributeValue(StringTable.GetString(-20665316));
            string valValType = request.GetAttributeValue("valValType");

            // The template is chosen by valCriteriaType. The document returned here is the one
            // that gets pruned below.
            XmlDocument xmldoc = ConfigUtil.GetValidationCriteriaTemplateXML(valCriteriaType);
            if (xmldoc == null)
            {
                request.Response.SetStatusAsFailure(MessageRes.Err_LoadValidationCriteriaFile,
                    MessageRes.Err_LoadValidationCriteriaFile_Hint, string.Empty);
            }
            else
            {
                XmlDocument valDocument = xmldoc;
                // Matching rules are collected first and removed in a second loop, so the node
                // list from SelectNodes is not changed while it is still being walked.
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                XmlNodeList criterias = valDocument.SelectNodes("/rules/rule");
                for (int nodeIndex = 0; nodeIndex < criterias.Count; nodeIndex++)
                {
                    XmlNode node = criterias[nodeIndex];
                    string regionAttr = XMLQuery.GetAttribute(node, "region");
                    // The region attribute is a comma-separated list. For example, "US,EU" gives
                    // ["US","EU"], so region "EU" keeps the rule and region "JP" marks it for
                    // removal. List.Contains compares strings exactly, so case and spacing must
                    // match.
                    List<string> criteriaRegions = TextOption.ParseStringComponentsFromDelimeter(regionAttr, ",", false);
                    if (!criteriaRegions.Contains(region))
                    {
                        nodesToRemove.Add(node);
                        continue;
                    }
                }

                for (int nodeIndex = 0; nodeIndex < nodesToRemove.Count; nodeIndex++)
                {
                    XmlNode node = nodesToRemove[nodeIndex];
                    // Each rule is detached from its own parent, so rules nested at any depth
                    // under /rules are removed correctly.
                    node.ParentNode.RemoveChild(node);
                }

                request.Response.SetStatusAsSuccess(valDocument.OuterXml);
            }
        }

        /// <summary>
        /// First step of a two-step start. It refuses a second run while one is still open for the
        /// sequence. Otherwise it creates the run record with a new serial number, saves the
        /// client's criteria XML to the run's file, and returns vrecid and the file paths as
        /// response properties. The client passes those back in the start request.
        /// </summary>
        public void DoValidateSubmission(RequestReader request)
        {
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(request);
            if (sequenceInfo.IsError)
            {
                //error will be sent in response
                return;
            }

            string valCriteriaType = request.GetAttributeValue(StringTable.GetString(-20665316));
            string validationType = request.GetAttributeValue(StringTable.zd(1595438176));
            string vrecid = request.GetAttributeValue(StringTable.Get(-20690965));
            string validationOption = request.GetAttributeValue(StringTable.zd(1595438088));
            string validationScope = request.GetAttributeValue(StringTable.zd(1595438115));
            string validationMode = request.GetAttributeValue(StringTable.zd(1595438549));
            string validatorName = request.GetAttributeValue(StringTable.GetString(-20691008));
            string validationLabel = request.GetAttributeValue(StringTable.zd(1595438543));
            string criteriaXml = request.GetAttributeValue(StringTable.GetString(-20686779));
            string recordCountText = request.GetAttributeValue(StringTable.GetString(-20686672));
            // int.Parse has no fallback. A missing or non-numeric count, such as "12a", throws
            // before any record is created.
            int recordCount = int.Parse(recordCountText);
            string validationNote = request.GetAttributeValue(StringTable.GetString(-20667074));
            // The version is a fixed StringTable value and is not read from the request.
            string validationVersion = StringTable.zd(1595438525);

            if (sequenceInfo.IsLocalSubmission)
            {
                XmlFileStore fileStore = new XmlFileStore();
                string datastoreLocation = fileStore.TouchEntryId(sequenceInfo.applicationFolder);
                string indexFile = fileStore.GetOrAddEntryId(datastoreLocation, sequenceInfo.sequenceNum);
                XmlDocument indexDoc = fileStore.LoadXmlDocument(indexFile);
                // A run is refused while the index still holds an entry that HasUnflaggedEntry
                // reports as unflagged. The database branch uses the same failure message pair
                // when IsActiveProcessExists is true.
                if (fileStore.HasUnflaggedEntry(indexDoc))
                {
                    request.Response.SetStatusAsFailure(StringTable.zd(1595438422), StringTable.zd(1595438462), string.Empty);
                }
                else
                {
                    // The serial number is 1 for an empty index. Otherwise the first child is
                    // taken as the latest entry and its attribute is incremented. For example, a
                    // first child whose attribute reads 4 gives 5. This relies on newer entries
                    // sitting before older ones in the index.
                    int serialNum = 1;
                    XmlNode lastNode = null;
                    if (indexDoc.DocumentElement.ChildNodes.Count > 0)
                    {
                        lastNode = indexDoc.DocumentElement.ChildNodes[0];
                        serialNum = TextOption.GetIntFromText(XMLQuery.GetAttribute(lastNode, StringTable.zd(1595438810))) + 1;
                    }

                    // The null database is cast to IDatabase to choose that constructor overload.
                    // The local insert works only on indexDoc and the store location.
                    DSSeqVerifications localRecords = new DSSeqVerifications((IDatabase)null);
                    localRecords.InsertRecordInLocal(indexDoc, lastNode, vrecid, datastoreLocation, sequenceInfo.sequenceNum, serialNum,
                        StringTable.zd(1595438788), validatorName, validationType, validationVersion, validationNote, recordCount, request.session.UserName);
                    // The index is written to disk before the criteria file. If a later step
                    // throws, the new entry is already stored.
                    indexDoc.Save(indexFile);

                    request.Response.SetProperty(StringTable.GetString(-20699102), vrecid);

                    string criteriaFile = fileStore.GetEntryFilePath(datastoreLocation, sequenceInfo.sequenceNum, vrecid);
                    // The criteria file path comes from vrecid, which is request input. It must
                    // resolve inside the index file's folder, so a vrecid with .. segments cannot
                    // move the write elsewhere. A path outside that folder throws.
                    if (!IsPathInsideFolder(PathOptions.GetFolderPath(indexFile), criteriaFile))
                    {
                        throw new Exception(ControllerRes.InvalidNodeContent);
                    }
                    XmlDocument criteriaDoc = new XmlDocument();
                    // With no resolver, the request's criteria XML cannot pull in external DTDs or
                    // entities while it is parsed.
                    criteriaDoc.XmlResolver = null;
                    // Malformed criteria throws XmlException here, after the index entry has
                    // already been saved.
                    criteriaDoc.LoadXml(criteriaXml);
                    criteriaDoc.Save(criteriaFile);

                    string searchingResult = ReadResultFile(indexFile);
                    sequenceInfo.appRecord = null;
                    sequenceInfo.repoRecord = null;

                    // These two property keys are the same ones
                    // DoValidateSubmissionStartActualProcess reads back as criteriaFile and
                    // indexFile.
                    request.Response.SetProperty(StringTable.GetString(-20686695), criteriaFile);
                    request.Response.SetProperty(StringTable.GetString(-20686608), indexFile);

                    // The saved file is reloaded so the returned criteria are exactly what was
                    // written to disk.
                    criteriaDoc.Load(criteriaFile);
                    request.Response.SetStatusAsSuccess(searchingResult, criteriaDoc.OuterXml);
                }
            }
            else
            {
                DSSeqVerifications dsseqList = new DSSeqVerifications(request.DatastoreDB);
                // The database branch follows the same steps as the local branch. The record goes
                // into DSSeqVerifications, and the criteria file goes under the ValTOC tree.
                if (dsseqList.IsActiveProcessExists(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum))
                {
                    request.Response.SetStatusAsFailure(StringTable.zd(1595438422), StringTable.zd(1595438462), string.Empty);
                }
                else
                {
                    // The next serial number comes from the database for this appID and sequence,
                    // not from the index file.
                    int serialNum = dsseqList.GetNewSerialNum(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum);
                    dsseqList.InsertRecord(vrecid, sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum, serialNum,
                        StringTable.zd(1595438788), validatorName, validationType, validationVersion, validationNote, recordCount, request.session.UserName);

                    request.Response.SetProperty(StringTable.GetString(-20699102), vrecid);

                    // Creates any missing ValTOC folders and returns the .tmpcn path for this run.
                    // The criteria are saved to that path.
                    string criteriaFile = CreateValidationResultRecord(request, sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum, vrecid);
                    XmlDocument criteriaDoc = new XmlDocument();
                    criteriaDoc.XmlResolver = null;
                    criteriaDoc.LoadXml(criteriaXml);
                    criteriaDoc.Save(criteriaFile);

                    string searchingResult = dsseqList.GetAllDataXML(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum);

                    request.Response.SetProperty(StringTable.GetString(-20686695), criteriaFile);
                    // The database path has no index file, so the property is set to empty. The
                    // start handler's database branch does not check indexFile.
                    request.Response.SetProperty(StringTable.GetString(-20686608), string.Empty);

                    sequenceInfo.appRecord = null;
                    sequenceInfo.repoRecord = null;

                    criteriaDoc.Load(criteriaFile);
                    request.Response.SetStatusAsSuccess(searchingResult, criteriaDoc.OuterXml);
                }
            }
        }

        /// <summary>
        /// Second step of a start. It takes the criteria and index paths returned by
        /// DoValidateSubmission and confines them to their expected folders, throwing if either
        /// lies outside. It then hands the run to SequenceRunner. Completion handlers run, and the
        /// run list and criteria are returned, only if the response still reports success after the
        /// runner is built.
        /// </summary>
        public void DoValidateSubmissionStartActualProcess(RequestReader request)
        {
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(request);
            if (sequenceInfo.IsError)
            {
                //error will be sent in response
                return;
            }

            string vrecid = request.GetAttributeValue(StringTable.Get(-20690965));
            string criteriaFile = request.GetAttributeValue(StringTable.GetString(-20686695));
            string indexFile = request.GetAttributeValue(StringTable.GetString(-20686608));

            if (sequenceInfo.IsLocalSubmission)
            {
                XmlFileStore fileStore = new XmlFileStore();
                string datastoreLocation = fileStore.TouchEntryId(sequenceInfo.applicationFolder);
                string entryFolder = PathOptions.GetFolderPath(fileStore.GetOrAddEntryId(datastoreLocation, sequenceInfo.sequenceNum));
                // Local runs must keep both the criteria file and the index file inside this
                // sequence's entry folder. If either resolves outside, the request is rejected
                // before anything runs.
                if (!IsPathInsideFolder(entryFolder, criteriaFile) || !IsPathInsideFolder(entryFolder, indexFile))
                {
                    throw new Exception(ControllerRes.InvalidNodeContent);
                }

                // Local runs pass null for both databases. The database branch passes DatastoreDB
                // and LockDocsDB.
                SequenceRunner runner = new SequenceRunner(request, request.session, null, null, vrecid, sequenceInfo.Clone(), criteriaFile);
                // The SequenceRunner constructor is given the request and can set its response. A
                // failure set there skips the completion handlers and leaves that failure as the
                // reply.
                if (request.Response.IsSuccess())
                {
                    runner.RunCompletionHandlers();
                    // The local run list is the raw index file, read under the shared file lock.
                    string searchingResult = ReadResultFile(indexFile);
                    sequenceInfo.appRecord = null;
                    sequenceInfo.repoRecord = null;

                    XmlDocument criteriaDoc = new XmlDocument();
                    criteriaDoc.XmlResolver = null;
                    criteriaDoc.Load(criteriaFile);
                    request.Response.SetStatusAsSuccess(searchingResult, criteriaDoc.OuterXml);
                }
            }
            else
            {
                // Only the criteria path is confined for database runs. It must resolve under
                // ValTOC beneath DatastoreLocation, the folder CreateValidationResultRecord writes
                // into.
                if (!IsPathInsideFolder(PathOptions.Combine(request.DatastoreLocation, "ValTOC"), criteriaFile))
                {
                    throw new Exception(ControllerRes.InvalidNodeContent);
                }

                DSSeqVerifications dsseqList = new DSSeqVerifications(request.DatastoreDB);
                SequenceRunner runner = new SequenceRunner(request, request.session, request.DatastoreDB, request.LockDocsDB, vrecid, sequenceInfo.Clone(), criteriaFile);
                if (request.Response.IsSuccess())
                {
                    runner.RunCompletionHandlers();
                    // The database path rebuilds the run list from DSSeqVerifications instead of
                    // reading a file.
                    string searchingResult = dsseqList.GetAllDataXML(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum);
                    sequenceInfo.appRecord = null;
                    sequenceInfo.repoRecord = null;

                    XmlDocument criteriaDoc = new XmlDocument();
                    criteriaDoc.XmlResolver = null;
                    criteriaDoc.Load(criteriaFile);
                    request.Response.SetStatusAsSuccess(searchingResult, criteriaDoc.OuterXml);
                }
            }
        }

        /// <summary>
        /// Returns the run list for the sequence plus, when a record id is given, the contents of
        /// that run's result file. An empty id sends an empty second payload.
        /// </summary>
        private void RefreshData(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string vrecid = request.GetAttributeValue(StringTable.Get(-20703392));

            DSSeqVerifications dsVal = new DSSeqVerifications(request.DatastoreDB);
            string seqstat = dsVal.GetAllDataXML(appID, seqNum);

            string valxml = string.Empty;
            if (!TextOption.IsEmpty(vrecid))
            {
                // This yields an empty string when the result file does not exist or resolves
                // outside ValTOC.
                valxml = GetValidationResultData(request, appID, seqNum, vrecid);
            }

            request.Response.SetStatusAsSuccess(seqstat, valxml);
        }

        /// <summary>
        /// Local counterpart of RefreshData. It reads the run list from the index file, and the
        /// result file only when a creation time is given.
        /// </summary>
        public void RefreshDataLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string valCreationTime = request.GetAttributeValue(StringTable.Get(-20703392));

            XmlFileStore fileStore = new XmlFileStore();
            // The requested appID is replaced by the location TouchEntryId derives from the
            // datastore folder. From here on, appID holds that location, not the request value.
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            string validationResult = string.Empty;
            if (!TextOption.IsEmpty(valCreationTime))
                validationResult = GetValidationResultDataLocal(indexFile, valCreationTime);

            string searchingResult = ReadResultFile(indexFile);
            request.Response.SetStatusAsSuccess(searchingResult, validationResult);
        }

        /// <summary>
        /// Returns one database run and its result data. A record LoadRecord cannot find gets a
        /// failure with literal message keys, not StringTable ones.
        /// </summary>
        private void GetValidationResult(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string vrecid = request.GetAttributeValue(StringTable.Get(-20703392));

            DSSeqVerifications dsVals = new DSSeqVerifications(request.DatastoreDB);
            DSSeqVerifications valrec = dsVals.LoadRecord(vrecid);
            if (valrec == null)
            {
                request.Response.SetStatusAsFailure("ERR_FAILED_LOADING_RECORD_FROM_DB", "ERR_FAILED_LOADING_RECORD_FROM_DB_HINT", string.Empty);
                return;
            }

            string searchingResult = dsVals.GetOneRecordDataXML(valrec);
            // The result content is looked up by path from appID, seqNum and vrecid, not from the
            // loaded record.
            string validationResult = GetValidationResultData(request, appID, seqNum, vrecid);

            request.Response.SetStatusAsSuccess(searchingResult, validationResult);
        }

        /// <summary>
        /// Local counterpart of GetValidationResult. It finds the entry in the index file by
        /// creation time and returns it wrapped in a fresh document, along with the run's result
        /// file.
        /// </summary>
        public void GetValidationResultLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string valCreationTime = request.GetAttributeValue(StringTable.Get(-20703392));

            XmlFileStore fileStore = new XmlFileStore();
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            XmlNode valNode = fileStore.FindEntry(valCreationTime, indexFile);
            if (valNode == null)
            {
                request.Response.SetStatusAsFailure("ERR_FAILED_LOADING_RECORD_FROM_DB", "ERR_FAILED_LOADING_RECORD_FROM_DB_HINT", string.Empty);
            }
            else
            {
                XmlDocument xmldoc = XMLQuery.GetInitXmlDoc();
                // The entry belongs to the index document, so it must be imported into xmldoc
                // before AppendChild. Appending a node from another document throws
                // ArgumentException.
                valNode = xmldoc.ImportNode(valNode, true);
                xmldoc.DocumentElement.AppendChild(valNode);

                string validationResult = GetValidationResultDataLocal(indexFile, valCreationTime);
                string searchingResult = xmldoc.OuterXml;
                request.Response.SetStatusAsSuccess(searchingResult, validationResult);
            }
        }

        /// <summary>
        /// Same data as GetValToc, but it always lists runs from the database and does not update
        /// the recent list. The payload order is run list, statistics, admin data.
        /// </summary>
        private void RefreshValTOCData(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);

            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(request);
            if (sequenceInfo.IsError)
            {
                //error will be sent in response
                return;
            }
            else
            {
                sequenceInfo.IncludeSubmissionInfoInResponse(request);
            }

            string sequenceFolder = sequenceInfo.sequenceFolder;

            //Get the statistical data
            eCTDSeqStatisticalData seqStatReader = new eCTDSeqStatisticalData();
            string statData = seqStatReader.GetStatisticalData(sequenceFolder);

            Val.eCTDBackbone sequenceBackbone = new Val.eCTDBackbone(sequenceFolder);

            request.Response.SetProperty(StringTable.Get(-20703828), sequenceBackbone.ICHVersion);
            request.Response.SetProperty(StringTable.Get(-20703841), sequenceBackbone.RegVersion);
            request.Response.SetProperty(StringTable.Get(-20703862), sequenceBackbone.STFVersion);
            request.Response.SetProperty(StringTable.Get(-20703698), sequenceBackbone.ModuleList);

            DSSeqVerifications dsseqList = new DSSeqVerifications(request.DatastoreDB);
            string validationSearchingResultXML = dsseqList.GetAllDataXML(sequenceInfo.appRecord.AppID, sequenceInfo.sequenceNum);

            request.Response.SetStatusAsSuccess(validationSearchingResultXML, statData, sequenceBackbone.AdminDataXML);
        }

        /// <summary>
        /// Local version of RefreshValTOCData. It reads the run list from the index file and
        /// otherwise uses the same statistics and backbone steps and the same payload order.
        /// </summary>
        public void RefreshValTOCDataLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));

            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(request);
            if (sequenceInfo.IsError)
            {
                //error will be sent in response
                return;
            }
            else
            {
                sequenceInfo.IncludeSubmissionInfoInResponse(request);
            }

            string sequenceFolder = sequenceInfo.sequenceFolder;

            //Get the statistical data
            eCTDSeqStatisticalData seqStatReader = new eCTDSeqStatisticalData();
            string statData = seqStatReader.GetStatisticalData(sequenceFolder);

            Val.eCTDBackbone sequenceBackbone = new Val.eCTDBackbone(sequenceFolder);

            request.Response.SetProperty(StringTable.Get(-20703828), sequenceBackbone.ICHVersion);
            request.Response.SetProperty(StringTable.Get(-20703841), sequenceBackbone.RegVersion);
            request.Response.SetProperty(StringTable.Get(-20703862), sequenceBackbone.STFVersion);
            request.Response.SetProperty(StringTable.Get(-20703698), sequenceBackbone.ModuleList);

            XmlFileStore fileStore = new XmlFileStore();
            // As in the other local handlers, appID is overwritten with the location derived from
            // the datastore folder before the index file is resolved.
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            string validationSearchingResultXML = ReadResultFile(indexFile);

            request.Response.SetStatusAsSuccess(validationSearchingResultXML, statData, sequenceBackbone.AdminDataXML);
        }

        /// <summary>
        /// Stops a running database validation. A missing, cancelled or completed record only sets
        /// a warning. A running one gets fixed text written to its status file and its row marked
        /// stopped. In every case the reply still ends with a success status carrying the refreshed
        /// run list and result data.
        /// </summary>
        private void StopVerification(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            bool usedataloadingpending = TextOption.GetBoolFromString(request.GetAttributeValue(StringTable.Get(-20677649)));

            DSSeqVerifications ds = new DSSeqVerifications(request.DatastoreDB);
            string vrecid = request.GetAttributeValue(StringTable.Get(-20703392));
            DSSeqVerifications verrec = ds.LoadRecord(vrecid);

            if (verrec == null)
            {
                // The warnings are set alongside the success status set at the end, not in place
                // of it.
                request.Response.SetGeneralWarning("firstValRecListNotExists", "firstValRecListNotExistsHint");
            }
            else
                if (verrec.IsCancelled)
                {
                    request.Response.SetGeneralWarning("StopSearchRequestedAndCannotBeContinued", "StopSearchRequestedAndCannotBeContinuedHint");
                }
                else
                    if (verrec.IsCompleted)
                    {
                        request.Response.SetGeneralWarning("SearchIsAlreadyCompleted", "SearchIsAlreadyCompletedHint");
                    }
                    else
                    {
                        // Resolving the status file path goes through
                        // CreateValidationResultRecord, which also creates any missing ValTOC
                        // folders for this run.
                        string valFile = GetValidationResultFile(request, appID, seqNum, vrecid);
                        // The status file receives fixed text from StringTable before the database
                        // row is changed by StopRecord.
                        FileSystemOptions.SaveFileContents(valFile, StringTable.zd(1595437192));

                        int changed = ds.StopRecord(vrecid);
                    }

            string validationResult = string.Empty;
            if (!TextOption.IsEmpty(vrecid))
            {
                validationResult = GetValidationResultData(request, appID, seqNum, vrecid);
            }

            string seqstat = ds.GetAllDataXML(appID, seqNum);

            request.Response.SetStatusAsSuccess(seqstat, validationResult);
        }

        /// <summary>
        /// Local counterpart of StopVerification. Index entry attributes stand in for the database
        /// states: cancelProcess means already cancelled, and failureOccured is treated as already
        /// finished.
        /// </summary>
        public void StopVerificationLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string valCreationTime = request.GetAttributeValue(StringTable.Get(-20703392));

            XmlFileStore fileStore = new XmlFileStore();
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            XmlNode valNode = fileStore.FindEntry(valCreationTime, indexFile);

            if (valNode == null)
            {
                request.Response.SetGeneralWarning("firstValRecListNotExists", "firstValRecListNotExistsHint");
            }
            else
            {
                string failureOccured = XMLQuery.GetAttribute(valNode, "failureOccured");
                string cancelProcess = XMLQuery.GetAttribute(valNode, "cancelProcess");
                bool failureValOccured = TextOption.GetBoolFromString(failureOccured);
                bool cancelProcessBool = TextOption.GetBoolFromString(cancelProcess);
                if (cancelProcessBool)
                {
                    request.Response.SetGeneralWarning("StopSearchRequestedAndCannotBeContinued", "StopSearchRequestedAndCannotBeContinuedHint");
                }
                else
                    if (failureValOccured)
                    {
                        request.Response.SetGeneralWarning("SearchIsAlreadyCompleted", "SearchIsAlreadyCompletedHint");
                    }
                    else
                    {
                        // The status file is <creation time>.tmpcn.e4v in the index file's folder,
                        // confined to that folder.
                        string valFile = GetValidationResultFileNV4_2(indexFile, valCreationTime);
                        FileSystemOptions.SaveFileContents(valFile, StringTable.zd(1595437192));

                        // The entry is marked completed in the index file only after the status
                        // file has been written.
                        int changed = fileStore.MarkEntryCompleted(valNode, indexFile);
                    }
            }

            string validationResult = string.Empty;
            if (!TextOption.IsEmpty(valCreationTime))
            {
                validationResult = GetValidationResultDataLocal(indexFile, valCreationTime);
            }
            // The index is re-read after the change, so the returned list includes the updated
            // entry.
            string searchingResult = ReadResultFile(indexFile);
            request.Response.SetStatusAsSuccess(searchingResult, validationResult);
        }

        /// <summary>
        /// Deletes a database run only if it has ended. A record that is neither cancelled nor
        /// completed gets a warning and is kept. The reply always carries the refreshed run list.
        /// </summary>
        private void DeleteVerificationRecord(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            bool usedataloadingpending = TextOption.GetBoolFromString(request.GetAttributeValue(StringTable.Get(-20677649)));

            DSSeqVerifications ds = new DSSeqVerifications(request.DatastoreDB);
            string vrecid = request.GetAttributeValue(StringTable.Get(-20703392));
            DSSeqVerifications verrec = ds.LoadRecord(vrecid);

            if (verrec == null)
            {
                request.Response.SetGeneralWarning("firstValRecListNotExists", "firstValRecListNotExistsForDeletionHint");
            }
            else
            {
                if (!verrec.IsCancelled && !verrec.IsCompleted)
                {
                    request.Response.SetGeneralWarning("SearchIsNotYetCompletedToBeDeleted", "SearchIsNotYetCompletedToBeDeletedHint");
                }
                else
                {
                    // The row is deleted before the files. File errors are swallowed by
                    // deleteValidationResultFile, so the row can be gone while files remain.
                    int changed = ds.DeleteRecord(vrecid);

                    deleteValidationResultFile(request, appID, seqNum, vrecid);
                }
            }

            string seqstat = ds.GetAllDataXML(appID, seqNum);
            request.Response.SetStatusAsSuccess(seqstat);
        }

        /// <summary>
        /// Local delete. An entry counts as ended when cancelProcess or failureOccured is true.
        /// Only ended entries are removed from the index, and their files are deleted after that.
        /// </summary>
        public void DeleteVerificationRecordLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string valCreationTime = request.GetAttributeValue(StringTable.Get(-20703392));

            XmlFileStore fileStore = new XmlFileStore();
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            XmlNode valNode = fileStore.FindEntry(valCreationTime, indexFile);
            if (valNode == null)
            {
                request.Response.SetGeneralWarning("firstValRecListNotExists", "firstValRecListNotExistsForDeletionHint");
            }
            else
            {
                string failureOccured = XMLQuery.GetAttribute(valNode, "failureOccured");
                string cancelProcess = XMLQuery.GetAttribute(valNode, "cancelProcess");
                bool failureValOccured = TextOption.GetBoolFromString(failureOccured);
                bool cancelProcessBool = TextOption.GetBoolFromString(cancelProcess);

                if (!(cancelProcessBool || failureValOccured))
                {
                    //not in a state of end or cancelled? then can't delete
                    request.Response.SetGeneralWarning("SearchIsNotYetCompletedToBeDeleted", "SearchIsNotYetCompletedToBeDeletedHint");
                }
                else
                {
                    // The index entry is removed first, and the files keyed by the creation time
                    // are removed next.
                    int changed = fileStore.RemoveEntry(valNode, indexFile);

                    deleteValidationResultFile(indexFile, valCreationTime);
                }
            }

            string validationResult = ReadResultFile(indexFile);
            request.Response.SetStatusAsSuccess(validationResult);
        }

        /// <summary>
        /// Builds ValTOC/appID/seqNum/vrecid.tmpcn under DatastoreLocation and creates any missing
        /// folders on the way. It does not create the file itself. For example, appID A1, seqNum
        /// 0003 and vrecid v9 give ValTOC/A1/0003/v9.tmpcn, with folders ValTOC, A1 and 0003
        /// created if absent.
        /// </summary>
        private string CreateValidationResultRecord(RequestReader request, string appID, string seqNum, string vrecid)
        {
            string tmplocation = PathOptions.Combine(request.DatastoreLocation, "ValTOC");

            string recordFile = PathOptions.Combine(PathOptions.Combine(PathOptions.Combine(tmplocation, appID), seqNum), vrecid + ".tmpcn");
            // The full path is confined to ValTOC before any folder is created, so rejected ids
            // leave no folders behind.
            if (!IsPathInsideFolder(tmplocation, recordFile))
            {
                throw new Exception(ControllerRes.InvalidNodeContent);
            }

            // Each folder level is checked and created in turn, from the top down, because each
            // level needs its parent to exist.
            if (!FileSystemOptions.VerifyFolderExists(tmplocation))
            {
                FileSystemOptions.CreateFolder(tmplocation);
            }

            tmplocation = PathOptions.Combine(tmplocation, appID);
            if (!FileSystemOptions.VerifyFolderExists(tmplocation))
            {
                FileSystemOptions.CreateFolder(tmplocation);
            }
            tmplocation = PathOptions.Combine(tmplocation, seqNum);
            if (!FileSystemOptions.VerifyFolderExists(tmplocation))
            {
                FileSystemOptions.CreateFolder(tmplocation);
            }

            tmplocation = PathOptions.Combine(tmplocation, vrecid + ".tmpcn");

            return tmplocation;
        }

        /// <summary>
        /// The status file sits beside the run file with .e4v added, for example v9.tmpcn.e4v.
        /// </summary>
        private string GetValidationResultFile(RequestReader request, string appID, string seqNum, string vrecid)
        {
            string resultFile = CreateValidationResultRecord(request, appID, seqNum, vrecid);
            resultFile += ".e4v";
            return resultFile;
        }

        /// <summary>
        /// Local counterpart of GetValidationResultFile, placed in the index file's folder. The
        /// .tmpcn path is confined before .e4v is appended. Adding a suffix cannot move the path to
        /// another folder.
        /// </summary>
        private string GetValidationResultFileNV4_2(string file, string vrecid)
        {
            string outFilePath = PathOptions.GetFolderPath(file);
            string nama_file = PathOptions.Combine(outFilePath, vrecid + ".tmpcn");
            if (!IsPathInsideFolder(outFilePath, nama_file))
            {
                throw new Exception(ControllerRes.InvalidNodeContent);
            }
            nama_file = nama_file + ".e4v";
            return nama_file;
        }

        /// <summary>
        /// Resolves both paths with GetFullPath, so relative parts and .. are settled before
        /// comparing, and then does a case-insensitive prefix test. The base gets exactly one
        /// trailing separator, so C:\ds\ValTOC does not match C:\ds\ValTOCx\f. For example,
        /// C:\ds\ValTOC\..\x resolves to C:\ds\x and is rejected. The base folder itself, without a
        /// trailing separator, also fails the test. An empty path makes GetFullPath throw
        /// ArgumentException.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            string fullBase = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the local run's result file contents, or an empty string when the file is
        /// missing or resolves outside the index file's folder.
        /// </summary>
        private string GetValidationResultDataLocal(string file, string valCreationTime)
        {
            string resultData = string.Empty;
            string outFilePath = PathOptions.GetFolderPath(file);
            string resultFile = PathOptions.Combine(outFilePath, valCreationTime + ".tmpcn");
            if (IsPathInsideFolder(outFilePath, resultFile) && FileSystemOptions.VerifyFileExists(resultFile))
            {
                resultData = ReadResultFile(resultFile);
            }
            return resultData;
        }

        /// <summary>
        /// Database variant. It builds the same ValTOC path as CreateValidationResultRecord but
        /// creates no folders, and it reads the file through DocReaderUtils with LockDocsDB and the
        /// session instead of ReadResultFile. A missing file yields an empty string.
        /// </summary>
        private string GetValidationResultData(RequestReader request, string appID, string seqNum, string vrecid)
        {
            string resultData = string.Empty;
            string tmplocation = PathOptions.Combine(request.DatastoreLocation, "ValTOC");
            string appFolder = PathOptions.Combine(tmplocation, appID);
            string seqFolder = PathOptions.Combine(appFolder, seqNum);
            string resultFile = PathOptions.Combine(seqFolder, vrecid + ".tmpcn");
            if (IsPathInsideFolder(tmplocation, resultFile) && FileSystemOptions.VerifyFileExists(resultFile))
            {
                DocReaderUtils docReader = new DocReaderUtils(request.LockDocsDB, request.session, true);
                resultData = docReader.GetFileContents(resultFile);
            }
            return resultData;
        }

        /// <summary>
        /// Removes a database run's status and result files, then the sequence and application
        /// folders if they are left empty. The files go first because DeleteFolderIfEmpty leaves
        /// non-empty folders alone. Any exception is swallowed, so a failed cleanup never changes
        /// the reply.
        /// </summary>
        private void deleteValidationResultFile(RequestReader request, string appID, string seqNum, string vrecid)
        {
            try
            {
                string tmplocation = PathOptions.Combine(request.DatastoreLocation, "ValTOC");
                string appFolder = PathOptions.Combine(tmplocation, appID);
                string seqFolder = PathOptions.Combine(appFolder, seqNum);
                string resultFile = PathOptions.Combine(seqFolder, vrecid + ".tmpcn");
                if (!IsPathInsideFolder(tmplocation, resultFile))
                {
                    return;
                }
                string statusFile = resultFile + ".e4v";
                FileSystemOptions.DeleteFile(statusFile);
                FileSystemOptions.DeleteFile(resultFile);
                FileSystemOptions.DeleteFolderIfEmpty(seqFolder);
                FileSystemOptions.DeleteFolderIfEmpty(appFolder);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Local variant. The sequence folder is the index file's folder, and the application
        /// folder is its parent. The delete order and the swallowing of errors match the database
        /// variant.
        /// </summary>
        private void deleteValidationResultFile(string file, string valCreationTime)
        {
            try
            {
                string seqFolder = PathOptions.GetFolderPath(file);
                string resultFile = PathOptions.Combine(seqFolder, valCreationTime + ".tmpcn");
                if (!IsPathInsideFolder(seqFolder, resultFile))
                {
                    return;
                }
                string statusFile = resultFile + ".e4v";
                string appFolder = PathOptions.GetFolderPath(seqFolder);
                FileSystemOptions.DeleteFile(statusFile);
                FileSystemOptions.DeleteFile(resultFile);
                FileSystemOptions.DeleteFolderIfEmpty(seqFolder);
                FileSystemOptions.DeleteFolderIfEmpty(appFolder);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a whole file while holding the static XmlFileStore.FileLock, so reads here wait
        /// for any other code in this process that holds the same lock. The lock does not
        /// coordinate with other processes.
        /// </summary>
        private string ReadResultFile(string file)
        {
            string contents = string.Empty;
            lock (XmlFileStore.FileLock)
            {
                contents = FileSystemOptions.GetFileContents(file);
            }
            return contents;
        }

        /// <summary>
        /// Blocks the request until a database run ends. A run that is already cancelled or
        /// completed returns at once. Otherwise the handler polls every 5 s for the run's
        /// .tmpcn.tmp file, for at most 3601 polls: 18,000,000 ms / 5000 = 3600, plus 1, about 5 h
        /// 5 s. It replies success with an empty payload whether the file appeared or the wait ran
        /// out.
        /// </summary>
        private void VerifyValidationCompleted(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string vrecid = request.GetAttributeValue(StringTable.Get(-20690965));

            DSSeqVerifications ds = new DSSeqVerifications(request.DatastoreDB);
            DSSeqVerifications valrec = ds.LoadRecord(vrecid);

            if (valrec == null)
            {
                request.Response.SetStatusAsFailure("ERR_FAILED_LOADING_RECORD_FROM_DB", "ERR_FAILED_LOADING_RECORD_FROM_DB_HINT", string.Empty);
                return;
            }
            else
            {
                bool iscompleted = valrec.IsCompleted;
                bool iscancelled = valrec.IsCancelled;

                if (!(iscancelled || iscompleted))
                {
                    int milliSlep = 5000;
                    int waitUntil = 5 * 60 * 60 * 1000;

                    int maxLoopCnt = (waitUntil / milliSlep) + 1;

                    // Goes through CreateValidationResultRecord, so the run's folders are created
                    // if missing. The awaited file is the run file with .tmp added, for example
                    // v9.tmpcn.tmp.
                    string tempRecordFile = CreateValidationResultRecord(request, appID, seqNum, vrecid) + ".tmp";
                    int loopCnt = 0;
                    while (true)
                    {
                        // Each pass sleeps first and checks afterwards, so even a file that
                        // already exists costs at least 5 s.
                        Thread.Sleep(milliSlep);
                        loopCnt++;
                        if (FileSystemOptions.VerifyFileExists(tempRecordFile))
                        {
                            // After the file appears, the handler waits one more second before
                            // replying.
                            Thread.Sleep(1000);
                            break;
                        }
                        else
                        {
                            if (loopCnt >= maxLoopCnt)
                            {
                                break;
                            }
                        }
                    }
                }
                request.Response.SetStatusAsSuccess(string.Empty);
                return;
            }
        }

        /// <summary>
        /// Local counterpart of VerifyValidationCompleted. It finds the entry by vrecid and polls
        /// the path from GetNamedFilePath with the same 5 s interval and 3601-poll limit. A missing
        /// entry only sets a warning, and the reply always ends with success and an empty payload.
        /// </summary>
        public void VerifyValidationCompletedLocal(RequestReader request)
        {
            string appID = request.GetAttributeValue(Constants.Attributes.ApplicationId);
            string seqNum = request.GetAttributeValue(Constants.Attributes.SequenceNumber);
            string datastoreFolder = request.GetAttributeValue(StringTable.Get(-20686806));
            string vrecid = request.GetAttributeValue(StringTable.Get(-20690965));

            XmlFileStore fileStore = new XmlFileStore();
            appID = fileStore.TouchEntryId(datastoreFolder);
            string indexFile = fileStore.GetOrAddEntryId(appID, seqNum);

            XmlNode valNode = fileStore.FindEntry(vrecid, indexFile);
            if (valNode == null)
            {
                request.Response.SetGeneralWarning("firstValRecListNotExists", "firstValRecListNotExistsForDeletionHint");
            }
            else
            {
                string failureOccured = XMLQuery.GetAttribute(valNode, "failureOccured");
                string cancelProcess = XMLQuery.GetAttribute(valNode, "cancelProcess");
                bool failureValOccured = TextOption.GetBoolFromString(failureOccured);
                bool cancelProcessBool = TextOption.GetBoolFromString(cancelProcess);

                // As in the local stop and delete handlers, a run counts as ended when either
                // cancelProcess or failureOccured is true. Only a run that has not ended enters
                // the wait.
                if (!(cancelProcessBool || failureValOccured))
                {
                    int milliSlep = 5000;
                    int waitUntil = 5 * 60 * 60 * 1000;

                    int maxLoopCnt = (waitUntil / milliSlep) + 1;

                    string tempRecordFile = fileStore.GetNamedFilePath(indexFile, vrecid);
                    int loopCnt = 0;
                    while (true)
                    {
                        Thread.Sleep(milliSlep);
                        loopCnt++;
                        if (FileSystemOptions.VerifyFileExists(tempRecordFile))
                        {
                            Thread.Sleep(1000);
                            break;
                        }
                        else
                        {
                            if (loopCnt >= maxLoopCnt)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            request.Response.SetStatusAsSuccess(string.Empty);
        }
    }
}
