namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// Delimiters of id lists: ids are joined with csdelimgroup, and an id is looked up in a list
    /// wrapped in keyResgex at both ends, so only whole ids match.
    /// </summary>
    public static class ConfigConstants
    {
        public const string csdelimgroup = "|";
        public const string keyResgex = "|";
        public const string VIEWER = "PdfViewer";
    }
}
