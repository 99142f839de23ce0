/*
 * Reads and writes application rows and renders them as XML. A DSApplication built around an
 * IDatabase serves as the gateway. LoadAllRecords and LoadRecord run SysQueries text, create a new
 * DSApplication sharing the same IDatabase for each row, and fill it with FillInDataRecord, so the
 * returned objects are plain records. GetAllRecords, GetAllDataXML and GetAllActiveDataXML all
 * start from LoadAllRecords, either indexing the list by ID or writing one XML element per row.
 * The insert, edit, policy, writable and delete methods each build named parameters, stamp UTC
 * time where they record a modification, and return what Execute reports. No results are cached,
 * so every call goes to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Operation;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Class to handle Application Table functionalities
    /// </summary>
    public class DSApplication
    {
        /// <summary>
        /// Assigned by the constructor and handed to each record object the loaders create.
        /// FillInDataRecord also calls it to convert timestamps, so filling a record built with a
        /// null IDatabase throws NullReferenceException.
        /// </summary>
        private IDatabase dbConnection = null;
        public DSApplication(IDatabase databaseImpl)
        {
            this.dbConnection = databaseImpl;
        }

        /// <summary>
        /// Per-row values that stay null or false until FillInDataRecord or a setter runs. The
        /// flags are kept as bool here, while the database side is written through
        /// TextOption.GetStringFromBool and read back through TextOption.GetBoolFromString.
        /// </summary>
        private string appIDField;
        private string appNameField;
        private string relPath;
        private bool isActive;
        private bool isAllowRule;
        private string repoID;
        private string regionCode;
        private string appNumber;
        private string pfID;
        private string prodID;
        private string indID;
        private string notesField;
        /// <summary>
        /// Read from the COL_PUBLISHEDIT column and exported to XML under that same column name.
        /// </summary>
        private bool isPublishEditField;
        private string createdBy;
        private DateTime? createdTS;
        private string modifiedBy;
        private DateTime? modifiedTS;

        #region Get Set Properties

        public string AppID
        {
            get { return this.appIDField; }
            set { this.appIDField = value; }
        }

        public string AppName
        {
            get { return this.appNameField; }
            set { this.appNameField = value; }
        }

        public string RelPath
        {
            get { return this.relPath; }
            set { this.relPath = value; }
        }

        public bool IsActive
        {
            get { return this.isActive; }
            set { this.isActive = value; }
        }

        public bool IsAllowRule
        {
            get { return this.isAllowRule; }
            set { this.isAllowRule = value; }
        }

        public string RepoID
        {
            get { return this.repoID; }
            set { this.repoID = value; }
        }

        public string Region
        {
            get { return this.regionCode; }
            set { this.regionCode = value; }
        }

        public string AppNumber
        {
            get { return this.appNumber; }
            set { this.appNumber = value; }
        }

        public string PfID
        {
            get { return this.pfID; }
            set { this.pfID = value; }
        }

        public string ProdID
        {
            get { return this.prodID; }
            set { this.prodID = value; }
        }

        public string IndID
        {
            get { return this.indID; }
            set { this.indID = value; }
        }

        public string NOTES
        {
            get { return this.notesField; }
            set { this.notesField = value; }
        }

        public bool IsPublishEditEnabled
        {
            get { return this.isPublishEditField; }
            set { this.isPublishEditField = value; }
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
        /// Unfiltered load with an empty parameter list. A null table gives an empty list, never
        /// null, which GetAllRecords and both XML methods rely on when they loop over the result
        /// without a null check.
        /// </summary>
        public List<DSApplication> LoadAllRecords()
        {
            List<DSApplication> records = new List<DSApplication>();
            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string databaseQuery = SysQueries.GetApplicationQuery();
            DataTable rs = dbConnection.GetTableData(databaseQuery, dbParams);
            if (rs != null)
            {
                for (int tableLength = 0; tableLength < rs.Rows.Count; tableLength++)
                {
                    //Row
                    DataRow rsRow = rs.Rows[tableLength];

                    //Fill
                    DSApplication obj = new DSApplication(dbConnection);
                    obj.FillInDataRecord(rsRow);

                    //Add
                    records.Add(obj);
                }
            }
            return records;
        }

        /// <summary>
        /// Keys the loaded list by AppID lowered and trimmed, so lookups must normalise the same
        /// way: an ID stored as " App1 " is found under "app1". Dictionary.Add throws
        /// ArgumentException if two IDs collapse to the same key. AppID is never null after
        /// FillInDataRecord, so ToLower cannot fail on a DBNull ID.
        /// </summary>
        public Dictionary<string, DSApplication> GetAllRecords()
        {
            Dictionary<string, DSApplication> records = new Dictionary<string, DSApplication>();
            List<DSApplication> appList = LoadAllRecords();
            // LoadAllRecords always returns a list, so an empty table leads to an empty
            // dictionary.
            if (appList != null)
            {
                for (int appCount = 0; appCount < appList.Count; appCount++)
                {
                    DSApplication app = appList[appCount];
                    records.Add(app.AppID.ToLower().Trim(), app);
                }
            }
            return records;
        }

        /// <summary>
        /// Looks up one application by ID and returns null when no row comes back, so callers must
        /// check for null before using the result.
        /// </summary>
        public DSApplication LoadRecord(string appID)
        {
            DSApplication record = null;

            //Query
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            string databaseQuery = SysQueries.GetApplicationByIDQuery();
            dbParams.Add(new DatabaseParameter("@appid", appID));

            // GetTableDataRecord hands back a single DataRow rather than a table, so this method
            // needs no loop.
            DataRow rs = dbConnection.GetTableDataRecord(databaseQuery, dbParams);
            if (rs != null)
            {
                //Fill
                record = new DSApplication(dbConnection);
                record.FillInDataRecord(rs);
            }
            return record;
        }

        public int InsertRecord(string appID, string appName, string appNumber, string regionCode,
                        string repoID, string appPath, string pfID, string prodID, string indID, bool isActive,
                        string createdUser, string notes)
        {
            // A single UTC instant fills both the created and last-modified timestamps, and
            // createdUser fills both user columns, so a new row starts with matching audit pairs.
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.InsertApplicationQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@appid", appID));
            dbParams.Add(new DatabaseParameter("@appname", appName));
            dbParams.Add(new DatabaseParameter("@appnumber", appNumber));
            dbParams.Add(new DatabaseParameter("@region", regionCode));
            dbParams.Add(new DatabaseParameter("@repoid", repoID));
            dbParams.Add(new DatabaseParameter("@relpath", appPath));
            dbParams.Add(new DatabaseParameter("@pfid", pfID));
            dbParams.Add(new DatabaseParameter("@prodid", prodID));
            dbParams.Add(new DatabaseParameter("@indid", indID));
            dbParams.Add(new DatabaseParameter("@isactive", TextOption.GetStringFromBool(isActive)));
            dbParams.Add(new DatabaseParameter("@isobjectWrite", "N"));
            dbParams.Add(new DatabaseParameter("@createdts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@createduser", createdUser));
            dbParams.Add(new DatabaseParameter("@lastmodifiedts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@lastmodifieduser", createdUser));
            dbParams.Add(new DatabaseParameter("@notes", notes));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        public int EditRecord(string appID, string appName, string appNumber, string pfID, string prodID, string indID,
                        string appPath, bool isActive, string createdUser, string notes)
        {
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.EditApplicationQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@appname", appName));
            dbParams.Add(new DatabaseParameter("@appnumber", appNumber));
            dbParams.Add(new DatabaseParameter("@relpath", appPath));
            dbParams.Add(new DatabaseParameter("@pfid", pfID));
            dbParams.Add(new DatabaseParameter("@prodid", prodID));
            dbParams.Add(new DatabaseParameter("@indid", indID));
            dbParams.Add(new DatabaseParameter("@isactive", TextOption.GetStringFromBool(isActive)));
            dbParams.Add(new DatabaseParameter("@lastmodifiedts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@lastmodifieduser", createdUser));
            dbParams.Add(new DatabaseParameter("@notes", notes));
            dbParams.Add(new DatabaseParameter("@appid", appID));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        /// <summary>
        /// Writes only the allow-rule flag and the last-modified time and user for one application.
        /// The bool goes through the same TextOption conversion that InsertRecord and EditRecord
        /// use for isActive.
        /// </summary>
        public int UpdateSecurityPolicy(string appID, bool isAllowedPolicy, string createdUser)
        {
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.UpdateSecurityPolicyQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@isallowrule", TextOption.GetStringFromBool(isAllowedPolicy)));
            dbParams.Add(new DatabaseParameter("@lastmodifiedts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@lastmodifieduser", createdUser));
            dbParams.Add(new DatabaseParameter("@appid", appID));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        public int UpdateWritable(string appID, bool writable, string createdUser)
        {
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.UpdateWriteablePolicyQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@isobjectWrite", TextOption.GetStringFromBool(writable)));
            dbParams.Add(new DatabaseParameter("@lastmodifiedts", currentTime, DatabaseParamType.DateTimeType));
            dbParams.Add(new DatabaseParameter("@lastmodifieduser", createdUser));
            dbParams.Add(new DatabaseParameter("@appid", appID));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        public int DeleteRecord(string appID)
        {
            DateTime currentTime = DateTime.Now.ToUniversalTime();

            //Query
            string query = SysQueries.DeleteApplicationQuery();
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@appid", appID));
            int ret = dbConnection.Execute(query, dbParams);
            return ret;
        }

        /// <summary>
        /// Copies one row by the column names in AppConstants.Application, and a missing column
        /// throws ArgumentException from the DataRow indexer. DBNull text cells become empty
        /// strings, flags are parsed from their text by TextOption.GetBoolFromString, and
        /// timestamps go to dbConnection.ToDateTimeObject as text, so dbConnection must be set
        /// before this runs.
        /// </summary>
        private void FillInDataRecord(DataRow drSource)
        {
            this.AppID = drSource[AppConstants.Application.COL_APPID]?.ToString() ?? string.Empty;
            this.AppName = drSource[AppConstants.Application.COL_APPNAME]?.ToString() ?? string.Empty;
            this.RelPath = drSource[AppConstants.Application.COL_RELPATH]?.ToString() ?? string.Empty;
            this.AppNumber = drSource[AppConstants.Application.COL_APPNUMBER]?.ToString() ?? string.Empty;
            this.Region = drSource[AppConstants.Application.COL_REGION]?.ToString() ?? string.Empty;
            this.RepoID = drSource[AppConstants.Application.COL_REPOID]?.ToString() ?? string.Empty;
            this.PfID = drSource[AppConstants.Application.COL_PFID]?.ToString() ?? string.Empty;
            this.ProdID = drSource[AppConstants.Application.COL_PRODID]?.ToString() ?? string.Empty;
            this.IndID = drSource[AppConstants.Application.COL_INDID]?.ToString() ?? string.Empty;
            this.NOTES = drSource[AppConstants.Application.COL_NOTES]?.ToString() ?? string.Empty;
            this.IsAllowRule = TextOption.GetBoolFromString(drSource[AppConstants.Application.COL_ISALLOWRULE]?.ToString() ?? string.Empty);
            this.IsActive = TextOption.GetBoolFromString(drSource[AppConstants.Application.COL_ISACTIVE]?.ToString() ?? string.Empty);
            this.IsPublishEditEnabled = TextOption.GetBoolFromString(drSource[AppConstants.Application.COL_PUBLISHEDIT]?.ToString() ?? string.Empty);
            this.CreatedBy = drSource[AppConstants.Application.COL_CREATEDUSER]?.ToString() ?? string.Empty;
            this.ModifiedBy = drSource[AppConstants.Application.COL_LASTMODIFIEDUSER]?.ToString() ?? string.Empty;
            this.CreatedTS = this.dbConnection.ToDateTimeObject(drSource[AppConstants.Application.COL_CREATEDTS]?.ToString() ?? string.Empty);
            this.ModifiedTS = this.dbConnection.ToDateTimeObject(drSource[AppConstants.Application.COL_LASTMODIFIEDTS]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Starts from the document that GetInitXmlDoc returns and appends, under its root, one
        /// element named AppConstants.Application.TABLE_NAME for each loaded application, in load
        /// order. Each column becomes an attribute named by its column constant. Created and
        /// modified users and timestamps are not exported, and with no rows the result is just the
        /// initial document's markup.
        /// </summary>
        public string GetAllDataXML()
        {
            List<DSApplication> applicationList = LoadAllRecords();

            XmlDocument rootDocumentXML = Prototype.Business.Model.Lib.XMLQuery.GetInitXmlDoc();
            for (int count = 0; count < applicationList.Count; count++)
            {
                DSApplication application = applicationList[count];

                XmlNode childNode = rootDocumentXML.CreateElement(AppConstants.Application.TABLE_NAME);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPID, application.AppID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPNAME, application.AppName);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_RELPATH, application.RelPath);
                // bool.ToString yields "True" or "False", so the XML flags take that form rather
                // than the TextOption form used in the database.
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_ISACTIVE, application.IsActive.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_ISALLOWRULE, application.IsAllowRule.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PUBLISHEDIT, application.IsPublishEditEnabled.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPNUMBER, application.AppNumber);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PFID, application.PfID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PRODID, application.ProdID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_INDID, application.IndID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_REPOID, application.RepoID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_REGION, application.Region);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_NOTES, application.NOTES);

                //Add Node
                rootDocumentXML.DocumentElement.AppendChild(childNode);
            }
            // OuterXml serialises the whole document, root included, into one string.
            string xmlDoc = rootDocumentXML.OuterXml;
            return xmlDoc;
        }

        /// <summary>
        /// Same output as GetAllDataXML except that rows with IsActive false are skipped, so every
        /// IsActive attribute in this result is "True". A list with no active entries gives the
        /// bare initial document.
        /// </summary>
        public string GetAllActiveDataXML()
        {
            List<DSApplication> applicationList = LoadAllRecords();

            XmlDocument rootDocumentXML = Prototype.Business.Model.Lib.XMLQuery.GetInitXmlDoc();
            for (int count = 0; count < applicationList.Count; count++)
            {
                DSApplication application = applicationList[count];
                // Filtering happens after the full table is loaded, so inactive rows are still
                // read from the database and then dropped here.
                if (!application.IsActive) continue;

                XmlNode childNode = rootDocumentXML.CreateElement(AppConstants.Application.TABLE_NAME);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPID, application.AppID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPNAME, application.AppName);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_RELPATH, application.RelPath);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_ISACTIVE, application.IsActive.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_ISALLOWRULE, application.IsAllowRule.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PUBLISHEDIT, application.IsPublishEditEnabled.ToString());
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_APPNUMBER, application.AppNumber);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PFID, application.PfID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_PRODID, application.ProdID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_INDID, application.IndID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_REPOID, application.RepoID);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_REGION, application.Region);
                Prototype.Business.Model.Lib.XMLQuery.SetAttribute(childNode, AppConstants.Application.COL_NOTES, application.NOTES);

                //Add Node
                rootDocumentXML.DocumentElement.AppendChild(childNode);
            }
            string xmlDoc = rootDocumentXML.OuterXml;
            return xmlDoc;
        }
    }
}
