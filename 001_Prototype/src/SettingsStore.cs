using System.Configuration;

/// <summary>
/// Writes a value to the appSettings of the application's configuration file, where
/// ConfigurationManager.AppSettings reads it back.
/// </summary>
internal sealed class SettingsStore
{
	public static void SetUserVariable(string name, string value)
	{
		Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
		if (config.AppSettings.Settings[name] == null)
		{
			config.AppSettings.Settings.Add(name, value);
		}
		else
		{
			config.AppSettings.Settings[name].Value = value;
		}
		config.Save(ConfigurationSaveMode.Modified);
		ConfigurationManager.RefreshSection("appSettings");
	}
}
