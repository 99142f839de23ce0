/*
 * Reads the ECTD_Region table through an injected IDatabase and gives it back as DSEctdRegion
 * objects or as XML text. LoadAllRecords runs a SELECT with no ORDER BY and fills one object per
 * row through LoadDataFrom. GetAllDataXML calls it again on each use and writes each record as a
 * Data element. No method here changes the table.
 */
using System.Web;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    public class DSEctdRegion
    {
        /// <summary>
        /// Passed on to every object that LoadAllRecords builds.
        /// </summary>
        private Business.Model.Data.IDatabase _database = null;
        public DSEctdRegion(Business.Model.Data.IDatabase databaseImpl)
        {
            _database = databaseImpl;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _regID;
        public string RegID { get { return _regID; } set { _regID = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _regCode;
        public string RegCode { get { return _regCode; } set { _regCode = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _regName;
        public string RegName { get { return _regName; } set { _regName = value; } }

        /*
            Function Name : LoadAllRecords
            Input  Values : None
            OutPut Values : List
            Description   : This function is used to  Get List of DSEctdRegion details.
         */
        public List<DSEctdRegion> LoadAllRecords()
        {
            List<DSEctdRegion> records = new List<DSEctdRegion>();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            // There is no ORDER BY, so the records and the XML elements come in whatever order the
            // database returns.
            string sqlQuery = @"SELECT * FROM [ECTD_Region]";

            DataTable dataTable = _database.GetTableData(sqlQuery, lstParams);

            // A null table gives an empty list, so callers never get null.
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    DSEctdRegion info = new DSEctdRegion(_database);
                    info.LoadDataFrom(dataRow);
                    records.Add(info);
                }
            }
            return records;
        }

        /*
             Function Name : LoadDataFrom
             Input  Values : dataRow
             OutPut Values : None
             Description   : This function populates class properties with corresponding Database table values.
          */
        private void LoadDataFrom(DataRow dataRow)
        {
            // A database NULL comes back as DBNull, whose ToString() is empty, so each property is
            // a non-null string; a missing column makes the indexer throw.
            this.RegID = dataRow["RegID"] == null ? string.Empty : dataRow["RegID"].ToString();
            this.RegCode = dataRow["RegCode"] == null ? string.Empty : dataRow["RegCode"].ToString();
            this.RegName = dataRow["RegName"] == null ? string.Empty : dataRow["RegName"].ToString();
        }

        public string GetAllDataXML()
        {
            List<DSEctdRegion> DataList = this.LoadAllRecords();

            // Records go under the document element of the document that GetInitXmlDoc returns.
            System.Xml.XmlDocument docDataList = Business.Model.Lib.XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < DataList.Count; i++)
            {
                DSEctdRegion thisData = DataList[i];
                System.Xml.XmlNode nodeData = docDataList.CreateElement("Data");
                // Here the attribute names match the property names one for one.
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "RegID", thisData.RegID);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "RegCode", thisData.RegCode);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "RegName", thisData.RegName);

                docDataList.DocumentElement.AppendChild(nodeData);
            }

            // Returns serialised text; with no regions it holds only the document from
            // GetInitXmlDoc.
            string xmlStr = docDataList.OuterXml;
            return xmlStr;
        }

    }
}
