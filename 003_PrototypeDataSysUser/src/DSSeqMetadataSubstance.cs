/*
 * Reads, adds and deletes rows of the SeqMetadataSubstance table through an injected IDatabase,
 * with each instance also holding the fields of one row. LoadAllRecords selects every row for a
 * SequenceID and fills a new instance per row through LoadData. InsertRecord writes one row with a
 * generated RecordID, and DeleteRecord removes a whole sequence's rows. GetAllDataXML reuses
 * LoadAllRecords and renders four fields of each row as XML.
 */
namespace Prototype.Data.SysUser
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Prototype.Business.Model.Data;
	using System.Xml;
	using Prototype.Business.Model.Lib;

	public class DSSeqMetadataSubstance
	{
		/// <summary>
		/// Every query goes through this instance, and records built by LoadAllRecords are handed
		/// the same one.
		/// </summary>
		private IDatabase database = null;

		#region Constructor with IDatabase
		public DSSeqMetadataSubstance(IDatabase databaseImpl)
		{
            database = databaseImpl;			
		}
		#endregion

		#region Properties
		public string RecordID { get; set; }
		public string SequenceID { get; set; }
		public int SerialNum { get; set; }
		public string Substance { get; set; }
		public string Manufacturer { get; set; }
		public string FolderName { get; set; }
		public string CreatedBy { get; set; }
		public DateTime? CreatedTS { get; set; }
		public string ModifiedBy { get; set; }
		public DateTime? ModifiedTS { get; set; }
		#endregion

		#region CRUD operations Public functions
		/// <summary>
		/// Returns an empty list, never null, when GetTableData yields null or no rows; rows keep
		/// the order the query returns.
		/// </summary>
		public List<DSSeqMetadataSubstance> LoadAllRecords(string sequenceID)
        {
			List<DSSeqMetadataSubstance> allRecords = new List<DSSeqMetadataSubstance>();
            List<DatabaseParameter> arrParams = new List<DatabaseParameter>();

            string commandSql = @"
SELECT  RecordID, SequenceID, SerialNum, FolderName, Substance, Manufacturer, CreatedBy, CreatedTS, ModifiedBy, ModifiedTS
FROM SeqMetadataSubstance
WHERE SequenceID = @SequenceID";

			arrParams.Add(new DatabaseParameter("@SequenceID", sequenceID));

			DataTable loadData = database.GetTableData(commandSql, arrParams);
			if (loadData != null) //-- 不為 null，表示有讀取到資料
			{
                for (int ix = 0; ix < loadData.Rows.Count; ix++)
				{
					DataRow loadRow = loadData.Rows[ix];
                    // Each row gets its own instance sharing this database, so the returned
                    // records are independent of the caller instance.
                    DSSeqMetadataSubstance oneRecord = new DSSeqMetadataSubstance(database);
					oneRecord.LoadData(loadRow);
					allRecords.Add(oneRecord);
				}
			}

			return allRecords;
		}

		/// <summary>
		/// Returns whatever database.Execute reports. Created and modified fields get the same user
		/// and the same UTC instant, so a new row starts out looking unmodified.
		/// </summary>
		public int InsertRecord(string seqID, int serialNum, string folderName, string substance, string manufacturer, string createdUser)
		{
			DateTime currentTime = DateTime.Now.ToUniversalTime();
			string newRecordID = TextOption.Get34BitGUID();

            string commandSql = @"INSERT INTO SeqMetadataSubstance(RecordID, SequenceID, SerialNum, FolderName, Substance, Manufacturer, CreatedBy, CreatedTS, ModifiedBy, ModifiedTS)
    VALUES (@RecordID, @SequenceID, @SerialNum, @FolderName, @Substance, @Manufacturer, @CreatedBy, @CreatedTS, @ModifiedBy, @ModifiedTS)";

            List<DatabaseParameter> arrParams = new List<DatabaseParameter>();
			arrParams.Add(new DatabaseParameter("@RecordID", newRecordID));
			arrParams.Add(new DatabaseParameter("@SequenceID", seqID));
			// The number is sent as text, for example 3 becomes "3", while the two timestamps
			// below are passed with an explicit DateTimeType.
			arrParams.Add(new DatabaseParameter("@SerialNum", serialNum.ToString()));
			arrParams.Add(new DatabaseParameter("@FolderName", folderName));
			arrParams.Add(new DatabaseParameter("@Substance", substance));
			arrParams.Add(new DatabaseParameter("@Manufacturer", manufacturer));
			arrParams.Add(new DatabaseParameter("@CreatedTS", currentTime, DatabaseParamType.DateTimeType));
			arrParams.Add(new DatabaseParameter("@CreatedBy", createdUser));
            arrParams.Add(new DatabaseParameter("@ModifiedTS", currentTime, DatabaseParamType.DateTimeType));
            arrParams.Add(new DatabaseParameter("@ModifiedBy", createdUser));

            int result = database.Execute(commandSql, arrParams);

			return result;
		}

		/// <summary>
		/// Removes every row of the sequence at once, not a single record; RecordID plays no part.
		/// </summary>
		public int DeleteRecord(string sequenceID)
		{
            string commandSql = "DELETE FROM SeqMetadataSubstance WHERE SequenceID = @SequenceID";

            List<DatabaseParameter> arrParams = new List<DatabaseParameter>();
            arrParams.Add(new DatabaseParameter("@SequenceID", sequenceID));

            int result = database.Execute(commandSql, arrParams);

			return result;
		}
        #endregion

        #region Private Functions
        /// <summary>
        /// The ?? guards only a null value, and a column holding DBNull turns into empty text
        /// through ToString.
        /// </summary>
        private void LoadData(DataRow dataRow)
		{
            RecordID = dataRow["RecordID"]?.ToString() ?? string.Empty;
            SequenceID = dataRow["SequenceID"]?.ToString() ?? string.Empty;
            // int.Parse throws if SerialNum is empty or not numeric, so a single such row stops
            // LoadAllRecords.
            SerialNum = int.Parse(dataRow["SerialNum"]?.ToString() ?? string.Empty);
            FolderName = dataRow["FolderName"]?.ToString() ?? string.Empty;
            Substance = dataRow["Substance"]?.ToString() ?? string.Empty;
			Manufacturer = dataRow["Manufacturer"]?.ToString() ?? string.Empty;			
			CreatedBy = dataRow["CreatedBy"]?.ToString() ?? string.Empty;
			ModifiedBy = dataRow["ModifiedBy"]?.ToString() ?? string.Empty;
			// The timestamps go through text and are turned back into DateTime? by the database's
			// own ToDateTimeObject.
			CreatedTS = database.ToDateTimeObject(dataRow["CreatedTS"]?.ToString() ?? string.Empty);
			ModifiedTS = database.ToDateTimeObject(dataRow["ModifiedTS"]?.ToString() ?? string.Empty);
		}
		#endregion

		/// <summary>
		/// Only RecordID, Manufacturer, Substance and FolderName are written, one "table" element
		/// per loaded row.
		/// </summary>
		public string GetAllDataXML(string sequenceID)
        {
            List<DSSeqMetadataSubstance> allData = LoadAllRecords(sequenceID);

            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

            for (int ix = 0; ix < allData.Count; ix++)
            {
                DSSeqMetadataSubstance oneData = allData[ix];

				XmlNode elementNode = xmlDoc.CreateElement("table");
				XMLQuery.SetAttribute(elementNode, "RecordID", oneData.RecordID);
                XMLQuery.SetAttribute(elementNode, "Manufacturer", oneData.Manufacturer);
                XMLQuery.SetAttribute(elementNode, "Substance", oneData.Substance);
                XMLQuery.SetAttribute(elementNode, "FolderName", oneData.FolderName);

				// Elements go under the root from GetInitXmlDoc, so a sequence with no rows yields
				// just that root element.
				xmlDoc.DocumentElement.AppendChild(elementNode);
			}

			string xmlString = xmlDoc.OuterXml;
			return xmlString;
		}

	}
}
