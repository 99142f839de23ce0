using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

/// <summary>
/// The folder each eCTD element's documents belong in, read from the EU structure rules:
/// StructureRules-generic.xml for the ICH modules, StructureRules-regional-DTD.xml for the
/// regional one. Each rule reads &lt;folder element="..." path="..." of="substance|product" file="..."/&gt;.
/// </summary>
internal sealed class SubmissionStructure
{
	private static SubmissionStructure current = null;

	private XmlDocument ichRules = null;
	private XmlDocument regionalRules = null;

	private SubmissionStructure()
	{
		string euFolder = PathOptions.Combine(ConfigUtil.BaseConfigFolder, "EU");
		ichRules = ConfigUtil.GetXmlDocument(PathOptions.Combine(euFolder, "StructureRules-generic.xml"));
		regionalRules = ConfigUtil.GetRegionalMixedDTDXML();
	}

	/// <summary>
	/// The rules are the installation's, the same for every sequence, so they are read once.
	/// </summary>
	internal static SubmissionStructure Current
	{
		get
		{
			if (current == null)
				current = new SubmissionStructure();
			return current;
		}
	}

	public string GetExpectedFolder(bool isIch, string elementName)
	{
		string fileNamePattern;
		return GetExpectedFolder(isIch, elementName, false, false, out fileNamePattern);
	}

	/// <summary>
	/// The folder for an element; under a substance or a product the rule marked for it wins. An
	/// element with no rule expects no folder (empty text).
	/// </summary>
	public string GetExpectedFolder(bool isIch, string elementName, bool isSubstance, bool isProduct, out string fileNamePattern)
	{
		XmlDocument rules = isIch ? ichRules : regionalRules;
		string of = isSubstance ? "substance" : (isProduct ? "product" : string.Empty);
		XmlNode rule = rules.SelectSingleNode("//folder[@element='" + elementName + "' and @of='" + of + "']");
		if (rule == null)
			rule = rules.SelectSingleNode("//folder[@element='" + elementName + "' and not(@of)]");
		fileNamePattern = rule == null ? string.Empty : (XMLQuery.GetAttribute(rule, "file"));
		return rule == null ? string.Empty : (XMLQuery.GetAttribute(rule, "path"));
	}

	/// <summary>
	/// True when the folder is the path of any rule, ICH or regional.
	/// </summary>
	public bool IsKnownFolder(string folderPath)
	{
		foreach (XmlDocument rules in new XmlDocument[] { ichRules, regionalRules })
			foreach (XmlNode rule in rules.SelectNodes("//folder"))
				if (PathOptions.PathEquals(XMLQuery.GetAttribute(rule, "path"), folderPath))
					return true;
		return false;
	}
}

internal static class SubmissionStructureAccess
{
	/// <summary>
	/// The structure every sequence frame is checked against.
	/// </summary>
	internal static SubmissionStructure GetStructure(this ValSubmissionFrame frame)
	{
		return SubmissionStructure.Current;
	}
}
