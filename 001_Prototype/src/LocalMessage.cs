using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

/// <summary>
/// The messages kept on this computer for the current user, in one XML document whose message
/// nodes carry the attributes NotificationItem reads (the same header and read-flag names).
/// </summary>
internal sealed class LocalMessage
{
	private static readonly string HEADER = StringTable.aip(-20677792);
	private static readonly string READ = StringTable.aip(-20681999);

	/// <summary>
	/// Path of the message document in the user's folder of the application; the document is not
	/// created here.
	/// </summary>
	public string GetLocalMessageDocumentPathNoCreate()
	{
		string folder = PathOptions.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GlobalConstants.appShortFolder);
		return PathOptions.Combine(folder, "LocalMessages.xml");
	}

	public string GetLocalMessageXML()
	{
		return FileSystemOptions.GetFileContents(GetLocalMessageDocumentPathNoCreate());
	}

	public void UpdateMessageAsRead(string path, string code)
	{
		XmlDocument doc = Load(path);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (TextOption.TextEquals(XMLQuery.GetAttribute(node, HEADER), code))
			{
				XMLQuery.SetAttribute(node, READ, "TRUE");
			}
		}
		doc.Save(path);
	}

	public void DeleteAllLocalMessages(string path)
	{
		RemoveWhere(path, delegate (XmlNode node) { return true; });
	}

	public void DeleteAllReadLocalMessages(string path)
	{
		RemoveWhere(path, delegate (XmlNode node) { return TextOption.GetBoolFromString(XMLQuery.GetAttribute(node, READ)); });
	}

	public void DeleteSelectedLocalMessages(string path, List<string> codes)
	{
		RemoveWhere(path, delegate (XmlNode node) { return codes.Contains(XMLQuery.GetAttribute(node, HEADER)); });
	}

	private XmlDocument Load(string path)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		return doc;
	}

	private void RemoveWhere(string path, Predicate<XmlNode> match)
	{
		XmlDocument doc = Load(path);
		List<XmlNode> remove = new List<XmlNode>();
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (match(node))
			{
				remove.Add(node);
			}
		}
		foreach (XmlNode node in remove)
		{
			doc.DocumentElement.RemoveChild(node);
		}
		doc.Save(path);
	}
}
