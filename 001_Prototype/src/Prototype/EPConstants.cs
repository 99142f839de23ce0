namespace Prototype
{
    /// <summary>
    /// Names and texts of the sequence management window: request events and items, reply
    /// attributes, tree labels and messages.
    /// </summary>
    public static class EPConstants
    {
        // Events
        public const string SEQ_GET = "SEQ_GET";
        public const string SEQ_ALL_SEQUENCE = "SEQ_ALL_SEQUENCE";
        public const string SEQ_BY_SEQUENCE = "SEQ_BY_SEQUENCE";
        public const string SEQ_SAVE_SEQUENCE = "SEQ_SAVE_SEQUENCE";
        public const string SAV_VERSION_LIST = "SAV_VERSION_LIST";

        // Items and reply attributes
        public const string SEQ_SEQUENCE = "SEQ_SEQUENCE";
        public const string SAR_GENERIC_RESPONSE = "SAR_GENERIC_RESPONSE";
        public const string SPF_VERSION = "SPF_VERSION";
        public const string WHR_INFO = "WHR_INFO";
        public const string SAR_ACTION_OBJECT = "SAR_ACTION_OBJECT";
        public const string SPF_TYPE = "SPF_TYPE";
        public const string SPF_GROUP_BY = "SPF_GROUP_BY";
        public const string SPF_I18N = "SPF_I18N";
        public const string SPF_KEY = "SPF_KEY";
        public const string SPF_TEXT = "SPF_TEXT";
        public const string SAR_USER_IMAGE = "SAR_USER_IMAGE";
        public const string SAR_MODE_IMAGE = "SAR_MODE_IMAGE";

        // Tree: the root's label, and the kind of a document node (the kind AppCache shows with its images)
        public const string SPF_ROOT = "Sequences";
        public const string SAR_DOCUMENT = "Template_Publish";

        // Display text of a lookup item: key, separator, text, closing mark
        public const string SPF_PARAMETER_SEPARATOR = " (";
        public const string SPF_DIRECTORY = ")";

        // Access labels
        public const string ALL = "All users";
        public const string ADMIN = "Administrators";

        // Messages
        public const string INVALID = "Please load a sequence first.";
        public const string EMPTY_SEQUENCE = "The sequence has no entries to save.";
        public const string SEQ_SAVED = "The sequence has been saved.";
        public const string NO_ROW_SELECTED = "Please select at least one entry.";
        public const string INVALID_ROW_SELECTED = "Archived entries cannot be changed.";
    }
}
