/// <summary>
/// The kind of a validation message. Each region handler maps the kinds it knows to the type
/// attribute of the message element it writes; any other kind falls to its last branch.
/// </summary>
internal enum MessageSeverity
{
	None,
	NONE,
	Error,
	Warning,
	Information,
	Info,
	INFO,
	Critical,
	Fatal,
	FAIL,
	Notice,
	Stop,
	Shown,
	Element,
	Leaf,
	Folder,
	Attribute,
	MISSINGFILE,
	ORPHANFILE,
	UNSTABLEFILE,
	MISPLACEDFILE,
	DUPLICATEFILE,
	SendAckMessages,
	ValidationChecks,
	FailedValidation,
	AdditionalDocument,
	NonConformance
}
