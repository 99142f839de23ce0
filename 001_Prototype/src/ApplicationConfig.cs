namespace Prototype.Business.Model.AU30
{
    /// <summary>
    /// Request names and keys of the AU 3.0 sequence step, the lookup attribute it reads, and its
    /// texts. The form keys are the regional metadata names the server writes, in form order.
    /// </summary>
    public static class ApplicationConfig
    {
        // request
        public const string AppInitBulkBatch = "AddNewSequence";

        // host and first step
        public const string AppLocation = "appNo";
        public const string AppSubType = "AppSubType";
        public const string BulkBatchTestNumber = "Att_Sequence_Number";
        public const string BulkBatchTestRC = "BulkBatchTestRC";
        public const string BulkBatchTestYear = "BulkBatchTestYear";
        public const string BulkBatchTestWeek = "BulkBatchTestWeek";
        public const string AppSampleSource = "AppSampleSource";

        // regional metadata
        public const string AppRefNoKey = "sequence-number";
        public const string AppPatientNoKey = "reference-identification";
        public const string AppScreeningNo = "regional-product";
        public const string AppClinicalDetails = "applicationRef";
        public const string AppResult = "content-checksum";
        public const string AppBackupType = "center-of-authority";
        public const string AppCollDepotType = "center-action-ref";
        public const string AppSendDate = "center-ref";
        public const string AppReceiptDate = "sponsor-action-ref";
        public const string AppAuthorisationDate = "sponsor-ref";
        public const string AppCollDate = "note-to-reviewer";

        // lookup attribute naming the entry for a route
        public const string XmlOrScreenDataColumnLabelAtt = "Source";

        // texts
        public const string AppSaveInfo = "The sequence was created.";
        public const string AppPatientLabelRequired = "Please enter the reference identification.";
        public const string AppReferenceLabelRequired = "Please enter the sequence number.";
    }
}
