/// <summary>
/// The last launch value handed to the client (a renewed session id or a preference message);
/// the latest instance is kept in Instance.
/// </summary>
internal sealed class LaunchMode
{
	public static LaunchMode Instance = null;

	private string value;

	public LaunchMode(string value)
	{
		this.value = value;
		Instance = this;
	}
}
