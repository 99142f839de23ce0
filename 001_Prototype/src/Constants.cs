namespace Prototype.Model.Constants
{
    /// <summary>
    /// Names, placeholders, keys and texts of the leaf and new sequence dialogs.
    /// </summary>
    public static class Constants
    {
        // the flow of a regional submission sequence
        public const string FLOW_RSUBMISSIONS = "RSubmissions";

        // leaf attributes sent to the server
        public const string ATT_ECTD_NAME_ATTRIBUTE = "ID";
        public const string ATT_ECTD_TYPE_ATTRIBUTE = "x_type";
        public const string XML_ATTRIBUTE_PATH_LOCATION = "x_title";
        public const string ATT_ECTD_HREF = "x_href";
        public const string ATT_ECTD_VERSION = "version";
        public const string XML_ATTRIBUTE_XMLNS = "xmlns";
        public const string XML_ATTRIBUTE_DESCRIPTION = "description";
        public const string XML_ATTRIBUTE_REGION = "region";
        public const string XML_ATTRIBUTE_LINKED = "linked";
        public const string XML_ATTRIBUTE_NEW_PARENT = "new-parent";

        // backbone attributes
        public const string ATT_NAMESPACE_PREFIX = "prefix";
        public const string ATT_NAMESPACE_VERSION_ID_ATTRIBUTE = "version-id";
        public const string ATT_SUBSTANCE = "substance";
        public const string ATT_MANUFACTURER = "manufacturer";
        public const string ATT_DOSAGEFORM = "dosageform";
        public const string ATT_PRODUCT_NAME = "product-name";
        public const string ATT_EXCIPIENT = "excipient";
        public const string ATT_INDICATION = "indication";
        public const string ATT_STUDY = "study";
        public const string Attribute_Value_Namespace = "namespace";

        // backbone elements
        public const string XML_NODE_SUBSTANCE = "m3-2-s-drug-substance";
        public const string XML_NODE_SUBSTANCE_LEAF = "m2-3-s-drug-substance";
        public const string XML_NODE_PRODUCT = "m3-2-p-drug-product";
        public const string XML_NODE_PRODUCT_LEAF = "m2-3-p-drug-product";
        public const string XML_NODE_EXCIPIENT = "m3-2-p-4-control-of-excipients";
        public const string XML_NODE_EXCIPIENT_LEAF = "m3-2-a-3-excipients";
        public const string XML_NODE_DOSAGEFORM = "m3-2-a-1-facilities-and-equipment";
        public const string XML_NODE_DOSAGEFORM_LEAF = "m3-2-a-2-adventitious-agents-safety-evaluation";
        public const string XML_NODE_INDICATION = "m2-7-3-summary-of-clinical-efficacy";
        public const string XML_NODE_STUDY = "study";
        public const string XML_NODE_STUDY_FILE = "study-file";

        // regional group of the section template
        public const string XML_REGIONACTION_ATTRIBUTE_REGIONCODE = "regioncode";
        public const string XML_REGIONACTION_ATTRIBUTE_CTD = "ctd";
        public const string XML_EREGGROUPNODE = "group";
        public const string XML_EREGGROUPNODE_ATTRIBUTE_REGIONID = "regionid";
        public const string XML_GROUP_NAME = "name";

        // properties of a linked study
        public const string XML_PROPERTY_REGION = "region";
        public const string XML_PROPERTY_DESCRIPTION = "description";
        public const string XML_PROPERTY_API_PRODUCT_CODE = "product-code";
        public const string XML_PROPERTY_XMLNS = "xmlns";
        public const string XML_PROPERTY_NAMESPACE = "namespace";
        public const string XML_PROPERTY_LINKED = "linked";
        public const string XML_PROPERTY_LINK_ID = "link-id";
        public const string XML_PROPERTY_LINK_TITLE = "link-title";
        public const string XML_PROPERTY_LINK_TYPE = "link-type";
        public const string XML_PROPERTY_LINK_ROOT = "link-root";
        public const string XML_ERESPARAMS_ATTRIBUTE_PRODUCT = "product";
        public const string XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_PREFIX = "namespace-prefix";
        public const string XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL = "namespace-url";
        public const string XML_ERESPARAMS_ATTRIBUTE_API_PRODUCT_CODE = "product-code";

        // placeholders in the offered names and paths
        public const string TOKEN_SUBSTANCE = "{substance}";
        public const string TOKEN_SUBSTANCE_FOLDER = "{substance-folder}";
        public const string TOKEN_MANUFACTURER = "{manufacturer}";
        public const string TOKEN_DOSAGEFORM = "{dosageform}";
        public const string TOKEN_PRODUCT_NAME = "{product-name}";
        public const string TOKEN_PRODUCT_FOLDER = "{product-folder}";
        public const string TOKEN_EXCIPIENT = "{excipient}";
        public const string TOKEN_INDICATION = "{indication}";
        public const string TOKEN_STUDY = "{study}";
        public const string TOKEN_FILE_TAG = "{file-tag}";

        // paths and names
        public const string FOLDER = "/";
        public const string C_NAME_SEPARATOR = "-";
        public const string C_HINT_SEPARATOR = " - ";
        public const string C_NAME_PRODUCT = "{product}";
        public const string C_FLAG_VALUE = "true";
        public const string C_SECTION_REGIONAL = "m1";
        public const string C_REGIONAL_FOLDER_PREFIX = "m1/";
        public const string C_REGIONAL_FILE_SUFFIX = "-regional.xml";
        public const string C_LOCATION_PREFIX_REGIONAL = "/";
        public const string C_LOCATION_DEFAULT = "/index.xml";
        public const string C_LOCATION_SUFFIX = "";
        public const string C_TITLE_PREFIX_REGIONAL = "/";
        public const string C_TITLE_PREFIX = "/";
        public const string C_TITLE_SUFFIX = "";
        public const string C_FILENAME_DEFAULT_RESULTS = "results";

        // regional codes
        public const string SUB_NEEVIEW = "NEES";
        public const string SUB_CTD = "CTD";

        // link types that need no href or no title
        public const string LINK_TYPE_WITHOUT_HREF = "no-href";
        public const string LINK_TYPE_WITHOUT_TITLE = "no-title";

        // lookup of the CA 2.2 sequence step
        public const string LOOKUP_TEXT_ATTRIBUTE = "DisplayName";
        public const string LOOKUP_VALUE_ATTRIBUTE = "Value";
        public const string SUBTYPE_ID_ATTRIBUTE = "Item";
        public const string APP_LIST_ATTRIBUTE = "Item";
        public const string APP_TYPE_ATTRIBUTE_TEXTBOX = "Source";
        public const string APP_PERIOD_LOOKUP_TAG = "Period";
        public const string APP_TYPE_NAME_ATTRIBUTE = "Text";

        // request keys of the CA 2.2 sequence step (the regional metadata names the server writes, in form order)
        public const string ADD_OTHER_NUMBER = "sequence-number";
        public const string ADD_CHAIN_NUMBER = "reference-identification";
        public const string APP_UNIT_TAG = "regional-product";
        public const string APP_QTY_TAG = "note-to-reviewer-with-desc";
        public const string APP_FORM_TAG = "center-of-authority";
        public const string ADD_PERIOD_TYPE_CODE = "language";
        public const string ADD_DOSE_UNIT = "applicant-email-address";
        public const string ADD_DOSE_LIST = "center-action-ref";
        public const string ADD_PER_HOLD = "applicationRef";

        // work list flags
        public const string ADDTIONAL_WL_REQUEST = "R|";
        public const string ADDTIONAL_WL_SHIP = "S|";
        public const string ADDTIONAL_WL_SAMPLE = "P|";
        public const string ADDTIONAL_WL_ASSIGN = "A|";

        // prefixes a valid bivalence value starts with
        public const string MASTER_BIVALENCE_PREFIX = "M";
        public const string ACTIVE_BIVALENCE_PREFIX = "A";

        // texts
        public const string MAX_ITEM_SUCCESS = "The sequence was created.";
        public const string MSG_QR_ENTER_CHAIN_1 = "Please enter the reference identification.";
        public const string MSG_PERIOD_HOLD_NEEDED = "Please enter the application reference.";
        public const string QR_ENTER_OTHER_NUM = "Please enter the sequence number.";
        public const string MSG_UNIT_NEEDED = "Please select the regional product.";
        public const string MSG_DOSE_UNIT_REQUIRED = "Please enter the applicant e-mail address.";
        public const string APP_SUB_WIZ_QUANTITY_REQUIRED = "Please select the note to reviewer.";
        public const string APP_FORM_REQUIRED = "Please select the center of authority.";
        public const string APP_SUB_WIZ_DOSE_LIST_REQUIRED = "Please enter the center action reference.";
        public const string STR_INVALID_BIVALENCE = "The value is not valid.";
    }
}
