/// <summary>
/// The commands another application may start this one with, each followed by a folder.
/// </summary>
internal sealed class parmStringsList
{
	/// <summary>
	/// Open the folder's submission and validate it.
	/// </summary>
	public const string ssFileImport = "FileImport";

	/// <summary>
	/// Open the folder's submission in the validator.
	/// </summary>
	public const string ssDocumentFileImport = "DocumentFileImport";
}
