/*
 * Loads the application and active sequence for a request, then lets the caller read eCTD
 * templates and backbone files and write edited backbones back. The constructor resolves the
 * sequence through SequenceBasicDbInfo and fills appInfo, which every other method reads for
 * folder paths, region and DTD names. The backbone readers take a document lock before loading,
 * and CloseICHFle releases it through the lock manager kept from the latest read. Each save writes
 * a temporary copy, validates it and deletes it, and overwrites the real file only when validation
 * passes. SaveRegionalFile reuses the path stored by GetRegionalBackboneWithLock, so that read
 * must come first.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Util;
using Prototype.Business.DocUtil;
using Prototype.Business.Model.Transport;
using Prototype.Business.Controller;
using Prototype.Data.SysUser;

namespace Prototype.Business.Builder
{
    /// <summary>
    /// This file contains the code to create dependencies of the elements of a eCTD sequence structure.
    /// </summary>
    public class ManageSeqTocOutline : IDisposable
    {

        #region Private Fields
        private AuditLogger _logger = null;
        private eCTDQuery query = null;
        private String regionalfilePath = null;
        /// <summary>
        /// Stays null if the constructor stops early, and the other methods then throw when they
        /// read it.
        /// </summary>
        public PBSubmissionRecord appInfo = null;
        /// <summary>
        /// Replaced on each locking read, so CloseICHFle reaches only the manager from the latest
        /// call.
        /// </summary>
        private DocLockManager lockManager = null;
         /// <summary>
         /// Kept so the save methods can mark this request's response as failed.
         /// </summary>
         private RequestReader _request = null;
        #endregion
        #region Constructor

        public ManageSeqTocOutline(RequestReader request)
        {
            _logger = new AuditLogger(this.GetType().ToString());
            query = new eCTDQuery();
            _request = request;
            SequenceBasicDbInfo sbi = new SequenceBasicDbInfo(request);
            // On a lookup error the constructor returns and leaves appInfo null.
            if (sbi.IsError)
            {
                return;
            }
            appInfo = new PBSubmissionRecord();
            bool isLoaded = appInfo.LoadApplication(request, sbi.appRecord.AppID);
            // If the application cannot be loaded, appInfo exists but its active sequence and
            // Submission are never set.
            if (!isLoaded)
                return;
            appInfo.SetActiveSequenceNumber(sbi.sequenceNum);
            DSSubmission dsSub = new DSSubmission(request.DatastoreDB);
            // Submission supplies the ICH and regional DTD names that the dictionary methods use
            // to pick templates.
            appInfo.Submission = dsSub.LoadAllRecord(sbi.appRecord.AppID, sbi.sequenceNum);
        }
        #endregion

        #region User Methods
        /// <summary>
        /// Gets the submission template as a String object
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public String GetSubmissionTemplate(RequestReader request)
        {
            ExistingSubmissionTemplate subTemlpt = new ExistingSubmissionTemplate();

            String template = subTemlpt.GetSubmissionTemplate(appInfo, request);
            return template;
        }

        /// <summary>
        /// Gets the specified ICH DTD as XML Document
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public XmlDocument GetICHDictionary(RequestReader request)
        {

            TemplateManager tempMgr = new TemplateManager(request);
            // The ICH DTD named on the loaded submission selects which template document is
            // returned.
            XmlDocument tktXmlNodeList = tempMgr.GetICHTemplateDocument(appInfo.Submission.IchDTD);

            XmlDocument tktICHXml = tktXmlNodeList;

            return tktICHXml;
        }

        /// <summary>
        /// Gets the specified Regional DTD file as XML Document
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public XmlDocument GetRegionalDictionary(RequestReader request)
        {
            TemplateManager tempMgr = new TemplateManager(request);
            XmlDocument tktXmlNodeList = tempMgr.GetRegionalTemplateDocument(appInfo.Application.Region, appInfo.Submission.RegDTD);

            XmlDocument tktRegXml = tktXmlNodeList;

            return tktRegXml;
        }

        /// <summary>
        /// Getting Lock and Return the Ich Backbone File
        /// </summary>
        /// <returns></returns>
        public XmlDocument GetIchBackboneWithLock(RequestReader request)
        {
            XmlDocument doc = new XmlDocument();
            String filePath = PathOptions.Combine(appInfo.SequenceFolderPath, AppData.m_strIchbackbone);
            lockManager = new DocLockManager(request.DatastoreDB, request.session);
            // The lock is taken before the file is read, so it is already held when the caller
            // gets the document.
            lockManager.LockFile(filePath);
            doc.Load(filePath);
            return doc;
        }



        /// <summary>
        /// Getting Lock and Return the Regional Backbnone file
        /// </summary>
        /// <returns></returns>
        public XmlDocument GetRegionalBackboneWithLock(RequestReader request, out XmlNamespaceManager nsmgr)
        {
            nsmgr = null;
            XmlDocument doc = new XmlDocument();
            String region = appInfo.Application.Region.ToLower().Trim();
            // The file name comes from the region, lower-cased and trimmed; for example, region "
            // EU " gives "eu-regional.xml".
            String buildStr = region + "-regional.xml";
            // Stored for SaveRegionalFile, which writes back to this same path.
            regionalfilePath = PathOptions.Combine(appInfo.RegionalFolderPath, buildStr);
            lockManager = new DocLockManager(request.DatastoreDB, request.session);
            lockManager.LockFile(regionalfilePath);
            doc.Load(regionalfilePath);

            // A namespace manager is returned only when the root element carries the AppData.XMLNS
            // attribute; it binds the AppData.NS prefix to the root namespace so callers can run
            // prefixed XPath queries, and otherwise nsmgr stays null.
            if (doc.DocumentElement.Attributes.GetNamedItem(AppData.XMLNS) != null)
            {
                nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace(AppData.NS, doc.DocumentElement.NamespaceURI);
            }
            return doc;
        }

        /// <summary>
        /// Releasing the file lock for both ich and regional files
        /// </summary>
        public void CloseICHFle()
        {
            // Throws if no locking read has run yet, because lockManager is still null.
            lockManager.ReleaseLock();
        }

        /// <summary>
        /// Saving the ICH backbone file into the selected sequence folder
        /// </summary>
        public void SaveICHFile(XmlDocument doc)
        {
            String filePath = PathOptions.Combine(appInfo.SequenceFolderPath, AppData.m_strIchbackbone);
            // The temporary copy sits in the same sequence folder with a GUID in its name, so the
            // live backbone stays untouched until validation passes.
            String valStr = PathOptions.Combine(appInfo.SequenceFolderPath, AppData.ICH_BACK_FNAME + TextOption.Get34BitGUID() + AppData.ECTS_DOC_EXTN);
            doc.Save(valStr);
            XMLValidator val = new XMLValidator();
            bool isValid = val.ValidateXMLConfirmsToDTD(valStr);
            // The temporary file is deleted whether or not it validated.
            FileSystemOptions.DeleteFile(valStr);
            if (isValid)
            {
               
                    doc.Save(filePath);
               

            }
            else
            {

                String erroMsg = AppData.VALIDATION_FAILED+"Reason: Schema validation failed." + val.validationError;
                // The failure is recorded on the response of the request given to the constructor,
                // and then the exception is thrown.
                _request.Response.SetStatusAsFailure(AppData.VALIDATIONERRCODE, erroMsg, String.Empty);
                throw new Exception(AppData.SAVEXMLVALID);
            }

        }

        /// <summary>
        /// Saving the Regional backbone file into the selected sequence folder
        /// </summary>
        public void SaveRegionalFile(XmlDocument doc)
        {
            String filePath = regionalfilePath;
            String folPath = PathOptions.GetFolderPath(filePath);
            String valStr = PathOptions.Combine(folPath, AppData.REG_BACK_FNAME + TextOption.Get34BitGUID() + AppData.ECTS_DOC_EXTN);
            doc.Save(valStr);
            XMLValidator val = new XMLValidator();
            Boolean isValid = false;

            // A regional file may be based on a schema or on a DTD, so the validator is chosen
            // from the document itself.
            bool useSchema = XMLQuery.IsSchemaUsed(doc);
            if (useSchema)
                isValid = val.ValidateXMLConfirmsToSchema(valStr);
            else
                isValid = val.ValidateXMLConfirmsToDTD(valStr);

            FileSystemOptions.DeleteFile(valStr);
            if (isValid)
            {
                
               
                    doc.Save(filePath);
                

            }
            else
            {
                String erroMsg = AppData.VALIDATION_FAILED + "Reason: Schema validation failed." + val.validationError;
                _request.Response.SetStatusAsFailure(AppData.VALIDATIONERRCODE, erroMsg, String.Empty);
                throw new Exception(AppData.SAVEXMLVALID);
            }
        }

        /// <summary>
        /// Cleans the Memory when this Object is used.
        /// </summary>
        public void Dispose()
        {
            // The lock manager is neither released nor cleared here, so CloseICHFle should be
            // called before disposal to free any held lock.
            _logger = null;
            query = null;
            appInfo = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
