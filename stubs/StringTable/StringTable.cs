// Stand-in for the program's hidden string table (StringTable.zd, aip, Get, GetString, GetTag, Write).
// The real table is not decoded here: every method returns, for one key, an underscore and the key
// as decimal text, whichever method is called, so a value written under a key is read back under it,
// and the text is a legal XML name and XPath step.
using System.Globalization;

public static class StringTable
{
	public static string zd(int key)
	{
		return "_" + key.ToString(CultureInfo.InvariantCulture);
	}

	public static string aip(int key)
	{
		return zd(key);
	}

	public static string Get(int key)
	{
		return zd(key);
	}

	public static string GetString(int key)
	{
		return zd(key);
	}

	public static string GetString(string key)
	{
		return key;
	}

	public static string GetTag(int key)
	{
		return zd(key);
	}

	public static string Write(int key)
	{
		return zd(key);
	}
}
