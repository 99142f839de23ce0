namespace Prototype.Business.Model.Reporting
{
    /// <summary>
    /// Keys of the CH 1.3 sequence step. The form keys are the regional metadata names the server
    /// writes, in form order; the galenic items are its numbered objects.
    /// </summary>
    public static class RequestParam
    {
        // host and first step
        public const string API_SEQ_ID = "appNo";
        public const string API_SEQ_PRODUCT_CODE = "API_SEQ_PRODUCT_CODE";
        public const string API_SEQ_DATE_EXPIRY = "Att_Sequence_Number";
        public const string API_SEQ_LOB_TEST_REQUEST_CODE = "API_SEQ_LOB_TEST_REQUEST_CODE";
        public const string API_SEQ_LOB_TEST_REQUEST_TYPE = "API_SEQ_LOB_TEST_REQUEST_TYPE";
        public const string API_SEQ_CULTURAL_OPTION = "API_SEQ_CULTURAL_OPTION";
        public const string API_SEQ_OOS = "API_SEQ_OOS";

        // regional metadata
        public const string API_OBJ_LOT_NUMBER = "sequence-number";
        public const string API_OBJ_STRENGTH = "reference-identification";
        public const string API_OBJ_MANUFACTURING_SITE = "regional-product";
        public const string API_OBJ_REFERENCE = "applicationRef";
        public const string API_SEQ_GALENIC_FORM = "language";
        public const string API_SEQ_BATCH = "application-type";
        public const string API_SEQ_EXPIRY = "application-number";
        public const string API_SEQ_CELL_NUMBERR_9_MONTHS = "product-name";
        public const string API_SEQ_CELL_NUMBER_0_3_MONTHS = "dosage-form";
        public const string API_SEQ_CELL_TARGET_VALUE = "submission-type";
        public const string API_SEQ_CELL_NUMBER_12_18_MONTHS = "submission-description";
        public const string API_SEQ_NOTE = "center-action-ref";
        public const string API_SEQ_IS_BIOEQUIVALENCY = "mime-type";

        // galenic items
        public const string API_LAB_OVERAGE_DAYS_SIZE = "num-objects";
        public const string API_LAB_OVERAGE_DAYS_VALUE = "type-";
        public const string API_LAB_OVERAGE_DAYS_ORDER = "object-";
        public const string API_LAB_OVERAGE_DAYS_TEXT = "object-role-";
        public const string API_LAB_OVERAGE_DAYS_FUTURE = "content-checksum-";

        // metadata lists
        public const string API_SEQ_COLUMN_TITLE = "API_SEQ_COLUMN_TITLE";
        public const string API_SEQ_COLUMN_LINK = "API_SEQ_COLUMN_LINK";
        public const string API_SEQ_COLUMN_ICON = "API_SEQ_COLUMN_ICON";
        public const string API_SEQ_COLUMN_GROUP = "API_SEQ_COLUMN_GROUP";
        public const string API_SEQ_COLUMN_SOURCE = "API_SEQ_COLUMN_SOURCE";
        public const string API_SEQ_COLUMN_SIZE = "API_SEQ_COLUMN_SIZE";
        public const string API_SEQ_SECONDARY_ORDER = "API_SEQ_SECONDARY_ORDER";
        public const string API_SEQ_SECONDARY_ICON = "API_SEQ_SECONDARY_ICON";
        public const string API_SEQ_SECONDARY_TARGET = "API_SEQ_SECONDARY_TARGET";
        public const string API_SEQ_SECONDARY_SIZE = "API_SEQ_SECONDARY_SIZE";
        public const string API_SEQ_DEFAULT_LEVEL = "API_SEQ_DEFAULT_LEVEL";
        public const string API_SEQ_DEFAULT_FLAGS = "API_SEQ_DEFAULT_FLAGS";
        public const string API_SEQ_DEFAULT_SIZE = "API_SEQ_DEFAULT_SIZE";
        public const string API_SEQ_PRIMARY_EXCIPIENT_NAME = "API_SEQ_PRIMARY_EXCIPIENT_NAME";
        public const string API_SEQ_PRIMARY_NOTE = "API_SEQ_PRIMARY_NOTE";
        public const string API_SEQ_PRIMARY_SIZE = "API_SEQ_PRIMARY_SIZE";
        public const string API_SEQ_FILTERED_PATH = "API_SEQ_FILTERED_PATH";
        public const string API_SEQ_FILTERED_TITLE = "API_SEQ_FILTERED_TITLE";
        public const string API_SEQ_FILTERED_SIZE = "API_SEQ_FILTERED_SIZE";
    }
}
