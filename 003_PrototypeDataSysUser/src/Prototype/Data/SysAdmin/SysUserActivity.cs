/*
 * Tracks user sessions as rows of SysUserActivity, with each instance serving both as a loaded
 * session and as the gateway to the IDatabase given to its constructor. InsertRecord opens a
 * session and UpdateActivity refreshes its last-activity time. CloseActivity and
 * CloseAllActiveActivities mark all of a user's active sessions inactive. Reads append
 * GetDateTimeSelectStringSuffix after "SELECT *", and ParseDataRow turns each row into a new
 * instance that shares the same database object. IsDiffTimeSpanOutOfLimit then works on a loaded
 * instance, comparing its LastActivityTS with the current UTC time.
 */
using Prototype.Business.Model.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysAdmin
{
    public class SysUserActivity
    {
        /// <summary>
        /// Every instance created by Load or the list loads gets this same object, so a loaded
        /// session can call UpdateActivity or the close methods itself.
        /// </summary>
        IDatabase database = null;
        public SysUserActivity(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        #region "FIELDS"
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string actID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string uid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? startTS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? endTS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? lastActTS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ipAddr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string machID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAct;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string crBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? crTS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string modBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? modTS;
        #endregion //End FIELDS
    
        #region "PROPERTIES"
        public string ActivityID
        {
            get { return actID; }
            set { actID = value; }
        }
        public string UserID
        {
            get { return uid; }
            set { uid = value; }
        }
        public DateTime? StartTS
        {
            get { return startTS; }
            set { startTS = value; }
        }
        public DateTime? EndTS
        {
            get { return endTS; }
            set { endTS = value; }
        }
        public DateTime? LastActivityTS
        {
            get { return lastActTS; }
            set { lastActTS = value; }
        }
        
        public string IPAddress
        {
            get { return ipAddr; }
            set { ipAddr = value; }
        }
        public string MachineID
        {
            get { return machID; }
            set { machID = value; }
        }
        public bool IsActive
        {
            get { return isAct; }
            set { isAct = value; }
        }
		public string CreatedBy
        {
            get { return crBy; }
            set { crBy = value; }
        }
        public DateTime? CreatedTS
        {
            get { return crTS; }
            set { crTS = value; }
        }
        public string ModifiedBy
        {
            get { return modBy; }
            set { modBy = value; }
        }
        public DateTime? ModifiedTS
        {
            get { return modTS; }
            set { modTS = value; }
        }
        #endregion //End PROPERTIES

        #region "OPERATIONS"
        public int InsertRecord(string activityID, string userID, string ipAddress, string machineID,
            bool isActive, string createdUser)
        {
            // The VALUES list reuses @STS and @CrTS. As a result, a new session starts with
            // StartTS, EndTS, LastActivityTS, CreatedTS and ModifiedTS all set to this one UTC
            // moment. The caller supplies ActivityID, and none is generated here.
            DateTime d = DateTime.Now.ToUniversalTime();
            string qry = "INSERT INTO SysUserActivity(ActivityID,UserID,StartTS,EndTS,LastActivityTS,IPAddress,MachineID, " +
                " IsActive,CreatedBy,CreatedTS,ModifiedBy,ModifiedTS) VALUES(@AID,@UID,@STS,@STS,@STS,@IPA,@MID,@IsA,@CrBy,@CrTS,@CrBy,@CrTS) ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@AID", activityID));
            paraList.Add(new DatabaseParameter("@UID", userID));
            paraList.Add(new DatabaseParameter("@STS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@IPA", ipAddress));
            paraList.Add(new DatabaseParameter("@MID", machineID));
            // The flag is stored as text. ParseDataRow reads it back with GetBoolFromString, and
            // the filters compare it with TextOption.DB_Bool_Yes or DB_Bool_No.
            paraList.Add(new DatabaseParameter("@IsA", TextOption.GetStringFromBool(isActive)));
            paraList.Add(new DatabaseParameter("@CrBy", createdUser));
            paraList.Add(new DatabaseParameter("@CrTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@MTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@LATS", d, DatabaseParamType.DateTime));
            int result = database.Execute(qry, paraList);
            return result;
        }
        /// <summary>
        /// Returns null, not an empty instance, when GetTableDataRecord finds no row for the id.
        /// </summary>
        public SysUserActivity Load(string activityID)
        {
            SysUserActivity ssa = null;
            // The Format columns come after *, so the timestamp columns are also returned as
            // fixed-format strings for ParseDataRow to read.
            string qry = "SELECT * " + GetDateTimeSelectStringSuffix() + " FROM SysUserActivity WHERE ActivityID=@AID ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@AID",activityID));
            DataRow dr = database.GetTableDataRecord(qry, paraList);
            if (dr != null)
            {
                ssa = new SysUserActivity(database);
                ssa.ParseDataRow(dr);
            }
            return ssa;
        }
        /// <summary>
        /// Active and inactive lookups differ only in the flag passed to GenericLoad.
        /// </summary>
        public List<SysUserActivity> LoadActiveSessions(string userID)
        {
            List<SysUserActivity> list = GenericLoad(userID,true);
            return list;
        }
        public List<SysUserActivity> LoadInactiveSessions(string userID)
        {
            List<SysUserActivity> list = GenericLoad(userID, false);
            return list;
        }
        private List<SysUserActivity> GenericLoad(string userID,bool selectActiveOnly)
        {
            List<SysUserActivity> ssalist = new List<SysUserActivity>();
            string qry = "SELECT * " + GetDateTimeSelectStringSuffix() + " FROM SysUserActivity WHERE UserID=@UID AND IsActive=@IsA ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@UID", userID));
            DataTable dsActive;
            // @IsA takes one of two TextOption constants. A row whose stored flag matches neither
            // is returned by neither LoadActiveSessions nor LoadInactiveSessions.
            if (selectActiveOnly)
            {
                paraList.Add(new DatabaseParameter("@IsA", TextOption.DB_Bool_Yes));
            }
            else
            {
                paraList.Add(new DatabaseParameter("@IsA", TextOption.DB_Bool_No));
            }
            dsActive = database.GetTableData(qry, paraList);
            // A null table yields an empty list, so callers can loop over the result without a
            // null check.
            if (dsActive != null)
            {
                for (int sessionCount = 0; sessionCount < dsActive.Rows.Count; sessionCount++)
                {
                    DataRow dr1 = dsActive.Rows[sessionCount];
                    SysUserActivity ssa = new SysUserActivity(database);
                    ssa.ParseDataRow(dr1);
                    ssalist.Add(ssa);
                }
            }
            return ssalist;
        }
        /// <summary>
        /// Same row handling as GenericLoad, but for active sessions of all users.
        /// </summary>
        private List<SysUserActivity> LoadSessions()
        {
            List<SysUserActivity> ssalist = new List<SysUserActivity>();
            string qry = "SELECT * " + GetDateTimeSelectStringSuffix() + " FROM SysUserActivity WHERE IsActive=@IsA ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@IsA", TextOption.DB_Bool_Yes));
            DataTable ds = database.GetTableData(qry, paraList);
            if (ds != null)
            {
                for (int rowCount = 0; rowCount < ds.Rows.Count; rowCount++)
                {
                    DataRow dr1 = ds.Rows[rowCount];
                    SysUserActivity ssa = new SysUserActivity(database);
                    ssa.ParseDataRow(dr1);
                    ssalist.Add(ssa);
                }
            }
            return ssalist;
        }
        /// <summary>
        /// Keeps a session alive for IsDiffTimeSpanOutOfLimit by giving LastActivityTS and
        /// ModifiedTS the same UTC moment. An unknown ActivityID matches no row and changes
        /// nothing.
        /// </summary>
        public int UpdateActivity(string activityID, string modifiedUserName)
        {
            DateTime d = DateTime.Now.ToUniversalTime(); 
            string qry = " UPDATE SysUserActivity SET LastActivityTS=@LATS,ModifiedBy=@MB,ModifiedTS=@MTS  " +
                       " WHERE ActivityID=@AID ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@MTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@MB", modifiedUserName));
            paraList.Add(new DatabaseParameter("@LATS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@AID", activityID));
            int result = database.Execute(qry, paraList);
            return result;
        }
        public int CloseActivity(string userID, string modifiedUserName)
        {
            DateTime d = DateTime.Now.ToUniversalTime(); 
            string qry = " UPDATE SysUserActivity SET IsActive=@IsA,ModifiedBy=@MB,ModifiedTS=@MTS  " +
                        " WHERE UserID=@UID AND IsActive=@IsActive ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@IsA", TextOption.DB_Bool_No));
            paraList.Add(new DatabaseParameter("@MB", modifiedUserName));
            paraList.Add(new DatabaseParameter("@MTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@UID", userID));
            paraList.Add(new DatabaseParameter("@IsActive", TextOption.DB_Bool_Yes));
            int result = database.Execute(qry, paraList);
            return result;
        }
        /// <summary>
        /// Runs the same statement with the same parameters as CloseActivity.
        /// </summary>
        public int CloseAllActiveActivities(string userID, string modifiedUserName)
        {
            DateTime d = DateTime.Now.ToUniversalTime();
            string qry = " UPDATE SysUserActivity SET IsActive=@IsA,ModifiedBy=@MB,ModifiedTS=@MTS  " +
                        " WHERE UserID=@UID AND IsActive=@IsActive ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            paraList.Add(new DatabaseParameter("@IsA", TextOption.DB_Bool_No));
            paraList.Add(new DatabaseParameter("@MB", modifiedUserName));
            paraList.Add(new DatabaseParameter("@MTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@UID", userID));
            paraList.Add(new DatabaseParameter("@IsActive", TextOption.DB_Bool_Yes));
            int result = database.Execute(qry, paraList);
            return result;
        }
        /// <summary>
        /// LastActivityTS must have a value, because .Value throws InvalidOperationException when
        /// it is null. The absolute difference is used, so a timestamp in the future counts too.
        /// For example, with limitSeconds 60, a last activity 90 seconds ago gives true, while
        /// exactly 60 seconds gives false because the test is strictly greater.
        /// </summary>
        public bool IsDiffTimeSpanOutOfLimit(int limitSeconds)
        {
            bool isOutOfLimits = false;
            DateTime now = DateTime.Now.ToUniversalTime(); 
            TimeSpan ts = now - LastActivityTS.Value;
            double secs = ts.TotalSeconds;
            secs = Math.Abs(secs);
            if (secs > limitSeconds)
            {
                isOutOfLimits = true;
            }
            return isOutOfLimits;
        }
        #endregion //End OPERATIONS

        #region "UTILITY"
        /// <summary>
        /// Missing values become empty strings rather than null. Timestamps are read as the
        /// dd-mm-yyyy hh:nn:ss strings produced by GetDateTimeSelectStringSuffix.
        /// </summary>
        private void ParseDataRow(DataRow dr)
        {
            ActivityID = dr["ActivityID"]?.ToString() ?? string.Empty;
            UserID = dr["UserID"]?.ToString() ?? string.Empty;
            IPAddress = dr["IPAddress"]?.ToString() ?? string.Empty;
            MachineID = dr["MachineID"]?.ToString() ?? string.Empty;
            // A NULL flag arrives as DBNull, whose ToString is empty, so GetBoolFromString
            // receives an empty string.
            IsActive = TextOption.GetBoolFromString(dr["IsActive"]?.ToString() ?? string.Empty);
            CreatedBy = dr["CreatedBy"]?.ToString() ?? string.Empty;
            ModifiedBy = dr["ModifiedBy"]?.ToString() ?? string.Empty;
            // These go through TextOption.ParseTimeStampFromString, not the database's parser. So
            // every query feeding ParseDataRow has to append GetDateTimeSelectStringSuffix after
            // "SELECT *".
            StartTS = TextOption.ParseTimeStampFromString(dr["StartTS"]?.ToString() ?? string.Empty);
            EndTS = TextOption.ParseTimeStampFromString(dr["EndTS"]?.ToString() ?? string.Empty);
            LastActivityTS = TextOption.ParseTimeStampFromString(dr["LastActivityTS"]?.ToString() ?? string.Empty);
            CreatedTS = TextOption.ParseTimeStampFromString(dr["CreatedTS"]?.ToString() ?? string.Empty);
            ModifiedTS = TextOption.ParseTimeStampFromString(dr["ModifiedTS"]?.ToString() ?? string.Empty);
        }
        /// <summary>
        /// Builds extra select columns that turn each timestamp into text. Example for the first
        /// column: "  ,Format(SysUserActivity.StartTS, 'dd-mm-yyyy hh:nn:ss') AS StartTS ". The leading " ," is what
        /// lets the result follow "SELECT *" directly.
        /// </summary>
        private string GetDateTimeSelectStringSuffix()
        {
            string suffix = " ";
            List<string> columns = new List<string>();
            columns.Add("StartTS");
            columns.Add("EndTS");
            columns.Add("LastActivityTS");
            columns.Add("CreatedTS");
            columns.Add("ModifiedTS");
            // After two passes the string is "  ,Format(SysUserActivity.StartTS, ...) AS StartTS
            // ,Format(SysUserActivity.EndTS, ...) AS EndTS ". After all five passes it holds one
            // such part per timestamp column.
            for (int colCount = 0; colCount < columns.Count; colCount++)
            {
                string column = columns[colCount];
                // Day first, as ParseTimeStampFromString reads it: exactly 19 characters.
                string format = "Format(SysUserActivity.{0}, 'dd-mm-yyyy hh:nn:ss') AS {1} ";
                // The column name fills both slots, once qualified inside Format and once as the
                // alias, so each text column carries its source column's name.
                string part = string.Format(format, column, column);
                suffix = suffix + " ," + part;
            }
            return suffix;
        }
        #endregion //End UTILITY
    }

}
