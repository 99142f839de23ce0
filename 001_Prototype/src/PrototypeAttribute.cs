using Prototype.Business.Model;
using Prototype.Business.Module.Mgmt.Common;

/// <summary>
/// Request and response attributes of the statistics and re-sign-in requests, each the name the
/// server reads or writes for it.
/// </summary>
internal sealed class PrototypeAttribute
{
	public const string ATTR_PATH = XmlAttributes.AppID;
	public const string ATTR_NAME = "value";
	public const string ATTR_COUNT = "fileOccurances";
	public const string ATTR_TIME_STAMP = "folderOccurances";
	public const string ATTR_SIZE_NUMERIC = "fileSize";
	public const string ATTR_USER_ID = ResponseVars.P_USER_ID;
	public const string ATTR_PUBLIC_ID = "P_PUBLIC_ID";
}
