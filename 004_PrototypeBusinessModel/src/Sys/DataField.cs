namespace Prototype.Business.Model.Sys.SysUser
{
    /// <summary>Column and attribute names shared by the sequence verification records.</summary>
    public static class DataField
    {
        public const string EntryID = "EntryID";
        public const string AppID = "AppID";
        public const string TableMode = "TableMode";
        public const string CreatedBy = "CreatedBy";
        public const string CreatedTS = "CreatedTS";
        public const string ModifiedBy = "ModifiedBy";
        public const string ModifiedTS = "ModifiedTS";
    }

    /// <summary>Counter and flag values as the records store them.</summary>
    public static class TextData
    {
        public const string Zero = "0";
        public const string One = "1";
    }
}
