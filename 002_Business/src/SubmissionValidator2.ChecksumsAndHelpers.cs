using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
    /// <summary>
    /// Compares the MD5 of each file listed for the region and ICH versions with the checksum
    /// stored in its list entry.
    /// </summary>
    private int CheckFileChecksums(XmlNode errors)
    {
        string folderBase = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);
        XmlDocument checksumsDoc = GetSettingsFrame().GetChecksumListXML();
        XmlNode regCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", GetSubmissionFrame().Submission.RegionCode);
        XmlNode ichCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", DataKeys.ICH);
        XmlNode regNode = XMLQuery.GetSingleChildWithAttribute(regCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.RegVersion);
        XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(ichCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> checkFiles = new List<XmlNode>();
        ChecksumOptions checker;
        // A region version with no entry in the checksum list is allowed; only the ICH files are
        // then checked.
        if (regNode != null)
        {
            for (int az = 0; az < regNode.ChildNodes.Count; az++)
            {
                XmlNode xn = regNode.ChildNodes[az];
                checkFiles.Add(xn);
            }
        }
        // Like the regional node, an ICH version with no ChildNode in the checksum list adds no
        // files.
        for (int az = 0; ichNode != null && az < ichNode.ChildNodes.Count; az++)
        {
            XmlNode xn = ichNode.ChildNodes[az];
            checkFiles.Add(xn);
        }

        checker = new ChecksumOptions();
        for (int i = 0; i < checkFiles.Count; i++)
        {
            XmlNode channelFiles = checkFiles[i];
            string fileName = XMLQuery.GetAttribute(channelFiles, "Name");
            string stfFolder = XMLQuery.GetAttribute(channelFiles, "SeqSubFolder");
            string stfChck = XMLQuery.GetAttribute(channelFiles, "Checksum");
            // Entries without a checksum, and files not on disk, are skipped here; missing files
            // are reported by CheckMissingFiles.
            if (!TextOption.IsEmpty(stfChck))
            {
                string fullFileName = PathOptions.Combine(folderBase, stfFolder, fileName);
                string ichRelativePath = PathOptions.Combine(stfFolder, fileName);
                if (FileSystemOptions.VerifyFileExists(fullFileName))
                {
                    string chck = checker.GetMD5OfFile(fullFileName);
                    if (!TextOption.TextEquals(stfChck, chck))
                    {
                        string error = "Run - File " + ichRelativePath + " - MD5 Checksum " + chck + " does not match file checksum contained in the " + stfChck + " checksum file.";
                        AddErrorNode(errors, error);
                    }
                }
            }
        }

        // The count covers every entry under errors, including ones added before this call, so
        // callers get a running total rather than the number found here.
        return errors.ChildNodes.Count;
    }

    /// <summary>
    /// Reports files listed in the region, ICH and STF checksum lists that are not present under
    /// the sequence folder.
    /// </summary>
    private int CheckMissingFiles(XmlNode errors)
    {
        string folderBase = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);
        XmlDocument checksumsDoc = GetSettingsFrame().GetChecksumListXML();
        XmlNode regCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", GetSubmissionFrame().Submission.RegionCode);
        XmlNode ichCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", DataKeys.ICH);
        XmlNode stfCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", StringTable.zd(1595423931));
        XmlNode regNode = XMLQuery.GetSingleChildWithAttribute(regCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.RegVersion);
        XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(ichCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> checkFiles = new List<XmlNode>();
        if (regNode != null)
        {
            for (int az = 0; az < regNode.ChildNodes.Count; az++)
            {
                XmlNode xn = regNode.ChildNodes[az];
                checkFiles.Add(xn);
            }
        }
        for (int az = 0; ichNode != null && az < ichNode.ChildNodes.Count; az++)
        {
            XmlNode xn = ichNode.ChildNodes[az];
            checkFiles.Add(xn);
        }

        string stfVersion = GetSubmissionFrame().STFVersionFromXML;
        bool isFull = false;
        Dictionary<string, string> includedFilesFull = new Dictionary<string, string>();

        if (!TextOption.IsEmpty(stfVersion))
        {
            isFull = TextOption.TextEquals(stfVersion, DataKeys.Full);
            // The STF category is read only when the submission carries an STF version; a version
            // with no matching ChildNode gives a null node and adds no files.
            XmlNode stfNode = XMLQuery.GetSingleChildWithAttribute(stfCategory, "ChildNode", "Name", stfVersion);
            Dictionary<string, string> includedFiles = new Dictionary<string, string>();

            for (int fx = 0; stfNode != null && fx < stfNode.ChildNodes.Count; fx++)
            {
                XmlNode xn = stfNode.ChildNodes[fx];
                string name = XMLQuery.GetAttribute(xn, "Name");
                name = name.ToLower().Trim();
                // Files of the STF list are added once per lower-cased, trimmed name, but a name
                // already present from the regional or ICH lists can still be checked twice.
                if (!includedFiles.ContainsKey(name))
                {
                    checkFiles.Add(xn);
                    includedFiles.Add(name, string.Empty);
                }
                if (isFull)
                {
                    if (name.StartsWith("m2/") && !includedFilesFull.ContainsKey(name))
                    {
                        // A lower-cased, trimmed "m2/" name listed twice is added once.
                        includedFilesFull.Add(name, string.Empty);
                    }
                }

            }
        }

        int totalFilesChecked = 0;

        for (int i = 0; i < checkFiles.Count; i++)
        {
            XmlNode channelFiles = checkFiles[i];
            string fileName = XMLQuery.GetAttribute(channelFiles, "Name");
            string stfFolder = XMLQuery.GetAttribute(channelFiles, "SeqSubFolder");
            string fullFileName = PathOptions.Combine(folderBase, stfFolder, fileName);
            string ichRelativePath = PathOptions.Combine(stfFolder, fileName);
            if (!FileSystemOptions.VerifyFileExists(fullFileName))
            {
                bool reportMissing = true;
                // Only a missing file whose "Name" is also a key from the "m2/" entries of the
                // Full STF list is counted here; such misses stay unreported until their count
                // reaches the number of "m2/" entries, so with 4 keys the fourth miss onward is
                // reported.
                if (includedFilesFull.ContainsKey(fileName))
                {
                    reportMissing = false;
                    totalFilesChecked++;
                    if (totalFilesChecked >= includedFilesFull.Count)
                    {
                        reportMissing = true;
                    }
                }

                if (reportMissing)
                {
                    string error = StringTable.zd(1595463947) + ichRelativePath + StringTable.zd(1595463969);
                    AddErrorNode(errors, error);
                }
            }
        }

        return errors.ChildNodes.Count;
    }

    /// <summary>
    /// Reports files found on disk that no checksum list names, by matching path keys built the
    /// same way on both sides.
    /// </summary>
    private int CheckExtraFiles(XmlNode errors)
    {
        string seqFolder = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595418954));
        seqFolder = PathOptions.PathTrim(seqFolder);
        string folderBase = PathOptions.PathTrim(GetContext().sequenceInfo.sequenceFolder);
        XmlDocument checksumsDoc = GetSettingsFrame().GetChecksumListXML();
        XmlNode regCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", GetSubmissionFrame().Submission.RegionCode);
        XmlNode ichCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", DataKeys.ICH);
        XmlNode stfCategory = XMLQuery.GetSingleChildWithAttribute(checksumsDoc.DocumentElement, "ParentNode", "Name", StringTable.zd(1595423931));
        XmlNode regNode = XMLQuery.GetSingleChildWithAttribute(regCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.RegVersion);
        XmlNode ichNode = XMLQuery.GetSingleChildWithAttribute(ichCategory, "ChildNode", "Name", GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> checkFilesFiltered = new List<XmlNode>();
        if (regNode != null)
        {
            for (int az = 0; az < regNode.ChildNodes.Count; az++)
            {
                XmlNode xn = regNode.ChildNodes[az];
                checkFilesFiltered.Add(xn);
            }
        }
        for (int az = 0; ichNode != null && az < ichNode.ChildNodes.Count; az++)
        {
            XmlNode xn = ichNode.ChildNodes[az];
            checkFilesFiltered.Add(xn);
        }

        string stfVersion = GetSubmissionFrame().STFVersionFromXML;

        if (!TextOption.IsEmpty(stfVersion))
        {
            XmlNode stfNode = XMLQuery.GetSingleChildWithAttribute(stfCategory, "ChildNode", "Name", stfVersion);
            for (int az = 0; stfNode != null && az < stfNode.ChildNodes.Count; az++)
            {
                XmlNode xn = stfNode.ChildNodes[az];
                checkFilesFiltered.Add(xn);
            }
        }

        // We need only at most one entry for each individual checked File
        Dictionary<string, string> checkFilesDistinct = new Dictionary<string, string>();
        for (int i = 0; i < checkFilesFiltered.Count; i++)
        {
            XmlNode channelFiles = checkFilesFiltered[i];
            string fileName = XMLQuery.GetAttribute(channelFiles, "Name");
            string stfFolder = XMLQuery.GetAttribute(channelFiles, "SeqSubFolder");

            fileName = PathOptions.Combine(stfFolder, fileName);
            fileName = PathOptions.PathTrim(fileName);
            // Both sides pass through PathTrim and GetPathKey so that listed and found paths
            // compare in the same form.
            fileName = PathOptions.GetPathKey(fileName);
            if (!checkFilesDistinct.ContainsKey(fileName))
            {
                checkFilesDistinct.Add(fileName, string.Empty);
            }
        }

        // Now that we have a filtered list, we can continue to confirm that
        // each and every file is available on the file listing

        List<string> allFilesList = FileSystemOptions.GetAllFilesFromFolderNoSort(seqFolder, string.Empty);
        for (int i = 0; i < allFilesList.Count; i++)
        {
            string fileName = allFilesList[i];
            // Cutting the folderBase length turns the full path into a path relative to the
            // sequence folder, so it can match the SeqSubFolder plus Name keys built above; this
            // needs every listed path to start with folderBase.
            fileName = fileName.Substring(folderBase.Length);
            fileName = fileName.TrimStart('\\');
            
            fileName = PathOptions.PathTrim(fileName);
            fileName = PathOptions.GetPathKey(fileName);

            if (!checkFilesDistinct.ContainsKey(fileName))
            {
                string error = "Run - File " + fileName + " was not found in the Checksums";
                AddErrorNode(errors, error);
            }
        }

        return errors.ChildNodes.Count;
    }

    /// <summary>
    /// Checks that the index file in the sequence folder is spelled with the exact expected case.
    /// </summary>
    private int CheckRegionFileName(XmlNode errors)
    {
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(GetContext().sequenceInfo.sequenceFolder);
        System.IO.FileInfo[] filenames = di.GetFiles();
        if (filenames != null)
        {
            for (int i = 0; i < filenames.Length; i++)
            {
                System.IO.FileInfo fi = filenames[i];
                // The first match ignoring case stops the loop; an error is added only when that
                // name differs from the expected one in case.
                bool validFileName = TextOption.TextEquals(fi.Name, StringTable.zd(1595419090));
                if (validFileName)
                {
                    bool correctFileCaseInvariant = !TextOption.TextEqualsWithCase(fi.Name, StringTable.zd(1595419090));
                    if (correctFileCaseInvariant)
                    {
                        string error = "Error in the name of " + fi.Name + " file in the sequence folder, please rename this file to ";
                        error += StringTable.zd(1595419090);
                        AddErrorNode(errors, error);
                    }
                    break;
                }
            }
        }

        return errors.ChildNodes.Count;
    }
    /// <summary>
    /// Checks the case of the backbone file name, then that the backbone path given in the
    /// submission matches the expected location.
    /// </summary>
    private int CheckRegionalBackbonePath(XmlNode errors)
    {
        string seqS = GetContext().sequenceInfo.sequenceFolder;
        string regBackboneFolder = PathOptions.Combine(seqS, TH.Core.Tables.Folders.RegionalBackbone);
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(regBackboneFolder);
        System.IO.FileInfo[] filenames = di.Exists ? di.GetFiles() : null;

        if (filenames != null)
        {
            for (int i = 0; i < filenames.Length; i++)
            {
                System.IO.FileInfo fi = filenames[i];
                bool valid = TextOption.TextEquals(fi.Name, StringTable.zd(1595449790));
                if (valid)
                {
                    bool correctFileCaseInvariant = !TextOption.TextEqualsWithCase(fi.Name, StringTable.zd(1595449790));
                    if (correctFileCaseInvariant)
                    {
                        string error = "Error in the name of " + fi.Name + " file in the backbone folder, please rename this file to ";
                        error += StringTable.zd(1595449790);
                        AddErrorNode(errors, error);
                    }
                    break;
                }
            }
        }

        seqS = GetContext().GetSubmissionFrame().Submission.RegionalBackbonePath;
        string regBackboneFile = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595476929));
        // An error is added when the paths differ, though the variable is named as if the check
        // passed.
        bool backboneOk = !PathOptions.PathEquals(seqS, regBackboneFile);
        if (backboneOk)
        {
            string error = "The submission backbone file element at " + GetContext().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595476989);
            AddErrorNode(errors, error);
        }

        return errors.ChildNodes.Count;
    }
    /// <summary>
    /// Adds an error when the backbone folder given in the submission is not the expected folder
    /// under the sequence folder.
    /// </summary>
    private int CheckRegionalBackboneFolder(XmlNode errors)
    {
        string seqS = GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder;
        string regBackboneFile = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, TH.Core.Tables.Folders.RegionalBackbone);
        bool backboneOk = !PathOptions.PathEquals(seqS,regBackboneFile);
        if (backboneOk)
        {
            string error = "The submission backbone file element at " + GetContext().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595476989);
            AddErrorNode(errors, error);
        }

        return errors.ChildNodes.Count;
    }
    /// <summary>
    /// Keys are compared upper-cased and trimmed, as IndexNodesByKey stores them; a found node is
    /// marked with UsedForCheck set to "false".
    /// </summary>
    private XmlNode FindNodeByKey(Dictionary<string, XmlNode> ichChecksums, string pattern)
    {
        XmlNode xn = null;
        pattern = pattern.ToUpper().Trim();
        if (ichChecksums.ContainsKey(pattern))
        {
            xn = ichChecksums[pattern];
            XMLQuery.SetAttribute(xn, "UsedForCheck", "false");
        }
        return xn;
    }
    private Dictionary<string, XmlNode> IndexNodesByKey(List<XmlNode> ichChecksums)
    {
        Dictionary<string, XmlNode> ichFolders = new Dictionary<string, XmlNode>();
        for (int i = 0; i < ichChecksums.Count; i++)
        {
            XmlNode ichFolder = ichChecksums[i];
            string folderName = XMLQuery.GetAttribute(ichFolder, StringTable.zd(1595425052));
            folderName = folderName.ToUpper().Trim();
            // Add throws when two folders share the same name once upper-cased and trimmed.
            ichFolders.Add(folderName,ichFolder);
        }

        return ichFolders;
    }
    private void AppendLeafMetadataElement(XmlNode errors, ValLeafFileMetadata vlm, string error)
    {
        XmlElement errorelem = errors.OwnerDocument.CreateElement(StringTable.zd(1595464348));
        string msg = error + ", Module " + vlm.Module + " produces this validation error in file " + vlm.Leaf.ParentNode.Name;
        msg = msg + " at filepath " + XMLQuery.GetAttribute(vlm.Leaf, "GlobalReference");
        msg = msg + ", hrefOriginal : " + XMLQuery.GetOriginalAttribute(vlm.Leaf, "Href");
        errorelem.SetAttribute("Description", msg);
        errors.AppendChild(errorelem);
    }
    private void AppendElement(XmlNode errors, string error)
    {
        XmlElement errorelem = errors.OwnerDocument.CreateElement(StringTable.zd(1595464348));
        errorelem.SetAttribute("Description", error);
        errors.AppendChild(errorelem);
    }
    /// <summary>
    /// A null errors node drops the message without error, unlike AppendElement which needs a node.
    /// </summary>
    private void AddErrorNode(XmlNode errors, string error)
    {
        if (errors != null)
        {
            XmlElement errorelem = errors.OwnerDocument.CreateElement(StringTable.zd(1595464348));
            errorelem.SetAttribute("Description", error);
            errors.AppendChild(errorelem);
        }
    }
    private void AddNumberedError(XmlNode errors, string error)
    {
        if(errors != null)
        {
        // Numbering follows the children of the last entry under errors, so errors must already
        // have a child; e.g. two existing items make this "3.- " plus the message.
        error = ((errors.LastChild.ChildNodes.Count + 1).ToString() +".- " + error);
        XmlElement errorelem = errors.OwnerDocument.CreateElement(StringTable.zd(1595453704));
        errorelem.SetAttribute("Description", error);
        errors.LastChild.AppendChild(errorelem);
        }
    }

    /// <summary>
    /// Accepts only eight digits in yyyyMMdd order that form a real calendar date; e.g. "20230229"
    /// fails because DateTime throws for that day, and the catch turns it into false.
    /// </summary>
    private bool IsValidDateStamp(string valDate)
    {
        bool ret = false;
        if (!TextOption.IsEmpty(valDate))
        {
            if (valDate.Length == 8)
            {
                try
                {
                    char[] cDate = valDate.ToCharArray();
                    bool isNeum = true;
                    for (int i = 0; i < cDate.Length; i++)
                    {
                        char cDatum = cDate[i];
                        isNeum = isNeum && char.IsDigit(cDatum);
                        if (!isNeum)
                        {
                            break;
                        }
                    }

                    if (isNeum)
                    {
                        string yr = valDate.Substring(0, 4);
                        string mn = valDate.Substring(4, 2);
                        string dy = valDate.Substring(6, 2);
                        int iYr = int.Parse(yr);
                        int iMn = int.Parse(mn);
                        int iDy = int.Parse(dy);
                        System.DateTime dt = new System.DateTime(iYr, iMn, iDy);
                        ret = true;
                    }
                }
                catch
                {
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// True when d1 is a higher version than d2, compared part by part as the eu validator compares.
    /// </summary>
    private bool IsNewerVersion(string d1, string d2)
    {
        return SubmissionValidator.IsGreaterVersion(d1, d2);
    }
    private List<string> GetDefaultFileNames()
    {
        List<string> eventsToCheck = new List<string>();

        eventsToCheck.Add(StringTable.zd(1595455854));
        eventsToCheck.Add(StringTable.zd(1595455765));
        eventsToCheck.Add(StringTable.zd(1595455744));
        eventsToCheck.Add(StringTable.zd(1595455802));
        eventsToCheck.Add(StringTable.zd(1595455777));
        eventsToCheck.Add(StringTable.zd(1595455759));
        eventsToCheck.Add(StringTable.zd(1595455788));
        return eventsToCheck;
    }
    private List<string> GetFileNamesForRegion(string region)
    {
        List<string> fileNames = new List<string>();

        if (TextOption.TextEquals(region, StringTable.zd(1595456077)))
        {
            fileNames.Add(StringTable.zd(1595455765));
            fileNames.Add(StringTable.zd(1595455759));
            fileNames.Add(StringTable.zd(1595464310));
            fileNames.Add(StringTable.zd(1595455802));
            fileNames.Add(StringTable.zd(1595455744));
        }
        else if (TextOption.TextEquals(region, StringTable.zd(1595456108)))
        {
            fileNames.Add(StringTable.zd(1595455765));
            fileNames.Add(StringTable.zd(1595455744));
            fileNames.Add(StringTable.zd(1595455802));
        }
        else if (TextOption.TextEquals(region, StringTable.zd(1595456012)))
        {
            fileNames.Add(StringTable.zd(1595455765));
            fileNames.Add(StringTable.zd(1595455744));
            fileNames.Add(StringTable.zd(1595455802));
        }
        else if (TextOption.TextEquals(region, StringTable.zd(1595419278)))
        {
            fileNames.Add(StringTable.zd(1595455854));
            fileNames.Add(StringTable.zd(1595464317));
            fileNames.Add(StringTable.zd(1595455788));
            fileNames.Add(StringTable.zd(1595464296));
        }
        return fileNames;
    }
    /// <summary>
    /// A substring match is enough, so a candidate found anywhere inside the text counts.
    /// </summary>
    private bool ContainsAnyOf(List<string> candidates, string text)
    {
        bool found = false;
        for (int i = 0; i < candidates.Count; i++)
        {
            string candidate = candidates[i];
            if (text.Contains(candidate))
            {
                found = true;
                break;
            }
        }
        return found;
    }
    /// <summary>
    /// Splits the value after turning '-' and ',' into '/', and on exactly three parts returns the
    /// third followed by the first two formatted; any parse failure returns an empty string.
    /// </summary>
    public string NormalizeVersionString(string value)
    {
        string result = string.Empty;
        try
        {
            if (!TextOption.IsEmpty(value))
            {
                value = value.Trim();
                string normalized = value.Replace('-', '/');
                normalized = normalized.Replace(',', '/');
                List<string> parts = TextOption.ParseStringComponentsFromDelimeter(normalized, StringTable.zd(1595420113), false);
                if (parts.Count == 3)
                {
                    int first = int.Parse(parts[0]);
                    int second = int.Parse(parts[1]);
                    result = parts[2] + first.ToString(StringTable.zd(1595464215)) + second.ToString(StringTable.zd(1595464215));
                }
            }
        }
        catch
        {
        }
        return result;
    }
    /// <summary>
    /// The context argument is not used; only the two values are tested.
    /// </summary>
    private bool AreBothNonEmpty2(string context, string first, string second)
    {
        bool ret = false;
        if (!TextOption.IsEmpty(first) && !TextOption.IsEmpty(second))
        {
            ret = true;
        }
        return ret;
    }
    /// <summary>
    /// Reads the value between the first and last quote marks of a tag in the document header by
    /// text search, not by XML parsing; any miss gives an empty string.
    /// </summary>
    private string ExtractTagValue(XmlDocument doc)
    {
        string result = string.Empty;
        try
        {
            string xml = doc.OuterXml;
            string endMarker = StringTable.zd(1595464220);
            // If the end marker is missing, IndexOf returns -1 and Substring throws; the catch
            // then gives an empty result.
            int pos = xml.IndexOf(endMarker);
            string header = xml.Substring(0, pos);
            pos = header.IndexOf(StringTable.zd(1595463815));
            if (pos > 0)
            {
                string tag = header.Substring(pos);
                pos = tag.IndexOf(StringTable.zd(1595458219));
                if (pos > 0)
                {
                    string element = tag.Substring(0, pos);
                    pos = element.IndexOf(StringTable.zd(1595443591));
                    if (pos > 0)
                    {
                        string value = element.Substring(pos + 1);
                        pos = value.LastIndexOf(StringTable.zd(1595443591));
                        if (pos > 0)
                        {
                            result = value.Substring(0, pos);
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
    /// Like ExtractTagValue, but the value starts after an attribute marker and ends at the last
    /// quote mark before the tag closes.
    /// </summary>
    private string ExtractRegionValue(XmlDocument doc)
    {
        string result = string.Empty;
        try
        {
            string xml = doc.OuterXml;
            string endMarker = StringTable.zd(1595464220);
            int pos = xml.IndexOf(endMarker);
            string header = xml.Substring(0, pos);
            pos = header.IndexOf(StringTable.zd(1595458224));
            if (pos > 0)
            {
                string tag = header.Substring(pos);
                pos = tag.IndexOf(StringTable.zd(1595458219));
                if (pos > 0)
                {
                    string element = tag.Substring(0, pos);
                    string attributeMarker = StringTable.zd(1595458131);
                    pos = element.IndexOf(attributeMarker);
                    if (pos > 0)
                    {
                        string value = element.Substring(pos + attributeMarker.Length);
                        pos = value.LastIndexOf(StringTable.zd(1595443591));
                        if (pos > 0)
                        {
                            result = value.Substring(0, pos);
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
    /// Keeps children with the same lower-cased, trimmed key together in their original order, and
    /// orders the groups by key; a null attribute value would throw on ToLower.
    /// </summary>
    private List<XmlNode> GroupNodesByAttribute(XmlNode parent, string attributeName)
    {
        List<XmlNode> sorted = new List<XmlNode>();
        Dictionary<string, List<XmlNode>> groups = new Dictionary<string, List<XmlNode>>();
        List<string> keys = new List<string>();
        for (int i = 0; i < parent.ChildNodes.Count; i++)
        {
            XmlNode child = parent.ChildNodes[i];
            string key = XMLQuery.GetAttribute(child, attributeName);
            key = key.ToLower().Trim();
            List<XmlNode> group = null;
            if (groups.ContainsKey(key))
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
        for (int k = 0; k < keys.Count; k++)
        {
            List<XmlNode> group = groups[keys[k]];
            for (int n = 0; n < group.Count; n++)
            {
                sorted.Add(group[n]);
            }
        }
        return sorted;
    }
    /// <summary>
    /// Adds an error for each special section linked to the attribute whose original value of
    /// attributeName is empty.
    /// </summary>
    private int ValidateSpecialSections(XmlNode errors, string attributeName, enmICHMetadataAttribute attribute)
    {
        List<ValSectionMetadata> sections = GetSubmissionFrame().GetICHSpecialSectionsRelatedToAttribute(attribute);
        for (int i = 0; i < sections.Count; i++)
        {
            XmlNode section = sections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            if (TextOption.IsEmpty(value))
            {
                string error = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendElement(errors, error);
            }
        }
        return errors.ChildNodes.Count;
    }
}
