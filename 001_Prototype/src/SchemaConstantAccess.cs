/// <summary>
/// Names in the validation result document that the report export reads: the message nodes,
/// their result, colour and level, the token pages and their candidates.
/// </summary>
internal sealed class SchemaConstantAccess
{
	public const string ValidationMessageXPath = "//message";
	public const string ValidationResultAttr = "result";
	/// <summary>Compared with the lower-cased result.</summary>
	public const string FatalValidationResultOption = "fatal";
	public const string ValidationColorAttr = "color";
	public const string ValidationResultErrorOption = "error";
	public const string Level = "level";
	public const string Token = "token";
	public const string TokenPagePath = "//page";
	public const string ElementPath = "path";
	public const string Candidates = "candidates";
}

internal sealed class SchemaAttributes
{
	public const string SourceFileLineNo = "line";
}
