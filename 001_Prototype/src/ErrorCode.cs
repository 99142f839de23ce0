/// <summary>
/// Failure codes the client sets on a response it builds itself.
/// </summary>
internal sealed class ErrorCode
{
	/// <summary>
	/// A request that failed before any server answered; the same code the server gives an
	/// unexpected exception.
	/// </summary>
	public const string FATAL_NONE = "999";
}
