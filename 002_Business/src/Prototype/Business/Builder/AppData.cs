using System;

namespace Prototype.Business
{
    /// <summary>
    /// Backbone file names, namespace names and the texts of backbone errors of the sequence builder.
    /// </summary>
    public static class AppData
    {
        public const string NS = "ns";
        public const string XMLNS = "xmlns";
        public const string m_strIchbackbone = "index.xml";
        public const string ICH_BACK_FNAME = "index-";
        public const string REG_BACK_FNAME = "regional-";
        public const string ECTS_DOC_EXTN = ".xml";
        public const string VALIDATIONERRCODE = "VALIDATIONERRCODE";
        public const string SAVEXMLVALID = "The backbone was not saved because it is not valid.";
        public const string VALIDATION_FAILED = "Validation of the backbone failed. ";
        public const string BASIC_PARSE_CORRUPT = "The submission cannot be read. ";
        public const string UNKNOWN_PARSE_ERROR = "An unknown error occurred while reading the backbone.";
        public const string ICH_BACKBONE_NOT_EXISTS = "The ICH backbone (index.xml) does not exist in sequence ";
        public const string ICH_BACKBONE_INVALIDXML = "The ICH backbone is not valid XML in sequence ";
        public const string ICH_BACKBONE_DTDFAILURES = "The ICH backbone does not conform to its DTD in sequence ";
        public const string ICH_BACKBONE_NO_M1_LEAF = "The ICH backbone has no leaf for the regional backbone in sequence ";
        public const string REG_BACKBONE_NOT_EXISTS = "The regional backbone does not exist in sequence ";
        public const string REG_BACKBONE_INVALIDXML = "The regional backbone is not valid XML in sequence ";
        public const string REG_BACKBONE_DTDFAILURES = "The regional backbone does not conform to its DTD in sequence ";
        public const string RUNTIME_ERROR_PROCESS_BACKBONE = "An error occurred while processing the backbone of sequence ";
    }
}
