/*
 * Holds the checks that a partial validator runs against the docICH and docRegion documents of the
 * current submission, and against the files in the sequence folder. Most checks take a shared
 * messages node and append one child per problem through AppendErrorMessage or AppendMessage. They
 * then return messages.ChildNodes.Count, which also counts children added by earlier checks on the
 * same node. Several checks get their text from ExtractIchVersion, ExtractDoctypeName,
 * ExtractIchDocumentName or ExtractRegionDocumentName. These scan the serialized OuterXml as plain
 * text and return an empty string when a marker is missing. The Build*Map methods create a new
 * dictionary on every call and do not cache it.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    /// <summary>
    /// Compares one attribute pairwise, by position, across two section lists. If either list is
    /// empty the result is true and nothing is compared. If both are non-empty but their counts
    /// differ, the result is false. Example: lists of 3 and 2 sections return false, while lists of
    /// 0 and 5 return true.
    /// </summary>
    private bool SectionsAttributesMatch(List<ValSectionMetadata> firstSections, List<ValSectionMetadata> secondSections, string attributeName)
    {
        bool match = true;
        if (firstSections.Count > 0 && secondSections.Count > 0)
        {
            match = false;
            if (firstSections.Count == secondSections.Count)
            {
                match = true;
                // The &= keeps looping after the first mismatch, so every pair is read. Two absent
                // attributes compare as equal, because null == null is true for strings.
                for (int i = 0; i < firstSections.Count; i++)
                {
                    string firstValue = XMLQuery.GetOriginalAttribute(firstSections[i].Secion, attributeName);
                    string secondValue = XMLQuery.GetOriginalAttribute(secondSections[i].Secion, attributeName);
                    match &= firstValue == secondValue;
                }
            }
        }
        return match;
    }

    /// <summary>
    /// For each section in ICHSpecialSections, reports the listed attributes that are present but
    /// empty. An absent attribute (null) is skipped. At most one error is appended per section,
    /// however many of its attributes are empty.
    /// </summary>
    private int ReportEmptySpecialSections(XmlNode messages)
    {
        List<string> attributeNames = new List<string>();
        attributeNames.Add(StringTable.Get(1595432627));
        attributeNames.Add(StringTable.Get(1595432698));
        attributeNames.Add(StringTable.Get(1595427213));
        attributeNames.Add(StringTable.Get(1595432666));
        attributeNames.Add(StringTable.Get(1595432462));
        attributeNames.Add(StringTable.Get(1595432795));
        List<ValSectionMetadata> specialSections = _ValidationFrame.ICHSpecialSections;
        for (int i = 0; i < specialSections.Count; i++)
        {
            XmlNode section = specialSections[i].Secion;
            List<string> emptyAttributes = new List<string>();
            for (int j = 0; j < attributeNames.Count; j++)
            {
                string attributeName = attributeNames[j];
                string value = XMLQuery.GetOriginalAttribute(section, attributeName);
                // The null test separates an attribute that is missing from one that is written
                // with an empty value. Only the second kind is reported.
                if (value != null && TextOption.IsEmpty(value))
                {
                    emptyAttributes.Add(attributeName);
                }
            }
            if (emptyAttributes.Count > 0)
            {
                string attributeList = string.Empty;
                // Joins the names with the separator string, putting it only between items.
                // Example: names a, b and c give a, separator, b, separator, c, with no leading or
                // trailing separator.
                for (int j = 0; j < emptyAttributes.Count; j++)
                {
                    if (j == 0)
                    {
                        attributeList = emptyAttributes[j];
                    }
                    else
                    {
                        attributeList = attributeList + StringTable.Get(1595420148) + emptyAttributes[j];
                    }
                }
                string message;
                // The plural wording is chosen for two or more names and the singular wording for
                // exactly one. Both messages end with the section element name.
                if (emptyAttributes.Count > 1)
                {
                    message = StringTable.Get(1595458565) + attributeList + StringTable.Get(1595458621) + section.Name;
                }
                else
                {
                    message = StringTable.Get(1595459019) + attributeList + StringTable.Get(1595459042) + section.Name;
                }
                AppendErrorMessage(messages, message);
            }
        }
        return messages.ChildNodes.Count;
    }

    private bool IsNotPlaceholderValue(string value)
    {
        return !TextOption.TextEquals(value, StringTable.Get(1595461599)) && !TextOption.TextEquals(value, StringTable.Get(1595461628));
    }

    /// <summary>
    /// The result depends only on the two values. It is true only when neither value is empty as
    /// judged by TextOption.IsEmpty.
    /// </summary>
    private bool AreBothNonEmpty(string name, string firstValue, string secondValue)
    {
        return !TextOption.IsEmpty(firstValue) && !TextOption.IsEmpty(secondValue);
    }

    /// <summary>
    /// Each key's value is an empty string, so callers use the dictionary as a set and call
    /// ContainsKey. Dictionary.Add throws ArgumentException on a repeated key, so a duplicate key
    /// here fails the build.
    /// </summary>
    private Dictionary<string, string> BuildRequiredAttributeMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458955), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }

    /// <summary>
    /// Another dictionary used as a set. The last two keys have the same string IDs as two keys of
    /// BuildRequiredAttributeMap. ReportUnknownAttributeValues lowercases and trims a value before
    /// lookup, so keys used with it only match if they are already lowercase with no surrounding
    /// spaces.
    /// </summary>
    private Dictionary<string, string> BuildKnownElementMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458892), string.Empty);
        map.Add(StringTable.Get(1595458919), string.Empty);
        map.Add(StringTable.Get(1595458817), string.Empty);
        map.Add(StringTable.Get(1595458877), string.Empty);
        map.Add(StringTable.Get(1595459284), string.Empty);
        map.Add(StringTable.Get(1595459319), string.Empty);
        map.Add(StringTable.Get(1595459307), string.Empty);
        map.Add(StringTable.Get(1595459205), string.Empty);
        map.Add(StringTable.Get(1595459246), string.Empty);
        map.Add(StringTable.Get(1595459149), string.Empty);
        map.Add(StringTable.Get(1595459088), string.Empty);
        map.Add(StringTable.Get(1595459130), string.Empty);
        map.Add(StringTable.Get(1595459537), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }

    /// <summary>
    /// Selects nodes from docRegion by xpath and checks one attribute on each node against
    /// knownValues. An empty value gives one kind of message and an unlisted value gives another,
    /// which includes the value. Messages go through AppendMessage rather than AppendErrorMessage.
    /// No count is returned.
    /// </summary>
    private void ReportUnknownAttributeValues(XmlNode messages, string xpath, string attributeName, Dictionary<string, string> knownValues)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        XmlNodeList nodes = regionDocument.SelectNodes(xpath);
        for (int i = 0; i < nodes.Count; i++)
        {
            XmlNode node = nodes[i];
            string value = XMLQuery.GetAttribute(node, attributeName);
            // The value is normalised before both tests. Example: " ABC " becomes "abc", and the
            // ContainsKey lookup uses that form.
            value = value.ToLower().Trim();
            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.Get(1595459572) + attributeName + StringTable.Get(1595459557);
                AppendMessage(messages, message);
            }
            else if (!knownValues.ContainsKey(value))
            {
                string message = StringTable.Get(1595459483) + attributeName + StringTable.Get(1595459466) + value + StringTable.Get(1595459507);
                AppendMessage(messages, message);
            }
        }
    }

    /// <summary>
    /// Maps three keys to three separate values. The same three key IDs also appear as keys in
    /// BuildSectionTitleMap.
    /// </summary>
    private Dictionary<string, string> BuildFileTypeMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595459512), StringTable.Get(1595459493));
        map.Add(StringTable.Get(1595459412), StringTable.Get(1595459393));
        map.Add(StringTable.Get(1595459430), StringTable.Get(1595459347));
        return map;
    }

    /// <summary>
    /// The first four keys all map to the same value ID, and three more keys share another value
    /// ID. One key of this map is used as a value ID in BuildCodeMap.
    /// </summary>
    private Dictionary<string, string> BuildSectionTitleMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595459339), StringTable.Get(1595459380));
        map.Add(StringTable.Get(1595459512), StringTable.Get(1595459380));
        map.Add(StringTable.Get(1595459412), StringTable.Get(1595459380));
        map.Add(StringTable.Get(1595459430), StringTable.Get(1595459380));
        map.Add(StringTable.Get(1595457758), StringTable.Get(1595457739));
        map.Add(StringTable.Get(1595457789), StringTable.Get(1595457774));
        map.Add(StringTable.Get(1595457664), StringTable.Get(1595457677));
        map.Add(StringTable.Get(1595457703), StringTable.Get(1595457616));
        map.Add(StringTable.Get(1595457650), StringTable.Get(1595457739));
        map.Add(StringTable.Get(1595457663), StringTable.Get(1595457739));
        return map;
    }

    /// <summary>
    /// Six keys have non-empty values and four map to an empty string. A caller therefore cannot
    /// tell one of those four keys apart from a missing key by the value alone, only by
    /// ContainsKey.
    /// </summary>
    private Dictionary<string, string> BuildCodeMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595457641), StringTable.Get(1595457562));
        map.Add(StringTable.Get(1595458012), StringTable.Get(1595457993));
        map.Add(StringTable.Get(1595457921), StringTable.Get(1595457562));
        map.Add(StringTable.Get(1595457970), StringTable.Get(1595457983));
        map.Add(StringTable.Get(1595457885), StringTable.Get(1595457870));
        map.Add(StringTable.Get(1595457893), StringTable.Get(1595459339));
        map.Add(StringTable.Get(1595457814), string.Empty);
        map.Add(StringTable.Get(1595457795), string.Empty);
        map.Add(StringTable.Get(1595457804), string.Empty);
        map.Add(StringTable.Get(1595457849), string.Empty);
        return map;
    }

    /// <summary>
    /// Builds a key-to-value table from every file matching the pattern in a fixed subfolder of the
    /// sequence folder. If the folder is missing, the map stays empty.
    /// </summary>
    private Dictionary<string, string> LoadFileAttributeMap()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        string folder = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, StringTable.Get(1595471503));
        if (FileSystemOptions.VerifyFolderExists(folder))
        {
            List<string> files = FileSystemOptions.GetAllFilesFromFolderNoSort(folder, StringTable.Get(1595457835));
            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];
                try
                {
                    XmlDocument document = new XmlDocument();
                    // With XmlResolver set to null, XmlDocument.Load does not fetch external
                    // resources that a file refers to.
                    document.XmlResolver = null;
                    document.Load(file);
                    XmlNodeList nodes = document.GetElementsByTagName(StringTable.Get(1595458257));
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        XmlNode node = nodes[j];
                        string key = XMLQuery.GetAttribute(node, StringTable.Get(1595437661));
                        string value = XMLQuery.GetAttribute(node, StringTable.Get(1595458244));
                        // Keys are lowercased and trimmed, but values are kept as read. When a key
                        // repeats, the first one seen wins. Files come back unsorted, so which
                        // file supplies a repeated key depends on the order the file system lists
                        // them.
                        key = key.ToLower().Trim();
                        if (!map.ContainsKey(key))
                        {
                            map.Add(key, value);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        return map;
    }

    /// <summary>
    /// Finds the section by path in docRegion and checks the attribute of each direct child
    /// matching the leaf name against one expected value. A mismatch is reported only when
    /// GetLeafRules says the rule applies to this section path. The message names the leaf's parent
    /// element.
    /// </summary>
    private int ValidateLeafHrefs(XmlNode messages, string sectionPath, string ruleName)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        XmlNode section = XMLQuery.XSelectSingleNode(regionDocument, StringTable.Get(1595423997) + sectionPath);
        List<XmlNode> leaves = XMLQuery.GetMultipleChildren(section, StringTable.Get(1595418675));
        for (int i = 0; i < leaves.Count; i++)
        {
            XmlNode leaf = leaves[i];
            string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
            if (!TextOption.TextEquals(value, StringTable.Get(1595426484)))
            {
                // The rule check does not depend on the leaf, so for one section either every
                // mismatch is reported or none is.
                if (GetLeafRules().AppliesTo(sectionPath, ruleName))
                {
                    string message = StringTable.Get(1595458294) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendErrorMessage(messages, message);
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Scans the OuterXml text rather than the DOM. It keeps the text before the first start
    /// marker, then finds a declaration marker in it, which must be past position 0. It cuts the
    /// declaration at the terminator, then takes what follows the inner marker up to the last
    /// closing delimiter. A failed search anywhere gives an empty string.
    /// </summary>
    private string ExtractDoctypeName(XmlDocument document)
    {
        string result = string.Empty;
        try
        {
            string xml = document.OuterXml;
            int index = xml.IndexOf(StringTable.Get(1595431767));
            // If the start marker is absent, IndexOf returns -1 and Substring throws. The empty
            // catch then leaves result as the empty string.
            string header = xml.Substring(0, index);
            index = header.IndexOf(StringTable.Get(1595458224));
            if (index > 0)
            {
                string declaration = header.Substring(index);
                index = declaration.IndexOf(StringTable.Get(1595458219));
                if (index > 0)
                {
                    string content = declaration.Substring(0, index);
                    string marker = StringTable.Get(1595458131);
                    index = content.IndexOf(marker);
                    if (index > 0)
                    {
                        string rest = content.Substring(index + marker.Length);
                        index = rest.LastIndexOf(StringTable.Get(1595443591));
                        if (index > 0)
                        {
                            result = rest.Substring(0, index);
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
    /// Picks one of four extractions from two flags. With regional false, it uses docICH:
    /// ExtractIchVersion when checkVersion is set, otherwise ExtractDoctypeName. With regional
    /// true, it uses docRegion: ExtractIchDocumentName when checkVersion is set, otherwise
    /// ExtractRegionDocumentName. Each extraction has its own label.
    /// </summary>
    private int ValidateSequenceFilePath(XmlNode messages, bool regional, bool checkVersion)
    {
        string extracted;
        string documentLabel;
        if (!regional)
        {
            XmlDocument ichDocument = _ValidationFrame.Submission.docICH;
            if (checkVersion)
            {
                extracted = ExtractIchVersion(ichDocument) ?? string.Empty;
                documentLabel = StringTable.Get(1595458140);
            }
            else
            {
                extracted = ExtractDoctypeName(ichDocument) ?? string.Empty;
                documentLabel = StringTable.Get(1595458064);
            }
        }
        else
        {
            XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
            if (checkVersion)
            {
                extracted = ExtractIchDocumentName(regionDocument) ?? string.Empty;
                documentLabel = StringTable.Get(1595458514);
            }
            else
            {
                extracted = ExtractRegionDocumentName(regionDocument) ?? string.Empty;
                documentLabel = StringTable.Get(1595458448);
            }
        }
        // One error is reported when the extracted text contains the given substring. An empty
        // extraction never contains it, so a missing path gives no error here.
        if (extracted.Contains(StringTable.Get(1595420102)))
        {
            string message = StringTable.Get(1595458394) + extracted + StringTable.Get(1595420121) + documentLabel;
            AppendErrorMessage(messages, message);
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Reports every file at the top level of the sequence folder except the two allowed names,
    /// compared through TextOption.TextEquals. Subfolders are not entered, because
    /// DirectoryInfo.GetFiles without options lists only the top level.
    /// </summary>
    private int ReportSequenceFolderFiles(XmlNode messages)
    {
        string folder = _ValidationFrame.sequenceFolderPath;
        if (FileSystemOptions.VerifyFolderExists(folder))
        {
            DirectoryInfo directory = new DirectoryInfo(folder);
            FileInfo[] files = directory.GetFiles();
            if (files != null && files.Length != 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    string fileName = files[i].Name;
                    if (!TextOption.TextEquals(fileName, StringTable.Get(1595419090)) && !TextOption.TextEquals(fileName, StringTable.Get(1595418686)))
                    {
                        AppendErrorMessage(messages, StringTable.Get(1595458410) + fileName);
                    }
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Every file found directly in this subfolder is reported, with no allowed names, using the
    /// same message prefix as ReportSequenceFolderFiles. Nested folders are not listed.
    /// </summary>
    private int ReportSubfolderFiles(XmlNode messages)
    {
        string folder = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.Get(1595418566));
        if (FileSystemOptions.VerifyFolderExists(folder))
        {
            DirectoryInfo directory = new DirectoryInfo(folder);
            FileInfo[] files = directory.GetFiles();
            if (files != null && files.Length != 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    string fileName = files[i].Name;
                    AppendErrorMessage(messages, StringTable.Get(1595458410) + fileName);
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Does the same check as ValidateLeafHrefs. The difference is that leaves are found with an
    /// XPath query from the section, not taken as direct children, so the set found depends on that
    /// expression. A null result skips the check.
    /// </summary>
    private int ValidateSectionLeafHrefs(XmlNode messages, string sectionPath, string ruleName)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        XmlNode section = XMLQuery.XSelectSingleNode(regionDocument, StringTable.Get(1595423997) + sectionPath);
        XmlNodeList leaves = XMLQuery.XSelectNodes(section, StringTable.Get(1595452064));
        if (leaves != null)
        {
            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595426484)))
                {
                    if (GetLeafRules().AppliesTo(sectionPath, ruleName))
                    {
                        string message = StringTable.Get(1595458294) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                        AppendErrorMessage(messages, message);
                    }
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Checks two fixed nodes in docRegion, primary first and secondary second, so their errors
    /// appear in that order. A node that is missing or has no leaves gives one error for that node.
    /// Otherwise each leaf whose attribute differs from the one expected value is reported with its
    /// parent's name.
    /// </summary>
    private int ValidateHrefAttributes(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        XmlNode secondaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458327));
        XmlNode primaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458314));
        XmlNodeList primaryLeaves = null;
        XmlNodeList secondaryLeaves = null;
        if (secondaryNode != null)
        {
            secondaryLeaves = secondaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        if (primaryNode != null)
        {
            primaryLeaves = primaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        if (primaryLeaves == null || !(primaryLeaves.Count > 0))
        {
            // Uses the same message ID that ValidateRegionPresence reports when its nodes are not
            // found.
            AppendErrorMessage(messages, StringTable.Get(1595458337));
        }
        else
        {
            for (int i = 0; i < primaryLeaves.Count; i++)
            {
                XmlNode leaf = primaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464900) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendErrorMessage(messages, message);
                }
            }
        }
        if (secondaryLeaves == null || !(secondaryLeaves.Count > 0))
        {
            AppendErrorMessage(messages, StringTable.Get(1595464852));
        }
        else
        {
            for (int i = 0; i < secondaryLeaves.Count; i++)
            {
                XmlNode leaf = secondaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464894) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendErrorMessage(messages, message);
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Runs the DTD check and turns each non-empty line of validationError into an error, adding a
    /// path that starts from the application folder name. The return value is not a count: it is
    /// the 1-based position of the last non-empty line. Example: lines a, (blank), b, (blank) give
    /// two errors and return 3.
    /// </summary>
    private int ValidateAgainstDtd(string filePath, XmlNode messages)
    {
        int lastErrorLine = 0;
        XMLValidator validator = new XMLValidator();
        validator.ValidateXMLConfirmsToDTD(filePath);
        string[] lines = validator.validationError.Split(new char[] { '\n' });
        for (int i = 0; i < lines.Length; i++)
        {
            string message = lines[i].Trim();
            // The folder name is worked out again on every pass but depends only on _Rule, so each
            // line gets the same path suffix.
            string applicationFolderName = PathOptions.GetLowestPathEntry(_Rule.sequenceInfo.applicationFolder);
            message = StringTable.Get(1595464781) + message + StringTable.Get(1595464810) + PathOptions.GetFilePathStartingFromSubFolder(filePath, applicationFolderName);
            if (lines[i].Trim() != string.Empty)
            {
                AppendErrorMessage(messages, message);
                lastErrorLine = i + 1;
            }
        }
        return lastErrorLine;
    }

    /// <summary>
    /// Same flow as ValidateAgainstDtd, but it calls ValidateXMLConfirmsToSchema. It returns the
    /// 1-based position of the last non-empty error line, or 0 when there are none.
    /// </summary>
    private int ValidateAgainstSchema(string filePath, XmlNode messages)
    {
        int lastErrorLine = 0;
        XMLValidator validator = new XMLValidator();
        validator.ValidateXMLConfirmsToSchema(filePath);
        string[] lines = validator.validationError.Split(new char[] { '\n' });
        for (int i = 0; i < lines.Length; i++)
        {
            string message = lines[i].Trim();
            string applicationFolderName = PathOptions.GetLowestPathEntry(_Rule.sequenceInfo.applicationFolder);
            message = StringTable.Get(1595464781) + message + StringTable.Get(1595464810) + PathOptions.GetFilePathStartingFromSubFolder(filePath, applicationFolderName);
            if (lines[i].Trim() != string.Empty)
            {
                AppendErrorMessage(messages, message);
                lastErrorLine = i + 1;
            }
        }
        return lastErrorLine;
    }

    /// <summary>
    /// Appends one error when the query on docRegion returns null or no nodes.
    /// </summary>
    private int ValidateRegionPresence(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        XmlNodeList nodes = XMLQuery.XSelectNodes(regionDocument, StringTable.Get(1595464734));
        if (nodes == null || !(nodes.Count > 0))
        {
            AppendErrorMessage(messages, StringTable.Get(1595458337));
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Looks at the named root child of docICH and reports one error only when it has more than one
    /// matching child. Zero children or one child passes.
    /// </summary>
    private int ValidateSingleIchChild(XmlNode messages)
    {
        XmlDocument ichDocument = _ValidationFrame.Submission.docICH;
        XmlNode root = XMLQuery.GetSingleChild(ichDocument, StringTable.Get(1595419085));
        List<XmlNode> children = XMLQuery.GetMultipleChildren(root, StringTable.Get(1595418675));
        if (children != null && children.Count > 1)
        {
            AppendErrorMessage(messages, StringTable.Get(1595464756));
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Checks two steps in order. A missing version attribute on the document element gives one
    /// error and stops. If the attribute is present, an empty ExtractIchVersion result gives a
    /// different error.
    /// </summary>
    private int ValidateIchVersion(XmlNode messages)
    {
        XmlDocument ichDocument = _ValidationFrame.Submission.docICH;
        string version = XMLQuery.GetOriginalAttribute(ichDocument.DocumentElement, StringTable.Get(1595437837));
        if (version == null)
        {
            AppendErrorMessage(messages, StringTable.Get(1595465185));
        }
        else
        {
            string extractedVersion = ExtractIchVersion(ichDocument);
            if (TextOption.IsEmpty(extractedVersion))
            {
                AppendErrorMessage(messages, StringTable.Get(1595465137));
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Checks nothing when the attribute is missing. The version must equal one exact value,
    /// compared with ordinal case-sensitive ==. Only when it matches is the extracted text checked
    /// for the required ending. An empty extraction gets no error from this method.
    /// </summary>
    private int ValidateIchVersionFormat(XmlNode messages)
    {
        XmlDocument ichDocument = _ValidationFrame.Submission.docICH;
        string version = XMLQuery.GetOriginalAttribute(ichDocument.DocumentElement, StringTable.Get(1595437837));
        if (version != null)
        {
            if (version != StringTable.Get(1595456799))
            {
                string message = StringTable.Get(1595464981) + version + StringTable.Get(1595465009);
                AppendErrorMessage(messages, message);
            }
            else
            {
                string extractedVersion = ExtractIchVersion(ichDocument);
                if (!TextOption.IsEmpty(extractedVersion))
                {
                    if (!extractedVersion.EndsWith(StringTable.Get(1595465424)))
                    {
                        string message = StringTable.Get(1595465419) + extractedVersion + StringTable.Get(1595443591);
                        AppendErrorMessage(messages, message);
                    }
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Same two-step check as ValidateIchVersion, applied to docRegion. The version attribute must
    /// be present, and then ExtractIchDocumentName must give a non-empty name.
    /// </summary>
    private int ValidateRegionVersion(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        string version = XMLQuery.GetOriginalAttribute(regionDocument.DocumentElement, StringTable.Get(1595437837));
        if (version == null)
        {
            AppendErrorMessage(messages, StringTable.Get(1595465344));
        }
        else
        {
            string documentName = ExtractIchDocumentName(regionDocument);
            if (TextOption.IsEmpty(documentName))
            {
                AppendErrorMessage(messages, StringTable.Get(1595465304));
            }
        }
        return messages.ChildNodes.Count;
    }

    private int ValidateRegionVersionFormat(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        string version = XMLQuery.GetOriginalAttribute(regionDocument.DocumentElement, StringTable.Get(1595437837));
        if (version != null)
        {
            // Two exact version strings are accepted. Any other value gives an error and skips the
            // suffix check below.
            bool knownVersion = version == StringTable.Get(1595452192) || version == StringTable.Get(1595452207);
            if (!knownVersion)
            {
                string message = StringTable.Get(1595465252) + version + StringTable.Get(1595465668);
                AppendErrorMessage(messages, message);
            }
            else
            {
                string documentName = ExtractIchDocumentName(regionDocument);
                if (!TextOption.IsEmpty(documentName))
                {
                    // The name passes if it ends with either of two suffixes. EndsWith(string) is
                    // culture-sensitive and case-sensitive.
                    if (!documentName.EndsWith(StringTable.Get(1595465711)) && !documentName.EndsWith(StringTable.Get(1595465611)))
                    {
                        string message = StringTable.Get(1595465419) + documentName + StringTable.Get(1595443591);
                        AppendErrorMessage(messages, message);
                    }
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Makes the name lowercase and turns backslashes into forward slashes before the prefix test.
    /// Example: "A\B\x" becomes "a/b/x". The prefix constant only matches if it is lowercase with
    /// forward slashes. The original, unchanged name goes into the message.
    /// </summary>
    private int ValidateRegionFolderPrefix(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        string documentName = ExtractIchDocumentName(regionDocument);
        string normalized = documentName.ToLower().Replace('\\', '/');
        if (!normalized.StartsWith(StringTable.Get(1595465638)))
        {
            string message = StringTable.Get(1595465560) + documentName + StringTable.Get(1595443591);
            AppendErrorMessage(messages, message);
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Same normalisation and prefix test as ValidateRegionFolderPrefix, but for the name from
    /// ExtractRegionDocumentName, checked against its own prefix and message.
    /// </summary>
    private int ValidateBackboneFolderPrefix(XmlNode messages)
    {
        XmlDocument regionDocument = _ValidationFrame.Submission.docRegion;
        string documentName = ExtractRegionDocumentName(regionDocument);
        string normalized = documentName.ToLower().Replace('\\', '/');
        if (!normalized.StartsWith(StringTable.Get(1595465522)))
        {
            string message = StringTable.Get(1595465514) + documentName + StringTable.Get(1595443591);
            AppendErrorMessage(messages, message);
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Cuts the header the same way as ExtractDoctypeName but looks for a different declaration
    /// marker. Within the declaration it returns the text between the first delimiter and the last
    /// delimiter in the rest. Example: a declaration reading x'v1'y'v2' gives v1'y'v2. Failed
    /// searches and exceptions give an empty string.
    /// </summary>
    private string ExtractIchVersion(XmlDocument document)
    {
        string result = string.Empty;
        try
        {
            string xml = document.OuterXml;
            int index = xml.IndexOf(StringTable.Get(1595431767));
            string header = xml.Substring(0, index);
            index = header.IndexOf(StringTable.Get(1595463815));
            if (index > 0)
            {
                string declaration = header.Substring(index);
                index = declaration.IndexOf(StringTable.Get(1595458219));
                if (index > 0)
                {
                    string content = declaration.Substring(0, index);
                    index = content.IndexOf(StringTable.Get(1595443591));
                    if (index > 0)
                    {
                        // The + 1 moves past the one delimiter character found, so the result
                        // starts right after it.
                        string rest = content.Substring(index + 1);
                        index = rest.LastIndexOf(StringTable.Get(1595443591));
                        if (index > 0)
                        {
                            result = rest.Substring(0, index);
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
    /// Cuts the text before a different start marker and searches that for the marker that
    /// ExtractRegionDocumentName uses as its cut point. Inside the declaration it skips the inner
    /// marker plus one more character, then takes text up to the next delimiter, not the last one.
    /// The result is trimmed.
    /// </summary>
    private string ExtractIchDocumentName(XmlDocument document)
    {
        string result = string.Empty;
        try
        {
            string xml = document.OuterXml;
            int index = xml.IndexOf(StringTable.Get(1595463863));
            string header = xml.Substring(0, index);
            index = header.IndexOf(StringTable.Get(1595463850));
            if (index > 0)
            {
                string declaration = header.Substring(index);
                index = declaration.IndexOf(StringTable.Get(1595458219));
                if (index > 0)
                {
                    string content = declaration.Substring(0, index);
                    string marker = StringTable.Get(1595463770);
                    index = content.IndexOf(marker);
                    if (index > 0)
                    {
                        string rest = content.Substring(index + 1 + marker.Length);
                        index = rest.IndexOf(StringTable.Get(1595443591));
                        if (index > 0)
                        {
                            result = rest.Substring(0, index);
                            // When the result starts with the given prefix, the first eight
                            // characters are removed before trimming.
                            if (result.StartsWith(StringTable.Get(1595463792)))
                            {
                                result = result.Substring(8);
                            }
                            result = result.Trim();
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
    /// Uses the same steps as ExtractDoctypeName, with the same markers and last-delimiter cut. The
    /// only difference is that the header ends at the marker that ExtractIchDocumentName searches
    /// inside its header. An empty string comes back when any step fails.
    /// </summary>
    private string ExtractRegionDocumentName(XmlDocument document)
    {
        string result = string.Empty;
        try
        {
            string xml = document.OuterXml;
            int index = xml.IndexOf(StringTable.Get(1595463850));
            string header = xml.Substring(0, index);
            index = header.IndexOf(StringTable.Get(1595458224));
            if (index > 0)
            {
                string declaration = header.Substring(index);
                index = declaration.IndexOf(StringTable.Get(1595458219));
                if (index > 0)
                {
                    string content = declaration.Substring(0, index);
                    string marker = StringTable.Get(1595458131);
                    index = content.IndexOf(marker);
                    if (index > 0)
                    {
                        string rest = content.Substring(index + marker.Length);
                        index = rest.LastIndexOf(StringTable.Get(1595443591));
                        if (index > 0)
                        {
                            result = rest.Substring(0, index);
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
}
