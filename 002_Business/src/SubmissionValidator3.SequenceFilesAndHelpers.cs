using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
	/// <summary>
	/// Adds a checksum check only when the ICH backbone root declares regionNationality "GB"; a
	/// missing attribute or any other value adds nothing. Returns the total child count of the
	/// response node, not the number added here.
	/// </summary>
	private int CheckIchAttribute(XmlNode mod1Rsponse)
	{
		XmlDocument xml = GetSubmissionFrame().Submission.docICH;

		string regntn = XMLQuery.GetOriginalAttribute(xml.DocumentElement, "regionNationality");
		bool check1 = regntn != null;
		if ( check1 && regntn == "GB" )
		{
			string orgAddress = this.ReadIchCodeFromXml(xml);
			VerifyChecksumEntry(mod1Rsponse, false, "MOD", regntn, "GB", orgAddress);
		}

		int res = mod1Rsponse.ChildNodes.Count;

		return res;
	}

	/// <summary>
	/// Reads organizationIdentifier from the first custodian start tag by scanning the raw OuterXml
	/// text, so attribute order, quoting and whitespace in the serialized form decide the result.
	/// Returns empty when any marker is absent.
	/// </summary>
	private string ReadIchCodeFromXml(XmlDocument xml)
	{
		string outcome = string.Empty;

		try
		{
			string a = xml.OuterXml;
			string bPullRsp = "</custodian>";
			// If the closing custodian tag is missing, cPos is -1, Substring throws, and the empty
			// catch turns that into an empty result.
			int cPos = a.IndexOf(bPullRsp);
			string b = a.Substring(0, cPos);

			cPos = b.IndexOf("<custodian");
			// The test is "> 0", not ">= 0", so a match at position 0 is treated as absent; the
			// document element always precedes custodian in practice.
			bool check = cPos > 0;
			if ( check )
			{
				string c = b.Substring(cPos);
				cPos = c.IndexOf(">");
				bool check1 = cPos > 0;
				if ( check1 )
				{
					string d = c.Substring(0, cPos);

					string pref = "organizationIdentifier";
					cPos = d.IndexOf(pref);
					bool check2 = cPos > 0;
					if ( check2)
					{
						// Keeps everything after the attribute's opening quote up to the last double
						// quote in the tag, so the result is the bare value. With
						// organizationIdentifier="X1" the result is X1.
						string eOrgCode = d.Substring(cPos + pref.Length);
						eOrgCode = eOrgCode.Substring(eOrgCode.IndexOf('"') + 1);
						// LastIndexOf picks the final quote in the tag; if another attribute
						// follows, its text ends up in the result too.
						cPos = eOrgCode.LastIndexOf('"');
						bool check3 = cPos > 0;
						if ( check3 )
						{
							outcome = eOrgCode.Substring(0, cPos);
						}
					}
				}
			}
		}
		catch
		{
		}

		return outcome;
	}

	/// <summary>
	/// Each check below returns the running child count of mod1Rsponse, so callers see the total
	/// after the check rather than a per-check delta.
	/// </summary>
	private int ReportMissingSequenceFile(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500112);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( !elementFound )
		{
			string errString = "missing file '" + tFile + "'";
			AppendErrorElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportSequenceFileName(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500112);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( elementFound )
		{
			// The existence probe may ignore case; comparing the name as stored in the folder
			// against the exact expected spelling is what detects casing errors.
			string actFile = FileSystemOptions.GetActualFileNameFromFolder(dFile);
			// The expected exact spelling comes from a different table entry than the one used to
			// build the path, so the two must stay case-insensitively equal or every run reports a
			// casing error.
			bool check1 = actFile != StringTable.zd(1595500111);
			if ( check1 )
			{
				string errString = "wrong casing for '" + actFile + "'";
				AppendErrorElement(mod1Rsponse, errString);
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int AddSequenceRegVersionError(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500112);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		// The version check runs only if the file exists; a missing file is already reported by
		// ReportMissingSequenceFile, so running both checks does not report it twice.
		if ( elementFound )
		{
			VerifyChecksumEntry(mod1Rsponse, false, "ITEM", GetFrameSource().GetSubmissionFrame().Submission.RegVersion, StringTable.zd(1595500111), tFile);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportMissingBackupFile(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500085);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( !elementFound )
		{
			string errString = "missing file '" + tFile + "'";
			AppendErrorElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportBackupFileName(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500085);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( elementFound )
		{
			string actFile = FileSystemOptions.GetActualFileNameFromFolder(dFile);
			bool check1 = actFile != StringTable.zd(1595500500);
			if ( check1 )
			{
				string errString = "wrong casing for '" + actFile + "'";
				AppendErrorElement(mod1Rsponse, errString);
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int AddBackupRegVersionError(XmlNode mod1Rsponse)
	{
		string tFile = StringTable.zd(1595500085);
		string dFile = PathOptions.Combine(GetFrameSource().GetSubmissionFrame().Submission.SequenceFolderPath, tFile);
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( elementFound )
		{
			VerifyChecksumEntry(mod1Rsponse, false, "ITEM", GetFrameSource().GetSubmissionFrame().Submission.RegVersion, StringTable.zd(1595500500), tFile);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportFileCaseMismatch(XmlNode mod1Rsponse)
	{
		DirectoryInfo dir = new DirectoryInfo(GetFrameSource().sequenceInfo.sequenceFolder);

		FileInfo[] files = dir.GetFiles();
		bool check = files != null;
		if ( check )
		{
			for ( int i = 0 ; i < files.Length ; i ++ )
			{
				FileInfo file = files[i];

				// The case-insensitive match finds the file, and the case-sensitive test flags it.
				// The loop stops at the first match, so at most one message is added.
				bool check1 = TextOption.TextEquals(file.Name, "index.xml");
				if ( check1 )
				{
					bool check2 = !TextOption.TextEqualsWithCase(file.Name, "index.xml");
					if ( check2 )
					{
						// This is added through AppendMessageElement, unlike the missing-file
						// checks, which use AppendErrorElement.
						string errString = "wrong casing for " + file.Name + "";
						AppendMessageElement(mod1Rsponse, errString);
					}

					break;
				}
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportMissingIndexFile(XmlNode mod1Rsponse)
	{
		string dFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, "index-md5.txt");
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( !elementFound )
		{
			string errString = "missing md5-file";
			AppendErrorElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportIndexFileName(XmlNode mod1Rsponse)
	{
		string dFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, "index-md5.txt");
		bool elementFound = FileSystemOptions.VerifyFileExists(dFile);
		if ( elementFound )
		{
			string actFile = FileSystemOptions.GetActualFileNameFromFolder(dFile);
			bool check1 = actFile != "index-md5.txt";
			if ( check1 )
			{
				string errString = "wrong casing for '" + actFile + "'";
				AppendErrorElement(mod1Rsponse, errString);
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportUnexpectedFiles(XmlNode mod1Rsponse)
	{
		string folder = GetSubmissionFrame().sequenceFolderPath;
		bool folderFound = FileSystemOptions.VerifyFolderExists(folder);
		if ( folderFound )
		{
			DirectoryInfo dir = new DirectoryInfo(folder);

			FileInfo[] files = dir.GetFiles();
			// Every file other than index.xml and index-md5.txt is reported on its own line, so N
			// extra files give N errors. Names are compared without case, so casing is left to the
			// name checks.
			bool check = files != null && files.Length != 0;
			if ( check )
			{
				for ( int i = 0 ; i < files.Length ; i ++ )
				{
					string fName = files[i].Name;

					bool check1 = !TextOption.TextEquals(fName, "index.xml") && !TextOption.TextEquals(fName, "index-md5.txt");
					if ( check1 )
					{
						string errString = StringTable.zd(1595458410) + fName;
						AppendErrorElement(mod1Rsponse, errString);
					}
				}
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	/// <summary>
	/// regional selects the ICH or the regional document, and primary selects which leaf reference
	/// is read. An absent reference becomes empty, so the resolved path is just the base folder and
	/// the prefix test decides.
	/// </summary>
	private int ValidateLeafPath(XmlNode mod1Rsponse, bool regional, bool primary)
	{
		string leafPath;
		string leafHref;
		string baseFolder = GetFrameSource().sequenceInfo.sequenceFolder;
		// expectedFolder is always built from the sequence folder, even in the regional branch
		// where baseFolder is switched to the regional backbone folder.
		string expectedFolder = PathOptions.Combine(baseFolder, StringTable.zd(1595418954));

		bool check = !regional;
		if ( check )
		{
			XmlDocument xml = GetSubmissionFrame().Submission.docICH;
			if ( primary )
			{
				expectedFolder = PathOptions.Combine(expectedFolder, StringTable.zd(1595438202));
				leafPath = ParseSubmissionFolder(xml) ?? string.Empty;
			}
			else
			{
				expectedFolder = PathOptions.Combine(expectedFolder, StringTable.zd(1595456955));
				// Uses the custodian organizationIdentifier text as a relative path, as read by
				// ReadIchCodeFromXml.
				leafPath = ReadIchCodeFromXml(xml) ?? string.Empty;
			}
		}
		else
		{
			baseFolder = GetFrameSource().GetSubmissionFrame().Submission.RegionalBackboneFolder;
			XmlDocument xml = GetSubmissionFrame().Submission.docRegion;
			if ( primary )
			{
				leafPath = ParseRegionFolder(xml) ?? string.Empty;
				expectedFolder = PathOptions.Combine(expectedFolder, StringTable.zd(1595438202));
			}
			else
			{
				leafPath = ParseBackboneFolder(xml) ?? string.Empty;
				expectedFolder = PathOptions.Combine(expectedFolder, StringTable.zd(1595456955));
			}
		}

		leafHref = leafPath;
		leafPath = PathOptions.Combine(baseFolder, leafPath);
		// The path is made canonical before its key is taken, so ".." segments in the href are
		// resolved before the prefix test.
		leafPath = PathOptions.GetCanonicalPath(leafPath);
		string leafKey = PathOptions.GetPathKey(leafPath);
		string expectedKey = PathOptions.GetPathKey(expectedFolder);

		// A lowercase prefix match means a path that only shares leading characters with the
		// expected folder, such as a sibling whose name extends it, still passes.
		bool check2 = !leafKey.ToLower().Trim().StartsWith(expectedKey.ToLower().Trim());
		if ( check2 )
		{
			if ( primary )
			{
				// The message shows the raw href as written, not the resolved path.
				string errString = StringTable.zd(1595482806) + leafHref + "\"";
				AppendErrorElement(mod1Rsponse, errString);
			}
			else
			{
				string errString = StringTable.zd(1595482874) + leafHref + "\"";
				AppendErrorElement(mod1Rsponse, errString);
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportMissingRegionalEnding(XmlNode mod1Rsponse)
	{
		XmlDocument xml = GetSubmissionFrame().Submission.docRegion;

		string orgAddress = ParseBackboneFolder(xml) ?? string.Empty;
		// An absent backbone reference becomes empty, which does not end with "##", so it is
		// always reported.
		bool check1 = !orgAddress.EndsWith("##");
		if ( check1 )
		{
			string errString = StringTable.zd(1595482874) + orgAddress + "\"";
			AppendErrorElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;

		return res;
	}

	private int ReportRegionalBackboneNotEmpty(XmlNode mod1Rsponse)
	{
		XmlDocument xml = GetSubmissionFrame().Submission.docRegion;

		string regntn = XMLQuery.GetOriginalAttribute(xml.DocumentElement, "regionNationality");
		bool check1 = regntn != null;
		if ( check1 )
		{
			string orgAddress = this.ParseBackboneFolder(xml);

			// Unlike ReportMissingRegionalEnding, an empty or absent reference is skipped here,
			// and nothing is checked when regionNationality is missing.
			check1 = !TextOption.IsEmpty(orgAddress);
			if ( check1 )
			{
				bool check2 = !orgAddress.EndsWith("##");
				if ( check2 )
				{
					string errString = StringTable.zd(1595482946) + orgAddress + "\"";
					AppendErrorElement(mod1Rsponse, errString);
				}
				else
				{
					VerifyChecksumEntry(mod1Rsponse, true, "ITEM", regntn, "##", orgAddress);
				}
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;

		return res;
	}

	private int ReportBackboneFolderErrors(XmlNode mod1Rsponse)
	{
		string dFolder = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595500476));
		DirectoryInfo dir = new DirectoryInfo(dFolder);

		FileInfo[] files = FileSystemOptions.VerifyFolderExists(dFolder) ? dir.GetFiles() : null;
		bool check = files != null;
		if ( check )
		{
			for ( int i = 0 ; i < files.Length ; i ++ )
			{
				FileInfo file = files[i];

				bool check1 = TextOption.TextEquals(file.Name, StringTable.zd(1595500457));
				if ( check1 )
				{
					// Reported through AppendMessageElement, like the index.xml casing check; the
					// loop stops at the first case-insensitive match.
					bool check2 = !TextOption.TextEqualsWithCase(file.Name, StringTable.zd(1595500457));
					if ( check2 )
					{
						string errString = "wrong casing for " + file.Name + StringTable.zd(1595500355);
						AppendMessageElement(mod1Rsponse, errString);
					}

					break;
				}
			}
		}

		string backbonePath = GetFrameSource().GetSubmissionFrame().Submission.RegionalBackbonePath;
		string expectedPath = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595500319));
		// Compares the resolved backbone file path with the fixed location under the sequence
		// folder; the message quotes regLeafHref.
		bool check3 = !PathOptions.PathEquals(backbonePath, expectedPath);
		if ( check3 )
		{
			string errString = StringTable.zd(1595489358) + GetFrameSource().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595500347);
			AppendMessageElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportBackbonePathMismatch(XmlNode mod1Rsponse)
	{
		string backboneFolder = GetFrameSource().GetSubmissionFrame().Submission.RegionalBackboneFolder;
		string expectedFolder = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595500476));
		bool check = !PathOptions.PathEquals(backboneFolder, expectedFolder);
		if ( check )
		{
			string errString = StringTable.zd(1595489358) + GetFrameSource().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595500347);
			AppendMessageElement(mod1Rsponse, errString);
		}

		int res = mod1Rsponse.ChildNodes.Count;
		return res;
	}

	private int ReportRegionalFileName(XmlNode mod1Rsponse)
	{
		XmlDocument xml = GetSubmissionFrame().Submission.docRegion;

		string regntn = XMLQuery.GetOriginalAttribute(xml.DocumentElement, "regionNationality");
		bool check1 = regntn != null;
		if ( check1 )
		{
			string orgAddress = ParseRegionFolder(xml) ?? string.Empty;

			bool check2 = !orgAddress.EndsWith(StringTable.zd(1595476570));
			if ( check2 )
			{
				string errString = StringTable.zd(1595482806) + orgAddress + "\"";
				AppendErrorElement(mod1Rsponse, errString);
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;

		return res;
	}

	private int ReportRegionalCodeMismatch(XmlNode mod1Rsponse)
	{
		XmlDocument xml = GetSubmissionFrame().Submission.docRegion;

		string regntn = XMLQuery.GetOriginalAttribute(xml.DocumentElement, "regionNationality");
		bool check1 = regntn != null;
		if ( check1 )
		{
			string orgAddress = this.ParseRegionFolder(xml);

			check1 = !TextOption.IsEmpty(orgAddress);
			if ( check1 )
			{
				bool check2 = !orgAddress.EndsWith(StringTable.zd(1595498745));
				if ( check2 )
				{
					string errString = StringTable.zd(1595465419) + orgAddress + "\"";
					AppendErrorElement(mod1Rsponse, errString);
				}
				else
				{
					VerifyChecksumEntry(mod1Rsponse, true, "ITEM", regntn, StringTable.zd(1595498745), orgAddress);
				}
			}
		}

		int res = mod1Rsponse.ChildNodes.Count;

		return res;
	}

	private XmlNode GetNodeByKey(Dictionary<string, XmlNode> nodes, string key)
	{
		XmlNode outcome = null;

		// Lookups uppercase and trim the key, matching how BuildNodeDictionary stores keys. A hit
		// also marks the node with an attribute, so lookups change the XML.
		key = key.ToUpper().Trim();
		bool check = nodes.ContainsKey(key);
		if ( check )
		{
			outcome = nodes[key];
			XMLQuery.SetAttribute(outcome, StringTable.zd(1595419308), StringTable.zd(1595464343));
		}

		return outcome;
	}

	private Dictionary<string, XmlNode> BuildNodeDictionary(List<XmlNode> nodes)
	{
		Dictionary<string, XmlNode> outcome = new Dictionary<string, XmlNode>();

		for ( int i = 0 ; i < nodes.Count ; i ++ )
		{
			XmlNode node = nodes[i];
			string key = XMLQuery.GetAttribute(node, StringTable.zd(1595425052));
			key = key.ToUpper().Trim();
			// Dictionary.Add throws on a duplicate key; two nodes whose keys differ only by case
			// or surrounding spaces collide.
			outcome.Add(key, node);
		}

		return outcome;
	}

	private void AppendLeafElement(XmlNode mod1Rsponse, ValLeafFileMetadata metadata, string message)
	{
		XmlElement element = mod1Rsponse.OwnerDocument.CreateElement(StringTable.zd(1595464348));

		string text = message + StringTable.zd(1595461478) + XMLQuery.GetAttribute(metadata.Leaf, StringTable.zd(1595418605));
		text = text + StringTable.zd(1595461401) + XMLQuery.GetOriginalAttribute(metadata.Leaf, StringTable.zd(1595419048));
		text = text + StringTable.zd(1595468253) + metadata.Module;
		// Throws if metadata.Leaf has no parent.
		text = text + StringTable.zd(1595461147) + metadata.Leaf.ParentNode.Name;

		element.SetAttribute(StringTable.zd(1595464287), text);
		mod1Rsponse.AppendChild(element);
	}

	private void AppendErrorElement(XmlNode mod1Rsponse, string message)
	{
		XmlElement element = mod1Rsponse.OwnerDocument.CreateElement(StringTable.zd(1595464348));
		element.SetAttribute(StringTable.zd(1595464287), message);
		mod1Rsponse.AppendChild(element);
	}

	private void AppendMessageElement(XmlNode mod1Rsponse, string message)
	{
		bool check = mod1Rsponse != null;
		if ( check )
		{
			XmlElement element = mod1Rsponse.OwnerDocument.CreateElement(StringTable.zd(1595464348));
			element.SetAttribute(StringTable.zd(1595464287), message);
			mod1Rsponse.AppendChild(element);
		}
	}

	private void AppendNumberedElement(XmlNode mod1Rsponse, string message)
	{
		bool check = mod1Rsponse != null;
		if ( check )
		{
			// Numbers the entry from the child count of the last child, so mod1Rsponse must
			// already have a last child. With 2 existing entries the prefix is "3".
			message = (mod1Rsponse.LastChild.ChildNodes.Count + 1).ToString() + StringTable.zd(1595464264) + message;

			XmlElement element = mod1Rsponse.OwnerDocument.CreateElement(StringTable.zd(1595453704));
			element.SetAttribute(StringTable.zd(1595464287), message);
			mod1Rsponse.LastChild.AppendChild(element);
		}
	}

	private bool IsValidDateString(string value)
	{
		bool outcome = false;

		bool check = !TextOption.IsEmpty(value);
		if ( check )
		{
			// Needs exactly 8 digits as yyyyMMdd. The DateTime constructor rejects invalid dates
			// such as 20230230, and the catch turns that into false.
			bool check1 = value.Length == 8;
			if ( check1 )
			{
				try
				{
					char[] chars = value.ToCharArray();
					bool allDigits = true;
					for ( int i = 0 ; i < chars.Length ; i ++ )
					{
						allDigits = allDigits && char.IsDigit(chars[i]);
						if ( !allDigits )
						{
							break;
						}
					}

					if ( allDigits )
					{
						int.Parse(value);
						int year = int.Parse(value.Substring(0, 4));
						int month = int.Parse(value.Substring(4, 2));
						int day = int.Parse(value.Substring(6, 2));
						new DateTime(year, month, day);
						outcome = true;
					}
				}
				catch
				{
				}
			}
		}

		return outcome;
	}

	private bool IsGreaterDecimal(string value, string limit)
	{
		decimal limitValue = ParseDecimalVersion(limit);
		decimal actualValue = ParseDecimalVersion(value);
		bool res = actualValue > limitValue;
		return res;
	}

	private decimal ParseDecimalVersion(string version)
	{
		decimal outcome = default(decimal);

		// The first part is the integer part and all later parts are joined into the fraction, so
		// "1.2.3" is read as 1.23. The text is read with the invariant culture.
		List<string> parts = TextOption.ParseStringComponentsFromDelimeter(version, StringTable.zd(1595414535), false);
		string fraction = string.Empty;
		bool check = parts.Count > 0;
		if ( check )
		{
			for ( int i = 1 ; i < parts.Count ; i ++ )
			{
				fraction += parts[i];
			}

			string text = parts[0] + StringTable.zd(1595414535) + fraction;
			// Non-numeric parts throw here; the caller IsGreaterDecimal does not catch this.
			outcome = Convert.ToDecimal(text, System.Globalization.CultureInfo.InvariantCulture);
		}

		return outcome;
	}

	private List<string> GetDefaultFileTypes()
	{
		List<string> outcome = new List<string>();

		outcome.Add(StringTable.zd(1595455854));
		outcome.Add(StringTable.zd(1595455765));
		outcome.Add(StringTable.zd(1595455744));
		outcome.Add(StringTable.zd(1595455802));
		outcome.Add(StringTable.zd(1595455777));
		outcome.Add(StringTable.zd(1595455759));
		outcome.Add(StringTable.zd(1595455788));

		return outcome;
	}

	/// <summary>
	/// An unmatched category returns an empty list.
	/// </summary>
	private List<string> GetFileTypesForCategory(string category)
	{
		List<string> outcome = new List<string>();

		bool check = TextOption.TextEquals(category, StringTable.zd(1595456077));
		if ( check )
		{
			outcome.Add(StringTable.zd(1595455765));
			outcome.Add(StringTable.zd(1595455759));
			outcome.Add(StringTable.zd(1595464310));
			outcome.Add(StringTable.zd(1595455802));
			outcome.Add(StringTable.zd(1595455744));
		}
		else
		{
			check = TextOption.TextEquals(category, StringTable.zd(1595456108));
			if ( check )
			{
				outcome.Add(StringTable.zd(1595455765));
				outcome.Add(StringTable.zd(1595455744));
				outcome.Add(StringTable.zd(1595455802));
			}
			else
			{
				check = TextOption.TextEquals(category, StringTable.zd(1595456012));
				if ( check )
				{
					outcome.Add(StringTable.zd(1595455765));
					outcome.Add(StringTable.zd(1595455744));
					outcome.Add(StringTable.zd(1595455802));
				}
				else
				{
					check = TextOption.TextEquals(category, StringTable.zd(1595419278));
					if ( check )
					{
						outcome.Add(StringTable.zd(1595455854));
						outcome.Add(StringTable.zd(1595464317));
						outcome.Add(StringTable.zd(1595455788));
						outcome.Add(StringTable.zd(1595464296));
					}
				}
			}
		}

		return outcome;
	}

	private bool ContainsAnyItem(List<string> items, string text)
	{
		bool outcome = false;

		for ( int i = 0 ; i < items.Count ; i ++ )
		{
			string item = items[i];
			// This is a substring test, not an equality test, so a short item can match inside
			// longer text.
			bool check = text.Contains(item);
			if ( check )
			{
				outcome = true;
				break;
			}
		}

		return outcome;
	}

	public string ConvertDateFormat(string value)
	{
		string outcome = string.Empty;

		try
		{
			bool check = !TextOption.IsEmpty(value);
			if ( check )
			{
				value = value.Trim();
				string normalized = value.Replace('-', '/');
				normalized = normalized.Replace(',', '/');

				List<string> parts = TextOption.ParseStringComponentsFromDelimeter(normalized, StringTable.zd(1595420113), false);
				bool check1 = parts.Count == 3;
				if ( check1 )
				{
					int first = int.Parse(parts[0]);
					int second = int.Parse(parts[1]);
					// Reorders first/second/third into third + first + second, with the first two
					// formatted with a fixed format. For example "3-7-2021" gives "2021" followed
					// by 3 and 7 in that format. Any parse failure returns empty.
					outcome = parts[2] + first.ToString(StringTable.zd(1595464215)) + second.ToString(StringTable.zd(1595464215));
				}
			}
		}
		catch
		{
		}

		return outcome;
	}

	/// <summary>
	/// value is never read; only first and second are tested.
	/// </summary>
	private bool AreAllNonEmpty(string value, string first, string second)
	{
		bool outcome = false;

		bool check = !TextOption.IsEmpty(first) && !TextOption.IsEmpty(second);
		if ( check )
		{
			outcome = true;
		}

		return outcome;
	}

	private string ReadSubmissionIdFromXml(XmlDocument xml)
	{
		string outcome = string.Empty;

		try
		{
			string a = xml.OuterXml;
			string bPullRsp = StringTable.zd(1595464220);
			int cPos = a.IndexOf(bPullRsp);
			string b = a.Substring(0, cPos);

			cPos = b.IndexOf(StringTable.zd(1595463815));
			bool check = cPos > 0;
			if ( check )
			{
				string c = b.Substring(cPos);
				cPos = c.IndexOf(">");
				bool check1 = cPos > 0;
				if ( check1 )
				{
					string d = c.Substring(0, cPos);

					// Takes the text from the first quote to the last quote of the start tag, so
					// with several attributes it spans across them.
					cPos = d.IndexOf("\"");
					bool check2 = cPos > 0;
					if ( check2 )
					{
						string eValue = d.Substring(cPos + 1);
						cPos = eValue.LastIndexOf("\"");
						bool check3 = cPos > 0;
						if ( check3 )
						{
							outcome = eValue.Substring(0, cPos);
						}
					}
				}
			}
		}
		catch
		{
		}

		return outcome;
	}

	/// <summary>
	/// Its body matches ReadIchCodeFromXml except for the end marker, so it returns the custodian
	/// organizationIdentifier text, not a sequence number.
	/// </summary>
	private string ReadSequenceNumberFromXml(XmlDocument xml)
	{
		string outcome = string.Empty;

		try
		{
			string a = xml.OuterXml;
			string bPullRsp = StringTable.zd(1595464220);
			int cPos = a.IndexOf(bPullRsp);
			string b = a.Substring(0, cPos);

			cPos = b.IndexOf("<custodian");
			bool check = cPos > 0;
			if ( check )
			{
				string c = b.Substring(cPos);
				cPos = c.IndexOf(">");
				bool check1 = cPos > 0;
				if ( check1 )
				{
					string d = c.Substring(0, cPos);

					string pref = "organizationIdentifier";
					cPos = d.IndexOf(pref);
					bool check2 = cPos > 0;
					if ( check2 )
					{
						string eOrgCode = d.Substring(cPos + pref.Length);
						eOrgCode = eOrgCode.Substring(eOrgCode.IndexOf('"') + 1);
						cPos = eOrgCode.LastIndexOf("\"");
						bool check3 = cPos > 0;
						if ( check3 )
						{
							outcome = eOrgCode.Substring(0, cPos);
						}
					}
				}
			}
		}
		catch
		{
		}

		return outcome;
	}

	private List<XmlNode> GroupNodesByAttribute(XmlNode parent, string attribute)
	{
		List<XmlNode> outcome = new List<XmlNode>();
		Dictionary<string, List<XmlNode>> groups = new Dictionary<string, List<XmlNode>>();
		List<string> keys = new List<string>();

		for ( int i = 0 ; i < parent.ChildNodes.Count ; i ++ )
		{
			XmlNode child = parent.ChildNodes[i];
			string key = XMLQuery.GetAttribute(child, attribute);
			// Groups are ordered by the lowercased, trimmed attribute, and children keep document
			// order within a group. A missing attribute must give non-null text or ToLower throws.
			key = key.ToLower().Trim();

			List<XmlNode> group = null;
			bool check = groups.ContainsKey(key);
			if ( check )
			{
				group = groups[key];
			}
			else
			{
				group = new List<XmlNode>();
				groups.Add(key, group);
				keys.Add(key);
			}

			group.Add(child);
		}

		keys.Sort();

		for ( int i = 0 ; i < keys.Count ; i ++ )
		{
			List<XmlNode> group = groups[keys[i]];
			for ( int j = 0 ; j < group.Count ; j ++ )
			{
				outcome.Add(group[j]);
			}
		}

		return outcome;
	}

	private bool AreSectionsSame(XmlNode first, XmlNode second)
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
}
