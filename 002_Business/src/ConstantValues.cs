namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// Names and message parts of the regional file checks. A value the parallel checks of the other regions read from the string table is read from it here under the same key; any other value is the constant's own name.
    /// </summary>
    internal static class ConstantValues
    {
    	public static readonly string STRING_PERIOD = ".";
    	public static readonly string s_FILE = StringTable.zd(1595463947);
    	public static readonly string s_FILE_NOT_VALID_MSG = "s_FILE_NOT_VALID_MSG";
    	public static readonly string s_IMPROPER_REGIONAL_FILE = "s_IMPROPER_REGIONAL_FILE";
    	public static readonly string s_IS_INVALID = "s_IS_INVALID";
    	public static readonly string s_M1_REGIONAL_XML = "s_M1_REGIONAL_XML";
    	public static readonly string s_MISSING_FILE_MSG2 = StringTable.zd(1595463969);
    }
}
