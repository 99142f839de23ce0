/// <summary>
/// Separators, xlink values, message kinds and section names of the builder and the EU rule messages. A value the parallel pieces read from the string table is read from it here under the same key; any other value the code does not give is the constant's own name.
/// </summary>
internal static class ConstNamingConv
{
	public static readonly string BL_FORWARD_SLASH = "/";
	public static readonly string BL_DECIMA = ".";
	public static readonly string BL_DOT = StringTable.zd(1595464215);
	public static readonly string BL_SPACE = StringTable.zd(1595464264);
	public static readonly string QUOTE = "\"";
	public static readonly string BL_SIMPLE = "simple";
	public static readonly string BL_ON_LOAD = "onLoad";
	public static readonly string BL_OPT_SEND_ACK_MSGS = StringTable.zd(1595433251);
	public static readonly string BL_OPT_VALIDAT_CHKS = StringTable.zd(1595418984);
	public static readonly string BL_OPT_FAILD_VAL = StringTable.zd(1595418675);
	public static readonly string BL_VALIDAT_ADDIT_DOC = StringTable.zd(1595414385);
	public static readonly string BL_OPT_NON_CONF_SOFTWR = StringTable.zd(1595425298);
	public static readonly string BL_PAGE_NUM = StringTable.zd(1595485719);
	public static readonly string BL_CHILD_ROOT = StringTable.zd(1595464220);
	public static readonly string ELEMENT_ICHAR = StringTable.zd(1595463815);
	public static readonly string BL_APP_IDENITY = "BL_APP_IDENITY";
	public static readonly string BL_CN_EL = "BL_CN_EL";
	public static readonly string BL_COMPLETE_RE = "BL_COMPLETE_RE";
	public static readonly string BL_COVER_LNK = "BL_COVER_LNK";
	public static readonly string BL_COVER_LT = "BL_COVER_LT";
	public static readonly string BL_HEAD = "BL_HEAD";
	public static readonly string BL_LETTERED_CHK = "BL_LETTERED_CHK";
	public static readonly string BL_LETTERED_HD = "BL_LETTERED_HD";
	public static readonly string BL_LETTER_HD = "BL_LETTER_HD";
	public static readonly string BL_SEQUENED_RE = "BL_SEQUENED_RE";
	public static readonly string BL_STRUCTURED_SB = "BL_STRUCTURED_SB";
	public static readonly string BL_SUPPORTTING_DOC = "BL_SUPPORTTING_DOC";
	public static readonly string BL_INDEXES = "BL_INDEXES";
	public static readonly string BL_STYLESHEET = "BL_STYLESHEET";
	public static readonly string ICH_OPT_STANDARD_HEADING = "ICH_OPT_STANDARD_HEADING";
	public static readonly string CONS_TAG_NAMESPACE = "CONS_TAG_NAMESPACE";
	public static readonly string cons_XML_TEMPHEADER = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><document base=\"CONS_TAG_NAMESPACE\"><entry><content/><title/></entry></document>";
}
