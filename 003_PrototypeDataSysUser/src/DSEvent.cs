/*
 * Reads and writes rows of the [Event] table through an IDatabase passed to the constructor. Each
 * public property holds one column. LoadRecords finds rows whose CreatedTS lies in a date range,
 * optionally for one user name. It builds a fresh DSEvent for each row through LoadFromDataRow,
 * and every one of those objects shares the same IDatabase. InsertRecord writes one row from its
 * arguments and stamps the created and modified columns with the current UTC time. Because that
 * stamp is UTC, LoadRecords converts its range bounds to UTC before comparing them with CreatedTS.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    public class DSEvent
    {
        /// <summary>
        /// The constructor does not check databaseImpl, so a null value only fails at the first
        /// database call in LoadRecords or InsertRecord.
        /// </summary>
        public DSEvent(IDatabase databaseImpl)
        {
            this.databaseImpl = databaseImpl;
        }
        /// <summary>
        /// Every DSEvent that LoadRecords builds receives this same instance. LoadFromDataRow also
        /// uses it to turn timestamp text into DateTime? values.
        /// </summary>
        IDatabase databaseImpl = null;
        #region Properties
        /// <summary>
        /// Table Name: Event
        /// Column Name: EventID
        /// SqlDbType: VARCHAR
        /// Constraint: PRIMARY KEY
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string eventID;
        /// <summary>
        /// InsertRecord takes this key from its caller instead of generating one, so the caller
        /// must keep it unique.
        /// </summary>
        public string EventID
        {
            get { return this.eventID;}
            set { this.eventID = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: UserID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string userID;
        public string UserID
        {
            get { return this.userID;}
            set { this.userID = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: UserName
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string userName;
        public string UserName
        {
            get { return this.userName;}
            set { this.userName = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: IpAddress
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string ipAddress;
        public string IpAddress
        {
            get { return this.ipAddress;}
            set { this.ipAddress = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: ActivityID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string activityID;
        public string ActivityID
        {
            get { return this.activityID;}
            set { this.activityID = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: StartTS
        /// SqlDbType: DATETIME
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? startTS;
        public DateTime? StartTS
        {
            get { return this.startTS;}
            set { this.startTS = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: EndTS
        /// SqlDbType: DATETIME
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? endTS;
        /// <summary>
        /// Filled from the EndTS column, which InsertRecord writes from endTime after converting it
        /// to UTC.
        /// </summary>
        public DateTime? EndTS
        {
            get { return this.endTS;}
            set { this.endTS = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: Module
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string module;
        public string Module
        {
            get { return this.module;}
            set { this.module = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: Action
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string action;
        /// <summary>
        /// The Action column, which InsertRecord fills from its eventName argument.
        /// </summary>
        public string Action
        {
            get { return this.action;}
            set { this.action = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: EntityType
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string entityType;
        public string EntityType
        {
            get { return this.entityType;}
            set { this.entityType = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: EntityValue
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string entityValue;
        public string EntityValue
        {
            get { return this.entityValue;}
            set { this.entityValue = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: Status
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string status;
        public string Status
        {
            get { return this.status;}
            set { this.status = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: Remarks
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string remarks;
        public string Remarks
        {
            get { return this.remarks;}
            set { this.remarks = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: ObjectID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string objectID;
        public string ObjectID
        {
            get { return this.objectID;}
            set { this.objectID = value;}
        }
        
        /// <summary>
        /// Table Name: Event
        /// Column Name: SubmissionID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string subID;
        public string SubmissionID
        {
            get { return this.subID;}
            set { this.subID = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: AppID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string appID;
        public string AppID
        {
            get { return this.appID;}
            set { this.appID = value;}
        }
        
        /// <summary>
        /// Table Name: Event
        /// Column Name: CreatedBy
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string createdBy;
        public string CreatedBy
        {
            get { return this.createdBy;}
            set { this.createdBy = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: CreatedTS
        /// SqlDbType: DATETIME
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? createdTS;
        /// <summary>
        /// LoadRecords filters its date range on this column and sorts by it. InsertRecord sets it
        /// to the UTC time of the insert.
        /// </summary>
        public DateTime? CreatedTS
        {
            get { return this.createdTS;}
            set { this.createdTS = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: ModifiedBy
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string modifiedBy;
        public string ModifiedBy
        {
            get { return this.modifiedBy;}
            set { this.modifiedBy = value;}
        }

        /// <summary>
        /// Table Name: Event
        /// Column Name: ModifiedTS
        /// SqlDbType: DATETIME
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? modifiedTS;
        public DateTime? ModifiedTS
        {
            get { return this.modifiedTS;}
            set { this.modifiedTS = value;}
        }
        #endregion

        #region Transactional
        /// <summary>
        /// Load all records base on a date range
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public List<DSEvent> LoadRecords(DateTime fromDate, DateTime toDate, string userName)
        {
            // Runs as a query on the current instance and leaves this object's own properties
            // untouched. Each result is a new DSEvent. When the query returns no table or no rows,
            // the method returns an empty list rather than null.
            List<DSEvent> resultList = new List<DSEvent>();

            List<DatabaseParameter> plist = new List<DatabaseParameter>();
            string sql = "SELECT * FROM [Event] WHERE ";
            // With a user name, an extra UserName match goes ahead of the date test. Otherwise
            // only the date range filters. Both branches end the WHERE clause with the same two
            // date conditions, so the date parameters added after the branch serve either case.
            if (!TextOption.IsEmpty(userName))
            {
                sql = sql + " UserName = @UserName AND CreatedTS >= @FromDate AND CreatedTS <= @ToDate";
                plist.Add(new DatabaseParameter("@UserName", userName));
            }
            else
            {
                sql = sql + " CreatedTS >= @FromDate AND CreatedTS <= @ToDate";
            }
            // Both bounds are inclusive and are converted to UTC to match CreatedTS, which
            // InsertRecord stores in UTC. ToUniversalTime treats a DateTime of Kind Unspecified as
            // local time. For example, 09:00 local at UTC+8 becomes 01:00 UTC before it reaches
            // the query.
            plist.Add(new DatabaseParameter("@FromDate", fromDate.ToUniversalTime(), DatabaseParamType.DateTime));
            plist.Add(new DatabaseParameter("@ToDate", toDate.ToUniversalTime(), DatabaseParamType.DateTime));
            // Appended after all filters so that the newest CreatedTS comes first in the list.
            sql = sql + " ORDER BY CreatedTS desc";

            // The SQL text and the parameter list go to GetTableData together, so every @
            // placeholder in the text needs a parameter of the same name in plist.
            DataTable dt = databaseImpl.GetTableData(sql, plist);
            // A null table is treated the same as an empty result.
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Each row gets its own DSEvent that carries this instance's IDatabase, which
                    // LoadFromDataRow needs for converting timestamps.
                    DSEvent o = new DSEvent(databaseImpl);
                    o.LoadFromDataRow(dr);
                    resultList.Add(o);
                }
            }

            return resultList;
        }

        public int InsertRecord(string eventID, 
                                        string userID, string userName, string ipAddress, 
                                        string activityID, DateTime startTime, DateTime endTime, 
                                        string module, string eventName, string entityType, 
                                        string entityValue, string status, string remarks, 
                                        string objectID, string subID, string appID, 
                                        string createdUser)
        {
            // Taken once, so that every timestamp written by this insert carries the same instant.
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            // The column list and the values list are matched by position: the Nth column receives
            // the Nth placeholder. Adding a column therefore means adding to both lists at the
            // same place.
            string sql = "insert into [Event] (EventID, UserID, UserName, IpAddress, ActivityID, StartTS, EndTS, " +
                                        "Module, Action, EntityType, EntityValue, Status, Remarks, ObjectID, SubmissionID, AppID, " +
                                        "CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) " +
                                        " values (@EventID,@UserID,@UserName,@IpAddress,@ActivityID,@FromDate,@EndTime," +
                                        "@Module,@Action,@EntityType,@EntityValue,@Status,@Remarks,@ObjectID,@SubID,@AppID," +
                                        "@CreatedTime,@CreatedUser,@CreatedTime,@CreatedUser)";

            List<DatabaseParameter> pList = new List<DatabaseParameter>();
            pList.Add(new DatabaseParameter("@EventID", eventID));
            pList.Add(new DatabaseParameter("@UserID", userID));
            pList.Add(new DatabaseParameter("@UserName", userName));
            pList.Add(new DatabaseParameter("@IpAddress", ipAddress));
            pList.Add(new DatabaseParameter("@ActivityID", activityID));
            // Both times are shifted to UTC before binding, the same conversion LoadRecords
            // applies to its range bounds.
            pList.Add(new DatabaseParameter("@FromDate", startTime.ToUniversalTime(), DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@EndTime", endTime.ToUniversalTime(), DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@Module", module));
            pList.Add(new DatabaseParameter("@Action", eventName));
            pList.Add(new DatabaseParameter("@EntityType", entityType));
            pList.Add(new DatabaseParameter("@EntityValue", entityValue));
            pList.Add(new DatabaseParameter("@Status", status));
            pList.Add(new DatabaseParameter("@Remarks", remarks));
            pList.Add(new DatabaseParameter("@ObjectID", objectID));
            pList.Add(new DatabaseParameter("@SubID", subID));
            pList.Add(new DatabaseParameter("@AppID", appID));
            pList.Add(new DatabaseParameter("@CreatedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@CreatedUser", createdUser));
            pList.Add(new DatabaseParameter("@ModifiedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@ModifiedUser", createdUser));

            // Whether Execute throws or returns a count on failure depends on the IDatabase
            // implementation; this method passes its result through unchanged.
            int rowAffected = databaseImpl.Execute(sql, pList);
            return rowAffected;
        }

        /// <summary>
        /// Copies one DataRow into this instance's properties. Each column name must exist in the
        /// row, or the DataRow indexer throws. A NULL text column becomes an empty string, because
        /// DBNull.ToString returns String.Empty. Timestamp columns are turned into text and handed
        /// to databaseImpl.ToDateTimeObject, which decides how that text becomes a DateTime?.
        /// </summary>
        private void LoadFromDataRow(DataRow dr)
        {
            this.EventID = dr["EventID"].ToString();
            this.UserID = dr["UserID"].ToString();
            this.UserName = dr["UserName"].ToString();
            this.IpAddress = dr["IpAddress"].ToString();
            this.ActivityID = dr["ActivityID"].ToString();
            this.StartTS = databaseImpl.ToDateTimeObject(dr["StartTS"].ToString());
            this.EndTS = databaseImpl.ToDateTimeObject(dr["EndTS"].ToString());
            this.Module = dr["Module"].ToString();
            this.Action = dr["Action"].ToString();
            this.EntityType = dr["EntityType"].ToString();
            this.EntityValue = dr["EntityValue"].ToString();
            this.Status = dr["Status"].ToString();
            this.Remarks = dr["Remarks"].ToString();
            this.ObjectID = dr["ObjectID"].ToString();
            this.SubmissionID = dr["SubmissionID"].ToString();
            this.AppID = dr["AppID"].ToString();
            this.CreatedBy = dr["CreatedBy"].ToString();
            this.ModifiedBy = dr["ModifiedBy"].ToString();
            this.CreatedTS = databaseImpl.ToDateTimeObject(dr["CreatedTS"].ToString());
            this.ModifiedTS = databaseImpl.ToDateTimeObject(dr["ModifiedTS"].ToString());
        }
        #endregion
    }
}
