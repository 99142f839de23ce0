using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Provides internal function to manage database objects of table SEQ_METADATA_EXCIPIENT.
    /// </summary>
    public class DSSeqMetadataExcipient
    {
        #region define variables
        /// <summary>
        /// Shared by this instance and every record LoadAllRecords creates, so loaded records query
        /// through the same connection they were read from.
        /// </summary>
        IDatabase database = null; // database connection

        /// <summary>
        /// Gets or sets record ID (Primary Key)
        /// </summary>
        public string RecordID { get; set; }
        /// <summary>
        /// Gets or sets sequence ID (Foreign Key to SEQUENCE table)
        /// </summary>
        public string SequenceID { get; set; }
        /// <summary>
        /// Gets or sets serial order of this record
        /// </summary>
        public int SerialNum { get; set; }
        /// <summary>
        /// Gets or sets excipient (chemical) name
        /// </summary>
        public string Excipient { get; set; }
        /// <summary>
        /// Gets or sets matched publication folder name
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// Gets or sets created user ID
        /// </summary>
        public string CreatedBy { get; set; }
        /// <summary>
        /// Gets or sets created time stamp (GMT time)
        /// </summary>
        public Nullable<DateTime> CreatedTS { get; set; }
        /// <summary>
        /// Gets or sets last modified user
        /// </summary>
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Gets or sets last modified time stamp (GMT time)
        /// </summary>
        public Nullable<DateTime> ModifiedTS { get; set; }
        #endregion

        #region constructors / destructors
        /// <summary>
        /// Constructor of DSSeqMetadataExcipient
        /// </summary>
        /// <param name="databaseImpl">Database connection</param>
        public DSSeqMetadataExcipient(IDatabase databaseImpl)
        {
            // Stored without a null check, so a null connection only fails later, when a load,
            // insert or delete first uses it.
            this.database = databaseImpl;
        }
        #endregion

        #region database access methods

        /// <summary>
        /// Load all records within specified GML sequence
        /// </summary>
        /// <param name="sequenceID">Sequence ID (= attribute ID of SEQUENCE table)</param>
        /// <returns>List of loaded records</returns>
        public List<DSSeqMetadataExcipient> LoadAllRecords(string sequenceID)
        {
            // initialize
            List<DSSeqMetadataExcipient> data = new List<DSSeqMetadataExcipient>();
            List<DatabaseParameter> parameters = new List<DatabaseParameter>();

            // generates select statement and required parameters
            string selectStatement = QueryStrUtil.suSeqMetadataExcipient_LoadAllRecords();
            // The sequence ID is passed as a parameter rather than spliced into the query text, so
            // its value never changes the statement itself.
            parameters.Add(new DatabaseParameter(TableFields.SEQUENCE_ID, sequenceID));

            // execute DataTable query
            DataTable dataTable = this.database.GetTableData(selectStatement, parameters);

            // assign results to custom object
            if (dataTable != null)
            {
                // each row (record)
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow drd = dataTable.Rows[i];
                    // Each row gets a fresh instance carrying the same connection, so any returned
                    // record can in turn call LoadAllRecords, InsertRecord or DeleteRecord.
                    DSSeqMetadataExcipient seqMeta = new DSSeqMetadataExcipient(this.database);

                    // insert attributes to current object
                    seqMeta.AssignValues(drd);

                    // add current metadata object to data List
                    data.Add(seqMeta);
                }
            }

            // success, return data record(s)
            return data;
        }

        /// <summary>
        /// Insert record
        /// </summary>
        /// <param name="recordID">Record ID</param>
        /// <param name="seqID">Sequence ID</param>
        /// <param name="serialNum">Serial number, to control order of list display</param>
        /// <param name="folderName">Publication folder name</param>
        /// <param name="excipient">Excipient name</param>
        /// <param name="createdUser">Created user account</param>
        /// <returns>Number of rows affected</returns>
        public int InsertRecord(string recordID, string seqID, int serialNum, 
            string folderName, string excipient,
            string createdUser)
        {
            // Taken once so that created and modified times on a new row are identical; the stored
            // time is UTC even though the local clock is read first.
            DateTime timestamp = DateTime.Now.ToUniversalTime();

            // initialize SQL query and parameters
            string query = QueryStrUtil.suSeqMetadataExcipient_InsertRecord();

            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            // Unlike the indication and product tables, the caller supplies the record ID here, so
            // uniqueness of the key depends on the caller.
            parameters.Add(new DatabaseParameter(TableFields.RECORD_ID, recordID));
            parameters.Add(new DatabaseParameter(TableFields.SEQUENCE_ID, seqID));
            // The serial number travels as text; AssignValues parses it back with int.Parse, so
            // the column must stay numeric text.
            parameters.Add(new DatabaseParameter(TableFields.SERIAL_NUM, serialNum.ToString()));
            parameters.Add(new DatabaseParameter(TableFields.FOLDER_NAME, folderName));
            parameters.Add(new DatabaseParameter(TableFields.EXCIPIENT, excipient));
            parameters.Add(new DatabaseParameter(TableFields.CREATED_TS, timestamp, DatabaseParamType.DATE));
            parameters.Add(new DatabaseParameter(TableFields.CREATED_BY, createdUser));
            parameters.Add(new DatabaseParameter(TableFields.MODIFIED_TS, timestamp, DatabaseParamType.DATE));
            // A new record counts as modified by its creator at creation time, so the modified
            // fields are never empty after insert.
            parameters.Add(new DatabaseParameter(TableFields.MODIFIED_BY, createdUser));

            int iRetVal = this.database.Execute(query, parameters);

            return iRetVal;
        }

        /// <summary>
        /// Removes all records of the specified sequence
        /// </summary>
        /// <param name="sequenceID">Sequence ID</param>
        /// <returns>Number of rows affected</returns>
        public int DeleteRecord(string sequenceID)
        {
            // initialize
            DateTime timestamp = DateTime.Now.ToUniversalTime();
            // Deletes by sequence, not by record ID: every excipient row of that sequence goes in
            // one call, and a sequence with no rows yields 0.
            string cmd = QueryStrUtil.suSeqMetadataExcipient_DeleteRecord();

            // generates required parameters
            List<DatabaseParameter> parameters = new List<DatabaseParameter>();
            parameters.Add(new DatabaseParameter(TableFields.SEQUENCE_ID, sequenceID));

            // execute SQL statement
            int iRetVal = this.database.Execute(cmd, parameters);

            return iRetVal;
        }

        /// <summary>
        /// Assign database values to current object attributes
        /// </summary>
        /// <param name="drd">DataRow of DataTable</param>
        void AssignValues(DataRow drd)
        {
            this.RecordID = drd[TableFields.RECORD_ID]?.ToString() ?? string.Empty;
            this.SequenceID = drd[TableFields.SEQUENCE_ID]?.ToString() ?? string.Empty;
            // A DBNull serial number becomes an empty string here and int.Parse then throws, so
            // this column must never be null for a row to load.
            this.SerialNum = int.Parse(drd[TableFields.SERIAL_NUM]?.ToString() ?? string.Empty);
            this.FolderName = drd[TableFields.FOLDER_NAME]?.ToString() ?? string.Empty;
            this.Excipient = drd[TableFields.EXCIPIENT]?.ToString() ?? string.Empty;
            this.CreatedBy = drd[TableFields.CREATED_BY]?.ToString() ?? string.Empty;
            this.ModifiedBy = drd[TableFields.MODIFIED_BY]?.ToString() ?? string.Empty;
            // Timestamps are converted from their string form by the connection, so the parsing
            // rules of that implementation decide what CreatedTS and ModifiedTS become.
            this.CreatedTS = this.database.ToDateTimeObject(drd[TableFields.CREATED_TS]?.ToString() ?? string.Empty);
            this.ModifiedTS = this.database.ToDateTimeObject(drd[TableFields.MODIFIED_TS]?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Get all database record as an XML object of current table
        /// </summary>
        /// <param name="sequenceID">Sequence ID (= attribute ID of SEQUENCE table)</param>
        /// <returns>XML string</returns>
        public string GetAllDataXML(string sequenceID)
        {
            // Only record ID, excipient and folder name are exported; serial number, sequence ID
            // and audit fields are left out of the XML.
            List<DSSeqMetadataExcipient> data = LoadAllRecords(sequenceID);
            System.Xml.XmlDocument doc = XMLQuery.GetInitXmlDoc();

            for (int i = 0; i < data.Count; i++)
            {
                DSSeqMetadataExcipient record = data[i];
                System.Xml.XmlNode node = doc.CreateElement(TableFields.SU_SEQ_METADATA_EXCIPIENT);
                XMLQuery.SetAttribute(node, TableFields.RECORD_ID, record.RecordID);
                XMLQuery.SetAttribute(node, TableFields.EXCIPIENT, record.Excipient);
                XMLQuery.SetAttribute(node, TableFields.FOLDER_NAME, record.FolderName);

                // Nodes follow the order the load query returns rows in; with no rows the initial
                // document comes back with an empty root.
                doc.DocumentElement.AppendChild(node);
            }

            string xmlString = doc.OuterXml;

            return xmlString;
        }
        #endregion
    }
}
