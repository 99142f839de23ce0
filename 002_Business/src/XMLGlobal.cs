/// <summary>
/// Names and message parts of the regional file checks. A value the parallel checks of the other regions read from the string table is read from it here under the same key; any other value is the constant's own name.
/// </summary>
internal static class XMLGlobal
{
	public static readonly string s_FILENAME_M1_0_LC = "s_FILENAME_M1_0_LC";
	public static readonly string s_FILENAME_M1_0_LEAF = "s_FILENAME_M1_0_LEAF";
	public static readonly string s_FILENAME_M1_0_LEAFPRDPND = StringTable.zd(1595455802);
	public static readonly string s_FILENAME_M1_0_LIECCLNP = "s_FILENAME_M1_0_LIECCLNP";
	public static readonly string s_FILENAME_M1_0_LOGO = "s_FILENAME_M1_0_LOGO";
	public static readonly string s_FILENAME_M1_F_NSPCN = "s_FILENAME_M1_F_NSPCN";
	public static readonly string s_FILENAME_M1_REGIONAL_XML = "s_FILENAME_M1_REGIONAL_XML";
	public static readonly string s_IMPROPER_FOLDER = "s_IMPROPER_FOLDER";
	public static readonly string s_M1_ACCEPTABLE_FILES_APPLICATION_ELEMENTS = StringTable.zd(1595423931);
	public static readonly string s_M1_ACCEPTABLE_FILES_ICH_VERSIONS = StringTable.zd(1595464003);
	public static readonly string s_NODEATTRIB_EURA = "s_NODEATTRIB_EURA";
	public static readonly string s_NODEATTRIB_FILE_CRC = "s_NODEATTRIB_FILE_CRC";
	public static readonly string s_NODEATTRIB_FOLDER = StringTable.zd(1595414385);
	public static readonly string s_NODEATTRIB_NAME = StringTable.zd(1595417269);
	public static readonly string s_NODEATTRIB_RESTFUL_VERSION = "s_NODEATTRIB_RESTFUL_VERSION";
	public static readonly string s_NODE_FILE = StringTable.zd(1595418391);
	public static readonly string s_NODE_FOLDER = StringTable.zd(1595422936);
	public static readonly string s_NODE_MODULE_1 = "s_NODE_MODULE_1";
	public static readonly string s_NODE_MODULE_5_3_7_CORE_RESTFUL_PREFIX = "s_NODE_MODULE_5_3_7_CORE_RESTFUL_PREFIX";
	public static readonly string s_NODE_MODULE_CHECKSUM = StringTable.zd(1595418954);
	public static readonly string s_NODE_MODULE_MODULE_1 = "s_NODE_MODULE_MODULE_1";
	public static readonly string s_NODE_MODULE_PATH_B1_B2_DP = "s_NODE_MODULE_PATH_B1_B2_DP";
	public static readonly string s_NODE_MODULE_PATH_LEAFELEMENTS = "s_NODE_MODULE_PATH_LEAFELEMENTS";
	public static readonly string s_NODE_MODULE_PATH_REGION = "s_NODE_MODULE_PATH_REGION";
	public static readonly string s_NO_B1_B2_DP_FOLDER = "s_NO_B1_B2_DP_FOLDER";
	public static readonly string s_NO_FOLDER = "s_NO_FOLDER";
}
