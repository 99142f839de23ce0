/*
 * Runs checks on a parsed submission: its regional and ICH XML documents, folder paths read from
 * their raw text, and the files in the sequence folder compared against a checksum list from
 * settings. Each Check method reads what it needs from GetSubmissionFrame, GetFrameSource or
 * GetSettingsFrame, appends an error or message child to the errorNode it is given for each
 * problem, and returns errorNode's total child count, so that value includes anything appended
 * before the call. Three Parse methods pull a folder out of a document's OuterXml by string search
 * and return an empty string if any step fails. The checksum checks gather file entries from the
 * region, ICH and sometimes STF groups of the checksum list, matched by region code and version,
 * before they look at files.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler {
	/// <summary>
	/// Checks the children of one element of the regional document. For each child whose operation
	/// attribute differs from a fixed value, it appends an error built from the trimmed
	/// AttributeValue, that operation and the name of the child's own parent. A missing parent or
	/// an empty selection adds nothing.
	/// </summary>
	private int ReportMismatchedNodes(XmlNode errorNode, string xpath, string AttributeValue) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		// xpath is appended to a fixed prefix, so callers pass only the tail of the path.
		XmlNode parentNode = regionDoc.SelectSingleNode(StringTable.zd(1595423997) + xpath);
		XmlNodeList childNodes = null;

		if (parentNode != null) {
			childNodes = parentNode.SelectNodes(StringTable.zd(1595452064));
		}

		bool isEmpty = childNodes == null || childNodes.Count == 0;
		if (!isEmpty) {
			for (int i = 0; i < childNodes.Count; i++) {
				XmlNode child = childNodes[i];
				string operation = XMLQuery.GetAttribute(child, StringTable.zd(1595419064));
				if (!Prototype.Business.Model.Lib.TextOption.TextEquals(operation, StringTable.zd(1595416781))) {
					// child.ParentNode is used rather than parentNode, so the error names the
					// element that actually holds the child if the child selection reaches below
					// parentNode.
					string AttributeName = AttributeValue.Trim() + StringTable.zd(1595500018) + operation + StringTable.zd(1595459830) + child.ParentNode.Name;
					this.AppendErrorElement(errorNode, AttributeName);
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports one error when the envelope element of the regional document is missing or has no
	/// selected children and the envelope submission type is one of ten listed values. For any
	/// other type, an empty envelope passes.
	/// </summary>
	private int CheckEnvelopeTypeRequired(XmlNode errorNode) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		XmlNode envelopeNode = regionDoc.SelectSingleNode(StringTable.zd(1595499926));
		XmlNodeList childNodes = null;

		if (envelopeNode != null) {
			childNodes = envelopeNode.SelectNodes(StringTable.zd(1595452064));
		}

		string submissionType = this.GetSubmissionFrame().envelopeSubmissionType;

		// The ten comparisons are spread over five statements, and each later statement only ORs
		// in more values, so adding a type means adding one more TextEquals to the chain.
		bool requiresContent = Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499962)) || Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499947));
		requiresContent = requiresContent || (Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499870)) || Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499890)));
		requiresContent = requiresContent || (Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499872)) || Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499796)));
		requiresContent = requiresContent || (Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499786)) || Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595499811)));
		requiresContent = requiresContent || (Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595500250)) || Prototype.Business.Model.Lib.TextOption.TextEquals(submissionType, StringTable.zd(1595500275)));

		// A missing envelope element leaves childNodes null, which counts as empty.
		bool isEmpty = childNodes == null || childNodes.Count == 0;
		if (isEmpty && requiresContent) {
			string message = StringTable.zd(1595500266);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Adds one error if the ICH root has more than one child of the given name. Zero or one child,
	/// or a null list, passes.
	/// </summary>
	private int CheckMultipleIchNodes(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		XmlNode rootNode = XMLQuery.GetSingleChild(ichDoc, StringTable.zd(1595419085));
		List<XmlNode> ichNodes = XMLQuery.GetMultipleChildren(rootNode, StringTable.zd(1595418675));

		bool hasMultiple = ichNodes != null && ichNodes.Count > 1;
		if (hasMultiple) {
			string message = StringTable.zd(1595464756);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports one error if the document element of the ICH document has no original attribute.
	/// Otherwise it reports one error if no folder can be parsed from the document text. At most
	/// one of the two errors appears per call.
	/// </summary>
	private int CheckIchOriginalAttribute(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original == null) {
			string message = StringTable.zd(1595465185);
			this.AppendErrorElement(errorNode, message);
		} else {
			string folder = this.ParseSubmissionFolder(ichDoc);
			if (Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
				string message = StringTable.zd(1595465137);
				this.AppendErrorElement(errorNode, message);
			}
		}

		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Stays silent when the attribute is absent. A value other than the accepted one is reported
	/// with the value embedded in the message. For the accepted value, a parsed folder that does
	/// not end with the required suffix is reported. An empty folder passes here;
	/// CheckIchOriginalAttribute reports that case.
	/// </summary>
	private int CheckIchOriginalValue(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			// Plain string inequality is an exact ordinal comparison.
			if (original != StringTable.zd(1595456799)) {
				string message = StringTable.zd(1595464981) + original + StringTable.zd(1595465009);
				this.AppendErrorElement(errorNode, message);
			} else {
				string folder = this.ParseSubmissionFolder(ichDoc);
				if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
					if (!folder.EndsWith(StringTable.zd(1595465424))) {
						string message = StringTable.zd(1595465419) + folder + StringTable.zd(1595443591);
						this.AppendErrorElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Same shape as CheckIchOriginalAttribute, but applied to the regional document, using
	/// ParseRegionFolder and its own messages.
	/// </summary>
	private int CheckRegionOriginalAttribute(XmlNode errorNode) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) regionDoc.DocumentElement, StringTable.zd(1595437837));

		if (original == null) {
			string message = StringTable.zd(1595465344);
			this.AppendErrorElement(errorNode, message);
		} else {
			string folder = this.ParseRegionFolder(regionDoc);
			if (Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
				string message = StringTable.zd(1595465304);
				this.AppendErrorElement(errorNode, message);
			}
		}

		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Regional counterpart of CheckIchOriginalValue. Two values are accepted, and the folder must
	/// end with either of two suffixes. The suffix test is not tied to which value matched.
	/// </summary>
	private int CheckRegionOriginalValue(XmlNode errorNode) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) regionDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			bool isKnown = original == StringTable.zd(1595452192) || original == StringTable.zd(1595452207);
			if (!isKnown) {
				string message = StringTable.zd(1595465252) + original + StringTable.zd(1595465668);
				this.AppendErrorElement(errorNode, message);
			} else {
				string folder = this.ParseRegionFolder(regionDoc);
				if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
					// A folder ending with either suffix passes. For example, with the second
					// accepted value, a folder ending with the first suffix still passes.
					bool hasWrongEnding = !folder.EndsWith(StringTable.zd(1595465711)) && !folder.EndsWith(StringTable.zd(1595465611));
					if (hasWrongEnding) {
						string message = StringTable.zd(1595465419) + folder + StringTable.zd(1595443591);
						this.AppendErrorElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports the region folder unless, after lowercasing and turning backslashes into forward
	/// slashes, it starts with a fixed prefix. The message shows the folder as parsed, not the
	/// normalized copy. A folder that cannot be parsed arrives as an empty string and is tested
	/// like any other.
	/// </summary>
	private int CheckRegionPathPrefix(XmlNode errorNode) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		string folder = this.ParseRegionFolder(regionDoc);
		// Only the compared copy is normalized, which lets mixed-case paths and
		// backslash-separated paths match the prefix.
		string normalized = folder.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465638))) {
			string message = StringTable.zd(1595465560) + folder + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Same test as CheckRegionPathPrefix, applied to the folder from ParseBackboneFolder with its
	/// own prefix and message.
	/// </summary>
	private int CheckBackbonePathPrefix(XmlNode errorNode) {
		XmlDocument regionDoc = this.GetSubmissionFrame().Submission.docRegion;
		string folder = this.ParseBackboneFolder(regionDoc);
		string normalized = folder.ToLower().Replace('\\', '/');
		if (!normalized.StartsWith(StringTable.zd(1595465522))) {
			string message = StringTable.zd(1595465514) + folder + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reads the folder by plain text search of the serialized document, not through the DOM. It
	/// keeps the text before a marker, then the part from a start token up to an end token, then
	/// the part after the first separator and before the last one.
	/// </summary>
	private string ParseSubmissionFolder(XmlDocument document) {
		string folder = string.Empty;
		// Any exception is swallowed and leaves folder empty, so callers never receive null. One
		// example is Substring(0, -1) when the marker is missing.
		try {
			string xml = document.OuterXml;
			string marker = StringTable.zd(1595431767);
			int index = xml.IndexOf(marker);
			string header = xml.Substring(0, index);
			index = header.IndexOf(StringTable.zd(1595463815));

			// Each index > 0 test treats a match at position 0 the same as no match.
			if (index > 0) {
				string fragment = header.Substring(index);
				index = fragment.IndexOf(StringTable.zd(1595458219));

				if (index > 0) {
					string value = fragment.Substring(0, index);
					index = value.IndexOf(StringTable.zd(1595443591));

					if (index > 0) {
						// Worked example, writing the separator as Q. The value "abQcdeQ" gives
						// index 2, path "cdeQ", last index 3 and folder "cde". With a single
						// separator, as in "abQcde", LastIndexOf finds nothing and folder stays
						// empty.
						string path = value.Substring(index + 1);
						index = path.LastIndexOf(StringTable.zd(1595443591));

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

	/// <summary>
	/// Same steps as ParseSubmissionFolder, but the header is cut at a different marker; it is used
	/// on the regional document.
	/// </summary>
	private string ParseRegionFolder(XmlDocument document) {
		string folder = string.Empty;
		try {
			string xml = document.OuterXml;
			string marker = StringTable.zd(1595500217);
			int index = xml.IndexOf(marker);
			string header = xml.Substring(0, index);
			index = header.IndexOf(StringTable.zd(1595463815));

			if (index > 0) {
				string fragment = header.Substring(index);
				index = fragment.IndexOf(StringTable.zd(1595458219));

				if (index > 0) {
					string value = fragment.Substring(0, index);
					index = value.IndexOf(StringTable.zd(1595443591));

					if (index > 0) {
						string path = value.Substring(index + 1);
						index = path.LastIndexOf(StringTable.zd(1595443591));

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

	/// <summary>
	/// Differs from ParseRegionFolder in two ways: it uses its own start token, and it locates the
	/// value by skipping a whole attribute marker instead of one character after a separator.
	/// </summary>
	private string ParseBackboneFolder(XmlDocument document) {
		string folder = string.Empty;
		try {
			string xml = document.OuterXml;
			string marker = StringTable.zd(1595500217);
			int index = xml.IndexOf(marker);
			string header = xml.Substring(0, index);
			index = header.IndexOf(StringTable.zd(1595458224));

			if (index > 0) {
				string fragment = header.Substring(index);
				index = fragment.IndexOf(StringTable.zd(1595458219));

				if (index > 0) {
					string value = fragment.Substring(0, index);
					string attributeMarker = StringTable.zd(1595458131);
					index = value.IndexOf(attributeMarker);

					if (index > 0) {
						// Skipping by attributeMarker.Length means that, for a 3-character marker
						// found at index 4, path begins at index 7 of value.
						string path = value.Substring(index + attributeMarker.Length);
						index = path.LastIndexOf(StringTable.zd(1595443591));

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

	/// <summary>
	/// Reports the regional leaf's operation unless it matches the fixed value under
	/// TextEqualsWithCase. ReportMismatchedNodes compares the same constant with TextEquals
	/// instead.
	/// </summary>
	private int CheckRegLeafOperation(XmlNode errorNode) {
		string operation = GetSubmissionFrame().Submission.regLeafOperation;
		if (!Prototype.Business.Model.Lib.TextOption.TextEqualsWithCase(operation, StringTable.zd(1595416781))) {
			string message = StringTable.zd(1595463779) + operation + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Builds the expected fragment from two fixed parts around the application record's region and
	/// lowercases all of it. The href is not lowercased, so Contains only succeeds if the href
	/// holds that fragment in lowercase. For example, region "XY" must appear as "xy".
	/// </summary>
	private int CheckRegLeafHref(XmlNode errorNode) {
		string href = GetSubmissionFrame().Submission.regLeafHref;
		string expected = StringTable.zd(1595450345) + GetFrameSource().sequenceInfo.appRecord.Region + StringTable.zd(1595420113);
		expected = expected.ToLower();
		if (!href.Contains(expected)) {
			string message = StringTable.zd(1595464185) + href + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Compares the MD5 of each file listed under the matching region version and ICH version of
	/// the checksum list with its expected checksum attribute, region entries first. Entries with
	/// an empty checksum and files that do not exist are skipped, so only mismatches are reported.
	/// Each mismatch goes through AppendMessageElement with the relative path, the actual value and
	/// the expected value.
	/// </summary>
	private int CheckChecksumSequenceFiles(XmlNode errorNode) {
		string sequenceFolder = PathOptions.PathTrim(GetFrameSource().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();

		// The region group is found by the submission's region code and the ICH group by a fixed
		// name; both lookups use the same element and attribute names.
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

		// The null test sits in the loop condition, so a missing ICH version node gives zero
		// passes.
		for (int i = 0; ichVersionNode != null && i < ichVersionNode.ChildNodes.Count; i++) {
			fileNodes.Add(ichVersionNode.ChildNodes[i]);
		}

		// One ChecksumOptions instance serves every file in the loop.
		ChecksumOptions checksumOptions = new ChecksumOptions();

		for (int i = 0; i < fileNodes.Count; i++) {
			XmlNode fileNode = fileNodes[i];

			string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
			string filePath = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));
			string expectedChecksum = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595419074));

			if (!TextOption.IsEmpty(expectedChecksum)) {
				// fullPath locates the file under the sequence folder, while relativePath is what
				// the message shows.
				string fullPath = PathOptions.Combine(sequenceFolder, filePath, fileName);
				string relativePath = PathOptions.Combine(filePath, fileName);

				if (FileSystemOptions.VerifyFileExists(fullPath)) {
					string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
					if (!Prototype.Business.Model.Lib.TextOption.TextEquals(expectedChecksum, actualChecksum)) {
						string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
						this.AppendMessageElement(errorNode, message);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports each listed file that does not exist under the sequence folder. Entries come from
	/// the region and ICH groups and, when the submission has an STF version, from the STF group.
	/// Region and ICH entries are added as they are, while STF entries are deduplicated among
	/// themselves by lowercased, trimmed name.
	/// </summary>
	private int CheckStfChecksumEntries(XmlNode errorNode) {
		string sequenceFolder = PathOptions.PathTrim(GetFrameSource().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();

		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			GetSubmissionFrame().Submission.RegionCode);
		XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			StringTable.zd(1595464003));
		XmlNode stfNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			StringTable.zd(1595423931));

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

		string stfVersion = this.GetSubmissionFrame().STFVersionFromXML;
		bool isSpecialVersion = false;
		Dictionary<string, string> optionalFiles = new Dictionary<string, string>();

		if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(stfVersion)) {
			// For one fixed STF version, names starting with a given prefix are also collected as
			// optional files.
			isSpecialVersion = Prototype.Business.Model.Lib.TextOption.TextEquals(stfVersion, StringTable.zd(1595431564));
			XmlNode stfVersionNode = XMLQuery.GetSingleChildWithAttribute(stfNode, StringTable.zd(1595418391), StringTable.zd(1595417269),
				stfVersion);

			Dictionary<string, string> addedNames = new Dictionary<string, string>();

			for (int i = 0; stfVersionNode != null && i < stfVersionNode.ChildNodes.Count; i++) {
				XmlNode fileNode = stfVersionNode.ChildNodes[i];
				string name = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
				// The normalized name is used only for deduplication; the node that is added keeps
				// its original attribute.
				name = name.ToLower().Trim();

				if (!addedNames.ContainsKey(name)) {
					fileNodes.Add(fileNode);
					addedNames.Add(name, string.Empty);
				}

				// This test runs even for a name skipped as a duplicate, and the dictionary keeps
				// each name once.
				if (isSpecialVersion && name.StartsWith(StringTable.zd(1595463954)) && !optionalFiles.ContainsKey(name)) {
					optionalFiles.Add(name, string.Empty);
				}
			}
		}

		// Missing optional files are silenced until their count reaches the number of optional
		// names. With three optional names all missing, the first two are skipped and the third is
		// reported; with two of three missing, none is reported. One report therefore stands for
		// the whole group being absent.
		int missingOptionalCount = 0;
		for (int i = 0; i < fileNodes.Count; i++) {
			XmlNode fileNode = fileNodes[i];

			string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
			string filePath = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));

			string fullPath = PathOptions.Combine(sequenceFolder, filePath, fileName);
			string relativePath = PathOptions.Combine(filePath, fileName);

			if (!FileSystemOptions.VerifyFileExists(fullPath)) {
				bool reportMissing = true;

				if (optionalFiles.ContainsKey(fileName)) {
					reportMissing = false;
					missingOptionalCount++;
					if (missingOptionalCount >= optionalFiles.Count) {
						reportMissing = true;
					}
				}

				if (reportMissing) {
					string message = StringTable.zd(1595463947) + relativePath + StringTable.zd(1595463969);
					this.AppendMessageElement(errorNode, message);
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports files found in a fixed subfolder of the sequence folder that no region, ICH or STF
	/// checksum entry lists. This is the reverse direction of CheckStfChecksumEntries.
	/// </summary>
	private int CheckSequenceFolderFiles(XmlNode errorNode) {
		string scanFolder = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595418954));
		scanFolder = PathOptions.PathTrim(scanFolder);

		// The trimmed sequence folder is the prefix cut from each scanned path, so every scanned
		// path must begin with it.
		string sequenceFolder = PathOptions.PathTrim(GetFrameSource().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();

		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			GetSubmissionFrame().Submission.RegionCode);
		XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			StringTable.zd(1595464003));
		XmlNode stfNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269),
			StringTable.zd(1595423931));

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

		string stfVersion = this.GetSubmissionFrame().STFVersionFromXML;
		if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(stfVersion)) {
			XmlNode stfVersionNode = XMLQuery.GetSingleChildWithAttribute(stfNode, StringTable.zd(1595418391), StringTable.zd(1595417269),
				stfVersion);

			for (int i = 0; stfVersionNode != null && i < stfVersionNode.ChildNodes.Count; i++) {
				fileNodes.Add(stfVersionNode.ChildNodes[i]);
			}
		}

		// Only the keys matter: the dictionary works as a set of normalized expected paths, and
		// duplicate entries collapse into one.
		Dictionary<string, string> expectedPaths = new Dictionary<string, string>();

		for (int i = 0; i < fileNodes.Count; i++) {
			XmlNode fileNode = fileNodes[i];

			string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
			string filePath = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));

			// Expected and scanned paths go through the same PathTrim and GetPathKey steps, so
			// both sides are compared in one form.
			string pathKey = PathOptions.Combine(filePath, fileName);
			pathKey = PathOptions.PathTrim(pathKey);
			pathKey = PathOptions.GetPathKey(pathKey);

			if (!expectedPaths.ContainsKey(pathKey)) {
				expectedPaths.Add(pathKey, string.Empty);
			}
		}

		// Only files returned for scanFolder are checked against the expected set.
		List<string> files = FileSystemOptions.GetAllFilesFromFolderNoSort(scanFolder, string.Empty);

		for (int i = 0; i < files.Count; i++) {
			string file = files[i];

			// Example: with sequence folder C:\seq, the file C:\seq\a\b.pdf gives \a\b.pdf, which
			// becomes a\b.pdf after TrimStart and before PathTrim and GetPathKey.
			string relativePath = file.Substring(sequenceFolder.Length);
			relativePath = relativePath.TrimStart(new char[] {'\\'});
			relativePath = PathOptions.PathTrim(relativePath);
			relativePath = PathOptions.GetPathKey(relativePath);

			if (!expectedPaths.ContainsKey(relativePath)) {
				string message = StringTable.zd(1595464408) + relativePath + StringTable.zd(1595464438);
				this.AppendMessageElement(errorNode, message);
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// For the accepted original value, reports the parsed ICH folder unless it starts with a fixed
	/// prefix. Other values and an absent attribute add nothing. Unlike CheckIchOriginalValue, this
	/// check does not exempt an empty parsed folder.
	/// </summary>
	private int CheckIchFileNameStart(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			if (original == StringTable.zd(1595456799)) {
				string folder = this.ParseSubmissionFolder(ichDoc) ?? string.Empty;

				if (!folder.StartsWith(StringTable.zd(1595482758))) {
					string message = StringTable.zd(1595482806) + folder + StringTable.zd(1595443591);
					this.AppendErrorElement(errorNode, message);
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Same as CheckIchFileNameStart but tests the ending, using the suffix from
	/// CheckIchOriginalValue and the same message as CheckIchFileNameStart.
	/// </summary>
	private int CheckIchFileNameEnd(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			if (original == StringTable.zd(1595456799)) {
				string folder = this.ParseSubmissionFolder(ichDoc) ?? string.Empty;

				if (!folder.EndsWith(StringTable.zd(1595465424))) {
					string message = StringTable.zd(1595482806) + folder + StringTable.zd(1595443591);
					this.AppendErrorElement(errorNode, message);
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Repeats CheckIchOriginalValue. When the folder has the required suffix, it also checks that
	/// file's checksum through VerifyChecksumEntry under the ICH group, passing the original value
	/// as the version and the suffix as the entry name.
	/// </summary>
	private int CheckIchOriginalFileNames(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string original = XMLQuery.GetOriginalAttribute((XmlNode) ichDoc.DocumentElement, StringTable.zd(1595437837));

		if (original != null) {
			if (original != StringTable.zd(1595456799)) {
				string message = StringTable.zd(1595464981) + original + StringTable.zd(1595465009);
				this.AppendErrorElement(errorNode, message);
			} else {
				string folder = this.ParseSubmissionFolder(ichDoc);
				if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(folder)) {
					if (!folder.EndsWith(StringTable.zd(1595465424))) {
						string message = StringTable.zd(1595465419) + folder + StringTable.zd(1595443591);
						this.AppendErrorElement(errorNode, message);
					} else {
						// Passing false resolves the folder against the sequence folder. The
						// returned count is ignored because the count is read again below.
						this.VerifyChecksumEntry(errorNode, false, StringTable.zd(1595464003), original, StringTable.zd(1595465424), folder);
					}
				}
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Looks up the checksum entry by group, version and entry name. It resolves relativePath
	/// against the sequence folder, or against the regional backbone folder when useBackboneFolder
	/// is set, and adds a message when the file exists and its MD5 differs. A missing file adds
	/// nothing.
	/// </summary>
	private int VerifyChecksumEntry(XmlNode errorNode, bool useBackboneFolder, string groupName, string version, string entryName, string relativePath) {
		string fullPath = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, relativePath);
		if (useBackboneFolder) {
			fullPath = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.RegionalBackboneFolder, relativePath);
		}
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
		XmlNode groupNode = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), groupName);
		XmlNode versionNode = XMLQuery.GetSingleChildWithAttribute(groupNode, StringTable.zd(1595418391), StringTable.zd(1595417269), version);
		XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(versionNode, StringTable.zd(1595418984), StringTable.zd(1595417269), entryName);
		// If any level of the lookup finds no node, expectedChecksum stays empty and the file's
		// MD5 is compared against that.
		string expectedChecksum = string.Empty;
		if (entryNode != null) {
			expectedChecksum = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595419074));
		}
		ChecksumOptions checksumOptions = new ChecksumOptions();
		if (FileSystemOptions.VerifyFileExists(fullPath)) {
			string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
			if (!Prototype.Business.Model.Lib.TextOption.TextEquals(expectedChecksum, actualChecksum)) {
				string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
				this.AppendMessageElement(errorNode, message);
			}
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Reports the ICH code read from the document unless it starts with a fixed prefix; a null
	/// code is tested as an empty string.
	/// </summary>
	private int CheckIchFolderStart(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string folder = this.ReadIchCodeFromXml(ichDoc) ?? string.Empty;
		if (!folder.StartsWith(StringTable.zd(1595482820))) {
			string message = StringTable.zd(1595482874) + folder + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Counterpart of CheckIchFolderStart that tests the ending, with the same message.
	/// </summary>
	private int CheckIchFolderEnd(XmlNode errorNode) {
		XmlDocument ichDoc = this.GetSubmissionFrame().Submission.docICH;
		string folder = this.ReadIchCodeFromXml(ichDoc) ?? string.Empty;
		if (!folder.EndsWith(StringTable.zd(1595482771))) {
			string message = StringTable.zd(1595482874) + folder + StringTable.zd(1595443591);
			this.AppendErrorElement(errorNode, message);
		}
		int count = errorNode.ChildNodes.Count;
		return count;
	}
}
