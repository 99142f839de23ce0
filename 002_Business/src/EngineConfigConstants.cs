namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// XPaths of the EU configuration files DatastoreManager reads: file tags by section, entries by location, and the language and country codes.
    /// </summary>
    internal static class ConfigConstants
    {
    	public static readonly string Console_Language_NamedImports = "//*[@sec-name]";
    	public static readonly string StaffNodeGroup_NamedValue = "//*[@loc]";
    	public static readonly string StaffNodeGroup_SubNamedValue = "//language";
    	public static readonly string App_SubNamedValue = "//country";
    }
}
