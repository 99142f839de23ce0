/*
 * Maps one verification-run record to an object and wraps the stored procedures that read, create,
 * advance, finish, stop and delete those records, sending every database call through the
 * IDatabase given to the constructor. A run is created with IsCompleted and all outcome counts at
 * zero. Progress updates then rewrite the counts, and a completion or termination call sets
 * IsCompleted to one and stamps EndTS and an hh:mm:ss duration. Loaded rows become new instances
 * that share the same database, and these can be rendered as DATAROW elements of an XML string. A
 * separate path builds the same element shape into a caller-supplied XmlDocument without touching
 * the database, trims it to a maximum length and renumbers Counter.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Sys.SysUser;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Each instance is both a holder for one record's values and the gateway that issues the
    /// procedures. The constructor only stores the database, so the properties keep their defaults
    /// until ParseDataRow fills them on instances made by LoadAllRecords or LoadRecord.
    /// </summary>
    public class DSSeqVerifications
    {
        /// <summary>
        /// Passed on to every instance built by the load methods. ParseDataRow calls its
        /// ToDateTimeObject, so parsing needs it to be set.
        /// </summary>
        private IDatabase _database = null;

        #region Constructor

        /// <summary>
        /// The argument is stored without a null check; a null value only fails later, at the first
        /// database or date-parsing call.
        /// </summary>
        public DSSeqVerifications(IDatabase databaseImpl)
        {
            this._database = databaseImpl;
        }

        #endregion

        #region Object Member

        private string _entryID;
        public string EntryID
        {
            get { return this._entryID; }
            set { this._entryID = value; }
        }

        private string _appID;
        public string AppID
        {
            get { return this._appID; }
            set { this._appID = value; }
        }

        private string _seqNUM;
        public string SeqNUM
        {
            get { return this._seqNUM; }
            set { this._seqNUM = value; }
        }
        
        /// <summary>
        /// Ordinal of a run within one AppID and SeqNUM pair; GetNewSerialNum proposes the stored
        /// maximum plus one, and InsertRecordInLocal renumbers it in the XML.
        /// </summary>
        private int _counter;
        public int Counter
        {
            get { return this._counter; }
            set { this._counter = value; }
        }

        /// <summary>
        /// Nullable because a column may hold no date; the value comes from
        /// _database.ToDateTimeObject in ParseDataRow.
        /// </summary>
        private DateTime? _startTS;
        public DateTime? StartTS
        {
            get { return this._startTS; }
            set { this._startTS = value; }
        }

        /// <summary>
        /// Sent as null by InsertRecord and set only by UpdateRecordCompletion or
        /// UpdateRecordTerminated.
        /// </summary>
        private DateTime? _endTS;
        public DateTime? EndTS
        {
            get { return this._endTS; }
            set { this._endTS = value; }
        }

        /// <summary>
        /// Stored as text: empty on insert, then "hh:mm:ss" built from the hours, minutes and
        /// seconds components of the elapsed span.
        /// </summary>
        private string _timeTaken;
        public string TimeTaken
        {
            get { return this._timeTaken; }
            set { this._timeTaken = value; }
        }

        private string _statusText;
        public string StatusText
        {
            get { return this._statusText; }
            set { this._statusText = value; }
        }

        private string _notes;
        public string Notes
        {
            get { return this._notes; }
            set { this._notes = value; }
        }

        /// <summary>
        /// Both UpdateRecordCompletion and UpdateRecordTerminated send one here, so this flag alone
        /// does not tell a finished run from a terminated one.
        /// </summary>
        private bool _isCompleted;
        public bool IsCompleted
        {
            get { return this._isCompleted; }
            set { this._isCompleted = value; }
        }

        /// <summary>
        /// Read from the row by ParseDataRow, but none of this class's insert or update calls sends
        /// a value for it.
        /// </summary>
        private bool _isCancelled;
        public bool IsCancelled
        {
            get { return this._isCancelled; }
            set { this._isCancelled = value; }
        }

        private string _profileVersion;
        public string ProfileVersion
        {
            get { return this._profileVersion; }
            set { this._profileVersion = value; }
        }

        private string _moduleInfo;
        public string ModuleInfo
        {
            get { return this._moduleInfo; }
            set { this._moduleInfo = value; }
        }

        private string _criteriaInfo;
        public string CriteriaInfo
        {
            get { return this._criteriaInfo; }
            set { this._criteriaInfo = value; }
        }

        /// <summary>
        /// Written only by InsertRecord; none of the update calls sends it.
        /// </summary>
        private int _countTotalCriteria;
        public int CountTotalCriteria
        {
            get { return this._countTotalCriteria; }
            set { this._countTotalCriteria = value; }
        }

        /// <summary>
        /// Finished, skipped, passed and failed counts start at zero on insert and are replaced as
        /// a whole by each progress, completion or termination call.
        /// </summary>
        private int _countFinishedCriteria;
        public int CountFinishedCriteria
        {
            get { return this._countFinishedCriteria; }
            set { this._countFinishedCriteria = value; }
        }

        private int _countSkippedCriteria;
        public int CountSkippedCriteria
        {
            get { return this._countSkippedCriteria; }
            set { this._countSkippedCriteria = value; }
        }

        private int _countPassedCriteria;
        public int CountPassedCriteria
        {
            get { return this._countPassedCriteria; }
            set { this._countPassedCriteria = value; }
        }

        private int _countFailedCriteria;
        public int CountFailedCriteria
        {
            get { return this._countFailedCriteria; }
            set { this._countFailedCriteria = value; }
        }

        private string _createdBy;
        public string CreatedBy
        {
            get { return this._createdBy; }
            set { this._createdBy = value; }
        }

        private DateTime? _createdTS;
        public DateTime? CreatedTS
        {
            get { return this._createdTS; }
            set { this._createdTS = value; }
        }

        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return this._modifiedBy; }
            set { this._modifiedBy = value; }
        }

        private DateTime? _modifiedTS;
        public DateTime? ModifiedTS
        {
            get { return this._modifiedTS; }
            set { this._modifiedTS = value; }
        }

        #endregion

        #region Select Record

        /// <summary>
        /// Returns an empty list, never null, when the procedure yields no table or no rows. Each
        /// row becomes a new instance sharing this._database, in the order the table returns them.
        /// </summary>
        public List<DSSeqVerifications> LoadAllRecords(string appID, string seqNUM)
        {
            List<DSSeqVerifications> list = new List<DSSeqVerifications>();
            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@AppID", appID));
            pars.Add(new DatabaseParameter("@SeqNUM", seqNUM));

            string sqlCommand = "SPU_Sys_SEQVERIF_SelectByAppGroupSeqSet";
            DataTable dt = this._database.GetTableData(sqlCommand, pars);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    DSSeqVerifications dbRow = new DSSeqVerifications(this._database);
                    dbRow.ParseDataRow(row);
                    list.Add(dbRow);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null when no row matches entryID; otherwise a new instance filled by
        /// ParseDataRow.
        /// </summary>
        public DSSeqVerifications LoadRecord(string entryID)
        {
            DSSeqVerifications dbRow = null;
            List<DatabaseParameter> pars = new List<DatabaseParameter>();

            string sqlCommand = "SPU_Sys_SEQVERIF_SelectEntry";
            pars.Add(new DatabaseParameter("@EntryID", entryID));
            
            DataRow row = this._database.GetTableDataRecord(sqlCommand, pars);
            if (row != null)
            {
                dbRow = new DSSeqVerifications(this._database);
                dbRow.ParseDataRow(row);
            }
            return dbRow;
        }

        #endregion

        #region Insert Record

        /// <summary>
        /// Creates the run record and returns whatever ExecuteWithTransaction reports. A single
        /// dtNow supplies StartTS, CreatedTS and ModifiedTS, so the three are equal on a new
        /// record, and createdUser fills both CreatedBy and ModifiedBy.
        /// </summary>
        public int InsertRecord(string entryID, string appID, string seqNUM, int counter, string statusText, string notes, string profileVersion, string moduleInfo, string criteriaInfo, int totalCrtCount, string createdUser)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            string sqlCommand = "SPU_Sys_SEQVERIF_Create";
            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@EntryID", entryID));
            pars.Add(new DatabaseParameter("@AppID", appID));
            pars.Add(new DatabaseParameter("@SeqNUM", seqNUM));
            // Integer values are passed as text here and throughout the class, for example counter
            // 3 becomes "3".
            pars.Add(new DatabaseParameter("@Counter", counter.ToString()));
            pars.Add(new DatabaseParameter("@StartTS", dtNow, DatabaseParamType.Time));
            // EndTS stays empty until a completion or termination call, and TimeTaken stays an
            // empty string until then as well.
            pars.Add(new DatabaseParameter("@EndTS", null));
            pars.Add(new DatabaseParameter("@TimeTaken", string.Empty));
            pars.Add(new DatabaseParameter("@StatusText", statusText));
            // A new run starts not completed and with zero finished, skipped, passed and failed
            // counts. Only the total comes from the caller.
            pars.Add(new DatabaseParameter("@IsCompleted", TextData.Zero));
            pars.Add(new DatabaseParameter("@Notes", notes));
            pars.Add(new DatabaseParameter("@ProfileVersion", profileVersion));
            pars.Add(new DatabaseParameter("@ModuleInfo", moduleInfo));
            pars.Add(new DatabaseParameter("@CriteriaInfo", criteriaInfo));
            pars.Add(new DatabaseParameter("@CountTotalCriteria", totalCrtCount.ToString()));
            pars.Add(new DatabaseParameter("@CountFinishedCriteria", TextData.Zero));
            pars.Add(new DatabaseParameter("@CountSkippedCriteria", TextData.Zero));
            pars.Add(new DatabaseParameter("@CountPassedCriteria", TextData.Zero));
            pars.Add(new DatabaseParameter("@CountFailedCriteria", TextData.Zero));
            pars.Add(new DatabaseParameter("@CreatedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@CreatedBy", createdUser));
            pars.Add(new DatabaseParameter("@ModifiedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@ModifiedBy", createdUser));
            // IsDeleted starts at zero; StopRecord sets it to one, and IsActiveProcessExists only
            // counts rows where it is zero.
            pars.Add(new DatabaseParameter("@IsDeleted", TextData.Zero));

            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        #endregion

        #region Update Record                

        /// <summary>
        /// Overwrites the status and the four outcome counts of a running record and stamps
        /// ModifiedTS and ModifiedBy. It leaves IsCompleted, EndTS and TimeTaken untouched.
        /// Parameters are matched by name, so their order in the list differs from the other calls
        /// without effect.
        /// </summary>
        public int UpdateRecordProgress(string entryID, string statusText, int countCompleted, int countSkipped, int countPass, int countFail, string modifiedUser)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            string sqlCommand = "SPU_Sys_SEQVERIF_UpdateProgress";
            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@StatusText", statusText));
            pars.Add(new DatabaseParameter("@CountFinishedCriteria", countCompleted.ToString()));
            pars.Add(new DatabaseParameter("@ModifiedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@ModifiedBy", modifiedUser));
            pars.Add(new DatabaseParameter("@CountSkippedCriteria", countSkipped.ToString()));
            pars.Add(new DatabaseParameter("@CountPassedCriteria", countPass.ToString()));
            pars.Add(new DatabaseParameter("@CountFailedCriteria", countFail.ToString()));
            pars.Add(new DatabaseParameter("@EntryID", entryID));
            
            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        /// <summary>
        /// Closes a run: IsCompleted becomes one, EndTS and ModifiedTS get the same UTC instant,
        /// and the counts are written as passed. The duration is measured against dtStart, which
        /// needs to be a UTC value, because dtNow is UTC. A local dtStart would shift the result by
        /// the zone offset.
        /// </summary>
        public int UpdateRecordCompletion(string entryID, string statusText, int totalCrtCount, int countCompleted, int countSkipped, int countPass, int countFail, string modifiedUser, DateTime dtStart)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            TimeSpan timeTaken = dtNow - dtStart;            
            // Only the hours, minutes and seconds components are used. Example: a start at
            // 10:00:00 and an end at 11:05:09 gives "01:05:09", but a 26-hour run gives "02:00:00"
            // because whole days are dropped. A dtStart later than now yields negative parts such
            // as "-01".
            string strTimeTaken = timeTaken.Hours.ToString("00") + ":" + timeTaken.Minutes.ToString("00") + ":" + timeTaken.Seconds.ToString("00");

            string sqlCommand = "SPU_Sys_SEQVERIF_UpdateComplete";
            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@IsCompleted", TextData.One));
            pars.Add(new DatabaseParameter("@StatusText", statusText));
            pars.Add(new DatabaseParameter("@CountFinishedCriteria", countCompleted.ToString()));
            pars.Add(new DatabaseParameter("@EndTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@TimeTaken", strTimeTaken));
            pars.Add(new DatabaseParameter("@ModifiedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@ModifiedBy", modifiedUser));
            pars.Add(new DatabaseParameter("@CountSkippedCriteria", countSkipped.ToString()));
            pars.Add(new DatabaseParameter("@CountPassedCriteria", countPass.ToString()));
            pars.Add(new DatabaseParameter("@CountFailedCriteria", countFail.ToString()));
            pars.Add(new DatabaseParameter("@EntryID", entryID));
            
            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        /// <summary>
        /// Same shape as UpdateRecordCompletion, including IsCompleted one and the same hh:mm:ss
        /// duration rule, but it calls the termination procedure and takes no total count.
        /// </summary>
        public int UpdateRecordTerminated(string entryID, string statusText, int countCompleted, int countSkipped, int countPass, int countFail, string modifiedUser, DateTime dtStart)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            TimeSpan timeTaken = dtNow - dtStart;            
            string strTimeTaken = timeTaken.Hours.ToString("00") + ":" + timeTaken.Minutes.ToString("00") + ":" + timeTaken.Seconds.ToString("00");

            string sqlCommand = "SPU_Sys_SEQVERIF_UpdateTerminated";
            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@IsCompleted", TextData.One));
            pars.Add(new DatabaseParameter("@StatusText", statusText));
            pars.Add(new DatabaseParameter("@EndTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@TimeTaken", strTimeTaken));
            pars.Add(new DatabaseParameter("@ModifiedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@ModifiedBy", modifiedUser));
            pars.Add(new DatabaseParameter("@CountFinishedCriteria", countCompleted.ToString()));
            pars.Add(new DatabaseParameter("@CountSkippedCriteria", countSkipped.ToString()));
            pars.Add(new DatabaseParameter("@CountPassedCriteria", countPass.ToString()));
            pars.Add(new DatabaseParameter("@CountFailedCriteria", countFail.ToString()));
            pars.Add(new DatabaseParameter("@EntryID", entryID));
            
            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        #endregion

        #region Delete Record

        /// <summary>
        /// Calls the delete procedure for the record with this EntryID and returns the
        /// ExecuteWithTransaction result.
        /// </summary>
        public int DeleteRecord(string entryID)
        {
            string sqlCommand = "SPU_Sys_SEQVERIF_DeleteRecord";

            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@EntryID", entryID));            

            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        /// <summary>
        /// Marks the record with IsDeleted one and stamps ModifiedTS, but not ModifiedBy. After
        /// this, IsActiveProcessExists no longer counts the record, because it filters on IsDeleted
        /// zero.
        /// </summary>
        public int StopRecord(string entryID)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            string sqlCommand = "SPU_Sys_SEQVERIF_UpdateStopRecord";

            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@IsDeleted", TextData.One));
            pars.Add(new DatabaseParameter("@ModifiedTS", dtNow, DatabaseParamType.Time));
            pars.Add(new DatabaseParameter("@EntryID", entryID));

            int result = this._database.ExecuteWithTransaction(sqlCommand, pars);
            return result;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Fills every property from one row. Each column named here must exist in the row, or the
        /// DataRow indexer throws. A database null comes back as DBNull.Value rather than null, and
        /// its ToString() is an empty string, so both null forms reach the converters as "".
        /// </summary>
        private void ParseDataRow(DataRow row)
        {
            this.EntryID = (row[DataField.EntryID] == null ? string.Empty : row[DataField.EntryID].ToString());
            this.AppID = (row[DataField.AppID] == null ? string.Empty : row[DataField.AppID].ToString());
            this.SeqNUM = (row["SeqNUM"] == null ? string.Empty : row["SeqNUM"].ToString());
            // Integer columns go through TextOption.GetIntFromText, and date columns through
            // _database.ToDateTimeObject, which is why an instance needs its database before
            // parsing.
            this.Counter = TextOption.GetIntFromText(row["Counter"] == null ? string.Empty : row["Counter"].ToString());
            this.StartTS = _database.ToDateTimeObject(row["StartTS"] == null ? string.Empty : row["StartTS"].ToString());
            this.EndTS = _database.ToDateTimeObject(row["EndTS"] == null ? string.Empty : row["EndTS"].ToString());
            this.TimeTaken = (row["TimeTaken"] == null ? string.Empty : row["TimeTaken"].ToString());
            this.StatusText = (row["StatusText"] == null ? string.Empty : row["StatusText"].ToString());
            this.Notes = (row["Notes"] == null ? string.Empty : row["Notes"].ToString());
            // The flag columns are read as text and turned into bools by
            // TextOption.GetBoolFromString.
            this.IsCompleted = TextOption.GetBoolFromString(row["IsCompleted"] == null ? string.Empty : row["IsCompleted"].ToString());
            this.IsCancelled = TextOption.GetBoolFromString(row["IsCancelled"] == null ? string.Empty : row["IsCancelled"].ToString());
            this.ProfileVersion = (row["ProfileVersion"] == null ? string.Empty : row["ProfileVersion"].ToString());
            this.ModuleInfo = (row["ModuleInfo"] == null ? string.Empty : row["ModuleInfo"].ToString());
            this.CriteriaInfo = (row["CriteriaInfo"] == null ? string.Empty : row["CriteriaInfo"].ToString());
            this.CountTotalCriteria = TextOption.GetIntFromText(row["CountTotalCriteria"] == null ? string.Empty : row["CountTotalCriteria"].ToString());
            this.CountFinishedCriteria = TextOption.GetIntFromText(row["CountFinishedCriteria"] == null ? string.Empty : row["CountFinishedCriteria"].ToString());
            this.CountSkippedCriteria = TextOption.GetIntFromText(row["CountSkippedCriteria"] == null ? string.Empty : row["CountSkippedCriteria"].ToString());
            this.CountFailedCriteria = TextOption.GetIntFromText(row["CountFailedCriteria"] == null ? string.Empty : row["CountFailedCriteria"].ToString());
            this.CountPassedCriteria = TextOption.GetIntFromText(row["CountPassedCriteria"] == null ? string.Empty : row["CountPassedCriteria"].ToString());
            this.CreatedBy = (row[DataField.CreatedBy] == null ? string.Empty : row[DataField.CreatedBy].ToString());
            this.ModifiedBy = (row[DataField.ModifiedBy] == null ? string.Empty : row[DataField.ModifiedBy].ToString());
            this.CreatedTS = _database.ToDateTimeObject(row[DataField.CreatedTS] == null ? string.Empty : row[DataField.CreatedTS].ToString());
            this.ModifiedTS = _database.ToDateTimeObject(row[DataField.ModifiedTS] == null ? string.Empty : row[DataField.ModifiedTS].ToString());
        }

        #endregion

        #region XML Method

        /// <summary>
        /// Loads the records for appID and seqNUM and appends one DATAROW element per record to the
        /// document from XMLQuery.GetInitXmlDoc, then returns the serialised XML. With no records
        /// it returns just that initial document.
        /// </summary>
        public string GetAllDataXML(string appID, string seqNUM)
        {
            List<DSSeqVerifications> list = this.LoadAllRecords(appID, seqNUM);
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < list.Count; i++)
            {
                DSSeqVerifications row = list[i];
                XmlNode nodeMain = xmlDoc.CreateElement("DATAROW");
                // TableMode zero marks rows built from database records; InsertRecordInLocal
                // writes one instead.
                XMLQuery.SetAttribute(nodeMain, DataField.TableMode, TextData.Zero);                
                XMLQuery.SetAttribute(nodeMain, DataField.EntryID, row.EntryID);
                XMLQuery.SetAttribute(nodeMain, DataField.AppID, row.AppID);
                XMLQuery.SetAttribute(nodeMain, "SeqNUM", row.SeqNUM);
                XMLQuery.SetAttribute(nodeMain, "Counter", row.Counter.ToString());
                XMLQuery.SetAttribute(nodeMain, "StartTS", TextOption.ParseTimeStampIntoString(row.StartTS));
                XMLQuery.SetAttribute(nodeMain, "EndTS", TextOption.ParseTimeStampIntoString(row.EndTS));
                XMLQuery.SetAttribute(nodeMain, "TimeTaken", row.TimeTaken);
                XMLQuery.SetAttribute(nodeMain, "StatusText", row.StatusText);
                XMLQuery.SetAttribute(nodeMain, "Notes", row.Notes);
                // bool.ToString() writes "True" or "False" here, while InsertRecordInLocal writes
                // TextData.Zero for the same attributes.
                XMLQuery.SetAttribute(nodeMain, "IsCompleted", row.IsCompleted.ToString());
                XMLQuery.SetAttribute(nodeMain, "IsCancelled", row.IsCancelled.ToString());
                XMLQuery.SetAttribute(nodeMain, "ProfileVersion", row.ProfileVersion);
                XMLQuery.SetAttribute(nodeMain, "CriteriaInfo", row.CriteriaInfo);
                XMLQuery.SetAttribute(nodeMain, "ModuleInfo", row.ModuleInfo);
                XMLQuery.SetAttribute(nodeMain, "CountTotalCriteria", row.CountTotalCriteria.ToString());
                XMLQuery.SetAttribute(nodeMain, "CountFinishedCriteria", row.CountFinishedCriteria.ToString());
                XMLQuery.SetAttribute(nodeMain, "CountSkippedCriteria", row.CountSkippedCriteria.ToString());
                XMLQuery.SetAttribute(nodeMain, "CountPassedCriteria", row.CountPassedCriteria.ToString());
                XMLQuery.SetAttribute(nodeMain, "CountFailedCriteria", row.CountFailedCriteria.ToString());
                XMLQuery.SetAttribute(nodeMain, DataField.CreatedBy, row.CreatedBy);
                XMLQuery.SetAttribute(nodeMain, DataField.ModifiedBy, row.ModifiedBy);
                // Of the stored timestamps, only StartTS, EndTS and ModifiedTS are emitted; no
                // CreatedTS attribute is written here.
                XMLQuery.SetAttribute(nodeMain, DataField.ModifiedTS, TextOption.ParseTimeStampIntoString(row.ModifiedTS));

                xmlDoc.DocumentElement.AppendChild(nodeMain);
            }
            string xmlData = xmlDoc.OuterXml;
            return xmlData;
        }

        /// <summary>
        /// Builds the same single DATAROW shape as GetAllDataXML for a given instance and uses none
        /// of this instance's own fields. A null row throws on the first property access.
        /// </summary>
        public string GetOneRecordDataXML(DSSeqVerifications row)
        {
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            XmlNode nodeMain = xmlDoc.CreateElement("DATAROW");
            XMLQuery.SetAttribute(nodeMain, DataField.TableMode, TextData.Zero);                
            XMLQuery.SetAttribute(nodeMain, DataField.EntryID, row.EntryID);
            XMLQuery.SetAttribute(nodeMain, DataField.AppID, row.AppID);
            XMLQuery.SetAttribute(nodeMain, "SeqNUM", row.SeqNUM);
            XMLQuery.SetAttribute(nodeMain, "Counter", row.Counter.ToString());
            XMLQuery.SetAttribute(nodeMain, "StartTS", TextOption.ParseTimeStampIntoString(row.StartTS));
            XMLQuery.SetAttribute(nodeMain, "EndTS", TextOption.ParseTimeStampIntoString(row.EndTS));
            XMLQuery.SetAttribute(nodeMain, "TimeTaken", row.TimeTaken);
            XMLQuery.SetAttribute(nodeMain, "StatusText", row.StatusText);
            XMLQuery.SetAttribute(nodeMain, "Notes", row.Notes);
            XMLQuery.SetAttribute(nodeMain, "IsCompleted", row.IsCompleted.ToString());
            XMLQuery.SetAttribute(nodeMain, "IsCancelled", row.IsCancelled.ToString());
            XMLQuery.SetAttribute(nodeMain, "ProfileVersion", row.ProfileVersion);
            XMLQuery.SetAttribute(nodeMain, "CriteriaInfo", row.CriteriaInfo);
            XMLQuery.SetAttribute(nodeMain, "ModuleInfo", row.ModuleInfo);
            XMLQuery.SetAttribute(nodeMain, "CountTotalCriteria", row.CountTotalCriteria.ToString());
            XMLQuery.SetAttribute(nodeMain, "CountFinishedCriteria", row.CountFinishedCriteria.ToString());
            XMLQuery.SetAttribute(nodeMain, "CountSkippedCriteria", row.CountSkippedCriteria.ToString());
            XMLQuery.SetAttribute(nodeMain, "CountPassedCriteria", row.CountPassedCriteria.ToString());
            XMLQuery.SetAttribute(nodeMain, "CountFailedCriteria", row.CountFailedCriteria.ToString());
            XMLQuery.SetAttribute(nodeMain, DataField.CreatedBy, row.CreatedBy);
            XMLQuery.SetAttribute(nodeMain, DataField.ModifiedBy, row.ModifiedBy);
            XMLQuery.SetAttribute(nodeMain, DataField.ModifiedTS, TextOption.ParseTimeStampIntoString(row.ModifiedTS));

            xmlDoc.DocumentElement.AppendChild(nodeMain);
            string xmlData = xmlDoc.OuterXml;
            return xmlData;
        }

        /// <summary>
        /// Adds a new run as a DATAROW element to the caller's document without any database call.
        /// It then keeps at most GlobalConstants.MAX_VALIDATION_HISTORY_COUNT children and rewrites
        /// every Counter, which overrides the counter argument. The document must already have a
        /// DocumentElement.
        /// </summary>
        public void InsertRecordInLocal(XmlDocument doc, XmlNode firstChild, string entryID, string appID, string seqNUM, int counter, string statusText, string notes, string profileVersion, string moduleInfo, string criteriaInfo, int totalCrtCount, string createdUser)
        {
            // One UTC instant fills StartTS, CreatedTS and ModifiedTS, the same as InsertRecord
            // does for the database.
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            XmlNode nodeMain = doc.CreateElement("DATAROW");
            // TableMode one marks this element as created locally, unlike the zero written for
            // rows read from the database.
            XMLQuery.SetAttribute(nodeMain, DataField.TableMode, TextData.One);
            XMLQuery.SetAttribute(nodeMain, DataField.EntryID, entryID);
            XMLQuery.SetAttribute(nodeMain, DataField.AppID, appID);
            XMLQuery.SetAttribute(nodeMain, "SeqNUM", seqNUM);
            XMLQuery.SetAttribute(nodeMain, "Counter", counter.ToString());
            XMLQuery.SetAttribute(nodeMain, "StartTS", TextOption.ParseTimeStampIntoString(dtNow));
            XMLQuery.SetAttribute(nodeMain, "EndTS", string.Empty);
            XMLQuery.SetAttribute(nodeMain, "TimeTaken", string.Empty);
            XMLQuery.SetAttribute(nodeMain, "StatusText", statusText);
            XMLQuery.SetAttribute(nodeMain, "Notes", notes);
            XMLQuery.SetAttribute(nodeMain, "IsCompleted", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, "IsCancelled", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, "ProfileVersion", profileVersion);
            XMLQuery.SetAttribute(nodeMain, "CriteriaInfo", criteriaInfo);
            XMLQuery.SetAttribute(nodeMain, "ModuleInfo", moduleInfo);
            XMLQuery.SetAttribute(nodeMain, "CountTotalCriteria", totalCrtCount.ToString());
            XMLQuery.SetAttribute(nodeMain, "CountFinishedCriteria", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, "CountSkippedCriteria", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, "CountPassedCriteria", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, "CountFailedCriteria", TextData.Zero);
            XMLQuery.SetAttribute(nodeMain, DataField.CreatedBy, createdUser);
            XMLQuery.SetAttribute(nodeMain, DataField.CreatedTS, TextOption.ParseTimeStampIntoString(dtNow));
            XMLQuery.SetAttribute(nodeMain, DataField.ModifiedBy, createdUser);
            XMLQuery.SetAttribute(nodeMain, DataField.ModifiedTS, TextOption.ParseTimeStampIntoString(dtNow));

            // The newest node goes first. firstChild has to be a child of the DocumentElement
            // (normally its current first child), or InsertBefore throws. When it is null the node
            // is appended, which is the first position in an empty document.
            if (firstChild == null)
            {
                doc.DocumentElement.AppendChild(nodeMain);
            }
            else
            {
                doc.DocumentElement.InsertBefore(nodeMain, firstChild);
            }

            
            int iMaxSaveCount = GlobalConstants.MAX_VALIDATION_HISTORY_COUNT;
            // Trimming keeps the first iMaxSaveCount children, which are the newest because new
            // nodes are put in front. Example: with a maximum of 10 and 12 children, the nodes at
            // index 10 and 11 are removed.
            if (doc.DocumentElement.ChildNodes.Count > iMaxSaveCount)
            {                
                // Nodes are gathered before any removal, because removing while indexing
                // ChildNodes would shift later positions and skip nodes.
                List<XmlNode> nodelist = new List<XmlNode>();
                               
                for (int i = iMaxSaveCount; i < doc.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode tempnode = doc.DocumentElement.ChildNodes[i];
                    nodelist.Add(tempnode);
                }
                for (int i = 0; i < nodelist.Count; i++)
                {
                    XmlNode tempnode = nodelist[i];
                    doc.DocumentElement.RemoveChild(tempnode);
                }
                
            }

            // Renumbers from the end, so the oldest (last) child gets 1 and the newest (first)
            // gets the child count. Example: three children at index 2, 1 and 0 receive 1, 2 and
            // 3. ChildNodes counts every child node, not only DATAROW elements.
            int counter2 = 1;
            for (int i = doc.DocumentElement.ChildNodes.Count - 1; i >= 0; --i)
            {
                XmlNode tempnode = doc.DocumentElement.ChildNodes[i];                
                XMLQuery.SetAttribute(tempnode, "Counter", counter2.ToString());
                counter2++;
            }
        }

        #endregion

        #region LoadRecord Method

        /// <summary>
        /// Proposes the next Counter for an AppID and SeqNUM pair as the stored maximum plus one.
        /// Example: a result of "7" gives 8. When the procedure returns null, 1 is used.
        /// </summary>
        public int GetNewSerialNum(string appID, string seqNUM) 
        {
            int iResult = 1;

            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@AppID", appID));
            pars.Add(new DatabaseParameter("@SeqNUM", seqNUM));

            string sqlCommand = "SPU_Sys_SEQVERIF_SelectMaxCounter";
            string strResult = this._database.GetTableDataColumn(sqlCommand, pars);
            if (strResult != null)
            {
                iResult = TextOption.GetIntFromText(strResult) + 1;
            }
            return iResult;
        }

        /// <summary>
        /// Counts records for the pair that have IsCompleted zero and IsDeleted zero. It returns
        /// true only when that count parses to more than zero, and false when the result is null or
        /// zero.
        /// </summary>
        public bool IsActiveProcessExists(string appID, string seqNUM)
        {
            bool bResult = false;

            List<DatabaseParameter> pars = new List<DatabaseParameter>();
            pars.Add(new DatabaseParameter("@AppID", appID));
            pars.Add(new DatabaseParameter("@SeqNUM", seqNUM));
            pars.Add(new DatabaseParameter("@IsCompleted", TextData.Zero));
            pars.Add(new DatabaseParameter("@IsDeleted", TextData.Zero));
            
            string sqlCommand = "SPU_Sys_SEQVERIF_SelectActiveCheck";
            string strResult = this._database.GetTableDataColumn(sqlCommand, pars);
            if (strResult != null)
            {
                int iCheckCount = TextOption.GetIntFromText(strResult);
                if (iCheckCount > 0)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        #endregion

    }
}
