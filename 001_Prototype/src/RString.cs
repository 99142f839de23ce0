namespace Prototype.Business.Model.Item
{
    /// <summary>
    /// Property names of a study tag and the texts of the study and index dialogs.
    /// </summary>
    public static class RString
    {
        // attribute of the study configuration holding the link template
        public const string ATT_DOCREF = "docref";

        // study properties
        public const string ENTRY_NAME = "name";
        public const string ENTRY_ID = "id";
        public const string XML_STUDY_INDEXHTM = "study-indexhtm";
        public const string XML_STUDY_DOCREF = "study-docref";
        public const string XML_STUDY_VIDEOS = "study-videos";
        public const string XML_STUDY_INTERACTIONS = "study-interactions";
        public const string XML_STUDY_COMPANIONS = "study-companions";
        public const string XML_STUDY_ACCESSIBILITY = "study-accessibility";

        public const string TIP_SELECT_LOCATION = "Please select the new location.";
    }
}
