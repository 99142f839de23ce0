using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysAdmin
{
    /// <summary>
    /// Data-access object for the SysUser table of the common database: the system
    /// administrators, who sign in without a data store. Passwords are stored as checksums.
    /// </summary>
    public class SysUser
    {
        IDatabase database = null;

        public SysUser(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedTS { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedTS { get; set; }

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public SysUser Load(string userID)
        {
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UID", userID));
            return LoadOne("SELECT * FROM SysUser WHERE UserID=@UID ", dbParams);
        }

        /// <summary>
        /// Returns null when no row has this user name.
        /// </summary>
        public SysUser LoadFromUserName(string userName)
        {
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UName", userName));
            return LoadOne("SELECT * FROM SysUser WHERE UserName=@UName ", dbParams);
        }

        private SysUser LoadOne(string qry, List<DatabaseParameter> dbParams)
        {
            DataRow dr = database.GetTableDataRecord(qry, dbParams);
            if (dr == null)
                return null;
            SysUser item = new SysUser(database);
            item.UserID = (dr["UserID"] ?? string.Empty).ToString();
            item.UserName = (dr["UserName"] ?? string.Empty).ToString();
            item.Password = (dr["Password"] ?? string.Empty).ToString();
            item.CreatedBy = (dr["CreatedBy"] ?? string.Empty).ToString();
            item.ModifiedBy = (dr["ModifiedBy"] ?? string.Empty).ToString();
            item.CreatedTS = database.ToDateTimeObject((dr["CreatedTS"] ?? string.Empty).ToString());
            item.ModifiedTS = database.ToDateTimeObject((dr["ModifiedTS"] ?? string.Empty).ToString());
            return item;
        }

        public int UpdatePassword(string userID, string password)
        {
            string qry = "UPDATE SysUser SET [Password]=@Password,ModifiedTS=@MTS WHERE UserID=@UID ";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@Password", password));
            dbParams.Add(new DatabaseParameter("@MTS", DateTime.Now.ToUniversalTime(), DatabaseParamType.DateTime));
            dbParams.Add(new DatabaseParameter("@UID", userID));
            return database.Execute(qry, dbParams);
        }
    }
}
