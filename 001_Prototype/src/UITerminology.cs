/// <summary>
/// Captions and prompts of the main window.
/// </summary>
internal sealed class UITerminology
{
	public const string HELP_DIALOG_TITLE = "Help";
	public const string MSGPROMPT_ON_WINDOW_CLOSE = "Are you sure you want to close the application?";
	public const string ERROR_FETCH = "The submission could not be loaded: ";
	public const string SPACEEQUALSPACE = " - ";
	public const string TITLE_PROTOTYPE_VALIDATOR = "Validator (";
	public const string TITLE_DLGREVIEWER = "Viewer (";
	public const string TITLE_DLGPUBLISHER = "Builder (";
	public const string TITLE_MESSAGES = "Messages";
}
