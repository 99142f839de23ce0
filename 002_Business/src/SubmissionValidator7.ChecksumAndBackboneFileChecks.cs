/*
 * Checks a submission sequence's backbone files against a checksum list loaded from the settings
 * XML. For region, ICH and application versions, the code finds the matching groups in that list
 * and gathers their file entries (name, section, MD5). It then compares real MD5 hashes, reports
 * listed files that are missing and reports files on disk that are not listed. Other checks cover
 * the casing of backbone file names and where backbone folders sit. Every check appends message
 * elements to a shared problems node and returns that node's total child count. Date and numeric
 * helpers sit alongside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    #region backboneChecksums
    /// <summary>
    /// Checks one backbone file. The expected MD5 is looked up in the checksum list by folder
    /// group, then STF version, then schema version. A file that is absent adds no message.
    /// </summary>
    int ValidateFileChecksum(XmlNode problems, bool isReg, string subFolder, string stfVersion, String schemaVersion,
        string fileName)
    {
        string pathPlain = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, fileName);
        // Regional files live in the submission's regional backbone folder rather than the
        // sequence folder, so the path is rebuilt from it.
        if (isReg)
            pathPlain = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder, fileName);

        XmlDocument checksums = GetSettingsFrame().GetChecksumListXML();
        XmlNode xprojectNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            subFolder);

        XmlNode xstfProjectNode = XMLQuery.GetSingleChildWithAttribute(xprojectNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            stfVersion);

        XmlNode xschemaNode = XMLQuery.GetSingleChildWithAttribute(xstfProjectNode, StringTable.zd(1595418984),
            BZUti.eCTD_NAME,
            schemaVersion);

        // If any level of the lookup finds no schema node, the expected checksum stays empty and
        // is compared as is against the real hash.
        string checksum = string.Empty;

        if (xschemaNode != null)
        {
            checksum = XMLQuery.GetAttribute(xschemaNode, BZUti.eCTD_CHAR_MD5CLEAR);
        }

        ChecksumOptions csInfo = new ChecksumOptions();
        if (FileSystemOptions.VerifyFileExists(pathPlain))
        {
            string md5 = csInfo.GetMD5OfFile(pathPlain);
            // The hashes are compared with TextEquals, not ==. A mismatch adds one message that
            // quotes both hashes.
            if (TextOption.TextEquals(checksum, md5) == false)
            {
                string msg = "Checksum inconsistency found for file \"" + fileName + "\". " +
                             "The real one is " + md5 + " while backbone checksums list defines " +
                             checksum + ".";

                AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
            }
        }

        // This is the number of all messages under problems, including ones added by earlier
        // checks, not just those from this call.
        return (problems.ChildNodes.Count);
    }

    /// <summary>
    /// Checks MD5 hashes for every file listed under the submission's regional version and its ICH
    /// version. Entries without an expected MD5, and files that do not exist, are skipped silently.
    /// </summary>
    int CheckModuleChecksums(XmlNode problems)
    {
        string pathPlain = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, BZUti.ACRONYM_REG);
        pathPlain = PathOptions.PathTrim(pathPlain);
        // Listed files are resolved against the trimmed sequence folder as sequence folder, then
        // section, then file name.
        string xpath = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);

        XmlDocument checksums = GetSettingsFrame().GetChecksumListXML();
        // Region entries are found by region code. The ICH group sits beside them under the
        // document root and is found by a fixed name.
        XmlNode xprojectNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegionCode);
        // The ICH group is found under the document root by a fixed name, alongside the region
        // entries that are matched by region code.
        XmlNode xschemaGroupNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            StringTable.zd(1595464003));

        XmlNode xSchemaNodesOnNodes = XMLQuery.GetSingleChildWithAttribute(xprojectNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegVersion);
        XmlNode xSchemaNodesOnStf = XMLQuery.GetSingleChildWithAttribute(xschemaGroupNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> xstfSchemaNodes = new List<XmlNode>();
        ChecksumOptions csInfo;
        int i;

        // The regional and ICH version entries are optional; a missing one adds no files.
        if (xSchemaNodesOnNodes != null)
        {
            for (i = 0; i < xSchemaNodesOnNodes.ChildNodes.Count; i++)
            {
                XmlNode xschemaNode = xSchemaNodesOnNodes.ChildNodes[i];
                xstfSchemaNodes.Add(xschemaNode);
            }
        }

        // The null test sits in the loop condition, so a missing ICH version entry ends the loop
        // before any child is read.
        for (i = 0; xSchemaNodesOnStf != null && i < xSchemaNodesOnStf.ChildNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xSchemaNodesOnStf.ChildNodes[i];
            xstfSchemaNodes.Add(xstfSchemaNode);
        }

        // Regional entries come first and ICH entries follow, in document order. Duplicates across
        // the two lists are hashed twice.
        csInfo = new ChecksumOptions();
        for (i = 0; i < xstfSchemaNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xstfSchemaNodes[i];
            string fileName = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_NAME);
            string xsection = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_CHAR_XSECTION);
            String md5expected = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_CHAR_MD5CLEAR);
            if (!TextOption.IsEmpty(md5expected))
            {
                string full = PathOptions.Combine(xpath, xsection, fileName);
                // Messages name the file by its section-relative path, not by the absolute path.
                string pathSplit = PathOptions.Combine(xsection, fileName);

                if (FileSystemOptions.VerifyFileExists(full))
                {
                    String md5real = csInfo.GetMD5OfFile(full);
                    if (TextOption.TextEquals(md5expected, md5real) == false)
                    {
                        string msg = "Checksum inconsistency found for file \"" + pathSplit + "\". " +
                                     "The real one is " + md5real + " while backbone checksums list defines " +
                                     md5expected + ".";
                        AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
                    }
                }
            }
        }

        return problems.ChildNodes.Count;
    }

    /// <summary>
    /// Returns true when the parent elements of the two nodes resolve to the same section xpath.
    /// The comparison uses TextEquals.
    /// </summary>
    bool AreInSameSection(XmlNode son, XmlNode other)
    {
        bool equals = true;
        XmlNode nson = son.ParentNode;
        XmlNode nother = other.ParentNode;

        eCTDQuery query = new eCTDQuery();
        string sonPath = query.GetSectionFullXpathReadOnly(nson);
        string otherPath = query.GetSectionFullXpathReadOnly(nother);

        if (TextOption.TextEquals(sonPath, otherPath) == false)
        {
            equals = false;
        }

        return (equals);
    }

    /// <summary>
    /// Reports every listed file that does not exist under the sequence folder. The list combines
    /// regional, ICH and application (STF version) entries, and some missing OTF-prefixed files can
    /// be tolerated.
    /// </summary>
    int CheckListedFileChecksums(XmlNode problems)
    {
        string pathPlain = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, BZUti.ACRONYM_REG);
        pathPlain = PathOptions.PathTrim(pathPlain);
        string xpath = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);

        XmlDocument checksums = GetSettingsFrame().GetChecksumListXML();
        XmlNode xprojectNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegionCode);
        XmlNode xschemaGroupNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            StringTable.zd(1595464003));

        XmlNode xstfApplNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            BZUti.eCTD_ATTR_RBGROUP_APPL);

        XmlNode xSchemaNodesOnNodes = XMLQuery.GetSingleChildWithAttribute(xprojectNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegVersion);
        XmlNode xSchemaNodesOnStf = XMLQuery.GetSingleChildWithAttribute(xschemaGroupNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.ICHVersion);


        List<XmlNode> xstfSchemaNodes = new List<XmlNode>();
        int i;

        if (xSchemaNodesOnNodes != null)
        {
            for (i = 0; i < xSchemaNodesOnNodes.ChildNodes.Count; i++)
            {
                XmlNode xschemaNode = xSchemaNodesOnNodes.ChildNodes[i];
                xstfSchemaNodes.Add(xschemaNode);
            }
        }

        for (i = 0; xSchemaNodesOnStf != null && i < xSchemaNodesOnStf.ChildNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xSchemaNodesOnStf.ChildNodes[i];
            xstfSchemaNodes.Add(xstfSchemaNode);
        }

        // Retrieve also STF schema from document file
        string version = GetSubmissionFrame().STFVersionFromXML;
        // verOtfiles is set only when the STF version read from the XML equals the OTF general
        // version. Only then are OTF-prefixed names collected for tolerance.
        bool verOtfiles = false;
        Dictionary<string, string> fileOtfErrorChecker = new Dictionary<string, string>();
        int skippedCount;
        if (!TextOption.IsEmpty(version))
        {
            verOtfiles = TextOption.TextEquals(version, BZUti.VER_OTF_GENERAL);
            XmlNode verStfNode =
                XMLQuery.GetSingleChildWithAttribute(xstfApplNode, BZUti.eCTD_CHILD_GENERAL,
                    BZUti.eCTD_NAME,
                    version);
            // addedNode removes repeated names only among the application-version entries, keyed
            // by lowercased, trimmed name. Those entries can still repeat names from the regional
            // or ICH lists.
            Dictionary<string, string> addedNode = new Dictionary<string, string>();
            for (i = 0; verStfNode != null && i < verStfNode.ChildNodes.Count; i++)
            {
                XmlNode xstfSchemaNode = verStfNode.ChildNodes[i];
                string filenameStf = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_NAME);
                filenameStf = filenameStf.ToLower().Trim();
                if (!addedNode.ContainsKey(filenameStf))
                {
                    xstfSchemaNodes.Add(xstfSchemaNode);
                    addedNode.Add(filenameStf, string.Empty);
                }

                // In OTF mode, each application file whose lowercased name starts with the OTF
                // prefix is recorded, and the set's size becomes the tolerance limit below.
                if (verOtfiles)
                {
                    if (filenameStf.StartsWith(BZUti.OTF_FILE_PREFIX))
                    {
                        fileOtfErrorChecker[filenameStf] = string.Empty;
                    }
                }
            }
        }


        string fileName;
        string xsection;
        skippedCount = 0;
        for (i = 0; i < xstfSchemaNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xstfSchemaNodes[i];
            fileName = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_NAME);
            xsection = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_CHAR_XSECTION);
            string full = PathOptions.Combine(xpath, xsection, fileName);
            string pathSplit = PathOptions.Combine(xsection, fileName);

            // Only files that are absent produce messages here. Hash mismatches are handled by the
            // module checksum check.
            if (!FileSystemOptions.VerifyFileExists(full))
            {
                bool skipError = false;
                // Missing OTF files are tolerated until the skip count reaches the number of
                // recorded OTF names. With 3 recorded names, the first two missing ones are
                // skipped and the third is reported, so messages appear only when every recorded
                // OTF file is absent.
                if (fileOtfErrorChecker.ContainsKey(fileName))
                {
                    skipError = true;
                    skippedCount++;
                    if (skippedCount >= fileOtfErrorChecker.Count)
                    {
                        skipError = false;
                    }
                }

                if (!skipError)
                {
                    // The message wraps the section-relative path in the fixed not-found prefix
                    // and suffix.
                    string msg = BZUti.REPORTEDFILE_MSG_BEGIN + pathSplit + BZUti.REPORTEDFILE_MSG_NOTFOUND;
                    AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
                }
            }
        }

        return problems.ChildNodes.Count;
    }

    /// <summary>
    /// Reports files under the sequence's regional subfolder that are not listed in the regional,
    /// ICH or application checksum entries. Each such file becomes a MISPLACEDFILE message carrying
    /// its folder.
    /// </summary>
    int CheckUnlistedFiles(XmlNode problems)
    {
        string pathPlain = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, BZUti.ACRONYM_REG);
        pathPlain = PathOptions.PathTrim(pathPlain);
        string xpath = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);

        XmlDocument checksums = GetSettingsFrame().GetChecksumListXML();
        XmlNode xprojectNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegionCode);
        XmlNode xschemaGroupNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            StringTable.zd(1595464003));

        XmlNode xstfApplNode = XMLQuery.GetSingleChildWithAttribute(checksums.DocumentElement,
            BZUti.eCTD_GENERALXPATH, BZUti.eCTD_NAME,
            BZUti.eCTD_ATTR_RBGROUP_APPL);

        XmlNode xSchemaNodesOnNodes = XMLQuery.GetSingleChildWithAttribute(xprojectNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.RegVersion);
        XmlNode xSchemaNodesOnStf = XMLQuery.GetSingleChildWithAttribute(xschemaGroupNode, BZUti.eCTD_CHILD_GENERAL,
            BZUti.eCTD_NAME,
            GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> xstfSchemaNodes = new List<XmlNode>();

        int i;
        if (xSchemaNodesOnNodes != null)
        {
            for (i = 0; i < xSchemaNodesOnNodes.ChildNodes.Count; i++)
            {
                XmlNode xschemaNode = xSchemaNodesOnNodes.ChildNodes[i];
                xstfSchemaNodes.Add(xschemaNode);
            }
        }

        for (i = 0; xSchemaNodesOnStf != null && i < xSchemaNodesOnStf.ChildNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xSchemaNodesOnStf.ChildNodes[i];
            xstfSchemaNodes.Add(xstfSchemaNode);
        }

        // Retrieve also STF schema from document file
        string version = GetSubmissionFrame().STFVersionFromXML;
        if (!TextOption.IsEmpty(version))
        {
            XmlNode verStfNode =
                XMLQuery.GetSingleChildWithAttribute(xstfApplNode, BZUti.eCTD_CHILD_GENERAL,
                    BZUti.eCTD_NAME,
                    version);
            for (i = 0; verStfNode != null && i < verStfNode.ChildNodes.Count; i++)
            {
                XmlNode xstfSchemaNode = verStfNode.ChildNodes[i];
                xstfSchemaNodes.Add(xstfSchemaNode);
            }
        }

        // The set holds the listed files as normalised relative keys, so the files on disk can be
        // looked up in the same form.
        Dictionary<string, string> checkByName = new Dictionary<string, string>();

        for (i = 0; i < xstfSchemaNodes.Count; i++)
        {
            XmlNode xstfSchemaNode = xstfSchemaNodes[i];
            string fileName = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_NAME);
            string xsection = XMLQuery.GetAttribute(xstfSchemaNode, BZUti.eCTD_CHAR_XSECTION);

            // Each listed path is built as section/name, then passed through PathTrim and
            // GetPathKey. Disk paths get the same normalisation below, so both sides compare as
            // equal keys.
            fileName = PathOptions.Combine(xsection, fileName);
            fileName = PathOptions.PathTrim(fileName);
            fileName = PathOptions.GetPathKey(fileName);

            if (!checkByName.ContainsKey(fileName))
                checkByName.Add(fileName, string.Empty);
        }



        // The enumeration starts at the regional subfolder, so files elsewhere in the sequence are
        // never checked here.
        List<string> regFiles = FileSystemOptions.GetAllFilesFromFolderNoSort(pathPlain, string.Empty);
        for (i = 0; i < regFiles.Count; i++)
        {
            string servPath = regFiles[i];
            // The code assumes that each returned path begins with the trimmed sequence folder.
            // Cutting that prefix leaves a path relative to the sequence, matching how listed keys
            // are built.
            string realPath = servPath.Substring(xpath.Length);
            // The separator left at the start after the prefix is cut is removed. Without this,
            // keys would not match entries built from section and name.
            realPath = realPath.TrimStart(new char[] { '\\' });
            realPath = PathOptions.PathTrim(realPath);
            realPath = PathOptions.GetPathKey(realPath);

            if (!checkByName.ContainsKey(realPath))
            {
                string msg = "File --> " + realPath + " <-- has not a checksum on main backbone list.";
                // The folder of the unlisted file goes with the message as its path, which
                // AppendMessageElement stores for MISPLACEDFILE.
                AppendMessageIfNotNull(problems, msg, MessageSeverity.MISPLACEDFILE,
                    PathOptions.GetFolderPath(servPath));
            }
        }


        return problems.ChildNodes.Count;
    }

    #region primaryValidations
    /// <summary>
    /// Picks the ICH or regional backbone document, and for each one an old-STF or current-STF
    /// folder extractor. It reports when the extracted folder holds the not-defined marker, with a
    /// tag naming which backbone was checked.
    /// </summary>
    int CheckDocumentReferences(XmlNode problems, bool isReg, bool isOldSTF)
    {
        string folder = string.Empty;
        string sub = string.Empty;
        string xfolder = GetContext().sequenceInfo.sequenceFolder;
        string versionNode = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, BZUti.ACRONYM_REG);

        string msgPrepend = string.Empty;
        if (!isReg)
        {
            XmlDocument xdoc = GetSubmissionFrame().Submission.docICH;
            if (isOldSTF)
            {
                versionNode = PathOptions.Combine(versionNode, BZUti.ACRONYM_APPL);
                // A null result from any extractor becomes an empty string, which cannot contain
                // the marker, so no message is added.
                folder = ExtractIchFolder(xdoc) ?? string.Empty;
                msgPrepend = BZUti.eCTD_CHAR_ICH;
            }
            else
            {
                versionNode = PathOptions.Combine(versionNode, StringTable.zd(1595456955));
                folder = ExtractFolderFromXml(xdoc) ?? string.Empty;
                msgPrepend = BZUti.eCTD_CHAR_ICH_REG;
            }
        }
        else
        {
            xfolder = GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder;
            XmlDocument xdoc = GetSubmissionFrame().Submission.docRegion;
            if (isOldSTF)
            {
                folder = ExtractRegionFolder(xdoc) ?? string.Empty;
                versionNode = PathOptions.Combine(versionNode, BZUti.ACRONYM_APPL);
                msgPrepend = BZUti.eCTD_CHAR_REG;
            }
            else
            {
                folder = ExtractAltFolder(xdoc) ?? string.Empty;
                versionNode = PathOptions.Combine(versionNode, StringTable.zd(1595456955));
                msgPrepend = BZUti.eCTD_CHAR_OTF;
            }
        }

        sub = folder;
        // The marker is searched as a substring, so the message fires wherever the marker appears
        // within the extracted folder text.
        if (sub.Contains(BZUti.ALERT_MSG_NOTDEFINEDFILE))
        {
            string msg = BZUti.eCTD_CHAR_NOTASK + sub + StringTable.zd(1595420121) + msgPrepend;
            // AppendMessageElement is called directly here with no null check, so problems must
            // not be null.
            AppendMessageElement(problems, msg, MessageSeverity.NONE, null);
        }

        return problems.ChildNodes.Count;
    }


    /// <summary>
    /// Reports when the regional backbone folder is not the expected fixed subfolder of the
    /// sequence folder. PathEquals does the comparison, and the message includes the regional leaf
    /// href.
    /// </summary>
    int CheckBackbonePath(XmlNode problems)
    {
        string fullPath = GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder;
        string parent = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595488113));
        if (!PathOptions.PathEquals(fullPath, parent))
        {
            string msg = BZUti.ALERT_MSG_BACKBONENOTPERREG + GetContext().GetSubmissionFrame().Submission.regLeafHref +
                                        BZUti.ALERT_MSG_BACKBONENOTPERREG2;
            AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
        }

        return problems.ChildNodes.Count;
    }


    /// <summary>
    /// Validates one XML file against its DTD and turns each non-blank line of the validator's
    /// error text into a message. The message gives the file's path from the application folder's
    /// lowest entry onward.
    /// </summary>
    int ValidateXmlAgainstDtd(string fileEvaluate, XmlNode problems)
    {
        int countTot = 0;

        XMLValidator xmlValidator = new XMLValidator();
        bool valid = xmlValidator.ValidateXMLConfirmsToDTD(fileEvaluate);
        string errMsg = xmlValidator.validationError;
        // The error text is split on newlines, and blank lines (including the one after a trailing
        // newline) are skipped.
        string[] errMsgs = errMsg.Split('\n');
        int k = 0;
        while (k < errMsgs.Length)
        {
            string msgT = errMsgs[k].Trim();
            string xpathB = PathOptions.GetLowestPathEntry(GetContext().sequenceInfo.applicationFolder);
            msgT = "DTD error for XML file " + msgT + " in folder " +
                   PathOptions.GetFilePathStartingFromSubFolder(fileEvaluate, xpathB);
            if (errMsgs[k].Trim() != string.Empty)
            {
                AppendMessageElement(problems, msgT, MessageSeverity.NONE, null);
                // countTot holds the position of the last non-blank line, not the number of
                // messages. For errors "a\n\nb" the split gives three parts, two messages are
                // added and 3 is returned.
                countTot = k + 1;
            }

            k++;
        }


        return countTot;
    }
    #endregion primaryValidations

    #region baseNoneFiles

    /// <summary>
    /// Runs two checks. The first looks for a schema head file whose name matches only when case is
    /// ignored. The second checks that the regional backbone path is the expected DTD-root path
    /// under the sequence folder.
    /// </summary>
    int CheckBackboneFolder(XmlNode problems)
    {
        string regBackFolderName = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595488113));
        DirectoryInfo regBackFolder = new DirectoryInfo(regBackFolderName);
        // A regional folder that does not exist gives a null list, so the name check is skipped
        // without error.
        FileInfo[] stfFiles = regBackFolder.Exists ? regBackFolder.GetFiles() : null;
        if (stfFiles != null)
        {
            for (int i = 0; i < stfFiles.Length; i++)
            {
                FileInfo file = stfFiles[i];
                // A match is first found ignoring case. A message is added only if the exact-case
                // comparison then fails, that is, when the name differs only in letter case.
                if (TextOption.TextEquals(file.Name, BZUti.SCHEMA_HEAD))
                {
                    if (!TextOption.TextEqualsWithCase(file.Name, BZUti.SCHEMA_HEAD))
                    {
                        string msg = BZUti.ALERT_MSG_SCHEMAHEADNAME + file.Name + BZUti.ALERT_MSG_SCHEMAHEADNAME2;
                        AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
                    }

                    // Scanning stops at the first case-insensitive match, so at most one casing
                    // message comes from this loop.
                    break;
                }
            }
        }

        // The check reuses the variable for the regional backbone path and compares it with the
        // sequence folder joined to the regional DTD root.
        regBackFolderName = GetContext().GetSubmissionFrame().Submission.RegionalBackbonePath;
        string fullPath = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, BZUti.eCTD_REGIONAL_DTD_ROOT);
        if (!PathOptions.PathEquals(regBackFolderName, fullPath))
        {
            string msg = BZUti.ALERT_MSG_BACKBONENOTPERREG + GetContext().GetSubmissionFrame().Submission.regLeafHref + BZUti.ALERT_MSG_BACKBONENOTPERREG2;
            AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
        }


        return (problems.ChildNodes.Count);
    }

    /// <summary>
    /// Pulls a folder string out of the document's serialized XML by scanning text markers, not by
    /// querying nodes. Any step that fails leaves an empty string.
    /// </summary>
    string ExtractFolderFromXml(XmlDocument xdoc)
    {
        string folder = string.Empty;
        try
        {
            string xml = xdoc.OuterXml;
            string marker = StringTable.zd(1595431767);
            int index = xml.IndexOf(marker);
            // If the first marker is absent, IndexOf gives -1 and Substring throws. The empty
            // catch turns that into an empty result.
            string head = xml.Substring(0, index);
            index = head.IndexOf(StringTable.zd(1595458224));
            // Each later search requires an index above 0, so a token found at position 0 is
            // treated the same as one not found.
            if (index > 0)
            {
                string part = head.Substring(index);
                index = part.IndexOf(StringTable.zd(1595458219));
                if (index > 0)
                {
                    string value = part.Substring(0, index);
                    string key = StringTable.zd(1595458131);
                    index = value.IndexOf(key);
                    if (index > 0)
                    {
                        string rest = value.Substring(index + key.Length);
                        // The folder ends at the last occurrence of the closing token within what
                        // follows the key, so earlier occurrences stay inside the value.
                        index = rest.LastIndexOf(StringTable.zd(1595443591));
                        if (index > 0)
                        {
                            folder = rest.Substring(0, index);
                        }
                    }
                }
            }
        }
        catch
        {
        }

        return folder;
    }

    /// <summary>
    /// Reports when the base backbone file in the sequence folder matches the expected name only
    /// when case is ignored. Only the first case-insensitive match is examined.
    /// </summary>
    int CheckSingleFileName(XmlNode problems)
    {
        DirectoryInfo backFolder = new DirectoryInfo(GetContext().sequenceInfo.sequenceFolder);
        // DirectoryInfo.GetFiles throws if the sequence folder does not exist, and this method
        // does not catch it.
        FileInfo[] flist = backFolder.GetFiles();
        if (flist != null)
        {
            for (int i = 0; i < flist.Length; i++)
            {
                FileInfo file = flist[i];
                if (TextOption.TextEquals(file.Name, BZUti.eCTD_BASE_BACKBONE_NAME))
                {
                    if (!TextOption.TextEqualsWithCase(file.Name, BZUti.eCTD_BASE_BACKBONE_NAME))
                    {
                        string msg = BZUti.ALERT_MSG_BACKBONEBASENAME
                                     + file.Name + BZUti.ALERT_MSG_BACKBONEBASENAME2;

                        AppendMessageIfNotNull(problems, msg, MessageSeverity.NONE, null);
                    }

                    break;
                }
            }
        }

        return (problems.ChildNodes.Count);
    }

    /// <summary>
    /// Looks up a node in an index built by BuildNodeIndex and marks the node found as already
    /// used. A miss returns null and marks nothing.
    /// </summary>
    XmlNode FindNodeByKey(Dictionary<string, XmlNode> dtdMatches, string name)
    {
        XmlNode grpEle = null;
        // The key is normalised the way BuildNodeIndex does it, uppercased and trimmed, so " abc"
        // and "ABC" find the same entry.
        name = name.ToUpper().Trim();
        if (dtdMatches.ContainsKey(name))
        {
            grpEle = dtdMatches[name];
            // The has-been-loaded attribute is written on the shared node, so the mark can be seen
            // by anything that holds this node.
            XMLQuery.SetAttribute(grpEle, BZUti.egHAS_BEEN_LOADED, BZUti.eCTD_BACKBONE_ALREADYUSED);
        }

        return grpEle;
    }

    /// <summary>
    /// Indexes nodes by their STF name attribute, uppercased and trimmed.
    /// </summary>
    Dictionary<string, XmlNode> BuildNodeIndex(List<XmlNode> elements)
    {
        Dictionary<string, XmlNode> item = new Dictionary<string, XmlNode>();
        int i = 0;
        while (i < elements.Count)
        {
            XmlNode csGroup = elements[i];
            string key = XMLQuery.GetAttribute(csGroup, BZUti.egSTFNAME);
            key = key.ToUpper().Trim();
            // Dictionary.Add throws on a repeated key, so names must be unique after
            // normalisation. For example, "a" and " A" collide.
            item.Add(key, csGroup);
            i++;
        }

        return (item);
    }
    #endregion baseNoneFiles
    #endregion backboneChecksums

    /// <summary>
    /// Appends a changed-file message element. Its text joins the message, the module, the leaf's
    /// parent element name and two leaf attributes, and its path is one of those attributes, or
    /// empty.
    /// </summary>
    void AppendLeafMetadataElement(XmlNode node, ValLeafFileMetadata metadata, string msg)
    {
        XmlElement msgNode = node.OwnerDocument.CreateElement(BZUti.eCTD_NODEITEM);
        string text = msg + StringTable.zd(1595464331) + metadata.Module;
        text = text + StringTable.zd(1595464379) + metadata.Leaf.ParentNode.Name;
        text = text + StringTable.zd(1595464361) + XMLQuery.GetAttribute(metadata.Leaf, StringTable.zd(1595418605));
        text = text + StringTable.zd(1595460572) + XMLQuery.GetOriginalAttribute(metadata.Leaf, StringTable.zd(1595419048));
        msgNode.SetAttribute(BZUti.egHAS_ERROR, text);
        msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_CHANGEDFILE);
        msgNode.SetAttribute(BZUti.eCTD_NODEITEM_PATHNAME,
            XMLQuery.GetAttribute(metadata.Leaf, StringTable.zd(1595418605)) ?? string.Empty);
        node.AppendChild(msgNode);
    }

    /// <summary>
    /// Appends one message element to node. The severity picks the class name, and every kind
    /// except MISSINGFILE and the default case also stores filepath, with null stored as empty.
    /// </summary>
    void AppendMessageElement(System.Xml.XmlNode node, string msg, MessageSeverity problemType,
        string filepath)
    {
        System.Xml.XmlElement msgNode = node.OwnerDocument.CreateElement(BZUti.eCTD_NODEITEM);

        msgNode.SetAttribute(BZUti.egHAS_ERROR, msg);
        if (problemType == MessageSeverity.MISSINGFILE)
        {
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_MISSINGFILE);
        }
        else if (problemType == MessageSeverity.ORPHANFILE)
        {
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_ORPHANFILE);
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_PATHNAME, filepath ?? string.Empty);
        }
        else if (problemType == MessageSeverity.UNSTABLEFILE)
        {
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_CHANGEDFILE);
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_PATHNAME, filepath ?? string.Empty);
        }
        else if (problemType == MessageSeverity.MISPLACEDFILE)
        {
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_MISPLACEDFILE);
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_PATHNAME, filepath ?? string.Empty);
        }
        else if (problemType == MessageSeverity.DUPLICATEFILE)
        {
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, StringTable.zd(1595425298));
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_PATHNAME, filepath ?? string.Empty);
        }
        else
        {
            // Any other severity, including NONE, gets the irrelevant class and no path attribute.
            msgNode.SetAttribute(BZUti.eCTD_NODEITEM_CLASSNAME, BZUti.eCTD_NODEITEM_IRRELEVENT);
        }

        node.AppendChild(msgNode);
    }

    /// <summary>
    /// The same as AppendMessageElement, but a null node adds nothing and does not throw.
    /// </summary>
    void AppendMessageIfNotNull(XmlNode node, string msg, MessageSeverity problemType,
        string stringInfo)
    {
        if (node != null)
        {
            AppendMessageElement(node, msg, problemType, stringInfo);
        }

    }

    /// <summary>
    /// Appends a numbered group entry inside node's last child. node must already have a child, or
    /// LastChild is null.
    /// </summary>
    void AppendNumberedEntry(XmlNode node, String msg)
    {
        if (node != null)
        {
            // The number is one more than the entries already in the last child. If it holds 2,
            // the new entry is prefixed "3" followed by the problem-item separator.
            msg = (node.LastChild.ChildNodes.Count + 1) + BZUti.REPORTMSG_PROBLEMITEM + msg;
            XmlElement msgNode = node.OwnerDocument.CreateElement(BZUti.eCTD_NODEITEM_GROUP);
            msgNode.SetAttribute(BZUti.egHAS_ERROR, msg);
            node.LastChild.AppendChild(msgNode);
        }
    }

    /// <summary>
    /// Returns true only for an 8-character string of digits that forms a real date in yyyyMMdd
    /// order. Empty input, other lengths, non-digits and impossible dates all return false.
    /// </summary>
    bool IsValidDateString(string date)
    {
        bool valid = false;
        if (!TextOption.IsEmpty(date))
        {
            if (date.Length == 8)
            {
                try
                {
                    char[] chars = date.ToCharArray();
                    bool isNumber = true;
                    for (int i = 0; i < chars.Length; i++)
                    {
                        char c = chars[i];
                        // Once one non-digit is seen, isNumber stays false and the loop stops.
                        isNumber = isNumber && Char.IsDigit(c);
                        if (!isNumber)
                            break;
                    }

                    if (isNumber)
                    {
                        int val = Int32.Parse(date);
                        string year = date.Substring(0, 4);
                        string month = date.Substring(4, 2);
                        string day = date.Substring(6, 2);
                        int yearObj = Int32.Parse(year);
                        int monthObj = Int32.Parse(month);
                        int dayObj = Int32.Parse(day);
                        // The DateTime constructor throws for out-of-range parts, such as month
                        // 13, day 00 or day 31 in a 30-day month. The empty catch turns that into
                        // false.
                        DateTime dateObj = new DateTime(yearObj, monthObj, dayObj);
                        valid = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        return valid;
    }

    /// <summary>
    /// Converts both strings with ParseComponentsToDecimal and returns true only when value is
    /// strictly greater, so equal values give false.
    /// </summary>
    bool IsGreaterNumeric(string value, string reference)
    {
        decimal referenceNumber = ParseComponentsToDecimal(reference);
        decimal valueNumber = ParseComponentsToDecimal(value);
        return valueNumber > referenceNumber;
    }

}
