using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Xml;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access class for tblSystemRole that also serves as the row object: each loaded record
    /// becomes a new DSRole sharing the same IDatabase, so lists it returns can run further queries
    /// themselves.
    /// </summary>
    public class DSRole
    {
        #region Constructor and Variable Section

        /// <summary>
        /// Defined global variable to handling all database related activities
        /// </summary>
        private IDatabase _databaseImpl = null;

        /// <summary>
        /// The database object is stored as given and used by every query and by ToDateTimeObject
        /// when rows are read, so a null argument only fails on first use.
        /// </summary>
        public DSRole(IDatabase databaseImpl)
        {
            _databaseImpl = databaseImpl;
        }

        #endregion

        #region Private Properties Variables
        /// <summary>
        /// Variable for public properties [RoleID] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _roleID;
        /// <summary>
        /// Variable for public properties [RoleName] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _roleName;
        /// <summary>
        /// Variable for public properties [BAGroupID] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _bAGroupID;
        /// <summary>
        /// Variable for public properties [IsAdmin] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _isAdmin;
        /// <summary>
        /// Variable for public properties [ModuleVal] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _moduleVal;
        /// <summary>
        /// Variable for public properties [ModulePub] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _modulePub;
        /// <summary>
        /// Variable for public properties [ModuleView] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _moduleView;
        /// <summary>
        /// Variable for public properties [ModuleTools] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _moduleTools;
        /// <summary>
        /// Variable for public properties [CreatedBy] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _createdBy;
        /// <summary>
        /// Variable for public properties [CreatedTS] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? _createdTS;
        /// <summary>
        /// Variable for public properties [ModifiedBy] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _modifiedBy;
        /// <summary>
        /// Variable for public properties [ModifiedTS] in Table [tblSystemRole];
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? _modifiedTS;

        #endregion

        #region Public Properties Variables
        /// <summary>
        /// RoleID property in Table [tblSystemRole];
        /// This property is Primary Key;
        /// </summary>
        public string RoleID
        {
            get { return _roleID; }
            set { _roleID = value; }
        }
        /// <summary>
        /// RoleName property in Table [tblSystemRole];
        /// </summary>
        public string RoleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }
        /// <summary>
        /// BAGroupID property in Table [tblSystemRole];
        /// </summary>
        public string BAGroupID
        {
            get { return _bAGroupID; }
            set { _bAGroupID = value; }
        }
        /// <summary>
        /// IsAdmin property in Table [tblSystemRole];
        /// </summary>
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { _isAdmin = value; }
        }
        /// <summary>
        /// ModuleVal property in Table [tblSystemRole];
        /// </summary>
        public string ModuleVal
        {
            get { return _moduleVal; }
            set { _moduleVal = value; }
        }
        /// <summary>
        /// ModulePub property in Table [tblSystemRole];
        /// </summary>
        public string ModulePub
        {
            get { return _modulePub; }
            set { _modulePub = value; }
        }
        /// <summary>
        /// ModuleView property in Table [tblSystemRole];
        /// </summary>
        public string ModuleView
        {
            get { return _moduleView; }
            set { _moduleView = value; }
        }
        /// <summary>
        /// ModuleTools property in Table [tblSystemRole];
        /// </summary>
        public string ModuleTools
        {
            get { return _moduleTools; }
            set { _moduleTools = value; }
        }
        /// <summary>
        /// CreatedBy property in Table [tblSystemRole];
        /// </summary>
        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }
        /// <summary>
        /// CreatedTS property in Table [tblSystemRole];
        /// </summary>
        public DateTime? CreatedTS
        {
            get { return _createdTS; }
            set { _createdTS = value; }
        }
        /// <summary>
        /// ModifiedBy property in Table [tblSystemRole];
        /// </summary>
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { _modifiedBy = value; }
        }
        /// <summary>
        /// ModifiedTS property in Table [tblSystemRole];
        /// </summary>
        public DateTime? ModifiedTS
        {
            get { return _modifiedTS; }
            set { _modifiedTS = value; }
        }
        #endregion

        #region Query and Execute Database Data
        /// <summary>
        /// Load all avaibale records of [tblSystemRole]
        /// </summary>
        /// <returns></returns>
        public List<DSRole> LoadAllRecords()
        {
            // An empty list, never null, is returned when the query yields no table, so callers
            // can loop without a null check.
            List<DSRole> dSListsItems = new List<DSRole>();
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            //
            string sqlCmd = @"select * from tblSystemRole order by RoleID asc; ";
            //
            DataTable dtb = _databaseImpl.GetTableData(sqlCmd, dSList);
            // A null table is treated the same as zero rows.
            if (dtb != null)
            {
                for (int i = 0; i < dtb.Rows.Count; i++)
                {
                    DataRow dRow = dtb.Rows[i];
                    //
                    DSRole ds = new DSRole(_databaseImpl);
                    // Each row gets its own instance; the loader's own properties are never
                    // touched, so one DSRole can load many times without state carrying over.
                    ds.setSingleData(dRow);
                    //
                    dSListsItems.Add(ds);
                }
            }

            return dSListsItems;
        }

        /// <summary>
        /// Get single record in [tblSystemRole] with Primary key
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public DSRole LoadRecord(string roleID)
        {
            // Stays null when no row matches the key, so callers must check before reading
            // properties.
            DSRole ds = null;
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            //
            string sqlCmd = @"select * from tblSystemRole where(RoleID=@RoleID) ; ";
            //
            dSList.Add(new DatabaseParameter("RoleID", roleID));
            //
            DataRow dtb = _databaseImpl.GetTableDataRecord(sqlCmd, dSList);
            if (dtb != null)
            {
                ds = new DSRole(_databaseImpl);
                ds.setSingleData(dtb);
            }

            return ds;
        }

        /// <summary>
        /// Insert record into [tblSystemRole]
        /// </summary>
        /// <returns></returns>
        public int InsertRecord(string roleID, string roleName, string baGroupID, bool isAdmin, string val, string pub,
            string view, string tools, string createdUser)
        {
            // Created and modified stamps share this one UTC value, so a new row shows identical
            // CreatedTS and ModifiedTS until its first edit.
            DateTime timeStamp = DateTime.Now.ToUniversalTime();
            //
            string sqlCmd = @"insert into tblSystemRole(RoleID,RoleName,BAGroupID,IsAdmin,ModuleVal,ModulePub,ModuleView,ModuleTools,CreatedTS    ,CreatedBy   ,ModifiedTS   ,ModifiedBy   )" +
                                       @" values(@RoleID,@RoleName,@BAGroupID,@IsAdmin,@ModuleVal,@ModulePub,@ModuleView,@ModuleTools,@CreatedTS    ,@CreatedBy,@ModifiedTS   ,@ModifiedBy); ";
            //
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            dSList.Add(new DatabaseParameter("RoleID", roleID));
            dSList.Add(new DatabaseParameter("RoleName", roleName));
            dSList.Add(new DatabaseParameter("BAGroupID", baGroupID));
            // IsAdmin is stored as text through TextOption, and setSingleData reads it back with
            // the matching GetBoolFromString, so the two must stay paired.
            dSList.Add(new DatabaseParameter("IsAdmin", TextOption.GetStringFromBool(isAdmin)));
            dSList.Add(new DatabaseParameter("ModuleVal", val));
            dSList.Add(new DatabaseParameter("ModulePub", pub));
            dSList.Add(new DatabaseParameter("ModuleView", view));
            dSList.Add(new DatabaseParameter("ModuleTools", tools));
            dSList.Add(new DatabaseParameter("CreatedTS", timeStamp, DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("CreatedBy", createdUser));
            // ModifiedBy starts as the creator so both audit pairs are filled on insert.
            dSList.Add(new DatabaseParameter("ModifiedTS", timeStamp, DatabaseParamType.Time));
            dSList.Add(new DatabaseParameter("ModifiedBy", createdUser));
            //
            int iResult = _databaseImpl.Execute(sqlCmd, dSList);

            // Returns whatever Execute reports, normally rows affected; a duplicate RoleID is left
            // to the database to reject.
            return iResult;
        }

        /// <summary>
        /// Update existing record in [tblSystemRole]
        /// </summary>
        /// <returns></returns>
        public int EditRecord(string roleID, string roleName, string baGroupID, bool isAdmin, string val, string pub,
            string view, string tools, string createdUser)
        {
            // Only ModifiedTS and ModifiedBy are refreshed; CreatedTS and CreatedBy are kept by
            // leaving them out of the update.
            DateTime timeStamp = DateTime.Now.ToUniversalTime();
            //
            string sqlCmd = @"update tblSystemRole set RoleName=@RoleName,BAGroupID=@BAGroupID,IsAdmin=@IsAdmin,ModuleVal=@ModuleVal,ModulePub=@ModulePub,ModuleView=@ModuleView,ModuleTools=@ModuleTools,ModifiedTS=@ModifiedTS   ,ModifiedBy=@ModifiedBy    where(RoleID=@RoleID) ; ";
            //
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            dSList.Add(new DatabaseParameter("RoleName", roleName));
            dSList.Add(new DatabaseParameter("BAGroupID", baGroupID));
            dSList.Add(new DatabaseParameter("IsAdmin", TextOption.GetStringFromBool(isAdmin)));
            dSList.Add(new DatabaseParameter("ModuleVal", val));
            dSList.Add(new DatabaseParameter("ModulePub", pub));
            dSList.Add(new DatabaseParameter("ModuleView", view));
            dSList.Add(new DatabaseParameter("ModuleTools", tools));
            dSList.Add(new DatabaseParameter("ModifiedTS", timeStamp, DatabaseParamType.Time));
            // The createdUser argument is written as the modifier here, not as the creator.
            dSList.Add(new DatabaseParameter("ModifiedBy", createdUser));
            // Parameters are bound by position, so RoleID is added last, as it comes last in the
            // where clause.
            dSList.Add(new DatabaseParameter("RoleID", roleID));
            //
            int iResult = _databaseImpl.Execute(sqlCmd, dSList);

            // A result of zero means no role had this RoleID and nothing changed.
            return iResult;
        }

        /// <summary>
        /// Delete existing record in [tblSystemRole]
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public int DeleteRecord(string roleID)
        {
            DateTime timeStamp = DateTime.Now.ToUniversalTime();
            //
            string sqlCmd = @"delete from tblSystemRole  where(RoleID=@RoleID) ; ";
            //
            List<DatabaseParameter> dSList = new List<DatabaseParameter>();
            // Deletion is by primary key only, so at most one row goes.
            dSList.Add(new DatabaseParameter("RoleID", roleID));
            //
            int iResult = _databaseImpl.Execute(sqlCmd, dSList);

            return iResult;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Assign data from table to property value
        /// </summary>
        /// <param name="dRow"></param>
        private void setSingleData(DataRow dRow)
        {
            // The null check guards only against a C# null; a database NULL comes back as DBNull
            // and ToString gives an empty string, so every text property ends up empty rather than
            // null.
            RoleID = (dRow["RoleID"] == null) ? string.Empty : dRow["RoleID"].ToString();
            RoleName = (dRow["RoleName"] == null) ? string.Empty : dRow["RoleName"].ToString();
            BAGroupID = (dRow["BAGroupID"] == null) ? string.Empty : dRow["BAGroupID"].ToString();
            // Missing or empty IsAdmin text is passed on as an empty string, so its value depends
            // on how GetBoolFromString reads an empty string.
            IsAdmin = TextOption.GetBoolFromString((dRow["IsAdmin"] == null) ? string.Empty : dRow["IsAdmin"].ToString());
            ModuleVal = (dRow["ModuleVal"] == null) ? string.Empty : dRow["ModuleVal"].ToString();
            ModulePub = (dRow["ModulePub"] == null) ? string.Empty : dRow["ModulePub"].ToString();
            ModuleView = (dRow["ModuleView"] == null) ? string.Empty : dRow["ModuleView"].ToString();
            ModuleTools = (dRow["ModuleTools"] == null) ? string.Empty : dRow["ModuleTools"].ToString();
            CreatedBy = (dRow["CreatedBy"] == null) ? string.Empty : dRow["CreatedBy"].ToString();
            ModifiedBy = (dRow["ModifiedBy"] == null) ? string.Empty : dRow["ModifiedBy"].ToString();
            // Timestamps go through the database object's parser as text, so their format must be
            // one it accepts; an empty value is handed to it as an empty string.
            CreatedTS = _databaseImpl.ToDateTimeObject((dRow["CreatedTS"] == null) ? string.Empty : dRow["CreatedTS"].ToString());
            ModifiedTS = _databaseImpl.ToDateTimeObject((dRow["ModifiedTS"] == null) ? string.Empty : dRow["ModifiedTS"].ToString());
        }

        #endregion

        #region XML Format Procedure

        /// <summary>
        /// Get all data for this table in XML Format
        /// </summary>
        /// <returns></returns>
        public string GetAllDataXML()
        {
            // The document follows the RoleID ascending order from LoadAllRecords.
            List<DSRole> dsList = LoadAllRecords();
            //
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            //
            for (int j = 0; j < dsList.Count; j++)
            {
                DSRole currDS = dsList[j];
                //
                XmlNode rowNode = xmlDoc.CreateElement("Item");
                XMLQuery.SetAttribute(rowNode, "RoleID", currDS.RoleID);
                XMLQuery.SetAttribute(rowNode, "RoleName", currDS.RoleName);
                XMLQuery.SetAttribute(rowNode, "BAGroupID", currDS.BAGroupID);
                // IsAdmin is written with bool.ToString, giving "True" or "False", which is not
                // the stored text form used in the table.
                XMLQuery.SetAttribute(rowNode, "IsAdmin", currDS.IsAdmin.ToString());
                XMLQuery.SetAttribute(rowNode, "ModuleVal", currDS.ModuleVal);
                XMLQuery.SetAttribute(rowNode, "ModulePub", currDS.ModulePub);
                XMLQuery.SetAttribute(rowNode, "ModuleView", currDS.ModuleView);
                // Audit columns are left out of the XML; only role and module fields are exported.
                XMLQuery.SetAttribute(rowNode, "ModuleTools", currDS.ModuleTools);
                //
                xmlDoc.DocumentElement.AppendChild(rowNode);
            }

            // With no roles the result is the initial document with an empty root.
            string xmlResult = xmlDoc.OuterXml;

            return xmlResult;
        }
        #endregion

        #region Compact Procedure

        /// <summary>
        /// Get all records from this table in the format of Dictionary [ key, value ]
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAllDataDictionary()
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();
            //
            List<DSRole> gList = LoadAllRecords();
            //
            for (int j = 0; j < gList.Count; j++)
            {
                DSRole curr = gList[j];
                //
                string key = curr.RoleID.ToLower().Trim();
                if (!dicResult.ContainsKey(key))
                {
                    dicResult.Add(key, curr.RoleName);
                }
            }

            return dicResult;
        }

        #endregion
    }
}
