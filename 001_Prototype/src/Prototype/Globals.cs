namespace Prototype
{
    /// <summary>
    /// Names of the product catalogue tree: the index key prefixes, the node kinds and the
    /// attributes of report nodes.
    /// </summary>
    public static class Globals
    {
        public const string PREFIX_PPM = "ppm_";
        public const string PREFIX_GDE = "gde_";
        public const string MASTER_OBJECT = "Folder";
        public const string PrdtEx_OBJECT = "Folder";
        public const string PkgdEx_OBJECT = "Subsection";
        public const string IndcEx_OBJECT = "Template";
        public const string PM_PID = "Products";
        public const string IndcEx_NAME = "NAME";
        public const string IndcEx_SET_TYPE = "TYPE";
    }

    /// <summary>
    /// Messages of the product management window.
    /// </summary>
    public static class MsgSystem
    {
        public static class Details
        {
            public const string NoItemSelSts = "Please select an item first.";
            public const string ConfirmRemove = "Do you want to delete ";
        }
    }
}
