/*
 * Validation steps for a submission that has two XML backbones: a regional document (docRegion)
 * and an ICH document (docICH). Each Validate* method reads from GetSubmissionFrame() or Frame(),
 * runs one group of checks, and reports each problem through AppendMessage or
 * AppendMessageIfPresent under ParentNode. It then returns ParentNode's child count. The version
 * and revision checks get their values from three Extract* helpers, which scan the raw OuterXml
 * text rather than the DOM. The Get*Keys and Get*Mappings methods build fixed lookup tables, and
 * LoadSequenceFileEntries builds an id-to-value map from XML files in a sequence subfolder.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
	/// <summary>
	/// Reads one attribute from the regional and the ICH special sections. Each section whose
	/// attribute is empty gets an Error, then both lists are compared with
	/// AreSectionAttributesEqual. The return value is the total child count of ParentNode after the
	/// checks, so it also counts anything that was already under ParentNode before this call.
	/// </summary>
	private int ValidateIchSpecialSections(XmlNode ParentNode)
	{
		string propName = StringTable.zd(1595432462);
		List<ValSectionMetadata> sectionsRegionList = this.GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432611));
		List<ValSectionMetadata> sectionsICHList = this.GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432521));
		// The region and ICH loops are independent, so a section that is empty in both lists
		// produces two Errors, one from each loop.
		for (int i = 0; i < sectionsRegionList.Count; i++)
		{
			XmlNode node = sectionsRegionList[i].Secion;
			string attr = XMLQuery.GetOriginalAttribute(node, propName);
			if (TextOption.IsEmpty(attr))
			{
				string msg = StringTable.zd(1595460422) + propName + StringTable.zd(1595460469) + node.Name;
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
		}
		for (int i = 0; i < sectionsICHList.Count; i++)
		{
			XmlNode node = sectionsICHList[i].Secion;
			string attr = XMLQuery.GetOriginalAttribute(node, propName);
			if (TextOption.IsEmpty(attr))
			{
				string msg = StringTable.zd(1595460422) + propName + StringTable.zd(1595460469) + node.Name;
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
		}
		// This runs even after empty-attribute errors were reported. Two lists that are empty at
		// the same positions still compare equal here, because both sides read the same value.
		bool equals = this.AreSectionAttributesEqual(sectionsRegionList, sectionsICHList, propName);
		if (!equals)
		{
			string msg = StringTable.zd(1595460422) + propName + StringTable.zd(1595458736);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Does the same empty-attribute check as ValidateIchSpecialSections, but for a single section
	/// group and a different attribute, with no cross-list comparison.
	/// </summary>
	private int ValidateSectionAttributes(XmlNode ParentNode)
	{
		string propName = StringTable.zd(1595432795);
		List<ValSectionMetadata> sections = this.GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432837));
		for (int i = 0; i < sections.Count; i++)
		{
			XmlNode node = sections[i].Secion;
			string attr = XMLQuery.GetOriginalAttribute(node, propName);
			if (TextOption.IsEmpty(attr))
			{
				string msg = StringTable.zd(1595460422) + propName + StringTable.zd(1595460469) + node.Name;
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Returns true when either list is empty, because there is nothing to pair. It returns false
	/// when both lists are non-empty and differ in length. Otherwise it pairs sections by index and
	/// requires ordinal, case-sensitive equality at every position. For example, region values [a,
	/// b] against ICH values [a, c] give false, and [] against [a] gives true.
	/// </summary>
	private bool AreSectionAttributesEqual(List<ValSectionMetadata> sectionsRegionList, List<ValSectionMetadata> sectionsICHList, string propName)
	{
		bool match = true;
		if (sectionsRegionList.Count > 0 && sectionsICHList.Count > 0)
		{
			match = false;
			if (sectionsRegionList.Count == sectionsICHList.Count)
			{
				match = true;
				for (int i = 0; i < sectionsRegionList.Count; i++)
				{
					string attrVal1 = XMLQuery.GetOriginalAttribute(sectionsRegionList[i].Secion, propName);
					string attrVal2 = XMLQuery.GetOriginalAttribute(sectionsICHList[i].Secion, propName);
					// Using &= keeps the loop going after a mismatch; the result only records
					// whether any pair differed.
					match &= attrVal1 == attrVal2;
				}
			}
		}
		return match;
	}

	/// <summary>
	/// For every ICH special section, gathers the attributes from a fixed list of six that are
	/// present but empty. The section gets one Error that names all of them, with singular or
	/// plural wording chosen by how many were found.
	/// </summary>
	private int ValidateEmptySectionAttributes(XmlNode ParentNode)
	{
		var matchPropList = new List<string>();
		matchPropList.Add(StringTable.zd(1595432627));
		matchPropList.Add(StringTable.zd(1595432698));
		matchPropList.Add(StringTable.zd(1595427213));
		matchPropList.Add(StringTable.zd(1595432666));
		matchPropList.Add(StringTable.zd(1595432462));
		matchPropList.Add(StringTable.zd(1595432795));
		List<ValSectionMetadata> sections = this.GetSubmissionFrame().ICHSpecialSections;
		for (int i = 0; i < sections.Count; i++)
		{
			XmlNode node = sections[i].Secion;
			var attrNames = new List<string>();
			for (int k = 0; k < matchPropList.Count; k++)
			{
				string propName = matchPropList[k];
				string attrValue = XMLQuery.GetOriginalAttribute(node, propName);
				// An absent attribute (null) is not flagged here, only one that is present but
				// empty. Missing required attributes are reported by the other section checks.
				bool errFound = attrValue != null && TextOption.IsEmpty(attrValue);
				if (errFound)
				{
					attrNames.Add(propName);
				}
			}
			// The names are joined with a separator string. For example, two empty attributes p1
			// and p2 become "p1<sep>p2" and use the plural message, while a single name uses the
			// singular message.
			if (attrNames.Count > 0)
			{
				string sectionNames = string.Empty;
				for (int k = 0; k < attrNames.Count; k++)
				{
					string temp = attrNames[k];
					if (k == 0)
					{
						sectionNames = temp;
					}
					else
					{
						sectionNames = sectionNames + StringTable.zd(1595420148) + temp;
					}
				}
				string s;
				if (attrNames.Count > 1)
				{
					s = StringTable.zd(1595458565) + sectionNames + StringTable.zd(1595458621) + node.Name;
				}
				else
				{
					s = StringTable.zd(1595459019) + sectionNames + StringTable.zd(1595459042) + node.Name;
				}
				this.AppendMessage(ParentNode, s, MessageSeverity.Error, null);
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Returns false when the value matches either of two sentinel strings under
	/// TextOption.TextEquals, and true otherwise.
	/// </summary>
	private bool IsMeaningfulValue(string value)
	{
		bool val = !TextOption.TextEquals(value, StringTable.zd(1595461599)) && !TextOption.TextEquals(value, StringTable.zd(1595461628));
		return val;
	}

	/// <summary>
	/// Only the two XPath arguments are tested; the result is true when both are non-empty.
	/// </summary>
	private bool AreBothNonEmpty(string fileExt, string docMatchXPathNormal, string docMatchXPathAlt)
	{
		bool isValid = !TextOption.IsEmpty(docMatchXPathNormal) && !TextOption.IsEmpty(docMatchXPathAlt);
		return isValid;
	}

	/// <summary>
	/// Builds a set-like table: only the keys matter and every value is string.Empty.
	/// Dictionary.Add throws on a duplicate key, so each key added here must be distinct.
	/// </summary>
	private Dictionary<string, string> GetRequiredRegionKeys()
	{
		var keyList = new Dictionary<string, string>();
		keyList.Add(StringTable.zd(1595458955), string.Empty);
		keyList.Add(StringTable.zd(1595458979), string.Empty);
		keyList.Add(StringTable.zd(1595458906), string.Empty);
		return keyList;
	}

	/// <summary>
	/// Builds the same kind of key-only table for the ICH side. Two of its keys are also in the
	/// regional table; that is allowed because the two dictionaries are separate.
	/// </summary>
	private Dictionary<string, string> GetRequiredIchKeys()
	{
		var keyList = new Dictionary<string, string>();
		keyList.Add(StringTable.zd(1595458892), string.Empty);
		keyList.Add(StringTable.zd(1595458919), string.Empty);
		keyList.Add(StringTable.zd(1595458817), string.Empty);
		keyList.Add(StringTable.zd(1595458877), string.Empty);
		keyList.Add(StringTable.zd(1595459284), string.Empty);
		keyList.Add(StringTable.zd(1595459319), string.Empty);
		keyList.Add(StringTable.zd(1595459307), string.Empty);
		keyList.Add(StringTable.zd(1595459205), string.Empty);
		keyList.Add(StringTable.zd(1595459246), string.Empty);
		keyList.Add(StringTable.zd(1595459149), string.Empty);
		keyList.Add(StringTable.zd(1595459088), string.Empty);
		keyList.Add(StringTable.zd(1595459130), string.Empty);
		keyList.Add(StringTable.zd(1595459537), string.Empty);
		keyList.Add(StringTable.zd(1595458979), string.Empty);
		keyList.Add(StringTable.zd(1595458906), string.Empty);
		return keyList;
	}

	/// <summary>
	/// Selects nodes by XPath in the regional document and checks one attribute on each. An empty
	/// value and a value that is not a key in allowedValues each produce an Information message,
	/// one per node.
	/// </summary>
	private void CheckNodeAttributeValues(XmlNode ParentNode, string xpath, string attrName, Dictionary<string, string> allowedValues)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		XmlNodeList nodeList = docRegion.SelectNodes(xpath);
		for (int i = 0; i < nodeList.Count; i++)
		{
			XmlNode node = nodeList[i];
			string value = XMLQuery.GetAttribute(node, attrName);
			// The value is lower-cased and trimmed before the lookup, and the default Dictionary
			// comparer is case-sensitive. allowedValues keys must therefore be stored lower-case
			// and trimmed to match.
			value = value.ToLower().Trim();
			bool emptyValue = TextOption.IsEmpty(value);
			if (emptyValue)
			{
				string msg = StringTable.zd(1595459572) + attrName + StringTable.zd(1595459557);
				this.AppendMessageIfPresent(ParentNode, msg, MessageSeverity.Information, null);
			}
			else
			{
				bool unknownValue = !allowedValues.ContainsKey(value);
				if (unknownValue)
				{
					string msg = StringTable.zd(1595459483) + attrName + StringTable.zd(1595459466) + value + StringTable.zd(1595459507);
					this.AppendMessageIfPresent(ParentNode, msg, MessageSeverity.Information, null);
				}
			}
		}
	}

	/// <summary>
	/// A fixed key-to-value table; Dictionary.Add throws if a key repeats, so keys must stay
	/// unique.
	/// </summary>
	private Dictionary<string, string> GetFieldMappings()
	{
		var mappings = new Dictionary<string, string>();
		mappings.Add(StringTable.zd(1595459512), StringTable.zd(1595459493));
		mappings.Add(StringTable.zd(1595459412), StringTable.zd(1595459393));
		mappings.Add(StringTable.zd(1595459430), StringTable.zd(1595459347));
		return mappings;
	}

	/// <summary>
	/// Several keys map to the same target value. Repeated values are allowed, but each key must
	/// occur only once or Add throws.
	/// </summary>
	private Dictionary<string, string> GetLegacyValueMappings()
	{
		var mappings = new Dictionary<string, string>();
		mappings.Add(StringTable.zd(1595459339), StringTable.zd(1595459380));
		mappings.Add(StringTable.zd(1595459512), StringTable.zd(1595459380));
		mappings.Add(StringTable.zd(1595459412), StringTable.zd(1595459380));
		mappings.Add(StringTable.zd(1595459430), StringTable.zd(1595459380));
		mappings.Add(StringTable.zd(1595457758), StringTable.zd(1595457739));
		mappings.Add(StringTable.zd(1595457789), StringTable.zd(1595457774));
		mappings.Add(StringTable.zd(1595457664), StringTable.zd(1595457677));
		mappings.Add(StringTable.zd(1595457703), StringTable.zd(1595457616));
		mappings.Add(StringTable.zd(1595457650), StringTable.zd(1595457739));
		mappings.Add(StringTable.zd(1595457663), StringTable.zd(1595457739));
		return mappings;
	}

	/// <summary>
	/// Four aliases map to string.Empty, so a caller must treat an empty value as a real entry, not
	/// as "not found".
	/// </summary>
	private Dictionary<string, string> GetAliasMappings()
	{
		var mappings = new Dictionary<string, string>();
		mappings.Add(StringTable.zd(1595457641), StringTable.zd(1595457562));
		mappings.Add(StringTable.zd(1595458012), StringTable.zd(1595457993));
		mappings.Add(StringTable.zd(1595457921), StringTable.zd(1595457562));
		mappings.Add(StringTable.zd(1595457970), StringTable.zd(1595457983));
		mappings.Add(StringTable.zd(1595457885), StringTable.zd(1595457870));
		mappings.Add(StringTable.zd(1595457893), StringTable.zd(1595459339));
		mappings.Add(StringTable.zd(1595457814), string.Empty);
		mappings.Add(StringTable.zd(1595457795), string.Empty);
		mappings.Add(StringTable.zd(1595457804), string.Empty);
		mappings.Add(StringTable.zd(1595457849), string.Empty);
		return mappings;
	}

	/// <summary>
	/// Loads every matching file in a subfolder of the sequence folder and builds a map from each
	/// element's lower-cased, trimmed id attribute to its value attribute. A missing folder gives
	/// an empty map.
	/// </summary>
	private Dictionary<string, string> LoadSequenceFileEntries()
	{
		var idMapList = new Dictionary<string, string>();
		string mapFolder = PathOptions.Combine(this.Frame().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
		bool exists = FileSystemOptions.VerifyFolderExists(mapFolder);
		if (exists)
		{
			List<string> mapFiles = FileSystemOptions.GetAllFilesFromFolderNoSort(mapFolder, StringTable.zd(1595457835));
			for (int i = 0; i < mapFiles.Count; i++)
			{
				string mapFile = mapFiles[i];
				try
				{
					var doc = new XmlDocument();
					// Setting XmlResolver to null stops XmlDocument from resolving external DTDs
					// or entities while loading these files.
					doc.XmlResolver = null;
					doc.Load(mapFile);
					XmlNodeList mapNodes = doc.GetElementsByTagName(StringTable.zd(1595458257));
					for (int k = 0; k < mapNodes.Count; k++)
					{
						XmlNode node = mapNodes[k];
						string id = XMLQuery.GetAttribute(node, StringTable.zd(1595437661));
						string value = XMLQuery.GetAttribute(node, StringTable.zd(1595458244));
						id = id.ToLower().Trim();
						// The first occurrence of an id wins; later duplicates, from the same file
						// or a later file, are ignored. The folder listing is unsorted, so which
						// duplicate wins depends on file-system order.
						bool add = !idMapList.ContainsKey(id);
						if (add)
						{
							idMapList.Add(id, value);
						}
					}
				}
				catch
				{
				}
			}
		}
		return idMapList;
	}

	/// <summary>
	/// Checks two groups of child nodes in the regional backbone, the secondary group first and
	/// then the primary group. An absent container or an empty group produces an Error. Each node
	/// whose attribute differs from the expected value produces a Warning that carries the node's
	/// link value.
	/// </summary>
	private int ValidateRegionNodes(XmlNode ParentNode)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		XmlNode primaryNode = docRegion.SelectSingleNode(StringTable.zd(1595458327));
		XmlNode secondaryNode = docRegion.SelectSingleNode(StringTable.zd(1595458314));
		XmlNodeList secondaryList = null;
		XmlNodeList primaryList = null;
		if (primaryNode != null)
		{
			primaryList = primaryNode.SelectNodes(StringTable.zd(1595452064));
		}
		if (secondaryNode != null)
		{
			secondaryList = secondaryNode.SelectNodes(StringTable.zd(1595452064));
		}
		if (secondaryList == null || secondaryList.Count == 0)
		{
			string msg = StringTable.zd(1595458337);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		else
		{
			for (int i = 0; i < secondaryList.Count; i++)
			{
				XmlNode node = secondaryList[i];
				string hrefValue = XMLQuery.GetAttribute(node, StringTable.zd(1595419064));
				string linkValue = XMLQuery.GetAttribute(node, StringTable.zd(1595418605));
				bool errFound = !TextOption.TextEquals(hrefValue, StringTable.zd(1595416781));
				if (errFound)
				{
					// The message names the parent element of the offending node, so a maintainer
					// can find which container held it.
					string msg = StringTable.zd(1595464900) + hrefValue + StringTable.zd(1595459830) + node.ParentNode.Name;
					this.AppendMessage(ParentNode, msg, MessageSeverity.Warning, linkValue);
				}
			}
		}
		if (primaryList == null || primaryList.Count == 0)
		{
			string msg = StringTable.zd(1595464852);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		else
		{
			for (int i = 0; i < primaryList.Count; i++)
			{
				XmlNode node = primaryList[i];
				string hrefValue = XMLQuery.GetAttribute(node, StringTable.zd(1595419064));
				string linkValue = XMLQuery.GetAttribute(node, StringTable.zd(1595418605));
				bool errFound = !TextOption.TextEquals(hrefValue, StringTable.zd(1595416781));
				if (errFound)
				{
					string msg = StringTable.zd(1595464894) + hrefValue + StringTable.zd(1595459830) + node.ParentNode.Name;
					this.AppendMessage(ParentNode, msg, MessageSeverity.Warning, linkValue);
				}
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Reports an Error only when the ICH root has more than one matching child. Zero children, or
	/// a null result, pass without a message.
	/// </summary>
	private int ValidateSingleIchChild(XmlNode ParentNode)
	{
		XmlDocument docIch = this.GetSubmissionFrame().Submission.docICH;
		XmlNode rootNode = XMLQuery.GetSingleChild(docIch, StringTable.zd(1595419085));
		List<XmlNode> children = XMLQuery.GetMultipleChildren(rootNode, StringTable.zd(1595418675));
		if (children != null && children.Count > 1)
		{
			string msg = StringTable.zd(1595464756);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Reports an Error when the ICH root lacks the identifying attribute. Otherwise it reports an
	/// Error when ExtractIchVersionFromXml finds no version text.
	/// </summary>
	private int ValidateIchDocumentVersion(XmlNode ParentNode)
	{
		XmlDocument docIch = this.GetSubmissionFrame().Submission.docICH;
		string pubId = XMLQuery.GetOriginalAttribute(docIch.DocumentElement, StringTable.zd(1595437837));
		bool nullAttr = pubId == null;
		if (nullAttr)
		{
			string msg = StringTable.zd(1595465185);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		else
		{
			string version = this.ExtractIchVersionFromXml(docIch);
			bool missing = TextOption.IsEmpty(version);
			if (missing)
			{
				string msg = StringTable.zd(1595465137);
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Runs only when the root attribute exists; an absent attribute is reported by
	/// ValidateIchDocumentVersion instead. A value other than the one expected (ordinal ==) is an
	/// Error. For the expected value, the extracted version must end with the required suffix.
	/// </summary>
	private int ValidateIchDocumentSuffix(XmlNode ParentNode)
	{
		XmlDocument docIch = this.GetSubmissionFrame().Submission.docICH;
		string pubId = XMLQuery.GetOriginalAttribute(docIch.DocumentElement, StringTable.zd(1595437837));
		bool attribExists = pubId != null;
		if (attribExists)
		{
			bool wrongValue = pubId != StringTable.zd(1595456799);
			if (wrongValue)
			{
				string msg = StringTable.zd(1595464981) + pubId + StringTable.zd(1595465009);
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
			else
			{
				string version = this.ExtractIchVersionFromXml(docIch);
				bool present = !TextOption.IsEmpty(version);
				// An empty version is skipped here because ValidateIchDocumentVersion already
				// reports it, so the same fault produces only one message.
				if (present)
				{
					if (!version.EndsWith(StringTable.zd(1595465424)))
					{
						string msg = StringTable.zd(1595465419) + version + StringTable.zd(1595443591);
						this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
					}
				}
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// When the first root attribute is absent, the second attribute name is tried. An Error
	/// follows only when both are absent, or when ExtractRegionVersion returns empty.
	/// </summary>
	private int ValidateRegionDocumentVersion(XmlNode ParentNode)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		string pubId = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, StringTable.zd(1595437837));
		if (pubId == null)
		{
			pubId = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, StringTable.zd(1595417955));
		}
		bool nullAttr = pubId == null;
		if (nullAttr)
		{
			string msg = StringTable.zd(1595465344);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		else
		{
			string version = this.ExtractRegionVersion(docRegion);
			bool missing = TextOption.IsEmpty(version);
			if (missing)
			{
				string msg = StringTable.zd(1595465304);
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Reads only the first root attribute, with no fallback. Its value must be one of two accepted
	/// strings, and the version must then end with one of two accepted suffixes. An absent
	/// attribute produces no message here.
	/// </summary>
	private int ValidateRegionDocumentExtension(XmlNode ParentNode)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		string pubId = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, StringTable.zd(1595437837));
		bool attribExists = pubId != null;
		if (attribExists)
		{
			bool knownValue = pubId == StringTable.zd(1595452192) || pubId == StringTable.zd(1595452207);
			bool wrongValue = !knownValue;
			if (wrongValue)
			{
				string msg = StringTable.zd(1595465252) + pubId + StringTable.zd(1595465668);
				this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
			}
			else
			{
				string version = this.ExtractRegionVersion(docRegion);
				bool present = !TextOption.IsEmpty(version);
				if (present)
				{
					if (!version.EndsWith(StringTable.zd(1595465711)) && !version.EndsWith(StringTable.zd(1595465611)))
					{
						string msg = StringTable.zd(1595465419) + version + StringTable.zd(1595443591);
						this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
					}
				}
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// ExtractRegionVersion returns string.Empty on any failure, so folderPath is never null here.
	/// Backslashes become forward slashes and the text is lower-cased before the prefix test, so
	/// "A\B" and "a/b" are treated the same.
	/// </summary>
	private int ValidateRegionFolderPath(XmlNode ParentNode)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		string folderPath = this.ExtractRegionVersion(docRegion);
		string normalized = folderPath.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465638)))
		{
			string msg = StringTable.zd(1595465560) + folderPath + StringTable.zd(1595443591);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Has the same shape as ValidateRegionFolderPath, but uses the revision text from
	/// ExtractDocumentRevision and a different required prefix.
	/// </summary>
	private int ValidateRegionFilePath(XmlNode ParentNode)
	{
		XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;
		string filePath = this.ExtractDocumentRevision(docRegion);
		string normalized = filePath.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465522)))
		{
			string msg = StringTable.zd(1595465514) + filePath + StringTable.zd(1595443591);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Works on the serialized text, not the DOM. It keeps the text before the first occurrence of
	/// a tag, then cuts from a start marker to an end marker. It returns what lies between the
	/// first and last occurrence of a delimiter inside that span.
	/// </summary>
	private string ExtractIchVersionFromXml(XmlDocument doc)
	{
		string result = string.Empty;
		try
		{
			string docFull = doc.OuterXml;
			string tagName = StringTable.zd(1595431767);
			int id = docFull.IndexOf(tagName);
			// When the tag is absent, IndexOf returns -1 and Substring throws. The catch below
			// then leaves result as string.Empty, which the callers treat as a missing version.
			string temp = docFull.Substring(0, id);
			id = temp.IndexOf(StringTable.zd(1595463815));
			// The id > 0 tests treat a match at position 0 the same as no match, so any of these
			// steps can end with an empty result.
			if (id > 0)
			{
				string header = temp.Substring(id);
				id = header.IndexOf(StringTable.zd(1595458219));
				if (id > 0)
				{
					string declaration = header.Substring(0, id);
					id = declaration.IndexOf(StringTable.zd(1595443591));
					if (id > 0)
					{
						// Skips one character past the start of the first delimiter match, then
						// ends at the last match in the declaration.
						string line = declaration.Substring(id + 1);
						id = line.LastIndexOf(StringTable.zd(1595443591));
						if (id > 0)
						{
							result = line.Substring(0, id);
						}
					}
				}
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Follows the same text-scanning pattern as ExtractIchVersionFromXml, with different markers.
	/// After the key it skips the key plus one more character, and it ends at the first delimiter
	/// rather than the last.
	/// </summary>
	private string ExtractRegionVersion(XmlDocument doc)
	{
		string result = string.Empty;
		try
		{
			string docFull = doc.OuterXml;
			string tagName = StringTable.zd(1595485646);
			int id = docFull.IndexOf(tagName);
			string temp = docFull.Substring(0, id);
			id = temp.IndexOf(StringTable.zd(1595485593));
			if (id > 0)
			{
				string header = temp.Substring(id);
				id = header.IndexOf(StringTable.zd(1595458219));
				if (id > 0)
				{
					string declaration = header.Substring(0, id);
					string Key = StringTable.zd(1595463770);
					id = declaration.IndexOf(Key);
					if (id > 0)
					{
						string line = declaration.Substring(id + 1 + Key.Length);
						id = line.IndexOf(StringTable.zd(1595443591));
						if (id > 0)
						{
							result = line.Substring(0, id);
							// When the value starts with the given prefix string, the first nine
							// characters are dropped, then the whole value is trimmed. This only
							// removes the prefix as intended when that prefix is exactly nine
							// characters long.
							if (result.StartsWith(StringTable.zd(1595485582)))
							{
								result = result.Substring(9);
							}
							result = result.Trim();
						}
					}
				}
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Uses the same scan again with its own markers. It skips exactly the key's length, with no
	/// extra character, and ends at the last delimiter. Any exception yields string.Empty.
	/// </summary>
	private string ExtractDocumentRevision(XmlDocument doc)
	{
		string result = string.Empty;
		try
		{
			string docFull = doc.OuterXml;
			string tagName = StringTable.zd(1595485630);
			int id = docFull.IndexOf(tagName);
			string temp = docFull.Substring(0, id);
			id = temp.IndexOf(StringTable.zd(1595458224));
			if (id > 0)
			{
				string header = temp.Substring(id);
				id = header.IndexOf(StringTable.zd(1595458219));
				if (id > 0)
				{
					string declaration = header.Substring(0, id);
					string Key = StringTable.zd(1595458131);
					id = declaration.IndexOf(Key);
					if (id > 0)
					{
						string line = declaration.Substring(id + Key.Length);
						id = line.LastIndexOf(StringTable.zd(1595443591));
						if (id > 0)
						{
							result = line.Substring(0, id);
						}
					}
				}
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Uses TextEqualsWithCase, unlike the TextEquals comparison in ValidateRegionNodes. The leaf
	/// operation must therefore match the expected value with exact case.
	/// </summary>
	private int ValidateLeafOperation(XmlNode ParentNode)
	{
		string operation = this.GetSubmissionFrame().Submission.regLeafOperation;
		if (!TextOption.TextEqualsWithCase(operation, StringTable.zd(1595416781)))
		{
			string msg = StringTable.zd(1595463779) + operation + StringTable.zd(1595443591);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	private int ValidateLeafHref(XmlNode ParentNode)
	{
		string href = this.GetSubmissionFrame().Submission.regLeafHref;
		// The expected fragment is prefix + application region + suffix, lower-cased. The href
		// must contain it as an ordinal substring, and the href itself is not lower-cased first.
		string expected = StringTable.zd(1595450345) + this.Frame().sequenceInfo.appRecord.Region + StringTable.zd(1595420113);
		expected = expected.ToLower();
		if (!href.Contains(expected))
		{
			string msg = StringTable.zd(1595464185) + href + StringTable.zd(1595443591);
			this.AppendMessage(ParentNode, msg, MessageSeverity.Error, null);
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}

	/// <summary>
	/// Looks up expected hashes in the settings checksum list: one region entry keyed by RegionCode
	/// and RegVersion, and one ICH entry keyed by ICHVersion. It then compares each listed file
	/// under the sequence folder with its MD5.
	/// </summary>
	private int ValidateChecksums(XmlNode ParentNode)
	{
		string sequenceFolder = PathOptions.PathTrim(this.Frame().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = this.GetSettingsFrame().GetChecksumListXML();
		var submission = this.GetSubmissionFrame().Submission;
		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), submission.RegionCode);
		XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595464003));
		XmlNode regionVersionNode = XMLQuery.GetSingleChildWithAttribute(regionNode, StringTable.zd(1595418391), StringTable.zd(1595417269), submission.RegVersion);
		XmlNode ichVersionNode = XMLQuery.GetSingleChildWithAttribute(ichNode, StringTable.zd(1595418391), StringTable.zd(1595417269), submission.ICHVersion);
		var entries = new List<XmlNode>();
		// A missing region or version node simply adds no entries, so an unknown version produces
		// no checksum messages at all.
		if (regionVersionNode != null)
		{
			for (int i = 0; i < regionVersionNode.ChildNodes.Count; i++)
			{
				entries.Add(regionVersionNode.ChildNodes[i]);
			}
		}
		if (ichVersionNode != null)
		{
			for (int i = 0; i < ichVersionNode.ChildNodes.Count; i++)
			{
				entries.Add(ichVersionNode.ChildNodes[i]);
			}
		}
		var checksum = new ChecksumOptions();
		for (int i = 0; i < entries.Count; i++)
		{
			XmlNode entry = entries[i];
			string fileName = XMLQuery.GetAttribute(entry, StringTable.zd(1595417269));
			string folder = XMLQuery.GetAttribute(entry, StringTable.zd(1595414385));
			string expectedHash = XMLQuery.GetAttribute(entry, StringTable.zd(1595419074));
			bool noHash = TextOption.IsEmpty(expectedHash);
			// An entry with an empty expected hash is skipped, and so is a file that does not
			// exist on disk. Only files that are present and listed with a hash are compared.
			if (!noHash)
			{
				string fullPath = PathOptions.Combine(sequenceFolder, folder, fileName);
				string relativePath = PathOptions.Combine(folder, fileName);
				bool fileExists = FileSystemOptions.VerifyFileExists(fullPath);
				if (fileExists)
				{
					string actualHash = checksum.GetMD5OfFile(fullPath);
					bool mismatch = !TextOption.TextEquals(expectedHash, actualHash);
					if (mismatch)
					{
						// The message shows the relative path, which is folder combined with file
						// name, followed by the actual and then the expected hash.
						string msg = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualHash + StringTable.zd(1595469970) + expectedHash + StringTable.zd(1595432681);
						this.AppendMessageIfPresent(ParentNode, msg, MessageSeverity.Error, null);
					}
				}
			}
		}
		int errCount = ParentNode.ChildNodes.Count;
		return errCount;
	}
}
