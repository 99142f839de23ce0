namespace Prototype
{
    /// <summary>
    /// Item names of the business access group request and reply. Description also names the
    /// text property that the group lists show.
    /// </summary>
    public static class PropertyNames
    {
        public const string Operation = "Operation";
        public const string Key = "Key";
        public const string GroupName = "GroupName";
        public const string Description = "Text";
        public const string SupplyChainGroupId = "SupplyChainGroupId";
    }

    /// <summary>
    /// Kinds of change sent with an add or edit request.
    /// </summary>
    public static class PrototypeActionCommands
    {
        public const string Op_Add = "Add";
        public const string Op_Update = "Update";
    }
}
