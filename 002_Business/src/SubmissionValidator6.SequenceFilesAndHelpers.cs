using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;


internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{

    //
    //  FILES CITED IN THE CHECKSUM LIST BUT NOT PRESENT IN THE SEQUENCE FOLDER
    //
    private int ValidateSequenceFilesExist(XmlNode nResult) {

        //
        //  Get bundle root folder
        //
        string sBundleFolder = PathOptions.PathTrim(this.GetMainFrame().sequenceInfo.sequenceFolder);

        //
        //  Load checksum list
        //
        XmlDocument vDocChecksums = this.GetSettingsFrame().GetChecksumListXML();
        XmlNode nChecksumList_RegionRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.RegionCode);
        XmlNode nChecksumList_ICHRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595464003));
        XmlNode nChecksumList_HeaderRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
        //
        //  Select regional version list and ICH version list
        //
        XmlNode nChecksumList_RegionVersion = XMLQuery.GetSingleChildWithAttribute(nChecksumList_RegionRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.RegVersion);
        XmlNode nChecksumList_ICHVersion = XMLQuery.GetSingleChildWithAttribute(nChecksumList_ICHRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> nChecksumFiles = new List<XmlNode>();
        // A missing regional, ICH or header version list is tolerated and contributes nothing.
        if (nChecksumList_RegionVersion != null) {
            for (int iCounter = 0; iCounter < nChecksumList_RegionVersion.ChildNodes.Count; iCounter++) {
                XmlNode nChildCheck = nChecksumList_RegionVersion.ChildNodes[iCounter];
                nChecksumFiles.Add(nChildCheck);
            }
        }
        for (int iCounter = 0; nChecksumList_ICHVersion != null && iCounter < nChecksumList_ICHVersion.ChildNodes.Count; iCounter++) {
            XmlNode nChildCheck = nChecksumList_ICHVersion.ChildNodes[iCounter];
            nChecksumFiles.Add(nChildCheck);
        }

        //
        //  Collect header additions, remembering the strict header files
        //
        string sSTFVersion = this.GetSubmissionFrame().STFVersionFromXML;
        bool bIsStrictHeader = false;
        Dictionary<string, string> dictionarySTFHeaderFiles = new Dictionary<string, string>();
        if (!TextOption.IsEmpty(sSTFVersion)) {
            bIsStrictHeader = TextOption.TextEquals(sSTFVersion, StringTable.zd(1595431564));
            XmlNode nChecksumList_Header = XMLQuery.GetSingleChildWithAttribute(nChecksumList_HeaderRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), sSTFVersion);
            Dictionary<string, string> uniqueSTFFiles = new Dictionary<string, string>();
            for (int iCounter = 0; nChecksumList_Header != null && iCounter < nChecksumList_Header.ChildNodes.Count; iCounter++) {
                XmlNode nChildCheck = nChecksumList_Header.ChildNodes[iCounter];
                string sFilename = XMLQuery.GetAttribute(nChildCheck, StringTable.zd(1595417269));          //  Unpack checksumlist component
                sFilename = sFilename.ToLower().Trim();                                                     //  Normalize for swift comparison
                // Header entries are deduplicated by lower-cased, trimmed file name. Regional and
                // ICH entries are not deduplicated, so a file listed in both of them is checked,
                // and reported, twice.
                if (!uniqueSTFFiles.ContainsKey(sFilename)) {
                    nChecksumFiles.Add(nChildCheck);                                                        //  Add component to checksum list
                    uniqueSTFFiles.Add(sFilename, string.Empty);
                }
                if (bIsStrictHeader) {
                    if (sFilename.StartsWith(StringTable.zd(1595463954)) && !dictionarySTFHeaderFiles.ContainsKey(sFilename)) {
                        // A name listed twice is remembered once.
                        dictionarySTFHeaderFiles.Add(sFilename, string.Empty);                              //  Remember for strict headers
                    }
                }
            }
        }

        //
        //  Enforce presence in the root folder
        //
        int iHeaderDiscounts = 0;
        for (int iCounterChecksumFile = 0; iCounterChecksumFile < nChecksumFiles.Count; iCounterChecksumFile++) {
            XmlNode nChecksum = nChecksumFiles[iCounterChecksumFile];
            string sName = XMLQuery.GetAttribute(nChecksum, StringTable.zd(1595417269));
            string sPath = XMLQuery.GetAttribute(nChecksum, StringTable.zd(1595414385));
            string sFullname = PathOptions.Combine(sBundleFolder, sPath, sName);
            string sRelativeName = PathOptions.Combine(sPath, sName);

            // A missing file is looked up by its attribute value exactly as read, while the strict
            // header dictionary holds lower-cased, trimmed names, so a header entry written with
            // upper case or spaces in the list is reported like any other missing file.
            bool bFileExists = FileSystemOptions.VerifyFileExists(sFullname);                               //  Exists on disk ?
            if (!bFileExists) {
                //
                //  Strict header files are discounted until all of them are missing
                //
                bool bConsideredError = true;
                // Strict header files are alternatives: each missing one is counted but not
                // reported, and only the one that brings the count up to the number of strict
                // header files is reported. With three strict header files, the first two missing
                // ones are silent and the third produces a single message naming that file.
                if (dictionarySTFHeaderFiles.ContainsKey(sName)) {
                    bConsideredError = false;
                    iHeaderDiscounts++;
                    // The count covers only strict header files found missing so far, so the check
                    // depends on the order of the checksum list. Duplicate entries in that list
                    // are collapsed when they are collected, so each strict header name is counted
                    // at most once.
                    if (iHeaderDiscounts >= dictionarySTFHeaderFiles.Count) {
                        bConsideredError = true;
                    }
                }
                if (bConsideredError) {
                    string sMessage = StringTable.zd(1595463947) + sRelativeName + StringTable.zd(1595463969);
                    AppendMessage(nResult, sMessage);
                }
            }
        }

        // The return value is the total number of children of nResult, not the number added by
        // this check. Messages already present from earlier checks are included in it.
        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    //
    //  FILES PRESENT ON DISK AND NOT CITED IN THE CHECKSUM LIST
    //
    private int ValidateUnlistedSequenceFiles(XmlNode nResult) {

        //
        //  Get backbone folder
        //
        string sBackboneFolder = PathOptions.Combine(this.GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595418954));
        sBackboneFolder = PathOptions.PathTrim(sBackboneFolder);
        //
        //  Get bundle root folder
        //
        string sBundleFolder = PathOptions.PathTrim(this.GetMainFrame().sequenceInfo.sequenceFolder);

        //
        //  Load checksum list
        //
        XmlDocument vDocChecksums = this.GetSettingsFrame().GetChecksumListXML();
        XmlNode nChecksumList_RegionRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.RegionCode);
        XmlNode nChecksumList_ICHRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595464003));
        XmlNode nChecksumList_HeaderRoot = XMLQuery.GetSingleChildWithAttribute(vDocChecksums.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
        //
        //  Select regional version list and ICH version list
        //
        XmlNode nChecksumList_RegionVersion = XMLQuery.GetSingleChildWithAttribute(nChecksumList_RegionRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.RegVersion);
        XmlNode nChecksumList_ICHVersion = XMLQuery.GetSingleChildWithAttribute(nChecksumList_ICHRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), this.GetSubmissionFrame().Submission.ICHVersion);

        List<XmlNode> nChecksumFiles = new List<XmlNode>();
        if (nChecksumList_RegionVersion != null) {
            for (int iCounter = 0; iCounter < nChecksumList_RegionVersion.ChildNodes.Count; iCounter++) {
                XmlNode nChildCheck = nChecksumList_RegionVersion.ChildNodes[iCounter];
                nChecksumFiles.Add(nChildCheck);
            }
        }
        for (int iCounter = 0; nChecksumList_ICHVersion != null && iCounter < nChecksumList_ICHVersion.ChildNodes.Count; iCounter++) {
            XmlNode nChildCheck = nChecksumList_ICHVersion.ChildNodes[iCounter];
            nChecksumFiles.Add(nChildCheck);
        }

        //
        //  Add header files
        //
        string sSTFVersion = this.GetSubmissionFrame().STFVersionFromXML;
        if (!TextOption.IsEmpty(sSTFVersion)) {
            XmlNode nChecksumList_Header = XMLQuery.GetSingleChildWithAttribute(nChecksumList_HeaderRoot, StringTable.zd(1595418391), StringTable.zd(1595417269), sSTFVersion);
            for (int iCounter = 0; nChecksumList_Header != null && iCounter < nChecksumList_Header.ChildNodes.Count; iCounter++) {
                XmlNode nChildCheck = nChecksumList_Header.ChildNodes[iCounter];
                nChecksumFiles.Add(nChildCheck);
            }
        }

        //
        //  Collect the portable path keys of all listed files
        //
        Dictionary<string, string> dictionaryListedFiles = new Dictionary<string, string>();
        for (int iCounterChecksumFile = 0; iCounterChecksumFile < nChecksumFiles.Count; iCounterChecksumFile++) {
            XmlNode nChecksum = nChecksumFiles[iCounterChecksumFile];
            string sFile = XMLQuery.GetAttribute(nChecksum, StringTable.zd(1595417269));
            string sPath = XMLQuery.GetAttribute(nChecksum, StringTable.zd(1595414385));
            // Listed files and files on disk are both reduced by PathTrim and GetPathKey, so the
            // membership test compares like with like. Any change to the normalisation must be
            // made on both sides.
            string sFullNamePath = PathOptions.Combine(sPath, sFile);
            sFullNamePath = PathOptions.PathTrim(sFullNamePath);
            sFullNamePath = PathOptions.GetPathKey(sFullNamePath);
            // Duplicate listings collapse into one key; the stored value is unused, and the
            // dictionary serves only as a set.
            if (!dictionaryListedFiles.ContainsKey(sFullNamePath)) {
                dictionaryListedFiles.Add(sFullNamePath, string.Empty);
            }
        }

        //
        //  Report every file on disk that is not listed
        //
        List<string> lFilesOnDisk = FileSystemOptions.GetAllFilesFromFolderNoSort(sBackboneFolder, string.Empty);
        for (int iCounterFile = 0; iCounterFile < lFilesOnDisk.Count; iCounterFile++) {
            string sFileOnDisk = lFilesOnDisk[iCounterFile];
            // Files are enumerated below the backbone folder but made relative to the bundle root,
            // so the keys keep the backbone segment and match the path attribute of the checksum
            // list. This assumes every enumerated path starts with the trimmed bundle folder; if
            // it does not, the cut lands at the wrong place or throws.
            string sRelativeName = sFileOnDisk.Substring(sBundleFolder.Length);
            // Only backslashes are stripped here, so the separator left after the cut never
            // becomes part of the key.
            sRelativeName = sRelativeName.TrimStart(new char[] { '\\' });
            sRelativeName = PathOptions.PathTrim(sRelativeName);
            sRelativeName = PathOptions.GetPathKey(sRelativeName);
            if (!dictionaryListedFiles.ContainsKey(sRelativeName)) {
                string sRemark = StringTable.zd(1595464408) + sRelativeName + StringTable.zd(1595464438);
                AppendMessage(nResult, sRemark);
            }
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    //
    //  DOCUMENT CITED BY THE ICH OR REGIONAL XML MUST LIE BELOW THE EXPECTED FOLDER
    //
    private int ValidateDocumentPath(XmlNode nResult, bool bIsRegional, bool bIsPrimary) {

        string sDocumentPath = string.Empty;
        string sDocumentReference = string.Empty;
        string sBaseFolder = this.GetMainFrame().sequenceInfo.sequenceFolder;
        // The expected folder is always built from the sequence folder, even for regional
        // documents. Only the base that the document reference is resolved against changes to the
        // regional backbone folder.
        string sExpectedFolder = PathOptions.Combine(sBaseFolder, StringTable.zd(1595418954));
        if (!bIsRegional) {
            XmlDocument vDocICH = this.GetSubmissionFrame().Submission.docICH;
            if (bIsPrimary) {
                sExpectedFolder = PathOptions.Combine(sExpectedFolder, StringTable.zd(1595438202));
                // An extractor returning null becomes an empty reference, which resolves to the
                // base folder itself and fails the prefix test unless the base already lies below
                // the expected folder.
                sDocumentPath = ExtractDocumentPath(vDocICH) ?? string.Empty;
            } else {
                sExpectedFolder = PathOptions.Combine(sExpectedFolder, StringTable.zd(1595456955));
                sDocumentPath = ExtractDocumentName2(vDocICH) ?? string.Empty;
            }
        } else {
            sBaseFolder = this.GetMainFrame().GetSubmissionFrame().Submission.RegionalBackboneFolder;
            XmlDocument vDocRegion = this.GetSubmissionFrame().Submission.docRegion;
            if (bIsPrimary) {
                sDocumentPath = ExtractCodeFromXml(vDocRegion) ?? string.Empty;
                sExpectedFolder = PathOptions.Combine(sExpectedFolder, StringTable.zd(1595438202));
            } else {
                sDocumentPath = ExtractReferenceFromXml(vDocRegion) ?? string.Empty;
                sExpectedFolder = PathOptions.Combine(sExpectedFolder, StringTable.zd(1595456955));
            }
        }
        sDocumentReference = sDocumentPath;
        sDocumentPath = PathOptions.Combine(sBaseFolder, sDocumentPath);
        // Canonicalising resolves '..' segments before the prefix test, so a reference that climbs
        // out of the expected folder is caught even when its text begins inside it.
        sDocumentPath = PathOptions.GetCanonicalPath(sDocumentPath);
        string sDocumentKey = PathOptions.GetPathKey(sDocumentPath);
        string sExpectedKey = PathOptions.GetPathKey(sExpectedFolder);
        // The prefix test is case-insensitive and has no separator boundary, so a sibling folder
        // whose name merely begins with the expected folder name also passes.
        if (!sDocumentKey.ToLower().Trim().StartsWith(sExpectedKey.ToLower().Trim())) {
            if (bIsPrimary) {
                string sMessage = StringTable.zd(1595482806) + sDocumentReference + StringTable.zd(1595443591);
                AppendMessageElement(nResult, sMessage);
            } else {
                string sMessage = StringTable.zd(1595482874) + sDocumentReference + StringTable.zd(1595443591);
                AppendMessageElement(nResult, sMessage);
            }
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    //
    //  REGIONAL BACKBONE MUST BE IN THE EXPECTED FOLDER
    //
    private int ValidateBackboneFolder(XmlNode nResult) {

        string sBackboneFolder = this.GetMainFrame().GetSubmissionFrame().Submission.RegionalBackboneFolder;
        string sRootFolder = PathOptions.Combine(this.GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595489373));
        // The comparison is between folders only; which backbone file is used is checked
        // separately in ValidateBackboneContents.
        bool b = PathOptions.PathEquals(sBackboneFolder, sRootFolder);
        if (!b) {
            string sMessage = StringTable.zd(1595489358) + this.GetMainFrame().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595489384);
            AppendMessage(nResult, sMessage);
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    //
    //  BACKBONE FOLDER CONTENTS: FILE NAME CASING AND BACKBONE PATH
    //
    private int ValidateBackboneContents(XmlNode nResult) {

        string sBackboneFolder = PathOptions.Combine(this.GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595489373));
        DirectoryInfo vDirBackbone = new DirectoryInfo(sBackboneFolder);
        // A missing backbone folder gives no file list, so only the path check below runs.
        FileInfo[] vFiles = vDirBackbone.Exists ? vDirBackbone.GetFiles() : null;
        if (vFiles != null) {
            for (int iCounter = 0; iCounter < vFiles.Length; iCounter++) {
                FileInfo vF = vFiles[iCounter];
                bool b = TextOption.TextEquals(vF.Name, StringTable.zd(1595449747));
                if (b) {
                    // A case-insensitive match finds the file, and the case-sensitive test then
                    // reports only a casing difference. The loop stops at the first match, so at
                    // most one message is produced.
                    bool bStrict = TextOption.TextEqualsWithCase(vF.Name, StringTable.zd(1595449747));
                    if (!bStrict) {
                        string sMessage = StringTable.zd(1595489326) + vF.Name + StringTable.zd(1595489736);
                        AppendMessage(nResult, sMessage);
                    }
                    break;
                }
            }
        }

        string sBackbonePath = this.GetMainFrame().GetSubmissionFrame().Submission.RegionalBackbonePath;
        string sRootPath = PathOptions.Combine(this.GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595489668));
        // This repeats the folder check with the full backbone path and uses the same message, so
        // a misplaced backbone may be reported twice.
        bool bPath = !PathOptions.PathEquals(sBackbonePath, sRootPath);
        if (bPath) {
            string sMessage = StringTable.zd(1595489358) + this.GetMainFrame().GetSubmissionFrame().Submission.regLeafHref + StringTable.zd(1595489384);
            AppendMessage(nResult, sMessage);
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    //
    //  Extract a quoted attribute value from the raw XML text
    //
    private string ExtractDocumentName2(XmlDocument vDoc) {

        string sResult = string.Empty;
        try {
            // Both the value and its position are found by plain text search in the serialised
            // XML, not through the DOM. If the marker is absent, Substring gets -1 and throws, and
            // the empty catch turns that, and every other failure, into an empty result.
            string sXml = vDoc.OuterXml;
            string sMarker = StringTable.zd(1595431767);
            int iIndex = sXml.IndexOf(sMarker);
            string sHead = sXml.Substring(0, iIndex);
            iIndex = sHead.IndexOf(StringTable.zd(1595458224));
            // A match at index 0 is treated like no match, so every step needs the searched text
            // to start somewhere after the beginning.
            if (iIndex > 0) {
                string sElement = sHead.Substring(iIndex);
                iIndex = sElement.IndexOf(StringTable.zd(1595458219));
                if (iIndex > 0) {
                    string sTag = sElement.Substring(0, iIndex);
                    string sAttribute = StringTable.zd(1595458131);
                    iIndex = sTag.IndexOf(sAttribute);
                    if (iIndex > 0) {
                        string sValue = sTag.Substring(iIndex + sAttribute.Length);
                        // The value runs to the first closing quote after the attribute, so other
                        // quoted attributes that follow within the same tag are not included.
                        iIndex = sValue.IndexOf(StringTable.zd(1595443591));
                        if (iIndex > 0) {
                            sResult = sValue.Substring(0, iIndex);
                        }
                    }
                }
            }
        } catch {
        }
        return sResult;
    }


    //
    //  SEQUENCE FOLDER CONTENTS: FILE NAME CASING
    //
    private int ValidateSequenceFolderEntries(XmlNode nResult) {

        DirectoryInfo vDirBundleRoot = new DirectoryInfo(this.GetMainFrame().sequenceInfo.sequenceFolder);
        FileInfo[] vFiles = vDirBundleRoot.GetFiles();
        if (vFiles != null) {
            for (int iCounter = 0; iCounter < vFiles.Length; iCounter++) {
                FileInfo vF = vFiles[iCounter];
                bool b = TextOption.TextEquals(vF.Name, StringTable.zd(1595419090));
                if (b) {
                    bool bStrict = TextOption.TextEqualsWithCase(vF.Name, StringTable.zd(1595419090));
                    if (!bStrict) {
                        string sMessage = StringTable.zd(1595489326) + vF.Name + StringTable.zd(1595489696);
                        AppendMessage(nResult, sMessage);
                    }
                    break;
                }
            }
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    private XmlNode FindAndMarkNode(Dictionary<string, XmlNode> dictionaryNodes, string sKey) {

        XmlNode nFound = null;
        // Keys are stored upper-cased and trimmed by BuildNodeDictionary, and lookups are
        // normalised the same way. A found node is marked by an attribute, so callers can later
        // tell which nodes were matched.
        sKey = sKey.ToUpper().Trim();
        if (dictionaryNodes.ContainsKey(sKey)) {
            nFound = dictionaryNodes[sKey];
            XMLQuery.SetAttribute(nFound, StringTable.zd(1595419308), StringTable.zd(1595464343));
        }
        return nFound;
    }


    private Dictionary<string, XmlNode> BuildNodeDictionary(List<XmlNode> lNodes) {

        Dictionary<string, XmlNode> dictionaryNodes = new Dictionary<string, XmlNode>();
        for (int iCounter = 0; iCounter < lNodes.Count; iCounter++) {
            XmlNode nNode = lNodes[iCounter];
            string sKey = XMLQuery.GetAttribute(nNode, StringTable.zd(1595425052));
            sKey = sKey.ToUpper().Trim();
            // Two nodes whose keys are equal after upper-casing and trimming make Add throw; the
            // keys must be unique.
            dictionaryNodes.Add(sKey, nNode);
        }
        return dictionaryNodes;
    }


    private void AppendLeafMetadataNode(XmlNode nResult, ValLeafFileMetadata vM, string sPrefix) {

        XmlElement eMessage = nResult.OwnerDocument.CreateElement(StringTable.zd(1595464348));
        string sText = sPrefix + StringTable.zd(1595461478) + XMLQuery.GetAttribute(vM.Leaf, StringTable.zd(1595418605));
        sText = sText + StringTable.zd(1595461401) + XMLQuery.GetOriginalAttribute(vM.Leaf, StringTable.zd(1595419048));
        sText = sText + StringTable.zd(1595468253) + vM.Module;
        sText = sText + StringTable.zd(1595461147) + vM.Leaf.ParentNode.Name;
        eMessage.SetAttribute(StringTable.zd(1595464287), sText);
        nResult.AppendChild(eMessage);
    }


    private void AppendMessageElement(XmlNode nResult, string sMessage) {

        XmlElement eMessage = nResult.OwnerDocument.CreateElement(StringTable.zd(1595464348));
        eMessage.SetAttribute(StringTable.zd(1595464287), sMessage);
        nResult.AppendChild(eMessage);
    }


    private void AppendMessage(XmlNode nResult, string sMessage) {

        // A null result node is ignored here. AppendMessageElement has no such check and throws on
        // null.
        if (nResult != null) {
            XmlElement eMessage = nResult.OwnerDocument.CreateElement(StringTable.zd(1595464348));
            eMessage.SetAttribute(StringTable.zd(1595464287), sMessage);
            nResult.AppendChild(eMessage);
        }
    }


    private void AppendNumberedMessage(XmlNode nResult, string sMessage) {

        if (nResult != null) {
            // The number is one more than the current item count of the last child, so nResult
            // must already have a child. Numbering restarts at 1 for each new last child.
            sMessage = (nResult.LastChild.ChildNodes.Count + 1).ToString() + StringTable.zd(1595464264) + sMessage;
            XmlElement eItem = nResult.OwnerDocument.CreateElement(StringTable.zd(1595453704));
            eItem.SetAttribute(StringTable.zd(1595464287), sMessage);
            nResult.LastChild.AppendChild(eItem);
        }
    }


    //
    //  True for an eight digit date 'yyyyMMdd' that is a valid calendar date
    //
    private bool IsCompactDate(string sDate) {

        bool bIsDate = false;
        if (!TextOption.IsEmpty(sDate)) {
            // Eight characters is required. char.IsDigit also accepts non-ASCII digits, which
            // int.Parse may reject; the catch turns that into false.
            if (sDate.Length == 8) {
                try {
                    char[] aChars = sDate.ToCharArray();
                    bool bAllDigits = true;
                    for (int iCounter = 0; iCounter < aChars.Length; iCounter++) {
                        bAllDigits = bAllDigits && char.IsDigit(aChars[iCounter]);
                        if (!bAllDigits) {
                            break;
                        }
                    }
                    if (bAllDigits) {
                        int iYear = int.Parse(sDate.Substring(0, 4));
                        int iMonth = int.Parse(sDate.Substring(4, 2));
                        int iDay = int.Parse(sDate.Substring(6, 2));
                        // Constructing the DateTime is only a validity check: an impossible date
                        // such as '20230230' throws and leaves the result false.
                        new DateTime(iYear, iMonth, iDay);
                        bIsDate = true;
                    }
                } catch {
                }
            }
        }
        return bIsDate;
    }


    private bool IsGreaterVersion(string sVersion, string sReference) {

        // Compared part by part, so '1.10' is greater than '1.2'; a missing part counts as 0.
        List<string> lReference = TextOption.ParseStringComponentsFromDelimeter(sReference, StringTable.zd(1595414535), false);
        List<string> lVersion = TextOption.ParseStringComponentsFromDelimeter(sVersion, StringTable.zd(1595414535), false);
        bool bIsGreater = false;
        for (int iCounter = 0; iCounter < Math.Max(lReference.Count, lVersion.Count); iCounter++) {
            decimal dReference = iCounter < lReference.Count ? Convert.ToDecimal(lReference[iCounter], CultureInfo.InvariantCulture) : 0;
            decimal dVersion = iCounter < lVersion.Count ? Convert.ToDecimal(lVersion[iCounter], CultureInfo.InvariantCulture) : 0;
            if (dVersion != dReference) {
                bIsGreater = dVersion > dReference;
                break;
            }
        }
        return bIsGreater;
    }


    private List<string> GetDefaultSectionNames() {

        List<string> lNames = new List<string>();
        lNames.Add(StringTable.zd(1595455854));
        lNames.Add(StringTable.zd(1595455765));
        lNames.Add(StringTable.zd(1595455744));
        lNames.Add(StringTable.zd(1595455802));
        lNames.Add(StringTable.zd(1595455777));
        lNames.Add(StringTable.zd(1595455759));
        lNames.Add(StringTable.zd(1595455788));
        return lNames;
    }


    private List<string> GetSectionNamesForType(string sType) {

        List<string> lNames = new List<string>();
        if (TextOption.TextEquals(sType, StringTable.zd(1595456077))) {
            lNames.Add(StringTable.zd(1595455765));
            lNames.Add(StringTable.zd(1595455759));
            lNames.Add(StringTable.zd(1595464310));
            lNames.Add(StringTable.zd(1595455802));
            lNames.Add(StringTable.zd(1595455744));
        } else if (TextOption.TextEquals(sType, StringTable.zd(1595456108))) {
            lNames.Add(StringTable.zd(1595455765));
            lNames.Add(StringTable.zd(1595455744));
            lNames.Add(StringTable.zd(1595455802));
        } else if (TextOption.TextEquals(sType, StringTable.zd(1595456012))) {
            lNames.Add(StringTable.zd(1595455765));
            lNames.Add(StringTable.zd(1595455744));
            lNames.Add(StringTable.zd(1595455802));
        } else if (TextOption.TextEquals(sType, StringTable.zd(1595419278))) {
            lNames.Add(StringTable.zd(1595455854));
            lNames.Add(StringTable.zd(1595464317));
            lNames.Add(StringTable.zd(1595455788));
            lNames.Add(StringTable.zd(1595464296));
        }
        return lNames;
    }


    private bool ContainsAnyOf(List<string> lItems, string sText) {

        bool bFound = false;
        for (int iCounter = 0; iCounter < lItems.Count; iCounter++) {
            string sItem = lItems[iCounter];
            // This is a substring test on sText, not an equality test. sText must not be null, and
            // an empty item matches anything.
            if (sText.Contains(sItem)) {
                bFound = true;
                break;
            }
        }
        return bFound;
    }


    //
    //  Turn 'a/b/yyyy' (also with '-' or ',') into 'yyyy' + two digit a + two digit b
    //
    public string NormalizeDate(string sDate) {

        string sResult = string.Empty;
        try {
            if (!TextOption.IsEmpty(sDate)) {
                sDate = sDate.Trim();
                string sUniform = sDate.Replace('-', '/');
                sUniform = sUniform.Replace(',', '/');
                List<string> lParts = TextOption.ParseStringComponentsFromDelimeter(sUniform, StringTable.zd(1595420113), false);
                if (lParts.Count == 3) {
                    int iFirst = int.Parse(lParts[0]);
                    int iSecond = int.Parse(lParts[1]);
                    // The first two parts are padded to two digits, but the year part is copied as
                    // it stands, so '3/7/2021' gives '20210307' and a two-digit year gives a
                    // six-character result. Parts are not range-checked, so '13/40/2021' still
                    // gives '20211340'. Any failure gives an empty string.
                    sResult = lParts[2] + iFirst.ToString(StringTable.zd(1595464215)) + iSecond.ToString(StringTable.zd(1595464215));
                }
            }
        } catch {
        }
        return sResult;
    }


    private bool AreBothNonEmpty2(string sName, string sFirst, string sSecond) {

        bool bBoth = false;
        // sName is not used; only the two values are tested.
        if (!TextOption.IsEmpty(sFirst) && !TextOption.IsEmpty(sSecond)) {
            bBoth = true;
        }
        return bBoth;
    }


    private string ExtractCodeFromXml(XmlDocument vDoc) {

        string sResult = string.Empty;
        try {
            string sXml = vDoc.OuterXml;
            string sMarker = StringTable.zd(1595464220);
            int iIndex = sXml.IndexOf(sMarker);
            string sHead = sXml.Substring(0, iIndex);
            iIndex = sHead.IndexOf(StringTable.zd(1595463815));
            if (iIndex > 0) {
                string sElement = sHead.Substring(iIndex);
                iIndex = sElement.IndexOf(StringTable.zd(1595458219));
                if (iIndex > 0) {
                    string sTag = sElement.Substring(0, iIndex);
                    iIndex = sTag.IndexOf(StringTable.zd(1595443591));
                    if (iIndex > 0) {
                        // The code is the text between the first quote inside the tag and the
                        // quote that closes it.
                        string sValue = sTag.Substring(iIndex + 1);
                        iIndex = sValue.IndexOf(StringTable.zd(1595443591));
                        if (iIndex > 0) {
                            sResult = sValue.Substring(0, iIndex);
                        }
                    }
                }
            }
        } catch {
        }
        return sResult;
    }


    private string ExtractReferenceFromXml(XmlDocument vDoc) {

        string sResult = string.Empty;
        try {
            string sXml = vDoc.OuterXml;
            string sMarker = StringTable.zd(1595464220);
            int iIndex = sXml.IndexOf(sMarker);
            string sHead = sXml.Substring(0, iIndex);
            iIndex = sHead.IndexOf(StringTable.zd(1595458224));
            if (iIndex > 0) {
                string sElement = sHead.Substring(iIndex);
                iIndex = sElement.IndexOf(StringTable.zd(1595458219));
                if (iIndex > 0) {
                    string sTag = sElement.Substring(0, iIndex);
                    string sAttribute = StringTable.zd(1595458131);
                    iIndex = sTag.IndexOf(sAttribute);
                    if (iIndex > 0) {
                        string sValue = sTag.Substring(iIndex + sAttribute.Length);
                        iIndex = sValue.IndexOf(StringTable.zd(1595443591));
                        if (iIndex > 0) {
                            sResult = sValue.Substring(0, iIndex);
                        }
                    }
                }
            }
        } catch {
        }
        return sResult;
    }


    //
    //  Child nodes grouped by an attribute value, groups in sorted order, nodes in document order
    //
    private List<XmlNode> GroupNodesByAttributeSorted(XmlNode nParent, string sAttribute) {

        List<XmlNode> lResult = new List<XmlNode>();
        Dictionary<string, List<XmlNode>> dictionaryGroups = new Dictionary<string, List<XmlNode>>();
        List<string> lKeys = new List<string>();
        for (int iCounter = 0; iCounter < nParent.ChildNodes.Count; iCounter++) {
            XmlNode nChild = nParent.ChildNodes[iCounter];
            string sKey = XMLQuery.GetAttribute(nChild, sAttribute);
            sKey = sKey.ToLower().Trim();
            List<XmlNode> lGroup = null;
            if (dictionaryGroups.ContainsKey(sKey)) {
                lGroup = dictionaryGroups[sKey];
            } else {
                lGroup = new List<XmlNode>();
                dictionaryGroups.Add(sKey, lGroup);
                lKeys.Add(sKey);
            }
            lGroup.Add(nChild);
        }
        // Group keys are lower-cased and trimmed before grouping and sorting, so attribute values
        // differing only in case or surrounding spaces fall into one group. Within each group,
        // nodes keep their document order.
        lKeys.Sort();
        for (int iKey = 0; iKey < lKeys.Count; iKey++) {
            List<XmlNode> lGroup = dictionaryGroups[lKeys[iKey]];
            for (int iNode = 0; iNode < lGroup.Count; iNode++) {
                lResult.Add(lGroup[iNode]);
            }
        }
        return lResult;
    }


    //
    //  Every special section related to the attribute must carry it
    //
    private int ValidateSpecialSectionAttributes(XmlNode nResult, string sAttribute, enmICHMetadataAttribute eAttribute) {

        List<ValSectionMetadata> lSections = this.GetSubmissionFrame().GetICHSpecialSectionsRelatedToAttribute(eAttribute);
        for (int iCounter = 0; iCounter < lSections.Count; iCounter++) {
            XmlNode nSection = lSections[iCounter].Secion;
            // GetOriginalAttribute is used here, not GetAttribute, so the test is made on the
            // value as written in the section.
            string sValue = XMLQuery.GetOriginalAttribute(nSection, sAttribute);
            if (TextOption.IsEmpty(sValue)) {
                string sMessage = StringTable.zd(1595460422) + sAttribute + StringTable.zd(1595460469) + nSection.Name;
                AppendMessageElement(nResult, sMessage);
            }
        }

        int iCount = nResult.ChildNodes.Count;
        return iCount;
    }


    private string GetChildAttributeValue(XmlNode nParent, string sChild, string sAttribute) {

        string sValue = null;
        XmlNode nChild = XMLQuery.GetSingleChild(nParent, sChild);
        if (nChild != null) {
            sValue = XMLQuery.GetAttribute(nChild, sAttribute);
        }
        return sValue;
    }


    private string GetChildInnerText(XmlNode nParent, string sChild) {

        string sValue = null;
        XmlNode nChild = XMLQuery.GetSingleChild(nParent, sChild);
        if (nChild != null) {
            sValue = nChild.InnerText;
        }
        return sValue;
    }
}
