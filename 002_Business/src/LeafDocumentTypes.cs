using System.Xml;
using Prototype.Business.Model.Lib;

/// <summary>
/// Reads the document a regional leaf references and tells whether it is of the kind the leaf
/// declares: its root element must stand in the namespace the leaf names.
/// </summary>
internal sealed class LeafDocumentTypes
{
	private string sequenceFolder = null;

	public LeafDocumentTypes(string sequenceFolder)
	{
		this.sequenceFolder = sequenceFolder;
	}

	/// <summary>
	/// 1 when the file's root stands in the leaf's namespace, else 0 with the file's namespace (or
	/// the load error) in message.
	/// </summary>
	public int ValidateDocTypeAllCombos(string refFilePath, string leafNamespace, out string message)
	{
		string logicalParent;
		string docType;
		return ValidateDocTypeAllCombos(refFilePath, leafNamespace, out message, out logicalParent, out docType);
	}

	/// <summary>
	/// As above; also gives the root's element name (its logical parent) and its document type,
	/// the root attribute the regional checks read it from.
	/// </summary>
	public int ValidateDocTypeAllCombos(string refFilePath, string leafNamespace, out string fileNamespace, out string logicalParent, out string docType)
	{
		logicalParent = string.Empty;
		docType = string.Empty;
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(PathOptions.Combine(sequenceFolder, refFilePath));
			fileNamespace = doc.DocumentElement.NamespaceURI;
			logicalParent = doc.DocumentElement.LocalName;
			docType = XMLQuery.GetAttribute(doc.DocumentElement, StringTable.zd(1595437837));
		}
		catch (System.Exception ex)
		{
			fileNamespace = ex.Message;
			return 0;
		}
		return TextOption.TextEquals(fileNamespace, leafNamespace) ? 1 : 0;
	}
}

/// <summary>
/// Which regional sections a leaf-operation rule covers: a rule with no name covers every section,
/// a named one the sections whose path holds that name.
/// </summary>
internal sealed class LeafSectionRules
{
	public bool AppliesTo(string sectionPath, string ruleName)
	{
		return TextOption.IsEmpty(ruleName) || (sectionPath != null && sectionPath.ToLower().Contains(ruleName.ToLower()));
	}
}
