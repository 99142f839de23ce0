/*
 * Checks a submission sequence folder against a checksum list XML, and supplies small XML, date,
 * version and string helpers for the same class. Each Check method looks up the region module's
 * version node and the "ich" module's version node in the checksum list and gathers their child
 * entries. Some checks also add "envfiles" entries for the STF version. The entries, read through
 * their module, folder and md5 attributes, are compared with files under the sequence folder.
 * Problems become "critical" child elements appended to criticalErrors, and each check returns
 * that node's total child count, so the count includes entries added by earlier checks that were
 * given the same node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Val;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    /// <summary>
    /// Compares regLeafOperation case-sensitively with "replace". Any other value, including
    /// "Replace", adds one critical entry. AppendErrorMessage has no null check, so criticalErrors
    /// must not be null here.
    /// </summary>
    private int CheckOperationLeaf(XmlNode criticalErrors)
    {
        string xmlLang = _ValidationFrame.Submission.regLeafOperation;
        string message;
        if (!TextOption.TextEqualsWithCase(xmlLang, "replace"))
        {
            message = "xml:lang Error in MD5 File. Current xml:lang is:" + xmlLang + "\"";
            AppendErrorMessage(criticalErrors, message);
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Builds "m2/&lt;region&gt;/" and lowercases it, then requires href to contain it. For
    /// example, Region "EU" gives "m2/eu/", so ".../m2/eu/x.xml" passes. Only the expected part is
    /// lowercased and string.Contains is ordinal, so an href holding "M2/EU/" is reported.
    /// </summary>
    private int CheckHrefLeaf(XmlNode criticalErrors)
    {
        string href = _ValidationFrame.Submission.regLeafHref;
        string regionName = "m2/" + _Rule.sequenceInfo.appRecord.Region + "/";
        regionName = regionName.ToLower();
        string message;
        if (!href.Contains(regionName))
        {
            message = "href url Error in MD5 File. Current href is:" + href + "\"";
            AppendErrorMessage(criticalErrors, message);
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Reports every entry from the region and ich version lists whose file is not found under the
    /// sequence folder. Entries from the two lists are kept side by side without merging, so a
    /// missing file listed in both lists gives two messages. AppendMessage does nothing when
    /// criticalErrors is null, but the count at the end still reads its ChildNodes.
    /// </summary>
    private int CheckSequenceFileEntries(XmlNode criticalErrors)
    {
        string relativePath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, @"m2\");
        relativePath = PathOptions.PathTrim(relativePath);
        string sequenceFolder = PathOptions.PathTrim(_Rule.sequenceInfo.sequenceFolder);
        XmlDocument doc = _ValidationSettingsFrame.GetChecksumListXML();
        // The region module is the "module" element whose module attribute equals RegionCode, and
        // the ich module is the one whose module attribute is "ich". Inside each module, the
        // version element is picked by matching RegVersion or ICHVersion against that version
        // element's module attribute.
        XmlNode regionList = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", _ValidationFrame.Submission.RegionCode);
        XmlNode regionList2 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "ich");
        XmlNode regionVersion = XMLQuery.GetSingleChildWithAttribute(regionList, "version", "module", _ValidationFrame.Submission.RegVersion);
        XmlNode ichVersion = XMLQuery.GetSingleChildWithAttribute(regionList2, "version", "module", _ValidationFrame.Submission.ICHVersion);
        List<XmlNode> files = new List<XmlNode>();
        // When the checksum list has no version matching RegVersion, no region entries are
        // gathered and only ich entries are checked.
        bool doesContains = regionVersion != null;
        if (doesContains)
        {
            for (int j = 0; j < regionVersion.ChildNodes.Count; j++)
            {
                XmlNode child = regionVersion.ChildNodes[j];
                files.Add(child);
            }
        }
        // Like regionVersion, ichVersion is skipped when the checksum list holds no "ich" module
        // with a version matching ICHVersion.
        for (int i = 0; ichVersion != null && i < ichVersion.ChildNodes.Count; i++)
        {
            XmlNode child = ichVersion.ChildNodes[i];
            files.Add(child);
        }
        for (int i = 0; i < files.Count; i++)
        {
            XmlNode child = files[i];
            string fileName = XMLQuery.GetAttribute(child, "module");
            string folder = XMLQuery.GetAttribute(child, "folder");
            // The full path under sequenceFolder is used for the disk check. The folder-plus-name
            // form is used only in the message text.
            string relativefullPath = PathOptions.Combine(sequenceFolder, folder, fileName);
            string relativefullPath2 = PathOptions.Combine(folder, fileName);
            // isExists holds the negation of the lookup. It is true when the file is not found,
            // which is the case that gets reported.
            bool isExists = !FileSystemOptions.VerifyFileExists(relativefullPath);
            string message;
            if (isExists)
            {
                message = "Leaf file named " + relativefullPath2 + " is present in a module checksum file and is missing. Delete the line with the " + relativefullPath2 + " entry in the XML Module Checksum file";
                AppendMessage(criticalErrors, message);
            }
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Compares the stored md5 attribute with the MD5 computed from the file on disk for each
    /// gathered region and ich entry. An entry with an empty md5 is skipped, and so is an entry
    /// whose file is absent, because CheckSequenceFileEntries already reports absent files.
    /// </summary>
    private int CheckFileChecksums(XmlNode criticalErrors)
    {
        string relativePath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, @"m2\");
        relativePath = PathOptions.PathTrim(relativePath);
        string sequenceFolder = PathOptions.PathTrim(_Rule.sequenceInfo.sequenceFolder);
        XmlDocument doc = _ValidationSettingsFrame.GetChecksumListXML();
        XmlNode regionList = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", _ValidationFrame.Submission.RegionCode);
        XmlNode regionList2 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "ich");
        XmlNode regionVersion = XMLQuery.GetSingleChildWithAttribute(regionList, "version", "module", _ValidationFrame.Submission.RegVersion);
        XmlNode ichVersion = XMLQuery.GetSingleChildWithAttribute(regionList2, "version", "module", _ValidationFrame.Submission.ICHVersion);
        List<XmlNode> files = new List<XmlNode>();
        // A single ChecksumOptions instance computes the hash for every file in the loop.
        ChecksumOptions md5Checksum = new ChecksumOptions();
        bool doesContains = regionVersion != null;
        if (doesContains)
        {
            for (int j = 0; j < regionVersion.ChildNodes.Count; j++)
            {
                XmlNode child = regionVersion.ChildNodes[j];
                files.Add(child);
            }
        }
        for (int i = 0; ichVersion != null && i < ichVersion.ChildNodes.Count; i++)
        {
            XmlNode child = ichVersion.ChildNodes[i];
            files.Add(child);
        }
        for (int i = 0; i < files.Count; i++)
        {
            XmlNode child = files[i];
            string fileName = XMLQuery.GetAttribute(child, "module");
            string folder = XMLQuery.GetAttribute(child, "folder");
            string chkSum = XMLQuery.GetAttribute(child, "md5");
            bool hasValue = !TextOption.IsEmpty(chkSum);
            if (hasValue)
            {
                string relativefullPath = PathOptions.Combine(sequenceFolder, folder, fileName);
                string relativefullPath2 = PathOptions.Combine(folder, fileName);
                bool isExists = FileSystemOptions.VerifyFileExists(relativefullPath);
                if (isExists)
                {
                    string localChkSum = md5Checksum.GetMD5OfFile(relativefullPath);
                    string message;
                    // Both values appear in the message, so the maintainer can see the stored and
                    // computed hashes side by side.
                    if (!TextOption.TextEquals(chkSum, localChkSum))
                    {
                        message = "Leaf file " + relativefullPath2 + " has different checksum than listed in checksum file. Leaf file checkSum " + localChkSum + " vs conf file " + chkSum + ". Please generate a file list and current module specific checksum files";
                        AppendMessage(criticalErrors, message);
                    }
                }
            }
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Reports listed files that are missing on disk, like CheckSequenceFileEntries. It also checks
    /// the envfiles entries for the STF version, and when that version is "31" it can pass over
    /// some missing files whose names start with "sm".
    /// </summary>
    private int CheckUnlistedFiles(XmlNode criticalErrors)
    {
        string relativePath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, @"m2\");
        relativePath = PathOptions.PathTrim(relativePath);
        string sequenceFolder = PathOptions.PathTrim(_Rule.sequenceInfo.sequenceFolder);
        XmlDocument doc = _ValidationSettingsFrame.GetChecksumListXML();
        XmlNode regionList = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", _ValidationFrame.Submission.RegionCode);
        XmlNode regionList2 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "ich");
        // The "envfiles" module holds the per-STF-version entries. It is used only when
        // STFVersionFromXML is not empty.
        XmlNode regionList3 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "envfiles");
        XmlNode regionVersion = XMLQuery.GetSingleChildWithAttribute(regionList, "version", "module", _ValidationFrame.Submission.RegVersion);
        XmlNode ichVersion = XMLQuery.GetSingleChildWithAttribute(regionList2, "version", "module", _ValidationFrame.Submission.ICHVersion);
        List<XmlNode> files = new List<XmlNode>();
        bool doesContains = regionVersion != null;
        if (doesContains)
        {
            for (int j = 0; j < regionVersion.ChildNodes.Count; j++)
            {
                XmlNode child = regionVersion.ChildNodes[j];
                files.Add(child);
            }
        }
        for (int j = 0; ichVersion != null && j < ichVersion.ChildNodes.Count; j++)
        {
            XmlNode child = ichVersion.ChildNodes[j];
            files.Add(child);
        }
        string stfVersion = _ValidationFrame.STFVersionFromXML;
        bool conditionSTF = false;
        Dictionary<string, string> loaded = new Dictionary<string, string>();
        // An empty STF version skips the envfiles part entirely, leaving only region and ich
        // entries and an empty loaded dictionary.
        bool doesSFTVerexists = !TextOption.IsEmpty(stfVersion);
        if (doesSFTVerexists)
        {
            conditionSTF = TextOption.TextEquals(stfVersion, "31");
            XmlNode stfVersionElem = XMLQuery.GetSingleChildWithAttribute(regionList3, "version", "module", stfVersion);
            Dictionary<string, string> all = new Dictionary<string, string>();
            // stfVersionElem comes straight from the lookup. A STF version with no matching
            // version element under envfiles adds no entries.
            for (int j = 0; stfVersionElem != null && j < stfVersionElem.ChildNodes.Count; j++)
            {
                XmlNode child = stfVersionElem.ChildNodes[j];
                string fileName2 = XMLQuery.GetAttribute(child, "module");
                fileName2 = fileName2.ToLower().Trim();
                // all removes repeated envfiles entries by their lowercased, trimmed module name,
                // so only the first occurrence is checked. For example, "SM1.xml" followed by
                // "sm1.xml " gives one entry.
                bool haschild = !all.ContainsKey(fileName2);
                if (haschild)
                {
                    files.Add(child);
                    all.Add(fileName2, string.Empty);
                }
                if (conditionSTF)
                {
                    // When the STF version is "31", each distinct lowercased name starting with
                    // "sm" is recorded in loaded. This happens whether or not the entry was a
                    // repeat in all.
                    bool startsWith = fileName2.StartsWith("sm") && !loaded.ContainsKey(fileName2);
                    if (startsWith)
                    {
                        // Dictionary.Add throws on a name already present, so duplicates of an
                        // "sm" name in the envfiles list are added to loaded only once.
                        loaded.Add(fileName2, string.Empty);
                    }
                }
            }
        }
        // missedFound counts the missing files found in loaded. The lookup below uses the raw
        // module attribute, so it matches only names that are already lower case with no
        // surrounding spaces.
        int missedFound = 0;
        for (int i = 0; i < files.Count; i++)
        {
            XmlNode child = files[i];
            string fileName = XMLQuery.GetAttribute(child, "module");
            string folder = XMLQuery.GetAttribute(child, "folder");
            string chkSum = XMLQuery.GetAttribute(child, "md5");
            string relativefullPath = PathOptions.Combine(sequenceFolder, folder, fileName);
            string relativefullPath2 = PathOptions.Combine(folder, fileName);
            bool isExists = !FileSystemOptions.VerifyFileExists(relativefullPath);
            if (isExists)
            {
                bool isMissing = true;
                if (loaded.ContainsKey(fileName))
                {
                    isMissing = false;
                    missedFound++;
                    // At most loaded.Count - 1 missing "sm" files are passed over. For example,
                    // with three names in loaded and all three missing, the first two raise
                    // missedFound to 1 and 2 and pass, and the third reaches 3 and is reported.
                    // With one name in loaded, that file is always reported when it is missing.
                    if (missedFound >= loaded.Count)
                    {
                        isMissing = true;
                    }
                }
                string message;
                if (isMissing)
                {
                    message = "Leaf file " + relativefullPath2 + " is present in a module checksum file and is missing. Delete the line with the " + relativefullPath2 + " entry in the XML Module Checksum file";
                    AppendMessage(criticalErrors, message);
                }
            }
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Works in the opposite direction from the other checks. It lists every file under the
    /// sequence's m2 folder and reports each one whose path relative to the sequence folder is not
    /// among the region, ich or STF envfiles entries.
    /// </summary>
    private int CheckFolderFiles(XmlNode criticalErrors)
    {
        // Here the m2 path is used as the folder to scan.
        string relativePath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, @"m2\");
        relativePath = PathOptions.PathTrim(relativePath);
        string sequenceFolder = PathOptions.PathTrim(_Rule.sequenceInfo.sequenceFolder);
        XmlDocument doc = _ValidationSettingsFrame.GetChecksumListXML();
        XmlNode regionList = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", _ValidationFrame.Submission.RegionCode);
        XmlNode regionList2 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "ich");
        XmlNode regionList3 = XMLQuery.GetSingleChildWithAttribute(doc.DocumentElement, "module", "module", "envfiles");
        XmlNode regionVersion = XMLQuery.GetSingleChildWithAttribute(regionList, "version", "module", _ValidationFrame.Submission.RegVersion);
        XmlNode ichVersion = XMLQuery.GetSingleChildWithAttribute(regionList2, "version", "module", _ValidationFrame.Submission.ICHVersion);
        List<XmlNode> files = new List<XmlNode>();
        bool doesContains = regionVersion != null;
        if (doesContains)
        {
            for (int j = 0; j < regionVersion.ChildNodes.Count; j++)
            {
                XmlNode child = regionVersion.ChildNodes[j];
                files.Add(child);
            }
        }
        for (int j = 0; ichVersion != null && j < ichVersion.ChildNodes.Count; j++)
        {
            XmlNode child = ichVersion.ChildNodes[j];
            files.Add(child);
        }
        string stfVersion = _ValidationFrame.STFVersionFromXML;
        Dictionary<string, string> all = new Dictionary<string, string>();
        bool doesSFTVerexists = !TextOption.IsEmpty(stfVersion);
        if (doesSFTVerexists)
        {
            XmlNode stfVersionElem = XMLQuery.GetSingleChildWithAttribute(regionList3, "version", "module", stfVersion);
            for (int j = 0; stfVersionElem != null && j < stfVersionElem.ChildNodes.Count; j++)
            {
                XmlNode child = stfVersionElem.ChildNodes[j];
                files.Add(child);
            }
        }
        for (int i = 0; i < files.Count; i++)
        {
            XmlNode child = files[i];
            string fileName = XMLQuery.GetAttribute(child, "module");
            string folder = XMLQuery.GetAttribute(child, "folder");
            // Each listed entry becomes a key built from its folder and name through PathTrim and
            // GetPathKey. Disk paths go through the same steps, so the two sides compare in one
            // form, and repeated entries collapse into one key.
            string cks = PathOptions.Combine(folder, fileName);
            cks = PathOptions.PathTrim(cks);
            cks = PathOptions.GetPathKey(cks);
            bool isValid = !all.ContainsKey(cks);
            if (isValid)
            {
                all.Add(cks, string.Empty);
            }
        }
        List<string> paths = FileSystemOptions.GetAllFilesFromFolderNoSort(relativePath, string.Empty);
        for (int i = 0; i < paths.Count; i++)
        {
            string path = paths[i];
            // Strips the sequence folder prefix by length and then the leading backslash. For
            // example, sequenceFolder "C:\seq\0001" and the file "C:\seq\0001\m2\a.pdf" give
            // "m2\a.pdf" before normalizing. This works only when the returned paths begin with
            // the same text as the trimmed sequenceFolder.
            string path2 = path.Substring(sequenceFolder.Length);
            path2 = path2.TrimStart(new char[] { '\\' });
            path2 = PathOptions.PathTrim(path2);
            path2 = PathOptions.GetPathKey(path2);
            string message;
            if (!all.ContainsKey(path2))
            {
                message = "The file named:" + path2 + "; which is located in the m2 folder or subfolder is not listed in the module checksum file. Add the file to the module checksum file";
                AppendMessage(criticalErrors, message);
            }
        }
        int criticalErrorsCount = criticalErrors.ChildNodes.Count;
        return criticalErrorsCount;
    }
    /// <summary>
    /// Looks up a node under the same uppercased, trimmed key that IndexNodesByName uses. On a hit
    /// it also sets leafFound="Yes" on that node, changing the shared XML, and returns it. On a
    /// miss it returns null.
    /// </summary>
    private XmlNode FindNodeByKey(Dictionary<string, XmlNode> all, string key)
    {
        XmlNode et = null;
        key = key.ToUpper().Trim();
        bool found = all.ContainsKey(key);
        if (found)
        {
            et = all[key];
            XMLQuery.SetAttribute(et, "leafFound", "Yes");
        }
        XmlNode result = et;
        return result;
    }
    /// <summary>
    /// Keys each node by its uppercased, trimmed xmltitle attribute. Dictionary.Add throws
    /// ArgumentException when two titles become equal after that step, for example "Abc" and "ABC
    /// ".
    /// </summary>
    private Dictionary<string, XmlNode> IndexNodesByName(List<XmlNode> validateNodes)
    {
        Dictionary<string, XmlNode> xmlvalues = new Dictionary<string, XmlNode>();
        for (int i = 0; i < validateNodes.Count; i++)
        {
            XmlNode node = validateNodes[i];
            string title = XMLQuery.GetAttribute(node, "xmltitle");
            title = title.ToUpper().Trim();
            xmlvalues.Add(title, node);
        }
        return xmlvalues;
    }
    /// <summary>
    /// Builds one message from the label, the module, the parent element name of the leaf, the
    /// leaf's cks attribute and its original title attribute. em.Leaf must have a parent node, and
    /// eNode is not checked for null.
    /// </summary>
    private void AppendLeafMetadata(XmlNode eNode, ValLeafFileMetadata em, string xmlElement)
    {
        XmlElement critical = eNode.OwnerDocument.CreateElement("critical");
        string condension = xmlElement + " Exceptions:  Module:" + em.Module;
        condension = condension + " Element:" + em.Leaf.ParentNode.Name;
        condension = condension + " Items:" + XMLQuery.GetAttribute(em.Leaf, "cks");
        condension = condension + " Title:" + XMLQuery.GetOriginalAttribute(em.Leaf, "title");
        critical.SetAttribute("message", condension);
        eNode.AppendChild(critical);
    }
    /// <summary>
    /// Same as AppendMessage except that there is no null guard, so a null eNode throws.
    /// </summary>
    private void AppendErrorMessage(XmlNode eNode, string message)
    {
        XmlElement critical = eNode.OwnerDocument.CreateElement("critical");
        critical.SetAttribute("message", message);
        eNode.AppendChild(critical);
    }
    private void AppendMessage(XmlNode eNode, string message)
    {
        if (eNode != null)
        {
            XmlElement critical = eNode.OwnerDocument.CreateElement("critical");
            critical.SetAttribute("message", message);
            eNode.AppendChild(critical);
        }
    }
    /// <summary>
    /// Appends to node.LastChild rather than to node itself. The number comes from that child's
    /// current child count plus one, so with two existing entries the new message reads "3.
    /// message". Numbering therefore restarts for each new last child, and node must have at least
    /// one child.
    /// </summary>
    private void AppendNumberedMessage(XmlNode node, string message)
    {
        if (node != null)
        {
            string oldmessage = (node.LastChild.ChildNodes.Count + 1).ToString() + ".  " + message;
            {
                XmlElement critical = node.OwnerDocument.CreateElement("critical");
                critical.SetAttribute("message", oldmessage);
                node.LastChild.AppendChild(critical);
            }
        }
    }
    /// <summary>
    /// Returns the InnerText of the single child named cmp, or null when there is no such child.
    /// </summary>
    private string GetChildText(XmlNode current, string cmp)
    {
        string name = null;
        XmlNode elemt = XMLQuery.GetSingleChild(current, cmp);
        bool hasTitle = elemt != null;
        if (hasTitle)
        {
            name = elemt.InnerText;
        }
        string result = name;
        return result;
    }
    /// <summary>
    /// Returns the InnerText of each child named cmp, in the order GetMultipleChildren gives them.
    /// </summary>
    private List<string> GetChildTexts(XmlNode current, string cmp)
    {
        List<string> name = new List<string>();
        List<XmlNode> elemts = XMLQuery.GetMultipleChildren(current, cmp);
        for (int i = 0; i < elemts.Count; i++)
        {
            XmlNode elemt = elemts[i];
            name.Add(elemt.InnerText);
        }
        List<string> result = name;
        return result;
    }
    /// <summary>
    /// Returns one attribute value for each child named cmp, keeping the same order and count as
    /// the children.
    /// </summary>
    private List<string> GetChildAttributes(XmlNode current, string cmp, string atrib)
    {
        List<string> name = new List<string>();
        List<XmlNode> elemts = XMLQuery.GetMultipleChildren(current, cmp);
        for (int i = 0; i < elemts.Count; i++)
        {
            XmlNode elemt = elemts[i];
            string atributeabsFileName = XMLQuery.GetAttribute(elemt, atrib);
            name.Add(atributeabsFileName);
        }
        List<string> result = name;
        return result;
    }
    /// <summary>
    /// Accepts exactly eight digits read as yyyyMMdd, and returns true only when DateTime can be
    /// built from them. For example, "12341301" has month 13, so the constructor throws, the catch
    /// swallows it, and the result is false. Any text of another length, with a non-digit, or empty
    /// gives false.
    /// </summary>
    private bool IsValidDateText(string s)
    {
        bool isDate = false;
        if (!TextOption.IsEmpty(s))
        {
            bool isprecondition = s.Length == 8;
            if (isprecondition)
            {
                try
                {
                    char[] chars = s.ToCharArray();
                    bool isnum = true;
                    int i = 0;
                    for (; i < chars.Length; i++)
                    {
                        char c = chars[i];
                        isnum = isnum && char.IsDigit(c);
                        if (!isnum)
                        {
                            break;
                        }
                    }
                    if (isnum)
                    {
                        int dig = int.Parse(s);
                        string y = s.Substring(0, 4);
                        string m = s.Substring(4, 2);
                        string d = s.Substring(6, 2);
                        int yh = int.Parse(y);
                        int mh = int.Parse(m);
                        int dh = int.Parse(d);
                        DateTime dt = new DateTime(yh, mh, dh);
                        isDate = true;
                    }
                }
                catch
                {
                }
            }
        }
        bool result = isDate;
        return result;
    }
    /// <summary>
    /// Returns true only when current is strictly greater than prev after ParseVersionNumber. Equal
    /// versions give false, and "3.3" against "3.2" gives true.
    /// </summary>
    private bool IsVersionGreater(string current, string prev)
    {
        decimal vprev = ParseVersionNumber(prev);
        decimal vcurrent = ParseVersionNumber(current);
        bool isLowerRegVersion = vcurrent > vprev;
        bool result = isLowerRegVersion;
        return result;
    }
    private decimal ParseVersionNumber(string s)
    {
        // A string with no parts stays 0. A part that is not numeric makes Convert.ToDecimal throw
        // FormatException, which is not caught here and passes up through IsVersionGreater.
        decimal dec = (decimal)0.0;
        List<string> v = TextOption.ParseStringComponentsFromDelimeter(s, ".", false);
        string newdate = string.Empty;
        bool isOk = v.Count > 0;
        if (isOk)
        {
            string curr = s;
            for (int i = 1; i < v.Count; i++)
            {
                newdate += v[i];
            }
            // Every part after the first is joined as fractional digits. For example, "3.2.1"
            // becomes 3.21 and "3.10" becomes 3.10, so "3.10" ranks below "3.2" (3.2).
            // The text is read with the invariant culture.
            curr = v[0] + "." + newdate;
            dec = Convert.ToDecimal(curr, System.Globalization.CultureInfo.InvariantCulture);
        }
        decimal result = dec;
        return result;
    }
    /// <summary>
    /// Returns the full set of seven sequence file names. GetRequiredFileList picks subsets of
    /// these per operation.
    /// </summary>
    private List<string> GetDefaultFileList()
    {
        List<string> result = new List<string>();
        result.Add("sqtm");
        result.Add("sqt-a");
        result.Add("sqt-c");
        result.Add("sqt-clinical");
        result.Add("sqt-cmc");
        result.Add("sqt-n");
        result.Add("sqt-nonclinical");
        return result;
    }
    /// <summary>
    /// Picks the required names by operation. "new" and "delete" need the same three names,
    /// "append" starts with "sqtm", and any other operation gives an empty list.
    /// </summary>
    private List<string> GetRequiredFileList(string seq)
    {
        List<string> result = new List<string>();
        if (TextOption.TextEquals(seq, "replace"))
        {
            result.Add("sqt-a");
            result.Add("sqt-n");
            result.Add("sqt-nonclinical");
            result.Add("sqt-clinical");
            result.Add("sqt-c");
        }
        else
        {
            if (TextOption.TextEquals(seq, "new"))
            {
                result.Add("sqt-a");
                result.Add("sqt-c");
                result.Add("sqt-clinical");
            }
            else
            {
                if (TextOption.TextEquals(seq, "delete"))
                {
                    result.Add("sqt-a");
                    result.Add("sqt-c");
                    result.Add("sqt-clinical");
                }
                else
                {
                    if (TextOption.TextEquals(seq, "append"))
                    {
                        result.Add("sqtm");
                        result.Add("sqt-c");
                        result.Add("sqt-nonclinical");
                        result.Add("sqt-n");
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Uses substring matching, so a short name can match inside a longer one. For example, opts
    /// ["sqt-c"] is true for the text "sqt-clinical", and "sqt-n" is found in "sqt-nonclinical".
    /// sqtnone must not be null.
    /// </summary>
    private bool ContainsAnyItem(List<string> opts, string sqtnone)
    {
        bool result = false;
        for (int i = 0; i < opts.Count; i++)
        {
            string s = opts[i];
            bool hasOne = sqtnone.Contains(s);
            if (hasOne)
            {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Trims the text, maps '-' and ',' to '/', and needs exactly three parts. The result is the
    /// third part as written, then the first part padded to four digits, then the second part
    /// padded to four digits. For example, "12-5-7" gives "7" + "0012" + "0005" = "700120005". A
    /// first or second part that is not numeric throws FormatException, which is caught and gives
    /// an empty string.
    /// </summary>
    public string NormalizeDateText(string sdate)
    {
        string years = string.Empty;
        try
        {
            if (!TextOption.IsEmpty(sdate))
            {
                sdate = sdate.Trim();
                string d = sdate.Replace('-', '/');
                d = d.Replace(',', '/');
                List<string> v = TextOption.ParseStringComponentsFromDelimeter(d, "/", false);
                bool isOk = v.Count == 3;
                if (isOk)
                {
                    int yy = int.Parse(v[0]);
                    int mm = int.Parse(v[1]);
                    years = v[2] + yy.ToString("0000") + mm.ToString("0000");
                }
            }
        }
        catch
        {
        }
        string result = years;
        return result;
    }
    /// <summary>
    /// The result depends only on sequenceyear and current: true when both are non-empty, false
    /// otherwise.
    /// </summary>
    private bool AreBothNonEmpty2(string lastappvalue, string sequenceyear, string current)
    {
        bool outofRange = false;
        bool canContinue = !TextOption.IsEmpty(sequenceyear) && !TextOption.IsEmpty(current);
        if (canContinue)
        {
            outofRange = true;
        }
        bool result = outofRange;
        return result;
    }
    /// <summary>
    /// Searches the serialized OuterXml text rather than the DOM. It keeps the text before the
    /// first "&lt;numeric", finds the first "&lt;type" there, cuts at the next "&gt;", and returns
    /// what lies between the first and last quote of that tag. For example, &lt;type code="abc"&gt;
    /// gives "abc", while &lt;type a="x" b="y"&gt; gives x" b="y. When "&lt;numeric" is absent,
    /// Substring(0, -1) throws, and the catch returns an empty string.
    /// </summary>
    private string ExtractProcessingValue(XmlDocument additionalXML)
    {
        string cks = string.Empty;
        try
        {
            string total = additionalXML.OuterXml;
            string escq = "<numeric";
            int indx = total.IndexOf(escq);
            string currentString = total.Substring(0, indx);
            indx = currentString.IndexOf("<type");
            // The checks use indx > 0, so a match at position 0 is treated the same as not found.
            bool isFound = indx > 0;
            if (isFound)
            {
                string currentString2 = currentString.Substring(indx);
                indx = currentString2.IndexOf(">");
                bool isFound2 = indx > 0;
                if (isFound2)
                {
                    string currentString3 = currentString2.Substring(0, indx);
                    indx = currentString3.IndexOf("\"");
                    bool isLessThan = indx > 0;
                    if (isLessThan)
                    {
                        string currentString4 = currentString3.Substring(indx + 1);
                        indx = currentString4.LastIndexOf("\"");
                        bool isLessThan2 = indx > 0;
                        if (isLessThan2)
                        {
                            cks = currentString4.Substring(0, indx);
                        }
                    }
                }
            }
        }
        catch
        {
        }
        string result = cks;
        return result;
    }
    /// <summary>
    /// Follows the same text search as ExtractProcessingValue, but finds the first
    /// "&lt;leafOperation" tag and starts after xml:lang=". For example, &lt;leafOperation
    /// xml:lang="en"&gt; gives "en". If more attributes follow, the result runs up to the last
    /// quote in the tag.
    /// </summary>
    private string ExtractOtherValue(XmlDocument additionalXML)
    {
        string cks = string.Empty;
        try
        {
            string total = additionalXML.OuterXml;
            string escq = "<numeric";
            int indx = total.IndexOf(escq);
            string currentString = total.Substring(0, indx);
            indx = currentString.IndexOf("<leafOperation");
            bool isFound = indx > 0;
            if (isFound)
            {
                string currentString2 = currentString.Substring(indx);
                indx = currentString2.IndexOf(">");
                bool isFound2 = indx > 0;
                if (isFound2)
                {
                    string currentString3 = currentString2.Substring(0, indx);
                    string comp = "xml:lang=\"";
                    indx = currentString3.IndexOf(comp);
                    bool isLessThan = indx > 0;
                    if (isLessThan)
                    {
                        string currentString4 = currentString3.Substring(indx + comp.Length);
                        indx = currentString4.LastIndexOf("\"");
                        bool isLessThan2 = indx > 0;
                        if (isLessThan2)
                        {
                            cks = currentString4.Substring(0, indx);
                        }
                    }
                }
            }
        }
        catch
        {
        }
        string result = cks;
        return result;
    }
}
