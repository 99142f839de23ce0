using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

/// <summary>
/// The checks and helpers the mu dispatcher names that no other piece of this class held, written
/// as the other regions' handlers have them for the same rule keys.
/// </summary>
internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{
    /// <summary>
    /// Lists each special section that has one or more of the listed attributes present but empty.
    /// The return value is the total child count of messages, so it includes messages added before
    /// this call.
    /// </summary>
    private int CheckSpecialSectionAttributes(XmlNode messages)
    {
        List<string> attributeNames = new List<string>();
        attributeNames.Add(StringTable.Get(1595432627));
        attributeNames.Add(StringTable.Get(1595432698));
        attributeNames.Add(StringTable.Get(1595427213));
        attributeNames.Add(StringTable.Get(1595432666));
        attributeNames.Add(StringTable.Get(1595432462));
        attributeNames.Add(StringTable.Get(1595432795));
        List<ValSectionMetadata> specialSections = GetSubmissionFrame().ICHSpecialSections;
        for (int i = 0; i < specialSections.Count; i++)
        {
            XmlNode section = specialSections[i].Secion;
            List<string> emptyAttributes = new List<string>();
            for (int j = 0; j < attributeNames.Count; j++)
            {
                string attributeName = attributeNames[j];
                string value = XMLQuery.GetOriginalAttribute(section, attributeName);
                // A null value means the attribute is absent, and that case is not reported here.
                // Only an attribute that is present with empty text is collected.
                if (value != null && TextOption.IsEmpty(value))
                {
                    emptyAttributes.Add(attributeName);
                }
            }
            if (emptyAttributes.Count > 0)
            {
                string attributeList = string.Empty;
                for (int j = 0; j < emptyAttributes.Count; j++)
                {
                    // Joins names with the separator and no leading separator. For example, three
                    // names a, b, c give "a<sep>b<sep>c".
                    if (j == 0)
                    {
                        attributeList = emptyAttributes[j];
                    }
                    else
                    {
                        attributeList = attributeList + StringTable.Get(1595420148) + emptyAttributes[j];
                    }
                }
                string message;
                // Separate wording for one attribute and for several. The section name always goes
                // last.
                if (emptyAttributes.Count > 1)
                {
                    message = StringTable.Get(1595458565) + attributeList + StringTable.Get(1595458621) + section.Name;
                }
                else
                {
                    message = StringTable.Get(1595459019) + attributeList + StringTable.Get(1595459042) + section.Name;
                }
                AppendMessageElement(messages, message);
            }
        }
        return messages.ChildNodes.Count;
    }

    private int CheckLeafNodeValues(XmlNode messages)
    {
        XmlDocument regionDocument = GetSubmissionFrame().Submission.docRegion;
        // Both nodes are optional. A missing node or a node with no leaves produces a single
        // message instead of per-leaf checks.
        XmlNode secondaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458327));
        XmlNode primaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458314));
        XmlNodeList primaryLeaves = null;
        XmlNodeList secondaryLeaves = null;
        if (secondaryNode != null)
        {
            secondaryLeaves = secondaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        if (primaryNode != null)
        {
            primaryLeaves = primaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        // This message is the same one AddMissingRegionMessages adds, so both checks can report it
        // for the same submission.
        if (primaryLeaves == null || !(primaryLeaves.Count > 0))
        {
            AppendMessageElement(messages, StringTable.Get(1595458337));
        }
        else
        {
            // Primary leaves are checked before secondary ones, which fixes the order of the
            // messages.
            for (int i = 0; i < primaryLeaves.Count; i++)
            {
                XmlNode leaf = primaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464900) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendMessageElement(messages, message);
                }
            }
        }
        if (secondaryLeaves == null || !(secondaryLeaves.Count > 0))
        {
            AppendMessageElement(messages, StringTable.Get(1595464852));
        }
        else
        {
            for (int i = 0; i < secondaryLeaves.Count; i++)
            {
                XmlNode leaf = secondaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464894) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendMessageElement(messages, message);
                }
            }
        }
        return messages.ChildNodes.Count;
    }

	/// <summary>
	/// More than one matching child under the root counts as one error, not one per extra node. A
	/// null list or a single node passes.
	/// </summary>
	private int CheckDuplicateIchChildren(XmlNode errorNode) {
		XmlDocument ichDoc = GetSubmissionFrame().Submission.docICH;
		XmlNode rootNode = XMLQuery.GetSingleChild(ichDoc, StringTable.zd(1595419085));
		List<XmlNode> ichNodes = XMLQuery.GetMultipleChildren(rootNode, StringTable.zd(1595418675));

		bool hasMultiple = ichNodes != null && ichNodes.Count > 1;
		if (hasMultiple) {
			string message = StringTable.zd(1595464756);
			AppendMessageElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// A missing original attribute and an unparseable folder are reported as separate errors. The
	/// folder check runs only when the attribute is present.
	/// </summary>
	private int CheckIchDocumentLocation(XmlNode errorNode) {
		XmlDocument ichDoc = GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original == null) {
			string message = StringTable.zd(1595465185);
			AppendMessageElement(errorNode, message);
		} else {
			string folder = ExtractDocumentPath(ichDoc);
			if (Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
				string message = StringTable.zd(1595465137);
				AppendMessageElement(errorNode, message);
			}
		}

		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Checks that the original value is the single accepted version and that its folder has the
	/// matching ending. A missing attribute adds nothing here, because CheckIchDocumentLocation
	/// reports it.
	/// </summary>
	private int CheckIchDocumentLocationSuffix(XmlNode errorNode) {
		XmlDocument ichDoc = GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			if (original != StringTable.zd(1595456799)) {
				string message = StringTable.zd(1595464981) + original + StringTable.zd(1595465009);
				AppendMessageElement(errorNode, message);
			} else {
				string folder = ExtractDocumentPath(ichDoc);
				// An empty folder is skipped because CheckIchDocumentLocation already reports it.
				// This avoids a second error for the same cause.
				if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
					if (!folder.EndsWith(StringTable.zd(1595465424))) {
						string message = StringTable.zd(1595465419) + folder + StringTable.zd(1595443591);
						AppendMessageElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckRegionDocumentLocation(XmlNode errorNode) {
		XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) regionDoc.DocumentElement, StringTable.zd(1595437837));

		if (original == null) {
			string message = StringTable.zd(1595465344);
			AppendMessageElement(errorNode, message);
		} else {
			string folder = ExtractCodeFromXml(regionDoc);
			if (Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
				string message = StringTable.zd(1595465304);
				AppendMessageElement(errorNode, message);
			}
		}

		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckRegionDocumentSuffix(XmlNode errorNode) {
		XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) regionDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			// The region document accepts exactly two original values, compared with
			// case-sensitive ==. Each value has its own allowed folder ending, but the check
			// passes if the folder ends with either one.
			bool isKnown = original == StringTable.zd(1595452192) || original == StringTable.zd(1595452207);
			if (!isKnown) {
				string message = StringTable.zd(1595465252) + original + StringTable.zd(1595465668);
				AppendMessageElement(errorNode, message);
			} else {
				string folder = ExtractCodeFromXml(regionDoc);
				if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
					bool hasWrongEnding = !folder.EndsWith(StringTable.zd(1595465711)) && !folder.EndsWith(StringTable.zd(1595465611));
					if (hasWrongEnding) {
						string message = StringTable.zd(1595465419) + folder + StringTable.zd(1595443591);
						AppendMessageElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckRegionPathPrefix(XmlNode errorNode) {
		XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
		string folder = ExtractCodeFromXml(regionDoc);
		// The folder is lowercased and backslashes become forward slashes, so the prefix test
		// ignores case and separator style. The message still shows the folder as parsed.
		string normalized = folder.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465638))) {
			string message = StringTable.zd(1595465560) + folder + StringTable.zd(1595443591);
			AppendMessageElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckRegionPathPrefixAlt(XmlNode errorNode) {
		XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
		string folder = ExtractReferenceFromXml(regionDoc);
		string normalized = folder.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465522))) {
			string message = StringTable.zd(1595465514) + folder + StringTable.zd(1595443591);
			AppendMessageElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckLeafOperation(XmlNode errorNode) {
		string operation = GetSubmissionFrame().Submission.regLeafOperation;
		// Unlike CheckLeafNodeValues, this comparison is case-sensitive.
		if (!Prototype.Business.Model.Lib.TextOption.TextEqualsWithCase(operation, StringTable.zd(1595416781))) {
			string message = StringTable.zd(1595463779) + operation + StringTable.zd(1595443591);
			AppendMessageElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	private int CheckLeafHrefContainsRegion(XmlNode errorNode) {
		string href = GetSubmissionFrame().Submission.regLeafHref;
		// Only the expected fragment is lowercased, so href must contain it in lowercase. A null
		// href throws here.
		string expected = StringTable.zd(1595450345) + GetMainFrame().sequenceInfo.appRecord.Region + StringTable.zd(1595420113);
		expected = expected.ToLower();
		if (!href.Contains(expected)) {
			string message = StringTable.zd(1595464185) + href + StringTable.zd(1595443591);
			AppendMessageElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Only files that exist and have a non-empty expected checksum are compared. Missing files are
	/// reported by ValidateSequenceFilesExist, not here.
	/// </summary>
	private int CheckChecksumEntries(XmlNode errorNode) {
		string sequenceFolder = PathOptions.PathTrim(GetMainFrame().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();

		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			GetSubmissionFrame().Submission.RegionCode);
		XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			StringTable.zd(1595464003));

		// The region and ICH version entries are optional; a missing one adds no files.
		XmlNode regionVersionNode = XMLQuery.GetSingleChildWithAttribute(regionNode, StringTable.zd(1595418391), StringTable.zd(1595417269),
			GetSubmissionFrame().Submission.RegVersion);
		XmlNode ichVersionNode = XMLQuery.GetSingleChildWithAttribute(ichNode, StringTable.zd(1595418391), StringTable.zd(1595417269),
			GetSubmissionFrame().Submission.ICHVersion);

		List<XmlNode> fileNodes = new List<XmlNode>();

		if (regionVersionNode != null) {
			for (int i = 0; i < regionVersionNode.ChildNodes.Count; i++) {
				fileNodes.Add(regionVersionNode.ChildNodes[i]);
			}
		}

		for (int i = 0; ichVersionNode != null && i < ichVersionNode.ChildNodes.Count; i++) {
			fileNodes.Add(ichVersionNode.ChildNodes[i]);
		}

		ChecksumOptions checksumOptions = new ChecksumOptions();

		for (int i = 0; i < fileNodes.Count; i++) {
			XmlNode fileNode = fileNodes[i];

			string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
			string filePath = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));
			string expectedChecksum = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595419074));

			if (!TextOption.IsEmpty(expectedChecksum)) {
				string fullPath = PathOptions.Combine(sequenceFolder, filePath, fileName);
				string relativePath = PathOptions.Combine(filePath, fileName);

				if (FileSystemOptions.VerifyFileExists(fullPath)) {
					string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
					// Checksums are compared with TextEquals, so hex case in the reference list
					// does not cause a mismatch.
					if (!Prototype.Business.Model.Lib.TextOption.TextEquals(expectedChecksum, actualChecksum)) {
						string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
						AppendMessageElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Compares one file against a single named checksum entry. When useBackboneFolder is true, the
	/// path is resolved against the regional backbone folder instead of the sequence folder.
	/// </summary>
	private int CheckChecksumEntry(XmlNode errorNode, bool useBackboneFolder, string groupName, string version, string entryName, string relativePath) {
		string fullPath = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, relativePath);
		if (useBackboneFolder) {
			fullPath = PathOptions.Combine(GetMainFrame().GetSubmissionFrame().Submission.RegionalBackboneFolder, relativePath);
		}
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
		XmlNode groupNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), groupName);
		XmlNode versionNode = XMLQuery.GetSingleChildWithAttribute(groupNode, StringTable.zd(1595418391), StringTable.zd(1595417269), version);
		XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(versionNode, StringTable.zd(1595418984), StringTable.zd(1595417269), entryName);
		// A missing entry leaves the expected checksum empty. An existing file then always
		// mismatches and is reported. A file that does not exist is never reported here.
		string expectedChecksum = string.Empty;
		if (entryNode != null) {
			expectedChecksum = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595419074));
		}
		ChecksumOptions checksumOptions = new ChecksumOptions();
		if (FileSystemOptions.VerifyFileExists(fullPath)) {
			string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
			if (!Prototype.Business.Model.Lib.TextOption.TextEquals(expectedChecksum, actualChecksum)) {
				string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
				AppendMessageElement(errorNode, message);
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reads the folder from the raw serialized XML text, not the DOM, so it sees the value exactly
	/// as written. Any failure returns the empty string, never null.
	/// </summary>
	private string ExtractDocumentPath(XmlDocument document) {
		string folder = string.Empty;
		try {
			string xml = document.OuterXml;
			string marker = StringTable.zd(1595431767);
			int index = xml.IndexOf(marker);
			// If the marker is absent, IndexOf returns -1 and Substring throws. The catch turns
			// that into an empty folder, which callers report as a missing folder.
			string header = xml.Substring(0, index);
			index = header.IndexOf(StringTable.zd(1595463815));

			// The test is > 0, not >= 0, so a match at position 0 also counts as not found.
			if (index > 0) {
				string fragment = header.Substring(index);
				index = fragment.IndexOf(StringTable.zd(1595458219));

				if (index > 0) {
					string value = fragment.Substring(0, index);
					index = value.IndexOf(StringTable.zd(1595443591));

					if (index > 0) {
						// The slice starts one character past the first separator, dropping
						// everything up to and including it. The separator token is the same one
						// used to close the error messages.
						string path = value.Substring(index + 1);
						index = path.LastIndexOf(StringTable.zd(1595443591));

						// Everything before the last separator in the remaining text is kept. For
						// example, if the separator were a quote and the path were abc/x.xml" then
						// the folder is abc/x.xml.
						if (index > 0) {
							folder = path.Substring(0, index);
						}
					}
				}
			}
		} catch {
		}
		return folder;
	}

	private bool AreSectionParentsEqual(XmlNode first, XmlNode second)
	{
		bool outcome = true;

		XmlNode firstParent = first.ParentNode;
		XmlNode secondParent = second.ParentNode;

		eCTDQuery query = new eCTDQuery();
		string firstPath = query.GetSectionFullXpathReadOnly(firstParent);
		string secondPath = query.GetSectionFullXpathReadOnly(secondParent);

		// Equality ignores case; both nodes must have parents.
		bool check = !TextOption.TextEquals(firstPath, secondPath);
		if ( check )
		{
			outcome = false;
		}

		return outcome;
	}

    private bool IsNotPlaceholderValue(string value)
    {
        return !TextOption.TextEquals(value, StringTable.Get(1595461599)) && !TextOption.TextEquals(value, StringTable.Get(1595461628));
    }

    private Dictionary<string, string> GetSpecialSectionKeys()
    {
        // Dictionary.Add throws on a duplicate key, so these keys must stay distinct. The empty
        // values mean the map is used only as a set.
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458955), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }

    private Dictionary<string, string> GetRegionElementKeys()
    {
        // Used as a set of known names. Adding a key twice here throws ArgumentException when the
        // map is built.
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458892), string.Empty);
        map.Add(StringTable.Get(1595458919), string.Empty);
        map.Add(StringTable.Get(1595458817), string.Empty);
        map.Add(StringTable.Get(1595458877), string.Empty);
        map.Add(StringTable.Get(1595459284), string.Empty);
        map.Add(StringTable.Get(1595459319), string.Empty);
        map.Add(StringTable.Get(1595459307), string.Empty);
        map.Add(StringTable.Get(1595459205), string.Empty);
        map.Add(StringTable.Get(1595459246), string.Empty);
        map.Add(StringTable.Get(1595459149), string.Empty);
        map.Add(StringTable.Get(1595459088), string.Empty);
        map.Add(StringTable.Get(1595459130), string.Empty);
        map.Add(StringTable.Get(1595459537), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }
}
