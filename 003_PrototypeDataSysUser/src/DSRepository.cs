/*
 * Reads and writes repository records (ID, name, path, active flag and audit columns) through the
 * injected IDatabase and can render the full list as XML. One instance serves both as the gateway
 * and as the holder of one row: LoadAllRecords and LoadRecord create new DSRepository objects that
 * share oDB and are filled through InitProperties. InsertRecord, EditRecord and DeleteRecord take
 * their values as arguments and return what oDB.Execute reports. GetAllDataXML calls
 * LoadAllRecords, so its output reflects the same sel_repo_list command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Xml;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    public class DSRepository
    {
        /// <summary>
        /// Database gateway shared by this instance and every item it loads. Every command and
        /// timestamp conversion passes through it.
        /// </summary>
        private IDatabase oDB = null;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrRepoID;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrRepoName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrRepoPath;

		/// <summary>
		/// This flag is a bool in memory but is sent to and read from the is_act column as text,
		/// converted by TextOption.GetStringFromBool and GetBoolFromString.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mblnIsActive;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrCreatedBy;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? mdatCreatedTS;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mstrModifiedBy;
        
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? mdatModifiedTS;

        public DSRepository(IDatabase databaseImpl)
        {
            this.oDB = databaseImpl;
        }

        public string RepoID
        {
            get { return this.mstrRepoID; }
            set { this.mstrRepoID = value; }
        }

        public string RepoName
        {
            get { return this.mstrRepoName; }
            set { this.mstrRepoName = value; }
        }

        public string RepoPath
        {
            get { return this.mstrRepoPath; }
            set { this.mstrRepoPath = value; }
        }

        public bool IsActive
        {
            get { return this.mblnIsActive; }
            set { this.mblnIsActive = value; }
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
        /// Runs sel_repo_list with an empty parameter list and maps every returned row, in table
        /// order. A null table gives an empty list, never null.
        /// </summary>
        public List<DSRepository> LoadAllRecords()
        {
            List<DSRepository> oItems = new List<DSRepository>();

            // Build parameters
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            string strSQL = "sel_repo_list";

            // Load data
            DataTable dtData = oDB.GetTableData(strSQL, oParameters);
            if (dtData != null)
            {
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    DataRow drRow = dtData.Rows[i];
                    DSRepository item = new DSRepository(oDB);
                    item.InitProperties(drRow);
                    oItems.Add(item);
                }
            }
            return oItems;
        }

        /// <summary>
        /// Looks up a single repository by repoID through GetTableDataRecord. It returns null when
        /// no row comes back, so callers must check the result before they use it. LoadAllRecords,
        /// by contrast, falls back to an empty list.
        /// </summary>
        public DSRepository LoadRecord(string repoID)
        {
            DSRepository item = null;

            // Build parameters
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            string strSQL = "sel_repo";
            oParameters.Add(new DatabaseParameter("repo_id", repoID));

            // Load data
            DataRow drRow = oDB.GetTableDataRecord(strSQL, oParameters);
            if (drRow != null)
            {
                item = new DSRepository(this.oDB);
                item.InitProperties(drRow);
            }
            return item;
        }

        /// <summary>
        /// The caller supplies repoID, so keeping the key unique is left to the caller and the
        /// database. Both timestamps share one UTC reading, and createdUser fills both audit user
        /// columns.
        /// </summary>
        public int InsertRecord(string repoID, string repoName, string repoPath, bool isActive, string createdUser)
        {
            DateTime datCurrDate = DateTime.Now.ToUniversalTime();

            // Save repository
            string strSQL = "ins_repo";
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("repo_id", repoID));
            oParameters.Add(new DatabaseParameter("repo_name", repoName));
            oParameters.Add(new DatabaseParameter("repo_path", repoPath));
            // The flag is sent as the string GetStringFromBool produces, the same form
            // InitProperties turns back into a bool.
            oParameters.Add(new DatabaseParameter("is_act", TextOption.GetStringFromBool(isActive)));
            oParameters.Add(new DatabaseParameter("created_ts", datCurrDate, DatabaseParamType.Date));
            oParameters.Add(new DatabaseParameter("created_by", createdUser));
            oParameters.Add(new DatabaseParameter("modified_ts", datCurrDate, DatabaseParamType.Date));
            oParameters.Add(new DatabaseParameter("modified_by", createdUser));
            int intResult = oDB.Execute(strSQL, oParameters);

            return intResult;
        }

        /// <summary>
        /// Sends the new name, path, flag and modification audit values for repoID to upd_repo.
        /// created_ts and created_by are not passed at all. The argument named createdUser ends up
        /// only as modified_by.
        /// </summary>
        public int EditRecord(string repoID, string repoName, string repoPath, bool isActive, string createdUser)
        {
            DateTime datCurrDate = DateTime.Now.ToUniversalTime();

            // Save repository
            string strSQL = "upd_repo";
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("repo_name", repoName));
            oParameters.Add(new DatabaseParameter("repo_path", repoPath));
            oParameters.Add(new DatabaseParameter("is_act", TextOption.GetStringFromBool(isActive)));
            oParameters.Add(new DatabaseParameter("modified_ts", datCurrDate, DatabaseParamType.Date));
            oParameters.Add(new DatabaseParameter("modified_by", createdUser));
            oParameters.Add(new DatabaseParameter("repo_id", repoID));
            int intResult = oDB.Execute(strSQL, oParameters);

            return intResult;
        }

        /// <summary>
        /// Removes the repository with repoID through del_repo and returns Execute's result.
        /// Nothing checks first that the record exists.
        /// </summary>
        public int DeleteRecord(string repoID)
        {
            DateTime datCurrDate = DateTime.Now.ToUniversalTime();

            // Delete repository
            string strSQL = "del_repo";
            List<DatabaseParameter> oParameters = new List<DatabaseParameter>();
            oParameters.Add(new DatabaseParameter("repo_id", repoID));
            int intResult = oDB.Execute(strSQL, oParameters);

            return intResult;
        }

		/// <summary>
		/// Copies one row into the properties. DBNull values turn into empty strings through
		/// DBNull.ToString. The two timestamps are parsed from text by oDB.ToDateTimeObject. A
		/// column name missing from the row makes the DataRow indexer throw.
		/// </summary>
		private void InitProperties(DataRow drRow)
        {
            this.RepoID = drRow["repo_id"]?.ToString() ?? string.Empty;
            this.RepoName = drRow["repo_name"]?.ToString() ?? string.Empty;
            this.RepoPath = drRow["repo_path"]?.ToString() ?? string.Empty;
            // The stored text goes back through GetBoolFromString. A DBNull is_act reaches it as
            // an empty string.
            this.IsActive = TextOption.GetBoolFromString(drRow["is_act"]?.ToString() ?? string.Empty);
            this.CreatedBy = drRow["created_by"]?.ToString() ?? string.Empty;
            this.ModifiedBy = drRow["modified_by"]?.ToString() ?? string.Empty;
            this.CreatedTS = this.oDB.ToDateTimeObject(drRow["created_ts"]?.ToString() ?? string.Empty);
            this.ModifiedTS = this.oDB.ToDateTimeObject(drRow["modified_ts"]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Writes every repository from LoadAllRecords as one repo element, with id, name, path and
        /// active attributes, under the root of the document from XMLQuery.GetInitXmlDoc, and
        /// returns its OuterXml. With no records, the result is the initial document unchanged.
        /// </summary>
        public string GetAllDataXML()
        {
            // Get data
            List<DSRepository> oItems = LoadAllRecords();

            // Build to XML
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < oItems.Count; i++)
            {
                DSRepository item = oItems[i];

                XmlNode xnlItem = xmlDoc.CreateElement("repo");
                XMLQuery.SetAttribute(xnlItem, "id", item.RepoID);
                XMLQuery.SetAttribute(xnlItem, "name", item.RepoName);
                XMLQuery.SetAttribute(xnlItem, "path", item.RepoPath);
                // This attribute uses bool.ToString, which gives True or False, and not
                // TextOption.GetStringFromBool. The XML form can therefore differ from the stored
                // is_act text.
                XMLQuery.SetAttribute(xnlItem, "active", item.IsActive.ToString());
                // Appending requires the document from GetInitXmlDoc to already have a root
                // element. Without one, DocumentElement is null and this line throws.
                xmlDoc.DocumentElement.AppendChild(xnlItem);
            }

            // Return the document
            string strResult = xmlDoc.OuterXml;
            return strResult;
        }
    }
}
