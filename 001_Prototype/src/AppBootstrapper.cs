using System.Collections.Generic;
using System.Configuration;

/// <summary>
/// Paths of the outside applications the client hands files to (such as the PDF viewer), read
/// once the main window is built from the appSettings entry of the same name.
/// </summary>
internal sealed class AppBootstrapper
{
	private static Dictionary<string, string> applicationPaths = new Dictionary<string, string>();

	public static void LoadApplicationPaths()
	{
		applicationPaths.Clear();
		foreach (string name in ConfigurationManager.AppSettings.AllKeys)
		{
			applicationPaths[name] = ConfigurationManager.AppSettings[name];
		}
	}

	/// <summary>
	/// The path set for the application, or empty when none is set.
	/// </summary>
	public static string GetApplicationFullPath(string applicationName)
	{
		string path;
		if (applicationName != null && applicationPaths.TryGetValue(applicationName, out path))
		{
			return path;
		}
		return string.Empty;
	}
}
