/*
 * Runs validation checks on a submission's regional XML document and on the files in its sequence
 * folder. Each Check method reads shared state through GetSubmissionFrame, GetSubmissionContext
 * and GetSettingsFrame, appends one message element per problem to the valNode it is given, and
 * returns valNode's total child count, which includes children added before the call. The leaf,
 * checksum and other values are pulled out of the document's OuterXml text by the Extract helpers
 * rather than by XML navigation. The three checksum checks build the same list of expected-file
 * nodes from the checksum list XML: the entry for the submission's region and regional version,
 * then the "00Default" entry for the ICH version. Two of them also add the "AdminChanges" entry
 * for the STF version.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

#region ExtraBasis100

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{

	/// <summary>
	/// CheckDocumentNotEmpty : Reports a missing leaf-type attribute or a missing leaf value on the regional document.
	/// </summary>

	int CheckDocumentNotEmpty(System.Xml.XmlNode valNode)
	{

		// Both checks read the same regional document, so a missing leaf-type attribute yields one
		// message and the leaf value is not examined.
		System.Xml.XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string leafType = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "leaf-type");
		bool leafTypeNone = leafType == null;
		if (leafTypeNone)
		{
			string strError = "Leaf-Type Attribute is not on the sequence";
			AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
		}
		else
		{
			string sLeaf = ExtractSubmissionName(docRegion);
			bool sLeafEmpty = TextOption.IsEmpty(sLeaf);
			if (sLeafEmpty)
			{
				string strError = "Leaf attribute is not on the sequence";
				AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
			}
		}

		// The count covers every child of valNode, not only the message this method may have
		// added.
		return valNode.ChildNodes.Count;
	}

	/// <summary>
	/// CheckOriginalAttributeValue : Validates the leaf-type value and, when it is allowed, the ending of the leaf value.
	/// </summary>

	int CheckOriginalAttributeValue(System.Xml.XmlNode valNode)
	{
		System.Xml.XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		// An absent attribute is left alone here, because CheckDocumentNotEmpty reports that case.
		string leafType = XMLQuery.GetOriginalAttribute(docRegion.DocumentElement, "leaf-type");
		bool leafTypeNone = leafType == null;
		if (!leafTypeNone)
		{
			// Only two leaf-type values are accepted. Any other value produces one error, and the
			// leaf ending is not checked.
			bool submissionIsCTD = (leafType == StringTable.zd(1595452192) || leafType == StringTable.zd(1595452207));
			bool submissionisNotCtd = !submissionIsCTD;
			if (submissionisNotCtd)
			{
				string strError = "Leaf-Type Attribute " + leafType + " is not allowed. It should be set to a value of m1.1.6";
				AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
			}
			else
			{
				string sLeaf = ExtractSubmissionName(docRegion);
				// An empty leaf value is skipped here, since CheckDocumentNotEmpty already reports
				// it.
				bool sLeafNotEmpty = !TextOption.IsEmpty(sLeaf);
				if (sLeafNotEmpty)
				{
					// The leaf passes if it ends with either of the two accepted suffixes.
					// EndsWith here uses the culture-sensitive, case-sensitive comparison.
					bool hasWrongEnding = !sLeaf.EndsWith(StringTable.zd(1595465711)) && !sLeaf.EndsWith(StringTable.zd(1595465611));
					if (hasWrongEnding)
					{
						string sError = StringTable.zd(1595465419) + sLeaf + StringTable.zd(1595443591);
						AppendMessageElement(valNode, sError, MessageSeverity.Error, null);
					}
				}
			}
		}

		return valNode.ChildNodes.Count;
	}

	/// <summary>
	/// CheckRegionPathPrefix : Validates that the leaf value starts with the required path prefix.
	/// </summary>

	int CheckRegionPathPrefix(System.Xml.XmlNode valNode)
	{
		System.Xml.XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		// ExtractSubmissionName returns an empty string when nothing is found, so the ToLower call
		// below still runs and the prefix test then fails.
		string sLeaf = ExtractSubmissionName(docRegion);
		// The value is lowercased and its backslashes are turned into forward slashes before the
		// prefix test. For example, "C:\docs\a.xml" becomes "c:/docs/a.xml", which starts with
		// "c:" and produces no message.
		string sLeafKey = sLeaf.ToLower().Replace('\\', '/');
		bool doesnotContainFilePath = sLeafKey.StartsWith("c:") == false;
		// The error is raised when the normalized value does not begin with "c:".
		if (doesnotContainFilePath)
		{
			string sError = "Leaf @value is not a valid file path. " + sLeaf + StringTable.zd(1595443591);
			AppendMessageElement(valNode, sError, MessageSeverity.Error, null);
		}

		return valNode.ChildNodes.Count;
	}

	/// <summary>
	/// CheckAlternateRegionPathPrefix : Validates that the checksum value starts with the required path prefix.
	/// </summary>

	int CheckAlternateRegionPathPrefix(System.Xml.XmlNode valNode)
	{
		System.Xml.XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		// Same rule as CheckRegionPathPrefix, applied to the value that
		// ExtractAlternateSubmissionValue reads from the document.
		string sChecksum = ExtractAlternateSubmissionValue(docRegion);
		string sChecksumKey = sChecksum.ToLower().Replace('\\', '/');
		bool checksumIsNotfilePath = sChecksumKey.StartsWith("c:") == false;
		if (checksumIsNotfilePath)
		{
			string sError = "checksum element: Checksum @value is not a valid file path. " + sChecksum + StringTable.zd(1595443591);
			AppendMessageElement(valNode, sError, MessageSeverity.Error, null);
		}

		return valNode.ChildNodes.Count;
	}

	/// <summary>
	/// CheckBothRegionPathPrefixes : Validates the prefixes of both the checksum value and the leaf value.
	/// </summary>

	int CheckBothRegionPathPrefixes(System.Xml.XmlNode valNode)
	{
		System.Xml.XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
		string sChecksum = ExtractAlternateSubmissionValue(docRegion);
		string sLeaf = ExtractSubmissionName(docRegion);

		// Unlike the two checks above, these prefix tests compare the raw, case-sensitive values
		// without lowercasing or replacing slashes. Each value that fails adds its own error, so
		// this method can add two messages.
		bool checksumPrefixMissing = !sChecksum.StartsWith(StringTable.zd(1595501645));
		if (checksumPrefixMissing)
		{
			string strError = StringTable.zd(1595502264) + sChecksum + StringTable.zd(1595443591);
			AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
		}

		bool leafPrefixMissing = !sLeaf.StartsWith(StringTable.zd(1595502106));
		if (leafPrefixMissing)
		{
			string strError = StringTable.zd(1595502559) + sLeaf + StringTable.zd(1595443591);
			AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
		}

		return valNode.ChildNodes.Count;

	}


	/// <summary>
	/// CheckHrefContainsRegion : Validates that the leaf href contains the folder of the application's region.
	/// </summary>

	int CheckHrefContainsRegion(System.Xml.XmlNode valNode)
	{

		string regLeafHref = GetSubmissionFrame().Submission.regLeafHref;
		// The expected folder is built from the application's region and then lowercased. For
		// example, region "EU" gives "util/dtd/eu/".
		string regionRecordFolder = "util/dtd/" + GetSubmissionContext().sequenceInfo.appRecord.Region + "/";
		regionRecordFolder = regionRecordFolder.ToLower();
		// Contains is ordinal and case-sensitive, and the href is not lowercased, so the href must
		// hold the folder in lowercase.
		bool leafDoesNotContainRegionFile = regLeafHref.Contains(regionRecordFolder) == false;
		if (leafDoesNotContainRegionFile)
		{
			string sError = "Leaf element has @xlink:href as \"" + regLeafHref + StringTable.zd(1595443591);
			AppendMessageElement(valNode, sError, MessageSeverity.Error, null);
		}

		return valNode.ChildNodes.Count;
	}


	/// <summary>
	/// CheckChecksumsForRegVersion : Compares the MD5 of each listed file with the checksum expected for the region and ICH versions.
	/// </summary>

	int CheckChecksumsForRegVersion(System.Xml.XmlNode valNode)
	{

		string seqFolder = GetSubmissionContext().sequenceInfo.sequenceFolder;
		string checksumListPath = PathOptions.Combine(seqFolder, StringTable.zd(1595418954));
		checksumListPath = PathOptions.PathTrim(checksumListPath);
		string seqFolderPathCleaned = PathOptions.PathTrim(GetSubmissionContext().sequenceInfo.sequenceFolder);
		// The expected checksums come from the checksum list in settings, not from a file inside
		// the submission.
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
		// The region entry is matched on its name against the submission's RegionCode, and
		// "00Default" is the fallback that applies to every region.
		XmlNode regionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegionCode);
		XmlNode noRegionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), "00Default");
		// The regional entry is searched by RegVersion, while the default entry is searched by
		// ICHVersion.
		XmlNode regionVersionSearch = XMLQuery.GetSingleChildWithAttribute(regionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegVersion);
		XmlNode noRegionVersionSearch =  XMLQuery.GetSingleChildWithAttribute(noRegionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.ICHVersion);

		List<XmlNode> checksumFileListNodes = new List<XmlNode>();
		// Regional entries are added first and default entries after them. Both sets are checked,
		// so a file listed in both is hashed twice.
		if (regionVersionSearch != null)
		{
			for (int i = 0; i < regionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = regionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}

		if (noRegionVersionSearch != null)
		{
			for (int i = 0; i < noRegionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = noRegionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}


		ChecksumOptions checkSumOptions = new ChecksumOptions();
		for (int i = 0; i < checksumFileListNodes.Count; i++)
		{
			XmlNode oChecksumNode = checksumFileListNodes[i];
			string sFile = XMLQuery.GetAttribute(oChecksumNode, StringTable.zd(1595417269));
			string sFileFolder = XMLQuery.GetAttribute(oChecksumNode, "folder");
			string sChkSum = XMLQuery.GetAttribute(oChecksumNode, "checksum");
			// An entry with no checksum value is skipped entirely.
			if (TextOption.IsEmpty(sChkSum))
			{
			}
			else
			{


				// The on-disk path is the sequence folder plus the entry's folder and file. The
				// shorter folder plus file form is used only in the message.
				string sFilePath = PathOptions.Combine(seqFolderPathCleaned, sFileFolder, sFile);
				string oCheckSum = PathOptions.Combine(sFileFolder, sFile);
				bool oVerify = FileSystemOptions.VerifyFileExists(sFilePath);
				// A listed file that is absent is not reported here. CheckChecksumsForStfVersion
				// reports missing files.
				if (oVerify)
				{
					// The MD5 of the file is compared with the listed value through
					// TextOption.TextEquals.
					string sDirCheckSum = checkSumOptions.GetMD5OfFile(sFilePath);
					bool oCheckDirCheckSum = TextOption.TextEquals(sChkSum, sDirCheckSum);
					if (!oCheckDirCheckSum)
					{
						string sError = "The expected 'checksum' value for the file "
														 + oCheckSum + "("
														 + "Hash value: " + sDirCheckSum + ")" + " does not match the checksum value (" + sChkSum + ") found in the expected 'm1.1.4 - Checksum list' file in the submission.";
						AppendRuleNode(valNode, sError, MessageSeverity.Error, null);
					}
				}
			}
		}


		int errors = valNode.ChildNodes.Count;
		return errors;

	}


	/// <summary>
	/// CheckUnlistedFiles : Reports files in the submission that are not in the list of expected files.
	/// </summary>

	int CheckUnlistedFiles(System.Xml.XmlNode valNode)
	{
		string seqFolder = GetSubmissionContext().sequenceInfo.sequenceFolder;
		string checksumListPath = PathOptions.Combine(seqFolder, StringTable.zd(1595418954));
		checksumListPath = PathOptions.PathTrim(checksumListPath);
		string seqFolderPathCleaned = PathOptions.PathTrim(GetSubmissionContext().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
		XmlNode regionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegionCode);
		XmlNode noRegionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), "00Default");
		// The "AdminChanges" entry is looked up here so that files belonging to the submission's
		// STF version also count as expected.
		XmlNode adminRegionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), "AdminChanges");
		XmlNode regionVersionSearch = XMLQuery.GetSingleChildWithAttribute(regionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegVersion);
		XmlNode noRegionVersionSearch = XMLQuery.GetSingleChildWithAttribute(noRegionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.ICHVersion);

		List<XmlNode> checksumFileListNodes = new List<XmlNode>();
		if (regionVersionSearch != null)
		{
			for (int i = 0; i < regionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = regionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}

		if (noRegionVersionSearch != null)
		{
			for (int i = 0; i < noRegionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = noRegionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}

		string stfVersion = GetSubmissionFrame().STFVersionFromXML;
		bool stfVersionExists = !TextOption.IsEmpty(stfVersion);
		// STF entries are added only when the submission states an STF version. The loop condition
		// also allows for a version with no matching entry.
		if (stfVersionExists)
		{
			XmlNode stfVersionSearch = XMLQuery.GetSingleChildWithAttribute(adminRegionChecksumSearch, "version", StringTable.zd(1595417269), stfVersion);
			for (int i = 0; stfVersionSearch != null && i < stfVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = stfVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}
		

		// The dictionary serves as a set of normalized relative paths. Its values are never read.
		Dictionary<string, string> checksumFiles = new Dictionary<string, string>();
		for (int i = 0; i < checksumFileListNodes.Count; i++)
		{
			XmlNode checksumNode = checksumFileListNodes[i];
			string sFile = XMLQuery.GetAttribute(checksumNode, StringTable.zd(1595417269));
			string sFileFolder = XMLQuery.GetAttribute(checksumNode, "folder");
			// Expected paths go through Combine, PathTrim and GetPathKey, the same steps applied
			// to each submission file below, so both sides compare in one form.
			string sFilePath = PathOptions.Combine(sFileFolder, sFile);
			sFilePath = PathOptions.PathTrim(sFilePath);
			sFilePath = PathOptions.GetPathKey(sFilePath);
			// The same path may be listed by more than one entry. Only the first one is kept,
			// since Dictionary.Add would throw on a duplicate key.
			if (!checksumFiles.ContainsKey(sFilePath))
			{
		     	checksumFiles.Add(sFilePath, string.Empty);
			}
		}

		List<String> submissionFiles = FileSystemOptions.GetAllFilesFromFolderNoSort(checksumListPath, String.Empty);
		for (int i = 0; i < submissionFiles.Count; i++)
		{
			string submissionFile = submissionFiles[i];
			// The relative path is taken by cutting off the length of the trimmed sequence folder,
			// so each enumerated path must begin with exactly that folder text. For example,
			// "D:\sub\0001\m1\a.pdf" under "D:\sub\0001" gives "\m1\a.pdf", and the TrimStart
			// below makes it "m1\a.pdf".
			string submissionFilePath = submissionFile.Substring(seqFolderPathCleaned.Length);
			submissionFilePath = submissionFilePath.TrimStart(new char[] { '\\' });
			submissionFilePath = PathOptions.PathTrim(submissionFilePath);
			submissionFilePath = PathOptions.GetPathKey(submissionFilePath);
			// Each file found on disk whose key is not in the expected set produces one error.
			if (!checksumFiles.ContainsKey(submissionFilePath))
			{
				string sError =  "Submission has file ( " + submissionFilePath + " ).  " +
					         "Validation  is unable to find a matching file for this in the list of expected files in Prototype/util/records/C0999Default/CHECKSUM-list.xml.  " +
								"The current packager requirement is that no delimeters are allowed (i.e., spaces or any ssymbols or punctuation marks other than period, underscore or hyphen).";
				AppendRuleNode(valNode, sError, MessageSeverity.Error, null);
			}
		}

		int errors = valNode.ChildNodes.Count;
		return errors;

	}

	/// <summary>
	/// CheckLeafOperation : Validates the operation of the regional leaf.
	/// </summary>

	int CheckLeafOperation(System.Xml.XmlNode valNode)
	{
		
		string sRegionLeafOperation = GetSubmissionFrame().Submission.regLeafOperation;
		// The comparison goes through TextEqualsWithCase against "new". Any other operation value
		// yields one error that quotes the value.
		bool operationIsnoteNew = TextOption.TextEqualsWithCase(sRegionLeafOperation, "new") == false;
		if (operationIsnoteNew)
		{
			string strError = "Leaf element has @operation " + sRegionLeafOperation + StringTable.zd(1595443591);
			AppendMessageElement(valNode, strError, MessageSeverity.Error, null);
		}
		int errors = valNode.ChildNodes.Count;
		return errors;
	}

	private bool CheckFileVersionDate(string leaf, string seqOperator, out bool isFailed)
	{
		// Return value: true when the leaf and sequence matched the special case. Through
		// isFailed, the method reports whether that case failed its date rule. isFailed starts as
		// true and is cleared only when a readable date is found before the cutoff.
		bool checkIsSpe = false;
		isFailed = true;

		try
		{
			// Only leaves ending with a particular suffix, and sequences starting with one of two
			// prefixes, count as the special case.
			bool uploadNeedsToBeNew = leaf.Trim().EndsWith(StringTable.zd(1595502473));
			if (uploadNeedsToBeNew)
			{
				bool leafIsProtocol = seqOperator.StartsWith(StringTable.zd(1595502522)) || seqOperator.StartsWith(StringTable.zd(1595478644));
				if (leafIsProtocol)
				{
					checkIsSpe = true;
					string checkLeafPath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, leaf);
					bool leafExists = FileSystemOptions.VerifyFileExists(checkLeafPath);
					// When the leaf file does not exist, the method still returns true with
					// isFailed left true.
					if (leafExists)
					{
						string checkLeafMonth = ReadFileTitleText(checkLeafPath);
						// After the hyphens are removed, a six-character title is read as a year
						// and month. For example, "2016-11" becomes 201611, which is at most
						// 201612 and therefore passes, while "2017-01" becomes 201701 and stays
						// failed.
						bool ismonthformat = (checkLeafMonth.Replace("-", string.Empty).Length == 6);
						if (ismonthformat)
						{
							int ImonthResult = 0;
							// Six non-digit characters fail TryParse and leave isFailed true.
							bool isvalid = Int32.TryParse(checkLeafMonth.Replace("-", string.Empty), out ImonthResult);
							if (isvalid)
							{
								bool monthIsOutOfcorrectbounace = ImonthResult <= 201612;
								if (monthIsOutOfcorrectbounace)
								{
									isFailed = false;
								}
							}
						}
						else
						{
							try
							{
								// Any other form is split on hyphens into year, month and day. A
								// missing part, non-numeric text or an impossible date throws and
								// is swallowed, so isFailed stays true.
								int year = (Convert.ToInt16(checkLeafMonth.Split('-')[0]));
								int month = (Convert.ToInt16(checkLeafMonth.Split('-')[1]));
								int day = (Convert.ToInt16(checkLeafMonth.Split('-')[2]));
								DateTime createDateChecker = new DateTime(year, month, day);
								DateTime bounceChecker = new DateTime(2016, 12, 17);
								// The cutoff is exclusive. For example, "2016-12-16" passes, while
								// "2016-12-17" stays failed.
								bool dateIsinCorrecBounds = createDateChecker.Date < bounceChecker.Date;
								if (dateIsinCorrecBounds)
								{
									isFailed = false;
								}
							}
							catch
							{
								//do nothing
							}


						}
					}
				}
			}

			return checkIsSpe;
		}
		catch
		{
			// On any exception, the method returns whatever checkIsSpe had reached. isFailed is
			// left as it was at that point.
			return checkIsSpe;
		}


	}
	private bool CheckFileVersionAgainstChecksums(string leaf, string seqOperator, out bool isFailed, XmlNode valNode, string seqDocId, XmlNode fastvalNode)
	{
		bool checkIsSpe = false;
		isFailed = true;

		try
		{
			string checkLeafPath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, leaf);
			bool leafExists = FileSystemOptions.VerifyFileExists(checkLeafPath);
			// Two independent blocks follow, each keyed on a different leaf suffix, which is
			// lowercased and trimmed first. Each block sets the return value to true when its
			// suffix matches.
			bool uploadNeedsToBeNewEspecialSTFFile = leaf.Trim().ToLower().EndsWith(StringTable.zd(1595478147));
			if (uploadNeedsToBeNewEspecialSTFFile)
			{
				try
				{

					checkIsSpe = true;
					// The module type is read from the first "module" child of valNode.
					List<XmlNode> msmNodes = XMLQuery.GetMultipleChildren(valNode, "module");
					XmlNode module = msmNodes[0];
					bool hasValidAttribute = (msmNodes.Count > 0);
					if (hasValidAttribute)
					{
						string metaDataModuleType = XMLQuery.GetAttribute(module, StringTable.zd(1595417269));
						bool metaDataIsnotEmpty = metaDataModuleType != string.Empty && isFailed;
						if (metaDataIsnotEmpty)
						{
							bool leafBelongsToSTFfiles = seqOperator.StartsWith(StringTable.zd(1595502522)) || seqOperator.StartsWith(StringTable.zd(1595478644));
							if (leafBelongsToSTFfiles && isFailed)
							{
								// The split gives "5.2" and "3.2". A sequence such as "3.2.P.1"
								// matches the second one through StartsWith.
								string[] specialFileDataCheckSeqsSRegion = "5.2,3.2".Trim().Split(',');
								foreach (string seqChk in specialFileDataCheckSeqsSRegion)
								{
									bool specialSubmissionSeqFound = seqOperator.StartsWith(seqChk);
									if (specialSubmissionSeqFound)
									{
										// The module type must be one of three tagged values for
										// this kind of leaf. Otherwise a single error is added.
										bool metaDataTypeIsnotTaggedForSTF = (metaDataModuleType != StringTable.zd(1595459246) && metaDataModuleType != StringTable.zd(1595459149) && metaDataModuleType != StringTable.zd(1595458817));
										if (metaDataTypeIsnotTaggedForSTF)
										{
											string badSTFFile = string.Concat(new string[] { StringTable.zd(1595502497), seqOperator, StringTable.zd(1595478021), seqDocId, StringTable.zd(1595478078), leaf, StringTable.zd(1595502449), metaDataModuleType });
											// Errors from this method go to fastvalNode, not
											// valNode. The break limits each block to one message.
											AppendRuleNode(fastvalNode, badSTFFile, MessageSeverity.Error, null);
											break;
										}
									}
								}

							}
						}
					}
				}
				catch
				{
					//do nothing
				}

			}

			bool uploadNeedsToBeNewEspecialFile = leaf.Trim().ToLower().EndsWith(StringTable.zd(1595502436));
			if (uploadNeedsToBeNewEspecialFile)
			{
				try
				{

					checkIsSpe = true;
					List<XmlNode> moduleNodes = XMLQuery.GetMultipleChildren(valNode, "module");
					XmlNode firstModule = moduleNodes[0];
					bool hasModule = (moduleNodes.Count > 0);
					if (hasModule)
					{
						string moduleType = XMLQuery.GetAttribute(firstModule, StringTable.zd(1595417269));
						bool moduleTypeIsNotEmpty = moduleType != string.Empty && isFailed;
						if (moduleTypeIsNotEmpty)
						{
							bool leafBelongsToSpecialFiles = seqOperator.StartsWith(StringTable.zd(1595502522)) || seqOperator.StartsWith(StringTable.zd(1595478644));
							if (leafBelongsToSpecialFiles && isFailed)
							{
								string[] specialFileSeqs = "5.2,3.2".Trim().Split(',');
								foreach (string seqChk in specialFileSeqs)
								{
									bool specialSeqFound = seqOperator.StartsWith(seqChk);
									if (specialSeqFound)
									{
										// For this second leaf kind, two module types are accepted
										// instead of three.
										bool moduleTypeIsNotTagged = (moduleType != StringTable.zd(1595459088) && moduleType != StringTable.zd(1595459284));
										if (moduleTypeIsNotTagged)
										{
											string badFile = string.Concat(new string[] { StringTable.zd(1595502357), seqOperator, StringTable.zd(1595478021), seqDocId, StringTable.zd(1595500756), leaf, StringTable.zd(1595502449), moduleType });
											AppendRuleNode(fastvalNode, badFile, MessageSeverity.Error, null);
											break;
										}
									}
								}

							}
						}
					}
				}
				catch
				{
					//do nothing
				}

			}

			// On any exception, the method returns the checkIsSpe value reached so far.
			return checkIsSpe;
		}
		catch
		{
			return checkIsSpe;
		}


	}

	/// <summary>
	/// CheckChecksumsForStfVersion : Reports listed files, including those of the STF version, that are missing from the submission.
	/// </summary>

	int CheckChecksumsForStfVersion(System.Xml.XmlNode valNode)
	{
		string seqFolder = GetSubmissionContext().sequenceInfo.sequenceFolder;
		string checksumListPath = PathOptions.Combine(seqFolder, StringTable.zd(1595418954));
		checksumListPath = PathOptions.PathTrim(checksumListPath);
		string seqFolderPathCleaned = PathOptions.PathTrim(GetSubmissionContext().sequenceInfo.sequenceFolder);
		XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
		XmlNode regionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegionCode);
		XmlNode noRegionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), "00Default");
		XmlNode adminRegionChecksumSearch = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, "region", StringTable.zd(1595417269), "AdminChanges");
		XmlNode regionVersionSearch = XMLQuery.GetSingleChildWithAttribute(regionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.RegVersion);
		XmlNode noRegionVersionSearch = XMLQuery.GetSingleChildWithAttribute(noRegionChecksumSearch, "version", StringTable.zd(1595417269), GetSubmissionFrame().Submission.ICHVersion);

		List<XmlNode> checksumFileListNodes = new List<XmlNode>();
		if (regionVersionSearch != null)
		{
			for (int i = 0; i < regionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = regionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}

		if (noRegionVersionSearch != null)
		{
			for (int i = 0; i < noRegionVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = noRegionVersionSearch.ChildNodes[i];
				checksumFileListNodes.Add(checksumNode);
			}
		}

		string stfVersion = GetSubmissionFrame().STFVersionFromXML;
		bool isSTFVersion4Beta = false;
		// This dictionary holds the STF files whose absence is tolerated until all of them are
		// missing. It is filled only for STF version "4.0 Beta2".
		Dictionary<string, string> checksumFilesOutside = new Dictionary<string, string>();
		bool stfVersionExists = !TextOption.IsEmpty(stfVersion);
		if (stfVersionExists)
		{
			isSTFVersion4Beta = TextOption.TextEquals(stfVersion, "4.0 Beta2");
			XmlNode stfVersionSearch = XMLQuery.GetSingleChildWithAttribute(adminRegionChecksumSearch, "version", StringTable.zd(1595417269), stfVersion);
			// STF entries are deduplicated by lowercased, trimmed file name among themselves only.
			// Regional and default entries are added without this check.
			Dictionary<string, string> checksumFiles = new Dictionary<string, string>();
			for (int i = 0; stfVersionSearch != null && i < stfVersionSearch.ChildNodes.Count; i++)
			{
				XmlNode checksumNode = stfVersionSearch.ChildNodes[i];
				string file = XMLQuery.GetAttribute(checksumNode, StringTable.zd(1595417269));
				file = file.ToLower().Trim();
				bool noexists = !checksumFiles.ContainsKey(file);
				if (noexists)
				{
					checksumFileListNodes.Add(checksumNode);
					checksumFiles.Add(file, string.Empty);
				}

				if (isSTFVersion4Beta)
				{
					// In the "4.0 Beta2" case, every STF file whose normalized name starts with
					// "spl_" is placed in the tolerated set.
					bool thesechecksumFiles = file.StartsWith("spl_");
					if (thesechecksumFiles)
					{
						checksumFilesOutside.Add(file, string.Empty);
					}
				}
			}
		}


		int outsideMissingCount = 0;
		// Each listed file is looked up at the sequence folder plus its folder and file name. Only
		// files that are absent are considered further.
		for (int i = 0; i < checksumFileListNodes.Count; i++)
		{
			XmlNode checksumNode = checksumFileListNodes[i];
			string file = XMLQuery.GetAttribute(checksumNode, StringTable.zd(1595417269));
			string folder = XMLQuery.GetAttribute(checksumNode, "folder");
			string fullFilePath = PathOptions.Combine(seqFolderPathCleaned, folder, file);
			string filePath = PathOptions.Combine(folder, file);
			bool fileIsMissing = !FileSystemOptions.VerifyFileExists(fullFilePath);
			if (fileIsMissing)
			{
				bool reportMissingFile = true;
				// The lookup uses the file attribute as read, while the keys were lowercased and
				// trimmed. Only names already in that form count as tolerated.
				bool isOutsideFile = checksumFilesOutside.ContainsKey(file);
				if (isOutsideFile)
				{
					reportMissingFile = false;
					outsideMissingCount++;
					// Missing tolerated files are counted, and messages are held back until the
					// count reaches the size of the set. For example, with three such files all
					// missing, the first two are silent and the third is reported. With only two
					// of the three missing, none is reported.
					bool allOutsideFilesMissing = outsideMissingCount >= checksumFilesOutside.Count;
					if (allOutsideFilesMissing)
					{
						reportMissingFile = true;
					}
				}

				if (reportMissingFile)
				{
					string err = StringTable.zd(1595463947) + filePath + StringTable.zd(1595463969);
					// The test looks at the whole message text, so any file path that contains
					// "spl_" gets the extra sentence appended.
					bool isSplFile = err.Contains("spl_");
					if (isSplFile)
					{
						err += StringTable.zd(1595500786);
					}
					AppendRuleNode(valNode, err, MessageSeverity.Error, null);
				}
			}

		}

		int errors = valNode.ChildNodes.Count;
		return errors;

	}

	private string ExtractSubmissionValue(System.Xml.XmlDocument document)
	{
		// Returns an empty string whenever a step does not find its token.
		string value = string.Empty;
		try
		{
			string documentXml = document.OuterXml;
			string marker = StringTable.zd(1595431767);
			// The document is read as serialized text: only the part before the marker is
			// searched, from the start token up to the end token. The value is the text between
			// the first and last delimiter inside that span.
			int position = documentXml.IndexOf(marker);
			// If the marker is absent, IndexOf gives -1 and Substring throws. The catch turns that
			// into an empty result.
			string head = documentXml.Substring(0, position);
			position = head.IndexOf(StringTable.zd(1595463815));
			// Every test is "> 0", so a token found at index 0 also counts as not found.
			bool startFound = position > 0;
			if (startFound)
			{
				string tagText = head.Substring(position);
				position = tagText.IndexOf(StringTable.zd(1595458219));
				bool endFound = position > 0;
				if (endFound)
				{
					string element = tagText.Substring(0, position);
					position = element.IndexOf(StringTable.zd(1595443591));
					bool openingFound = position > 0;
					if (openingFound)
					{
						string rest = element.Substring(position + 1);
						position = rest.LastIndexOf(StringTable.zd(1595443591));
						bool closingFound = position > 0;
						if (closingFound)
						{
							value = rest.Substring(0, position);
						}
					}
				}
			}
		}
		catch
		{
		}
		return value;
	}

	/// <summary>
	/// Same text scan as ExtractSubmissionValue, but it stops at a different marker.
	/// CheckDocumentNotEmpty, CheckOriginalAttributeValue, CheckRegionPathPrefix and
	/// CheckBothRegionPathPrefixes read the leaf value through this method.
	/// </summary>
	private string ExtractSubmissionName(System.Xml.XmlDocument document)
	{
		string value = string.Empty;
		try
		{
			string documentXml = document.OuterXml;
			string marker = StringTable.zd(1595485630);
			int position = documentXml.IndexOf(marker);
			string head = documentXml.Substring(0, position);
			position = head.IndexOf(StringTable.zd(1595463815));
			bool startFound = position > 0;
			if (startFound)
			{
				string tagText = head.Substring(position);
				position = tagText.IndexOf(StringTable.zd(1595458219));
				bool endFound = position > 0;
				if (endFound)
				{
					string element = tagText.Substring(0, position);
					position = element.IndexOf(StringTable.zd(1595443591));
					bool openingFound = position > 0;
					if (openingFound)
					{
						string rest = element.Substring(position + 1);
						position = rest.LastIndexOf(StringTable.zd(1595443591));
						bool closingFound = position > 0;
						if (closingFound)
						{
							value = rest.Substring(0, position);
						}
					}
				}
			}
		}
		catch
		{
		}
		return value;
	}

	private string ExtractAlternateSubmissionValue(System.Xml.XmlDocument document)
	{
		string value = string.Empty;
		try
		{
			string documentXml = document.OuterXml;
			string marker = StringTable.zd(1595485630);
			int position = documentXml.IndexOf(marker);
			string head = documentXml.Substring(0, position);
			// This scan uses the same marker as ExtractSubmissionName but a different start token.
			// The value is then read from after an attribute-start token, not from after the first
			// delimiter.
			position = head.IndexOf(StringTable.zd(1595458224));
			bool startFound = position > 0;
			if (startFound)
			{
				string tagText = head.Substring(position);
				position = tagText.IndexOf(StringTable.zd(1595458219));
				bool endFound = position > 0;
				if (endFound)
				{
					string element = tagText.Substring(0, position);
					string attributeStart = StringTable.zd(1595458131);
					position = element.IndexOf(attributeStart);
					bool attributeFound = position > 0;
					if (attributeFound)
					{
						// The value begins right after the attribute-start token and runs up to
						// the last delimiter in the element.
						string rest = element.Substring(position + attributeStart.Length);
						position = rest.LastIndexOf(StringTable.zd(1595443591));
						bool closingFound = position > 0;
						if (closingFound)
						{
							value = rest.Substring(0, position);
						}
					}
				}
			}
		}
		catch
		{
		}
		return value;
	}

	private System.Xml.XmlNode FindNodeByKey(Dictionary<string, System.Xml.XmlNode> nodeLookup, string key)
	{
		System.Xml.XmlNode foundNode = null;
		// The key is uppercased and trimmed to match how BuildNodeLookup stores keys.
		key = key.ToUpper().Trim();
		bool keyExists = nodeLookup.ContainsKey(key);
		if (keyExists)
		{
			foundNode = nodeLookup[key];
			// A found node also has an attribute set on it, which marks it in the shared document.
			// Absent keys return null and change nothing.
			XMLQuery.SetAttribute(foundNode, StringTable.zd(1595419308), StringTable.zd(1595464343));
		}
		return foundNode;
	}

	private Dictionary<string, System.Xml.XmlNode> BuildNodeLookup(List<System.Xml.XmlNode> nodes)
	{
		Dictionary<string, System.Xml.XmlNode> nodeLookup = new Dictionary<string, System.Xml.XmlNode>();
		for (int i = 0; i < nodes.Count; i++)
		{
			System.Xml.XmlNode node = nodes[i];
			// Keys come from one attribute of each node, uppercased and trimmed. Two nodes with
			// the same normalized key make Dictionary.Add throw.
			string key = XMLQuery.GetAttribute(node, StringTable.zd(1595425052));
			key = key.ToUpper().Trim();
			nodeLookup.Add(key, node);
		}
		return nodeLookup;
	}

	private void AppendLeafMetadataElement(System.Xml.XmlNode valNode, ValLeafFileMetadata metadata, string message)
	{
		XmlElement messageElement = valNode.OwnerDocument.CreateElement(StringTable.zd(1595464348));
		// The message text is built by appending the module, the name of the leaf's parent
		// element, one attribute of the leaf, and an original-attribute value. metadata.Leaf must
		// have a parent.
		string text = message + StringTable.zd(1595464331) + metadata.Module;
		text = text + StringTable.zd(1595464379) + metadata.Leaf.ParentNode.Name;
		text = text + StringTable.zd(1595464361) + XMLQuery.GetAttribute(metadata.Leaf, StringTable.zd(1595418605));
		text = text + StringTable.zd(1595460572) + XMLQuery.GetOriginalAttribute(metadata.Leaf, StringTable.zd(1595419048));
		messageElement.SetAttribute(StringTable.zd(1595464287), text);
		messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595418675));
		// The type attribute uses the same value as the Leaf case in AppendMessageElement. The
		// value attribute falls back to an empty string when the leaf attribute is null.
		messageElement.SetAttribute(StringTable.zd(1595485800), XMLQuery.GetAttribute(metadata.Leaf, StringTable.zd(1595418605)) ?? string.Empty);
		valNode.AppendChild(messageElement);
	}

	private void AppendMessageElement(System.Xml.XmlNode valNode, string message, MessageSeverity severity, string value)
	{
		// The severity chooses the type attribute. The Element, Leaf, Folder and Attribute cases
		// also write the value argument, with null stored as an empty string.
		XmlElement messageElement = valNode.OwnerDocument.CreateElement(StringTable.zd(1595464348));
		messageElement.SetAttribute(StringTable.zd(1595464287), message);
		if (severity == MessageSeverity.Warning)
		{
			// For Warning, only the type is set, and the value argument is ignored.
			messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595433251));
		}
		else if (severity == MessageSeverity.Element)
		{
			messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595418984));
			messageElement.SetAttribute(StringTable.zd(1595485800), value ?? string.Empty);
		}
		else if (severity == MessageSeverity.Leaf)
		{
			messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595418675));
			messageElement.SetAttribute(StringTable.zd(1595485800), value ?? string.Empty);
		}
		else if (severity == MessageSeverity.Folder)
		{
			messageElement.SetAttribute(StringTable.zd(1595485792), "folder");
			messageElement.SetAttribute(StringTable.zd(1595485800), value ?? string.Empty);
		}
		else if (severity == MessageSeverity.Attribute)
		{
			messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595425298));
			messageElement.SetAttribute(StringTable.zd(1595485800), value ?? string.Empty);
		}
		else
		{
			// Every other severity, including Error, gets the default type and no value attribute.
			// This covers every call made in this file.
			messageElement.SetAttribute(StringTable.zd(1595485792), StringTable.zd(1595485719));
		}
		valNode.AppendChild(messageElement);
	}

}

#endregion
