/*
 * Runs a set of submission checks over state held by _ValidationFrame (leaves, sections, the
 * file-system file list, and the backbone and regional XML documents) and reports each problem by
 * appending a message to the caller's errorNode through AppendErrorMessage or AppendMessage.
 * Messages are built by joining StringTable.zd text around values taken from the documents, such
 * as ids, links, titles and section names. Most checks return errorNode.ChildNodes.Count, which
 * counts every child of that node, so the number includes messages appended before the call, not
 * only the check's own. CollectRegionNodeNames relies on SplitAndPrefixComponents and
 * RemoveListItem. The two sequence checks compare against an earlier sequence read through
 * _Rule.GetSubmissionObserver(), and the three paired special-section checks share
 * SectionsAttributesMatch.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    /// <summary>
    /// Reports each file in _ValidationFrame.lstFSFiles that no active leaf points at. A first pass
    /// builds a set of path keys for the documents of leaves whose state differs from the inactive
    /// value, whose link is non-empty and whose document exists. A second pass walks the file list
    /// and reports each file whose key is not in that set, skipping the two fixed files and
    /// everything below the excluded folder. Keys from PathOptions.GetPathKey are used on both
    /// sides, so the two passes compare like with like.
    /// </summary>
    private int ReportUnreferencedFiles(XmlNode errorNode)
    {
        string indexPath = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.zd(1595419090));
        string checksumPath = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.zd(1595418686));

        Dictionary<string, string> ignoredFiles = new Dictionary<string, string>();
        // These two paths are never reported by this method; only the keys matter, and the values
        // are unused.
        ignoredFiles.Add(PathOptions.GetPathKey(indexPath), string.Empty);
        ignoredFiles.Add(PathOptions.GetPathKey(checksumPath), string.Empty);

        Dictionary<string, string> referencedFiles = new Dictionary<string, string>();
        for (int leafIndex = 0; leafIndex < _ValidationFrame.Leaves.Count; leafIndex++)
        {
            XmlNode leaf = _ValidationFrame.Leaves[leafIndex].Leaf;
            // A missing state attribute becomes an empty string and is then compared like any
            // other value.
            string state = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
            string link = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
            string linkText = link ?? string.Empty;
            // Plain string inequality is ordinal and case-sensitive, so only an exact match with
            // the inactive value makes a leaf inactive here.
            bool isActive = state != StringTable.zd(1595418969);
            if (isActive)
            {
                bool hasLink = !TextOption.IsEmpty(linkText);
                if (hasLink)
                {
                    bool docExists = _ValidationFrame.Leaves[leafIndex].Doc.exists;
                    if (docExists)
                    {
                        string docPath = _ValidationFrame.Leaves[leafIndex].Doc.FilePath;
                        string docKey = PathOptions.GetPathKey(docPath);
                        // Several leaves may share one document; the test keeps Dictionary.Add
                        // from throwing on a key that is already present.
                        bool isNew = !referencedFiles.ContainsKey(docKey);
                        if (isNew)
                        {
                            referencedFiles.Add(docKey, string.Empty);
                        }
                    }
                }
            }
        }

        string excludedFolder = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.zd(1595418954));
        string excludedKey = PathOptions.GetPathKey(excludedFolder);
        excludedKey += StringTable.zd(1595420102);
        for (int fileIndex = 0; fileIndex < _ValidationFrame.lstFSFiles.Count; fileIndex++)
        {
            string filePath = _ValidationFrame.lstFSFiles[fileIndex];
            string fileKey = PathOptions.GetPathKey(filePath);

            bool isExcluded = fileKey.StartsWith(excludedKey);
            if (!isExcluded)
            {
                // The two fixed files are tested before the reference set, so they are skipped
                // even when no leaf refers to them.
                bool isIgnored = ignoredFiles.ContainsKey(fileKey);
                if (isIgnored)
                {
                    continue;
                }

                bool isUnreferenced = !referencedFiles.ContainsKey(fileKey);
                if (isUnreferenced)
                {
                    // The message shows the path from _ValidationFrame.GetRelativePath rather than
                    // the full file path.
                    string relativePath = _ValidationFrame.GetRelativePath(filePath);
                    string message = StringTable.zd(1595461262) + relativePath + StringTable.zd(1595443591);
                    AppendErrorMessage(errorNode, message);
                }
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// A link is accepted when its folder equals the expected folder, when it is a prefix of the
    /// expected folder, or when the structure knows it. If all three fail, a second try strips a prefix from
    /// the expected folder. Leaves in the skipped module, and leaves with no link, are never
    /// checked.
    /// </summary>
    private void CheckLeafFileLocation(XmlNode errorNode, ValLeafFileMetadata leafMetadata)
    {
        bool isSkippedModule = TextOption.TextEquals(leafMetadata.Module, StringTable.zd(1595418566));
        if (isSkippedModule)
        {
            return;
        }
        XmlNode leaf = leafMetadata.Leaf;
        string link = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
        string title = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
        bool linkEmpty = TextOption.IsEmpty(link);
        if (linkEmpty)
        {
            return;
        }
        string linkText = link ?? string.Empty;
        // The expected folder is looked up by the leaf's logical parent name, so all leaves under
        // the same parent are checked against the same folder.
        string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
        string expectedFolder = _ValidationFrame.GetStructure().GetExpectedFolder(true, parentName);
        // Only the folder part of the link is compared; the file name plays no part in the test.
        string folder = PathOptions.GetFolderPath(linkText);
        bool isValid = false;
        bool sameFolder = PathOptions.PathEquals(folder, expectedFolder);
        if (sameFolder)
        {
            isValid = true;
        }
        else
        {
            // The link's folder may also lie below the expected folder.
            bool startsWithFolder = PathOptions.PathStartsWith(folder, expectedFolder);
            if (startsWithFolder)
            {
                isValid = true;
            }
            else
            {
                // Reached only when the folder neither equals nor starts with the expected folder;
                // this last test does not use the expected folder at all.
                isValid = _ValidationFrame.GetStructure().IsKnownFolder(folder);
            }
        }

        bool notValid = !isValid;
        if (notValid)
        {
            string prefix = StringTable.zd(1595461304);
            // Only the expected folder is lowercased before the search; the prefix text is
            // searched as it stands, and string.Contains compares ordinally.
            bool hasPrefix = expectedFolder.ToLower().Contains(prefix);
            if (hasPrefix)
            {
                // Replace removes every occurrence of the prefix, not only a leading one, and
                // leaves expectedFolder lowercased. When this branch ran, the message below shows
                // this changed folder rather than the one from the structure.
                expectedFolder = expectedFolder.ToLower().Replace(prefix, string.Empty);

                bool startsWithExpected = PathOptions.PathStartsWith(folder, expectedFolder);
                if (startsWithExpected)
                {
                    isValid = true;
                }
            }
        }

        bool stillInvalid = !isValid;
        if (stillInvalid)
        {
            // A null title or parent name joins as empty text, since string concatenation treats
            // null as empty.
            string message = StringTable.zd(1595461295) + linkText + StringTable.zd(1595461187) + expectedFolder + StringTable.zd(1595461246) + title + StringTable.zd(1595461147) + parentName;
            AppendErrorMessage(errorNode, message);
        }
    }

    /// <summary>
    /// For each section in _ValidationFrame.SectionList, gathers the names of attributes whose
    /// value starts or ends with one fixed text. It then appends at most one message per section,
    /// naming all of those attributes together with the section's element name and module. Sections
    /// with no such attribute produce nothing.
    /// </summary>
    public int ReportSectionsWithSpecialAttributes(XmlNode errorNode)
    {
        for (int sectionIndex = 0; sectionIndex < _ValidationFrame.SectionList.Count; sectionIndex++)
        {
            ValSectionMetadata sectionMetadata = _ValidationFrame.SectionList[sectionIndex];
            XmlNode section = sectionMetadata.Secion;
            bool found = false;
            string attributeNames = string.Empty;
            int attributeIndex = 0;
            // Each attribute is tested once with an or, so a value that both starts and ends with
            // the text still adds its name only once.
            for (attributeIndex = 0; attributeIndex < section.Attributes.Count; attributeIndex++)
            {
                string attributeName = section.Attributes[attributeIndex].Name;
                string attributeValue = section.Attributes[attributeIndex].Value;
                bool matches = attributeValue.StartsWith(StringTable.zd(1595469701)) || attributeValue.EndsWith(StringTable.zd(1595469701));
                if (matches)
                {
                    // Each matching name is preceded by the separator text, building one joined
                    // string in attribute order.
                    attributeNames += StringTable.zd(1595420148) + attributeName;
                    found = true;
                }
            }
            bool report = found;
            if (report)
            {
                attributeNames = attributeNames.TrimStart(new char[] { ',' });

                string message = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);

                message += StringTable.zd(1595461128) + section.Name + StringTable.zd(1595468253) + sectionMetadata.Module;
                AppendErrorMessage(errorNode, message);
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Finds leaf ids that occur more than once across three groups of nodes in the backbone
    /// document and reports every node carrying such an id. For each of the three attribute names,
    /// an XPath built from a fixed prefix plus the name selects one container, and a second XPath
    /// selects that container's nodes. Ids are compared after ToLower and Trim, and one shared seen
    /// set spans all three groups, so a clash between groups counts as well.
    /// </summary>
    private int CheckDuplicateLeafIds(XmlNode errorNode)
    {
        List<string> attributeNames = new List<string>();
        attributeNames.Add(StringTable.zd(1595461182));
        attributeNames.Add(StringTable.zd(1595461599));
        attributeNames.Add(StringTable.zd(1595461628));

        XmlDocument document = _ValidationFrame.Submission.docICH;
        List<XmlNode> identifiedNodes = new List<XmlNode>();

        Dictionary<string, string> duplicates = new Dictionary<string, string>();
        Dictionary<string, string> seen = new Dictionary<string, string>();

        for (int nameIndex = 0; nameIndex < attributeNames.Count; nameIndex++)
        {
            string attributeName = attributeNames[nameIndex];
            XmlNode match = XMLQuery.XSelectSingleNode(document, StringTable.zd(1595423997) + attributeName);

            bool hasMatch = match != null;
            if (hasMatch)
            {
                XmlNodeList nodes = XMLQuery.XSelectNodes(match, StringTable.zd(1595452064));
                bool hasNodes = nodes != null;
                if (hasNodes)
                {
                    // This count test is separate from the duplicate search: a container with
                    // exactly one node gets its own message naming the attribute, and its node is
                    // still scanned for an id below.
                    bool onlyOne = nodes.Count == 1;
                    if (onlyOne)
                    {
                        string message = StringTable.zd(1595461533) + attributeName;
                        AppendErrorMessage(errorNode, message);
                    }
                    for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
                    {
                        XmlNode node = nodes[nodeIndex];
                        string id = XMLQuery.GetAttribute(node, StringTable.zd(1595419074));
                        bool hasId = !TextOption.IsEmpty(id);
                        if (hasId)
                        {
                            identifiedNodes.Add(node);
                            // Example: ids "A", " a" and "b" give keys "a", "a" and "b"; the
                            // second "a" puts "a" into duplicates.
                            string idKey = id.ToLower().Trim();
                            bool isFirst = !seen.ContainsKey(idKey);
                            if (isFirst)
                            {
                                seen.Add(idKey, string.Empty);
                            }
                            else
                            {
                                // An id seen three or more times is still recorded only once in
                                // duplicates.
                                bool isNewDuplicate = !duplicates.ContainsKey(idKey);
                                if (isNewDuplicate)
                                {
                                    duplicates.Add(idKey, string.Empty);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Now find the ones with duplicates
        seen.Clear();
        // This pass reports every holder of a duplicated id, the first one included. In the
        // example above, both nodes with key "a" get a message, each showing its own id as
        // written, its title and its href.
        for (int index = 0; index < identifiedNodes.Count; index++)
        {
            XmlNode node = identifiedNodes[index];
            string id = XMLQuery.GetAttribute(node, StringTable.zd(1595419074));
            string idKey = id.ToLower().Trim();
            bool isDuplicate = duplicates.ContainsKey(idKey);

            if (isDuplicate)
            {
                string message = StringTable.zd(1595461457) + id;
                message += StringTable.zd(1595461478) + XMLQuery.GetAttribute(node, StringTable.zd(1595418605));
                message += StringTable.zd(1595461401) + XMLQuery.GetEctdLeafHref(node);
                AppendErrorMessage(errorNode, message);
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Selects one parent node in the regional document and reports each of its selected nodes
    /// whose attribute does not equal the expected text. Each message carries the value found and
    /// the node's parent element name. If the parent is missing or yields no nodes, nothing is
    /// appended.
    /// </summary>
    private int CheckRegionChildAttributes(XmlNode errorNode)
    {
        XmlDocument document = _ValidationFrame.Submission.docRegion;
        XmlNode parent = XMLQuery.XSelectSingleNode(document, StringTable.zd(1595461387));
        XmlNodeList nodes = null;
        bool hasParent = parent != null;
        if (hasParent)
        {
            nodes = XMLQuery.XSelectNodes(parent, StringTable.zd(1595452064));
        }

        bool noNodes = nodes == null || nodes.Count == 0;
        if (!noNodes)
        {
            for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
            {
                XmlNode node = nodes[nodeIndex];
                string value = XMLQuery.GetAttribute(node, StringTable.zd(1595419064));
                bool unexpected = !TextOption.TextEquals(value, StringTable.zd(1595416781));
                if (unexpected)
                {
                    string message = StringTable.zd(1595461411) + value + StringTable.zd(1595459830) + node.ParentNode.Name;
                    AppendErrorMessage(errorNode, message);
                }
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Scans the leaves outside the module that CheckLeafFileLocation skips. At the first leaf
    /// whose attribute equals a fixed text, it appends a single message through AppendMessage
    /// rather than AppendErrorMessage. The break stops the scan, so this check adds at most one
    /// message however many leaves match.
    /// </summary>
    private int CheckLeafModuleAttributes(XmlNode errorNode)
    {
        int count = 0;
        for (int leafIndex = 0; leafIndex < _ValidationFrame.Leaves.Count; leafIndex++)
        {
            string module = _ValidationFrame.Leaves[leafIndex].Module;
            bool isOtherModule = !TextOption.TextEquals(module, StringTable.zd(1595418566));
            if (isOtherModule)
            {
                string value = XMLQuery.GetAttribute(_ValidationFrame.Leaves[leafIndex].Leaf, StringTable.zd(1595419064));
                bool matches = TextOption.TextEquals(value, StringTable.zd(1595416781));
                if (matches)
                {
                    string message = StringTable.zd(1595459812);
                    AppendMessage(errorNode, message);
                    break;
                }
            }
        }
        count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Appends one error message per item, built as prefix, fixed text, the item, fixed text and
    /// suffix, in list order; an empty list appends nothing.
    /// </summary>
    private void ReportListedItems(XmlNode errorNode, List<string> items, string prefix, string suffix)
    {
        bool hasItems = items.Count > 0;
        if (hasItems)
        {
            for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
            {
                string message = prefix + StringTable.zd(1595459760) + items[itemIndex] + StringTable.zd(1595459677) + suffix;
                AppendErrorMessage(errorNode, message);
            }
        }
    }

    /// <summary>
    /// Fills the three lists with the child names whose unique, required or context lists contain
    /// value. It then drops any name that already appears as a non-leaf node with a leaf child in
    /// the regional document. The caller owns the lists, and entries are appended to them, so lists passed in
    /// non-empty keep their earlier contents. A null definition leaves the lists untouched.
    /// </summary>
    private void CollectRegionNodeNames(string value, XmlNode definitionNode, List<string> uniqueNames, List<string> requiredNames, List<string> contextNames)
    {
        bool isMissing = definitionNode == null;
        if (isMissing)
        {
            return;
        }
        for (int childIndex = 0; childIndex < definitionNode.ChildNodes.Count; childIndex++)
        {
            XmlNode child = definitionNode.ChildNodes[childIndex];
            string name = XMLQuery.GetAttribute(child, StringTable.zd(1595417269));
            string uniqueText = XMLQuery.GetAttribute(child, StringTable.zd(1595459701));
            string requiredText = XMLQuery.GetAttribute(child, StringTable.zd(1595459688));
            string contextText = XMLQuery.GetAttribute(child, StringTable.zd(1595459615));
            // All three attribute texts are split and prefixed the same way, so value must already
            // carry that prefix to match, and List.Contains compares exactly, with case.
            List<string> uniqueValues = SplitAndPrefixComponents(uniqueText);
            List<string> requiredValues = SplitAndPrefixComponents(requiredText);
            List<string> contextValues = SplitAndPrefixComponents(contextText);

            bool isUnique = uniqueValues.Contains(value);
            if (isUnique)
            {
                uniqueNames.Add(name);
            }
            bool isRequired = requiredValues.Contains(value);
            if (isRequired)
            {
                requiredNames.Add(name);
            }
            bool isContext = contextValues.Contains(value);
            if (isContext)
            {
                contextNames.Add(name);
            }
        }

        XmlDocument document = _ValidationFrame.Submission.docRegion;
        XmlNodeList regionNodes = document.SelectNodes(StringTable.zd(1595444670));
        for (int nodeIndex = 0; nodeIndex < regionNodes.Count; nodeIndex++)
        {
            XmlNode regionNode = regionNodes[nodeIndex];
            string regionName = regionNode.Name;
            bool isLeaf = TextOption.TextEquals(regionName, StringTable.zd(1595418675));
            if (isLeaf)
            {
                continue;
            }
            bool isListed = uniqueNames.Contains(regionName) || requiredNames.Contains(regionName) || contextNames.Contains(regionName);
            if (isListed)
            {
                XmlNode leafChild = XMLQuery.GetSingleChild(regionNode, StringTable.zd(1595418675));
                bool nodeFound = leafChild != null;
                if (nodeFound)
                {
                    // RemoveListItem removes only the first occurrence, so a name added twice by
                    // two definition children keeps one entry after this pass.
                    RemoveListItem(uniqueNames, regionName);
                    RemoveListItem(requiredNames, regionName);
                    RemoveListItem(contextNames, regionName);
                }
            }
        }
    }

    /// <summary>
    /// Removes at most one occurrence of item; any later copies of the same string stay in the
    /// list.
    /// </summary>
    private void RemoveListItem(List<string> items, string item)
    {
        bool contains = items.Contains(item);
        if (contains)
        {
            items.Remove(item);
        }
    }

    /// <summary>
    /// Splits text on the fixed delimiter with TextOption.ParseStringComponentsFromDelimeter and
    /// puts the same fixed prefix in front of each component, so components c1 and c2 come back as
    /// prefix+c1 and prefix+c2. Null or empty text yields a new, empty list.
    /// </summary>
    private List<string> SplitAndPrefixComponents(string text)
    {
        List<string> components = new List<string>();
        bool hasText = !TextOption.IsEmpty(text);
        if (hasText)
        {
            components = TextOption.ParseStringComponentsFromDelimeter(text, StringTable.zd(1595420148), true);
            bool hasComponents = components.Count > 0;
            if (hasComponents)
            {
                for (int index = 0; index < components.Count; index++)
                {
                    components[index] = StringTable.zd(1595459639) + components[index];
                }
            }
        }
        return components;
    }

    /// <summary>
    /// Reports value when the list held in one attribute of definitionNode, split and prefixed as
    /// in SplitAndPrefixComponents, does not contain it; the message names value and the caller's
    /// context. A null definition, an empty attribute, or a list that parses to nothing appends no
    /// message, so only a non-empty list can reject a value.
    /// </summary>
    private int CheckAttributeListContains(XmlNode errorNode, XmlNode definitionNode, string value, string context)
    {
        bool hasDefinition = definitionNode != null;
        if (hasDefinition)
        {
            string allowedText = XMLQuery.GetAttribute(definitionNode, StringTable.zd(1595429615));
            bool hasAllowed = !TextOption.IsEmpty(allowedText);
            if (hasAllowed)
            {
                List<string> allowedValues = TextOption.ParseStringComponentsFromDelimeter(allowedText, StringTable.zd(1595420148), true);
                bool hasValues = allowedValues.Count > 0;
                if (hasValues)
                {
                    for (int index = 0; index < allowedValues.Count; index++)
                    {
                        allowedValues[index] = StringTable.zd(1595459639) + allowedValues[index];
                    }
                    // List.Contains is exact and case-sensitive, so value must include the same
                    // prefix that was put on each entry.
                    bool notAllowed = !allowedValues.Contains(value);
                    if (notAllowed)
                    {
                        string message = StringTable.zd(1595459623) + value + StringTable.zd(1595460033) + context;
                        AppendErrorMessage(errorNode, message);
                    }
                }
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Reports when both this sequence and the sequence named in sequences[0] carry one fixed
    /// value. It applies only when value equals that text, compared with case, and sequences has at
    /// least one entry; only sequences[0] is used. Example: sequences[0] "3" with current sequence
    /// number "5" gives 3 &lt; 5, so the attribute stored for sequence 3 is read through the
    /// submission observer, and if it equals the same text, the message names sequence 3.
    /// </summary>
    private int CheckRegionSequenceValues(XmlNode errorNode, string value, List<string> sequences)
    {
        XmlDocument document = _ValidationFrame.Submission.docRegion;
        bool applies = TextOption.TextEqualsWithCase(value, StringTable.zd(1595460073)) && sequences.Count > 0;
        if (applies)
        {
            int sequenceNumber = 0;
            // If sequences[0] is not a number, TryParse leaves 0, which counts as earlier whenever
            // the current number is positive. int.Parse on the current number throws if that text
            // is not numeric.
            int.TryParse(sequences[0], out sequenceNumber);
            bool isEarlier = sequenceNumber < int.Parse(_Rule.sequenceInfo.sequenceNum);
            if (isEarlier)
            {
                string previousValue = _Rule.GetSubmissionObserver().ReadRegionAttribute(sequences[0]);
                bool sameValue = TextOption.TextEqualsWithCase(previousValue, StringTable.zd(1595460073));
                if (sameValue)
                {
                    string message = StringTable.zd(1595459999) + sequences[0];
                    AppendErrorMessage(errorNode, message);
                }
            }
        }

        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Reports when the value stored for the sequence in sequences[0] differs, with case, from
    /// value; the message shows both values and that sequence. As above, only the first entry is
    /// used and an unparsable entry becomes 0. An entry equal to or above the current number is not
    /// checked: for example, "5" against a current "5" causes no read and no message.
    /// </summary>
    private int CheckRegionSequenceValueMatch(XmlNode errorNode, string value, List<string> sequences)
    {
        XmlDocument document = _ValidationFrame.Submission.docRegion;
        bool hasSequences = sequences.Count > 0;
        if (hasSequences)
        {
            int sequenceNumber = 0;
            int.TryParse(sequences[0], out sequenceNumber);
            bool isEarlier = sequenceNumber < int.Parse(_Rule.sequenceInfo.sequenceNum);
            if (isEarlier)
            {
                string previousValue = _Rule.GetSubmissionObserver().ReadRegionAttribute(sequences[0]);
                bool differs = !TextOption.TextEqualsWithCase(previousValue, value);
                if (differs)
                {
                    string message = StringTable.zd(1595459850) + value + StringTable.zd(1595459876) + previousValue + StringTable.zd(1595460341) + sequences[0];
                    AppendErrorMessage(errorNode, message);
                }
            }
        }

        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Checks the leaves in the regional document against the leaf children of one selected parent.
    /// First it records those children by node reference, since XmlNode keeps reference equality,
    /// and appends one message if none is active; that also covers a missing parent or no children.
    /// Then every active leaf selected by a second XPath that is not among those children is
    /// reported by its link.
    /// </summary>
    private int CheckChildLeafReferences(XmlNode errorNode)
    {
        XmlDocument document = _ValidationFrame.Submission.docRegion;
        XmlNode parent = XMLQuery.XSelectSingleNode(document, StringTable.zd(1595460251));
        List<XmlNode> children = null;
        bool hasParent = parent != null;
        if (hasParent)
        {
            children = XMLQuery.GetMultipleChildren(parent, StringTable.zd(1595418675));
        }
        Dictionary<XmlNode, string> childSet = new Dictionary<XmlNode, string>();
        bool foundActive = false;
        bool hasChildren = children != null && children.Count > 0;
        if (hasChildren)
        {
            for (int childIndex = 0; childIndex < children.Count; childIndex++)
            {
                XmlNode child = children[childIndex];
                childSet.Add(child, string.Empty);
                string state = XMLQuery.GetAttribute(child, StringTable.zd(1595419064));
                string link = XMLQuery.GetEctdLeafHref(child);
                // The first active child sets foundActive, but later children are still added to
                // childSet, so the second pass sees all of them.
                bool isActive = !TextOption.TextEquals(state, StringTable.zd(1595418969));
                if (isActive)
                {
                    foundActive = true;
                }
            }
        }
        bool noneActive = !foundActive;
        if (noneActive)
        {
            string message = StringTable.zd(1595460236);
            AppendErrorMessage(errorNode, message);
        }

        XmlNodeList leaves = XMLQuery.XSelectNodes(document, StringTable.zd(1595423886));
        for (int leafIndex = 0; leafIndex < leaves.Count; leafIndex++)
        {
            XmlNode leaf = leaves[leafIndex];
            string state = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419064));
            string link = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
            // Inactive leaves are skipped before the membership test, so they are never reported,
            // whether or not they are children.
            bool isInactive = TextOption.TextEquals(state, StringTable.zd(1595418969));
            if (isInactive)
            {
                continue;
            }
            bool notChild = !childSet.ContainsKey(leaf);
            if (notChild)
            {
                string message = StringTable.zd(1595460162) + link;
                AppendErrorMessage(errorNode, message);
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Walks the same parent's leaf children as CheckChildLeafReferences and reports each one whose
    /// attribute does not equal the expected text, with the value found, the title and the href. A
    /// missing parent or no children appends nothing.
    /// </summary>
    private int ReportLeafAttributes(XmlNode errorNode)
    {
        XmlDocument document = _ValidationFrame.Submission.docRegion;
        XmlNode parent = XMLQuery.XSelectSingleNode(document, StringTable.zd(1595460251));
        List<XmlNode> children = null;
        bool hasParent = parent != null;
        if (hasParent)
        {
            children = XMLQuery.GetMultipleChildren(parent, StringTable.zd(1595418675));
        }

        bool hasChildren = children != null && children.Count > 0;
        if (hasChildren)
        {
            for (int childIndex = 0; childIndex < children.Count; childIndex++)
            {
                XmlNode child = children[childIndex];
                string value = XMLQuery.GetAttribute(child, StringTable.zd(1595419064));
                bool unexpected = !TextOption.TextEquals(value, StringTable.zd(1595416781));
                if (unexpected)
                {
                    string message = StringTable.zd(1595460151) + value;
                    message += StringTable.zd(1595460133) + XMLQuery.GetAttribute(child, StringTable.zd(1595418605));
                    message += StringTable.zd(1595460572) + XMLQuery.GetEctdLeafHref(child);
                    AppendErrorMessage(errorNode, message);
                }
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Checks the stored checksum file in the sequence folder, with three outcomes and at most one
    /// message. Either the file is missing, or its contents are not exactly 32 characters long, in
    /// which case the message shows the length found. Otherwise, the message appears when the text
    /// differs from GetMD5OfFile of the backbone file under TextOption.TextEquals. The whole file
    /// content is measured, so 32 characters followed by a line break give 33 or 34 and stop at the
    /// length message.
    /// </summary>
    private int CheckChecksumFile(XmlNode errorNode)
    {
        // This is the same path that ReportUnreferencedFiles leaves out of its report.
        string checksumPath = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.zd(1595418686));
        bool missing = !FileSystemOptions.VerifyFileExists(checksumPath);
        if (missing)
        {
            string message = StringTable.zd(1595460668);
            AppendErrorMessage(errorNode, message);
        }
        else
        {
            string storedChecksum = FileSystemOptions.GetFileContents(checksumPath);
            bool wrongLength = !(storedChecksum.Length == 32);
            if (wrongLength)
            {
                string message = StringTable.zd(1595460559) + storedChecksum.Length.ToString() + StringTable.zd(1595460581);
                AppendErrorMessage(errorNode, message);
            }
            else
            {
                ChecksumOptions checksumOptions = new ChecksumOptions();
                // The value is computed over the file at Submission.BackboneFilePath, not over the
                // checksum file itself.
                string actualChecksum = checksumOptions.GetMD5OfFile(_ValidationFrame.Submission.BackboneFilePath);
                bool differs = !TextOption.TextEquals(actualChecksum, storedChecksum);
                if (differs)
                {
                    string message = StringTable.zd(1595461060) + storedChecksum + StringTable.zd(1595461016) + actualChecksum + StringTable.zd(1595443591);
                    AppendErrorMessage(errorNode, message);
                }
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Appends one message per entry of _ValidationFrame.SectionWithNoLeaf, naming the section
    /// element, its parent element and its module; an empty list appends nothing. Each section must
    /// have a parent node, since ParentNode.Name is read.
    /// </summary>
    private int ReportSectionsWithNoLeaf(XmlNode errorNode)
    {
        for (int i = 0; i < _ValidationFrame.SectionWithNoLeaf.Count; i++)
        {
            XmlNode section = _ValidationFrame.SectionWithNoLeaf[i].Secion;
            string module = _ValidationFrame.SectionWithNoLeaf[i].Module;

            string message = StringTable.zd(1595460485) + section.Name + StringTable.zd(1595460538) + section.ParentNode.Name + StringTable.zd(1595460433) + module;
            AppendErrorMessage(errorNode, message);
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Fetches two groups of special sections by fixed keys and reports every section in either
    /// group whose attribute is empty by TextOption.IsEmpty. It then appends one more message if
    /// SectionsAttributesMatch returns false for the two groups together.
    /// CheckAlternateSpecialSections and CheckSecondarySpecialSections follow the same steps with
    /// other attribute names and keys; the three differ only in those strings and in the text
    /// ending the mismatch message.
    /// </summary>
    private int CheckSpecialSectionsPresence(XmlNode errorNode)
    {
        string attributeName = StringTable.zd(1595427213);
        List<ValSectionMetadata> firstSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595426711));
        List<ValSectionMetadata> secondSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595425023));

        for (int index = 0; index < firstSections.Count; index++)
        {
            XmlNode section = firstSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }
        for (int index = 0; index < secondSections.Count; index++)
        {
            XmlNode section = secondSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }

        // The match test runs even when sections were reported above, so one call can append
        // several messages.
        bool matches = SectionsAttributesMatch(firstSections, secondSections, attributeName);
        if (!matches)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460378);
            AppendErrorMessage(errorNode, message);
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Same steps as CheckSpecialSectionsPresence, with its own attribute name, group keys and
    /// mismatch text; the per-section message is built from the same pieces.
    /// </summary>
    private int CheckAlternateSpecialSections(XmlNode errorNode)
    {
        string attributeName = StringTable.zd(1595432627);
        List<ValSectionMetadata> firstSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595426777));
        List<ValSectionMetadata> secondSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595426593));

        for (int index = 0; index < firstSections.Count; index++)
        {
            XmlNode section = firstSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }
        for (int index = 0; index < secondSections.Count; index++)
        {
            XmlNode section = secondSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }

        bool matches = SectionsAttributesMatch(firstSections, secondSections, attributeName);
        if (!matches)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458753);
            AppendErrorMessage(errorNode, message);
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Same steps as CheckSpecialSectionsPresence again, with a third attribute name, two other
    /// group keys and its own mismatch text.
    /// </summary>
    private int CheckSecondarySpecialSections(XmlNode errorNode)
    {
        string attributeName = StringTable.zd(1595432462);
        List<ValSectionMetadata> firstSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595432611));
        List<ValSectionMetadata> secondSections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595432521));

        for (int index = 0; index < firstSections.Count; index++)
        {
            XmlNode section = firstSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }
        for (int index = 0; index < secondSections.Count; index++)
        {
            XmlNode section = secondSections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }

        bool matches = SectionsAttributesMatch(firstSections, secondSections, attributeName);
        if (!matches)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458736);
            AppendErrorMessage(errorNode, message);
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Checks one group for presence only: each section fetched by the fixed key whose attribute is
    /// empty gets a message, and no match test between groups follows.
    /// </summary>
    private int CheckSectionAttributesPresent(XmlNode errorNode)
    {
        string attributeName = StringTable.zd(1595432795);
        List<ValSectionMetadata> sections = _ValidationFrame.GetICHSpecialSections(StringTable.zd(1595432837));
        for (int index = 0; index < sections.Count; index++)
        {
            XmlNode section = sections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }

    /// <summary>
    /// Works like CheckSectionAttributesPresent, but the caller chooses the attribute, and the
    /// sections come from GetICHSpecialSectionsWithAttribute for that same name. The name therefore
    /// both selects the sections and is the attribute each of them must carry non-empty.
    /// </summary>
    private int CheckSectionsWithAttribute(XmlNode errorNode, string attributeName)
    {
        List<ValSectionMetadata> sections = _ValidationFrame.GetICHSpecialSectionsWithAttribute(attributeName);
        for (int index = 0; index < sections.Count; index++)
        {
            XmlNode section = sections[index].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);
            bool isEmpty = TextOption.IsEmpty(value);
            if (isEmpty)
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460469) + section.Name;
                AppendErrorMessage(errorNode, message);
            }
        }
        int count = errorNode.ChildNodes.Count;
        return count;
    }
}
