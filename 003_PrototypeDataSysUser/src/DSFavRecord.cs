/*
 * Keeps each user's saved favourites in the [FavRecord] table through an IDatabase passed to the
 * constructor. LoadAllRecords turns every row for a user into a new DSFavRecord through
 * LoadFromDataRow. GetNewSeralNumber reads the user's highest SerialNum and adds one. InsertRecord
 * does not compute a serial number; it takes one as an argument, so increasing numbers depend on
 * the caller getting one from GetNewSeralNumber first. InsertRecord generates the row ID itself;
 * EditRecord and DeleteRecord find a row by that ID, while DeleteRecordWithSameName matches on
 * user and name.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    public class DSFavRecord
    {
        public DSFavRecord(IDatabase databaseImpl)
        {
            this.databaseImpl = databaseImpl;
        }
        /// <summary>
        /// Shared with every DSFavRecord that LoadAllRecords creates. LoadFromDataRow uses it to
        /// convert timestamp text.
        /// </summary>
        IDatabase databaseImpl = null;
        #region Properties
        /// <summary>
        /// Table Name: FavRecord
        /// Column Name: ID
        /// SqlDbType: VARCHAR
        /// Constraint: PRIMARY KEY
        /// Description: 34-Bit GUID is generated in the backend.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string id;
        /// <summary>
        /// InsertRecord generates this value with TextOption.Get34BitGUID. EditRecord and
        /// DeleteRecord use it to find the row.
        /// </summary>
        public string ID
        {
            get { return this.id;}
            set { this.id = value;}
        }

        /// <summary>
        /// Table Name: FavRecord
        /// Column Name: UserID
        /// SqlDbType: VARCHAR
        /// Constraint: NOT NULL,INDEX
        /// Description: User ID
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string userID;
        public string UserID
        {
            get { return this.userID;}
            set { this.userID = value;}
        }

        /// <summary>
        /// Table Name: FavRecord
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
        /// Table Name: FavRecord
        /// Column Name: SubNumber
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string subNumber;
        public string SubNumber
        {
            get { return this.subNumber;}
            set { this.subNumber = value;}
        }

        /// <summary>
        /// Table Name: FavRecord
        /// Column Name: FavName
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private string favName;
        public string FavName
        {
            get { return this.favName;}
            set { this.favName = value;}
        }

        /// <summary>
        /// Table Name: FavRecord
        /// Column Name: SerialNum
        /// SqlDbType: VARCHAR
        /// Constraint: 
        /// Description:
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
        private int serialNum;
        /// <summary>
        /// Held as an int regardless of the column type in the doc comment above. LoadFromDataRow
        /// parses the column text, and InsertRecord sends the value with DatabaseParamType.Int.
        /// </summary>
        public int SerialNum
        {
            get { return this.serialNum;}
            set { this.serialNum = value;}
        }

        /// <summary>
        /// Table Name: FavRecord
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
        /// Table Name: FavRecord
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
        /// Table Name: FavRecord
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
        /// Table Name: FavRecord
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
        /// Returns every favourite of one user, in database order because the query has no ORDER
        /// BY. If no table comes back, or no rows match, the result is an empty list.
        /// </summary>
        public List<DSFavRecord> LoadAllRecords(string userID)
        {
            List<DSFavRecord> resultList = new List<DSFavRecord>();

            List<DatabaseParameter> plist = new List<DatabaseParameter>();
            string sql = "SELECT * FROM [FavRecord] WHERE UserID = @UserID";
            plist.Add(new DatabaseParameter("@UserID", userID));

            DataTable dt = databaseImpl.GetTableData(sql, plist);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Each row becomes a separate object that carries this instance's IDatabase
                    // for timestamp conversion.
                    DSFavRecord o = new DSFavRecord(databaseImpl);
                    o.LoadFromDataRow(dr);
                    resultList.Add(o);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns one more than the highest SerialNum stored for the user.
        /// </summary>
        public int GetNewSeralNumber(string userID)
        {
            int lastSerNum = 0;
            List<DatabaseParameter> plist = new List<DatabaseParameter>();
            // TOP 1 combined with descending order selects the user's largest SerialNum. For
            // example, stored values 1, 3 and 7 give "7", and the method returns 8.
            string sql = "SELECT TOP 1 SerialNum FROM [FavRecord] WHERE UserID = @UserID Order By SerialNum Desc";
            plist.Add(new DatabaseParameter("@UserID", userID));
            string serNum = databaseImpl.GetTableDataColumn(sql, plist);

            // If the returned text is not an integer, int.Parse throws and the empty catch
            // swallows the exception. lastSerNum then stays 0, so the method returns 1.
            try
            {
                lastSerNum = int.Parse(serNum);
            }
            catch { }
            
            // Nothing reserves this number. It is just the stored maximum at read time plus one,
            // and the insert that uses it is a separate call.
            lastSerNum = lastSerNum + 1;
            return lastSerNum;
        }

        /// <summary>
        /// Deletes all of the user's rows whose FavName matches exactly, however many there are.
        /// The count Execute returns is not passed back to the caller.
        /// </summary>
        public void DeleteRecordWithSameName(string userID, string favName)
        {
            List<DatabaseParameter> plist = new List<DatabaseParameter>();
            string sql = "DELETE FROM [FavRecord] WHERE UserID = @UserID AND FavName=@FavName";
            plist.Add(new DatabaseParameter("@UserID", userID));
            plist.Add(new DatabaseParameter("@FavName", favName));
            int rowAffected = databaseImpl.Execute(sql, plist);
        }

        /// <summary>
        /// Writes one favourite and returns the count from databaseImpl.Execute. The ID is
        /// generated here and is not returned to the caller. serialNum is stored exactly as given.
        /// </summary>
        public int InsertRecord(string userID, string appID, string subNum,
                                        string favName, int serialNum, string createdUser)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            string id = TextOption.Get34BitGUID();

            // The column list and the values list are matched by position. The modified columns
            // reuse @CreatedTime and @CreatedUser, so a new row starts with identical created and
            // modified stamps.
            string sql = "insert into [FavRecord] (ID, UserID, AppID, SubNumber, FavName, SerialNum, " +
                                        "CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) " +
                                        " values (@ID,@UserID,@AppID,@SubNum,@FavName,@Serial," +
                                        "@CreatedTime,@CreatedUser,@CreatedTime,@CreatedUser)";

            List<DatabaseParameter> pList = new List<DatabaseParameter>();
            pList.Add(new DatabaseParameter("@ID", id));
            pList.Add(new DatabaseParameter("@UserID", userID));
            pList.Add(new DatabaseParameter("@AppID", appID));
            pList.Add(new DatabaseParameter("@SubNum", subNum));
            pList.Add(new DatabaseParameter("@FavName", favName));
            // serialNum is bound as text tagged DatabaseParamType.Int, which leaves the conversion
            // to the IDatabase layer.
            pList.Add(new DatabaseParameter("@Serial", serialNum.ToString(), DatabaseParamType.Int));
            pList.Add(new DatabaseParameter("@CreatedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@CreatedUser", createdUser));
            pList.Add(new DatabaseParameter("@ModifiedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@ModifiedUser", createdUser));

            int rowAffected = databaseImpl.Execute(sql, pList);
            return rowAffected;
        }

        /// <summary>
        /// Renames the row with this ID and refreshes ModifiedTS and ModifiedBy. CreatedTS,
        /// CreatedBy, SerialNum and the other columns keep their values. Returns Execute's count;
        /// createdUser is written to ModifiedBy.
        /// </summary>
        public int EditRecord(string ID, string favName, string createdUser)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            string sql = "Update [FavRecord] Set FavName=@FavName, " +
                         "ModifiedTS=@ModifiedTime,ModifiedBy=@ModifiedUser WHERE ID=@ID";

            List<DatabaseParameter> pList = new List<DatabaseParameter>();
            pList.Add(new DatabaseParameter("@FavName", favName));
            pList.Add(new DatabaseParameter("@ModifiedTime", dtNow, DatabaseParamType.DateTime));
            pList.Add(new DatabaseParameter("@ModifiedUser", createdUser));
            pList.Add(new DatabaseParameter("@ID", ID));

            int rowAffected = databaseImpl.Execute(sql, pList);
            return rowAffected;
        }

        /// <summary>
        /// Removes the row with this ID and returns Execute's count. Unlike
        /// DeleteRecordWithSameName, it does not check the user.
        /// </summary>
        public int DeleteRecord(string ID)
        {
            DateTime dtNow = DateTime.Now.ToUniversalTime();
            string sql = "DELETE FROM [FavRecord] WHERE ID=@ID";

            List<DatabaseParameter> pList = new List<DatabaseParameter>();
            pList.Add(new DatabaseParameter("@ID", ID));

            int rowAffected = databaseImpl.Execute(sql, pList);
            return rowAffected;
        }

        /// <summary>
        /// Copies one DataRow into the properties. A missing column makes the indexer throw, and
        /// NULL text columns become empty strings through DBNull.ToString.
        /// </summary>
        private void LoadFromDataRow(DataRow dr)
        {
            this.ID = dr["ID"].ToString();
            this.UserID = dr["UserID"].ToString();
            this.AppID = dr["AppID"].ToString();
            this.SubNumber = dr["SubNumber"].ToString();
            this.FavName = dr["FavName"].ToString();
            // int.Parse needs a valid integer. A NULL SerialNum turns into an empty string and
            // throws a FormatException, which LoadAllRecords does not catch.
            this.SerialNum = int.Parse(dr["SerialNum"].ToString());
            this.CreatedBy = dr["CreatedBy"].ToString();
            this.ModifiedBy = dr["ModifiedBy"].ToString();
            // Timestamp text is handed to databaseImpl.ToDateTimeObject, which decides how it
            // becomes a DateTime?.
            this.CreatedTS = databaseImpl.ToDateTimeObject(dr["CreatedTS"].ToString());
            this.ModifiedTS = databaseImpl.ToDateTimeObject(dr["ModifiedTS"].ToString());
        }
        #endregion
    }
}
