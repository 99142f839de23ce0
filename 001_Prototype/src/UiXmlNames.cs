/// <summary>
/// Element names of the statistics result (eCTDSeqStatisticalData) and of the regional
/// administrative information the viewer and builder show.
/// </summary>
internal sealed class XML_NODE_NAME
{
	public const string STATISTICS = "fileEx";
	public const string REGIONAL_ADMINISTRATIVE_INFO = "envelope";
}

internal sealed class PrototypeXML
{
	public const string CTD_FILE = "module";
}

internal sealed class ESTRXML
{
	public const string SYSTEM_ROOT = "admin";
	public const string CTD_APPLICATION_REGIONAL_INFORMATION = "application-information";
}

internal sealed class ESTRAttribute
{
	public const string ATTR_REGION_CODE = "region";
	public const string ATTR_LINK_STF = "xlink:href";
}

/// <summary>
/// Window captions of the submission dialogs, and the region code of a plain eCTD submission.
/// </summary>
internal sealed class ESTRCommon
{
	public const string REG_ADMIN = "Regional administrative information - ";
	public const string SEQ_STATISTICS = "Sequence statistics - ";
	public const string SeqNode_eCTD = "ectd";
}

internal sealed class LOGIN
{
	public const string PASSWORD_EMPTY = "Please enter Password";
}
