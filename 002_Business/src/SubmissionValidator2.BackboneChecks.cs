/*
 * Runs backbone checks over a submission. Each Check method reads the regional or ICH XML
 * document, the sequence folder on disk, or fields from the shared submission frame. For every
 * rule broken it appends a message element to the caller's result node xs_ax, and it returns that
 * node's child count. Several checks pull folder and file names out of the raw XML text with the
 * Extract helpers rather than through XPath. Many then pass a name to CheckFileChecksum, which
 * compares a file's MD5 against a reference looked up in the settings checksum list. Checks keyed
 * on RegionalSequenceType do nothing when that attribute is absent, except
 * CheckRegionFolderPresent, which reports it.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
	/// <summary>
	/// Builds a fixed lookup from paths relative to the sequence folder to a name. Four of the ten
	/// entries map to an empty string. Dictionary.Add throws on a duplicate key, so any new entry
	/// needs a distinct path.
	/// </summary>
	private Dictionary<string, string> BuildFieldNameMap()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("SequenceFolder/", "SequenceFolder");
		dictionary.Add("SequenceFolder/Regional", "Regional");
		dictionary.Add("SequenceFolder/SentMessage", "SequenceFolder");
		dictionary.Add("SequenceFolder/Regional/eList", "Regional");
		dictionary.Add("SequenceFolder/Regional/EMAIL", "eList");
		dictionary.Add("SequenceFolder/Regional/EMAIL/eList.txt", "EMAIL");
		dictionary.Add("SequenceFolder/Regional/Firm1", string.Empty);
		dictionary.Add("SequenceFolder/Regional/Submit", string.Empty);
		dictionary.Add("SequenceFolder/Regional/Submit/Firm1", string.Empty);
		dictionary.Add("SequenceFolder/Regional/Submit/Firm1/PRIDOM_eList.txt", string.Empty);
		return dictionary;
	}

	/// <summary>
	/// Gathers apiKind/dataValue pairs from the specifiedAttribute elements of every *.ik_msg file
	/// in the SentMessage subfolder. If that folder is missing, the result is an empty dictionary.
	/// </summary>
	private Dictionary<string, string> LoadSequenceFileAttributes()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		string text = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, "SentMessage");
		if (FileSystemOptions.VerifyFolderExists(text))
		{
			List<string> allFilesFromFolderNoSort = FileSystemOptions.GetAllFilesFromFolderNoSort(text, "*.ik_msg");
			int i = 0;
			while (i < allFilesFromFolderNoSort.Count)
			{
				string text2 = allFilesFromFolderNoSort[i];
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(text2);
					XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("specifiedAttribute");
					for (int j = 0; j < elementsByTagName.Count; j++)
					{
						XmlNode xmlNode = elementsByTagName[j];
						string text3 = XMLQuery.GetAttribute(xmlNode, "apiKind");
						string attribute = XMLQuery.GetAttribute(xmlNode, "dataValue");
						// Keys are lowercased and trimmed before the duplicate test. "Type" and "
						// type" from two files therefore collide, and the first value read is
						// kept.
						text3 = text3.ToLower().Trim();
						if (!dictionary.ContainsKey(text3))
						{
							dictionary.Add(text3, attribute);
						}
					}
				}
				catch
				{
				}
				i++;
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Like every check in this class, the result is xs_ax.ChildNodes.Count after the check runs.
	/// That count includes children the node already had, not just the ones this call added.
	/// </summary>
	private int CheckRegionNodesPresent(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		XmlNodeList xmlNodeList = XMLQuery.XSelectNodes(docRegion, "/RegionalMessage/MessageDetail/ESD/ICHSubmissions/ICHSubmission");
		// A null result and an empty selection are treated alike: both mean no ICHSubmission
		// element was found.
		if (xmlNodeList == null || xmlNodeList.Count <= 0)
		{
			string text = "Region";
			AppendElement(xs_ax, text);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Checks RequestedApplication children under both RelatedTransactions and
	/// RequestedApplications in the regional document. A missing container or an empty list appends
	/// "Region". Each child whose RecordType does not match "Applicant" appends its own message
	/// naming the RecordType and its parent element.
	/// </summary>
	private int CheckRegionSectionAttributes(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		XmlNode xmlNode = docRegion.SelectSingleNode("/RegionalMessage/MessageDetail/ESD/RequestedApplications");
		XmlNode xmlNode2 = docRegion.SelectSingleNode("/RegionalMessage/MessageDetail/ESD/RelatedTransactions");
		XmlNodeList xmlNodeList = null;
		XmlNodeList xmlNodeList2 = null;
		if (xmlNode != null)
		{
			xmlNodeList2 = xmlNode.SelectNodes("RequestedApplication");
		}
		if (xmlNode2 != null)
		{
			xmlNodeList = xmlNode2.SelectNodes("RequestedApplication");
		}
		string text;
		// This first block reads xmlNodeList, which was selected under RelatedTransactions. The
		// second block reads xmlNodeList2, selected under RequestedApplications.
		if (xmlNodeList == null || xmlNodeList.Count <= 0)
		{
			text = "Region";
			AppendElement(xs_ax, text);
		}
		else
		{
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				XmlNode xmlNode3 = xmlNodeList[i];
				string attribute = XMLQuery.GetAttribute(xmlNode3, "RecordType");
				if (!TextOption.TextEquals(attribute, "Applicant"))
				{
					string text2 = "RecordType=" + attribute + " Parent=" + xmlNode3.ParentNode.Name;
					AppendElement(xs_ax, text2);
				}
			}
		}
		string text3;
		if (xmlNodeList2 == null || xmlNodeList2.Count <= 0)
		{
			text3 = "Region";
			AppendElement(xs_ax, text3);
		}
		else
		{
			for (int j = 0; j < xmlNodeList2.Count; j++)
			{
				XmlNode xmlNode4 = xmlNodeList2[j];
				string attribute2 = XMLQuery.GetAttribute(xmlNode4, "RecordType");
				if (!TextOption.TextEquals(attribute2, "Applicant"))
				{
					string text4 = "RecordType=" + attribute2 + " Parent=" + xmlNode4.ParentNode.Name;
					AppendElement(xs_ax, text4);
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Flags the ICH document when ICHSubmission has more than one SubmissionUnit child. A null
	/// list, zero children or exactly one child all pass.
	/// </summary>
	private int CheckIchDuplicateChildren(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		XmlNode singleChild = XMLQuery.GetSingleChild(docICH, "ICHSubmission");
		List<XmlNode> multipleChildren = XMLQuery.GetMultipleChildren(singleChild, "SubmissionUnit");
		string text;
		if (multipleChildren != null && multipleChildren.Count > 1)
		{
			text = "Region";
			AppendElement(xs_ax, text);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Runs only when RegionalSequenceType is exactly "INIT". A folder name that cannot be
	/// extracted becomes an empty string, which fails the "SEQ_" prefix test and is reported.
	/// </summary>
	private int CheckIchPrefix(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docICH.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			if (originalAttribute == "INIT")
			{
				string text = ExtractSequenceFolder(docICH) ?? string.Empty;
				if (!text.StartsWith("SEQ_"))
				{
					string text2 = "SequenceID=" + text + ">";
					AppendElement(xs_ax, text2);
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Same gate and null handling as CheckIchPrefix, but it tests for the "_0001" ending instead.
	/// </summary>
	private int CheckIchSuffix(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docICH.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			if (originalAttribute == "INIT")
			{
				string text = ExtractSequenceFolder(docICH) ?? string.Empty;
				if (!text.EndsWith("_0001"))
				{
					string text2 = "SequenceID=" + text + ">";
					AppendElement(xs_ax, text2);
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Any RegionalSequenceType other than "INIT" is itself reported. For "INIT", an empty
	/// extracted folder name passes silently. A name ending in "_0001" goes on to the checksum
	/// test, keyed by suffix "_0001" and resolved under the sequence folder.
	/// </summary>
	private int CheckIchValue(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docICH.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			if (originalAttribute != "INIT")
			{
				string text = "RegionalSequenceType=" + originalAttribute + " Check not in INIT case.";
				AppendElement(xs_ax, text);
			}
			else
			{
				string text2 = ExtractSequenceFolder(docICH);
				if (!TextOption.IsEmpty(text2))
				{
					if (!text2.EndsWith("_0001"))
					{
						string text3 = "SequenceID=" + text2 + ">";
						AppendElement(xs_ax, text3);
					}
					else
					{
						CheckFileChecksum(xs_ax, false, "RegionalSequenceType", originalAttribute, "_0001", text2);
					}
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Verifies that a name taken from the XML resolves inside an expected subfolder of the
	/// sequence folder's Regional folder. With region_node set, the expected subfolder is Firm1;
	/// otherwise it is Submit. name_only chooses the source: the regional document resolved from
	/// RegionalBackboneFolder, or the ICH document resolved from the sequence folder.
	/// </summary>
	private int ValidateDocumentPath(XmlNode xs_ax, bool name_only, bool region_node)
	{
		string text = string.Empty;
		string text2 = string.Empty;
		string text3 = GetContext().sequenceInfo.sequenceFolder;
		string text4 = PathOptions.Combine(text3, "Regional");
		if (!name_only)
		{
			XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
			if (region_node)
			{
				text4 = PathOptions.Combine(text4, "Firm1");
				text = (ExtractSequenceFolder(docICH) ?? string.Empty);
			}
			else
			{
				text4 = PathOptions.Combine(text4, "Submit");
				text = (ExtractIchFileName(docICH) ?? string.Empty);
			}
		}
		else
		{
			// Only the base for the extracted name changes here. The expected prefix in text4 is
			// still built from the sequence folder, so both folders must share that root for the
			// check to pass.
			text3 = GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder;
			XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
			if (region_node)
			{
				text = (ExtractRegionFolderName(docRegion) ?? string.Empty);
				text4 = PathOptions.Combine(text4, "Firm1");
			}
			else
			{
				text = (ExtractRegionFileName(docRegion) ?? string.Empty);
				text4 = PathOptions.Combine(text4, "Submit");
			}
		}
		// The raw extracted name is saved before it is turned into a full path, so the message
		// shows the value as it appeared in the XML.
		text2 = text;
		text = PathOptions.Combine(text3, text);
		text = PathOptions.GetCanonicalPath(text);
		string pathKey = PathOptions.GetPathKey(text);
		string pathKey2 = PathOptions.GetPathKey(text4);
		// The two path keys are compared as lowercased, trimmed prefixes. For example, a key
		// ending in regional\firm1\x passes against a prefix ending in regional\firm1, while one
		// under regional\submit fails. Both branches below append the same message.
		if (!pathKey.ToLower().Trim().StartsWith(pathKey2.ToLower().Trim()))
		{
			if (region_node)
			{
				string text5 = "SequenceID=" + text2 + ">";
				AppendElement(xs_ax, text5);
			}
			else
			{
				string text6 = "SequenceID=" + text2 + ">";
				AppendElement(xs_ax, text6);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Has no RegionalSequenceType gate. An empty or unextractable file name fails the "PRIDOM_"
	/// test and is reported.
	/// </summary>
	private int CheckIchLeadingText(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string text = ExtractIchFileName(docICH) ?? string.Empty;
		if (!text.StartsWith("PRIDOM_"))
		{
			string text2 = "SequenceID=" + text + ">";
			AppendElement(xs_ax, text2);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Has no RegionalSequenceType gate. The name must end with "_eList.txt", and the comparison is
	/// case-sensitive.
	/// </summary>
	private int CheckIchTrailingText(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string text = ExtractIchFileName(docICH) ?? string.Empty;
		if (!text.EndsWith("_eList.txt"))
		{
			string text2 = "SequenceID=" + text + ">";
			AppendElement(xs_ax, text2);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// For "INIT" only, checksums the ICH file name under the sequence folder against the reference
	/// keyed by suffix "_eList.txt". The name's prefix and suffix are not re-tested here.
	/// </summary>
	private int CheckIchRelatedValue(XmlNode xs_ax)
	{
		XmlDocument docICH = GetSubmissionFrame().Submission.docICH;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docICH.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			if (originalAttribute == "INIT")
			{
				string text = ExtractIchFileName(docICH);
				CheckFileChecksum(xs_ax, false, "RegionalSequenceType", originalAttribute, "_eList.txt", text);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Existence is checked under SequenceFolderPath, unlike CheckFileChecksum, which resolves leaf
	/// paths from sequenceInfo.sequenceFolder.
	/// </summary>
	private int CheckSequenceFileExists2(XmlNode xs_ax)
	{
		string fileName = "eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		string message;
		if (!FileSystemOptions.VerifyFileExists(filePath))
		{
			message = "fileName=" + fileName + " not exist.";
			AppendElement(xs_ax, message);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckSequenceFileName(XmlNode xs_ax)
	{
		string fileName = "eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		if (FileSystemOptions.VerifyFileExists(filePath))
		{
			string actualFileNameFromFolder = FileSystemOptions.GetActualFileNameFromFolder(filePath);
			// The != comparison is ordinal and case-sensitive, so any difference in letter case
			// between the name returned from disk and "eList.txt" is reported.
			if (actualFileNameFromFolder != "eList.txt")
			{
				string message = "fileName=" + actualFileNameFromFolder + " not equal to eList.txt";
				AppendElement(xs_ax, message);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckSequenceFileVersion(XmlNode xs_ax)
	{
		string fileName = "eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		if (FileSystemOptions.VerifyFileExists(filePath))
		{
			// Runs only if eList.txt exists under SequenceFolderPath. The version level of the
			// checksum lookup comes from the submission's RegVersion, and the suffix key is the
			// full name "eList.txt". The leaf path is the bare file name, which CheckFileChecksum
			// joins to the sequence folder.
			CheckFileChecksum(xs_ax, false, "RegionalSequenceType", GetContext().GetSubmissionFrame().Submission.RegVersion, "eList.txt", fileName);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Mirrors CheckSequenceFileExists2 for PRIDOM_eList.txt.
	/// </summary>
	private int CheckSecondaryFileExists(XmlNode xs_ax)
	{
		string fileName = "PRIDOM_eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		string message;
		if (!FileSystemOptions.VerifyFileExists(filePath))
		{
			message = "fileName=" + fileName + " not exist.";
			AppendElement(xs_ax, message);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckSecondaryFileName(XmlNode xs_ax)
	{
		string fileName = "PRIDOM_eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		if (FileSystemOptions.VerifyFileExists(filePath))
		{
			string actualFileNameFromFolder = FileSystemOptions.GetActualFileNameFromFolder(filePath);
			// Ordinal, case-sensitive comparison against the exact expected name, as in
			// CheckSequenceFileName.
			if (actualFileNameFromFolder != "PRIDOM_eList.txt")
			{
				string message = "fileName=" + actualFileNameFromFolder + " not in required format.";
				AppendElement(xs_ax, message);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckSecondaryFileVersion(XmlNode xs_ax)
	{
		string fileName = "PRIDOM_eList.txt";
		string filePath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.SequenceFolderPath, fileName);
		if (FileSystemOptions.VerifyFileExists(filePath))
		{
			// Same lookup as CheckSequenceFileVersion, but with "PRIDOM_eList.txt" as both the
			// suffix key and the leaf path.
			CheckFileChecksum(xs_ax, false, "RegionalSequenceType", GetContext().GetSubmissionFrame().Submission.RegVersion, "PRIDOM_eList.txt", fileName);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// The only check here that reports a missing RegionalSequenceType. The folder name is examined
	/// only when the attribute is present, so at most one message is added.
	/// </summary>
	private int CheckRegionFolderPresent(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "RegionalSequenceType");
		string text;
		string text2;
		if (originalAttribute == null)
		{
			text = "SubmissionType attribute missing";
			AppendElement(xs_ax, text);
		}
		else
		{
			text2 = ExtractRegionFolderName(docRegion);
			if (TextOption.IsEmpty(text2))
			{
				string text3 = "Message FileName missing";
				AppendElement(xs_ax, text3);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckRegionFolderValue(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			// Only the "RAI-RESPONSE" and "ASYNC-REPLY" types are checked further; any other value
			// is reported. An empty folder name passes. A non-empty one must end with "-EU.xml" or
			// "-US.xml", compared case-sensitively.
			if (originalAttribute != "RAI-RESPONSE" && originalAttribute != "ASYNC-REPLY")
			{
				string text = "SubmissionType=" + originalAttribute + " Check not in RAI-Resp case.";
				AppendElement(xs_ax, text);
			}
			else
			{
				string text2 = ExtractRegionFolderName(docRegion);
				if (!TextOption.IsEmpty(text2))
				{
					if (!text2.EndsWith("-EU.xml") && !text2.EndsWith("-US.xml"))
					{
						string text3 = "SequenceID=" + text2 + ">";
						AppendElement(xs_ax, text3);
					}
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckRegionFolderPath(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string text = ExtractRegionFolderName(docRegion);
		// Normalises case and separators before the prefix test. For example,
		// \XX\LeafId\SequenceFolder\a becomes /xx/leafid/sequencefolder/a and passes. The message
		// still quotes the original text.
		string text2 = text.ToLower().Replace('\\', '/');
		string text3;
		if (!text2.StartsWith("/xx/leafid/sequencefolder/"))
		{
			text3 = "Filename=" + text + ">";
			AppendElement(xs_ax, text3);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Unlike CheckRegionFolderText, this check turns an unextractable name into an empty string,
	/// which fails the "_EU" test and is reported.
	/// </summary>
	private int CheckRegionFolderSuffix(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			string text = ExtractRegionFolderName(docRegion) ?? string.Empty;
			if (!text.EndsWith("_EU"))
			{
				string text2 = "SequenceID=" + text + ">";
				AppendElement(xs_ax, text2);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Empty names pass. Names ending in "_EU" are checksummed with name_only true, so the file
	/// resolves under RegionalBackboneFolder.
	/// </summary>
	private int CheckRegionFolderText(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			string text = ExtractRegionFolderName(docRegion);
			if (!TextOption.IsEmpty(text))
			{
				if (!text.EndsWith("_EU"))
				{
					string text2 = "SequenceID=" + text + ">";
					AppendElement(xs_ax, text2);
				}
				else
				{
					CheckFileChecksum(xs_ax, true, "RegionalSequenceType", originalAttribute, "_EU", text);
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Has no RegionalSequenceType gate, so an empty extracted name is reported.
	/// </summary>
	private int CheckRegionFileSuffix(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string text = ExtractRegionFileName(docRegion) ?? string.Empty;
		string text2;
		if (!text.EndsWith("_0001"))
		{
			text2 = "SequenceID=" + text + ">";
			AppendElement(xs_ax, text2);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Mirrors CheckRegionFolderText, using the region file name and the "_0001" suffix key.
	/// </summary>
	private int CheckRegionFileText(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string originalAttribute = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "RegionalSequenceType");
		if (originalAttribute != null)
		{
			string text = ExtractRegionFileName(docRegion);
			if (!TextOption.IsEmpty(text))
			{
				if (!text.EndsWith("_0001"))
				{
					string text2 = "SequenceID=" + text + ">";
					AppendElement(xs_ax, text2);
				}
				else
				{
					CheckFileChecksum(xs_ax, true, "RegionalSequenceType", originalAttribute, "_0001", text);
				}
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckRegionFilePath(XmlNode xs_ax)
	{
		XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string text = ExtractRegionFileName(docRegion);
		string text2 = text.ToLower().Replace('\\', '/');
		string text3;
		if (!text2.StartsWith("/xx/leafid/sequencefolder/"))
		{
			text3 = "Submit=" + text + ">";
			AppendElement(xs_ax, text3);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Scrapes a value from the document's serialized XML rather than through XPath, and returns an
	/// empty string if any step finds nothing or throws. It keeps the text before the first closing
	/// LogisticalOrganizationNameText tag, then the span from "Region=" to the next double quote.
	/// Within that span it takes what lies between the first and the last '&gt;'. Example:
	/// Region=a&gt;SEQ_1&gt;b"… gives Region=a&gt;SEQ_1&gt;b, then SEQ_1&gt;b, then SEQ_1.
	/// </summary>
	private string ExtractSequenceFolder(XmlDocument document)
	{
		string text = string.Empty;
		try
		{
			string outerXml = document.OuterXml;
			string value = "</gov.fda.regulatedproduct.LogisticalOrganizationNameText>";
			// If the closing tag is absent, IndexOf returns -1 and Substring throws. The catch
			// then leaves the result empty.
			int num = outerXml.IndexOf(value);
			string text2 = outerXml.Substring(0, num);
			num = text2.IndexOf("Region=");
			// The num > 0 tests mean that a match at index 0 is treated the same as no match.
			if (num > 0)
			{
				string text3 = text2.Substring(num);
				num = text3.IndexOf("\"");
				if (num > 0)
				{
					string text4 = text3.Substring(0, num);
					num = text4.IndexOf(">");
					if (num > 0)
					{
						string text5 = text4.Substring(num + 1);
						num = text5.LastIndexOf(">");
						if (num > 0)
						{
							text = text5.Substring(0, num);
						}
					}
				}
			}
		}
		catch
		{
		}
		return text;
	}

	/// <summary>
	/// Same scraping as ExtractSequenceFolder, but the search is bounded by the first closing
	/// DistributionText tag.
	/// </summary>
	private string ExtractRegionFolderName(XmlDocument document)
	{
		string text = string.Empty;
		try
		{
			string outerXml = document.OuterXml;
			string value = "</gov.fda.regulatedproduct.DistributionText>";
			int num = outerXml.IndexOf(value);
			string text2 = outerXml.Substring(0, num);
			num = text2.IndexOf("Region=");
			if (num > 0)
			{
				string text3 = text2.Substring(num);
				num = text3.IndexOf("\"");
				if (num > 0)
				{
					string text4 = text3.Substring(0, num);
					num = text4.IndexOf(">");
					if (num > 0)
					{
						string text5 = text4.Substring(num + 1);
						num = text5.LastIndexOf(">");
						if (num > 0)
						{
							text = text5.Substring(0, num);
						}
					}
				}
			}
		}
		catch
		{
		}
		return text;
	}

	/// <summary>
	/// Within the text before the first closing DistributionText tag, requires "SequenceNumber="
	/// and a later double quote. It then takes everything after Submit="true"&gt; up to the last
	/// '&gt;' of that remainder. For example, a remainder of A&gt;B&gt; yields A&gt;B. It returns
	/// empty on any miss or exception.
	/// </summary>
	private string ExtractRegionFileName(XmlDocument document)
	{
		string text = string.Empty;
		try
		{
			string outerXml = document.OuterXml;
			string value = "</gov.fda.regulatedproduct.DistributionText>";
			int num = outerXml.IndexOf(value);
			string text2 = outerXml.Substring(0, num);
			num = text2.IndexOf("SequenceNumber=");
			if (num > 0)
			{
				string text3 = text2.Substring(num);
				num = text3.IndexOf("\"");
				if (num > 0)
				{
					string text4 = text3;
					string text5 = "Submit=\"true\">";
					num = text4.IndexOf(text5);
					if (num > 0)
					{
						string text6 = text4.Substring(num + text5.Length);
						num = text6.LastIndexOf(">");
						if (num > 0)
						{
							text = text6.Substring(0, num);
						}
					}
				}
			}
		}
		catch
		{
		}
		return text;
	}

	/// <summary>
	/// Same scraping as ExtractRegionFileName, but bounded by the first closing
	/// LogisticalOrganizationNameText tag, and used on the ICH document.
	/// </summary>
	private string ExtractIchFileName(XmlDocument document)
	{
		string text = string.Empty;
		try
		{
			string outerXml = document.OuterXml;
			string value = "</gov.fda.regulatedproduct.LogisticalOrganizationNameText>";
			int num = outerXml.IndexOf(value);
			string text2 = outerXml.Substring(0, num);
			num = text2.IndexOf("SequenceNumber=");
			if (num > 0)
			{
				string text3 = text2.Substring(num);
				num = text3.IndexOf("\"");
				if (num > 0)
				{
					string text4 = text3;
					string text5 = "Submit=\"true\">";
					num = text4.IndexOf(text5);
					if (num > 0)
					{
						string text6 = text4.Substring(num + text5.Length);
						num = text6.LastIndexOf(">");
						if (num > 0)
						{
							text = text6.Substring(0, num);
						}
					}
				}
			}
		}
		catch
		{
		}
		return text;
	}

	/// <summary>
	/// Reports the leaf operation unless TextEqualsWithCase matches it to "Applicant".
	/// </summary>
	private int CheckRegLeafOperation(XmlNode xs_ax)
	{
		string regLeafOperation = GetSubmissionFrame().Submission.regLeafOperation;
		string text;
		if (!TextOption.TextEqualsWithCase(regLeafOperation, "Applicant"))
		{
			text = "SearchType=" + regLeafOperation + ">";
			AppendElement(xs_ax, text);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	private int CheckRegLeafHref(XmlNode xs_ax)
	{
		string regLeafHref = GetSubmissionFrame().Submission.regLeafHref;
		// The expected fragment is built from the application's Region and lowercased. For Region
		// "EU" it becomes /ictd/lorem/eu/1. string.Contains is ordinal and case-sensitive, so the
		// href must contain that fragment in lowercase.
		string text = "/iCTD/Lorem/" + GetContext().sequenceInfo.appRecord.Region + "/1";
		text = text.ToLower();
		string text2;
		if (!regLeafHref.Contains(text))
		{
			text2 = "Href=" + regLeafHref + ">";
			AppendElement(xs_ax, text2);
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}

	/// <summary>
	/// Compares a file's MD5 with a reference from the settings checksum list. The lookup walks
	/// three levels: Directory with RequestType equal to attrs, then RegistrationNumber equal to
	/// vers, then FileName equal to sufx. If the final node is not found, the reference stays an
	/// empty string.
	/// </summary>
	private int CheckFileChecksum(XmlNode xs_ax, bool name_only, string attrs, string vers, string sufx, string leaf_path)
	{
		string fullPath = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, leaf_path);
		// With name_only, the leaf path resolves under RegionalBackboneFolder instead of the
		// sequence folder.
		if (name_only)
		{
			fullPath = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder, leaf_path);
		}
		XmlDocument xmlDocument = GetSettingsFrame().GetChecksumListXML();
		XmlNode singleChildWithAttribute = XMLQuery.GetSingleChildWithAttribute(xmlDocument.DocumentElement, "Directory", "RequestType", attrs);
		XmlNode singleChildWithAttribute2 = XMLQuery.GetSingleChildWithAttribute(singleChildWithAttribute, "RegistrationNumber", "RequestType", vers);
		XmlNode singleChildWithAttribute3 = XMLQuery.GetSingleChildWithAttribute(singleChildWithAttribute2, "FileName", "RequestType", sufx);
		string empty = string.Empty;
		if (singleChildWithAttribute3 != null)
		{
			empty = XMLQuery.GetAttribute(singleChildWithAttribute3, "MD5");
		}
		ChecksumOptions checksumOptions = new ChecksumOptions();
		// A missing file adds nothing, so callers check existence separately.
		if (FileSystemOptions.VerifyFileExists(fullPath))
		{
			string mD5OfFile = checksumOptions.GetMD5OfFile(fullPath);
			if (!TextOption.TextEquals(empty, mD5OfFile))
			{
				string text = "leafPath=" + leaf_path + " checksum actual=" + mD5OfFile + " reference=" + empty + ".";
				// Mismatches go through AddErrorNode, while the other checks append through
				// AppendElement. The message carries both hashes, for example actual=… reference=
				// when no reference was found.
				AddErrorNode(xs_ax, text);
			}
		}
		int count = xs_ax.ChildNodes.Count;
		return count;
	}
}
