using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access class for tblSystemSecurityLog that also serves as the row object; each loaded
    /// record is a new instance sharing the same IDatabase.
    /// </summary>
    public class DSSecurityLog
    {
        #region Constructor and Variable Section
        /// <summary>
        /// Defined global variable to handling all database related activities
        /// </summary>
        private IDatabase _databaseImpl = null;

        public DSSecurityLog(IDatabase databaseImpl)
        {
            _databaseImpl = databaseImpl;
        }
        #endregion

        #region Private Properties Variables
        /// <summary>
        /// Variable for public properties [EntryID] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _entryID;
        /// <summary>
        /// Variable for public properties [IpAddress] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _ipAddress;
        /// <summary>
        /// Variable for public properties [MachineID] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _machineID;
        /// <summary>
        /// Variable for public properties [UserID] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _userID;
        /// <summary>
        /// Variable for public properties [UserName] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _userName;
        /// <summary>
        /// Variable for public properties [ActivityTime] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? _activityTime;
        /// <summary>
        /// Variable for public properties [ActionType] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _actionType;
        /// <summary>
        /// Variable for public properties [Remarks] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _remarks;
        /// <summary>
        /// Variable for public properties [CreatedBy] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _createdBy;
        /// <summary>
        /// Variable for public properties [CreatedTS] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? _createdTS;
        /// <summary>
        /// Variable for public properties [ModifiedBy] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _modifiedBy;
        /// <summary>
        /// Variable for public properties [ModifiedTS] in Table [tblSystemSecurityLog];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? _modifiedTS;
        #endregion

        #region Public Properties Variables
        /// <summary>
        /// EntryID property in Table [tblSystemSecurityLog];
        /// This property is Primary Key;
        /// </summary>
        public string EntryID
        {
            get { return _entryID; }
            set { _entryID = value; }
        }
        /// <summary>
        /// IpAddress property in Table [tblSystemSecurityLog];
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }
        /// <summary>
        /// MachineID property in Table [tblSystemSecurityLog];
        /// </summary>
        public string MachineID
        {
            get { return _machineID; }
            set { _machineID = value; }
        }
        /// <summary>
        /// UserID property in Table [tblSystemSecurityLog];
        /// </summary>
        public string UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }
        /// <summary>
        /// UserName property in Table [tblSystemSecurityLog];
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// ActivityTime property in Table [tblSystemSecurityLog];
        /// </summary>
        public DateTime? ActivityTime
        {
            get { return _activityTime; }
            set { _activityTime = value; }
        }
        /// <summary>
        /// ActionType property in Table [tblSystemSecurityLog];
        /// </summary>
        public string ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }
        /// <summary>
        /// Remarks property in Table [tblSystemSecurityLog];
        /// </summary>
        public string Remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }
        /// <summary>
        /// CreatedBy property in Table [tblSystemSecurityLog];
        /// </summary>
        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }
        /// <summary>
        /// CreatedTS property in Table [tblSystemSecurityLog];
        /// </summary>
        public DateTime? CreatedTS
        {
            get { return _createdTS; }
            set { _createdTS = value; }
        }
        /// <summary>
        /// ModifiedBy property in Table [tblSystemSecurityLog];
        /// </summary>
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { _modifiedBy = value; }
        }
        /// <summary>
        /// ModifiedTS property in Table [tblSystemSecurityLog];
        /// </summary>
        public DateTime? ModifiedTS
        {
            get { return _modifiedTS; }
            set { _modifiedTS = value; }
        }
        #endregion

        #region Query and Execute Database Data
        /// <summary>
        /// Load all records where [ActivityTime]　between　two date time;
        /// </summary>
        /// <returns></returns>
        public List<DSSecurityLog> LoadRecords(DateTime fromDate, DateTime toDate, string userName)
        {
            List<DSSecurityLog> dSListsItems = new List<DSSecurityLog>();
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            //
            string sqlCmd = @"select * from tblSystemSecurityLog ";
            //
            if (!TextOption.IsEmpty(userName))
            {
                // The name is bound with LIKE without adding wildcards, so it matches exactly
                // unless the caller puts wildcards in userName.
                sqlCmd += @" where(UserName like @UserName) ";
                dSList.Add(new DatabaseParameter("UserName", userName));
            }
            else
            {
                // A no-op condition so the date filter below can always start with "and", whether
                // or not a name filter was added.
                sqlCmd += @" where(1 = 1) ";
            }
            dSList.Add(new DatabaseParameter("FromDate", fromDate.ToUniversalTime(), DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("ToDate", toDate.ToUniversalTime(), DatabaseParamType.Time));
            //
            sqlCmd += @" and (ActivityTime >= @FromDate and ActivityTime <= @ToDate ) ";

            //
            DataTable dtb = _databaseImpl.GetTableData(sqlCmd, dSList);
            // An empty list, never null, is returned when the query yields no table.
            if (dtb != null)
            {
                for (int i = 0; i < dtb.Rows.Count; i++)
                {
                    DataRow dRow = dtb.Rows[i];
                    //
                    DSSecurityLog ds = new DSSecurityLog(_databaseImpl);
                    ds.setSingleData(dRow);
                    //
                    dSListsItems.Add(ds);
                }
            }

            return dSListsItems;
        }

        /// <summary>
        /// Count number of wrong username attempts from a machine within the given time gap;
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="machineID"></param>
        /// <param name="timeGapInMinutes"></param>
        /// <param name="timeStampPeriod"></param>
        /// <returns></returns>
        public int GetWrongUserNameAttemps(string ipAddress, string machineID, int timeGapInMinutes, 
            out string timeStampPeriod)
        {
            // Stays zero, and timeStampPeriod stays empty, when the query returns no table.
            int iNum = 0;
            // The window ends now in UTC, the same clock InsertRecord uses for ActivityTime, so
            // the comparison holds only while both sides use UTC.
            DateTime toDatetime = DateTime.Now.ToUniversalTime();
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            // Minutes become a TimeSpan; 15 gives a window of the last 15 minutes. A negative
            // value puts the start after the end, so no rows match.
            TimeSpan timeGap = new TimeSpan( 0, timeGapInMinutes ,0);
            DateTime fromDateTime = toDatetime.Subtract(timeGap);
            timeStampPeriod = string.Empty;

            // SQL Command
            string sqlCmd = @"select * from tblSystemSecurityLog ";
            // All three must match exactly; a log entry with the same IP but another machine ID is
            // not counted.
            sqlCmd += @"where(ActionType=@ActionType and IpAddress = @IpAddress and MachineID = @MachineID )";
            // Only entries whose ActionType was written as exactly this text are counted, so
            // whoever logs failed logins must use the same spelling.
            dSList.Add(new DatabaseParameter("ActionType", "WrongUserName"));
            dSList.Add(new DatabaseParameter("IpAddress", ipAddress));
            dSList.Add(new DatabaseParameter("MachineID", machineID));

            dSList.Add(new DatabaseParameter("FromDate", fromDateTime, DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("ToDate", toDatetime, DatabaseParamType.Time));
            sqlCmd += @" and (ActivityTime >= @FromDate and ActivityTime <= @ToDate ) ";

            // Query Data
            DataTable dTable = _databaseImpl.GetTableData(sqlCmd, dSList); 
            if(dTable != null)
            {
                // Rows are fetched only to be counted.
                iNum = dTable.Rows.Count;
                // Time Stamp
                timeStampPeriod = fromDateTime.ToString("yyyyMMddHHmmss")
                    + "-" 
                    + toDatetime.ToString("yyyyMMddHHmmss");
            }

            return iNum;
        }

        /// <summary>
        /// Insert record [tblSystemSecurityLog]
        /// </summary>
        /// <returns></returns>
        public int InsertRecord(string ipAddress, string machineID, string userID, string userName, string actionType, 
            string remarks, string createdUser)
        {
            // ActivityTime and both audit stamps share this one UTC value.
            DateTime timeStamp = DateTime.Now.ToUniversalTime();
            //
            string entryID = TextOption.Get34BitGUID();
            //
            string sqlCmd = @"insert into tblSystemSecurityLog(EntryID,IpAddress,MachineID,UserID,UserName,ActivityTime,ActionType,Remarks,CreatedTS    ,CreatedBy   ,ModifiedTS   ,ModifiedBy   )" +
                                       @" values(@EntryID,@IpAddress,@MachineID,@UserID,@UserName,@ActivityTime,@ActionType,@Remarks,@CreatedTS    ,@CreatedBy,@ModifiedTS   ,@ModifiedBy); ";
            //
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            dSList.Add(new DatabaseParameter("EntryID", entryID));
            dSList.Add(new DatabaseParameter("IpAddress", ipAddress));
            dSList.Add(new DatabaseParameter("MachineID", machineID));
            dSList.Add(new DatabaseParameter("UserID", userID));
            dSList.Add(new DatabaseParameter("UserName", userName));
            dSList.Add(new DatabaseParameter("ActivityTime", timeStamp, DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("ActionType", actionType));
            dSList.Add(new DatabaseParameter("Remarks", remarks));
            dSList.Add(new DatabaseParameter("CreatedTS", timeStamp, DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("CreatedBy", createdUser));
            dSList.Add(new DatabaseParameter("ModifiedTS", timeStamp, DatabaseParamType.Time));
            // The creator is also written as the first modifier.
            dSList.Add(new DatabaseParameter("ModifiedBy", createdUser));
            //
            int iResult = 0;
            // Any failure rolls back and is swallowed, so a zero result is the only sign the event
            // was not logged; callers never see an exception from here.
            try
            {
                _databaseImpl.StartTransaction();
                iResult = _databaseImpl.Execute(sqlCmd, dSList);
                _databaseImpl.CommitTransaction();
            }
            catch (Exception)
            {
                // Rollback Transaction
                _databaseImpl.RollbackTransaction();
            }

            return iResult;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Assign data from table to property value
        /// </summary>
        /// <param name="dRow"></param>
        private void setSingleData(DataRow dRow)
        {
            // A database NULL becomes an empty string through DBNull.ToString, so text properties
            // are never null after loading.
            EntryID = (dRow["EntryID"] == null) ? string.Empty : dRow["EntryID"].ToString();
            IpAddress = (dRow["IpAddress"] == null) ? string.Empty : dRow["IpAddress"].ToString();
            MachineID = (dRow["MachineID"] == null) ? string.Empty : dRow["MachineID"].ToString();
            UserID = (dRow["UserID"] == null) ? string.Empty : dRow["UserID"].ToString();
            UserName = (dRow["UserName"] == null) ? string.Empty : dRow["UserName"].ToString();
            // ActivityTime goes through the database object's parser as text, so the stored format
            // must be one it accepts.
            ActivityTime = _databaseImpl.ToDateTimeObject((dRow["ActivityTime"] == null) ? string.Empty : dRow["ActivityTime"].ToString());
            ActionType = (dRow["ActionType"] == null) ? string.Empty : dRow["ActionType"].ToString();
            Remarks = (dRow["Remarks"] == null) ? string.Empty : dRow["Remarks"].ToString();
            CreatedBy = (dRow["CreatedBy"] == null) ? string.Empty : dRow["CreatedBy"].ToString();
            ModifiedBy = (dRow["ModifiedBy"] == null) ? string.Empty : dRow["ModifiedBy"].ToString();
            CreatedTS = _databaseImpl.ToDateTimeObject((dRow["CreatedTS"] == null) ? string.Empty : dRow["CreatedTS"].ToString());
            ModifiedTS = _databaseImpl.ToDateTimeObject((dRow["ModifiedTS"] == null) ? string.Empty : dRow["ModifiedTS"].ToString());
        }

        #endregion
    }
}
