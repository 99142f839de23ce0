/*
 * Maps rows of sys_product_ind_map, each linking one product to one indication, to objects and
 * edits that table through an injected IDatabase. Loads and deletes work by product or by
 * indication, and every loaded row becomes a new instance sharing the IDatabase and filled by
 * SetTableRow. GetMemberListByIndication groups product IDs under each indication, while
 * GetIndicationList returns one product's indications as a pipe-wrapped string. Inserts create the
 * map ID themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    public class DSProductMembers
    {
        /// <summary>
        /// Passed on to every record the load methods build, so their SetTableRow can convert
        /// timestamps through ToDateTimeObject.
        /// </summary>
        private IDatabase m_databaseImpl = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_productid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_pmmapid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_indicationid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_createdby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_createdts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_modifiedby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_modifiedts;

        public DSProductMembers(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public string ProductID { get { return m_productid; } set { m_productid = value; } }
        public string MapID { get { return m_pmmapid; } set { m_pmmapid = value; } }
        public string IndicationID { get { return m_indicationid; } set { m_indicationid = value; } }
        public string CreatedBy { get { return m_createdby; } set { m_createdby = value; } }
        public DateTime? CreatedTS { get { return m_createdts; } set { m_createdts = value; } }
        public string ModifiedBy { get { return m_modifiedby; } set { m_modifiedby = value; } }
        public DateTime? ModifiedTS { get { return m_modifiedts; } set { m_modifiedts = value; } }

        /// <summary>
        /// Builds an indication-to-products lookup from every link, keyed by trimmed lowercase
        /// ind_id. Example: product X1 linked to indication A and product X2 linked to " a" give
        /// the single key "a" -&gt; "x1|x2".
        /// </summary>
        public Dictionary<string, string> GetMemberListByIndication()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();

            List<DSProductMembers> memberList = this.LoadAllRecords();

            for (int index = 0; index < memberList.Count; index++)
            {
                DSProductMembers member = memberList[index];

                string key = member.IndicationID.ToLower().Trim();
                string value = member.ProductID.ToLower().Trim();

                // Later products for an indication are appended after a pipe in load order; a
                // repeated link repeats its product ID.
                if (list.ContainsKey(key) == false)
                {
                    list.Add(key, value);
                }
                else
                {
                    string allValues = list[key];
                    allValues = allValues + "|" + value.Trim();
                    // Remove then Add leaves the key holding the joined string, the same as
                    // assigning through the indexer.
                    list.Remove(key);
                    list.Add(key, allValues);
                }
            }
            return list;
        }

        /// <summary>
        /// Reads the whole map table; a null DataTable yields an empty list, never null.
        /// </summary>
        public List<DSProductMembers> LoadAllRecords()
        {
            List<DSProductMembers> list = new List<DSProductMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_ind_map";

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductMembers record = new DSProductMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Links of one product, with productID sent unchanged rather than lowercased.
        /// </summary>
        public List<DSProductMembers> LoadRecordByProductID(string productID)
        {
            List<DSProductMembers> list = new List<DSProductMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_ind_map where product_id = ?";
            parameterList.Add(new DatabaseParameter("product_id", productID));

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductMembers record = new DSProductMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Links of one indication; ind_id is the column and parameter name for the indication
        /// throughout this class.
        /// </summary>
        public List<DSProductMembers> LoadRecordByIndicationID(string indicationID)
        {
            List<DSProductMembers> list = new List<DSProductMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_ind_map where ind_id = ? ";
            parameterList.Add(new DatabaseParameter("ind_id", indicationID));

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductMembers record = new DSProductMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Removes every indication link of one product; the return value is Execute's result for
        /// the delete.
        /// </summary>
        public int DeleteByProductID(string productID)
        {
            List<DatabaseParameter> queryParamList = new List<DatabaseParameter>();

            string query = "delete from sys_product_ind_map where product_id = ?";
            queryParamList.Add(new DatabaseParameter("product_id", productID));

            int deleteCount = m_databaseImpl.Execute(query, queryParamList);

            return deleteCount;
        }

        /// <summary>
        /// Removes every product link of one indication.
        /// </summary>
        public int DeleteByIndicationID(string indicationID)
        {
            List<DatabaseParameter> queryParamList = new List<DatabaseParameter>();

            string query = "delete from sys_product_ind_map where ind_id = ?";
            queryParamList.Add(new DatabaseParameter("ind_id", indicationID));

            int deleteCount = m_databaseImpl.Execute(query, queryParamList);

            return deleteCount;
        }

        /// <summary>
        /// Argument order is product then indication, the reverse of
        /// DSProductFamilyMembers.InsertRecord where the family comes first; created and modified
        /// fields get the same user and UTC time.
        /// </summary>
        public int InsertRecord(string productID, string indicationID, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "insert into sys_product_ind_map (pimap_id, product_id, ind_id, created_ts, created_by, modified_ts, modified_by) values (?, ?, ?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            // pimap_id is generated here by TextOption.Get34BitGUID; the list order must keep
            // matching the seven ? marks.
            parameterList.Add(new DatabaseParameter("pimap_id", TextOption.Get34BitGUID()));
            parameterList.Add(new DatabaseParameter("product_id", productID));
            parameterList.Add(new DatabaseParameter("ind_id", indicationID));
            parameterList.Add(new DatabaseParameter("created_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("created_by", createdUser));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// The row needs product_id, ind_id, pimap_id and the four audit columns, since the DataRow
        /// indexer throws for unknown column names; NULL text columns become empty strings via
        /// DBNull.ToString.
        /// </summary>
        private void SetTableRow(DataRow rowItem)
        {
            this.ProductID = rowItem["product_id"] != null ? rowItem["product_id"].ToString() : string.Empty;
            this.IndicationID = rowItem["ind_id"] != null ? rowItem["ind_id"].ToString() : string.Empty;
            this.MapID = rowItem["pimap_id"] != null ? rowItem["pimap_id"].ToString() : string.Empty;
            this.CreatedBy = rowItem["created_by"] != null ? rowItem["created_by"].ToString() : string.Empty;
            this.ModifiedBy = rowItem["modified_by"] != null ? rowItem["modified_by"].ToString() : string.Empty;
            this.CreatedTS = m_databaseImpl.ToDateTimeObject(rowItem["created_ts"] != null ? rowItem["created_ts"].ToString() : string.Empty);
            this.ModifiedTS = m_databaseImpl.ToDateTimeObject(rowItem["modified_ts"] != null ? rowItem["modified_ts"].ToString() : string.Empty);
        }


        /// <summary>
        /// Returns one product's indication IDs lowercased as "|id1|id2|", or an empty string when
        /// the product has none. Example: indications I1 and I2 build "|I1|I2", trimmed to "I1|I2",
        /// then "|i1|i2|".
        /// </summary>
        public string GetIndicationList(string productID)
        {
            string indList = string.Empty;

            List<DSProductMembers> memberList = this.LoadRecordByProductID(productID);
            for (int index = 0; index < memberList.Count; index++)
            {
                DSProductMembers member = memberList[index];
                indList = indList + "|" + member.IndicationID;
            }
            indList = indList.Trim(new char[] { '|' });
            // Whitespace is trimmed only at the two ends of the whole list, not around each ID
            // inside it.
            indList = indList.Trim().ToLower();
            // Only a non-empty list is wrapped, so a product with no links gives "" rather than
            // "||".
            if (indList.Length > 0)
            {
                indList = "|" + indList + "|";
            }
            return indList;

        }
    
    }
}
