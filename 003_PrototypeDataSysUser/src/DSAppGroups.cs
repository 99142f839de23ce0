/*
 * Maps groups to applications through rows of the DSAppGroups table. Each instance is both one
 * loaded row and the gateway that runs queries through the IDatabase given to its constructor. The
 * load methods fetch a DataTable and turn each row into a new DSAppGroups sharing the same
 * database object, using ParseDataRow. InsertRecord and DeleteByApplication write straight through
 * Execute. Callers read the returned list, because the loads leave the properties of the instance
 * they are called on untouched.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace Prototype.Data.SysUser
{
    public class DSAppGroups
    {
        /// <summary>
        /// Every entity a load creates gets this same object, so returned rows can run further
        /// queries themselves. If the constructor is given null, each operation throws
        /// NullReferenceException on first use.
        /// </summary>
        IDatabase database = null;
        public DSAppGroups(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        #region "FIELDS"
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string gid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string aid;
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
        public string GroupID
        {
            get { return gid; }
            set { gid = value; }
        }
        public string MapID
        {
            get { return mid; }
            set { mid = value; }
        }
        public string ApplicationID
        {
            get { return aid; }
            set { aid = value; }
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
        /// <summary>
        /// The parameter list is empty because the query has no filter, but GetTableData still
        /// takes one. A null table gives an empty list, never null.
        /// </summary>
        public List<DSAppGroups> LoadAllRecords()
        {
            List<DSAppGroups> ssalist = new List<DSAppGroups>();
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            string qry = " SELECT * FROM DSAppGroups ";
            DataTable ds = database.GetTableData(qry, paraList);
            if (ds != null)
            {
                for (int rowCount = 0; rowCount < ds.Rows.Count; rowCount++)
                {
                    DataRow dr = ds.Rows[rowCount];
                    DSAppGroups entity = new DSAppGroups(database);
                    entity.ParseDataRow(dr);
                    ssalist.Add(entity);
                }
            }
            return ssalist;
        }
        public List<DSAppGroups> LoadAllRecordsByApplication(string applicationID)
        {
            List<DSAppGroups> ssalist = new List<DSAppGroups>();
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            string qry = " SELECT * FROM DSAppGroups WHERE ApplicationID=@AID ";
            paraList.Add(new DatabaseParameter("@AID", applicationID));
            DataTable ds = database.GetTableData(qry, paraList);
            if (ds != null)
            {
                for (int rowCount = 0; rowCount < ds.Rows.Count; rowCount++)
                {
                    DataRow dr = ds.Rows[rowCount];
                    DSAppGroups entity = new DSAppGroups(database);
                    entity.ParseDataRow(dr);
                    ssalist.Add(entity);
                }
            }
            return ssalist;
        }
        public List<DSAppGroups> LoadAllRecordsByUser(string userID)
        {
            List<DSAppGroups> ssalist = new List<DSAppGroups>();
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            // The subquery collects the user's groups from DSUserGroups, and the outer query
            // returns the application mappings of those groups. For example, a user in groups G1
            // and G2 gets the rows of both. A user with no groups gets an empty list.
            string qry = " SELECT * FROM DSAppGroups WHERE GroupID IN (SELECT GroupID FROM DSUserGroups WHERE UserID=@UID) ";
            paraList.Add(new DatabaseParameter("@UID", userID));
            DataTable ds = database.GetTableData(qry, paraList);
            if (ds != null)
            {
                for (int rowCount = 0; rowCount < ds.Rows.Count; rowCount++)
                {
                    DataRow dr = ds.Rows[rowCount];
                    DSAppGroups entity = new DSAppGroups(database);
                    entity.ParseDataRow(dr);
                    ssalist.Add(entity);
                }
            }
            return ssalist;
        }
        /// <summary>
        /// Removes every mapping of the application at once and returns whatever count Execute
        /// reports.
        /// </summary>
        public int DeleteByApplication(string applicationID)
        {
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            string qry = " DELETE FROM DSAppGroups WHERE ApplicationID=@AID ";
            paraList.Add(new DatabaseParameter("@AID", applicationID));
            int reply = database.Execute(qry, paraList);
            return reply;
        }
        public int InsertRecord(string groupID, string applicationID, string createdUser)
        {
            // One UTC moment is taken once and used for both created and modified columns. The
            // VALUES list also repeats @CrBy, so a new row has equal Created and Modified values.
            DateTime d = DateTime.Now.ToUniversalTime();
            string qry = " INSERT INTO DSAppGroups (MapID,GroupID,ApplicationID," +
                " CreatedBy,CreatedTS,ModifiedBy,ModifiedTS) " +
                " VALUES(@MID,@GID,@AID,@CrBy,@CrTS,@CrBy,@CrTS) ";
            List<DatabaseParameter> paraList = new List<DatabaseParameter>();
            // MapID is generated here and is not supplied by the caller. Inserting the same group
            // and application twice gives two rows with different MapIDs.
            paraList.Add(new DatabaseParameter("@MID", TextOption.Get34BitGUID()));
            paraList.Add(new DatabaseParameter("@GID", groupID));
            paraList.Add(new DatabaseParameter("@AID", applicationID));
            paraList.Add(new DatabaseParameter("@CrBy", createdUser));
            paraList.Add(new DatabaseParameter("@CrTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@MTS", d, DatabaseParamType.DateTime));
            paraList.Add(new DatabaseParameter("@MB", createdUser));
            int result = database.Execute(qry, paraList);
            return result;
        }
        /// <summary>
        /// Unlike SysUserActivity, the select here has no Format columns, so timestamp strings are
        /// handed to the database object to parse. Missing text values become empty strings.
        /// </summary>
        private void ParseDataRow(DataRow dr)
        {
            GroupID = dr["GroupID"]?.ToString() ?? string.Empty;
            ApplicationID = dr["ApplicationID"]?.ToString() ?? string.Empty;
            MapID = dr["MapID"]?.ToString() ?? string.Empty;
            CreatedBy = dr["CreatedBy"]?.ToString() ?? string.Empty;
            ModifiedBy = dr["ModifiedBy"]?.ToString() ?? string.Empty;
            // A database NULL arrives as DBNull.Value, whose ToString is already empty.
            // ToDateTimeObject then decides what an empty string becomes.
            CreatedTS = database.ToDateTimeObject(dr["CreatedTS"]?.ToString() ?? string.Empty);
            ModifiedTS = database.ToDateTimeObject(dr["ModifiedTS"]?.ToString() ?? string.Empty);
        }
        #endregion //End OPERATIONS
    }

}
