using Prototype.Business.Model;
using Prototype.Business.Model.Validate;

/// <summary>
/// Events of the main window's requests, each the event name of the handler that serves it, and
/// the remark that marks a reload after a submission.
/// </summary>
internal sealed class TerminologyCommon
{
	public const string REQ_SEQ_NAVIGATOR = _eCTDDOCActionType.DoeCTDCVTOC;
	public const string REQ_VALIDATE = "GetValToc";
	public const string REQ_APP_SUBMISSION = "open_publisher_published_sequence";
	public const string INFO_SUBMITTED = "Submitted";
}
