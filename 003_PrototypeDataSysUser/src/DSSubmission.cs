/*
 * Reads and writes submission records through stored procedures, with each instance holding one
 * record's values and also acting as the gateway for loading and changing records. An IDatabase
 * passed to the constructor is used for every call. The load methods build a new instance per
 * returned row on that same database and fill it through ReadFromRow. Insert, update and delete
 * pass flat parameter lists and return whatever database.Execute returns. The two XML methods load
 * every record for an application and write selected fields as attributes of one row element per
 * record.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;

namespace Prototype.Data.SysUser
{
    /// <summary>
    ///             Data handle for Table ST_SUBMISSION
    /// </summary>
    public class DSSubmission
    {
        /* PROPERTIES */
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String seqId;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String appId;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String seqNum;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String ichDtd;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String regDtd;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String stfDtd;

        /// <summary>
        /// The three flags are plain booleans here but travel to and from the database as strings,
        /// through TextOption.GetStringFromBool on write and TextOption.GetBoolFromString in
        /// ReadFromRow.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.Boolean isLegacy;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.Boolean isWritable;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.Boolean isLocked;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String status;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String ichMd5;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String regMd5;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String regApplicant;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String regAppNumber;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String lckModules;

        /// <summary>
        /// Nullable because ReadFromRow fills it from database.ToDateTimeObject, which yields a
        /// DateTime? from the column text.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.DateTime? subDate;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.Int32 serialNum;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String createdBy;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.DateTime? createdTs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.String modifiedBy;

        [global::System.Diagnostics.DebuggerBrowsable(
          global::System.Diagnostics.DebuggerBrowsableState.Never)]private global::System.DateTime? modifiedTs;

        
        /* Constructor */
        public DSSubmission(IDatabase databaseImpl)
        {
            // The field initializer to null runs before this body, so the supplied database is
            // what every later call uses. Instances produced by the load methods receive this same
            // reference.
            database = databaseImpl;
        }

        /* GLOBAL DECLARE */
        private IDatabase database = null;

        /* Public Properties */
        public String SeqID { get { return seqId; } set { seqId = value; } }
        public String AppID { get { return appId; } set { appId = value; } }
        public String SeqNum { get { return seqNum; } set { seqNum = value; } }
        public String IchDTD { get { return ichDtd; } set { ichDtd = value; } }
        public String RegDTD { get { return regDtd; } set { regDtd = value; } }
        public String StfDTD { get { return stfDtd; } set { stfDtd = value; } }
        public Boolean IsLegacy { get { return isLegacy; } set { isLegacy = value; } }
        public Boolean IsWritable { get { return isWritable; } set { isWritable = value; } }
        public Boolean IsLocked { get { return isLocked; } set { isLocked = value; } }
        public String Status { get { return status; } set { status = value; } }
        public String IchMD5 { get { return ichMd5; } set { ichMd5 = value; } }
        public String RegMD5 { get { return regMd5; } set { regMd5 = value; } }
        public String RegApplicant { get { return regApplicant; } set { regApplicant = value; } }
        public String RegAppNumber { get { return regAppNumber; } set { regAppNumber = value; } }
        public String LckModules { get { return lckModules; } set { lckModules = value; } }
        public DateTime? SubDate { get { return subDate; } set { subDate = value; } }
        public Int32 SerialNum { get { return serialNum; } set { serialNum = value; } }
        public String CreatedBy { get { return createdBy; } set { createdBy = value; } }
        public DateTime? CreatedTS { get { return createdTs; } set { createdTs = value; } }
        public String ModifiedBy { get { return modifiedBy; } set { modifiedBy = value; } }
        public DateTime? ModifiedTS { get { return modifiedTs; } set { modifiedTs = value; } }

        /* DB R/W */
        /* L */
        public List<DSSubmission> LoadAllRecords(String appID)
        {
            // The list is created up front, so callers always get a list, empty when nothing
            // matches.
            List<DSSubmission> result = new List<DSSubmission>();
            List<DatabaseParameter> p = new List<DatabaseParameter>();

            string spcmd = "st_sp_data_submission_selall";
            p.Add(new DatabaseParameter("@z3app_id", appID));

            // A null table is treated the same as no rows.
            DataTable rdt = database.GetTableData(spcmd, p);
            if (rdt != null)
            {
                for (int i = 0; i < rdt.Rows.Count; i++)
                {
                    DataRow rdr = rdt.Rows[i];
                    // Each row gets its own instance sharing this object's database, so the
                    // returned items can run further queries themselves.
                    DSSubmission item = new DSSubmission(database);
                    item.ReadFromRow(rdr);
                    result.Add(item);
                }
            }
            return result;
        }

        /* L */
        public DSSubmission LoadAllRecord(String appID, string seqNUM)
        {
            // Stays null when the procedure yields no row, so callers must check for null.
            DSSubmission result = null;
            List<DatabaseParameter> p = new List<DatabaseParameter>();

            string spcmd = "st_sp_data_submission_selone";
            p.Add(new DatabaseParameter("@z3app_id", appID));
            p.Add(new DatabaseParameter("@z2seq_num", seqNUM));

            // Only the single row returned by GetTableDataRecord is read; the record is chosen by
            // application id plus sequence number.
            DataRow rdr = database.GetTableDataRecord(spcmd, p);
            if (rdr != null)
            {
                DSSubmission item = new DSSubmission(database);
                item.ReadFromRow(rdr);
                result = item;
            }
            return result;
        }

        /* L */
        public DSSubmission LoadRecord(String seqID)
        {
            // Returns null when no row matches the given sequence id.
            DSSubmission result = null;
            List<DatabaseParameter> p = new List<DatabaseParameter>();

            string spcmd = "st_sp_data_submission_sel";
            p.Add(new DatabaseParameter("@z3seq_id", seqID));

            DataRow rdr = database.GetTableDataRecord(spcmd, p);
            if (rdr != null)
            {
                DSSubmission item = new DSSubmission(database);
                item.ReadFromRow(rdr);
                result = item;
            }
            return result;
        }

        /* L */
        public int GetMaxIndex(String appID)
        {
            var p = new List<DatabaseParameter>();
            var spcmd = "st_sp_data_submission_getmxn";
            p.Add(new DatabaseParameter("@z3app_id", appID));
            // The procedure's single column value comes back as text and is converted with
            // TextOption.GetIntFromText.
            string fld = database.GetTableDataColumn(spcmd, p);
            int ind = TextOption.GetIntFromText(fld);
            
            return ind;
        }

        /* I */
        public int InsertRecord(
          string seqID, string appID, string seqNUM, string ichDTD, string regDTD, string stfDTD, 
          bool isLegacy, bool isWritable, bool isLocked, string status, string ichMd5, string regMD5,
          string lckModules, int serialNum, DateTime? subDate, 
          string regApplicant, string regAppNumber, string createdUser)
        {
          // Taken once in UTC so the created and modified timestamps of a new record are
          // identical.
          DateTime dt = System.DateTime.Now.ToUniversalTime();

          // When no submission date is given, a fixed date is sent instead, so the date parameter
          // never carries null.
          if (!subDate.HasValue)
            subDate = new DateTime(2000, 3, 3);

            string cmd = "st_sp_data_submission_ins";
            List<DatabaseParameter> p = new List<DatabaseParameter>();
            p.Add(new DatabaseParameter("@z3seq_id", seqID));
            p.Add(new DatabaseParameter("@z3app_id", appID));
            p.Add(new DatabaseParameter("@z2seq_num", seqNUM));
            p.Add(new DatabaseParameter("@z3ich_dtd", ichDTD));
            p.Add(new DatabaseParameter("@z3reg_dtd", regDTD));
            p.Add(new DatabaseParameter("@z3stf_dtd", stfDTD));
            // Booleans go out as strings; ReadFromRow parses them back with
            // TextOption.GetBoolFromString, so the two conversions must stay in step.
            p.Add(new DatabaseParameter("@z1isslgcy", TextOption.GetStringFromBool(isLegacy)));
            p.Add(new DatabaseParameter("@z1is_wrbl", TextOption.GetStringFromBool(isWritable)));
            p.Add(new DatabaseParameter("@z1is_lock", TextOption.GetStringFromBool(isLocked)));
            p.Add(new DatabaseParameter("@z1statxxx", status));
            p.Add(new DatabaseParameter("@z3mdvich0", ichMd5));
            p.Add(new DatabaseParameter("@z3mdvreg0", regMD5));
            p.Add(new DatabaseParameter("@z5lckmods", lckModules));
            // The serial number is sent as text and read back with TextOption.GetIntFromText.
            p.Add(new DatabaseParameter("@z2serlnum", serialNum.ToString()));
            // The date parameters name their type explicitly through DatabaseParamType.DateTime,
            // unlike the text parameters above.
            p.Add(new DatabaseParameter("@z2sub_dat", subDate, DatabaseParamType.DateTime));            
            p.Add(new DatabaseParameter("@z5reg_appt", regApplicant));
            p.Add(new DatabaseParameter("@z5reg_appn", regAppNumber));
            p.Add(new DatabaseParameter("@crt__dts0", dt, DatabaseParamType.DateTime));
            p.Add(new DatabaseParameter("@crt__usr0", createdUser));
            p.Add(new DatabaseParameter("@mod__dts0", dt, DatabaseParamType.DateTime));
            // The same user is written as creator and modifier on insert.
            p.Add(new DatabaseParameter("@mod__usr0", createdUser));

            // The result of database.Execute is passed back unchanged.
            int result = database.Execute(cmd, p);
            return result;
        }

        /* U */
        public int UpdateRecord(
          string seqID, bool isLegacy, bool isWritable, bool isLocked, string status,
          int serialNum, string createdUser)
        {
          // Only the flags, status, serial number and modifier fields are sent; the other columns
          // have no parameter here.
          DateTime dt = System.DateTime.Now.ToUniversalTime();
          string cmd = "st_sp_data_submission_upd";
            List<DatabaseParameter> p = new List<DatabaseParameter>();
            p.Add(new DatabaseParameter("@z1isslgcy", TextOption.GetStringFromBool(isLegacy)));
            p.Add(new DatabaseParameter("@z1is_wrbl", TextOption.GetStringFromBool(isWritable)));
            p.Add(new DatabaseParameter("@z1is_lock", TextOption.GetStringFromBool(isLocked)));
            p.Add(new DatabaseParameter("@z1statxxx", status));
            p.Add(new DatabaseParameter("@z2serlnum", serialNum.ToString()));
            p.Add(new DatabaseParameter("@mod__dts0", dt, DatabaseParamType.DateTime));
            // The createdUser argument fills the modifier columns, not the creator ones.
            p.Add(new DatabaseParameter("@mod__usr0", createdUser));
            // The sequence id picks the record to change.
            p.Add(new DatabaseParameter("@z3seq_id", seqID));

            int result = database.Execute(cmd, p);
            return result;
        }

        /* D */
        public int DeleteRecordsForApp(string appID)
        {
            // Removes the records for the whole application in one procedure call, unlike
            // DeleteRecord which targets one sequence id.
            string cmd = "st_sp_data_submission_delall";
            List<DatabaseParameter> p = new List<DatabaseParameter>();
            p.Add(new DatabaseParameter("@z3app_id", appID));

            // The result of database.Execute is returned as is.
            int result = database.Execute(cmd, p);
            return result;
        }

        /* D */
        public int DeleteRecord(string seqID)
        {
            string cmd = "st_sp_data_submission_del";
            List<DatabaseParameter> p = new List<DatabaseParameter>();
            // The single record is chosen by its sequence id alone.
            p.Add(new DatabaseParameter("@z3seq_id", seqID));

            int result = database.Execute(cmd, p);
            return result;
        }

        /* LIB */
        private void ReadFromRow(DataRow rdr)
        {
            // Column names read here differ from the parameter names for the two id fields, for
            // example z3seq_id0s against @z3seq_id. The ?. guards only against a null reference; a
            // database null arrives as DBNull, whose ToString gives an empty string, so empty
            // columns become empty strings. A column absent from the row makes the DataRow indexer
            // throw ArgumentException.
            SeqID = rdr["z3seq_id0s"]?.ToString() ?? String.Empty;
            AppID = rdr["z3app_id0s"]?.ToString() ?? String.Empty;
            SeqNum = rdr["z2seq_num"]?.ToString() ?? String.Empty;
            IchDTD = rdr["z3ich_dtd"]?.ToString() ?? String.Empty;
            RegDTD = rdr["z3reg_dtd"]?.ToString() ?? String.Empty;
            StfDTD = rdr["z3stf_dtd"]?.ToString() ?? String.Empty;
            RegApplicant = rdr["z5reg_appt"]?.ToString() ?? String.Empty;
            RegAppNumber = rdr["z5reg_appn"]?.ToString() ?? String.Empty;

            // An empty or null column reaches GetBoolFromString as an empty string.
            IsLegacy = TextOption.GetBoolFromString(rdr["z1isslgcy"]?.ToString() ?? String.Empty);
            IsWritable = TextOption.GetBoolFromString(rdr["z1is_wrbl"]?.ToString() ?? String.Empty);
            IsLocked = TextOption.GetBoolFromString(rdr["z1is_lock"]?.ToString() ?? String.Empty);

            Status = rdr["z1statxxx"]?.ToString() ?? String.Empty;
            IchMD5 = rdr["z3mdvich0"]?.ToString() ?? String.Empty;
            RegMD5 = rdr["z3mdvreg0"]?.ToString() ?? String.Empty;
            LckModules = rdr["z5lckmods"]?.ToString() ?? String.Empty;
            // An empty serial column reaches GetIntFromText as an empty string.
            SerialNum = TextOption.GetIntFromText(rdr["z2serlnum"]?.ToString() ?? String.Empty);
            // Dates are read as text and turned back into DateTime? by the database object, so the
            // text format must be one ToDateTimeObject accepts.
            SubDate = database.ToDateTimeObject(rdr["z2sub_dat"]?.ToString() ?? String.Empty);

            CreatedBy = rdr["crt__usr0"]?.ToString() ?? String.Empty;
            ModifiedBy = rdr["mod__usr0"]?.ToString() ?? String.Empty;
            // The audit timestamps are converted the same way as the submission date.
            CreatedTS = database.ToDateTimeObject(rdr["crt__dts0"]?.ToString() ?? String.Empty);
            ModifiedTS = database.ToDateTimeObject(rdr["mod__dts0"]?.ToString() ?? String.Empty);
        }

        /* Lib */
        public String GetAllEditableSeqXML(String appID)
        {
            // Every record returned for the application is written out; nothing here filters on
            // IsWritable or IsLocked.
            List<DSSubmission> result = LoadAllRecords(appID);
            // Rows are appended under the document element of the document returned by
            // XMLQuery.GetInitXmlDoc.
            XmlDocument doc = XMLQuery.GetInitXmlDoc();

            for (int i = 0; i < result.Count; i++)
            {
                DSSubmission ds = result[i];

                XmlNode node = doc.CreateElement("row");
                XMLQuery.SetAttribute(node, "seq_id", ds.SeqID);
                XMLQuery.SetAttribute(node, "app_id", ds.AppID);
                XMLQuery.SetAttribute(node, "seq_num", ds.SeqNum);
                // Boolean.ToString writes "True" or "False", not the string form the database
                // stores.
                XMLQuery.SetAttribute(node, "is_legacy", ds.IsLegacy.ToString());
                XMLQuery.SetAttribute(node, "is_writable", ds.IsWritable.ToString());
                XMLQuery.SetAttribute(node, "is_locked", ds.IsLocked.ToString());
                // Status is copied as the text read from the record, empty when the column was
                // null.
                XMLQuery.SetAttribute(node, "status", ds.Status);
                XMLQuery.SetAttribute(node, "createdby", "sys_admin");

                // Each row element is attached directly under the root, so row order follows the
                // order the procedure returned.
                doc.DocumentElement.AppendChild(node);
            }

            // The whole document, root included, is returned as one XML string.
            string result1 = doc.OuterXml;
            return result1;
        }

        /* Lib */
        public String GetAllDataXML(String appID, ref Dictionary<String, DSSubmission> htList)
        {
            // The caller's dictionary is filled as a side effect alongside the XML, giving lookup
            // by sequence number.
            List<DSSubmission> result = LoadAllRecords(appID);
            XmlDocument doc = XMLQuery.GetInitXmlDoc();

            for (int i = 0; i < result.Count; i++)
            {
                DSSubmission ds = result[i];
                // Dictionary.Add throws ArgumentException if two records share a sequence number
                // or the dictionary already holds that key, leaving the XML unfinished. A null
                // dictionary throws on the first record.
                htList.Add(ds.SeqNum, ds);
                
                // Each row carries more fields than in GetAllEditableSeqXML, including the
                // checksum and applicant columns.
                XmlNode node = doc.CreateElement("row");
                XMLQuery.SetAttribute(node, "seq_id", ds.SeqID);
                XMLQuery.SetAttribute(node, "app_id", ds.AppID);
                XMLQuery.SetAttribute(node, "seq_num", ds.SeqNum);
                XMLQuery.SetAttribute(node, "ich_dtd", ds.IchDTD);
                XMLQuery.SetAttribute(node, "reg_dtd", ds.RegDTD);
                XMLQuery.SetAttribute(node, "stf_dtd", ds.StfDTD);
                XMLQuery.SetAttribute(node, "is_legacy", ds.IsLegacy.ToString());
                XMLQuery.SetAttribute(node, "is_writable", ds.IsWritable.ToString());
                XMLQuery.SetAttribute(node, "is_locked", ds.IsLocked.ToString());
                XMLQuery.SetAttribute(node, "status", ds.Status);
                XMLQuery.SetAttribute(node, "ich_md5", ds.IchMD5);
                XMLQuery.SetAttribute(node, "reg_md5", ds.RegMD5);
                XMLQuery.SetAttribute(node, "reg_appn", ds.RegAppNumber);
                XMLQuery.SetAttribute(node, "reg_appt", ds.RegApplicant);
                // The submission date is formatted by TextOption.ParseTimeStampIntoString, which
                // receives the nullable value as it stands.
                XMLQuery.SetAttribute(node, "sub_dat", TextOption.ParseTimeStampIntoString(ds.SubDate));

                doc.DocumentElement.AppendChild(node);
            }

            // Returns the serialized document; with no records it holds only what GetInitXmlDoc
            // created.
            string result1 = doc.OuterXml;
            return result1;
        }
    }
}
