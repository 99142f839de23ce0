namespace Prototype
{
    /// <summary>
    /// Names and texts of the sequence management window: request events and items, reply
    /// attributes, tree labels and messages.
    /// </summary>
    public static class EPConstants
    {
        // Events
        public const string SEQ_GET = "GETAPPS";
        public const string SEQ_ALL_SEQUENCE = "LOAD_FULL_NAV";
        public const string SEQ_BY_SEQUENCE = "SEQ_BY_SEQUENCE";
        public const string SEQ_SAVE_SEQUENCE = "DeleteAllSequences";
        public const string SAV_VERSION_LIST = "LOAD_OPEN_MNG";

        // Items and reply attributes
        public const string SEQ_SEQUENCE = "AppID";
        public const string SAR_GENERIC_RESPONSE = "SAR_GENERIC_RESPONSE";
        public const string SPF_VERSION = "Region";
        public const string WHR_INFO = "Repository";
        public const string SAR_ACTION_OBJECT = "Security";
        public const string SPF_TYPE = "BatchRules";
        public static readonly string SPF_GROUP_BY = StringTable.GetString(-20645848);
        public const string SPF_I18N = "DateTime";
        public const string SPF_KEY = "SPF_KEY";
        public const string SPF_TEXT = "favName";
        public const string SAR_USER_IMAGE = "ID";
        public const string SAR_MODE_IMAGE = "TrackBy";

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
