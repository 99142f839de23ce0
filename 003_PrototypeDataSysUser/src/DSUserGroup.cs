/*
 * Reads and writes tbSysUserGroup rows. LoadAllRecords and LoadRecord turn each returned row into
 * a new DSUserGroup through PopulateRecord, which converts the two timestamps with the database
 * object's own ToDateTimeObject. InsertRecord, EditRecord and DeleteRecord each run one
 * parameterized statement and return Execute's count, the first two stamping the current UTC time.
 * GetAllDataXML builds on LoadAllRecords to serialize the groups into an XML string.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;
using System.Data;
using System.Xml;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// An instance holding an IDatabase runs the queries, and each returned group is another
    /// instance carrying that same IDatabase.
    /// </summary>
    public class DSUserGroup
    {
        private IDatabase m_DatabaseImpl = null;

        public DSUserGroup(IDatabase databaseImpl)
        {
            m_DatabaseImpl = databaseImpl;
        }

        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedTS { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedTS { get; set; }

        /// <summary>
        /// Runs an unfiltered SELECT, so it passes an empty parameter list. It returns an empty
        /// list, never null, when GetTableData gives null or no rows.
        /// </summary>
        public List<DSUserGroup> LoadAllRecords()
        {
            List<DSUserGroup> listOfGroups = new List<DSUserGroup>();
            List<DatabaseParameter> emptySqlCommandParas = new List<DatabaseParameter>();

            string selectSQLCommand = "SELECT groupID, groupName, description, createdBy, createdTS, modifiedBy, modifiedTS FROM tbSysUserGroup";

            DataTable tableData = m_DatabaseImpl.GetTableData(selectSQLCommand, emptySqlCommandParas);
            if (tableData != null)
            {
                for (int i = 0; i < tableData.Rows.Count; i++)
                {
                    DataRow rowData = tableData.Rows[i];
                    DSUserGroup userData = new DSUserGroup(m_DatabaseImpl);
                    userData.PopulateRecord(rowData);
                    listOfGroups.Add(userData);
                }
            }
            return listOfGroups;
        }

        /// <summary>
        /// Returns null when groupID matches no row.
        /// </summary>
        public DSUserGroup LoadRecord(string groupID)
        {
            DSUserGroup newIns = null;
            List<DatabaseParameter> sqlCommandParas = new List<DatabaseParameter>();

            string selectSQLCommand = "SELECT groupID, groupName, description, createdBy, createdTS, modifiedBy, modifiedTS FROM tbSysUserGroup "
                                + "WHERE groupID = @groupID";
            sqlCommandParas.Add(new DatabaseParameter("groupID", groupID));

            DataRow rowData = m_DatabaseImpl.GetTableDataRecord(selectSQLCommand, sqlCommandParas);
            if (rowData != null)
            {
                newIns = new DSUserGroup(m_DatabaseImpl);
                newIns.PopulateRecord(rowData);
            }
            return newIns;
        }

        /// <summary>
        /// modifiedBy and modifiedTS are filled with the creator and the same UTC instant as
        /// createdTS, so a new group reads as created and modified at once.
        /// </summary>
        public int InsertRecord(string groupID, string groupName, string Description, string createdUser)
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();

            string sqlCommand = "INSERT INTO tbSysUserGroup "
                                + "(groupID, groupName, description, createdBy, createdTS, modifiedBy, modifiedTS) "
                                + "VALUES "
                                + "(@groupID, @groupName, @description, @createdBy, @createdTS, @modifiedBy, @modifiedTS)";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("groupID", groupID));
            parameters.Add(new DatabaseParameter("groupName", groupName));
            parameters.Add(new DatabaseParameter("description", Description));
            parameters.Add(new DatabaseParameter("createdBy", createdUser));
            parameters.Add(new DatabaseParameter("createdTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("modifiedBy", createdUser));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// The createdUser argument lands in modifiedBy, while createdBy and createdTS are left as
        /// they were inserted.
        /// </summary>
        public int EditRecord(string groupID, string groupName, string Description, string createdUser)
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();
            string sqlCommand = "UPDATE tbSysUserGroup SET "
                                  + "groupName = @groupName, "
                                  + "description = @description, "
                                  + "modifiedTS = @modifiedTS, "
                                  + "modifiedBy = @modifiedBy "
                                  + "WHERE groupID = @groupID";

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("groupName", groupName));
            parameters.Add(new DatabaseParameter("description", Description));
            parameters.Add(new DatabaseParameter("modifiedTS", dateTimeNow, DatabaseParamType.DB_PARAM_DATETIME));
            parameters.Add(new DatabaseParameter("modifiedBy", createdUser));
            parameters.Add(new DatabaseParameter("groupID", groupID));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Removes the row by groupID only and returns Execute's count; no other table is touched
        /// here.
        /// </summary>
        public int DeleteRecord(string groupID)
        {
            DateTime dateTimeNow = DateTime.Now;
            dateTimeNow = dateTimeNow.ToUniversalTime();
            string sqlCommand = "DELETE FROM tbSysUserGroup WHERE groupID = @groupID";
            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter("groupID", groupID));

            int recordEffected = m_DatabaseImpl.Execute(sqlCommand, parameters);
            return recordEffected;
        }

        /// <summary>
        /// Timestamps are read raw, without a Format call in the SELECT, and converted by
        /// ToDateTimeObject on the held IDatabase. So m_DatabaseImpl must be set on the instance
        /// being filled, which LoadAllRecords and LoadRecord ensure through the constructor. A
        /// DBNull column reaches the converter as an empty string.
        /// </summary>
        private void PopulateRecord(DataRow recordRowData)
        {
            this.GroupID = recordRowData["groupID"]?.ToString() ?? string.Empty;
            this.GroupName = recordRowData["groupName"]?.ToString() ?? string.Empty;
            this.Description = recordRowData["description"]?.ToString() ?? string.Empty;
            this.CreatedBy = recordRowData["createdBy"]?.ToString() ?? string.Empty;
            this.ModifiedBy = recordRowData["modifiedBy"]?.ToString() ?? string.Empty;

            this.CreatedTS = m_DatabaseImpl.ToDateTimeObject(recordRowData["createdTS"]?.ToString() ?? string.Empty);
            this.ModifiedTS = m_DatabaseImpl.ToDateTimeObject(recordRowData["modifiedTS"]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Each group becomes one "group" element under the document root with three attributes,
        /// and the audit fields are left out. The name attribute is spelled "groupname" in lower
        /// case while the id uses "groupID", so readers must match those exact names. With no
        /// groups, the result is the initial document with no group children.
        /// </summary>
        public string GetAllDataXML()
        {
            List<DSUserGroup> tableData = LoadAllRecords();

            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < tableData.Count; i++)
            {
                DSUserGroup rowData = tableData[i];
                XmlNode masterNode = xmlDoc.CreateElement("group");
                XMLQuery.SetAttribute(masterNode, "groupID", rowData.GroupID);
                XMLQuery.SetAttribute(masterNode, "groupname", rowData.GroupName);
                XMLQuery.SetAttribute(masterNode, "description", rowData.Description);
                xmlDoc.DocumentElement.AppendChild(masterNode);
            }
            return xmlDoc.OuterXml;
        }
    }
}
