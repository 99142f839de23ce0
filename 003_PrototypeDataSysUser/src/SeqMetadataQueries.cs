namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Table and column names of the sequence metadata records (excipient, indication, product);
    /// the column names also name the parameters and the XML attributes.
    /// </summary>
    public static class TableFields
    {
        public const string SU_SEQ_METADATA_EXCIPIENT = "SeqMetadataExcipient";
        public const string SU_SEQ_METADATA_INDICATION = "SeqMetadataIndication";
        public const string SU_SEQ_METADATA_PRODUCT = "SeqMetadataProduct";
        public const string RECORD_ID = "RecordID";
        public const string SEQUENCE_ID = "SequenceID";
        public const string SERIAL_NUM = "SerialNum";
        public const string FOLDER_NAME = "FolderName";
        public const string EXCIPIENT = "Excipient";
        public const string INDICATION = "Indication";
        public const string PRODUCT_NAME = "ProductName";
        public const string DOSAGE_FORM = "DosageForm";
        public const string MANUFACTURER = "Manufacturer";
        public const string EXCP_LIST = "ExcpList";
        public const string CREATED_TS = "CreatedTS";
        public const string CREATED_BY = "CreatedBy";
        public const string MODIFIED_TS = "ModifiedTS";
        public const string MODIFIED_BY = "ModifiedBy";
    }

    /// <summary>The SQL of the sequence metadata records; parameters are bound by position.</summary>
    public static class QueryStrUtil
    {
        public static string suSeqMetadataExcipient_LoadAllRecords()
        {
            return "SELECT * FROM [SeqMetadataExcipient] WHERE SequenceID = ? ORDER BY SerialNum";
        }

        public static string suSeqMetadataExcipient_InsertRecord()
        {
            return "INSERT INTO [SeqMetadataExcipient] (RecordID, SequenceID, SerialNum, FolderName, Excipient, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)";
        }

        public static string suSeqMetadataExcipient_DeleteRecord()
        {
            return "DELETE FROM [SeqMetadataExcipient] WHERE SequenceID = ?";
        }

        public static string suSeqMetadataIndication_LoadAllRecords()
        {
            return "SELECT * FROM [SeqMetadataIndication] WHERE SequenceID = ? ORDER BY SerialNum";
        }

        public static string suSeqMetadataIndication_InsertRecord()
        {
            return "INSERT INTO [SeqMetadataIndication] (RecordID, SequenceID, SerialNum, FolderName, Indication, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)";
        }

        public static string suSeqMetadataIndication_DeleteRecord()
        {
            return "DELETE FROM [SeqMetadataIndication] WHERE SequenceID = ?";
        }

        public static string suSeqMetadataProduct_LoadAllRecords()
        {
            return "SELECT * FROM [SeqMetadataProduct] WHERE SequenceID = ? ORDER BY SerialNum";
        }

        public static string suSeqMetadataProduct_InsertRecord()
        {
            return "INSERT INTO [SeqMetadataProduct] (RecordID, SequenceID, SerialNum, FolderName, ProductName, DosageForm, Manufacturer, ExcpList, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
        }

        public static string suSeqMetadataProduct_DeleteRecord()
        {
            return "DELETE FROM [SeqMetadataProduct] WHERE SequenceID = ?";
        }
    }
}
