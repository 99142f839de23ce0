/*
 * Checks a submission's files, folder layout, leaf references, section attributes and backbone
 * documents, and adds a message under a caller-supplied XML parent for each problem found. Most
 * checks return the parent's child count after they run, so a caller receives a running total
 * rather than only the messages that one call added. Data comes from the submission frame (the
 * scanned file list, leaf and section metadata, parsed XML documents) and from direct file-system
 * queries. CheckLeafMetadata hands regional leaves to CheckLeafReferences, which uses
 * FindLogicalParentName to climb past wrapper elements and collect substance and manufacturer
 * values. None of these methods assigns a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
	/// <summary>
	/// Reports as Information each scanned file whose extension the settings reject; files with no
	/// extension are skipped. The message shows the path relative to the submission and is tagged
	/// with the file's folder. Example: if the settings reject .tmp, "m1/a.pdf" passes and
	/// "m1/b.tmp" yields one message.
	/// </summary>
	private int ValidateFileExtensions(XmlNode parentNode)
	{
		for (int j = 0; j < GetSubmissionFrame().lstFSFiles.Count; j++)
		{
			string folderFilePath = GetSubmissionFrame().lstFSFiles[j];

			string ext1 = PathOptions.GetExtension(folderFilePath);
			if (!TextOption.IsEmpty(ext1))
			{
				bool allowed1 = GetSettingsFrame().IsAllowedExtension(ext1);
				if (!allowed1)
				{
					string relativePath = GetSubmissionFrame().GetRelativePath(folderFilePath);
					string message = "Unwanted file found: " + relativePath + ".";
					AppendMessageElement(parentNode, message, MessageSeverity.Information, PathOptions.GetFolderPath(folderFilePath));
				}
			}
		}

		// The count covers all children of parentNode, including any that were added before this
		// call.
		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Runs the same extension test as ValidateFileExtensions, split by folder. With isModule1
	/// true, only files under the sequence's module-1 folder are checked, against the module-1
	/// list. With false, files outside that folder are checked against the ICH list. Files under
	/// the ICH folder are skipped in both modes.
	/// </summary>
	private int CheckSequenceFileExtensions(XmlNode parentNode, bool isModule1)
	{
		string m1Folder = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, ICSecKeywords.Module1Folder);
		string skippedFolder = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, ICSecKeywords.ICHFolder);
		// Both prefixes and each file path are lowercased, so the folder tests ignore letter case:
		// a path written with capitals still matches a prefix that differs only in case.
		m1Folder = m1Folder.ToLower();
		skippedFolder = skippedFolder.ToLower();

		for (int j = 0; j < GetSubmissionFrame().lstFSFiles.Count; j++)
		{
			string folderFilePath = GetSubmissionFrame().lstFSFiles[j];
			bool isM1File = folderFilePath.ToLower().StartsWith(m1Folder);
			bool isSkippedFile = folderFilePath.ToLower().StartsWith(skippedFolder);
			// The ICH-folder test comes first, so a file there is ignored even when it also lies
			// under the module-1 prefix.
			if (isSkippedFile)
				continue;

			if (isModule1)
			{
				if (!isM1File)
					continue;
			}
			else
			{
				if (isM1File)
					continue;
			}

			string ext = PathOptions.GetExtension(folderFilePath);
			if (!TextOption.IsEmpty(ext))
			{
				bool isAllowed = false;
				if (isModule1)
					isAllowed = GetSettingsFrame().IsAllowedExtensionForModule1(ext);
				else
					isAllowed = GetSettingsFrame().IsAllowedExtensionForICH(ext);
				if (!isAllowed)
				{
					string relativePath = GetSubmissionFrame().GetRelativePath(folderFilePath);
					string message = "Unwanted file found: " + relativePath + ".";
					AppendMessageElement(parentNode, message, MessageSeverity.Information, PathOptions.GetFolderPath(folderFilePath));
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Reports a scanned file as Information when it passes every exemption. Exempt files are the
	/// submission and checksum files, files referenced by a qualifying leaf, and files under the
	/// ICSecKeywords.nocNC88Folder subfolder. The dictionaries serve as key sets with empty values.
	/// Every path goes through PathOptions.GetPathKey, so file-list paths and leaf paths are
	/// compared in the same form.
	/// </summary>
	private int CheckLeafPathKeys(XmlNode parentNode)
	{
		string submissionFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, ICSecKeywords.ICHSubmissionFileName);
		string checksumFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, ICSecKeywords.ICHChecksumFileName);
		Dictionary<string, string> validationFolders = new Dictionary<string, string>();
		// Keys for the two backbone files are added first and exempt those files from the report.
		validationFolders.Add(PathOptions.GetPathKey(submissionFile), string.Empty);
		validationFolders.Add(PathOptions.GetPathKey(checksumFile), string.Empty);

		Dictionary<string, string> leafFilesHash = new Dictionary<string, string>();
		for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
		{
			XmlNode leafTag = GetSubmissionFrame().Leaves[i].Leaf;
			// A missing regional attribute becomes an empty string before it is compared with
			// ICSecKeywords.EmptyStr. A leaf is collected only if that value differs, its href is
			// non-empty and its document exists.
			string regAttr = XMLQuery.GetOriginalAttribute(leafTag, ICSecKeywords.RegionalInfoAttr) ?? string.Empty;
			string href = XMLQuery.GetOriginalAttribute(leafTag, ICSecKeywords.HrefAttr);
			string leaf = href ?? string.Empty;
			if (regAttr != ICSecKeywords.EmptyStr && !TextOption.IsEmpty(leaf))
			{
				if (GetSubmissionFrame().Leaves[i].Doc.exists)
				{
					string lPath = GetSubmissionFrame().Leaves[i].Doc.FilePath;
					string pathKey = PathOptions.GetPathKey(lPath);
					// Several leaves can point to the same file; the ContainsKey guard keeps
					// Dictionary.Add from throwing on the second one.
					if (!leafFilesHash.ContainsKey(pathKey))
						leafFilesHash.Add(pathKey, string.Empty);
				}
			}
		}

		string sequenceFolder = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, ICSecKeywords.nocNC88Folder);
		string sequenceFolderKey = PathOptions.GetPathKey(sequenceFolder);
		// The keyword is appended to the folder key, so the StartsWith test below compares against
		// the extended key.
		sequenceFolderKey += ICSecKeywords.SQLQueryAllForwardSlash;


		for (int j = 0; j < GetSubmissionFrame().lstFSFiles.Count; j++)
		{
			string folderFilePath = GetSubmissionFrame().lstFSFiles[j];
			string key = PathOptions.GetPathKey(folderFilePath);

			// The empty branches exempt files under the subfolder key and files referenced by
			// leaves; the message is written only when all three tests fail.
			if (key.StartsWith(sequenceFolderKey))
			{
			}
			else if (leafFilesHash.ContainsKey(key)) { }//ignore unwanted-check triggeered for files present in regional tags
			else if (!validationFolders.ContainsKey(key))
			{
				string relativePath1 = GetSubmissionFrame().GetRelativePath(folderFilePath);
				string message = "Unwanted file found in submission folder root: " + relativePath1 + ".";
				AppendMessageElement(parentNode, message, MessageSeverity.Information, PathOptions.GetFolderPath(folderFilePath));
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Checks that a leaf's href points into an acceptable folder. Regional-module leaves go to
	/// CheckLeafReferences instead; if their parent element is ModuleLeafParentTag, nothing is
	/// checked at all. Other leaves with an empty href are skipped. A failing folder yields one
	/// Warning on folderNode, tagged with the leaf id; the other three nodes are used only on the
	/// regional path.
	/// </summary>
	private void CheckLeafMetadata(XmlNode folderNode, XmlNode fileNameNode, XmlNode substanceFolderNode, XmlNode substanceEndNode, ValLeafFileMetadata leafFile)
	{
		if (TextOption.TextEquals(leafFile.Module, ICSecKeywords.RegionalModule))
		{
			if (leafFile.Leaf.ParentNode.Name == ICSecKeywords.ModuleLeafParentTag)
				return;

			CheckLeafReferences(folderNode, fileNameNode, substanceFolderNode, substanceEndNode, leafFile);
			return;
		}

		XmlNode leaf = leafFile.Leaf;
		string href = XMLQuery.GetOriginalAttribute(leaf, ICSecKeywords.HrefAttr);
		string leafId = XMLQuery.GetOriginalAttribute(leaf, ICSecKeywords.IdAttr);
		if (TextOption.IsEmpty(href))
			return;

		string leafPath = href ?? string.Empty;
		string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
		// Passing true selects this lookup; CheckLeafReferences passes false together with the
		// substance and product flags.
		string expectedFolder = GetSubmissionFrame().GetStructure().GetExpectedFolder(true, parentName);
		string leafFolder = PathOptions.GetFolderPath(leafPath);
		bool isValidFolder = false;
		// A folder is accepted in three cases: it equals the expected folder, it lies beneath the
		// expected folder, or the structure knows the folder.
		if (PathOptions.PathEquals(leafFolder, expectedFolder))
			isValidFolder = true;
		else if (PathOptions.PathStartsWith(leafFolder, expectedFolder))
			isValidFolder = true;
		else
			isValidFolder = GetSubmissionFrame().GetStructure().IsKnownFolder(leafFolder);

		if (!isValidFolder)
		{
			// As a fallback, when the expected folder contains the ignore token, it is lowercased
			// and the token removed; the leaf folder then need only start with what remains. This
			// lowercased, stripped value is also what the warning below shows.
			string ignoreToken = ICSecKeywords.PathIgnoreToken;
			if (expectedFolder != null && expectedFolder.ToLower().Contains(ignoreToken))
			{
				expectedFolder = expectedFolder.ToLower().Replace(ignoreToken, string.Empty);
				if (PathOptions.PathStartsWith(leafFolder, expectedFolder))
					isValidFolder = true;
			}
		}

		if (!isValidFolder)
		{
			string message = ICSecKeywords.LeafFolderMessageStart + leafPath + ICSecKeywords.LeafFolderMessageExpected + expectedFolder + ICSecKeywords.LeafFolderMessageId + leafId + ICSecKeywords.LeafFolderMessageParent + parentName;
			AppendMessageElement(folderNode, message, MessageSeverity.Warning, leafId);
		}
	}

	/// <summary>
	/// Checks a regional leaf in four independent ways, each writing a Warning to its own node. The
	/// folder must match the expected folder once substance and manufacturer placeholders are
	/// filled in. The path must contain the substance between two PathSeparator values. The file
	/// name must start with an allowed prefix. The path must contain the substance followed by
	/// nocRootPath. One leaf can therefore produce up to four messages.
	/// </summary>
	private void CheckLeafReferences(XmlNode folderNode, XmlNode fileNameNode, XmlNode substanceFolderNode, XmlNode substanceEndNode, ValLeafFileMetadata leafFile)
	{
		XmlNode leaf = leafFile.Leaf;
		string href = XMLQuery.GetOriginalAttribute(leaf, ICSecKeywords.HrefAttr);
		string leafId = XMLQuery.GetOriginalAttribute(leaf, ICSecKeywords.IdAttr);
		if (TextOption.IsEmpty(href))
			return;

		string leafPath = href ?? string.Empty;
		string substance = null;
		string manufacturer = null;
		string fileNamePattern = null;
		bool isSubstance = false;
		bool isProduct = false;
		string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
		// When the direct logical parent is a substance or product wrapper, FindLogicalParentName
		// climbs to the section name above the wrappers and collects the substance and
		// manufacturer attributes. The flags tell GetExpectedFolder which kind of wrapper was
		// found.
		if (TextOption.TextEquals(parentName, ICSecKeywords.SubstanceTag))
		{
			parentName = FindLogicalParentName(leaf, out substance, out manufacturer);
			isSubstance = true;
		}
		// This test uses the possibly replaced parentName. FindLogicalParentName keeps climbing
		// while names match the substance or product tag, so this branch is reached mainly when
		// the first parent was a product wrapper.
		if (TextOption.TextEquals(parentName, ICSecKeywords.ProductTag))
		{
			parentName = FindLogicalParentName(leaf, out substance, out manufacturer);
			isProduct = true;
		}

		string expectedFolder = GetSubmissionFrame().GetStructure().GetExpectedFolder(false, parentName, isSubstance, isProduct, out fileNamePattern);
		// A placeholder is filled only when a value was found; an unfilled placeholder stays in
		// the expected folder and in the message.
		if (!TextOption.IsEmpty(substance))
			expectedFolder = expectedFolder.Replace(ICSecKeywords.SubstancePlaceholder, substance);
		if (!TextOption.IsEmpty(manufacturer))
			expectedFolder = expectedFolder.Replace(ICSecKeywords.ManufacturerPlaceholder, manufacturer);

		string leafFolder = PathOptions.GetFolderPath(leafPath);
		bool isValidFolder = false;
		if (PathOptions.PathEquals(leafFolder, expectedFolder))
			isValidFolder = true;
		else if (PathOptions.PathStartsWith(leafFolder, expectedFolder))
			isValidFolder = true;
		else
			isValidFolder = GetSubmissionFrame().GetStructure().IsKnownFolder(leafFolder);

		if (!isValidFolder)
		{
			string ignoreToken = ICSecKeywords.PathIgnoreToken;
			if (expectedFolder != null && expectedFolder.ToLower().Contains(ignoreToken))
			{
				expectedFolder = expectedFolder.ToLower().Replace(ignoreToken, string.Empty);
				if (PathOptions.PathStartsWith(leafFolder, expectedFolder))
					isValidFolder = true;
			}
		}

		if (!isValidFolder)
		{
			string message = ICSecKeywords.LeafFolderMessageStart + leafPath + ICSecKeywords.LeafFolderMessageExpected + expectedFolder + ICSecKeywords.LeafFolderMessageId + leafId + ICSecKeywords.LeafFolderMessageParent + parentName;
			AppendMessageElement(folderNode, message, MessageSeverity.Warning, leafId);
		}

		// Example: with substance "abc", the path must contain PathSeparator + "abc" +
		// PathSeparator; a path whose segment is "abcd" fails, because the separator does not
		// follow "abc".
		if (!TextOption.IsEmpty(substance) && !leafPath.Contains(ICSecKeywords.PathSeparator + substance + ICSecKeywords.PathSeparator))
		{
			string message = ICSecKeywords.SubstanceFolderMessageStart + leafPath + ICSecKeywords.SubstanceFolderMessageMiddle + substance + ICSecKeywords.SubstanceMessageId + leafId + ICSecKeywords.LeafFolderMessageParent + parentName;
			AppendMessageElement(substanceFolderNode, message, MessageSeverity.Warning, leafId);
		}

		string fileName = Path.GetFileName(leafPath);
		// fileNamePattern must have been set by GetExpectedFolder here. When substance is null, Replace with null
		// removes the placeholder, which leaves a shorter prefix.
		string patterns = fileNamePattern.Replace(ICSecKeywords.SubstancePlaceholder, substance);
		// Alternatives are separated by '|'. Each is stripped of the pattern and extension tokens
		// and tested as a plain prefix, and the loop does not stop at the first match. An
		// alternative reduced to an empty string matches any file name, since StartsWith("") is
		// true.
		string[] prefixes = patterns.Split(new char[] { '|' });
		bool hasValidPrefix = false;
		for (int i = 0; i < prefixes.Length; i++)
		{
			string prefix = prefixes[i];
			prefix = prefix.Replace(ICSecKeywords.PatternToken, string.Empty);
			prefix = prefix.Replace(ICSecKeywords.PatternExtensionToken, string.Empty);
			if (fileName.StartsWith(prefix))
				hasValidPrefix = true;
		}

		if (!hasValidPrefix)
		{
			// The displayed list uses the unsplit pattern, lowercased, with the substance
			// placeholder and the display token replaced by readable text.
			string expectedNames = fileNamePattern.Replace(ICSecKeywords.SubstancePlaceholder, ICSecKeywords.SubstanceDisplayText).ToLower().Replace(ICSecKeywords.PatternDisplayToken, ICSecKeywords.PatternDisplayText);
			string message = ICSecKeywords.LeafFolderMessageStart + leafPath + ICSecKeywords.FileNameMessageMiddle + expectedNames + ICSecKeywords.FileNameMessageId + leafId + ICSecKeywords.LeafFolderMessageParent + parentName;
			AppendMessageElement(fileNameNode, message, MessageSeverity.Warning, leafId);
		}

		// Like the segment test above, but with nocRootPath after the substance instead of a
		// separator, and reported to substanceEndNode.
		if (!TextOption.IsEmpty(substance) && !leafPath.Contains(ICSecKeywords.PathSeparator + substance + ICSecKeywords.nocRootPath))
		{
			string message = ICSecKeywords.SubstanceEndMessageStart + leafPath + ICSecKeywords.SubstanceEndMessageMiddle + substance + ICSecKeywords.SubstanceMessageId + leafId + ICSecKeywords.LeafFolderMessageParent + parentName;
			AppendMessageElement(substanceEndNode, message, MessageSeverity.Warning, leafId);
		}
	}

	/// <summary>
	/// Climbs from a node to the nearest ancestor that is not a leaf, node-extension, substance or
	/// product element, and returns that ancestor's name; a null node gives null for all three
	/// results. On the way, each substance or manufacturer attribute seen overwrites the last one,
	/// so the outermost wrapper carrying it wins. Example: a substance wrapper setting the
	/// substance attribute to "a", inside a node-extension setting it to "b", yields "b".
	/// </summary>
	private string FindLogicalParentName(XmlNode node, out string substance, out string manufacturer)
	{
		substance = null;
		manufacturer = null;
		string parentName = null;
		if (node != null)
		{
			// Leaf elements are skipped first, so climbing starts at the first non-leaf ancestor.
			while (TextOption.TextEquals(node.Name, ICSecKeywords.LeafTag))
				node = node.ParentNode;

			while (TextOption.TextEquals(node.Name, ICSecKeywords.NodeExtensionTag) || TextOption.TextEquals(node.Name, ICSecKeywords.SubstanceTag) || TextOption.TextEquals(node.Name, ICSecKeywords.ProductTag))
			{
				if (node.Attributes.GetNamedItem(ICSecKeywords.SubstanceAttr) != null)
					substance = node.Attributes.GetNamedItem(ICSecKeywords.SubstanceAttr).Value;
				if (node.Attributes.GetNamedItem(ICSecKeywords.ManufacturerAttr) != null)
					manufacturer = node.Attributes.GetNamedItem(ICSecKeywords.ManufacturerAttr).Value;
				node = node.ParentNode;
			}

			parentName = node.Name;
		}

		return parentName;
	}

	/// <summary>
	/// For each recorded section, collects the names of attributes whose values start or end with
	/// ForwardSlash or nocRootPath. It emits one Error per section that lists them all, together
	/// with the section's element name and its Module value after "Id=".
	/// </summary>
	public int CheckSectionAttributes(XmlNode parentNode)
	{
		for (int i = 0; i < GetSubmissionFrame().SectionList.Count; i++)
		{
			ValSectionMetadata valSection = GetSubmissionFrame().SectionList[i];
			XmlNode section = valSection.Secion;
			bool flag = false;
			string attNames = string.Empty;
			for (int j = 0; j < section.Attributes.Count; j++)
			{
				string attName = section.Attributes[j].Name;
				string attValue = section.Attributes[j].Value;

				if (attValue.StartsWith(ICSecKeywords.ForwardSlash) || attValue.EndsWith(ICSecKeywords.ForwardSlash) || attValue.StartsWith(ICSecKeywords.nocRootPath) || attValue.EndsWith(ICSecKeywords.nocRootPath))
				{
					// Each name is prefixed with SubmissionUnitLine, so the list begins with a
					// separator. Example: flagged attributes a and b give
					// SubmissionUnitLine+"a"+SubmissionUnitLine+"b", and TrimStart below then
					// removes leading COMMAChar characters.
					attNames = attNames + ICSecKeywords.SubmissionUnitLine + attName;
					flag = true;
				}
			}

			if (flag)
			{
				attNames = attNames.TrimStart(new char[] { ICSecKeywords.COMMAChar });
				string message = "Invalid reference found in '" + attNames + "'";
				message = message + ICSecKeywords.NOC_TAG_START_BRACE + section.Name + ICSecKeywords.NOC_TAG_STRING_SPACE + "Id=" + valSection.Module;
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Adds one Error with fixed text when the checksum file is absent from the sequence folder;
	/// the flag below is true when the file does not exist.
	/// </summary>
	private int CheckRequiredFilePresence(XmlNode parentNode)
	{
		string checksumFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, ICSecKeywords.ICHChecksumFileName);

		bool icfm2xmlexists = !FileSystemOptions.VerifyFileExists(checksumFilePath);
		if (icfm2xmlexists)
		{
			string message = "Missing folder : NC88";
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Checks only when the sequence folder holds exactly two files. Each file whose lowercased
	/// name differs from both the submission and checksum names is then reported as Information.
	/// With one or three files, this method reports nothing.
	/// </summary>
	private int CheckSequenceFolderContents(XmlNode parentNode)
	{
		DirectoryInfo di = new DirectoryInfo(GetSubmissionFrame().sequenceFolderPath);
		DirectoryInfo[] subDirs = di.GetDirectories();
		FileInfo[] folderFiles = di.GetFiles();
		if (folderFiles != null && folderFiles.Length == 2)
		{
			for (int j = 0; j < folderFiles.Length; j++)
			{
				FileInfo fi = folderFiles[j];
				if ((fi.Name.ToLower() != ICSecKeywords.ICHSubmissionFileName) && (fi.Name.ToLower() != ICSecKeywords.ICHChecksumFileName))
				{
					String message = "Unwanted file found in the sequence folder: " + fi.Name + "\nOnly Submission.xml and Checksum.md5 are allowed.";
					AppendMessageElement(parentNode, message, MessageSeverity.Information, GetSubmissionFrame().sequenceFolderPath);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// A missing checksum file gives a single Error. Otherwise the file's content must have exactly
	/// 32 characters, the length of a hex MD5 value, and must match the MD5 computed from the
	/// backbone file. A length error returns at once, so no comparison follows. Example: if the
	/// read content keeps a trailing newline, it has 33 characters and fails here.
	/// </summary>
	private int CheckMd5Checksum(XmlNode parentNode)
	{
		string md5checksumPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, ICSecKeywords.ICHChecksumFileName);

		bool icfm2xmlexists = !FileSystemOptions.VerifyFileExists(md5checksumPath);
		if (icfm2xmlexists)
		{
			string message = "Missing folder : NC88";
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}
		else
		{
			string md5checksumContent = FileSystemOptions.GetFileContents(md5checksumPath);

			/* Validate length */
			if (md5checksumContent.Length != 32)
			{
				string message = "Incorrect format of NC88. Checksum value length expected:32, Found:" + md5checksumContent.Length.ToString() + " characters.";
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				return parentNode.ChildNodes.Count;
			}

			/* Validate checksum */
			ChecksumOptions cs = new ChecksumOptions();
			string backboneFileChecksum = cs.GetMD5OfFile(GetSubmissionFrame().Submission.BackboneFilePath);
			// TextOption.TextEquals decides the match; the message shows both the recorded and the
			// computed value.
			if (!TextOption.TextEquals(backboneFileChecksum, md5checksumContent))
			{
				string message = "Submission backbone check sum failure." + "\r\n\r\nChecksum record in NC88: " + md5checksumContent + "\r\nChecksum generated from '" + "Submission.xml" + "' at the time of validation: " + backboneFileChecksum + ".";
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Adds an Error when the text that ExtractFolderFromXml returns for the ICH document does not
	/// start with IchXMLComplianceHeader; a null result is checked as empty text.
	/// </summary>
	private int CheckIchPrefix(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string beginText = ExtractFolderFromXml(doc) ?? string.Empty;
		if (!beginText.StartsWith(ICSecKeywords.IchXMLComplianceHeader))
		{
			string message = ICSecKeywords.InvalidTextMessage + beginText + ICSecKeywords.PrefixMessageEnd;
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Uses the same source as CheckIchPrefix, but tests that the text ends with submissionTagEnd.
	/// </summary>
	private int CheckIchSuffix(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string endText = ExtractFolderFromXml(doc) ?? string.Empty;
		if (!endText.EndsWith(ICSecKeywords.submissionTagEnd))
		{
			string message = ICSecKeywords.InvalidTextMessage + endText + ICSecKeywords.SuffixMessageEnd;
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Acts only when the ICH root carries the namespace attribute and its value equals
	/// submissionNamespaceName. It then passes the extracted text, without replacing null, to
	/// ValidateFileChecksum and adds no message directly.
	/// </summary>
	private int CheckIchVersionAttribute(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			bool isICHNamespace = nameSpace == ICSecKeywords.submissionNamespaceName;
			if (isICHNamespace)
			{
				string beginText = ExtractFolderFromXml(doc);
				ValidateFileChecksum(parentNode, false, ICSecKeywords.description_invalidbegintext, nameSpace, ICSecKeywords.submissionTagEnd, beginText);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// With the expected namespace, adds an Error when the text from ExtractIchFolder does not
	/// start with IchStartTag; any other namespace, or none, adds nothing.
	/// </summary>
	private int CheckIchStartText(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			bool isICHNamespace = nameSpace == ICSecKeywords.submissionNamespaceName;
			if (isICHNamespace)
			{
				string startText = ExtractIchFolder(doc) ?? string.Empty;
				if (!startText.StartsWith(ICSecKeywords.IchStartTag))
				{
					string message = ICSecKeywords.InvalidStartMessage + startText + ICSecKeywords.InvalidStartMessageEnd;
					AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Uses the same guard and source as CheckIchStartText and adds an Error when the text does not
	/// end with submissionEndTag; the flag is true in that failing case.
	/// </summary>
	private int CheckIchEndText(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			bool isICHNamespace = nameSpace == ICSecKeywords.submissionNamespaceName;
			if (isICHNamespace)
			{
				String endText = ExtractIchFolder(doc) ?? string.Empty;
				bool suffixExists = !endText.EndsWith(ICSecKeywords.submissionEndTag);
				if (suffixExists)
				{
					String message = "Open root element : " + endText + ICSecKeywords.OpenRootMessageEnd;
					AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// A wrong namespace value gives an Error, and a missing attribute gives nothing. With the
	/// right namespace, empty text is skipped, text not ending with submissionEndTag gives an
	/// Error, and only text that passes goes on to ValidateFileChecksum.
	/// </summary>
	private int CheckIchDocumentLink(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docICH;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			bool isInValidNamespace = nameSpace != ICSecKeywords.submissionNamespaceName;
			if (isInValidNamespace)
			{
				String message = "Invalid Namespace:" + nameSpace + "\r\nNamespace should be '" + ICSecKeywords.submissionNamespaceName + "'.";
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
			else
			{
				String endText = ExtractIchFolder(doc);
				if (!TextOption.IsEmpty(endText))
				{
					if (!endText.EndsWith(ICSecKeywords.submissionEndTag))
					{
						String message = ICSecKeywords.InvalidEndTextMessage + endText + ".";
						AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
					}
					else
					{
						ValidateFileChecksum(parentNode, false, ICSecKeywords.description_invalidbegintext, nameSpace, ICSecKeywords.submissionEndTag, endText);
					}
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Adds an Error when the file named by ICHMetadataFileName is missing from the submission's
	/// SequenceFolderPath.
	/// </summary>
	private int CheckSequenceFileExistence(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHMetadataFileName;
		string filepath_metadata = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileNotExists = !FileSystemOptions.VerifyFileExists(filepath_metadata);
		if (fileNotExists)
		{
			String message = "Missing file in sequence folder : " + fileName + ICSecKeywords.MissingFileMessageEnd;
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Runs only when the existence check for the metadata file fails. It then asks the folder for
	/// the file's actual name and adds an Error if that name differs, by ordinal comparison, from
	/// ICHMetadataFileCaseName. When the check succeeds, nothing is compared.
	/// </summary>
	private int CheckSequenceFileNameCase(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHMetadataFileName;
		string filepath_metadata = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileNotFound = !FileSystemOptions.VerifyFileExists(filepath_metadata);
		if (fileNotFound)
		{
			string actualName = FileSystemOptions.GetActualFileNameFromFolder(filepath_metadata);
			bool isCaseSensitive = actualName != ICSecKeywords.ICHMetadataFileCaseName;
			if (isCaseSensitive)
			{
				string message = "Invalid case found for: " + actualName + ICSecKeywords.MetadataCaseMessageEnd;
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// When the metadata file exists, hands RegVersion, the expected case name and the file name to
	/// ValidateFileChecksum; otherwise it does nothing.
	/// </summary>
	private int CheckSequenceRegionVersion(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHMetadataFileName;
		string filepath_metadata = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileExists = FileSystemOptions.VerifyFileExists(filepath_metadata);
		if (fileExists)
		{
			ValidateFileChecksum(parentNode, false, "ICH_File_Type", GetContext().GetSubmissionFrame().Submission.RegVersion, ICSecKeywords.ICHMetadataFileCaseName, fileName);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Region counterpart of CheckSequenceFileExistence, using ICHReviewFileName.
	/// </summary>
	private int CheckRegionFileExistence(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHReviewFileName;
		string filepath_review = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileNotExists = !FileSystemOptions.VerifyFileExists(filepath_review);
		if (fileNotExists)
		{
			String message = "Missing file in sequence folder : " + fileName + ICSecKeywords.MissingFileMessageEnd;
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Region counterpart of CheckSequenceFileNameCase, comparing the folder's actual name with
	/// ICHReviewFileCaseName.
	/// </summary>
	private int CheckRegionFileNameCase(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHReviewFileName;
		string filepath_review = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileNotFound = !FileSystemOptions.VerifyFileExists(filepath_review);
		if (fileNotFound)
		{
			string actualName = FileSystemOptions.GetActualFileNameFromFolder(filepath_review);
			bool isCaseSensitive = actualName != ICSecKeywords.ICHReviewFileCaseName;
			if (isCaseSensitive)
			{
				string message = "Invalid case found for: " + actualName + ICSecKeywords.ReviewCaseMessageEnd;
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Requires only that the region root carries the namespace attribute, whatever its value. It
	/// then adds an Error when the text from ExtractRegionFolder, with null read as empty, does not
	/// end with eulrEndTag.
	/// </summary>
	private int CheckRegionDocumentEnd(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docRegion;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			string endText = ExtractRegionFolder(doc) ?? string.Empty;
			if (!endText.EndsWith(ICSecKeywords.eulrEndTag))
			{
				string message = "Open root element : " + endText + ICSecKeywords.RegionEndMessageEnd;
				AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Uses the same guard as CheckRegionDocumentEnd. Empty text is skipped and a wrong ending
	/// gives an Error. A correct ending goes to ValidateFileChecksum with true, where the ICH
	/// checks pass false.
	/// </summary>
	private int CheckRegionDocumentLink(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docRegion;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			string endText = ExtractRegionFolder(doc);
			if (!TextOption.IsEmpty(endText))
			{
				if (!endText.EndsWith(ICSecKeywords.eulrEndTag))
				{
					string message = ICSecKeywords.InvalidEndTextMessage + endText + ".";
					AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				}
				else
				{
					ValidateFileChecksum(parentNode, true, "ICH_File_Type", nameSpace, ICSecKeywords.eulrEndTag, endText);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Tests the end, not the start, of the text from ExtractAltFolder. It adds an Error when that
	/// text, with null read as empty, does not end with decompositionTagEnd, and no namespace guard
	/// applies.
	/// </summary>
	private int CheckRegionPrefix(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docRegion;
		string componentFolder = ExtractAltFolder(doc) ?? string.Empty;
		if (!componentFolder.EndsWith(ICSecKeywords.decompositionTagEnd))
		{
			string message = ICSecKeywords.InvalidTextMessage + componentFolder + ICSecKeywords.RegionPrefixMessageEnd;
			AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Namespace-guarded form of the same test. Empty text is skipped, a wrong ending gives an
	/// Error with MissingDecompositionMessage, and a correct one goes to ValidateFileChecksum with
	/// true.
	/// </summary>
	private int CheckRegionSuffix(XmlNode parentNode)
	{
		XmlDocument doc = GetSubmissionFrame().Submission.docRegion;
		string nameSpace = XMLQuery.GetOriginalAttribute(doc.DocumentElement, ICSecKeywords.NamespaceAttr);
		bool attrExists = nameSpace != null;
		if (attrExists)
		{
			string componentFolder = ExtractAltFolder(doc);
			if (!TextOption.IsEmpty(componentFolder))
			{
				if (!componentFolder.EndsWith(ICSecKeywords.decompositionTagEnd))
				{
					string message = ICSecKeywords.MissingDecompositionMessage + componentFolder + ".";
					AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				}
				else
				{
					ValidateFileChecksum(parentNode, true, "ICH_File_Type", nameSpace, ICSecKeywords.decompositionTagEnd, componentFolder);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Reports as Information each file in the sequence folder whose name, under
	/// TextOption.TextEquals, matches neither the submission nor the checksum name. The existence
	/// check comes first because DirectoryInfo.GetFiles throws on a missing folder. Example: the
	/// two expected files plus notes.txt give one message.
	/// </summary>
	private int CheckExtraSequenceFiles(XmlNode parentNode)
	{
		string sequenceFolder = GetSubmissionFrame().sequenceFolderPath;
		bool folderExists = FileSystemOptions.VerifyFolderExists(sequenceFolder);
		if (folderExists)
		{
			DirectoryInfo di = new DirectoryInfo(sequenceFolder);
			FileInfo[] folderFiles = di.GetFiles();
			if (folderFiles != null && folderFiles.Length != 0)
			{
				for (int j = 0; j < folderFiles.Length; j++)
				{
					string name = folderFiles[j].Name;
					if (!TextOption.TextEquals(name, ICSecKeywords.ICHSubmissionFileName) && !TextOption.TextEquals(name, ICSecKeywords.ICHChecksumFileName))
					{
						string message = ICSecKeywords.UnwantedSequenceFileMessage + name;
						AppendMessageElement(parentNode, message, MessageSeverity.Information, sequenceFolder);
					}
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Region counterpart of CheckSequenceRegionVersion, run only when the review file exists.
	/// </summary>
	private int CheckRegionVersionValue(XmlNode parentNode)
	{
		string fileName = ICSecKeywords.ICHReviewFileName;
		string filepath_review = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		bool fileExists = FileSystemOptions.VerifyFileExists(filepath_review);
		if (fileExists)
		{
			ValidateFileChecksum(parentNode, false, "ICH_File_Type", GetContext().GetSubmissionFrame().Submission.RegVersion, ICSecKeywords.ICHReviewFileCaseName, fileName);
		}

		return parentNode.ChildNodes.Count;
	}

	/// <summary>
	/// Acts only when Get4DigitSequenceFolders returns exactly one folder for the application
	/// folder. If that folder's name equals the current sequence number and the number is not
	/// newSequenceName, one Error is added. Example: a single matching folder whose number differs
	/// from newSequenceName gives the error, while zero or two folders give nothing.
	/// </summary>
	private int CheckSequenceFolderCount(XmlNode parentNode)
	{
		eCTDQuery query = new eCTDQuery();
		List<string> seqFolders = query.Get4DigitSequenceFolders(GetContext().sequenceInfo.applicationFolder);
		bool folderExists = seqFolders.Count == 1;
		if (folderExists)
		{
			string currentSeqFolder = seqFolders[0];
			bool folderVersionExists = TextOption.TextEquals(currentSeqFolder, GetContext().sequenceInfo.sequenceNum);
			if (folderVersionExists)
			{
				bool isNewSequence = !TextOption.TextEquals(GetContext().sequenceInfo.sequenceNum, ICSecKeywords.newSequenceName);
				if (isNewSequence)
				{
					string message = "Sequence folder name should not have any numbers in this sequence - " + GetContext().sequenceInfo.sequenceNum;
					AppendMessageElement(parentNode, message, MessageSeverity.Error, null);
				}
			}
		}

		return parentNode.ChildNodes.Count;
	}
}
