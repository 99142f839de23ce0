/*
 * Checks a submission's sequence folder, its files and its XML sections, and writes each finding
 * as a child element under the result node passed in. Most checks read shared state from
 * GetSubmissionFrame(), such as the file list, leaves, section lists and sequence folder path, and
 * return the result node's total child count. Leaf checks work out an expected folder and
 * file-name pattern from the structure and compare them with the leaf's reference path. Section
 * checks look for padded, empty or mismatched attribute values; other methods build attribute-name
 * sets and value maps and run DTD and attribute-value validation.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
	/// <summary>
	/// Reports each listed file whose extension the settings do not allow; files with an empty
	/// extension are skipped. The return value is the total child count of resultNode, so any
	/// children it held before the call are counted too.
	/// </summary>
	private int CheckFileExtensions(XmlNode resultNode)
	{
		for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
		{
			string filePath = GetSubmissionFrame().lstFSFiles[i];
			string extension = PathOptions.GetExtension(filePath);
			if (!TextOption.IsEmpty(extension) && !GetSettingsFrame().IsAllowedExtension(extension))
			{
				// The message shows the path relative to the submission rather than the full file
				// path.
				string relativePath = GetSubmissionFrame().GetRelativePath(filePath);
				string message = StringTable.zd(1595461355) + relativePath + StringTable.zd(1595443591);
				AppendElement(resultNode, message);
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Reports every file on disk that no leaf references, apart from the two fixed sequence-folder
	/// files and anything under one excluded folder. It builds two key sets first and then makes a
	/// single pass over lstFSFiles.
	/// </summary>
	private int CheckUnlistedFiles(XmlNode resultNode)
	{
		string backbonePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));
		string checksumPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
		Dictionary<string, string> sequenceFiles = new Dictionary<string, string>();
		// Dictionaries serve as sets here; only the keys matter. Both the sets and each file path
		// go through GetPathKey, so all comparisons use the same key form.
		sequenceFiles.Add(PathOptions.GetPathKey(backbonePath), string.Empty);
		sequenceFiles.Add(PathOptions.GetPathKey(checksumPath), string.Empty);
		Dictionary<string, string> referencedFiles = new Dictionary<string, string>();
		for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
		{
			XmlNode leaf = GetSubmissionFrame().Leaves[i].Leaf;
			string leafState = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
			string reference = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048)) ?? string.Empty;
			// A leaf counts as referencing its file only when its state attribute differs from one
			// fixed value, its reference attribute is not empty, and its document exists.
			if (leafState != StringTable.zd(1595418969) && !TextOption.IsEmpty(reference) && GetSubmissionFrame().Leaves[i].Doc.exists)
			{
				string filePath = GetSubmissionFrame().Leaves[i].Doc.FilePath;
				string pathKey = PathOptions.GetPathKey(filePath);
				// Several leaves may point to the same file, so the key is added only once;
				// Dictionary.Add would throw on a duplicate key.
				if (!referencedFiles.ContainsKey(pathKey))
				{
					referencedFiles.Add(pathKey, string.Empty);
				}
			}
		}
		string excludedFolderPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418954));
		string excludedFolderKey = PathOptions.GetPathKey(excludedFolderPath);
		// The folder key plus a fixed suffix is used as a prefix, so StartsWith below skips every
		// file whose key begins with it.
		excludedFolderKey += StringTable.zd(1595420102);
		for (int j = 0; j < GetSubmissionFrame().lstFSFiles.Count; j++)
		{
			string filePath = GetSubmissionFrame().lstFSFiles[j];
			string filePathKey = PathOptions.GetPathKey(filePath);
			if (filePathKey.StartsWith(excludedFolderKey))
			{
				continue;
			}
			if (sequenceFiles.ContainsKey(filePathKey))
			{
				continue;
			}
			if (!referencedFiles.ContainsKey(filePathKey))
			{
				string relativePath = GetSubmissionFrame().GetRelativePath(filePath);
				string message = StringTable.zd(1595461262) + relativePath + StringTable.zd(1595443591);
				AppendElement(resultNode, message);
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Runs the folder check for one leaf. Leaves of one fixed module are handed to
	/// ReportLeafPathMismatch, and only when the leaf's parent element has a name other than one
	/// fixed name; every other leaf with a non-empty reference gets the simpler folder check below.
	/// The file-name and last two result nodes are only passed through.
	/// </summary>
	private void ReportLeafMetadata(XmlNode folderResultNode, XmlNode fileNameResultNode, XmlNode thirdResultNode, XmlNode fourthResultNode, ValLeafFileMetadata metadata)
	{
		if (TextOption.TextEquals(metadata.Module, StringTable.zd(1595418566)))
		{
			if (metadata.Leaf.ParentNode.Name != StringTable.zd(1595419085))
			{
				ReportLeafPathMismatch(folderResultNode, fileNameResultNode, thirdResultNode, fourthResultNode, metadata);
			}
			return;
		}
		XmlNode leaf = metadata.Leaf;
		string reference = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
		string leafDetail = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
		if (TextOption.IsEmpty(reference))
		{
			return;
		}
		string referencePath = reference ?? string.Empty;
		string logicalParentName = XMLQuery.GetEctdLogicalParentName(leaf);
		// The first argument is true here and false in ReportLeafPathMismatch; the overload used
		// here returns no file-name pattern.
		string expectedFolder = GetSubmissionFrame().GetStructure().GetExpectedFolder(true, logicalParentName);
		// There are three ways to accept the folder: an exact match, the referenced folder lying
		// below the expected folder, or the folder being accepted by the structure.
		bool isInExpectedFolder = false;
		if (PathOptions.PathEquals(PathOptions.GetFolderPath(referencePath), expectedFolder))
		{
			isInExpectedFolder = true;
		}
		else if (PathOptions.PathStartsWith(PathOptions.GetFolderPath(referencePath), expectedFolder))
		{
			isInExpectedFolder = true;
		}
		else
		{
			isInExpectedFolder = GetSubmissionFrame().GetStructure().IsKnownFolder(PathOptions.GetFolderPath(referencePath));
		}
		if (!isInExpectedFolder)
		{
			// Fallback: when the expected folder contains a fixed text in any letter case, that
			// text is removed from a lowercased copy and the prefix test is run again. From this
			// point expectedFolder stays lowercased, so the message below shows the stripped,
			// lowercased form.
			string folderPrefix = StringTable.zd(1595461304);
			if (expectedFolder != null && expectedFolder.ToLower().Contains(folderPrefix))
			{
				expectedFolder = expectedFolder.ToLower().Replace(folderPrefix, string.Empty);
				if (PathOptions.PathStartsWith(PathOptions.GetFolderPath(referencePath), expectedFolder))
				{
					isInExpectedFolder = true;
				}
			}
		}
		if (!isInExpectedFolder)
		{
			// One message holds the reference path, the expected folder, the leaf detail attribute
			// and the logical parent name.
			string message = StringTable.zd(1595461295) + referencePath + StringTable.zd(1595461187) + expectedFolder + StringTable.zd(1595461246) + leafDetail + StringTable.zd(1595461147) + logicalParentName;
			AppendElement(folderResultNode, message);
		}
	}

	/// <summary>
	/// Checks both the folder and the file name of a leaf's reference. The folder test works like
	/// the one in ReportLeafMetadata, and each test writes to its own result node. Leaves whose
	/// logical parent is one of two special section names are resolved through
	/// FindLogicalParentName, which climbs to a real parent and collects two attribute values used
	/// to fill placeholders.
	/// </summary>
	private void ReportLeafPathMismatch(XmlNode folderResultNode, XmlNode fileNameResultNode, XmlNode thirdResultNode, XmlNode fourthResultNode, ValLeafFileMetadata metadata)
	{
		XmlNode leaf = metadata.Leaf;
		string reference = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
		string leafDetail = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
		if (TextOption.IsEmpty(reference))
		{
			return;
		}
		string referencePath = reference ?? string.Empty;
		string firstAttributeValue = null;
		string secondAttributeValue = null;
		string expectedFolder = null;
		bool isFirstSpecialSection = false;
		bool isSecondSpecialSection = false;
		string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
		// The second test below uses the parentName that this branch may have replaced, so at most
		// one flag is normally set, but both tests always run.
		if (TextOption.TextEquals(parentName, StringTable.zd(1595431072)))
		{
			parentName = FindLogicalParentName(leaf, out firstAttributeValue, out secondAttributeValue);
			isFirstSpecialSection = true;
		}
		if (TextOption.TextEquals(parentName, StringTable.zd(1595431125)))
		{
			parentName = FindLogicalParentName(leaf, out firstAttributeValue, out secondAttributeValue);
			isSecondSpecialSection = true;
		}
		// The structure returns the expected folder and, through the out parameter, a file-name
		// pattern string that the check after the folder test uses.
		expectedFolder = GetSubmissionFrame().GetStructure().GetExpectedFolder(false, parentName, isFirstSpecialSection, isSecondSpecialSection, out var fileNamePattern);
		// Placeholders are filled only when a value was found; otherwise the placeholder stays in
		// the folder text, and the path tests below compare against it.
		if (!TextOption.IsEmpty(firstAttributeValue))
		{
			expectedFolder = expectedFolder.Replace(StringTable.zd(1595452321), firstAttributeValue);
		}
		if (!TextOption.IsEmpty(secondAttributeValue))
		{
			expectedFolder = expectedFolder.Replace(StringTable.zd(1595452272), secondAttributeValue);
		}
		string folderPath = PathOptions.GetFolderPath(referencePath);
		bool isInExpectedFolder = false;
		if (PathOptions.PathEquals(folderPath, expectedFolder))
		{
			isInExpectedFolder = true;
		}
		else if (PathOptions.PathStartsWith(folderPath, expectedFolder))
		{
			isInExpectedFolder = true;
		}
		else
		{
			isInExpectedFolder = GetSubmissionFrame().GetStructure().IsKnownFolder(folderPath);
		}
		if (!isInExpectedFolder)
		{
			string folderPrefix = StringTable.zd(1595461304);
			if (expectedFolder != null && expectedFolder.ToLower().Contains(folderPrefix))
			{
				expectedFolder = expectedFolder.ToLower().Replace(folderPrefix, string.Empty);
				if (PathOptions.PathStartsWith(folderPath, expectedFolder))
				{
					isInExpectedFolder = true;
				}
			}
		}
		if (!isInExpectedFolder)
		{
			string folderMessage = StringTable.zd(1595461295) + referencePath + StringTable.zd(1595461187) + expectedFolder + StringTable.zd(1595461246) + leafDetail + StringTable.zd(1595461147) + parentName;
			AppendElement(folderResultNode, folderMessage);
		}
		string fileName = Path.GetFileName(referencePath);
		// When firstAttributeValue is null, String.Replace removes the placeholder instead of
		// filling it.
		string patterns = fileNamePattern.Replace(StringTable.zd(1595452321), firstAttributeValue);
		// The pattern string holds alternatives separated by '|'; for example "a|b" gives two
		// candidates, and a name passes if it starts with either one.
		string[] patternList = patterns.Split('|');
		bool matchesPattern = false;
		for (int i = 0; i < patternList.Length; i++)
		{
			string pattern = patternList[i];
			// Two fixed substrings are stripped from each candidate before the prefix test; a
			// candidate that ends up empty matches any file name, because StartsWith("") returns
			// true.
			pattern = pattern.Replace(StringTable.zd(1595452229), string.Empty);
			pattern = pattern.Replace(StringTable.zd(1595486790), string.Empty);
			if (fileName.StartsWith(pattern))
			{
				matchesPattern = true;
			}
		}
		if (!matchesPattern)
		{
			// The message shows a readable form of the pattern: the placeholder is swapped for
			// fixed text, then the whole string is lowercased and one more substring is replaced.
			string expectedPattern = fileNamePattern.Replace(StringTable.zd(1595452321), StringTable.zd(1595486797)).ToLower().Replace(StringTable.zd(1595422447), StringTable.zd(1595486842));
			string fileNameMessage = StringTable.zd(1595461295) + referencePath + StringTable.zd(1595486817) + expectedPattern + StringTable.zd(1595486723) + leafDetail + StringTable.zd(1595461147) + parentName;
			AppendElement(fileNameResultNode, fileNameMessage);
		}
	}

	/// <summary>
	/// Returns the name of the first ancestor that is not one of the section wrapper elements, and
	/// sets the two out values from attributes found on the way up. It returns null only when node
	/// is null.
	/// </summary>
	private string FindLogicalParentName(XmlNode node, out string firstAttributeValue, out string secondAttributeValue)
	{
		firstAttributeValue = null;
		secondAttributeValue = null;
		string result = null;
		if (node != null)
		{
			// First skips any chain of elements with one fixed name, then climbs through elements
			// named one of three section names.
			while (TextOption.TextEquals(node.Name, StringTable.zd(1595418675)))
			{
				node = node.ParentNode;
			}
			while (TextOption.TextEquals(node.Name, StringTable.zd(1595418453)) || TextOption.TextEquals(node.Name, StringTable.zd(1595431072)) || TextOption.TextEquals(node.Name, StringTable.zd(1595431125)))
			{
				// Each level overwrites values found lower down, so the outermost wrapper that
				// carries an attribute decides its value.
				if (node.Attributes.GetNamedItem(StringTable.zd(1595413167)) != null)
				{
					firstAttributeValue = node.Attributes.GetNamedItem(StringTable.zd(1595413167)).Value;
				}
				if (node.Attributes.GetNamedItem(StringTable.zd(1595431064)) != null)
				{
					secondAttributeValue = node.Attributes.GetNamedItem(StringTable.zd(1595431064)).Value;
				}
				node = node.ParentNode;
			}
			result = node.Name;
		}
		return result;
	}

	/// <summary>
	/// Reports every section that has at least one attribute value starting or ending with a fixed
	/// string. One message per section lists all offending attribute names.
	/// </summary>
	public int CheckSectionAttributes(XmlNode resultNode)
	{
		for (int i = 0; i < GetSubmissionFrame().SectionList.Count; i++)
		{
			ValSectionMetadata valSectionMetadata = GetSubmissionFrame().SectionList[i];
			XmlNode section = valSectionMetadata.Secion;
			bool hasPaddedValue = false;
			string attributeNames = string.Empty;
			for (int j = 0; j < section.Attributes.Count; j++)
			{
				string name = section.Attributes[j].Name;
				string value = section.Attributes[j].Value;
				if (value.StartsWith(StringTable.zd(1595469701)) || value.EndsWith(StringTable.zd(1595469701)))
				{
					// Each name is prefixed with the separator, so the list starts with it; the
					// TrimStart(',') below removes leading comma characters.
					attributeNames = attributeNames + StringTable.zd(1595420148) + name;
					hasPaddedValue = true;
				}
			}
			if (hasPaddedValue)
			{
				attributeNames = attributeNames.TrimStart(',');
				string message = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652) + StringTable.zd(1595461128) + section.Name + StringTable.zd(1595468253) + valSectionMetadata.Module;
				AppendElement(resultNode, message);
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Validates the checksum file in the sequence folder in three stages: missing file, wrong
	/// length, then a content mismatch. At most one message is added per call.
	/// </summary>
	private int CheckChecksumFile(XmlNode resultNode)
	{
		string path = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
		if (!FileSystemOptions.VerifyFileExists(path))
		{
			string missingMessage = StringTable.zd(1595460668);
			AppendElement(resultNode, missingMessage);
		}
		else
		{
			string fileContents = FileSystemOptions.GetFileContents(path);
			// 32 is the character count of an MD5 digest written in hexadecimal, so any other
			// length is reported without hashing anything.
			if (fileContents.Length != 32)
			{
				string lengthMessage = StringTable.zd(1595460559) + fileContents.Length + StringTable.zd(1595460581);
				AppendElement(resultNode, lengthMessage);
			}
			else
			{
				ChecksumOptions checksumOptions = new ChecksumOptions();
				// The digest is taken over the backbone file path held by the submission, not over
				// a path built from the sequence folder, and is compared to the file's text with
				// TextEquals.
				string actualChecksum = checksumOptions.GetMD5OfFile(GetSubmissionFrame().Submission.BackboneFilePath);
				if (!TextOption.TextEquals(actualChecksum, fileContents))
				{
					string mismatchMessage = StringTable.zd(1595461060) + fileContents + StringTable.zd(1595461016) + actualChecksum + StringTable.zd(1595443591);
					AppendElement(resultNode, mismatchMessage);
				}
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Checks only that the same file CheckChecksumFile reads exists, and reports it with a
	/// different message.
	/// </summary>
	private int CheckSequenceFileExists(XmlNode resultNode)
	{
		string path = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
		if (!FileSystemOptions.VerifyFileExists(path))
		{
			string message = StringTable.zd(1595482455);
			AppendElement(resultNode, message);
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// When the file exists, compares the name actually stored on disk with the expected name using
	/// !=, which is ordinal, so a difference in letter case alone is reported.
	/// </summary>
	private int CheckActualFileName(XmlNode resultNode)
	{
		string path = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
		if (FileSystemOptions.VerifyFileExists(path))
		{
			string actualFileNameFromFolder = FileSystemOptions.GetActualFileNameFromFolder(path);
			if (actualFileNameFromFolder != StringTable.zd(1595418686))
			{
				string message = StringTable.zd(1595482389) + actualFileNameFromFolder + StringTable.zd(1595482382);
				AppendElement(resultNode, message);
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Adds one message for each entry of SectionWithNoLeaf, naming the section, its parent element
	/// and its module.
	/// </summary>
	private int ReportSectionsWithoutLeaf(XmlNode resultNode)
	{
		for (int i = 0; i < GetSubmissionFrame().SectionWithNoLeaf.Count; i++)
		{
			XmlNode section = GetSubmissionFrame().SectionWithNoLeaf[i].Secion;
			string module = GetSubmissionFrame().SectionWithNoLeaf[i].Module;
			string message = StringTable.zd(1595460485) + section.Name + StringTable.zd(1595460538) + section.ParentNode.Name + StringTable.zd(1595460433) + module;
			AppendElement(resultNode, message);
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// CheckIchSectionsSetA, B and C follow one pattern, each with its own attribute name and pair
	/// of section groups. They report each section in either group whose attribute is empty, then
	/// add one more message when SectionAttributesMatch finds the two groups disagree.
	/// </summary>
	private int CheckIchSectionsSetA(XmlNode resultNode)
	{
		string attributeName = StringTable.zd(1595427213);
		List<ValSectionMetadata> logicalParentSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426711));
		List<ValSectionMetadata> backboneSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595425023));
		for (int i = 0; i < logicalParentSections.Count; i++)
		{
			XmlNode section = logicalParentSections[i].Secion;
			string attributeValue = XMLQuery.GetOriginalAttribute(section, attributeName);
			if (TextOption.IsEmpty(attributeValue))
			{
				string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
				AppendElement(resultNode, message);
			}
		}
		for (int j = 0; j < backboneSections.Count; j++)
		{
			XmlNode backboneSection = backboneSections[j].Secion;
			string backboneValue = XMLQuery.GetOriginalAttribute(backboneSection, attributeName);
			if (TextOption.IsEmpty(backboneValue))
			{
				string backboneMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + backboneSection.Name;
				AppendElement(resultNode, backboneMessage);
			}
		}
		// The message builder also reports the groups as disagreeing when their counts differ, as
		// long as neither group is empty.
		if (!SectionAttributesMatch(logicalParentSections, backboneSections, attributeName))
		{
			string mismatchMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460378);
			AppendElement(resultNode, mismatchMessage);
		}
		return resultNode.ChildNodes.Count;
	}

	private int CheckIchSectionsSetB(XmlNode resultNode)
	{
		string attributeName = StringTable.zd(1595432627);
		List<ValSectionMetadata> logicalParentSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426777));
		List<ValSectionMetadata> backboneSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426593));
		for (int i = 0; i < logicalParentSections.Count; i++)
		{
			XmlNode section = logicalParentSections[i].Secion;
			string attributeValue = XMLQuery.GetOriginalAttribute(section, attributeName);
			if (TextOption.IsEmpty(attributeValue))
			{
				string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
				AppendElement(resultNode, message);
			}
		}
		for (int j = 0; j < backboneSections.Count; j++)
		{
			XmlNode backboneSection = backboneSections[j].Secion;
			string backboneValue = XMLQuery.GetOriginalAttribute(backboneSection, attributeName);
			if (TextOption.IsEmpty(backboneValue))
			{
				string backboneMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + backboneSection.Name;
				AppendElement(resultNode, backboneMessage);
			}
		}
		if (!SectionAttributesMatch(logicalParentSections, backboneSections, attributeName))
		{
			string mismatchMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458753);
			AppendElement(resultNode, mismatchMessage);
		}
		return resultNode.ChildNodes.Count;
	}

	private int CheckIchSectionsSetC(XmlNode resultNode)
	{
		string attributeName = StringTable.zd(1595432462);
		List<ValSectionMetadata> logicalParentSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432611));
		List<ValSectionMetadata> backboneSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432521));
		for (int i = 0; i < logicalParentSections.Count; i++)
		{
			XmlNode section = logicalParentSections[i].Secion;
			string attributeValue = XMLQuery.GetOriginalAttribute(section, attributeName);
			if (TextOption.IsEmpty(attributeValue))
			{
				string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
				AppendElement(resultNode, message);
			}
		}
		for (int j = 0; j < backboneSections.Count; j++)
		{
			XmlNode backboneSection = backboneSections[j].Secion;
			string backboneValue = XMLQuery.GetOriginalAttribute(backboneSection, attributeName);
			if (TextOption.IsEmpty(backboneValue))
			{
				string backboneMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + backboneSection.Name;
				AppendElement(resultNode, backboneMessage);
			}
		}
		if (!SectionAttributesMatch(logicalParentSections, backboneSections, attributeName))
		{
			string mismatchMessage = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458736);
			AppendElement(resultNode, mismatchMessage);
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Only checks that each section in one special group has a non-empty value for one attribute;
	/// there is no second group to compare against.
	/// </summary>
	private int CheckIchSectionAttributes(XmlNode resultNode)
	{
		string attributeName = StringTable.zd(1595432795);
		List<ValSectionMetadata> specialSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432837));
		for (int i = 0; i < specialSections.Count; i++)
		{
			XmlNode section = specialSections[i].Secion;
			string attributeValue = XMLQuery.GetOriginalAttribute(section, attributeName);
			if (TextOption.IsEmpty(attributeValue))
			{
				string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
				AppendElement(resultNode, message);
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// Returns true when either list is empty. Otherwise it returns false if the counts differ, and
	/// if they are equal it compares the attribute by list position with ordinal ==. For example,
	/// values ("x","y") against ("x","z") give false, and two nulls at the same position count as
	/// equal.
	/// </summary>
	private bool SectionAttributesMatch(List<ValSectionMetadata> listSpecialSectionLogicalParent, List<ValSectionMetadata> listSpecialSectionDirectBackboneReference, string attrNameParent)
	{
		bool result = true;
		if (listSpecialSectionLogicalParent.Count > 0 && listSpecialSectionDirectBackboneReference.Count > 0)
		{
			result = false;
			if (listSpecialSectionLogicalParent.Count == listSpecialSectionDirectBackboneReference.Count)
			{
				result = true;
				for (int i = 0; i < listSpecialSectionLogicalParent.Count; i++)
				{
					string parentValue = XMLQuery.GetOriginalAttribute(listSpecialSectionLogicalParent[i].Secion, attrNameParent);
					string backboneValue = XMLQuery.GetOriginalAttribute(listSpecialSectionDirectBackboneReference[i].Secion, attrNameParent);
					bool isEqual = parentValue == backboneValue;
					// The loop does not stop early; &= keeps any earlier false.
					result &= isEqual;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Lists, for each ICH special section, which of six attribute names are present but empty; an
	/// attribute that is absent returns null and is not reported.
	/// </summary>
	private int CheckIchSectionsMissingAttributes(XmlNode resultNode)
	{
		List<string> attributeNames = new List<string>();
		attributeNames.Add(StringTable.zd(1595432627));
		attributeNames.Add(StringTable.zd(1595432698));
		attributeNames.Add(StringTable.zd(1595427213));
		attributeNames.Add(StringTable.zd(1595432666));
		attributeNames.Add(StringTable.zd(1595432462));
		attributeNames.Add(StringTable.zd(1595432795));
		List<ValSectionMetadata> specialSections = GetSubmissionFrame().ICHSpecialSections;
		for (int i = 0; i < specialSections.Count; i++)
		{
			XmlNode section = specialSections[i].Secion;
			List<string> emptyAttributes = new List<string>();
			for (int j = 0; j < attributeNames.Count; j++)
			{
				string attributeName = attributeNames[j];
				string attributeValue = XMLQuery.GetOriginalAttribute(section, attributeName);
				if (attributeValue != null && TextOption.IsEmpty(attributeValue))
				{
					emptyAttributes.Add(attributeName);
				}
			}
			if (emptyAttributes.Count <= 0)
			{
				continue;
			}
			// The names are joined with the same separator as elsewhere, without a leading one;
			// for example, two empty attributes give "a" + separator + "b".
			string joinedNames = string.Empty;
			for (int k = 0; k < emptyAttributes.Count; k++)
			{
				string emptyAttribute = emptyAttributes[k];
				if (k == 0)
				{
					joinedNames = emptyAttribute;
				}
				else
				{
					joinedNames = joinedNames + StringTable.zd(1595420148) + emptyAttribute;
				}
			}
			string message = string.Empty;
			// One empty attribute selects the singular message and two or more select the plural
			// one.
			message = ((emptyAttributes.Count <= 1) ? (StringTable.zd(1595459019) + joinedNames + StringTable.zd(1595459042) + section.Name) : (StringTable.zd(1595458565) + joinedNames + StringTable.zd(1595458621) + section.Name));
			AppendElement(resultNode, message);
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// True unless the value equals either of two fixed strings under TextEquals.
	/// </summary>
	private bool IsNotPlaceholder(string value)
	{
		return !TextOption.TextEquals(value, StringTable.zd(1595461599)) && !TextOption.TextEquals(value, StringTable.zd(1595461628));
	}

	private bool AreBothNonEmpty(string unused, string first, string second)
	{
		return !TextOption.IsEmpty(first) && !TextOption.IsEmpty(second);
	}

	/// <summary>
	/// Returns a new set of three attribute names, held as dictionary keys with empty values; two
	/// of them are also in KnownAttributeNames.
	/// </summary>
	private Dictionary<string, string> RequiredAttributeNames()
	{
		Dictionary<string, string> result = new Dictionary<string, string>
		{
			{
				StringTable.zd(1595458955),
				string.Empty
			},
			{
				StringTable.zd(1595458979),
				string.Empty
			},
			{
				StringTable.zd(1595458906),
				string.Empty
			}
		};
		return result;
	}

	/// <summary>
	/// Returns a new set of fifteen known attribute names as dictionary keys with empty values. The
	/// collection initializer calls Add, so a repeated key here would throw when the method runs.
	/// </summary>
	private Dictionary<string, string> KnownAttributeNames()
	{
		Dictionary<string, string> result = new Dictionary<string, string>
		{
			{
				StringTable.zd(1595458892),
				string.Empty
			},
			{
				StringTable.zd(1595458919),
				string.Empty
			},
			{
				StringTable.zd(1595458817),
				string.Empty
			},
			{
				StringTable.zd(1595458877),
				string.Empty
			},
			{
				StringTable.zd(1595459284),
				string.Empty
			},
			{
				StringTable.zd(1595459319),
				string.Empty
			},
			{
				StringTable.zd(1595459307),
				string.Empty
			},
			{
				StringTable.zd(1595459205),
				string.Empty
			},
			{
				StringTable.zd(1595459246),
				string.Empty
			},
			{
				StringTable.zd(1595459149),
				string.Empty
			},
			{
				StringTable.zd(1595459088),
				string.Empty
			},
			{
				StringTable.zd(1595459130),
				string.Empty
			},
			{
				StringTable.zd(1595459537),
				string.Empty
			},
			{
				StringTable.zd(1595458979),
				string.Empty
			},
			{
				StringTable.zd(1595458906),
				string.Empty
			}
		};
		return result;
	}

	/// <summary>
	/// Runs DTD validation on one file and adds one message for each non-blank line of the
	/// validator's error text, giving the file path as it reads from a sub-folder of the
	/// application folder.
	/// </summary>
	private int ValidateDtdAndReport(string file, XmlNode docElem)
	{
		int result = 0;
		XMLValidator xmlValidator = new XMLValidator();
		bool isValid = xmlValidator.ValidateXMLConfirmsToDTD(file);
		string validationError = xmlValidator.validationError;
		string[] lines = validationError.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string message = lines[i].Trim();
			string lowestPathEntry = PathOptions.GetLowestPathEntry(GetContext().sequenceInfo.applicationFolder);
			message = StringTable.zd(1595464781) + message + StringTable.zd(1595464810) + PathOptions.GetFilePathStartingFromSubFolder(file, lowestPathEntry);
			// Blank lines are skipped, but the result is set to the index of the last non-blank
			// line plus one, not to the number of messages. For example, the lines "", "e1", ""
			// add one message and return 2.
			if (lines[i].Trim() != string.Empty)
			{
				AppendElement(docElem, message);
				result = i + 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Reports every file directly inside the sequence folder whose name differs from the two fixed
	/// sequence-folder names. GetFiles() with no arguments does not look into sub-folders; if the
	/// folder is missing, nothing is reported.
	/// </summary>
	private int CheckUnexpectedSequenceFiles(XmlNode resultNode)
	{
		string sequenceFolderPath = GetSubmissionFrame().sequenceFolderPath;
		if (FileSystemOptions.VerifyFolderExists(sequenceFolderPath))
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(sequenceFolderPath);
			if (directoryInfo.GetFiles() != null && directoryInfo.GetFiles().Length != 0)
			{
				for (int i = 0; i < directoryInfo.GetFiles().Length; i++)
				{
					string name = directoryInfo.GetFiles()[i].Name;
					if (!TextOption.TextEquals(name, StringTable.zd(1595419090)) && !TextOption.TextEquals(name, StringTable.zd(1595418686)))
					{
						string message = StringTable.zd(1595477695) + name;
						AppendElement(resultNode, message);
					}
				}
			}
		}
		return resultNode.ChildNodes.Count;
	}

	/// <summary>
	/// For every node the XPath selects in the region document, checks one attribute against the
	/// keys of allowedValues. The value is lowercased and trimmed first, so the keys must be
	/// lowercase and unpadded to match. Findings go through AddErrorNode, and nothing is returned.
	/// </summary>
	private void CheckAttributeValues(XmlNode resultNode, string xpath, string attributeName, Dictionary<string, string> allowedValues)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		XmlNodeList xmlNodeList = docRegion.SelectNodes(xpath);
		for (int i = 0; i < xmlNodeList.Count; i++)
		{
			XmlNode node = xmlNodeList[i];
			string attribute = XMLQuery.GetAttribute(node, attributeName);
			attribute = attribute.ToLower().Trim();
			if (TextOption.IsEmpty(attribute))
			{
				string emptyMessage = StringTable.zd(1595459572) + attributeName + StringTable.zd(1595459557);
				AddErrorNode(resultNode, emptyMessage);
			}
			else if (!allowedValues.ContainsKey(attribute))
			{
				string invalidMessage = StringTable.zd(1595459483) + attributeName + StringTable.zd(1595459466) + attribute + StringTable.zd(1595459507);
				AddErrorNode(resultNode, invalidMessage);
			}
		}
	}

	/// <summary>
	/// Returns a new map of three key-value pairs; the same three keys also appear in
	/// AttributeValueMap with a shared value.
	/// </summary>
	private Dictionary<string, string> DefaultAttributeMap()
	{
		Dictionary<string, string> result = new Dictionary<string, string>
		{
			{
				StringTable.zd(1595459512),
				StringTable.zd(1595459493)
			},
			{
				StringTable.zd(1595459412),
				StringTable.zd(1595459393)
			},
			{
				StringTable.zd(1595459430),
				StringTable.zd(1595459347)
			}
		};
		return result;
	}

	/// <summary>
	/// Returns a new map of ten pairs in which several keys share the same value. All keys must
	/// stay distinct, because the initializer's Add throws on a repeated key.
	/// </summary>
	private Dictionary<string, string> AttributeValueMap()
	{
		Dictionary<string, string> result = new Dictionary<string, string>
		{
			{
				StringTable.zd(1595459339),
				StringTable.zd(1595459380)
			},
			{
				StringTable.zd(1595459512),
				StringTable.zd(1595459380)
			},
			{
				StringTable.zd(1595459412),
				StringTable.zd(1595459380)
			},
			{
				StringTable.zd(1595459430),
				StringTable.zd(1595459380)
			},
			{
				StringTable.zd(1595457758),
				StringTable.zd(1595457739)
			},
			{
				StringTable.zd(1595457789),
				StringTable.zd(1595457774)
			},
			{
				StringTable.zd(1595457664),
				StringTable.zd(1595457677)
			},
			{
				StringTable.zd(1595457703),
				StringTable.zd(1595457616)
			},
			{
				StringTable.zd(1595457650),
				StringTable.zd(1595457739)
			},
			{
				StringTable.zd(1595457663),
				StringTable.zd(1595457739)
			}
		};
		return result;
	}
}
