using System.Collections.Generic;

/// <summary>
/// Texts of the start, upgrade and expiry messages, by key.
/// </summary>
internal sealed class LocalizationRecords
{
	public static readonly LocalizationRecords LocalizationStrings = new LocalizationRecords();

	private Dictionary<string, string> texts = new Dictionary<string, string>();

	private LocalizationRecords()
	{
		texts.Add("Words_16", "Checking the installation files...");
		texts.Add("Words_17", "Preparing the local server...");
		texts.Add("Words_57", "Checking the versions...");
		texts.Add("Words_59", "The application cannot start: a file of the installation is missing or cannot be written.");
		texts.Add("Words_68", "Continue");
		texts.Add("CODE_17", "dd/MM/yyyy HH:mm:ss");
		texts.Add("DISPOSE_CANCEL", "The period of use of this application has ended. The application will close.");
		texts.Add("UPGRADE_WINDOW_TITLE", " - Upgrade");
		texts.Add("START_OUT_SERVER", "The update has been downloaded. The application will now close and the update will start.");
	}

	/// <summary>
	/// The text of the key, or the key itself when there is none.
	/// </summary>
	public string Get(string key)
	{
		string text;
		if (texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
