namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// Names and message parts of the regional file checks. A value the parallel checks of the other regions read from the string table is read from it here under the same key; any other value is the constant's own name.
    /// </summary>
    internal static class MessageManager
    {
    	public static readonly string s_IMPROPER_REGIONAL_DOCUMENT = "s_IMPROPER_REGIONAL_DOCUMENT";
    	public static readonly string s_NO_LEAF_ELEMENTS = "s_NO_LEAF_ELEMENTS";
    }
}
