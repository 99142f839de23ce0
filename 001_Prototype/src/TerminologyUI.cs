/// <summary>
/// Separators used when the main window builds tab titles and paths for display.
/// </summary>
internal sealed class TerminologyUI
{
	public const string SPACEEQUALSPACE = " - ";
	public const string CLOSEROUNDBRACKET = ")";
	public const string PREFIX_DISPLAY = "##";
	public const string DOUBLEHASH_SYMBOL = "##";
}
