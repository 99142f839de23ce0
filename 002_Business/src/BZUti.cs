/// <summary>
/// Names and message parts of the regional file checks. A value the parallel checks of the other regions read from the string table is read from it here under the same key; any other value is the constant's own name.
/// </summary>
internal static class BZUti
{
	public static readonly string ACRONYM_APPL = StringTable.zd(1595438202);
	public static readonly string ACRONYM_REG = StringTable.zd(1595418954);
	public static readonly string ALERT_MSG_BACKBONEBASENAME = "ALERT_MSG_BACKBONEBASENAME";
	public static readonly string ALERT_MSG_BACKBONEBASENAME2 = "ALERT_MSG_BACKBONEBASENAME2";
	public static readonly string ALERT_MSG_BACKBONENOTPERREG = "ALERT_MSG_BACKBONENOTPERREG";
	public static readonly string ALERT_MSG_BACKBONENOTPERREG2 = StringTable.zd(1595489384);
	public static readonly string ALERT_MSG_NOTDEFINEDFILE = "ALERT_MSG_NOTDEFINEDFILE";
	public static readonly string ALERT_MSG_SCHEMAHEADNAME = "ALERT_MSG_SCHEMAHEADNAME";
	public static readonly string ALERT_MSG_SCHEMAHEADNAME2 = "ALERT_MSG_SCHEMAHEADNAME2";
	public static readonly string OTF_FILE_PREFIX = "OTF_FILE_PREFIX";
	public static readonly string REPORTEDFILE_MSG_BEGIN = "REPORTEDFILE_MSG_BEGIN";
	public static readonly string REPORTEDFILE_MSG_NOTFOUND = "REPORTEDFILE_MSG_NOTFOUND";
	public static readonly string REPORTMSG_PROBLEMITEM = StringTable.zd(1595464264);
	public static readonly string SCHEMA_HEAD = "SCHEMA_HEAD";
	public static readonly string VER_OTF_GENERAL = "VER_OTF_GENERAL";
	public static readonly string eCTD_ATTR_RBGROUP_APPL = "eCTD_ATTR_RBGROUP_APPL";
	public static readonly string eCTD_BACKBONE_ALREADYUSED = StringTable.zd(1595464343);
	public static readonly string eCTD_BASE_BACKBONE_NAME = "eCTD_BASE_BACKBONE_NAME";
	public static readonly string eCTD_CHAR_ICH = "eCTD_CHAR_ICH";
	public static readonly string eCTD_CHAR_ICH_REG = "eCTD_CHAR_ICH_REG";
	public static readonly string eCTD_CHAR_MD5CLEAR = "eCTD_CHAR_MD5CLEAR";
	public static readonly string eCTD_CHAR_NOTASK = "eCTD_CHAR_NOTASK";
	public static readonly string eCTD_CHAR_OTF = "eCTD_CHAR_OTF";
	public static readonly string eCTD_CHAR_REG = "eCTD_CHAR_REG";
	public static readonly string eCTD_CHAR_XSECTION = "folder";
	public static readonly string eCTD_CHILD_GENERAL = "version";
	public static readonly string eCTD_GENERALXPATH = "region";
	public static readonly string eCTD_NAME = StringTable.zd(1595417269);
	public static readonly string eCTD_NODEITEM = StringTable.zd(1595464348);
	public static readonly string eCTD_NODEITEM_CHANGEDFILE = StringTable.zd(1595418675);
	public static readonly string eCTD_NODEITEM_CLASSNAME = StringTable.zd(1595485792);
	public static readonly string eCTD_NODEITEM_GROUP = StringTable.zd(1595453704);
	public static readonly string eCTD_NODEITEM_IRRELEVENT = StringTable.zd(1595485719);
	public static readonly string eCTD_NODEITEM_MISPLACEDFILE = StringTable.zd(1595414385);
	public static readonly string eCTD_NODEITEM_MISSINGFILE = StringTable.zd(1595433251);
	public static readonly string eCTD_NODEITEM_ORPHANFILE = StringTable.zd(1595418984);
	public static readonly string eCTD_NODEITEM_PATHNAME = StringTable.zd(1595485800);
	public static readonly string eCTD_REGIONAL_DTD_ROOT = "eCTD_REGIONAL_DTD_ROOT";
	public static readonly string egHAS_BEEN_LOADED = StringTable.zd(1595419308);
	public static readonly string egHAS_ERROR = StringTable.zd(1595464287);
	public static readonly string egSTFNAME = StringTable.zd(1595425052);
}
