/*
 * Reconciles the four-digit sequence folders found under an application folder with the sequence
 * records held in the database, and returns one XML document that lists every sequence with a
 * merge flag. GetSequenceList sorts each sequence into one of three groups: present in both
 * places, only in the database, or only on disk. Records held in the database are copied from the
 * supplied XML, while disk-only sequences are read from their backbone files into new records.
 * While reading those backbones it can collect metadata values, which querySEQTable then writes to
 * lookup tables. GetErrorMessage turns a backbone parse error into the text stored on such a
 * record, and the eCTDQuery created in the constructor is shared by the folder listing and sorting
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Metadata;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Data;
using Prototype.Business.Val;
using Prototype.Data.SysUser;
using Prototype.Business.CV;
using System.Diagnostics;


namespace Prototype.Business.Builder
{
    /// <summary>
    /// This class mainly used for process the sequences.
    /// </summary>
    public class ManageSeqProcess : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Hidden from the debugger's variable views; the value is reached through the
        /// appFolderPath property, which GetSequenceList uses as the root folder to scan and to
        /// build each disk-only sequence path.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _appFolderPath = null;
        private AuditLogger _logger = null;
        /// <summary>
        /// Created in the constructor and used by GetSequenceList to list the sequence folders and
        /// to sort the merged list; Dispose sets it to null, so GetSequenceList cannot be called
        /// after disposal.
        /// </summary>
        private eCTDQuery query = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates ManageSeqProcess object for the application folder path.
        /// </summary>
        /// <param name="appFolderPath"></param>
        public ManageSeqProcess(string appFolderPath)
        {
            // The logger is named after the runtime type, so a subclass logs under its own name.
            _logger = new AuditLogger(this.GetType().ToString());
            this.appFolderPath = appFolderPath;
            query = new eCTDQuery();
        }
        #endregion

        #region Getter n Setter
        /// <summary>
        /// Gets or sets the application folder path.
        /// </summary>
        public String appFolderPath
        {
            get { return _appFolderPath; }
            set { _appFolderPath = value; }
        }

        /// <summary>
        /// Returns the xml fragment of the sequences in the ects which includes the folder merged sequences.
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="htDbList"></param>
        /// <param name="dbSEQXML"></param>
        /// <param name="database"></param>
        /// <returns></returns>
        public String GetSequenceList(String appID, Dictionary<string, DSSubmission> htDbList, String dbSEQXML, IDatabase database)
        {
            // Folder names found on disk; each one is checked against the database keys below.
            List<String> dirList = query.Get4DigitSequenceFolders(appFolderPath);
            List<String> delFolList = new List<String>();
            List<String> insFolList = new List<String>();


            List<string> SeqList = new List<string>();
            Dictionary<String, String> htSeqList = new Dictionary<String, String>();
            Dictionary<String, String> htInsSeqList = new Dictionary<String, String>();
            Dictionary<String, String> htDelSeqList = new Dictionary<String, String>();

            for (int i = 0; i < dirList.Count; i++)
            {
                String seqNumber = dirList[i];
                // A folder whose number is a key of htDbList counts as present in both places;
                // otherwise it is a disk-only sequence to be appended.
                bool isDbFound = htDbList.ContainsKey(seqNumber);
                if (isDbFound == true)
                {
                    SeqList.Add(seqNumber);
                    htSeqList.Add(seqNumber, String.Empty);
                }
                else
                {
                    insFolList.Add(seqNumber);
                    htInsSeqList.Add(seqNumber, String.Empty);
                }
            }
            XmlDocument xmlDoc = new XmlDocument();
            // dbSEQXML must parse as a document whose root children are the database sequence
            // records, each carrying its number in the Props.SEQUENCE attribute.
            xmlDoc.LoadXml(dbSEQXML);
            Dictionary<String, XmlNode> htDBNodeList = new Dictionary<String, XmlNode>();

            for (int j = 0; j < xmlDoc.DocumentElement.ChildNodes.Count; j++)
            {
                XmlNode node = xmlDoc.DocumentElement.ChildNodes[j];
                String seqNumber = XMLQuery.GetAttribute(node, Props.SEQUENCE);
                // Dictionary.Add throws if two records carry the same sequence number, and every
                // sequence kept in htSeqList needs an entry here, because the output loop reads it
                // back with the indexer.
                htDBNodeList.Add(seqNumber, node);
                // A database record with no matching folder in htSeqList is treated as a sequence
                // whose folder has been removed.
                if (htSeqList.ContainsKey(seqNumber) == false)
                {
                    delFolList.Add(seqNumber);
                    htDelSeqList.Add(seqNumber, String.Empty);
                }
            }

            // When nothing is added or removed, SeqList keeps the order in which the folders were
            // listed and no sort runs; otherwise the disk-only and database-only numbers are
            // appended and the whole list goes through GetSortedSequences.
            if ((insFolList.Count > 0) || (delFolList.Count > 0))
            {
                for (int i = 0; i < insFolList.Count; i++)
                {
                    String seqNumber = insFolList[i];
                    SeqList.Add(seqNumber);
                }//end of for

                for (int i = 0; i < delFolList.Count; i++)
                {
                    String seqNumber = delFolList[i];
                    SeqList.Add(seqNumber);
                }//end of for
                SeqList = query.GetSortedSequences(SeqList);
            }//end of if

            // The output starts from a fresh document, so database records are imported into it
            // rather than moved out of the parsed database XML.
            xmlDoc = XMLQuery.GetInitXmlDoc();
            Dictionary<String, String> htSeqIDs = new Dictionary<String, String>();
            // These six lists are passed to TrackMetadata for each disk-only sequence and are read
            // back by querySEQTable under the same key names.
            Dictionary<String, List<String>> applyIDs = new Dictionary<String, List<string>>();
            applyIDs.Add("active-ingredient", new List<string>());
            applyIDs.Add("excipient-identification", new List<string>());
            applyIDs.Add("drug-indications", new List<string>());
            applyIDs.Add("dosage-form", new List<string>());
            applyIDs.Add("imported-product", new List<string>());
            applyIDs.Add("manufacturer", new List<string>());

            for (int i = 0; i < SeqList.Count; i++)
            {
                String seqNumber = SeqList[i];
                // The checks run in this order: a sequence found in both places is copied and
                // marked INSERTSEQ, a database-only one is copied and marked DELETESEQ, and a
                // disk-only one gets a new record marked APPENDSEQ.
                if (htSeqList.ContainsKey(seqNumber))
                {
                    XmlNode node = htDBNodeList[seqNumber];
                    // ImportNode with deep set to true copies the record and all its children into
                    // the output document, since a node belonging to the parsed database XML
                    // cannot be appended to another document.
                    node = xmlDoc.ImportNode(node, true);
                    XMLQuery.SetAttribute(node, Props.MERGE_SEQ, Props.INSERTSEQ);
                    xmlDoc.DocumentElement.AppendChild(node);
                }
                else if (htDelSeqList.ContainsKey(seqNumber))
                {
                    XmlNode node = htDBNodeList[seqNumber];
                    node = xmlDoc.ImportNode(node, true);
                    XMLQuery.SetAttribute(node, Props.MERGE_SEQ, Props.DELETESEQ);
                    xmlDoc.DocumentElement.AppendChild(node);
                }
                else if (htInsSeqList.ContainsKey(seqNumber))
                {
                    String seqFolPath = PathOptions.Combine(appFolderPath, seqNumber);
                    // Disk-only sequences have no database record, so their versions, authority
                    // ID, submission type and date are read from the backbone in that sequence
                    // folder.
                    eCTDBackbone ectsBack = new eCTDBackbone(seqFolPath);
                    String autID;
                    String subType;
                    DateTime? subDate = ectsBack.GetSubmissionDate(out subType, out autID);
                    // Metadata values are collected only when a database is supplied, matching the
                    // single insert step after the loop.
                    if (database != null)
                        ectsBack.TrackMetadata(htSeqIDs, applyIDs);

                    XmlNode node = xmlDoc.CreateElement(Props.SEQUENCE_RECORD);
                    // New records start with an empty delete status, not validated, active,
                    // without a forward version, and with empty error and validation fields.
                    XMLQuery.SetAttribute(node, Props.DELETE_STATUS, string.Empty);
                    XMLQuery.SetAttribute(node, Props.APPID, appID);
                    XMLQuery.SetAttribute(node, Props.SEQUENCE, seqNumber);
                    XMLQuery.SetAttribute(node, Props.ICH_VERSION_SEQ, ectsBack.ICHVersion);
                    XMLQuery.SetAttribute(node, Props.REG_VERSION_SEQ, ectsBack.RegVersion);
                    XMLQuery.SetAttribute(node, Props.STF_VERSION_SEQ, ectsBack.STFVersion);
                    XMLQuery.SetAttribute(node, Props.AUTH_ID_SEQ, autID);
                    XMLQuery.SetAttribute(node, Props.SUBMISSION_TYPE, subType);
                    XMLQuery.SetAttribute(node, Props.FORWORD_VERSION_PRESENT, false.ToString());
                    XMLQuery.SetAttribute(node, Props.IS_VALIDATED, false.ToString());
                    XMLQuery.SetAttribute(node, Props.IS_ACTIVE_SEQ, true.ToString());
                    XMLQuery.SetAttribute(node, Props.ERR_INFO, string.Empty);
                    XMLQuery.SetAttribute(node, Props.ERR_WARN_XML, string.Empty);
                    XMLQuery.SetAttribute(node, Props.VALIDATION_XML, string.Empty);
                    XMLQuery.SetAttribute(node, Props.MERGE_SEQ, Props.APPENDSEQ);

                    // ERROR_XML gets a value only when the backbone reported a basic error;
                    // otherwise it is not set on the record.
                    bool isError = ectsBack.AnyBasicErrors;
                    if (isError == true)
                    {
                        String error = GetErrorMessage(ectsBack.BasicErrorInfo, seqNumber);
                        XMLQuery.SetAttribute(node, Props.ERROR_XML, error);
                    }

                    XMLQuery.SetAttribute(node, Props.SUBMISSION_DATE, TextOption.ParseTimeStampIntoString(subDate));

                    xmlDoc.DocumentElement.AppendChild(node);
                }//end of if-else

            }//end of for

            // Lookup inserts run once after the loop, so values gathered from several new
            // sequences are written in one pass.
            if (database != null)
                querySEQTable(applyIDs, database);

            // The caller receives the serialized document, not the XmlDocument.
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Writes every collected metadata value into its lookup table through one data-store
        /// object per category, calling InsertRecord once per value and finishing one category
        /// before starting the next.
        /// </summary>
        private void querySEQTable(Dictionary<String, List<String>> applyIDs, IDatabase database)
        {
            // Any exception, from a missing key or from an insert, ends the remaining inserts and
            // is not passed on; values already inserted stay, and GetSequenceList still returns
            // its XML.
            try
            {
                // These keys must match those added in GetSequenceList; a missing key throws
                // KeyNotFoundException, which ends this method without any inserts.
                List<string> activeSubstance = applyIDs["active-ingredient"];
                List<string> excipientIden = applyIDs["excipient-identification"];
                List<string> manuInfo = applyIDs["manufacturer"];
                List<string> indication = applyIDs["drug-indications"];
                List<string> dosage = applyIDs["dosage-form"];
                List<string> prodImp = applyIDs["imported-product"];
                List<string> theList = null;
                DSLckProduct dsLckProd = new DSLckProduct(database);
                DSLckSubstance dsLckSub = new DSLckSubstance(database);
                DSLckExcipient dsLckExcip = new DSLckExcipient(database);
                DSLckIndication dsLckInd = new DSLckIndication(database);
                DSLckDosage dsLckDosag = new DSLckDosage(database);
                DSLckManufacturer dsLckManu = new DSLckManufacturer(database);

                theList = activeSubstance;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckSub.InsertRecord(value1);
                }

                theList = excipientIden;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckExcip.InsertRecord(value1);
                }

                theList = indication;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckInd.InsertRecord(value1);
                }

                theList = dosage;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckDosag.InsertRecord(value1);
                }
                
                theList = prodImp;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckProd.InsertRecord(value1);
                }
                
                theList = manuInfo;
                for (int i = 0; i < theList.Count; i++)
                {
                    String value1 = theList[i];
                    dsLckManu.InsertRecord(value1);
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Maps a basic backbone error to its AppData message followed by the sequence number, then
        /// prefixes BASIC_PARSE_CORRUPT; for example, REG_BACKBONE_NOT_EXISTS with sequence "0003"
        /// yields BASIC_PARSE_CORRUPT + REG_BACKBONE_NOT_EXISTS + "0003".
        /// </summary>
        public static String GetErrorMessage(eCTDBasicErrors error, String sequence)
        {
            // Any error value not matched below keeps this default, which has no sequence number
            // appended.
            String strError = AppData.UNKNOWN_PARSE_ERROR;

            if (error == eCTDBasicErrors.ICH_BACKBONE_NOT_EXISTS)
                strError = AppData.ICH_BACKBONE_NOT_EXISTS + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_INVALIDXML)
                strError = AppData.ICH_BACKBONE_INVALIDXML + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_DTDFAILURES)
                strError = AppData.ICH_BACKBONE_DTDFAILURES + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_NO_M1_LEAF)
                strError = AppData.ICH_BACKBONE_NO_M1_LEAF + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_NOT_EXISTS)
                strError = AppData.REG_BACKBONE_NOT_EXISTS + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_INVALIDXML)
                strError = AppData.REG_BACKBONE_INVALIDXML + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_DTDFAILURES)
                strError = AppData.REG_BACKBONE_DTDFAILURES + sequence;
            else if (error == eCTDBasicErrors.RUNTIME_ERROR_PROCESS_BACKBONE)
                strError = AppData.RUNTIME_ERROR_PROCESS_BACKBONE + sequence;

            return AppData.BASIC_PARSE_CORRUPT + strError;
        }


        /// <summary>
        /// Cleans the memory
        /// </summary>
        public void Dispose()
        {
            // Only references are cleared and nothing is closed; the object should not be used
            // afterwards because query becomes null.
            this.appFolderPath = null;
            _logger = null;
            query = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
