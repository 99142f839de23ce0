using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using Prototype.Business.Model.Lib;

/// <summary>
/// Client side of the server's TextCryptoHelper: encrypts a password as the server decrypts it,
/// writes dates as the server reads them, and reads the entry lists the server sends.
/// </summary>
internal sealed class DateFormatter
{
	/// <summary>
	/// Encrypts the text with the key words the server's TextCryptoHelper uses.
	/// </summary>
	public string Encrypt(string plainText)
	{
		DataOptions dataOptions = new DataOptions();
		dataOptions.SetRythamWords("AU&*!f42#&;WD2:)_f3dz?SC~^#D7");
		return dataOptions.GetAESEncryptedText(plainText);
	}

	/// <summary>
	/// The start of the given day, in the form the server's TextOption.ParseTimeStampFromString
	/// reads.
	/// </summary>
	public string FormatFromDate(DateTime date)
	{
		return date.Date.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The last second of the given day, in the same form.
	/// </summary>
	public string FormatToDate(DateTime date)
	{
		return date.Date.AddDays(1).AddSeconds(-1).ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// One item per result node of the response: the user name as text, the user id as key.
	/// </summary>
	public ObservableCollection<LookupItem> GetEntryList(string responseXml)
	{
		ObservableCollection<LookupItem> list = new ObservableCollection<LookupItem>();
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(responseXml);
		foreach (XmlNode node in doc.DocumentElement.SelectNodes("result"))
		{
			string userName = XMLQuery.GetAttribute(node, "userName");
			list.Add(new LookupItem(userName, XMLQuery.GetAttribute(node, "userID"), userName));
		}
		return list;
	}
}
