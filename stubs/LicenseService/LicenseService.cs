/// <summary>
/// Stands in for the licence server's registration service, which is not part of this code and
/// cannot be reached here. It refuses every registration, so the registration check stays in
/// force.
/// </summary>
internal sealed class LicenseService
{
	/// <summary>
	/// Registers the product key with the given contact details and local time. Always refused:
	/// the answer names the key that was refused.
	/// </summary>
	public string Register(string productKey, string contactInfo, string localTime)
	{
		return "refused: the licence server is not available; key '" + productKey + "' was not registered at " + localTime;
	}
}
