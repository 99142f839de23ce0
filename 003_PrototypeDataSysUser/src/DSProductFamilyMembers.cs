/*
 * Maps rows of sys_product_family_map, each linking one product to one product family, to objects
 * and edits that table through an injected IDatabase. The load methods differ only in their WHERE
 * clause, and each builds new instances that share the IDatabase and fill themselves in
 * SetTableRow. Two helpers fold loaded links into strings: GetMemberListByProduct groups family
 * IDs under each product ID, and GetProductList turns one family's products into a pipe-wrapped
 * list. Inserts generate the map ID themselves, and deletes work by family or by product rather
 * than by single link.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    public class DSProductFamilyMembers
    {
        private IDatabase m_databaseImpl = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_productfamilyid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_pfmapid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_productid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_createdby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_createdts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_modifiedby;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? m_modifiedts;

        public DSProductFamilyMembers(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public string ProdFamilyID { get { return m_productfamilyid; } set { m_productfamilyid = value; } }
        public string MapID { get { return m_pfmapid; } set { m_pfmapid = value; } }
        public string ProductID { get { return m_productid; } set { m_productid = value; } }
        public string CreatedBy { get { return m_createdby; } set { m_createdby = value; } }
        public DateTime? CreatedTS { get { return m_createdts; } set { m_createdts = value; } }
        public string ModifiedBy { get { return m_modifiedby; } set { m_modifiedby = value; } }
        public DateTime? ModifiedTS { get { return m_modifiedts; } set { m_modifiedts = value; } }

        /// <summary>
        /// Builds a product-to-families lookup from all links, keyed by trimmed lowercase product
        /// ID with family IDs joined by pipes. Example: links (P1, F1), (" p1", F2) and (P2, F1)
        /// give "p1" -&gt; "f1|f2" and "p2" -&gt; "f1".
        /// </summary>
        public Dictionary<string, string> GetMemberListByProduct()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();

            List<DSProductFamilyMembers> memberList = this.LoadAllRecords();

            for (int index = 0; index < memberList.Count; index++)
            {
                DSProductFamilyMembers member = memberList[index];

                // Lowercasing and trimming make IDs that differ only in case or surrounding spaces
                // share one key; SetTableRow fills both fields from ToString or string.Empty.
                string key = member.ProductID.ToLower().Trim();
                string value = member.ProdFamilyID.ToLower().Trim();

                // The first family for a product is stored as is; later ones are appended after a
                // pipe in the order LoadAllRecords returns them, so a repeated link repeats its
                // family ID.
                if (list.ContainsKey(key) == false)
                {
                    list.Add(key, value);
                }
                else
                {
                    string allValues = list[key];
                    allValues = allValues + "|" + value.Trim();
                    // Remove then Add leaves the key holding the joined string, the same effect as
                    // assigning through the indexer.
                    list.Remove(key);
                    list.Add(key, allValues);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every link in the table; a null DataTable gives an empty list.
        /// </summary>
        public List<DSProductFamilyMembers> LoadAllRecords()
        {
            List<DSProductFamilyMembers> list = new List<DSProductFamilyMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_family_map";

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductFamilyMembers record = new DSProductFamilyMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Same row handling as LoadAllRecords, limited to links of one family; no match gives an
        /// empty list.
        /// </summary>
        public List<DSProductFamilyMembers> LoadRecordByProdFamilyID(string pfID)
        {
            List<DSProductFamilyMembers> list = new List<DSProductFamilyMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_family_map where pf_id = ?";
            parameterList.Add(new DatabaseParameter("pf_id", pfID));

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductFamilyMembers record = new DSProductFamilyMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Links of one product; the ID is sent unchanged, without the lowercasing
        /// GetMemberListByProduct applies to its keys.
        /// </summary>
        public List<DSProductFamilyMembers> LoadRecordByProductID(string productID)
        {
            List<DSProductFamilyMembers> list = new List<DSProductFamilyMembers>();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_product_family_map where product_id = ? ";
            parameterList.Add(new DatabaseParameter("product_id", productID));

            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSProductFamilyMembers record = new DSProductFamilyMembers(m_databaseImpl);
                    record.SetTableRow(row);
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Removes every link of a family and returns Execute's result, held here as the count of
        /// deleted rows; zero matches is returned like any other count.
        /// </summary>
        public int DeleteByProdFamilyID(string pfID)
        {
            List<DatabaseParameter> queryParamList = new List<DatabaseParameter>();

            string query = "delete from sys_product_family_map where pf_id = ?";
            queryParamList.Add(new DatabaseParameter("pf_id", pfID));

            int deleteCount = m_databaseImpl.Execute(query, queryParamList);
            
            return deleteCount;
        }

        /// <summary>
        /// Removes every link of a product, across all families.
        /// </summary>
        public int DeleteByProductID(string productID)
        {
            List<DatabaseParameter> queryParamList = new List<DatabaseParameter>();

            string query = "delete from sys_product_family_map where product_id = ?";
            queryParamList.Add(new DatabaseParameter("product_id", productID));

            int deleteCount = m_databaseImpl.Execute(query, queryParamList);

            return deleteCount;
        }


        /// <summary>
        /// Each call adds a new row with its own map ID; this method does no check for an existing
        /// pfID and productID pair, so the same pair given twice is sent twice.
        /// </summary>
        public int InsertRecord(string pfID, string productID, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();

            string query = "insert into sys_product_family_map (pfmap_id, pf_id, product_id, created_ts, created_by, modified_ts, modified_by) values (?, ?, ?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();

            // The map ID comes from TextOption.Get34BitGUID rather than the caller; the remaining
            // six values follow the order of the ? marks.
            parameterList.Add(new DatabaseParameter("pfmap_id", TextOption.Get34BitGUID()));
            parameterList.Add(new DatabaseParameter("pf_id", pfID));
            parameterList.Add(new DatabaseParameter("product_id", productID));
            parameterList.Add(new DatabaseParameter("created_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("created_by", createdUser));
            parameterList.Add(new DatabaseParameter("modified_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("modified_by", createdUser));

            int val = m_databaseImpl.Execute(query, parameterList);
            return val;
        }

        /// <summary>
        /// Requires pf_id, product_id, pfmap_id and the four audit columns in the row; NULL text
        /// columns become empty strings through DBNull.ToString.
        /// </summary>
        private void SetTableRow(DataRow rowItem)
        {
            this.ProdFamilyID = rowItem["pf_id"] != null ? rowItem["pf_id"].ToString() : string.Empty;
            this.ProductID = rowItem["product_id"] != null ? rowItem["product_id"].ToString() : string.Empty;
            this.MapID = rowItem["pfmap_id"] != null ? rowItem["pfmap_id"].ToString() : string.Empty;
            this.CreatedBy = rowItem["created_by"] != null ? rowItem["created_by"].ToString() : string.Empty;
            this.ModifiedBy = rowItem["modified_by"] != null ? rowItem["modified_by"].ToString() : string.Empty;
            this.CreatedTS = m_databaseImpl.ToDateTimeObject(rowItem["created_ts"] != null ? rowItem["created_ts"].ToString() : string.Empty);
            this.ModifiedTS = m_databaseImpl.ToDateTimeObject(rowItem["modified_ts"] != null ? rowItem["modified_ts"].ToString() : string.Empty);
        }


        /// <summary>
        /// Returns the family's product IDs lowercased and wrapped in pipes so each ID, first and
        /// last included, sits between two pipes. Example: products A and B build "|A|B", trimmed
        /// to "A|B", then "|a|b|"; a family with no products gives an empty string.
        /// </summary>
        public string GetProductList(string pfID)
        {
            string productList = string.Empty;

            List<DSProductFamilyMembers> memberList = this.LoadRecordByProdFamilyID(pfID);
            for (int index = 0; index < memberList.Count; index++)
            {
                DSProductFamilyMembers member = memberList[index];
                productList = productList + "|" + member.ProductID;
            }
            // Trimming the pipes drops the one the loop placed before the first ID.
            productList = productList.Trim(new char[]{'|'});
            productList = productList.Trim().ToLower();
            // Wrapping is skipped when nothing is left, so an empty result stays empty instead of
            // becoming "||".
            if(productList.Length > 0)
            {
                productList = "|" + productList + "|";
            }
            return productList; 
        }
    }
}
