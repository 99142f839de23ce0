using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access record for one row of sys_indication; the same type serves as the loader,
    /// through the instance methods, and as the loaded row.
    /// </summary>
    public class DSIndication
    {
        private IDatabase m_databaseImpl = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_indicationid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_indicationname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_createdby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_createdts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_modifiedby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_modifiedts;

        /// <summary>
        /// Every record built by the load methods gets this same database handle, so it can convert
        /// its own timestamp columns.
        /// </summary>
        public DSIndication(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public string IndicationID { get { return m_indicationid; } set { m_indicationid = value; } }
        public string IndicationName { get { return m_indicationname; } set { m_indicationname = value; } }
        public string CreatedBy { get { return m_createdby; } set { m_createdby = value; } }
        public DateTime? CreatedTS { get { return m_createdts; } set { m_createdts = value; } }
        public string ModifiedBy { get { return m_modifiedby; } set { m_modifiedby = value; } }
        public DateTime? ModifiedTS { get { return m_modifiedts; } set { m_modifiedts = value; } }

        /// <summary>
        /// Returns an empty list, not null, when the query yields no table.
        /// </summary>
        public List<DSIndication> LoadAllRecords()
        {
            List<DSIndication> list = new List<DSIndication>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_indication";

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSIndication record = new DSIndication(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null when no row matches indicationID, so callers must check for null before use.
        /// </summary>
        public DSIndication LoadRecord(string indicationID)
        {
            DSIndication record = null;

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_indication where ind_id = ? ";
            parameterList.Add(new DatabaseParameter("ind_id", indicationID));

            DataRow row = m_databaseImpl.GetTableDataRecord(queryString, parameterList);
            if (row != null)
            {
                record = new DSIndication(m_databaseImpl);
                record.SetTableRow(row);
            }
            return record;
        }

        /// <summary>
        /// Created and modified columns get the same UTC instant and the same user, so a new row
        /// reads as never edited. The return value is whatever Execute reports for the insert.
        /// </summary>
        public int InsertRecord(string indicationID, string indicationName, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "insert into sys_indication (ind_id, ind_name, created_ts, created_by, modified_ts, modified_by) values (?, ?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            parameterList.Add(new DatabaseParameter("ind_id", indicationID));
            parameterList.Add(new DatabaseParameter("ind_name", indicationName));
            parameterList.Add(new DatabaseParameter("created_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("created_by", createdUser));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// Only the name and the modified pair change; created_ts and created_by stay as inserted.
        /// The parameter order must match the placeholders, with ind_id last because it binds the
        /// where clause.
        /// </summary>
        public int EditRecord(string indicationID, string indicationName, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "update sys_indication set ind_name = ?, modified_ts = ?, modified_by = ? where ind_id = ? ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            parameterList.Add(new DatabaseParameter("ind_name", indicationName));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));
            parameterList.Add(new DatabaseParameter("ind_id", indicationID));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// Deletes only the indication row; its links in sys_product_ind_map are left alone.
        /// </summary>
        public int DeleteRecord(string indicationID)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "delete from sys_indication where ind_id = ? ";

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("ind_id", indicationID));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// A missing column value becomes an empty string, not null, for the text fields.
        /// Timestamps go through the database's own parser, which receives an empty string for a
        /// null value.
        /// </summary>
        private void SetTableRow(DataRow rowItem)
        {
            this.IndicationID = rowItem["ind_id"] != null ? rowItem["ind_id"].ToString() : string.Empty;
            this.IndicationName = rowItem["ind_name"] != null ? rowItem["ind_name"].ToString() : string.Empty;
            this.CreatedBy = rowItem["created_by"] != null ? rowItem["created_by"].ToString() : string.Empty;
            this.ModifiedBy = rowItem["modified_by"] != null ? rowItem["modified_by"].ToString() : string.Empty;
            this.CreatedTS = m_databaseImpl.ToDateTimeObject(rowItem["created_ts"] != null ? rowItem["created_ts"].ToString() : string.Empty);
            this.ModifiedTS = m_databaseImpl.ToDateTimeObject(rowItem["modified_ts"] != null ? rowItem["modified_ts"].ToString() : string.Empty);
        }

        /// <summary>
        /// Each row becomes one sys_indication element with m_indid and m_indname attributes
        /// under the document root, in the order the query returns the rows.
        /// </summary>
        public string GetAllDataXML()
        {
            List<DSIndication> recordList = this.LoadAllRecords();

            System.Xml.XmlDocument xdoc = XMLQuery.GetInitXmlDoc();

            for (int index = 0; index < recordList.Count; index++)
            {
                DSIndication record = recordList[index];

                System.Xml.XmlNode node = xdoc.CreateElement("sys_indication");
                XMLQuery.SetAttribute(node, "m_indid", record.IndicationID);
                XMLQuery.SetAttribute(node, "m_indname", record.IndicationName);
                xdoc.DocumentElement.AppendChild(node);
            }

            string xml = xdoc.OuterXml;
            return xml;
        }
    }
}
