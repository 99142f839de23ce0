using Prototype.Business.Model;
using Prototype.Business.Model.Transport;

/// <summary>
/// Request and response fields of the main window's submission requests, each the name the
/// server reads or writes for it.
/// </summary>
internal sealed class FldHdr
{
	public static readonly string FLD_APP_ID = Constants.Attributes.ApplicationId;
	public static readonly string FLD_SEQ_NO = Constants.Attributes.SequenceNumber;
	public static readonly string FLD_PATH = Constants.Attributes.ApplicationFolder;
	public const string FLD_MODULE = PrototypeTag.REQUEST_MODULE;

	/// <summary>
	/// Not read by the server; the response gives it back as sent.
	/// </summary>
	public const string FLD_REMARKS = "Remarks";

	/// <summary>
	/// The overflow part of a toolbar's template.
	/// </summary>
	public const string FLD_CLOSE_TAG = "OverflowGrid";
}
