using System;

namespace Prototype.Business.Model.Metadata
{
    /// <summary>
    /// Element and attribute names and values of the sequence list that the sequence manager builds.
    /// </summary>
    public static class Props
    {
        public const string APPENDSEQ = "APPENDSEQ";
        public const string APPID = "APPID";
        public const string AUTH_ID_SEQ = "AUTH_ID_SEQ";
        public const string DELETESEQ = "DELETESEQ";
        public const string DELETE_STATUS = "DELETE_STATUS";
        public const string ERROR_XML = "ERROR_XML";
        public const string ERR_INFO = "ERR_INFO";
        public const string ERR_WARN_XML = "ERR_WARN_XML";
        public const string FORWORD_VERSION_PRESENT = "FORWORD_VERSION_PRESENT";
        public const string ICH_VERSION_SEQ = "ICH_VERSION_SEQ";
        public const string INSERTSEQ = "INSERTSEQ";
        public const string IS_ACTIVE_SEQ = "IS_ACTIVE_SEQ";
        public const string IS_VALIDATED = "IS_VALIDATED";
        public const string MERGE_SEQ = "MERGE_SEQ";
        public const string REG_VERSION_SEQ = "REG_VERSION_SEQ";
        public const string SEQUENCE = "SEQUENCE";
        public const string SEQUENCE_RECORD = "SEQUENCE_RECORD";
        public const string STF_VERSION_SEQ = "STF_VERSION_SEQ";
        public const string SUBMISSION_DATE = "SUBMISSION_DATE";
        public const string SUBMISSION_TYPE = "SUBMISSION_TYPE";
        public const string VALIDATION_XML = "VALIDATION_XML";
    }
}
