using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Common;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysAdmin
{
    /// <summary>
    /// Data-access object for the SysDatastore table of the common database, where each row is
    /// one data store: its folder, its sign-in mode and, for directory sign-in, the LDAP server
    /// it authenticates against. An instance carries one row and also runs the queries.
    /// </summary>
    public class SysDatastore
    {
        IDatabase database = null;

        public SysDatastore(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        public string DatasoreID { get; set; }
        public string DatasoreName { get; set; }
        public string DatasorePath { get; set; }
        public string Comments { get; set; }
        public string AuthMode { get; set; }
        public string LdapServer { get; set; }
        public string LdapPort { get; set; }
        public string LdapContext { get; set; }
        public string LdapAdminUser { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedTS { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedTS { get; set; }

        /// <summary>
        /// A data store of the workspace type signs its users in through its LDAP server.
        /// </summary>
        public bool IsLDAPAuth
        {
            get { return TextOption.TextEquals(AuthMode, SysConstants.eWorkspace); }
        }

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public SysDatastore Load(string datastoreID)
        {
            string qry = "SELECT * FROM SysDatastore WHERE DatastoreID=@DID ";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@DID", datastoreID));
            DataRow dr = database.GetTableDataRecord(qry, dbParams);
            if (dr == null)
                return null;
            SysDatastore item = new SysDatastore(database);
            item.ToRecord(dr);
            return item;
        }

        public List<SysDatastore> LoadAllDatastoreList()
        {
            return LoadList("SELECT * FROM SysDatastore ORDER BY DatastoreName ", new List<DatabaseParameter>());
        }

        public List<SysDatastore> LoadActiveDatastoreList()
        {
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@IsA", TextOption.GetStringFromBool(true)));
            return LoadList("SELECT * FROM SysDatastore WHERE IsActive=@IsA ORDER BY DatastoreName ", dbParams);
        }

        private List<SysDatastore> LoadList(string qry, List<DatabaseParameter> dbParams)
        {
            List<SysDatastore> list = new List<SysDatastore>();
            DataTable dt = database.GetTableData(qry, dbParams);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    SysDatastore item = new SysDatastore(database);
                    item.ToRecord(dt.Rows[i]);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// A new data store is active. Created and modified stamps share one UTC value.
        /// </summary>
        public int InsertRecord(string datastoreID, string datastoreName, string datastorePath, string comments, string authMode, string createdUser,
                                string ldapServer, string ldapPort, string ldapContext, string ldapAdminUser)
        {
            DateTime dateTimeNow = DateTime.Now.ToUniversalTime();
            string qry = "INSERT INTO SysDatastore(DatastoreID,DatastoreName,DatastorePath,Comments,AuthMode,LdapServer,LdapPort,LdapContext,LdapAdminUser,IsActive,CreatedBy,CreatedTS,ModifiedBy,ModifiedTS) " +
                         "VALUES(@DID,@DName,@DPath,@Comments,@AuthMode,@LServer,@LPort,@LContext,@LAdmin,@IsA,@CBy,@CTS,@MBy,@MTS) ";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@DID", datastoreID));
            dbParams.Add(new DatabaseParameter("@DName", datastoreName));
            dbParams.Add(new DatabaseParameter("@DPath", datastorePath));
            dbParams.Add(new DatabaseParameter("@Comments", comments));
            dbParams.Add(new DatabaseParameter("@AuthMode", authMode));
            dbParams.Add(new DatabaseParameter("@LServer", ldapServer));
            dbParams.Add(new DatabaseParameter("@LPort", ldapPort));
            dbParams.Add(new DatabaseParameter("@LContext", ldapContext));
            dbParams.Add(new DatabaseParameter("@LAdmin", ldapAdminUser));
            dbParams.Add(new DatabaseParameter("@IsA", TextOption.GetStringFromBool(true)));
            dbParams.Add(new DatabaseParameter("@CBy", createdUser));
            dbParams.Add(new DatabaseParameter("@CTS", dateTimeNow, DatabaseParamType.DateTime));
            dbParams.Add(new DatabaseParameter("@MBy", createdUser));
            dbParams.Add(new DatabaseParameter("@MTS", dateTimeNow, DatabaseParamType.DateTime));
            return database.Execute(qry, dbParams);
        }

        public int EditRecord(string datastoreID, string datastoreName, string datastorePath, string comments, string authMode, string modifiedUser,
                              string ldapServer, string ldapPort, string ldapContext, string ldapAdminUser)
        {
            string qry = "UPDATE SysDatastore SET DatastoreName=@DName,DatastorePath=@DPath,Comments=@Comments,AuthMode=@AuthMode,LdapServer=@LServer," +
                         "LdapPort=@LPort,LdapContext=@LContext,LdapAdminUser=@LAdmin,ModifiedBy=@MBy,ModifiedTS=@MTS WHERE DatastoreID=@DID ";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@DName", datastoreName));
            dbParams.Add(new DatabaseParameter("@DPath", datastorePath));
            dbParams.Add(new DatabaseParameter("@Comments", comments));
            dbParams.Add(new DatabaseParameter("@AuthMode", authMode));
            dbParams.Add(new DatabaseParameter("@LServer", ldapServer));
            dbParams.Add(new DatabaseParameter("@LPort", ldapPort));
            dbParams.Add(new DatabaseParameter("@LContext", ldapContext));
            dbParams.Add(new DatabaseParameter("@LAdmin", ldapAdminUser));
            dbParams.Add(new DatabaseParameter("@MBy", modifiedUser));
            dbParams.Add(new DatabaseParameter("@MTS", DateTime.Now.ToUniversalTime(), DatabaseParamType.DateTime));
            dbParams.Add(new DatabaseParameter("@DID", datastoreID));
            return database.Execute(qry, dbParams);
        }

        private void ToRecord(DataRow dr)
        {
            DatasoreID = (dr["DatastoreID"] ?? string.Empty).ToString();
            DatasoreName = (dr["DatastoreName"] ?? string.Empty).ToString();
            DatasorePath = (dr["DatastorePath"] ?? string.Empty).ToString();
            Comments = (dr["Comments"] ?? string.Empty).ToString();
            AuthMode = (dr["AuthMode"] ?? string.Empty).ToString();
            LdapServer = (dr["LdapServer"] ?? string.Empty).ToString();
            LdapPort = (dr["LdapPort"] ?? string.Empty).ToString();
            LdapContext = (dr["LdapContext"] ?? string.Empty).ToString();
            LdapAdminUser = (dr["LdapAdminUser"] ?? string.Empty).ToString();
            IsActive = TextOption.GetBoolFromString((dr["IsActive"] ?? string.Empty).ToString());
            CreatedBy = (dr["CreatedBy"] ?? string.Empty).ToString();
            ModifiedBy = (dr["ModifiedBy"] ?? string.Empty).ToString();
            CreatedTS = database.ToDateTimeObject((dr["CreatedTS"] ?? string.Empty).ToString());
            ModifiedTS = database.ToDateTimeObject((dr["ModifiedTS"] ?? string.Empty).ToString());
        }
    }
}
