using System.Collections.Generic;
using System.Xml;

/// <summary>
/// What a region's validator does for SequenceRunner: each method takes the criteria nodes of one
/// group and writes its messages under them; GetNodeIndex checks a single node and returns its
/// error count (-100 when the check was not run).
/// </summary>
internal interface IXmlNodeHandler
{
	int GetNodeIndex(XmlNode node);

	void ProcessNodes(List<XmlNode> nodes);

	void ValidateStructure(List<XmlNode> nodes);

	void RemoveDuplicates(List<XmlNode> nodes);

	void SortNodes(List<XmlNode> nodes);

	void ValidateDtd(List<XmlNode> nodes);

	void ApplyDefaults(List<XmlNode> nodes);
}
