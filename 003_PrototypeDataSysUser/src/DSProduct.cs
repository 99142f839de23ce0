using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access record for one row of sys_product; the same type serves as the loader,
    /// through the instance methods, and as the loaded row.
    /// </summary>
    public class DSProduct
    {
        private IDatabase m_databaseImpl = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_productid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_productname;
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
        public DSProduct(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public string ProdID { get { return m_productid; } set { m_productid = value; } }
        public string ProdName { get { return m_productname; } set { m_productname = value; } }
        public string CreatedBy { get { return m_createdby; } set { m_createdby = value; } }
        public DateTime? CreatedTS { get { return m_createdts; } set { m_createdts = value; } }
        public string ModifiedBy { get { return m_modifiedby; } set { m_modifiedby = value; } }
        public DateTime? ModifiedTS { get { return m_modifiedts; } set { m_modifiedts = value; } }

        /// <summary>
        /// Returns an empty list, not null, when the query yields no table.
        /// </summary>
        public List<DSProduct> LoadAllRecords()
        {
            List<DSProduct> list = new List<DSProduct>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product";

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProduct record = new DSProduct(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null when no row matches productID, so callers must check for null before use.
        /// </summary>
        public DSProduct LoadRecord(string productID)
        {
            DSProduct record = null;

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product where product_id = ? ";
            parameterList.Add(new DatabaseParameter("product_id", productID));

            DataRow row = m_databaseImpl.GetTableDataRecord(queryString, parameterList);
            if (row != null)
            {
                record = new DSProduct(m_databaseImpl);
                record.SetTableRow(row);
            }
            return record;
        }

        /// <summary>
        /// Created and modified columns get the same UTC instant and the same user, so a new row
        /// reads as never edited. The return value is whatever Execute reports for the insert.
        /// </summary>
        public int InsertRecord(string productID, string productName, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "insert into sys_product (product_id, product_name, created_ts, created_by, modified_ts, modified_by) values (?, ?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            parameterList.Add(new DatabaseParameter("product_id", productID));
            parameterList.Add(new DatabaseParameter("product_name", productName));
            parameterList.Add(new DatabaseParameter("created_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("created_by", createdUser));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// Only the name and the modified pair change; created_ts and created_by stay as inserted.
        /// The parameter order must match the placeholders, with product_id last because it binds the
        /// where clause.
        /// </summary>
        public int EditRecord(string productID, string productName, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "update sys_product set product_name = ?, modified_ts = ?, modified_by = ? where product_id = ? ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            parameterList.Add(new DatabaseParameter("product_name", productName));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));
            parameterList.Add(new DatabaseParameter("product_id", productID));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// Deletes only the product row; its links in the family and indication maps are left
        /// alone.
        /// </summary>
        public int DeleteRecord(string productID)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "delete from sys_product where product_id = ? ";

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("product_id", productID));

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
            this.ProdID = rowItem["product_id"] != null ? rowItem["product_id"].ToString() : string.Empty;
            this.ProdName = rowItem["product_name"] != null ? rowItem["product_name"].ToString() : string.Empty;
            this.CreatedBy = rowItem["created_by"] != null ? rowItem["created_by"].ToString() : string.Empty;
            this.ModifiedBy = rowItem["modified_by"] != null ? rowItem["modified_by"].ToString() : string.Empty;
            this.CreatedTS = m_databaseImpl.ToDateTimeObject(rowItem["created_ts"] != null ? rowItem["created_ts"].ToString() : string.Empty);
            this.ModifiedTS = m_databaseImpl.ToDateTimeObject(rowItem["modified_ts"] != null ? rowItem["modified_ts"].ToString() : string.Empty);
        }

        /// <summary>
        /// Each row becomes one sys_product element with m_prodid and m_prodname attributes
        /// under the document root, in the order the query returns the rows.
        /// </summary>
        public string GetAllDataXML()
        {
            List<DSProduct> recordList = this.LoadAllRecords();

            System.Xml.XmlDocument xdoc = XMLQuery.GetInitXmlDoc();

            for (int index = 0; index < recordList.Count; index++)
            {
                DSProduct record = recordList[index];

                System.Xml.XmlNode node = xdoc.CreateElement("sys_product");
                XMLQuery.SetAttribute(node, "m_prodid", record.ProdID);
                XMLQuery.SetAttribute(node, "m_prodname", record.ProdName);
                xdoc.DocumentElement.AppendChild(node);
            }

            string xml = xdoc.OuterXml;
            return xml;
        }
    }
}
