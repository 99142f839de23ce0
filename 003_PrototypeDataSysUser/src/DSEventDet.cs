/*
 * Reads and inserts rows of the [EventDetails] table through an IDatabase passed to the
 * constructor. Each row holds an attribute name with its old and current value and is tied to a
 * row of [Event] by EventID. LoadRecords fetches all detail rows for one EventID and turns each
 * into a new DSEventDet through LoadFromDataRow; these objects share the same IDatabase.
 * InsertRecord generates the row key itself with TextOption.Get34BitGUID and stamps the created
 * and modified columns with the current UTC time.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    public class DSEventDet
    {
        /// <summary>
        /// The constructor does not check databaseImpl, so a null value only fails when LoadRecords
        /// or InsertRecord calls through it.
        /// </summary>
        public DSEventDet(IDatabase databaseImpl)
        {
            this.databaseImpl = databaseImpl;
        }
        /// <summary>
        /// Passed unchanged to every DSEventDet that LoadRecords creates. LoadFromDataRow uses it
        /// to convert timestamp text.
        /// </summary>
        IDatabase databaseImpl = null;
        #region Properties
        /// <summary>
        /// Table Name: EventDetails
        /// Column Name: EventDetID
        /// SqlDbType: VARCHAR
        /// Constraint: PRIMARY KEY
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string eventDetID;
        /// <summary>
        /// Holds the key read from the EventDetailID column. The property name differs from the
        /// column name, so SQL in this class must use EventDetailID.
        /// </summary>
        public string EventDetID
        {
            get { return this.eventDetID;}
            set { this.eventDetID = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
        /// Column Name: EventID
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string eventID;
        /// <summary>
        /// Links this detail to a row of [Event]. LoadRecords selects on this column.
        /// </summary>
        public string EventID
        {
            get { return this.eventID;}
            set { this.eventID = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
        /// Column Name: AttributeName
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string attributeName;
        public string AttributeName
        {
            get { return this.attributeName;}
            set { this.attributeName = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
        /// Column Name: OldValue
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string oldValue;
        public string OldValue
        {
            get { return this.oldValue;}
            set { this.oldValue = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
        /// Column Name: CurrentValue
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string currentValue;
        public string CurrentValue
        {
            get { return this.currentValue;}
            set { this.currentValue = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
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
        /// Table Name: EventDetails
        /// Column Name: CreatedTS
        /// SqlDbType: DATETIME
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? createdTS;
        public DateTime? CreatedTS
        {
            get { return this.createdTS;}
            set { this.createdTS = value;}
        }

        /// <summary>
        /// Table Name: EventDetails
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
        /// Table Name: EventDetails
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
        public List<DSEventDet> LoadRecords(string eventID)
        {
            // The query has no ORDER BY, so rows come back in whatever order the database returns
            // them. If nothing matches, or no table comes back, the result is an empty list rather
            // than null.
            List<DSEventDet> resultList = new List<DSEventDet>();

            string sql = "SELECT * FROM [EventDetails] WHERE EventID = @EventID";

            List<DatabaseParameter> plist = new List<DatabaseParameter>();
            plist.Add(new DatabaseParameter("@EventID", eventID));

            // The parameter name @EventID in plist must match the placeholder in the SQL text.
            DataTable dt = databaseImpl.GetTableData(sql, plist);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Each row becomes a separate object sharing this instance's IDatabase, which
                    // LoadFromDataRow needs for converting timestamps.
                    DSEventDet o = new DSEventDet(databaseImpl);
                    o.LoadFromDataRow(dr);
                    resultList.Add(o);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Writes one detail row under eventID and returns the count from databaseImpl.Execute. The
        /// key is generated here and is not returned, so a caller who needs it has to read the row
        /// back through LoadRecords.
        /// </summary>
        public int InsertRecord(string eventID, string attName, string oldValue, string currentValue, string createdUser)
        {
            // Taken once so that the created and modified stamps carry the same UTC instant.
            DateTime dtNow = DateTime.Now.ToUniversalTime();

            string detID = TextOption.Get34BitGUID();

            // The values list reuses @CreatedTime and @CreatedUser for the modified columns, so on
            // a new row both pairs hold the same time and user.
            string sql = "insert into [EventDetails] (EventDetailID, EventID, AttributeName, OldValue, CurrentValue, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) " +
                                " values (@DetID,@EventID,@AttName,@OldValue,@CurrValue,@CreatedTime,@CreatedUser,@CreatedTime,@CreatedUser)";

            List<DatabaseParameter> pList = new List<DatabaseParameter>();
            pList.Add(new DatabaseParameter("@DetID", detID));
            pList.Add(new DatabaseParameter("@EventID", eventID));
            pList.Add(new DatabaseParameter("@AttName", attName));
            pList.Add(new DatabaseParameter("@OldValue", oldValue));
            pList.Add(new DatabaseParameter("@CurrValue", currentValue));
            pList.Add(new DatabaseParameter("@CreatedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@CreatedUser", createdUser));
            pList.Add(new DatabaseParameter("@ModifiedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@ModifiedUser", createdUser));

            int rowAffected = databaseImpl.Execute(sql, pList);
            return rowAffected;
        }

        /// <summary>
        /// Copies one DataRow into the properties. A missing column makes the indexer throw. A NULL
        /// text column becomes an empty string through DBNull.ToString. Timestamp text goes through
        /// databaseImpl.ToDateTimeObject.
        /// </summary>
        private void LoadFromDataRow(DataRow dr)
        {
            this.EventDetID = dr["EventDetailID"].ToString();
            this.EventID = dr["EventID"].ToString();
            this.AttributeName = dr["AttributeName"].ToString();
            this.OldValue = dr["OldValue"].ToString();
            this.CurrentValue = dr["CurrentValue"].ToString();
            this.CreatedBy = dr["CreatedBy"].ToString();
            this.ModifiedBy = dr["ModifiedBy"].ToString();
            this.CreatedTS = databaseImpl.ToDateTimeObject(dr["CreatedTS"].ToString());
            this.ModifiedTS = databaseImpl.ToDateTimeObject(dr["ModifiedTS"].ToString());
        }
        #endregion
    }
}
