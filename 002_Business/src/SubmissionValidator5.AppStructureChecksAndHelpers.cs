/*
 * Checks a submission sequence's folders, files and regional XML against the checksum settings
 * document and records each finding as a child element of an XML error log. The check methods read
 * shared state through Frame(), GetSubmissionFrame() and GetSettingsFrame(). Each one returns
 * errorLog.ChildNodes.Count after its own work, so the result also counts entries written to the
 * same log by earlier checks. The Append helpers build every log entry, giving it a text attribute
 * and, for some severities, a path attribute. The remaining helpers parse version numbers and
 * dates, index nodes by key and supply fixed lists of required file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
    #region "COMPLETE APP STRUCTURE VALIDATION"

	/// <summary>
	/// Builds the list of acceptable file nodes from three sources in the checksum list: the
	/// regional version entry, the standard version entry and the application-element entry for the
	/// STF version. It then reports as Critical each listed file that does not exist under the
	/// sequence folder.
	/// </summary>
	private Int32 ValidateRegionFiles(XmlNode errorLog)
    {
        // The trimmed sequence folder is the base for every full path built in the final loop.
        String rootPath = PathOptions.PathTrim(Frame().sequenceInfo.sequenceFolder);

        /// 1) Build allowed files

		XmlDocument chkDoc = GetSettingsFrame().GetChecksumListXML();
		// Three top-level folder elements of the checksum list, each picked by its name attribute:
		// the submission's region code, the standard-versions folder and the application-elements
		// folder.
		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.RegionCode);
		XmlNode ichVersNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, XMLGlobal.s_M1_ACCEPTABLE_FILES_ICH_VERSIONS);
		XmlNode appFoldersNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, XMLGlobal.s_M1_ACCEPTABLE_FILES_APPLICATION_ELEMENTS);

        // Inside the region folder, the file element whose name equals the regional version holds
        // the file nodes for that version as its children.
        XmlNode acceptableVersionNode = XMLQuery.GetSingleChildWithAttribute(regionNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.RegVersion);
        // Like the regional node, a standard version with no entry adds no files.
        XmlNode acceptableIchVersionNode = XMLQuery.GetSingleChildWithAttribute(ichVersNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> acceptFileNodes = new List<XmlNode>();

		// A regional version with no entry contributes no file nodes, and the later sources are
		// still added.
		if (acceptableVersionNode != null)
		{
			for (int i = 0; i < acceptableVersionNode.ChildNodes.Count; i++)
			{
				XmlNode fileNode = acceptableVersionNode.ChildNodes[i];
				acceptFileNodes.Add(fileNode);
			}
		}

		// The null test sits in the loop condition, so a missing entry ends the loop before any
		// child is read.
		for (int i = 0; acceptableIchVersionNode != null && i < acceptableIchVersionNode.ChildNodes.Count; i++)
		{
			XmlNode fileNode = acceptableIchVersionNode.ChildNodes[i];
			acceptFileNodes.Add(fileNode);
		}

		// An empty version skips the application-element files entirely, and so does a version
		// with no entry.
		String stfVer = GetSubmissionFrame().STFVersionFromXML;
		// The RESTful flag and its name set only matter when the STF version text equals the
		// RESTful version constant.
		Boolean isRestfulVersion = false;
		Dictionary<String, String> restfulFileNames = new Dictionary<String, String>();

		if (!TextOption.IsEmpty(stfVer))
		{
			isRestfulVersion = TextOption.TextEquals(stfVer, XMLGlobal.s_NODEATTRIB_RESTFUL_VERSION);
			XmlNode acceptableStfVersionNode = XMLQuery.GetSingleChildWithAttribute(appFoldersNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, stfVer);
			Dictionary<String, String> stfVersionFileNames = new Dictionary<String, String>();

			for (int i = 0; acceptableStfVersionNode != null && i < acceptableStfVersionNode.ChildNodes.Count; i++)
			{
				XmlNode fileNode = acceptableStfVersionNode.ChildNodes[i];
				String fileName = XMLQuery.GetAttribute(fileNode, XMLGlobal.s_NODEATTRIB_NAME);
				// The name is lowercased and trimmed only for the duplicate and prefix tests. The
				// node itself is added unchanged, so two children named "A.xml" and "a.xml " add
				// just the first node. Names that also appear in the regional or standard lists
				// are not checked against these, so such a file can be reported twice.
				fileName = fileName.ToLower().Trim();

				if (!stfVersionFileNames.ContainsKey(fileName))
				{
					acceptFileNodes.Add(fileNode);
					stfVersionFileNames.Add(fileName, String.Empty);
				}

				// The set collects lowercased names that begin with the RESTful prefix. The lookup
				// below uses the raw attribute value, so only names that are already lowercase and
				// unpadded match.
				if (isRestfulVersion && !restfulFileNames.ContainsKey(fileName))
				{
					if (fileName.StartsWith(XMLGlobal.s_NODE_MODULE_5_3_7_CORE_RESTFUL_PREFIX))
					{
						restfulFileNames.Add(fileName, String.Empty);
					}
				}
			}
		}

		// Counts missing RESTful-prefixed files as they are met, so that they can be held back
		// from the log.
		Int32 restfulFileCount = 0;
		for (int i = 0; i < acceptFileNodes.Count; i++)
		{
			XmlNode fileNode = acceptFileNodes[i];

			String fileName = XMLQuery.GetAttribute(fileNode, XMLGlobal.s_NODEATTRIB_NAME);
			String folderName = XMLQuery.GetAttribute(fileNode, XMLGlobal.s_NODEATTRIB_FOLDER);
			String fullPath = PathOptions.Combine(rootPath, folderName, fileName);
			String appKey = PathOptions.Combine(folderName, fileName);

			Boolean fileExists = FileSystemOptions.VerifyFileExists(fullPath);

			// A missing file outside the RESTful set is always reported. A missing RESTful file is
			// held back until the count reaches the set's size. With three such names all missing,
			// the first two set ignore to false, and the third reaches 3 >= 3 and is written.
			if (!fileExists)
			{
				Boolean ignore = true;
				if (restfulFileNames.ContainsKey(fileName))
				{
					ignore = false;
					restfulFileCount++;
					if (restfulFileCount >= restfulFileNames.Count)
					{
						ignore = true;
					}
				}

				// When ignore is true the message is written, despite what the name suggests.
				if (ignore)
				{
					// The message names the file by its folder-relative key, and the entry's path
					// attribute is the folder of the full path.
					String messageSz = ConstantValues.s_FILE + appKey + ConstantValues.s_MISSING_FILE_MSG2;
					AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Critical, PathOptions.GetFolderPath(fullPath));
				}
			}
		}

        // The returned value is the whole log's child count, not the number of files found missing
        // here.
        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


	/// <summary>
	/// Does the reverse of ValidateRegionFiles. It walks the files actually present under the
	/// checksum-named subfolder of the sequence and reports as Critical any file whose relative
	/// path is not in the acceptable list. The list is gathered the same way, without the duplicate
	/// and RESTful handling.
	/// </summary>
	private Int32 CheckFilesNotListed(XmlNode errorLog)
	{
		// Only this subfolder is scanned, but relative keys are cut against the sequence root
		// below, so they keep the subfolder name at their front.
		String checkPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_CHECKSUM);
		checkPath = PathOptions.PathTrim(checkPath );
		String rootPath = PathOptions.PathTrim(Frame().sequenceInfo.sequenceFolder);

		/// 1) Build allowed files
		XmlDocument chkDoc = GetSettingsFrame().GetChecksumListXML();
		XmlNode regionNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.RegionCode);
		XmlNode ichVersNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, XMLGlobal.s_M1_ACCEPTABLE_FILES_ICH_VERSIONS);
		XmlNode appFoldersNode = XMLQuery.GetSingleChildWithAttribute(chkDoc.DocumentElement, XMLGlobal.s_NODE_FOLDER, XMLGlobal.s_NODEATTRIB_NAME, XMLGlobal.s_M1_ACCEPTABLE_FILES_APPLICATION_ELEMENTS);

		XmlNode acceptableVersionNode = XMLQuery.GetSingleChildWithAttribute(regionNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.RegVersion);
		XmlNode acceptableIchVersionNode = XMLQuery.GetSingleChildWithAttribute(ichVersNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, GetSubmissionFrame().Submission.ICHVersion);

		List<XmlNode> acceptFileNodes = new List<XmlNode>();

		if (acceptableVersionNode != null)
		{
			for (int i = 0; i < acceptableVersionNode.ChildNodes.Count; i++)
			{
				XmlNode fileNode = acceptableVersionNode.ChildNodes[i];
				acceptFileNodes.Add(fileNode);
			}
		}

		for (int i = 0; acceptableIchVersionNode != null && i < acceptableIchVersionNode.ChildNodes.Count; i++)
		{
			XmlNode fileNode = acceptableIchVersionNode.ChildNodes[i];
			acceptFileNodes.Add(fileNode);
		}

		String stfVer = GetSubmissionFrame().STFVersionFromXML;
		if (!TextOption.IsEmpty(stfVer))
		{
			XmlNode acceptableStfVersionNode = XMLQuery.GetSingleChildWithAttribute(appFoldersNode, XMLGlobal.s_NODE_FILE, XMLGlobal.s_NODEATTRIB_NAME, stfVer);
			{
				for (int i = 0; acceptableStfVersionNode != null && i < acceptableStfVersionNode.ChildNodes.Count; i++)
				{
					XmlNode fileNode = acceptableStfVersionNode.ChildNodes[i];
					{
						acceptFileNodes.Add(fileNode);
					}
				}
			}
		}
		
		// Used as a set keyed by a normalized relative path; the values are empty. A file listed
		// by more than one source is stored once.
		Dictionary<String, String> stfAppFilesDictionary = new Dictionary<String, String>();
		for (int i = 0; i < acceptFileNodes.Count; i++)
		{
			XmlNode fileNode = acceptFileNodes[i];

			String fileName = XMLQuery.GetAttribute(fileNode, XMLGlobal.s_NODEATTRIB_NAME);
			String folderName = XMLQuery.GetAttribute(fileNode, XMLGlobal.s_NODEATTRIB_FOLDER);
			String appKey = PathOptions.Combine(folderName, fileName);
			// PathTrim and then GetPathKey are applied both here and to the actual files, so the
			// two sides compare in the same form.
			appKey = PathOptions.PathTrim(appKey);
			appKey = PathOptions.GetPathKey(appKey);

			if (!stfAppFilesDictionary.ContainsKey(appKey))
			{
				stfAppFilesDictionary.Add(appKey, String.Empty);
			}
		}

		/// 2) Get actual files into list
		List<String> actualAppFiles = FileSystemOptions.GetAllFilesFromFolderNoSort(checkPath, String.Empty);
		for (int i = 0; i < actualAppFiles.Count; i++)
		{
			String pathInFile = actualAppFiles[i];

			// Cuts the root prefix by length, which relies on each returned path starting with the
			// trimmed root. For a root of C:\seq\0001 and a file at C:\seq\0001\m1\a.pdf, this
			// gives \m1\a.pdf, and TrimStart makes it m1\a.pdf.
			String appKey = pathInFile.Substring(rootPath.Length);
			appKey = appKey.TrimStart('\\');
			appKey = PathOptions.PathTrim(appKey);
			appKey = PathOptions.GetPathKey(appKey);

			if (!stfAppFilesDictionary.ContainsKey(appKey))
			{
				String messageSz = StringTable.Get(1595464408) + appKey + ConstantValues.s_FILE_NOT_VALID_MSG;
				// The path attribute is the folder of the unexpected file, not of the sequence.
				AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Critical, PathOptions.GetFolderPath(pathInFile));
			}
		}

		Int32 count = errorLog.ChildNodes.Count;
		return count;
	}


	/// <summary>
	/// Reports as Critical each folder found directly inside the s_NODE_MODULE_MODULE_1 folder,
	/// with one entry per subfolder. GetDirectories lists only immediate children, so deeper
	/// folders are not reported. A missing base folder adds nothing here; CheckSequenceFolderExists
	/// reports that case.
	/// </summary>
	private Int32 CheckSubFolders(XmlNode errorLog)
    {
        String rootPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_MODULE_1);

        Boolean pathExists = FileSystemOptions.VerifyFolderExists(rootPath);

        if (pathExists)
        {
            DirectoryInfo rootInfo = new DirectoryInfo(rootPath);
            DirectoryInfo[] subDirs = rootInfo.GetDirectories();

            // GetDirectories returns an empty array when there are no subfolders, so the length
            // test is what skips the loop.
            if (subDirs != null && subDirs.Length > 0)
            {
                for (Int32 i = 0; i < subDirs.Length; i++)
                {
                    String messageSz = XMLGlobal.s_IMPROPER_FOLDER + subDirs[i].Name;

                    AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Critical, PathOptions.GetFolderPath(rootPath));
                }
            }
        }

        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Runs DTD validation on the file and turns each non-blank line of the validator's error text
    /// into an Error entry. Each entry reads prefix, error text, the is-invalid text, and the file
    /// path taken from the lowest folder of the application folder onward.
    /// </summary>
    private Int32 ValidateDtdErrors(String xmlFilePath, XmlNode errorLog)
    {
        Int32 errorCount = 0;
        XMLValidator xmlV = new XMLValidator();

        Boolean result = xmlV.ValidateXMLConfirmsToDTD(xmlFilePath);

        String errorLis = xmlV.validationError;
        // Lines are split on '\n' only; the Trim below removes a trailing '\r' from Windows line
        // ends, and blank lines are skipped.
        String[] errors = errorLis.Split(new Char[] { '\n' });

        for (Int32 i = 0; i < errors.Length; i++)
        {
            String messageSz = errors[i].Trim();
            String lowestKey = PathOptions.GetLowestPathEntry(Frame().sequenceInfo.applicationFolder);
            messageSz = StringTable.Get(1595464781) + messageSz + ConstantValues.s_IS_INVALID + PathOptions.GetFilePathStartingFromSubFolder(xmlFilePath, lowestKey) ;

            Boolean result2 = errors[i].Trim() != String.Empty;

            if (result2)
            {
                AppendMessage(errorLog, messageSz, MessageSeverity.Error, null);
                // The count is the position of the last non-blank line, not the number of
                // messages. For the lines "a", "" and "b" it returns 3 while writing two entries.
                errorCount = i + 1;
            }

        }

        Int32 count = errorCount;
        return count;
    }


    /// <summary>
    /// Works the same as ValidateDtdErrors but validates against the schema; the message layout and
    /// counting rule are the same.
    /// </summary>
    private Int32 ValidateSchemaErrors(String xmlFilePath, XmlNode errorLog)
    {
        Int32 errorCount = 0;
        XMLValidator xmlV = new XMLValidator();

        Boolean result = xmlV.ValidateXMLConfirmsToSchema(xmlFilePath);

        String errorLis = xmlV.validationError;
        String[] errors = errorLis.Split(new Char[] { '\n' });

        for (Int32 i = 0; i < errors.Length; i++)
        {
            String messageSz = errors[i].Trim();
            String lowestKey = PathOptions.GetLowestPathEntry(Frame().sequenceInfo.applicationFolder);
            messageSz = StringTable.Get(1595464781) + messageSz + ConstantValues.s_IS_INVALID + PathOptions.GetFilePathStartingFromSubFolder(xmlFilePath, lowestKey);

            Boolean result2 = errors[i].Trim() != String.Empty;

            if (result2)
            {
                AppendMessage(errorLog, messageSz, MessageSeverity.Error, null);
                errorCount = i + 1;
            }

        }

        Int32 count = errorCount;
        return count;
    }


    /// <summary>
    /// Adds one Error entry when the regional document has no node at the region path, or when that
    /// node has no children named by s_NODEATTRIB_FILE_CRC. Both cases give the same single
    /// message.
    /// </summary>
    private Int32 CheckRegionNodeHasEntries(XmlNode errorLog)
    {
		XmlDocument xmlDoc = GetSubmissionFrame().Submission.docRegion;
		XmlNode regNode = XMLQuery.XSelectSingleNode(xmlDoc, XMLGlobal.s_NODE_MODULE_PATH_REGION);

        List<XmlNode> regFileNodes = null;

        Boolean result = regNode != null;

        if (result)
        {
			regFileNodes = XMLQuery.GetMultipleChildren(regNode, XMLGlobal.s_NODEATTRIB_FILE_CRC);
        }

        Boolean result2 = regFileNodes == null || regFileNodes.Count <= 0;

        if (result2)
        {
            String messageSz = MessageManager.s_IMPROPER_REGIONAL_DOCUMENT;
            AppendMessage(errorLog, messageSz, MessageSeverity.Error, null);
        }

        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Compares an attribute of each child under the region node with the regional XML file name
    /// and reports each mismatch through AppendNodeError, which adds the node's id, original
    /// attribute and parent name. A missing region node or empty child list adds nothing;
    /// CheckRegionNodeHasEntries reports those cases.
    /// </summary>
    private Int32 CheckEntryAttributes(XmlNode errorLog)
    {
		XmlDocument xmlDoc = GetSubmissionFrame().Submission.docRegion;
		XmlNode regNode = XMLQuery.XSelectSingleNode(xmlDoc, XMLGlobal.s_NODE_MODULE_PATH_REGION);

        List<XmlNode> regFileNodes = null;

        Boolean result = regNode != null;

        if (result)
        {
			regFileNodes = XMLQuery.GetMultipleChildren(regNode, XMLGlobal.s_NODEATTRIB_FILE_CRC);
        }

        Boolean result2 = regFileNodes != null && regFileNodes.Count > 0;

        if (result2)
        {
            for (Int32 i = 0; i < regFileNodes.Count; i++)
            {
                XmlNode fileNode = regFileNodes[i];

                String fileName = XMLQuery.GetAttribute(fileNode, StringTable.Get(1595419064));

                // TextEquals decides the match; its rules for case are those of TextOption.
                Boolean result4 = !TextOption.TextEquals(fileName, ConstantValues.s_M1_REGIONAL_XML);

                if (result4)
                {
                    String messageSz = ConstantValues.s_IMPROPER_REGIONAL_FILE + fileName;

                    AppendNodeError(errorLog, fileNode, messageSz);
                }
            }
        }

        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Reports as an Error, with the full path in the text, a sequence that lacks the
    /// s_NODE_MODULE_MODULE_1 folder. The entry is written only when the log is not null.
    /// </summary>
    private Int32 CheckSequenceFolderExists(XmlNode errorLog)
    {
        String rootPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_MODULE_1);
        Boolean pathExists = FileSystemOptions.VerifyFolderExists(rootPath);

        if (!pathExists)
        {
            String messageSz = XMLGlobal.s_NO_FOLDER + rootPath;

            AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Error, null);
        }

        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Tests for a file, not a folder, at the combined path and reports the full path as an Error
    /// when it is absent.
    /// </summary>
    private Int32 CheckSequenceFileExists(XmlNode errorLog)
    {
		String path = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_PATH_B1_B2_DP);
        Boolean pathExists = FileSystemOptions.VerifyFileExists(path);

        if (!pathExists)
        {
            String messageSz = XMLGlobal.s_NO_B1_B2_DP_FOLDER + path;

            AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Error, null);
        }
        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Same pattern as CheckSequenceFolderExists, using the s_NODE_MODULE_1 folder name.
    /// </summary>
    private Int32 CheckCommonFolderExists(XmlNode errorLog)
    {
		String path = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_1);
        Boolean pathExists = FileSystemOptions.VerifyFolderExists(path);

        if (!pathExists)
        {
            String messageSz = XMLGlobal.s_NO_FOLDER + path;

            AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Error, null);
        }
        Int32 count = errorLog.ChildNodes.Count;
        return count;

    }


    /// <summary>
    /// Checks that the checksum-named folder scanned by CheckFilesNotListed exists.
    /// </summary>
    private Int32 CheckWorkFolderExists(XmlNode errorLog)
    {
		String path = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, XMLGlobal.s_NODE_MODULE_CHECKSUM);
        Boolean pathExists = FileSystemOptions.VerifyFolderExists(path);

        if (!pathExists)
        {
            String messageSz = XMLGlobal.s_NO_FOLDER + path;

            AppendMessageIfPresent(errorLog, messageSz, MessageSeverity.Error, null);
        }
        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }


    /// <summary>
    /// Adds one Error entry when the regional document has no node at the leaf-elements path.
    /// </summary>
    private Int32 CheckDocumentNodeExists(XmlNode errorLog)
    {
		XmlDocument xmlDoc = GetSubmissionFrame().Submission.docRegion;
		XmlNode regNode = XMLQuery.XSelectSingleNode(xmlDoc, XMLGlobal.s_NODE_MODULE_PATH_LEAFELEMENTS);

        Boolean result = regNode == null;

        if (result)
        {
            String messageSz = MessageManager.s_NO_LEAF_ELEMENTS;

            AppendMessage(errorLog, messageSz, MessageSeverity.Error, null);
        }

        Int32 count = errorLog.ChildNodes.Count;
        return count;
    }

    #endregion


    /// <summary>
    /// Returns the trimmed inner text of the node selected by the table path in the regional
    /// document, or an empty string when no node matches.
    /// </summary>
    private String GetRegionText()
    {
        String text = String.Empty;

        XmlDocument xmlDoc = GetSubmissionFrame().Submission.docRegion;
        XmlNode textNode = XMLQuery.XSelectSingleNode(xmlDoc, StringTable.Get(1595453315));

        if (textNode != null)
        {
            text = textNode.InnerText.Trim();
        }

        return text;
    }


    /// <summary>
    /// The lookup key is uppercased and trimmed, the same way IndexNodesByKey builds its keys. A
    /// hit also sets an attribute on the found node, so each successful lookup changes the
    /// document; a miss returns null and changes nothing.
    /// </summary>
    private XmlNode FindNodeByKey(Dictionary<String, XmlNode> nodesByKey, String key)
    {
        XmlNode found = null;

        key = key.ToUpper().Trim();

        if (nodesByKey.ContainsKey(key))
        {
            found = nodesByKey[key];
            XMLQuery.SetAttribute(found, StringTable.Get(1595419308), StringTable.Get(1595464343));
        }

        return found;
    }


    /// <summary>
    /// Keys come from an attribute, uppercased and trimmed. Dictionary.Add throws ArgumentException
    /// on a repeated key, so two nodes whose attribute values differ only in case or surrounding
    /// spaces make this method throw.
    /// </summary>
    private Dictionary<String, XmlNode> IndexNodesByKey(List<XmlNode> nodes)
    {
        Dictionary<String, XmlNode> nodesByKey = new Dictionary<String, XmlNode>();

        for (Int32 i = 0; i < nodes.Count; i++)
        {
            XmlNode node = nodes[i];
            String key = XMLQuery.GetAttribute(node, StringTable.Get(1595425052));
            key = key.ToUpper().Trim();

            nodesByKey.Add(key, node);
        }

        return nodesByKey;
    }


    /// <summary>
    /// Builds one entry for a leaf file. Its text joins the message, the module, the leaf's parent
    /// element name, the leaf's id attribute and an original attribute value. The type attribute
    /// uses the same table value that AppendMessage gives to Warning, and the id goes into the path
    /// attribute, or an empty string when null.
    /// </summary>
    private void AppendLeafError(XmlNode errorLog, ValLeafFileMetadata leafFile, String message)
    {
        XmlElement entry = errorLog.OwnerDocument.CreateElement(StringTable.Get(1595464348));
        String leafId = XMLQuery.GetAttribute(leafFile.Leaf, StringTable.Get(1595418605));

        String text = message + StringTable.Get(1595485811) + leafFile.Module;
        text = text + StringTable.Get(1595464379) + leafFile.Leaf.ParentNode.Name;
        text = text + StringTable.Get(1595464361) + XMLQuery.GetAttribute(leafFile.Leaf, StringTable.Get(1595418605));
        text = text + StringTable.Get(1595460572) + XMLQuery.GetOriginalAttribute(leafFile.Leaf, StringTable.Get(1595419048));

        entry.SetAttribute(StringTable.Get(1595464287), text);
        entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595418675));
        entry.SetAttribute(StringTable.Get(1595485800), leafId ?? String.Empty);
        errorLog.AppendChild(entry);
    }


    /// <summary>
    /// Same entry shape as AppendLeafError, but for any node. The text adds the id, an original
    /// attribute and the parent name in that order, so the node must have a parent.
    /// </summary>
    private void AppendNodeError(XmlNode errorLog, XmlNode node, String message)
    {
        XmlElement entry = errorLog.OwnerDocument.CreateElement(StringTable.Get(1595464348));
        String nodeId = XMLQuery.GetAttribute(node, StringTable.Get(1595418605));

        String text = message + StringTable.Get(1595461478) + nodeId;
        text = text + StringTable.Get(1595461401) + XMLQuery.GetOriginalAttribute(node, StringTable.Get(1595419048));
        text = text + StringTable.Get(1595461147) + node.ParentNode.Name;

        entry.SetAttribute(StringTable.Get(1595464287), text);
        entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595418675));
        entry.SetAttribute(StringTable.Get(1595485800), nodeId ?? String.Empty);
        errorLog.AppendChild(entry);
    }


    /// <summary>
    /// Maps the severity to the type attribute. Information, Warning, Critical and Notice also
    /// write the path attribute, using an empty string for null. Stop and every other severity,
    /// Error among them, get only the type, so a path passed with Error is dropped.
    /// </summary>
    private void AppendMessage(XmlNode errorLog, String message, MessageSeverity severity, String path)
    {
        XmlElement entry = errorLog.OwnerDocument.CreateElement(StringTable.Get(1595464348));
        entry.SetAttribute(StringTable.Get(1595464287), message);

        if (severity == MessageSeverity.Stop)
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595433251));
        }
        else if (severity == MessageSeverity.Information)
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595418984));
            entry.SetAttribute(StringTable.Get(1595485800), path ?? String.Empty);
        }
        else if (severity == MessageSeverity.Warning)
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595418675));
            entry.SetAttribute(StringTable.Get(1595485800), path ?? String.Empty);
        }
        else if (severity == MessageSeverity.Critical)
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595414385));
            entry.SetAttribute(StringTable.Get(1595485800), path ?? String.Empty);
        }
        else if (severity == MessageSeverity.Notice)
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595425298));
            entry.SetAttribute(StringTable.Get(1595485800), path ?? String.Empty);
        }
        else
        {
            entry.SetAttribute(StringTable.Get(1595485792), StringTable.Get(1595485719));
        }

        errorLog.AppendChild(entry);
    }


    /// <summary>
    /// Only the null-log guard differs from AppendMessage; the checks above still read the log's
    /// count afterwards.
    /// </summary>
    private void AppendMessageIfPresent(XmlNode errorLog, String message, MessageSeverity severity, String path)
    {
        if (errorLog != null)
        {
            AppendMessage(errorLog, message, severity, path);
        }
    }


    /// <summary>
    /// Adds a numbered entry under the log's last child rather than under the log itself, so the
    /// log must already have a child. The number is that child's current entry count plus one: with
    /// two entries present, the text starts with "3", then the table separator, then the message.
    /// </summary>
    private void AppendCountedError(XmlNode errorLog, String message)
    {
        if (errorLog != null)
        {
            message = (errorLog.LastChild.ChildNodes.Count + 1).ToString() + StringTable.Get(1595464264) + message;

            XmlElement entry = errorLog.OwnerDocument.CreateElement(StringTable.Get(1595453704));
            entry.SetAttribute(StringTable.Get(1595464287), message);
            errorLog.LastChild.AppendChild(entry);
        }
    }


    /// <summary>
    /// Accepts only exactly eight digits that form year, month and day in that order and that
    /// DateTime accepts. Month digits of 13, or a day past the month's end, make the constructor
    /// throw; the catch turns that into false.
    /// </summary>
    private Boolean IsValidDateString(String dateValue)
    {
        Boolean formatMet = false;

        Boolean result = !TextOption.IsEmpty(dateValue);

        if (result)
        {
            Boolean result2 = dateValue.Length == 8;

            if (result2)
            {
                try
                {
                    Char[] charC = dateValue.ToCharArray();

                    Boolean isDigit = true;

                    for (Int32 i = 0; i < charC.Length; i++)
                    {
                        Char curChar = charC[i];

                        // Once a non-digit is seen, isDigit stays false and the loop stops at that
                        // character.
                        isDigit = isDigit && char.IsDigit(curChar);

                        Boolean match = !isDigit;
                        if (match)
                        {
                            break;
                        }
                    }


                    Boolean result3 = isDigit;

                    if (result3)
                    {
                        String sYear = dateValue.Substring(0, 4);
                        String sMon = dateValue.Substring(4, 2);
                        String sDay = dateValue.Substring(6, 2);

                        Int32 year = Int32.Parse(sYear);
                        Int32 mon = Int32.Parse(sMon);
                        Int32 day = Int32.Parse(sDay);

                        DateTime rDate = new DateTime(year, mon, day);

                        formatMet = true;
                    }
                }
                catch
                {
                }
            }
        }


        Boolean result2_1 = formatMet;
        return result2_1;
    }


    /// <summary>
    /// Returns true only when dateOne's parsed value is strictly greater than dateTwo's; equal
    /// values give false.
    /// </summary>
    private Boolean IsGreaterVersion(String dateOne, String dateTwo)
    {
        Decimal lValue = this.ParseVersionNumber(dateTwo);
        Decimal hValue = this.ParseVersionNumber(dateOne);

        Boolean result = hValue > lValue;

        Boolean orrr = result;
        return orrr;
    }


    /// <summary>
    /// Keeps the first period-separated part as the whole number and joins all later parts after
    /// one decimal point. For example, "3.1.2" becomes "3.12", so "1.9" parses as 1.9 and ranks
    /// above "1.10", which parses as 1.10.
    /// </summary>
    private Decimal ParseVersionNumber(String dateValue)
    {
        Decimal valueOut = 0;


        List<String> dateComps = TextOption.ParseStringComponentsFromDelimeter(dateValue, ConstantValues.STRING_PERIOD, false);
        String partVersion = String.Empty;

        // With no components the result stays 0. Text that is not numeric makes Convert.ToDecimal
        // throw FormatException, which is not caught here.
        Boolean result = dateComps.Count > 0;

        if (result)
        {
            for (Int32 i = 1; i < dateComps.Count; i++)
            {
                partVersion += dateComps[i];
            }

            dateValue = dateComps[0] + ConstantValues.STRING_PERIOD + partVersion;

            // The invariant culture keeps the period as the decimal separator whatever the
            // machine's locale.
            valueOut = Convert.ToDecimal(dateValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        Decimal orrr = valueOut;
        return orrr;
    }


    /// <summary>
    /// Returns a new list of seven fixed file-name constants on each call, so a caller may change
    /// it without affecting later calls.
    /// </summary>
    private List<String> GetRequiredFileNames()
    {
        List<String> requiredVersions = new List<String>();

        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_REGIONAL_XML);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_0_LIECCLNP);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_0_LEAF);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_0_LEAFPRDPND);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_F_NSPCN);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_0_LC);
        requiredVersions.Add(XMLGlobal.s_FILENAME_M1_0_LOGO);

        List<String> orrr = requiredVersions;
        return orrr;
    }


    /// <summary>
    /// Picks the required file names by the given code through four TextEquals branches; two of
    /// them add the same three names. A code that matches no branch gives an empty list.
    /// </summary>
    private List<String> GetRequiredFilesForRegion(String appVersion)
    {
        List<String> requiredVersionsA = new List<String>();

        Boolean result = TextOption.TextEquals(appVersion, XMLGlobal.s_NODEATTRIB_EURA);

        if (result)
        {
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LIECCLNP);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LC);
            requiredVersionsA.Add(StringTable.Get(1595464310));
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAFPRDPND);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAF);
        }
        else if (TextOption.TextEquals(appVersion, StringTable.Get(1595456108)))
        {
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LIECCLNP);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAF);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAFPRDPND);
        }
        else if (TextOption.TextEquals(appVersion, StringTable.Get(1595456012)))
        {
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LIECCLNP);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAF);
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LEAFPRDPND);
        }
        else if (TextOption.TextEquals(appVersion, StringTable.Get(1595419278)))
        {
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_REGIONAL_XML);
            requiredVersionsA.Add(StringTable.Get(1595464317));
            requiredVersionsA.Add(XMLGlobal.s_FILENAME_M1_0_LOGO);
            requiredVersionsA.Add(StringTable.Get(1595464296));
        }

        List<String> orrr = requiredVersionsA;
        return orrr;
    }


    /// <summary>
    /// String.Contains is an ordinal, case-sensitive substring test, so the item "a.xml" is found
    /// in "data.xml". The loop stops at the first hit.
    /// </summary>
    private Boolean ContainsAnyItem(List<String> items, String text)
    {
        Boolean found = false;

        for (Int32 i = 0; i < items.Count; i++)
        {
            String item = items[i];

            if (text.Contains(item))
            {
                found = true;
                break;
            }
        }

        return found;
    }


    /// <summary>
    /// Replaces '-' and ',' with '/', splits on a table delimiter and needs exactly three parts. It
    /// then writes the third part unchanged, followed by the first and second parts parsed as
    /// numbers and formatted with a table format string. Fewer or more parts, or a part that fails
    /// to parse, give an empty string.
    /// </summary>
    public String NormalizeDateString(String dateValue)
    {
        String normalized = String.Empty;

        try
        {
            if (!TextOption.IsEmpty(dateValue))
            {
                dateValue = dateValue.Trim();

                String slashed = dateValue.Replace('-', '/');
                slashed = slashed.Replace(',', '/');

                List<String> parts = TextOption.ParseStringComponentsFromDelimeter(slashed, StringTable.Get(1595420113), false);

                if (parts.Count == 3)
                {
                    Int32 month = Int32.Parse(parts[0]);
                    Int32 day = Int32.Parse(parts[1]);

                    // The third part is neither parsed nor checked, so whatever text it holds is
                    // copied to the front of the result.
                    normalized = parts[2] + month.ToString(StringTable.Get(1595464215)) + day.ToString(StringTable.Get(1595464215));
                }
            }
        }
        catch
        {
        }

        return normalized;
    }


    /// <summary>
    /// Returns true only when both strings are non-empty under TextOption.IsEmpty; the label does
    /// not affect the result.
    /// </summary>
    private Boolean AreBothNonEmpty2(String label, String first, String second)
    {
        Boolean bothSet = false;

        if (!TextOption.IsEmpty(first) && !TextOption.IsEmpty(second))
        {
            bothSet = true;
        }

        return bothSet;
    }
}
