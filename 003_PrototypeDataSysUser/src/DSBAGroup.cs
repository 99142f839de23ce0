/*
 * Reads and writes rows of the DSBA_Group table through an injected IDatabase, and turns them into
 * DSBAGroup objects, XML text or a lookup dictionary. Each instance is both one group record,
 * through its properties, and the gateway that runs the queries. Every object built from a row
 * gets the same database reference as the instance that loaded it. LoadAllRecords and LoadRecord
 * pass each row to LoadDataFrom. GetAllDataXML and GetAllDataDictionary both start from
 * LoadAllRecords, so each call reruns the full table query. The insert, edit and delete methods
 * send parameterised SQL and return what Execute returns.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// An instance made only to call the query methods keeps its record properties at their
    /// defaults until LoadDataFrom fills them or a caller sets them.
    /// </summary>
    public class DSBAGroup
    {
        /// <summary>
        /// Every query in the class goes through this reference, so it must be set before any
        /// method other than the property accessors runs.
        /// </summary>
        private Business.Model.Data.IDatabase _database = null;
        /// <summary>
        /// The argument is not checked here; a null shows up later as a NullReferenceException on
        /// the first query call.
        /// </summary>
        public DSBAGroup(Business.Model.Data.IDatabase databaseImpl)
        {
            _database = databaseImpl;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _groupID;
        public string GroupID { get { return _groupID; } set { _groupID = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _groupName;
        public string GroupName { get { return _groupName; } set { _groupName = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _description;
        public string Description { get { return _description; } set { _description = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sections;
        public string Sections { get { return _sections; } set { _sections = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _createdBy;
        public string CreatedBy { get { return _createdBy; } set { _createdBy = value; } }

        /// <summary>
        /// CreatedTS and ModifiedTS are nullable, so code that reads a record must handle one with
        /// no timestamp.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _createdTS;
        public DateTime? CreatedTS { get { return _createdTS; } set { _createdTS = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _modifiedBy;
        public string ModifiedBy { get { return _modifiedBy; } set { _modifiedBy = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _modifiedTS;
        public DateTime? ModifiedTS { get { return _modifiedTS; } set { _modifiedTS = value; } }

        /*
            Function Name : LoadAllRecords
            Input  Values : None
            OutPut Values : List
            Description   : This function is used to  Get List of DSBAGroup details.
         */
        public List<DSBAGroup> LoadAllRecords()
        {
            // The list is created first so callers always get a list, which is empty when the
            // query gives no table or no rows.
            List<DSBAGroup> records = new List<DSBAGroup>();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            // There is no ORDER BY, so the rows come in whatever order the database returns them,
            // and the first-wins choice in GetAllDataDictionary follows that order.
            string sqlQuery = @"SELECT * FROM [DSBA_Group]";

            // The parameter list stays empty because this query has no placeholders.
            DataTable dataTable = _database.GetTableData(sqlQuery, lstParams);

            if( dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    // Each row gets its own object that shares this instance's database, so the
                    // returned records can run queries themselves.
                    DSBAGroup info = new DSBAGroup(_database);
                    info.LoadDataFrom(dataRow);
                    records.Add(info);
                }
            }
            return records;
        }

        /*
                Function Name : LoadRecord
                Input  Values : groupID
                OutPut Values : DSBAGroup
                Description   : This function is used to  Get the DSBAGroup details of one group.
             */
        public DSBAGroup LoadRecord(string groupID)
        {
            // This stays null unless a row is found, so an unknown GroupID gives null rather than
            // an exception or an empty object.
            DSBAGroup info = null;
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            string sqlQuery = "SELECT * FROM [DSBA_Group] WHERE GroupID = @GroupID";

            // The ID is passed as a parameter, not joined into the SQL text, so quotes in groupID
            // are matched as plain characters.
            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupID", groupID));
            var dataRow = _database.GetTableDataRecord(sqlQuery, lstParams);
            if (dataRow != null)
            {
                info = new DSBAGroup(_database);
                info.LoadDataFrom(dataRow);
            }
            return info;
        }

        /*
            Function Name : InsertRecord
            Input  Values : groupID, groupName, sections, Description, createdUser
            OutPut Values : result of the database execution
            Description   : This function is used to insert a new group.
         */
        public int InsertRecord(string groupID, string groupName, string sections, string Description, string createdUser)
        {
            // One UTC instant is taken once and used twice, so a new row's CreatedTS and
            // ModifiedTS are equal.
            DateTime date = DateTime.Now.ToUniversalTime();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            string sqlQuery = @"
                INSERT INTO [DSBA_Group] 
                (
                    GroupID, GroupName, Sections, Description, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy
                )
                VALUES
                (
                    @GroupID, @GroupName, @Sections, @Description, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy
                )";

            // Each name here is the matching @-placeholder of the statement without its @ sign.
            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupID", groupID));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupName", groupName));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("Sections", sections));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("Description", Description));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("CreatedTS", date, Business.Model.Data.DatabaseParamType.Date));
            // The creating user fills both CreatedBy and ModifiedBy, so a new record shows its
            // creator as its last editor as well.
            lstParams.Add(new Business.Model.Data.DatabaseParameter("CreatedBy", createdUser));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("ModifiedTS", date, Business.Model.Data.DatabaseParamType.Date));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("ModifiedBy", createdUser));
            // The int from Execute is returned unchanged; this method does not check it.
            int result = _database.Execute(sqlQuery, lstParams);
            return result;
        }

        /*
            Function Name : EditRecord
            Input  Values : groupID, groupName, sections, Description, createdUser
            OutPut Values : result of the database execution
            Description   : This function is used to update an existing group.
         */
        public int EditRecord(string groupID, string groupName, string sections, string Description, string createdUser)
        {
            // Only ModifiedTS is stamped; CreatedTS and CreatedBy are not in the SET list, so an
            // edit keeps the original creation data.
            DateTime date = DateTime.Now.ToUniversalTime();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            string sqlQuery = @"
                UPDATE
                    [DSBA_Group]
                SET
                    GroupName = @GroupName,
			        Sections = @Sections,
			        Description = @Description,
			        ModifiedTS = @ModifiedTS,
			        ModifiedBy = @ModifiedBy
		        WHERE
			        GroupID = @GroupID";

            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupName", groupName));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("Sections", sections));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("Description", Description));
            lstParams.Add(new Business.Model.Data.DatabaseParameter("ModifiedTS", date, Business.Model.Data.DatabaseParamType.Date));
            // The argument named createdUser is written to ModifiedBy and records who made this
            // edit.
            lstParams.Add(new Business.Model.Data.DatabaseParameter("ModifiedBy", createdUser));
            // GroupID is only the WHERE key and is never changed; a groupID with no matching row
            // updates nothing.
            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupID", groupID));

            int result = _database.Execute(sqlQuery, lstParams);
            return result;
        }

        /*
            Function Name : DeleteRecord
            Input  Values : groupID
            OutPut Values : result of the database execution
            Description   : This function is used to delete a group.
         */
        public int DeleteRecord(string groupID)
        {
            DateTime date = DateTime.Now.ToUniversalTime();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            // Removes only the row with this exact GroupID; no other table is touched by this
            // statement.
            string sqlQuery = @"DELETE FROM [DSBA_Group] WHERE GroupID = @GroupID";
            lstParams.Add(new Business.Model.Data.DatabaseParameter("GroupID", groupID));

            int result = _database.Execute(sqlQuery, lstParams);
            return result;
        }

        /*
             Function Name : LoadDataFrom
             Input  Values : dataRow
             OutPut Values : None
             Description   : This function populates class properties with corresponding Database table values.
          */
        private void LoadDataFrom(DataRow dataRow)
        {
            // Each column name must exist in the row, or the DataRow indexer throws. A database
            // NULL comes back as DBNull rather than null, and DBNull.ToString() gives an empty
            // string, so every text property ends up as a non-null string.
            this.GroupID = dataRow["GroupID"] == null ? string.Empty : dataRow["GroupID"].ToString();
            this.GroupName = dataRow["GroupName"] == null ? string.Empty : dataRow["GroupName"].ToString();
            this.Sections = dataRow["Sections"] == null ? string.Empty : dataRow["Sections"].ToString();
            this.Description = dataRow["Description"] == null ? string.Empty : dataRow["Description"].ToString();
            this.CreatedBy = dataRow["CreatedBy"] == null ? string.Empty : dataRow["CreatedBy"].ToString();
            this.ModifiedBy = dataRow["ModifiedBy"] == null ? string.Empty : dataRow["ModifiedBy"].ToString();

            // Timestamps go through the row value's text form and the database object's
            // ToDateTimeObject, so how they are parsed depends on that method and on how the value
            // prints.
            this.CreatedTS = this._database.ToDateTimeObject(dataRow["CreatedTS"] == null ? string.Empty : dataRow["CreatedTS"].ToString());
            this.ModifiedTS = this._database.ToDateTimeObject(dataRow["ModifiedTS"] == null ? string.Empty : dataRow["ModifiedTS"].ToString());
        }

        public string GetAllDataXML()
        {
            // Reloads the whole table on every call; nothing is cached.
            List<DSBAGroup> DataList = this.LoadAllRecords();

            // Records are appended under the document element of the document that GetInitXmlDoc
            // returns.
            System.Xml.XmlDocument docDataList = Business.Model.Lib.XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < DataList.Count; i++)
            {
                DSBAGroup thisData = DataList[i];
                // There is one Data element per group, in the order LoadAllRecords returns them.
                System.Xml.XmlNode nodeData = docDataList.CreateElement("Data");
                // The GroupID is written under the attribute name AssomAppName, and Sections under
                // SectionKey. Anyone reading this XML must use those names, not the property
                // names.
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "AssomAppName", thisData.GroupID);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "GroupName", thisData.GroupName);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "Description", thisData.Description);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "SectionKey", thisData.Sections);

                docDataList.DocumentElement.AppendChild(nodeData);
            }

            // The caller gets serialised text, not the XmlDocument; with no groups it is only the
            // document from GetInitXmlDoc with no Data elements.
            string xmlStr = docDataList.OuterXml;
            return xmlStr;
        }

        /// <summary>
        /// Function Name : GetAllDataDictionary
        /// Input  Values : None
        /// OutPut Values : Dictionary<string, string> - Key : Group ID, Value : Group Name
        /// Description   : This function is used to get a dictionary of all groups.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetAllDataDictionary()
        {
            System.Collections.Generic.Dictionary<string, string> dbDict = new System.Collections.Generic.Dictionary<string, string>();
            // LoadAllRecords gives non-null GroupID strings, so the ToLower and Trim calls below
            // cannot hit a null.
            List<DSBAGroup> DataList = this.LoadAllRecords();
            for (int i = 0; i < DataList.Count; i++)
            {
                DSBAGroup thisData = DataList[i];
                // Keys are lower-cased and trimmed, so lookups must use the same form. For
                // example, the IDs "Admin " and "admin" both become "admin".
                string groupID = thisData.GroupID.ToLower().Trim();
                // The first record with a given key is kept and later ones are skipped without
                // error. In the example above, the GroupName of whichever row the unordered query
                // returned first is the one kept.
                if (!dbDict.ContainsKey(groupID))
                    dbDict.Add(groupID, thisData.GroupName);
            }

            // The ContainsKey check means duplicates never throw; an empty table gives an empty
            // dictionary.
            return dbDict;
        }
    }
}
