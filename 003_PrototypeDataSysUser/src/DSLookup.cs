using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access object for one lookup table of sequence metadata values (products,
    /// substances, excipients, indications, dosage forms, manufacturers): each distinct value
    /// found in a sequence is kept once, for the new-sequence dialogs to offer.
    /// </summary>
    public class DSLookup
    {
        private IDatabase m_databaseImpl = null;
        private string m_tableName = null;

        public DSLookup(IDatabase databaseImpl, string tableName)
        {
            m_databaseImpl = databaseImpl;
            m_tableName = tableName;
        }

        public List<string> LoadAllValues()
        {
            List<string> list = new List<string>();
            DataTable dataTable = m_databaseImpl.GetTableData("select lck_value from " + m_tableName + " order by lck_value", new List<DatabaseParameter>());
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                    list.Add(dataTable.Rows[index]["lck_value"] != null ? dataTable.Rows[index]["lck_value"].ToString() : string.Empty);
            }
            return list;
        }

        /// <summary>
        /// Stores the value unless it is empty or already stored; returns the rows added.
        /// </summary>
        public int InsertRecord(string value)
        {
            if (TextOption.IsEmpty(value))
                return 0;
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("lck_value", value));
            string count = m_databaseImpl.GetTableDataColumn("select count(*) from " + m_tableName + " where lck_value = ? ", parameterList);
            if (!TextOption.IsEmpty(count) && count != "0")
                return 0;
            return m_databaseImpl.Execute("insert into " + m_tableName + " (lck_value) values (?) ", parameterList);
        }

        /// <summary>
        /// One item element per stored value, with the value in its value attribute.
        /// </summary>
        public string GetLookupXML()
        {
            List<string> values = LoadAllValues();
            XmlDocument xdoc = XMLQuery.GetInitXmlDoc();
            for (int index = 0; index < values.Count; index++)
            {
                XmlNode node = xdoc.CreateElement("item");
                XMLQuery.SetAttribute(node, "value", values[index]);
                xdoc.DocumentElement.AppendChild(node);
            }
            return xdoc.OuterXml;
        }
    }

    public class DSLckProduct : DSLookup
    {
        public DSLckProduct(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_product") { }
    }

    public class DSLckSubstance : DSLookup
    {
        public DSLckSubstance(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_substance") { }
    }

    public class DSLckExcipient : DSLookup
    {
        public DSLckExcipient(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_excipient") { }
    }

    public class DSLckIndication : DSLookup
    {
        public DSLckIndication(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_indication") { }
    }

    public class DSLckDosage : DSLookup
    {
        public DSLckDosage(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_dosage") { }
    }

    public class DSLckManufacturer : DSLookup
    {
        public DSLckManufacturer(IDatabase databaseImpl) : base(databaseImpl, "sys_lck_manufacturer") { }
    }
}
