/*
 * Checks every leaf of the submission frame and writes each problem it finds into one of a set of
 * report nodes. It works in ordered passes. A first pass indexes module leaves by id. A second
 * pass checks each leaf with an href and, for sequence files, loads and inspects the referenced
 * document. Later passes report duplicate hrefs, report local leaves that no document entry
 * references, and compare file checksums against the settings checksum list. The passes share
 * several local dictionaries and lists, so the second pass must finish before the later ones run.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using System;
using System.Collections.Generic;
using System.Xml;

internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{
    /// <summary>
    /// Runs every check in one call and reports through AppendMessage on nodes resolved from the
    /// given list. The list is used only to build the lookup map. Nothing is returned; the results
    /// live in the report nodes.
    /// </summary>
    public void SortNodes(List<XmlNode> nodes)
    {
        // The map lets each FindAndMarkNode call below fetch its report node by key. Every node
        // resolved here is passed to AppendMessage somewhere later in this method.
        Dictionary<string, XmlNode> nodeMap = BuildNodeDictionary(nodes);

        // Each of these 34 lookups is done once, before any leaf is examined, so every later check
        // can append to its node directly without searching again.
        XmlNode missingVersionNode = FindAndMarkNode(nodeMap, StringTable.zd(1595448186));
        XmlNode versionTypeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595448118));
        XmlNode operationNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446514));
        XmlNode missingFileNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446434));
        XmlNode invalidXmlNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446346));
        XmlNode extensionNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446330));
        XmlNode sequenceHrefNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446318));
        XmlNode misplacedSequenceNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446722));
        XmlNode sequenceIdNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446278));
        XmlNode missingTypeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595448174));
        XmlNode typeMismatchNode = FindAndMarkNode(nodeMap, StringTable.zd(1595448066));
        XmlNode unknownTypeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595448106));
        XmlNode missingTitleNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446358));
        XmlNode titleMismatchNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446398));
        XmlNode duplicateHrefNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446290));
        XmlNode unreferencedLeafNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446494));
        XmlNode nestedSequenceNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446502));
        XmlNode noEntriesNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446426));
        XmlNode leafReferenceNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446414));
        XmlNode attributeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446774));
        XmlNode multipleAttributesNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446762));
        XmlNode entryTitleNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446686));
        XmlNode missingHrefNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446698));
        XmlNode elementOrderNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446622));
        XmlNode extraElementNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446642));
        XmlNode missingCodeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446630));
        XmlNode codePathNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446554));
        XmlNode missingReferenceNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446542));
        XmlNode referencePathNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446562));
        XmlNode missingIdNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446998));
        XmlNode checksumNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446986));
        XmlNode specialSectionNode = FindAndMarkNode(nodeMap, StringTable.zd(1595447038));
        XmlNode sectionAttributeNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446930));
        XmlNode regionNode = FindAndMarkNode(nodeMap, StringTable.zd(1595446918));

        // Only the keys of these two dictionaries are read, through ContainsKey on entry attribute
        // names in the entry loop. Their values are not used here.
        Dictionary<string, string> specialSectionKeys = GetSpecialSectionKeys();
        // A hit here marks an entry as needing the region check. That check compares the
        // referenced leaf's href with this document's id.
        Dictionary<string, string> regionElementKeys = GetRegionElementKeys();
        // Holds each duplicated href key once, at the moment its second leaf arrives. The
        // duplicate-reporting pass near the end reads it.
        List<string> duplicateHrefs = new List<string>();
        // Maps a lowercased, trimmed href to every sequence-file leaf that has a non-empty
        // version, in frame order, and is filled before any module check.
        Dictionary<string, List<ValLeafFileMetadata>> leavesByHref = new Dictionary<string, List<ValLeafFileMetadata>>();
        // Collects the leaves that passed the module and regional-parent checks in the second
        // pass. The unreferenced-leaf pass later reads only this list.
        List<ValLeafFileMetadata> localLeaves = new List<ValLeafFileMetadata>();
        // Used as a set, with the empty string as every value. Entry references from all loaded
        // documents add to it, and the final pass reads it, so the order of the passes matters.
        Dictionary<string, string> referencedIds = new Dictionary<string, string>();
        // Filled completely before the second pass starts. An entry in any document can then
        // resolve a leaf that comes later in the frame.
        Dictionary<string, ValLeafFileMetadata> leavesById = new Dictionary<string, ValLeafFileMetadata>();

        // First pass: builds only the id index and reports nothing.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leaf = GetSubmissionFrame().Leaves[i].Leaf;
            string module = GetSubmissionFrame().Leaves[i].Module;
            string id = XMLQuery.GetAttribute(leaf, StringTable.zd(1595418605));

            // A leaf counts as a module leaf when its module text equals either of two fixed
            // values. The same two-value test appears again in the second pass.
            bool isModuleLeaf = TextOption.TextEquals(module, StringTable.zd(1595431653)) || TextOption.TextEquals(module, StringTable.zd(1595431570));
            if (isModuleLeaf && TextOption.IsEmpty(id) == false && leavesById.ContainsKey(id) == false)
            {
                // Only the first module leaf with a given non-empty id is indexed; later leaves
                // sharing that id are not added.
                leavesById.Add(id, GetSubmissionFrame().Leaves[i]);
            }
        }

        // These flags are set only when a loaded document's root type exactly matches one of the
        // two known type values. They choose which checksum folders are checked at the end, and
        // when both are true an extra message is added.
        bool hasPrimaryType = false;
        bool hasSecondaryType = false;

        // Second pass. Each leaf is checked independently, and a `continue` anywhere ends the work
        // for that leaf only.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leaf = GetSubmissionFrame().Leaves[i].Leaf;
            string module = GetSubmissionFrame().Leaves[i].Module;
            string id = XMLQuery.GetAttribute(leaf, StringTable.zd(1595418605));
            string version = XMLQuery.GetAttribute(leaf, StringTable.zd(1595418391));
            string operation = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419064));
            string href = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
            // The parent name appears in every message suffix. For module leaves it also decides
            // whether the leaf is treated as regional.
            string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
            bool isRegionalParent = false;
            if (TextOption.TextEquals(module, StringTable.zd(1595431653)) || TextOption.TextEquals(module, StringTable.zd(1595431570)))
            {
                // For non-module leaves this stays false, but those leaves leave the loop at the
                // outside-module test before the flag is read.
                isRegionalParent = IsNotPlaceholderValue(parentName);
            }
            // A leaf with an empty href is skipped before any other check. It is never added to
            // the duplicate map or the local list, so it can never be reported as unreferenced.
            bool hrefEmpty = TextOption.IsEmpty(href);
            if (hrefEmpty == true) continue;

            // Only the last path entry is lowercased, so the case used in the href does not change
            // the prefix and suffix tests below.
            string fileName = PathOptions.GetLowestPathEntry(href);
            fileName = fileName.ToLower();
            // fileInfo and leafInfo are message suffixes that describe the leaf. leafInfo also
            // carries the leaf id, and the checks that talk about the leaf rather than the file
            // use it.
            string fileInfo = StringTable.zd(1595466737) + href + StringTable.zd(1595466726) + parentName + StringTable.zd(1595468253) + module;
            string leafInfo = StringTable.zd(1595466644) + id + StringTable.zd(1595466628) + href + StringTable.zd(1595466726) + parentName + StringTable.zd(1595468253) + module;
            // Any exception from here to the end of the leaf's work is caught below. The catch
            // adds one message with leafInfo to the invalid-XML node, and the loop goes on to the
            // next leaf.
            try
            {
                // True only when the file name has the sequence prefix and the version attribute
                // is not empty. It is tested later only for regional module leaves.
                bool hasVersionPrefix = fileName.StartsWith(StringTable.zd(1595431579)) && TextOption.IsEmpty(version) == false;
                // The version is lowercased before the marker search. This flag leads to a message
                // only when the file is not a sequence file.
                bool versionHasMarker = version.ToLower().Contains(StringTable.zd(1595423931));
                // A sequence file needs both the prefix and the suffix on its lowercased file
                // name. Every deeper document check depends on this flag.
                bool isSequenceFile = fileName.StartsWith(StringTable.zd(1595431579)) && fileName.EndsWith(StringTable.zd(1595419021));
                // Duplicate tracking runs before the module tests, so sequence-file leaves in any
                // module count toward duplicates as long as their version is not empty.
                if (isSequenceFile == true && TextOption.IsEmpty(version) == false)
                {
                    // Lowercasing and trimming let hrefs that differ only in case or surrounding
                    // spaces share one key.
                    string hrefKey = href.ToLower().Trim();
                    List<ValLeafFileMetadata> sameHref = null;
                    bool isNewHref = leavesByHref.ContainsKey(hrefKey) == false;
                    if (isNewHref == true)
                    {
                        sameHref = new List<ValLeafFileMetadata>();
                        leavesByHref.Add(hrefKey, sameHref);
                    }
                    else
                    {
                        sameHref = leavesByHref[hrefKey];
                        // Example: three leaves share a key. The first creates the list. The
                        // second sees Count 1 and records the key. The third sees Count 2 and does
                        // not record it again. The key is then reported once, listing three
                        // parents.
                        if (sameHref.Count == 1)
                        {
                            duplicateHrefs.Add(hrefKey);
                        }
                    }
                    sameHref.Add(GetSubmissionFrame().Leaves[i]);
                }

                // Leaves in any other module only get the misplaced-sequence check. They are then
                // dropped and never enter the local list.
                bool outsideModule = TextOption.TextEquals(module, StringTable.zd(1595431653)) == false
                    && TextOption.TextEquals(module, StringTable.zd(1595431570)) == false;
                if (outsideModule == true)
                {
                    // The same misplaced message is used here and for module leaves whose parent
                    // is a placeholder. Non-sequence leaves in these cases leave with no message.
                    if (isSequenceFile == true)
                    {
                        string message = StringTable.zd(1595466677) + leafInfo;
                        AppendMessage(misplacedSequenceNode, message);
                    }
                    continue;
                }

                // A module leaf whose parent name fails IsNotPlaceholderValue is handled like a
                // leaf outside the modules.
                if (isRegionalParent == false)
                {
                    if (isSequenceFile == true)
                    {
                        string message = StringTable.zd(1595466677) + leafInfo;
                        AppendMessage(misplacedSequenceNode, message);
                    }
                    continue;
                }

                // The leaf is added before the file-type checks. Plain document leaves therefore
                // become candidates for the unreferenced report, while sequence files are skipped
                // in that pass.
                localLeaves.Add(GetSubmissionFrame().Leaves[i]);
                // A file with the sequence prefix and a non-empty version but without the required
                // suffix is reported as a wrong extension.
                if (hasVersionPrefix == true)
                {
                    if (fileName.EndsWith(StringTable.zd(1595419021)) == false)
                    {
                        string message = StringTable.zd(1595466586) + leafInfo;
                        AppendMessage(extensionNode, message);
                    }
                }
                // A version that carries the marker but names a non-sequence file is reported
                // against the href.
                if (versionHasMarker == true)
                {
                    if (isSequenceFile == false)
                    {
                        string message = StringTable.zd(1595466617) + leafInfo;
                        AppendMessage(sequenceHrefNode, message);
                    }
                }
                // From here on only sequence files are checked: their version, their operation,
                // and the document they point to.
                if (isSequenceFile == false)
                {
                    continue;
                }

                // The previous-id attribute is passed to both context-frame checks below,
                // CheckSequenceGap and ValidateSequenceFile.
                string previousId = XMLQuery.GetAttribute(leaf, StringTable.zd(1595423956));
                // The version is checked in two tiers. An empty version is reported as missing. A
                // non-empty version must contain one of the two type values as a substring, or it
                // is reported as the wrong type.
                if (TextOption.IsEmpty(version))
                {
                    string message = StringTable.zd(1595466523) + leafInfo;
                    AppendMessage(missingVersionNode, message);
                }
                else if (version.Contains(StringTable.zd(1595431558)) == false && version.Contains(StringTable.zd(1595431564)) == false)
                {
                    string message = StringTable.zd(1595466534) + leafInfo;
                    AppendMessage(versionTypeNode, message);
                }

                // Any operation other than the two accepted values is reported, and the leaf still
                // goes on to the file checks.
                bool unknownOperation = TextOption.TextEquals(operation, StringTable.zd(1595416781)) == false
                    && TextOption.TextEquals(operation, StringTable.zd(1595431748)) == false;
                if (unknownOperation == true)
                {
                    string message = StringTable.zd(1595473145) + operation + StringTable.zd(1595473024) + leafInfo;
                    AppendMessage(operationNode, message);
                }
                // Only the second accepted operation value runs the gap check. A result of 1 means
                // success; any other result puts the returned error text in front of leafInfo.
                if (TextOption.TextEquals(operation, StringTable.zd(1595431748)))
                {
                    string operationError = null;
                    // operationError is read only when the result is not 1.
                    int operationResult = GetContextFrame().CheckSequenceGap(href, previousId, out operationError);
                    if (operationResult != 1)
                    {
                        string message = operationError + StringTable.zd(1595420121) + leafInfo;
                        AppendMessage(operationNode, message);
                    }
                }

                // The href is resolved against the sequence folder, not against the leaf's own
                // location. All later folder-relative paths build on this filePath.
                string filePath = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, href);
                bool fileExists = FileSystemOptions.VerifyFileExists(filePath);
                bool isValidXml = false;
                // The validator runs only on a file that exists. A missing file ends the leaf with
                // one message, before any validity or document check.
                if (fileExists == true)
                {
                    XMLValidator validator = new XMLValidator();
                    isValidXml = validator.ValidateXMLConfirmsToDTD(filePath);
                }
                if (fileExists == false)
                {
                    string message = StringTable.zd(1595473038) + fileInfo;
                    AppendMessage(missingFileNode, message);
                    continue;
                }
                // An invalid file adds two messages: one to the invalid-XML node with fileInfo,
                // and one to the unreferenced-leaf node built from the href alone. Then the leaf
                // ends.
                if (isValidXml == false)
                {
                    string message = StringTable.zd(1595472982) + fileInfo;
                    AppendMessage(invalidXmlNode, message);
                    message = StringTable.zd(1595472995) + href + StringTable.zd(1595472917);
                    AppendMessage(unreferencedLeafNode, message);
                    continue;
                }

                // The leaf's own title is compared, case-sensitively, with the title read from the
                // loaded document's header.
                string leafTitle = XMLQuery.GetEctdLeafTitle(leaf);
                string documentId = null;
                string documentTitle = null;
                XmlDocument document = new XmlDocument();
                // The file is loaded a second time here for reading. A load failure lands in the
                // catch and is reported as an invalid-XML message with leafInfo.
                document.Load(filePath);
                string documentType = XMLQuery.GetAttribute(document.DocumentElement, StringTable.zd(1595437837));
                List<XmlNode> entries = null;
                List<XmlNode> extras = null;
                List<XmlNode> headerAttributes = null;
                bool isPrimary = false;
                // The primary type reads its header, id, title and body from one set of child
                // names. Every other type, including an empty or unknown one, reads them from
                // another set.
                if (TextOption.TextEquals(documentType, StringTable.zd(1595431558)))
                {
                    hasPrimaryType = true;
                    isPrimary = true;
                    XmlNode header = XMLQuery.GetSingleChild(document.DocumentElement, StringTable.zd(1595427831));
                    XmlNode idNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595427821));
                    XmlNode titleNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419933));
                    // If a header, id or title lookup gives null, the InnerText access throws and
                    // the catch reports the leaf. The primary id is not trimmed, but the other
                    // branch's id is.
                    documentId = idNode.InnerText;
                    documentTitle = titleNode.InnerText;
                    XmlNode body = XMLQuery.GetSingleChild(document.DocumentElement, StringTable.zd(1595427742));
                    entries = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595417289));
                    extras = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595427721));
                    headerAttributes = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595431858));
                }
                else
                {
                    // hasSecondaryType is set only on an exact match. An unknown type still goes
                    // through this branch and is reported later.
                    if (TextOption.TextEquals(documentType, StringTable.zd(1595431564)))
                    {
                        hasSecondaryType = true;
                    }
                    XmlNode header = XMLQuery.GetSingleChild(document.DocumentElement, StringTable.zd(1595431524));
                    XmlNode idNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595443928));
                    XmlNode titleNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419933));
                    // Trimming here means an id that contains only spaces counts as empty in the
                    // missing-id check.
                    documentId = idNode.InnerText.Trim();
                    documentTitle = titleNode.InnerText;
                    XmlNode body = XMLQuery.GetSingleChild(document.DocumentElement, StringTable.zd(1595473340));
                    entries = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595417289));
                    extras = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595427721));
                    headerAttributes = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595431858));
                }

                // The empty-title, empty-id and title-mismatch checks are independent, so one
                // document can add all three messages.
                if (TextOption.IsEmpty(documentTitle))
                {
                    string message = StringTable.zd(1595473233) + fileInfo;
                    AppendMessage(missingTitleNode, message);
                }
                if (TextOption.IsEmpty(documentId))
                {
                    string message = StringTable.zd(1595473266) + fileInfo;
                    AppendMessage(missingIdNode, message);
                }
                // A missing title also differs from a non-empty leaf title, so that case adds a
                // mismatch message as well.
                if (TextOption.TextEqualsWithCase(documentTitle, leafTitle) == false)
                {
                    string message = StringTable.zd(1595473170) + documentTitle + StringTable.zd(1595473153) + leafTitle + StringTable.zd(1595473024) + fileInfo;
                    AppendMessage(titleMismatchNode, message);
                }
                // The document type is checked in three tiers: empty is missing; a value outside
                // the two known types is unknown; a known type must also appear inside the leaf's
                // version text, or a mismatch is reported.
                if (TextOption.IsEmpty(documentType))
                {
                    string message = StringTable.zd(1595473208) + fileInfo;
                    AppendMessage(missingTypeNode, message);
                }
                else if (TextOption.TextEquals(documentType, StringTable.zd(1595431558)) == false
                    && TextOption.TextEquals(documentType, StringTable.zd(1595431564)) == false)
                {
                    string message = StringTable.zd(1595473627) + documentType + StringTable.zd(1595473651) + fileInfo;
                    AppendMessage(unknownTypeNode, message);
                }
                else if (version.Contains(documentType) == false)
                {
                    // Example: the type equals the primary value but the version contains only the
                    // secondary value. The version check above passes and this mismatch fires.
                    string message = StringTable.zd(1595473636) + documentType + StringTable.zd(1595473556) + version + StringTable.zd(1595473024) + leafInfo;
                    AppendMessage(typeMismatchNode, message);
                }

                // Each header attribute is counted under the first type it equals. An unrecognised
                // type is reported, and the loop skips that attribute's value check.
                int firstCount = 0;
                int secondCount = 0;
                int thirdCount = 0;
                int fourthCount = 0;
                for (int j = 0; j < headerAttributes.Count; j++)
                {
                    XmlNode attribute = headerAttributes[j];
                    string attributeType = XMLQuery.GetAttribute(attribute, StringTable.zd(1595417269));
                    string attributeValue = attribute.InnerText;
                    if (TextOption.TextEquals(attributeType, StringTable.zd(1595473434)))
                    {
                        firstCount++;
                    }
                    else if (TextOption.TextEquals(attributeType, StringTable.zd(1595473412)))
                    {
                        secondCount++;
                    }
                    else if (TextOption.TextEquals(attributeType, StringTable.zd(1595473465)))
                    {
                        thirdCount++;
                    }
                    else if (TextOption.TextEquals(attributeType, StringTable.zd(1595473875)))
                    {
                        fourthCount++;
                    }
                    else
                    {
                        string message = StringTable.zd(1595473858) + attributeType + StringTable.zd(1595473535) + href + StringTable.zd(1595432681);
                        AppendMessage(sectionAttributeNode, message);
                        continue;
                    }

                    // AreBothNonEmpty2 is given the document type, the attribute type and the
                    // attribute's text. A false result reports the value for this href.
                    bool isValidAttribute = AreBothNonEmpty2(documentType, attributeType, attributeValue);
                    if (isValidAttribute == false)
                    {
                        string message = StringTable.zd(1595473916) + attributeValue + StringTable.zd(1595473823) + attributeType + StringTable.zd(1595473535) + href + StringTable.zd(1595432681);
                        AppendMessage(sectionAttributeNode, message);
                    }
                }

                // The parent name's prefix picks which header-attribute counts must be non-zero.
                // Only the first matching prefix applies, and a parent name with none of the four
                // prefixes has no requirement.
                string sectionInfo = StringTable.zd(1595473846) + href + StringTable.zd(1595473732) + parentName + StringTable.zd(1595473790);
                // Example: this prefix with two attributes of the first kind and none of the
                // second gives secondCount 0, so one message is appended.
                if (parentName.StartsWith(StringTable.zd(1595473689)))
                {
                    if (secondCount <= 0 || firstCount <= 0)
                    {
                        AppendMessage(sectionAttributeNode, sectionInfo + StringTable.zd(1595473672));
                    }
                }
                else if (parentName.StartsWith(StringTable.zd(1595473710)))
                {
                    if (firstCount <= 0 || secondCount <= 0 || fourthCount <= 0)
                    {
                        AppendMessage(sectionAttributeNode, sectionInfo + StringTable.zd(1595472089));
                    }
                }
                else if (parentName.StartsWith(StringTable.zd(1595472107)))
                {
                    if (firstCount <= 0)
                    {
                        AppendMessage(sectionAttributeNode, sectionInfo + StringTable.zd(1595472024));
                    }
                }
                else if (parentName.StartsWith(StringTable.zd(1595472008)))
                {
                    if (thirdCount <= 0)
                    {
                        AppendMessage(sectionAttributeNode, sectionInfo + StringTable.zd(1595472059));
                    }
                }

                // Every operation except the first accepted value is validated against the context
                // frame. A result of 1 means valid and returns the id and sequence the frame holds
                // for this href.
                if (TextOption.TextEquals(operation, StringTable.zd(1595416781)) == false)
                {
                    string otherId = null;
                    string otherSequence = null;
                    string sequenceError = null;
                    // The other two out values are read only when the result is 1. Otherwise the
                    // error text alone forms the message.
                    int sequenceResult = GetContextFrame().ValidateSequenceFile(href, previousId, out sequenceError, out otherSequence, out otherId);
                    if (sequenceResult != 1)
                    {
                        string message = sequenceError + StringTable.zd(1595420121) + leafInfo;
                        AppendMessage(sequenceIdNode, message);
                    }
                    else if (TextOption.TextEqualsWithCase(documentId, otherId) == false)
                    {
                        // The document id must equal the returned id, case-sensitively. The
                        // message names both sequences, this run's sequence number and the
                        // returned one, each with its id.
                        string message = StringTable.zd(1595471955) + GetMainFrame().sequenceInfo.sequenceNum + StringTable.zd(1595471984) + documentId + StringTable.zd(1595432681);
                        message = message + StringTable.zd(1595471997) + otherSequence + StringTable.zd(1595471984) + otherId + StringTable.zd(1595432681);
                        message = message + StringTable.zd(1595420121) + fileInfo;
                        AppendMessage(sequenceIdNode, message);
                    }
                }

                // A null or empty entry list skips all entry checks and adds a single no-entries
                // message for the file.
                if (entries != null && entries.Count > 0)
                {
                    for (int k = 0; k < entries.Count; k++)
                    {
                        XmlNode entry = entries[k];
                        string reference = null;
                        string entryHref = XMLQuery.GetEctdLeafHref(entry);
                        ValLeafFileMetadata referencedLeaf = null;
                        // In the primary type, an entry's reference comes from the trimmed text of
                        // a child element with a given attribute value. In other types the entry
                        // href is itself the reference.
                        if (isPrimary == true)
                        {
                            // This element may be absent. The reference then stays null and the
                            // entry falls through to the empty-id message below.
                            XmlNode linkElement = XMLQuery.GetSingleChildWithAttribute(entry, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595431808));
                            if (linkElement != null)
                            {
                                reference = linkElement.InnerText.Trim();
                            }
                            // The message is built from one or both parts: a part for no elements
                            // and a part for an empty href, followed by the href and the file
                            // name.
                            List<XmlNode> elements = XMLQuery.GetMultipleChildren(entry, StringTable.zd(1595417226));
                            if (elements.Count <= 0 || TextOption.IsEmpty(entryHref))
                            {
                                string message = string.Empty;
                                if (elements.Count <= 0)
                                {
                                    message = StringTable.zd(1595471881);
                                }
                                if (TextOption.IsEmpty(entryHref))
                                {
                                    message += StringTable.zd(1595471917);
                                }
                                message = message + StringTable.zd(1595472383) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                                AppendMessage(missingHrefNode, message);
                            }
                        }
                        else
                        {
                            reference = entryHref;
                        }

                        // The reference is split at its last separator. A separator at index 0, or
                        // none at all, leaves both parts null. Example: a length-10 reference with
                        // its last separator at index 6 gives a path of characters 0–5 and an id
                        // of characters 7–9.
                        int separatorIndex = reference == null ? -1 : reference.LastIndexOf(StringTable.zd(1595425152));
                        string referencedId = null;
                        string referencedPath = null;
                        if (separatorIndex > 0)
                        {
                            referencedId = reference.Substring(separatorIndex + 1);
                            referencedPath = reference.Substring(0, separatorIndex);
                        }
                        // The path part is resolved from the loaded document's folder and made
                        // canonical. It must land exactly on the submission frame's index XML
                        // path; only the message wording differs by document type.
                        if (referencedPath != null)
                        {
                            string documentFolderPath = PathOptions.GetFolderPath(filePath);
                            string combinedPath = PathOptions.Combine(documentFolderPath, referencedPath);
                            string canonicalPath = PathOptions.GetCanonicalPath(combinedPath);
                            if (PathOptions.PathEquals(canonicalPath, GetSubmissionFrame().indexXMLPath) == false)
                            {
                                string message = StringTable.zd(1595472260) + reference + StringTable.zd(1595472291) + fileName + StringTable.zd(1595432681);
                                if (isPrimary == true)
                                {
                                    message = StringTable.zd(1595472201) + reference + StringTable.zd(1595472291) + fileName + StringTable.zd(1595432681);
                                }
                                AppendMessage(leafReferenceNode, message);
                            }
                        }

                        // The id is recorded as referenced even when no leaf carries it. Such an
                        // id still counts in the unreferenced pass.
                        if (TextOption.IsEmpty(referencedId) == false)
                        {
                            if (referencedIds.ContainsKey(referencedId) == false)
                            {
                                referencedIds.Add(referencedId, string.Empty);
                            }
                            // Only the module leaves indexed in the first pass can be resolved.
                            // For an id shared by several leaves, the first one indexed is the one
                            // used.
                            if (leavesById.ContainsKey(referencedId) == false)
                            {
                                string message = StringTable.zd(1595472225) + referencedId + StringTable.zd(1595472148) + fileName + StringTable.zd(1595472178);
                                AppendMessage(leafReferenceNode, message);
                            }
                            else
                            {
                                referencedLeaf = leavesById[referencedId];
                                string referencedOperation = XMLQuery.GetAttribute(referencedLeaf.Leaf, StringTable.zd(1595419064));
                                string referencedHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
                                // A referenced leaf whose operation equals this third value is
                                // reported. The unreferenced pass exempts leaves with the same
                                // operation value.
                                if (TextOption.TextEquals(referencedOperation, StringTable.zd(1595418969)))
                                {
                                    string message = StringTable.zd(1595472601) + referencedId + StringTable.zd(1595472622) + fileName + StringTable.zd(1595432681);
                                    AppendMessage(leafReferenceNode, message);
                                }
                                // The referenced href is lowercased and trimmed so the prefix and
                                // suffix tests match the earlier sequence-file test.
                                referencedHref = referencedHref.ToLower().Trim();
                                // An entry that points at another sequence file is reported as
                                // nested. The message names the referenced file, the id and the
                                // current file.
                                if (PathOptions.GetLowestPathEntry(referencedHref).StartsWith(StringTable.zd(1595431579)) && referencedHref.EndsWith(StringTable.zd(1595419021)))
                                {
                                    string referencedFile = PathOptions.GetLowestPathEntry(referencedHref);
                                    string message = StringTable.zd(1595472563) + referencedFile + StringTable.zd(1595472551) + referencedId + StringTable.zd(1595472469) + fileName + StringTable.zd(1595432681);
                                    AppendMessage(nestedSequenceNode, message);
                                }
                            }
                        }
                        else
                        {
                            string message = StringTable.zd(1595472490) + fileName + StringTable.zd(1595432681);
                            if (isPrimary == true)
                            {
                                message = StringTable.zd(1595472417) + fileName + StringTable.zd(1595432681);
                            }
                            AppendMessage(leafReferenceNode, message);
                        }

                        // More than one attribute child and no attribute child are separate
                        // messages, so at most one of the two fires for an entry.
                        List<XmlNode> attributes = XMLQuery.GetMultipleChildren(entry, StringTable.zd(1595417203));
                        if (attributes.Count > 1)
                        {
                            string message = StringTable.zd(1595472889) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                            AppendMessage(multipleAttributesNode, message);
                        }
                        if (attributes.Count <= 0)
                        {
                            string message = StringTable.zd(1595472781) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                            AppendMessage(attributeNode, message);
                        }

                        bool hasSpecialSection = false;
                        string specialSection = null;
                        string regionElement = null;
                        bool hasRegionElement = false;
                        // When several attributes match a key set, the last one sets the name used
                        // in later messages. Every attribute still gets its own value check.
                        for (int m = 0; m < attributes.Count; m++)
                        {
                            XmlNode attribute = attributes[m];
                            string attributeName = XMLQuery.GetAttribute(attribute, StringTable.zd(1595417269));
                            string attributeValue = XMLQuery.GetAttribute(attribute, StringTable.zd(1595417178));
                            if (specialSectionKeys.ContainsKey(attributeName))
                            {
                                specialSection = attributeName;
                                hasSpecialSection = true;
                            }
                            if (regionElementKeys.ContainsKey(attributeName))
                            {
                                regionElement = attributeName;
                                hasRegionElement = true;
                            }
                            if (AreBothNonEmpty2(documentType, attributeName, attributeValue) == false)
                            {
                                string message = StringTable.zd(1595472735) + attributeName + StringTable.zd(1595472759) + attributeValue + StringTable.zd(1595472744) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                                AppendMessage(attributeNode, message);
                            }
                        }

                        // An entry with a special-section attribute must also have a child
                        // element, selected by a fixed attribute value, with non-empty text.
                        if (hasSpecialSection == true)
                        {
                            XmlNode valueElement = XMLQuery.GetSingleChildWithAttribute(entry, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595417248));
                            string value = null;
                            if (valueElement != null)
                            {
                                value = valueElement.InnerText;
                            }
                            if (TextOption.IsEmpty(value))
                            {
                                string message = StringTable.zd(1595472652) + specialSection + StringTable.zd(1595471071) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                                AppendMessage(specialSectionNode, message);
                            }
                        }

                        // The region check runs only when the entry's id resolved to a leaf
                        // earlier. Unresolved ids already got their own message.
                        if (hasRegionElement == true)
                        {
                            if (referencedLeaf != null)
                            {
                                string referencedHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
                                if (TextOption.IsEmpty(referencedHref) == false)
                                {
                                    // The expected fragment is the referenced leaf's module, a
                                    // separator, this document's id and a suffix. The href must
                                    // contain it, with case counting.
                                    string expectedPart = referencedLeaf.Module + StringTable.zd(1595471102) + documentId + StringTable.zd(1595420113);
                                    if (referencedHref.Contains(expectedPart) == false)
                                    {
                                        string message = StringTable.zd(1595471087) + referencedHref + StringTable.zd(1595471028) + referencedHref + StringTable.zd(1595470934) + entryHref + StringTable.zd(1595470961) + regionElement + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                                        AppendMessage(regionNode, message);
                                    }
                                }
                            }
                        }

                        // Any title child on an entry is reported, whatever its text.
                        XmlNode entryTitle = XMLQuery.GetSingleChild(entry, StringTable.zd(1595419933));
                        if (entryTitle != null)
                        {
                            string message = StringTable.zd(1595470948) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                            AppendMessage(entryTitleNode, message);
                        }

                        // Only the node right after the last attribute is examined. A following
                        // sibling with the element name is reported as out of order.
                        if (attributes.Count > 0)
                        {
                            XmlNode lastAttribute = attributes[attributes.Count - 1];
                            XmlNode nextSibling = lastAttribute.NextSibling;
                            bool elementAfterAttributes = nextSibling != null && TextOption.TextEquals(nextSibling.Name, StringTable.zd(1595417226));
                            if (elementAfterAttributes == true)
                            {
                                string message = StringTable.zd(1595470900) + entryHref + StringTable.zd(1595472275) + fileName + StringTable.zd(1595432681);
                                AppendMessage(elementOrderNode, message);
                            }
                        }
                    }
                }
                else
                {
                    // This branch is reached when the entry list is null or empty.
                    string message = StringTable.zd(1595472563) + fileName + StringTable.zd(1595471337);
                    AppendMessage(noEntriesNode, message);
                }

                // Any extra body children of the second name are reported once per file, not once
                // per child.
                if (extras.Count > 0)
                {
                    string message = StringTable.zd(1595471275) + fileName + StringTable.zd(1595432681);
                    AppendMessage(extraElementNode, message);
                }

                // The code and reference values are resolved from the loaded document's folder.
                // Each must land under its own fixed folder inside the sequence folder.
                string code = ExtractCodeFromXml(document);
                string documentReference = ExtractReferenceFromXml(document);
                string documentFolder = PathOptions.GetFolderPath(filePath);
                if (TextOption.IsEmpty(code))
                {
                    string message = StringTable.zd(1595471231) + href + StringTable.zd(1595432681);
                    AppendMessage(missingCodeNode, message);
                }
                else
                {
                    // Containment is a plain StartsWith test on the canonical path string against
                    // the combined root.
                    string codeRoot = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595471133));
                    string codeCombined = PathOptions.Combine(documentFolder, code);
                    string codePath = PathOptions.GetCanonicalPath(codeCombined);
                    bool insideCodeRoot = codePath.StartsWith(codeRoot);
                    if (insideCodeRoot == false)
                    {
                        string message = StringTable.zd(1595471116) + href + StringTable.zd(1595471566) + code + StringTable.zd(1595432681);
                        AppendMessage(codePathNode, message);
                    }
                }

                if (TextOption.IsEmpty(documentReference))
                {
                    string message = StringTable.zd(1595471590) + href + StringTable.zd(1595432681);
                    AppendMessage(missingReferenceNode, message);
                }
                else
                {
                    // The reference gets the same containment test against its own root. If it
                    // passes, the file must also exist on disk.
                    string referenceRoot = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
                    string referenceCombined = PathOptions.Combine(documentFolder, documentReference);
                    string referencePath = PathOptions.GetCanonicalPath(referenceCombined);
                    bool insideReferenceRoot = referencePath.StartsWith(referenceRoot);
                    if (insideReferenceRoot == false)
                    {
                        string message = StringTable.zd(1595471548) + href + StringTable.zd(1595471463) + documentReference + StringTable.zd(1595432681);
                        AppendMessage(referencePathNode, message);
                    }
                    else if (FileSystemOptions.VerifyFileExists(referencePath) == false)
                    {
                        // This message is reached only when the path is inside the root but no
                        // file exists there.
                        string message = StringTable.zd(1595471366) + documentReference + StringTable.zd(1595471413) + href + StringTable.zd(1595432681);
                        AppendMessage(referencePathNode, message);
                    }
                }
            }
            catch (Exception)
            {
                // The catch message uses leafInfo, so it names the leaf id, the href, the parent
                // and the module.
                string message = StringTable.zd(1595471812) + leafInfo;
                AppendMessage(invalidXmlNode, message);
            }
        }

        // Each duplicated key is reported once. The parents of all its leaves are joined with a
        // separator in frame order.
        for (int i = 0; i < duplicateHrefs.Count; i++)
        {
            string duplicateHref = duplicateHrefs[i];
            // Every recorded key was added to this map before it was recorded, so this lookup
            // always finds it.
            List<ValLeafFileMetadata> duplicates = leavesByHref[duplicateHref];
            string parents = string.Empty;
            string duplicateFile = PathOptions.GetLowestPathEntry(duplicateHref);
            for (int j = 0; j < duplicates.Count; j++)
            {
                ValLeafFileMetadata duplicate = duplicates[j];
                string parent = XMLQuery.GetEctdLogicalParentName(duplicate.Leaf);
                if (j == 0)
                {
                    parents = parent;
                }
                else
                {
                    parents = parents + StringTable.zd(1595420121) + parent;
                }
            }
            string message = StringTable.zd(1595471768) + duplicateFile + StringTable.zd(1595471752) + parents;
            AppendMessage(duplicateHrefNode, message);
        }

        // Unreferenced pass. It depends on referencedIds holding every id gathered while entries
        // were read in the second pass.
        for (int i = 0; i < localLeaves.Count; i++)
        {
            ValLeafFileMetadata localLeaf = localLeaves[i];
            XmlNode leaf = localLeaf.Leaf;

            string id = XMLQuery.GetAttribute(leaf, StringTable.zd(1595418605));
            string operation = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419064));
            string href = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
            string parentName = XMLQuery.GetEctdLogicalParentName(leaf);

            string leafFile = string.Empty;
            // An empty href leaves the file name empty, so the leaf is not treated as a sequence
            // file and stays eligible for the report.
            if (TextOption.IsEmpty(href) == false)
            {
                leafFile = PathOptions.GetLowestPathEntry(href);
                leafFile = leafFile.ToLower();
            }
            // Sequence files are exempt, since they are the documents doing the referencing.
            bool isSequenceFile = leafFile.StartsWith(StringTable.zd(1595431579)) && leafFile.EndsWith(StringTable.zd(1595419021));
            if (isSequenceFile == true)
            {
                continue;
            }

            // Leaves with this operation value are never reported as unreferenced.
            if (TextOption.TextEquals(operation, StringTable.zd(1595418969)))
            {
                continue;
            }
            // The lookup is by exact key. An id referenced with different case still counts as
            // unreferenced.
            if (referencedIds.ContainsKey(id) == false)
            {
                string info = StringTable.zd(1595466644) + id + StringTable.zd(1595466628) + href + StringTable.zd(1595466726) + parentName + StringTable.zd(1595468253) + localLeaf.Module;
                string message = StringTable.zd(1595471701) + info;
                AppendMessage(unreferencedLeafNode, message);
            }
        }

        // When both document types were seen during the run, one fixed message is added to the
        // checksum node before the checksum comparisons.
        if (hasSecondaryType & hasPrimaryType)
        {
            string message = StringTable.zd(1595471719);
            AppendMessage(checksumNode, message);
        }

        // The checksum list comes from the settings frame. One module node is chosen by a fixed
        // attribute value, and its child folders hold the expected checksums per type.
        XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
        XmlNode checksumModule = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement,
            StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
        ChecksumOptions checksumOptions = new ChecksumOptions();

        // Each folder child with a non-empty expected checksum and an existing file has its MD5
        // compared with the expected text. Missing files and blank expectations are skipped
        // without a message.
        if (hasPrimaryType == true)
        {
            XmlNode folder = XMLQuery.GetSingleChildWithAttribute(checksumModule, StringTable.zd(1595418391),
                StringTable.zd(1595417269), StringTable.zd(1595431558));

            for (int i = 0; i < folder.ChildNodes.Count; i++)
            {
                XmlNode entry = folder.ChildNodes[i];
                string entryName = XMLQuery.GetAttribute(entry, StringTable.zd(1595417269));
                string folderName = XMLQuery.GetAttribute(entry, StringTable.zd(1595414385));
                string expectedChecksum = XMLQuery.GetAttribute(entry, StringTable.zd(1595419074));

                // A blank expected checksum means the entry is never compared.
                if (TextOption.IsEmpty(expectedChecksum))
                {
                    continue;
                }
                string fullPath = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, folderName, entryName);
                string relativePath = PathOptions.Combine(folderName, entryName);

                if (FileSystemOptions.VerifyFileExists(fullPath) == false)
                {
                    continue;
                }

                // The file's MD5 is compared with the expected checksum through TextEquals, and a
                // mismatch adds a message with the relative path, the actual value and the
                // expected value.
                string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
                bool checksumDiffers = TextOption.TextEquals(expectedChecksum, actualChecksum) == false;
                if (checksumDiffers == true)
                {
                    string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum
                        + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
                    AppendMessage(checksumNode, message);
                }
            }
        }

        // The secondary folder is compared the same way, except for one special file name. Its
        // mismatches are held back and judged together after the loop.
        if (hasSecondaryType == true)
        {
            int specialFileCount = 0;
            int specialFileMatches = 0;
            XmlNode folder = XMLQuery.GetSingleChildWithAttribute(checksumModule, StringTable.zd(1595418391),
                StringTable.zd(1595417269), StringTable.zd(1595431564));
            // Keeps the last special entry found on disk. The deferred report below uses it.
            XmlNode specialEntry = null;

            for (int i = 0; i < folder.ChildNodes.Count; i++)
            {
                XmlNode entry = folder.ChildNodes[i];
                string entryName = XMLQuery.GetAttribute(entry, StringTable.zd(1595417269));
                string folderName = XMLQuery.GetAttribute(entry, StringTable.zd(1595414385));
                string expectedChecksum = XMLQuery.GetAttribute(entry, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(expectedChecksum))
                {
                    continue;
                }
                string fullPath = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, folderName, entryName);
                string relativePath = PathOptions.Combine(folderName, entryName);
                // Entries with this exact name count as special.
                bool isSpecialFile = TextOption.TextEquals(entryName, StringTable.zd(1595469984));

                // The existence check comes before the special count, so special entries with no
                // file on disk are neither counted nor reported.
                if (FileSystemOptions.VerifyFileExists(fullPath) == false)
                {
                    continue;
                }

                if (isSpecialFile == true)
                {
                    specialEntry = entry;
                    specialFileCount++;
                }
                string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
                bool checksumDiffers = TextOption.TextEquals(expectedChecksum, actualChecksum) == false;
                // A special entry that matches raises the match count. Mismatches of non-special
                // entries are reported immediately.
                if (checksumDiffers == true)
                {
                    if (isSpecialFile == false)
                    {
                        string message = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum
                            + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
                        AppendMessage(checksumNode, message);
                    }
                }
                else if (isSpecialFile == true)
                {
                    specialFileMatches++;
                }
            }

            // A message is added only when at least one special file existed and none matched.
            // Example: two special entries both mismatch, giving count 2 and matches 0, so one
            // message is added for the later entry.
            if (specialFileCount > 0 && specialFileMatches <= 0)
            {
                XmlNode lastSpecialEntry = specialEntry;
                string specialName = XMLQuery.GetAttribute(lastSpecialEntry, StringTable.zd(1595417269));
                string specialFolder = XMLQuery.GetAttribute(lastSpecialEntry, StringTable.zd(1595414385));
                string specialExpected = XMLQuery.GetAttribute(lastSpecialEntry, StringTable.zd(1595419074));
                string specialPath = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, specialFolder, specialName);
                string specialRelativePath = PathOptions.Combine(specialFolder, specialName);
                // The MD5 is computed again for the kept entry so the message can show its actual
                // value.
                string specialActual = checksumOptions.GetMD5OfFile(specialPath);
                string specialMessage = StringTable.zd(1595470064) + specialRelativePath + StringTable.zd(1595471984) + specialActual
                    + StringTable.zd(1595469970) + specialExpected + StringTable.zd(1595432681);
                AppendMessage(checksumNode, specialMessage);
            }
        }
    }
}
