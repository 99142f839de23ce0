/*
 * String constants for eCTD backbone elements. They cover the five module element names and their
 * short codes, leaf and flag markers, and section element names that the constant names group by
 * product, substance, excipient, indication, manufacturer and module 1.
 */
namespace Prototype.Business.Model.Lib
{
    public class eCTDModuleSections
    {
        public const string M1_ELEMENT_NAME = "m1-administrative-information-and-prescribing-information";
        public const string M2_ELEMENT_NAME = "m2-common-technical-document-summaries";
        public const string M3_ELEMENT_NAME = "m3-quality";
        public const string M4_ELEMENT_NAME = "m4-nonclinical-study-reports";
        public const string M5_ELEMENT_NAME = "m5-clinical-study-reports";
        /// <summary>
        /// Short module codes pairing with the element names above, m1 to m5.
        /// </summary>
        public const string M1_MOD_CODE = "m1";
        public const string M2_MOD_CODE = "m2";
        public const string M3_MOD_CODE = "m3";
        public const string M4_MOD_CODE = "m4";
        public const string M5_MOD_CODE = "m5";

        /// <summary>
        /// Two flag values alongside the plain leaf element name.
        /// </summary>
        public const string FLAG_ICH_REG_LEAF = "ich_reg_leaf";
        public const string FLAG_STF_XML = "ich_stfxml";
        public const string LEAF = "leaf";

        /// <summary>
        /// Each product or substance has a module 2 summary section and a module 3 body section.
        /// </summary>
        public const string SECTION_M23_PRODUCT = "m2-3-p-drug-product";
        public const string SECTION_M32_PRODUCT = "m3-2-p-drug-product";
        public const string SECTION_M23_SUBSTANCE = "m2-3-s-drug-substance";
        public const string SECTION_M32_SUBSTANCE = "m3-2-s-drug-substance";
        public const string SECTION_M32_EXCIPIENT = "m3-2-p-4-control-of-excipients";

        public const string SECTION_M27_INDICATION = "m2-7-3-summary-of-clinical-efficacy";
        public const string SECTION_M53_INDICATION = "m5-3-5-reports-of-efficacy-and-safety-studies";

        /// <summary>
        /// The constant names mark both 3.2.A appendix sections as manufacturer sections.
        /// </summary>
        public const string SECTION_M32A1_MANUFACTURER = "m3-2-a-1-facilities-and-equipment";
        public const string SECTION_M32A2_MANUFACTURER = "m3-2-a-2-adventitious-agents-safety-evaluation";
        public const string NODE_EXTENSION = "node-extension";

        public const string SECTION_M1_SPECIFIC = "specific";
        public const string SECTION_M1_PIDOC = "pi-doc";
        public eCTDModuleSections() { }
    }
}
