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
        // the checklist properties, under the names DlgStudy reads them back
        public static readonly string XML_STUDY_VIDEOS = StringTable.Get(-20688827);
        public static readonly string XML_STUDY_INTERACTIONS = StringTable.Get(-20688817);
        public static readonly string XML_STUDY_COMPANIONS = StringTable.Get(-20688709);
        public static readonly string XML_STUDY_ACCESSIBILITY = StringTable.Get(-20688726);

        public const string TIP_SELECT_LOCATION = "Please select the new location.";
    }
}
