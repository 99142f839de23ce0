using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysAdmin
{
    /// <summary>
    /// Data-access object for the settings table (Sys_PROP) of the common database: name/value
    /// rows such as the mail server settings.
    /// </summary>
    public class SysSettings
    {
        IDatabase database = null;

        public SysSettings(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        public string PropID { get; set; }
        public string PropName { get; set; }
        public string PropValue { get; set; }

        public List<SysSettings> LoadAllSettings()
        {
            List<SysSettings> list = new List<SysSettings>();
            DataTable dt = database.GetTableData("SELECT PropID, PropName, PropValue FROM Sys_PROP", new List<DatabaseParameter>());
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    SysSettings item = new SysSettings(database);
                    item.PropID = (dr["PropID"] ?? string.Empty).ToString();
                    item.PropName = (dr["PropName"] ?? string.Empty).ToString();
                    item.PropValue = (dr["PropValue"] ?? string.Empty).ToString();
                    list.Add(item);
                }
            }
            return list;
        }

        public int DeleteAll()
        {
            return database.Execute("DELETE FROM Sys_PROP", new List<DatabaseParameter>());
        }

        public int InsertRecord(string propName, string propValue, string createdUser)
        {
            DateTime currTime = DateTime.Now.ToUniversalTime();
            string qry = "INSERT INTO Sys_PROP (PropID, PropName, PropValue, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (@PropID, @PropName, @PropValue, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy)";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@PropID", TextOption.Get34BitGUID()));
            dbParams.Add(new DatabaseParameter("@PropName", propName));
            dbParams.Add(new DatabaseParameter("@PropValue", propValue));
            dbParams.Add(new DatabaseParameter("@CreatedTS", currTime, DatabaseParamType.DateTime));
            dbParams.Add(new DatabaseParameter("@CreatedBy", createdUser));
            dbParams.Add(new DatabaseParameter("@ModifiedTS", currTime, DatabaseParamType.DateTime));
            dbParams.Add(new DatabaseParameter("@ModifiedBy", createdUser));
            return database.Execute(qry, dbParams);
        }
    }
}
