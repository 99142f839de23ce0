/*
 * Lists, adds and removes recent entries for a user through the injected IDatabase. Each instance
 * has two roles: it holds one row's values in its properties, and it is the gateway whose
 * LoadAllRecords, InsertRecord and DeleteRecord run named commands on oDB. LoadAllRecords creates
 * one new DSRecent per returned row, passes on the same oDB, and fills each one through
 * InitProperties, so a loaded item can issue further calls itself. InsertRecord and DeleteRecord
 * take their values as arguments and never read or change the instance's properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    public class DSRecent
    {
        /// <summary>
        /// Database gateway for this instance and for every item it loads. All reads, writes and
        /// timestamp conversions go through it.
        /// </summary>
        private IDatabase oDB = null;
        
		/// <summary>
		/// DebuggerBrowsable Never hides each backing field from the debugger's variable view, so
		/// only the matching property is shown.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrID;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrUserID;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrAppID;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrSubNumber;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrSource;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrCreatedBy;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? mdatCreatedTS;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrModifiedBy;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? mdatModifiedTS;

        public DSRecent(IDatabase databaseImpl)
        {
            this.oDB = databaseImpl;
        }

        public string ID
        {
            get { return this.mstrID; }
            set { this.mstrID = value; }
        }

        public string UserID
        {
            get { return this.mstrUserID; }
            set { this.mstrUserID = value; }
        }

        public string AppID
        {
            get { return this.mstrAppID; }
            set { this.mstrAppID = value; }
        }

        public string SubNumber
        {
            get { return this.mstrSubNumber; }
            set { this.mstrSubNumber = value; }
        }

        public string Source
        {
            get { return this.mstrSource; }
            set { this.mstrSource = value; }
        }

        public string CreatedBy
        {
            get { return this.mstrCreatedBy; }
            set { this.mstrCreatedBy = value; }
        }

        public DateTime? CreatedTS
        {
            get { return this.mdatCreatedTS; }
            set { this.mdatCreatedTS = value; }
        }

        public string ModifiedBy
        {
            get { return this.mstrModifiedBy; }
            set { this.mstrModifiedBy = value; }
        }

        public DateTime? ModifiedTS
        {
            get { return this.mdatModifiedTS; }
            set { this.mdatModifiedTS = value; }
        }

        /// <summary>
        /// Returns every row the sel_recent command yields for userID, in DataTable order. A null
        /// table gives an empty list rather than null, so callers can loop without a check. For
        /// example, three rows give three DSRecent objects, all sharing this instance's oDB.
        /// </summary>
        public List<DSRecent> LoadAllRecords(string userID)
        {
            List<DSRecent> oItems = new List<DSRecent>();

            // Build parameters
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            string strSQL = "sel_recent";
            oParameters.Add(new DatabaseParameter("user_id", userID));

            // Load data
            DataTable dtData = oDB.GetTableData(strSQL, oParameters);
            if (dtData != null)
            {
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow drRow = dtData.Rows[i];
                    // The item gets the same oDB so that InitProperties can convert its timestamps
                    // and the item can run later calls.
                    DSRecent item = new DSRecent(oDB);
                    item.InitProperties(drRow);
                    oItems.Add(item);
                }
            }
            return oItems;
        }

        /// <summary>
        /// Adds one entry under an ID generated by TextOption.Get34BitGUID and returns whatever
        /// oDB.Execute reports. That ID is neither returned nor stored on this instance, so a
        /// caller that needs it has to reload the entries.
        /// </summary>
        public int InsertRecord(string userID, string appID, string subNum, string source, string createdUser)
        {
            // The clock is read once, in UTC, and that value feeds both created_ts and
            // modified_ts, so a new entry starts with equal timestamps.
            DateTime datCurrDate = DateTime.Now.ToUniversalTime();
            string strID = TextOption.Get34BitGUID();

            // Save recent entry
            string strSQL = "ins_recent";
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("id", strID));
            oParameters.Add(new DatabaseParameter("user_id", userID));
            oParameters.Add(new DatabaseParameter("app_id", appID));
            oParameters.Add(new DatabaseParameter("sub_num", subNum));
            oParameters.Add(new DatabaseParameter("source", source));
            oParameters.Add(new DatabaseParameter("created_ts", datCurrDate, DatabaseParamType.Date));
            // createdUser fills both the creator and the modifier columns.
            oParameters.Add(new DatabaseParameter("created_by", createdUser));
            oParameters.Add(new DatabaseParameter("modified_ts", datCurrDate, DatabaseParamType.Date));
            oParameters.Add(new DatabaseParameter("modified_by", createdUser));
            int intResult = oDB.Execute(strSQL, oParameters);

            return intResult;
        }

        /// <summary>
        /// Removes the entry whose id equals ID through del_recent_info and returns Execute's
        /// result.
        /// </summary>
        public int DeleteRecord(string ID)
        {
            DateTime datCurrDate = DateTime.Now.ToUniversalTime();

            // Delete recent entry
            string strSQL = "del_recent_info";
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("id", ID));
            int intResult = oDB.Execute(strSQL, oParameters);

            return intResult;
        }

		/// <summary>
		/// Copies one row into the properties. A column holding DBNull becomes an empty string
		/// through DBNull.ToString; the ?? only applies if the indexer returns null. Timestamps are
		/// passed to oDB.ToDateTimeObject as text, so their parsing depends on the database
		/// implementation. A column name missing from the row makes the DataRow indexer throw.
		/// </summary>
		private void InitProperties(DataRow drRow)
        {
            this.ID = drRow["id"]?.ToString() ?? string.Empty;
            this.UserID = drRow["user_id"]?.ToString() ?? string.Empty;
            this.AppID = drRow["app_id"]?.ToString() ?? string.Empty;
            this.SubNumber = drRow["sub_num"]?.ToString() ?? string.Empty;
            this.Source = drRow["source"]?.ToString() ?? string.Empty;
            this.CreatedBy = drRow["created_by"]?.ToString() ?? string.Empty;
            this.ModifiedBy = drRow["modified_by"]?.ToString() ?? string.Empty;
            this.CreatedTS = this.oDB.ToDateTimeObject(drRow["created_ts"]?.ToString() ?? string.Empty);
            this.ModifiedTS = this.oDB.ToDateTimeObject(drRow["modified_ts"]?.ToString() ?? string.Empty);
        }
    }
}
