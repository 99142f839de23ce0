/*
 * Stores and reads session rows in tbSysUserActivity. InsertRecord opens a row with all its
 * timestamps set to one UTC instant and isActive written as a text flag. UpdateActivity moves
 * lastActivityTS forward, and the two close methods flip every active row of a user to inactive.
 * Load, LoadActiveSessions, LoadInactiveSessions and LoadAllActiveSessions share one SELECT shape
 * built with LoadBasicFields, so every timestamp arrives as formatted text; each row becomes a new
 * DSUserActivity filled by PopulateRecord. IsDiffTimeSpanOutOfLimit then works on such a loaded
 * record, comparing its LastActivityTS with the current UTC time.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;
using System.Data;
using System.Security.Cryptography;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// One class plays two roles: an instance built with an IDatabase runs the queries, and the
    /// records those queries return are further instances of the same class carrying that same
    /// IDatabase, so a loaded record can run the same methods.
    /// </summary>
    public class DSUserActivity
    {
        /// <summary>
        /// Set once by the constructor and handed on to every record built by the load methods; no
        /// method here checks it for null.
        /// </summary>
        private IDatabase m_DatabaseImpl = null;
        /// <summary>
        /// Written only by IsDiffTimeSpanOutOfLimit, which stores the signed time difference there,
        /// so it stays empty until that method runs on this instance.
        /// </summary>
        public string inactiveTimeDiff = string.Empty;

        public DSUserActivity(IDatabase databaseImpl)
        {
            m_DatabaseImpl = databaseImpl;
        }

        public string ActivityID { get; set; }
        public string UserID { get; set; }
        public DateTime? StartTS { get; set; }
        public DateTime? EndTS { get; set; }
        public DateTime? LastActivityTS { get; set; }
        public string IPAddress { get; set; }
        public string MachineID { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedTS { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedTS { get; set; }

        /// <summary>
        /// Returns the count from Execute. endTS and modifiedBy are not part of the INSERT, so the
        /// row gets whatever the table gives those columns, and activityID comes from the caller
        /// rather than being generated here.
        /// </summary>
        public int InsertRecord(string activityID, string userID, string ipAddress, string machineID, bool isActive, string createdUser)
        {
            // One instant, converted to UTC, feeds createdTS, startTS, lastActivityTS and
            // modifiedTS, so a fresh row has all four equal.
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            string sqlCommand = "INSERT INTO tbSysUserActivity "
                                + "(activityID, userID, ipAddress, machineID, isActive, createdBy, createdTS, startTS, lastActivityTS, modifiedTS) "
                                + "VALUES "
                                + "(@activityID, @userID, @ipAddress, @machineID, @isActive, @createdBy, @createdTS, @startTS, @lastActivityTS, @modifiedTS)";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("activityID", activityID));
            parameters.Add(new DatabaseParameter("userID", userID));
            parameters.Add(new DatabaseParameter("ipAddress", ipAddress));
            parameters.Add(new DatabaseParameter("machineID", machineID));
            // isActive is stored as a text flag; LoadSessionByStatus and the close methods match
            // it against TextOption's DB_Bool_Yes and DB_Bool_No, the values this conversion gives.
            parameters.Add(new DatabaseParameter("isActive", TextOption.GetStringFromBool(isActive)));
            parameters.Add(new DatabaseParameter("createdBy", createdUser));

            parameters.Add(new DatabaseParameter("createdTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("startTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("lastActivityTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Returns null when no row matches, so callers must check before using the result.
        /// </summary>
        public DSUserActivity Load(string activityID)
        {
            DSUserActivity newIns = null;

            // The SELECT names every column PopulateRecord reads; if one is dropped here, the
            // DataRow indexer throws when PopulateRecord asks for it.
            string sqlCommand = "SELECT activityID, userID, startTS, endTS, lastActivityTS, " + LoadBasicFields() + " FROM tbSysUserActivity WHERE activityID = @activityID";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("activityID", activityID));
            DataRow rowData = m_DatabaseImpl.GetTableDataRecord(sqlCommand, parameters);
            if (rowData != null)
            {
                newIns = new DSUserActivity(m_DatabaseImpl);
                newIns.PopulateRecord(rowData);
            }
            return newIns;
        }

        public List<DSUserActivity> LoadActiveSessions(string userID)
        {
            List<DSUserActivity> accessSessions = LoadSessionByStatus(userID, true);
            return accessSessions;
        }

        public List<DSUserActivity> LoadInactiveSessions(string userID)
        {
            List<DSUserActivity> accessSessions = LoadSessionByStatus(userID, false);
            return accessSessions;
        }

        /// <summary>
        /// Both public wrappers end here. The result is never null: an empty list stands for either
        /// no matching rows or a null table from GetTableData.
        /// </summary>
        private List<DSUserActivity> LoadSessionByStatus(string userID, bool loadActiveSessions)
        {
            List<DSUserActivity> accessSessions = new List<DSUserActivity>();

            string sqlCommand = "SELECT activityID, userID, startTS, endTS, lastActivityTS, " + LoadBasicFields() + " FROM tbSysUserActivity WHERE userID = @userID AND isActive = @isActive";
            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("userID", userID));

            DataTable tableData;
            // The flag must stay in step with what InsertRecord writes.
            if (loadActiveSessions == true)
            {
                parameters.Add(new DatabaseParameter("isActive", TextOption.DB_Bool_Yes));
            }
            else
            {
                parameters.Add(new DatabaseParameter("isActive", TextOption.DB_Bool_No));
            }
            tableData = m_DatabaseImpl.GetTableData(sqlCommand, parameters);

            if (tableData != null)
            {
                for (int i = 0; i < tableData.Rows.Count; i++)
                {
                    DataRow rowData = tableData.Rows[i];
                    DSUserActivity userActivity = new DSUserActivity(m_DatabaseImpl);
                    userActivity.PopulateRecord(rowData);
                    accessSessions.Add(userActivity);
                }
            }
            return accessSessions;
        }

        /// <summary>
        /// Unlike LoadSessionByStatus it has no userID filter, so it returns the active rows of all
        /// users; the result is an empty list rather than null when nothing matches.
        /// </summary>
        public List<DSUserActivity> LoadAllActiveSessions()
        {
            List<DSUserActivity> accessSessions = new List<DSUserActivity>();


            string sqlCommand = "SELECT activityID, userID, startTS, endTS, lastActivityTS, " + LoadBasicFields() + " FROM tbSysUserActivity WHERE isActive = @isActive";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("isActive", TextOption.DB_Bool_Yes));
            DataTable tableData = m_DatabaseImpl.GetTableData(sqlCommand, parameters);

            if (tableData != null)
            {
                for (int i = 0; i < tableData.Rows.Count; i++)
                {
                    DataRow rowData = tableData.Rows[i];
                    DSUserActivity userActivity = new DSUserActivity(m_DatabaseImpl);
                    userActivity.PopulateRecord(rowData);
                    accessSessions.Add(userActivity);
                }
            }
            return accessSessions;
        }

        /// <summary>
        /// Moves lastActivityTS and modifiedTS to the same UTC instant and returns whatever count
        /// Execute reports. isActive is not touched, so a row already closed by CloseActivity is
        /// updated all the same.
        /// </summary>
        public int UpdateActivity(string activityID, string modifiedUserName)
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            string sqlCommand = "UPDATE tbSysUserActivity SET "
                                    + "lastActivityTS = @lastActivityTS, "
                                    + "modifiedBy = @modifiedBy, "
                                    + "modifiedTS = @modifiedTS "
                                    + "WHERE activityID = @activityID";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("lastActivityTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("modifiedBy", modifiedUserName));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("activityID", activityID));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Closes every active session of the user, not just one. The SET value and the WHERE value
        /// use different parameter names because both refer to isActive but carry "N" and "Y".
        /// </summary>
        public int CloseActivity(string userID, string modifiedUserName)
        {
            // This UTC stamp feeds modifiedTS only; unlike InsertRecord, the close leaves
            // lastActivityTS and endTS as they were.
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            string sqlCommand = "UPDATE tbSysUserActivity SET "
                                    + "isActive = @isActive, "
                                    + "modifiedBy = @modifiedBy, "
                                    + "modifiedTS = @modifiedTS "
                                    + "WHERE userID = @userID AND isActive = @whereIsActive";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("isActive", TextOption.DB_Bool_No));
            parameters.Add(new DatabaseParameter("modifiedBy", modifiedUserName));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("userID", userID));
            parameters.Add(new DatabaseParameter("whereIsActive", TextOption.DB_Bool_Yes));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Runs the same statement as CloseActivity: every active row of the user is set to "N".
        /// </summary>
        public int CloseAllActiveActivities(string userID, string modifiedUserName)
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            string sqlCommand = "UPDATE tbSysUserActivity SET "
                                    + "isActive = @isActive, "
                                    + "modifiedBy = @modifiedBy, "
                                    + "modifiedTS = @modifiedTS "
                                    + "WHERE userID = @userID AND isActive = @whereIsActive";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("isActive", TextOption.DB_Bool_No));
            parameters.Add(new DatabaseParameter("modifiedBy", modifiedUserName));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("userID", userID));
            parameters.Add(new DatabaseParameter("whereIsActive", TextOption.DB_Bool_Yes));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Needs LastActivityTS to be set, as PopulateRecord does on a loaded record, because
        /// .Value on a null LastActivityTS throws InvalidOperationException. The test is strict:
        /// with limitSeconds 300, a gap of 400 seconds returns true, while a gap of exactly 300
        /// returns false.
        /// </summary>
        public bool IsDiffTimeSpanOutOfLimit(int limitSeconds)
        {
            bool isOutOfLimit = false;
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            // Current UTC time minus the stored time; the result is negative if the stored time
            // lies ahead of now.
            TimeSpan timeDiffTS = dateTimeNow - LastActivityTS.Value;
            // Taken before Math.Abs, so the string keeps its sign; a gap of 400 seconds reads
            // "00:06:40".
            inactiveTimeDiff = timeDiffTS.ToString();
            double timeDiffSecs = timeDiffTS.TotalSeconds;

            // Makes a stored time 400 seconds in the future count the same as one 400 seconds in
            // the past.
            timeDiffSecs = Math.Abs(timeDiffSecs);
            if (timeDiffSecs > limitSeconds)
            {
                isOutOfLimit = true;
            }

            return isOutOfLimit;
        }

        /// <summary>
        /// Expects every column that Load's SELECT lists. A DBNull column becomes an empty string,
        /// since DBNull.ToString gives "", so the ?? fallback covers only a null indexer result.
        /// </summary>
        private void PopulateRecord(DataRow recordRowData)
        {
            this.ActivityID = recordRowData["activityID"]?.ToString() ?? string.Empty;
            this.UserID = recordRowData["userID"]?.ToString() ?? string.Empty;
            this.IPAddress = recordRowData["ipAddress"]?.ToString() ?? string.Empty;
            this.MachineID = recordRowData["machineID"]?.ToString() ?? string.Empty;
            // Reverses the text-flag conversion that InsertRecord applies to isActive.
            this.IsActive = TextOption.GetBoolFromString(recordRowData["isActive"]?.ToString() ?? string.Empty);
            this.CreatedBy = recordRowData["createdBy"]?.ToString() ?? string.Empty;
            this.ModifiedBy = recordRowData["modifiedBy"]?.ToString() ?? string.Empty;

            // The five timestamps arrive as text produced by the Format expressions of
            // LoadBasicFields, so the pattern there and this parser must agree.
            this.StartTS = TextOption.ParseTimeStampFromString(recordRowData["startTS"]?.ToString() ?? string.Empty);
            this.EndTS = TextOption.ParseTimeStampFromString(recordRowData["endTS"]?.ToString() ?? string.Empty);
            this.LastActivityTS = TextOption.ParseTimeStampFromString(recordRowData["lastActivityTS"]?.ToString() ?? string.Empty);
            this.CreatedTS = TextOption.ParseTimeStampFromString(recordRowData["createdTS"]?.ToString() ?? string.Empty);
            this.ModifiedTS = TextOption.ParseTimeStampFromString(recordRowData["modifiedTS"]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Returns the shared tail of the SELECT lists: five plain columns, followed by the five
        /// timestamp columns, each wrapped in a Format call.
        /// </summary>
        private string LoadBasicFields()
        {
            string sqlCommand = "ipAddress, machineID, isActive, createdBy, modifiedBy";
            List<string> dbColumName = new List<string>();
            dbColumName.Add("startTS");
            dbColumName.Add("endTS");
            dbColumName.Add("lastActivityTS");
            dbColumName.Add("createdTS");
            dbColumName.Add("modifiedTS");

            for (int i = 0; i < dbColumName.Count; i++)
            {
                string columName = dbColumName[i];
                // {0} is the source column and {1} the alias. Passing the same name for both keeps
                // each alias equal to its column name, which is what PopulateRecord indexes by;
                // for startTS this yields "Format(tbSysUserActivity.startTS, 'dd-mm-yyyy
                // hh:nn:ss') as startTS".
                string pattern = "Format(tbSysUserActivity.{0}, 'dd-mm-yyyy hh:nn:ss') as {1}";
                string replacePattern = string.Format(pattern, columName, columName);
                // Each piece is prefixed with a comma because the fixed list above already ends in
                // a column.
                sqlCommand += (", " + replacePattern);
            }

            return sqlCommand;
        }
    }
}
