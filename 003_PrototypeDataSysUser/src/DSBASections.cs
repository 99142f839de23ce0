/*
 * Reads the DSBA_Sections table through an injected IDatabase and offers it as DSBASections
 * objects, XML text or a key-to-name dictionary. LoadAllRecords runs the only query, ordered by
 * SectionIndex, and builds one object per row through LoadDataFrom. GetAllDataXML and
 * GetAllDataDictionary each call it again, so both follow that order. No method here inserts,
 * updates or deletes.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    public class DSBASections
    {
        /// <summary>
        /// Shared with every object that LoadAllRecords creates.
        /// </summary>
        private Business.Model.Data.IDatabase _database = null;
        public DSBASections(Business.Model.Data.IDatabase databaseImpl)
        {
            _database = databaseImpl;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sectionKey;
        public string SectionKey { get { return _sectionKey; } set { _sectionKey = value; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sectionName;
        public string SectionName { get { return _sectionName; } set { _sectionName = value; } }

        /// <summary>
        /// This is an int. The rows are put in order on this column by the database and are not
        /// sorted again here.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _sectionIndex;
        public int SectionIndex { get { return _sectionIndex; } set { _sectionIndex = value; } }

        /*
            Function Name : LoadAllRecords
            Input  Values : None
            OutPut Values : List
            Description   : This function is used to  Get List of DSBASections details.
         */
        public List<DSBASections> LoadAllRecords()
        {
            List<DSBASections> records = new List<DSBASections>();
            List<Business.Model.Data.DatabaseParameter> lstParams = new List<Business.Model.Data.DatabaseParameter>();
            // Ordering happens in SQL, so the list, the XML and the first-wins choice in the
            // dictionary all follow SectionIndex as the database stores it.
            string sqlQuery = @"SELECT * FROM [DSBA_Sections] ORDER BY SectionIndex";

            DataTable dataTable = _database.GetTableData(sqlQuery, lstParams);

            // A null table gives an empty list, never null.
            if (dataTable != null)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    // Each row object shares this instance's database, so it can run
                    // LoadAllRecords itself.
                    DSBASections info = new DSBASections(_database);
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
            // A database NULL comes back as DBNull, whose ToString() is empty, so the key and name
            // are never null; a missing column makes the indexer throw.
            this.SectionKey = dataRow["SectionKey"] == null ? string.Empty : dataRow["SectionKey"].ToString();
            this.SectionName = dataRow["SectionName"] == null ? string.Empty : dataRow["SectionName"].ToString();
            // The index is read as text and converted by GetIntFromText, so its value for empty or
            // non-numeric text depends on that helper.
            this.SectionIndex = Business.Model.Lib.TextOption.GetIntFromText(dataRow["SectionIndex"] == null ? string.Empty : dataRow["SectionIndex"].ToString());
        }

        public string GetAllDataXML()
        {
            List<DSBASections> DataList = this.LoadAllRecords();

            System.Xml.XmlDocument docDataList = Business.Model.Lib.XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < DataList.Count; i++)
            {
                DSBASections thisData = DataList[i];
                System.Xml.XmlNode nodeData = docDataList.CreateElement("Data");
                // The attributes get new names in the XML: the key is written as Key, the name as
                // Text and the index as Num.
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "Key", thisData.SectionKey);
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "Text", thisData.SectionName);
                // Num is the integer written back as text; for example, index 3 becomes "3".
                Business.Model.Lib.XMLQuery.SetAttribute(nodeData, "Num", thisData.SectionIndex.ToString());

                docDataList.DocumentElement.AppendChild(nodeData);
            }

            string xmlStr = docDataList.OuterXml;
            return xmlStr;
        }

        /// <summary>
        /// Function Name : GetAllDataDictionary
        /// Input  Values : None
        /// OutPut Values : Dictionary<string, string> - Key : Section Key, Value : Section Name
        /// Description   : This function is used to get a dictionary of all sections.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetAllDataDictionary()
        {
            List<DSBASections> DataList = this.LoadAllRecords();
            System.Collections.Generic.Dictionary<string, string> dbDict = new System.Collections.Generic.Dictionary<string, string>();
            for (int i = 0; i < DataList.Count; i++)
            {
                DSBASections thisData = DataList[i];
                // Keys are lower-cased and trimmed. If two rows give the same key, the one earlier
                // in the SectionIndex order is kept and the later one is skipped without error.
                string sectionKey = thisData.SectionKey.ToLower().Trim();
                if (!dbDict.ContainsKey(sectionKey))
                    dbDict.Add(sectionKey, thisData.SectionName);
            }

            return dbDict;
        }
    }
}
