/*
 * Reads and writes rows that link a user ID to an application ID. One DSAppUsers object built
 * around an IDatabase acts as the gateway. Its load methods run a query from SysQueries, create a
 * fresh DSAppUsers sharing the same IDatabase for each returned row, and copy the row into it
 * through FillInDataRecord, so the objects in a result list serve as plain row records. The insert
 * and delete methods pass named parameters to the same IDatabase and return what its Execute
 * reports. Nothing is cached between calls, so each method queries anew.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Operation;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Class to handle AppUsers Table functionalities
    /// </summary>
    public class DSAppUsers
    {
        /// <summary>
        /// Set once by the constructor and passed on to every record object the load methods
        /// create, so the gateway and all its records use the same database.
        /// </summary>
        private IDatabase dbConnection = null;
        public DSAppUsers(IDatabase databaseImpl)
        {
            this.dbConnection = databaseImpl;
        }

        /// <summary>
        /// These fields hold one row's values and stay null until FillInDataRecord runs or a setter
        /// is called; the loaders below are the only callers of FillInDataRecord.
        /// </summary>
        private string userIDField;
        private string mapIDField;
        private string applicationIDField;
        private string createdBy;
        private DateTime? createdTS;
        private string modifiedBy;
        private DateTime? modifiedTS;

        #region Get Set Properties

        public string UserID
        {
            get { return this.userIDField; }
            set { this.userIDField = value; }
        }

        public string MapID
        {
            get { return this.mapIDField; }
            set { this.mapIDField = value; }
        }

        public string ApplicationID
        {
            get { return this.applicationIDField; }
            set { this.applicationIDField = value; }
        }

        public string CreatedBy
        {
            get { return this.createdBy; }
            set { this.createdBy = value; }
        }

        public DateTime? CreatedTS
        {
            get { return this.createdTS; }
            set { this.createdTS = value; }
        }

        public string ModifiedBy
        {
            get { return this.modifiedBy; }
            set { this.modifiedBy = value; }
        }

        public DateTime? ModifiedTS
        {
            get { return this.modifiedTS; }
            set { this.modifiedTS = value; }
        }
        #endregion


        /// <summary>
        /// Runs the unfiltered query with an empty parameter list. A null table from GetTableData
        /// yields an empty list rather than null, so callers can loop over the result without a
        /// check, and rows keep the order the table returns them in.
        /// </summary>
        public List<DSAppUsers> LoadAllRecords()
        {
            List<DSAppUsers> records = new List<DSAppUsers>();
            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string databaseQuery = SysQueries.GetAppUsersQuery();
            DataTable rs = dbConnection.GetTableData(databaseQuery, dbParams);
            if (rs != null)
            {
                for (int tableLength = 0; tableLength < rs.Rows.Count; tableLength++)
                {
                    //Row
                    DataRow rsRow = rs.Rows[tableLength];

                    //Fill
                    DSAppUsers obj = new DSAppUsers(dbConnection);
                    obj.FillInDataRecord(rsRow);

                    //Add
                    records.Add(obj);
                }
            }
            return records;
        }

        public List<DSAppUsers> LoadAllRecordsByUser(string userID)
        {
            List<DSAppUsers> records = new List<DSAppUsers>();
            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string databaseQuery = SysQueries.GetAppUsersByUserQuery();
            dbParams.Add(new DatabaseParameter("@userid", userID));

            DataTable rs = dbConnection.GetTableData(databaseQuery, dbParams);
            if (rs != null)
            {
                for (int tableLength = 0; tableLength < rs.Rows.Count; tableLength++)
                {
                    //Row
                    DataRow rsRow = rs.Rows[tableLength];

                    //Fill
                    DSAppUsers obj = new DSAppUsers(dbConnection);
                    obj.FillInDataRecord(rsRow);

                    //Add
                    records.Add(obj);
                }
            }
            return records;
        }

        public List<DSAppUsers> LoadAllRecordsByApplication(string applicationID)
        {
            List<DSAppUsers> records = new List<DSAppUsers>();
            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string databaseQuery = SysQueries.GetAppUsersByApplicationQuery();
            dbParams.Add(new DatabaseParameter("@appid", applicationID));

            DataTable rs = dbConnection.GetTableData(databaseQuery, dbParams);
            if (rs != null)
            {
                for (int tableLength = 0; tableLength < rs.Rows.Count; tableLength++)
                {
                    //Row
                    DataRow rsRow = rs.Rows[tableLength];

                    //Fill
                    DSAppUsers obj = new DSAppUsers(dbConnection);
                    obj.FillInDataRecord(rsRow);

                    //Add
                    records.Add(obj);
                }
            }
            return records;
        }

        public int DeleteByApplication(string applicationID)
        {
            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string query = SysQueries.DeleteAppUsersByAppIDQuery();
            dbParams.Add(new DatabaseParameter("@appid", applicationID));

            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        public int InsertRecord(string userID, string applicationID, string createdUser)
        {
            // One UTC time fills both the created and last-modified parameters, and createdUser
            // fills both user parameters, so a new row starts with identical audit pairs.
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.InsertAppUsersQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            // A new map ID is generated on every call, and the code does not look for an existing
            // user-application pair first. Calling twice with the same IDs therefore sends two
            // inserts with different map IDs.
            dbParams.Add(new DatabaseParameter("@mapid", TextOption.Get34BitGUID()));
            dbParams.Add(new DatabaseParameter("@userid", userID));
            dbParams.Add(new DatabaseParameter("@appid", applicationID));
            dbParams.Add(new DatabaseParameter("@createdts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@createduser", createdUser));
            dbParams.Add(new DatabaseParameter("@lastmodifiedts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@lastmodifieduser", createdUser));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        /// <summary>
        /// Copies one row into this object by the column names in AppConstants.AppUsers; indexing a
        /// DataRow by a name the table lacks throws ArgumentException. A DBNull cell prints as an
        /// empty string, so text properties end up empty rather than null, and the two timestamps
        /// go through dbConnection.ToDateTimeObject as text.
        /// </summary>
        private void FillInDataRecord(DataRow drSource)
        {
            this.UserID = drSource[AppConstants.AppUsers.COL_USERID]?.ToString() ?? string.Empty;
            this.ApplicationID = drSource[AppConstants.AppUsers.COL_APPID]?.ToString() ?? string.Empty;
            this.MapID = drSource[AppConstants.AppUsers.COL_MAPID]?.ToString() ?? string.Empty;
            this.CreatedBy = drSource[AppConstants.AppUsers.COL_CREATEDUSER]?.ToString() ?? string.Empty;
            this.ModifiedBy = drSource[AppConstants.AppUsers.COL_LASTMODIFIEDUSER]?.ToString() ?? string.Empty;
            this.CreatedTS = this.dbConnection.ToDateTimeObject(drSource[AppConstants.AppUsers.COL_CREATEDTS]?.ToString() ?? string.Empty);
            this.ModifiedTS = this.dbConnection.ToDateTimeObject(drSource[AppConstants.AppUsers.COL_LASTMODIFIEDTS]?.ToString() ?? string.Empty);
        }
    }
}
