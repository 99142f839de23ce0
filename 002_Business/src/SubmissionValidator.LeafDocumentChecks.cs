/*
 * Validates the tagging-file leaves of a submission backbone and reports each failed rule by
 * calling AppendRuleNode with a message, a severity and usually the leaf ID. SortNodes first reads
 * envelope values into the submission frame and indexes the leaves of the two application modules
 * by ID. It then checks each leaf against its tagging XML file on disk and fills shared
 * collections. Three summary passes use those collections: multiply referenced files, unreferenced
 * leaves, and checksums of reference files named in the settings checksum list. The summary passes
 * depend on the leaf loop running first, because the loop is what fills the collections and flags
 * they read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
    /// <summary>
    /// Runs every check in one pass. The list argument is used only to build the key lookup that
    /// supplies the target rule node for each check. Nothing is returned; all results go out
    /// through AppendRuleNode.
    /// </summary>
    public void SortNodes(List<XmlNode> sumesList)
    {
        // The lookup maps string keys to the supplied rule nodes, so each check below can fetch
        // the node that it reports against.
        Dictionary<string, XmlNode> elementDictionary = BuildNodeLookup(sumesList);

        // The submission's docRegion is the document queried for the envelope values read below.
        XmlDocument localDoc = GetSubmissionFrame().Submission.docRegion;

        // Every rule node is resolved once, before any leaf is processed. Each check later reports
        // only through the variable that it gets here.
        XmlNode missingVersionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595448186));
        XmlNode invalidVersionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595448118));
        XmlNode invalidOperationNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446514));
        XmlNode missingFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446434));
        XmlNode invalidXmlNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446346));
        XmlNode misplacedFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446330));
        XmlNode wrongFolderNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446318));
        XmlNode unexpectedTaggingFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446722));
        XmlNode modifiedFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446278));
        XmlNode missingRootVersionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595448174));
        XmlNode versionMismatchNode = FindNodeByKey(elementDictionary, StringTable.zd(1595448066));
        XmlNode unsupportedVersionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595448106));
        XmlNode missingTitleNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446358));
        XmlNode titleMismatchNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446398));
        XmlNode multipleReferenceNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446290));
        XmlNode unreferencedFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446494));
        XmlNode nestedTaggingFileNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446502));
        XmlNode missingDocumentsNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446426));
        XmlNode invalidLinkNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446414));
        XmlNode missingFileTagNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446774));
        XmlNode multipleFileTagNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446762));
        XmlNode documentTitleErrorNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446686));
        XmlNode missingDocumentHrefNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446698));
        XmlNode fileTagOrderNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446622));
        XmlNode propertyErrorNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446642));
        XmlNode missingDtdNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446630));
        XmlNode invalidDtdNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446554));
        XmlNode missingStylesheetNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446542));
        XmlNode invalidStylesheetNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446562));
        XmlNode missingIdentifierNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446998));
        XmlNode checksumMismatchNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446986));
        XmlNode missingRequiredAttributeNode = FindNodeByKey(elementDictionary, StringTable.zd(1595447038));
        XmlNode categoryErrorNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446930));
        XmlNode inconsistentReferenceNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446918));
        XmlNode exceptionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446958));
        XmlNode leafTypeNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446902));
        XmlNode fileVersionNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446890));
        XmlNode missingReportNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446814));
        XmlNode duplicateReferenceNode = FindNodeByKey(elementDictionary, StringTable.zd(1595446834));

        // Both dictionaries are used purely as name sets. Only ContainsKey is called on them, when
        // a document's file tags are scanned.
        Dictionary<string, string> requiredAttributes = BuildRequiredAttributeSet();
        Dictionary<string, string> knownCodes = BuildKnownCodeSet();
        // Receives each shared href key exactly once, when a second leaf with that key arrives.
        // For example, three leaves with the same href leave the key here once, and the matching
        // dictionary entry holds all three leaves.
        List<string> multiRefPDFFileNames = new List<string>();
        // Groups versioned tagging-file leaves by their lowercased, trimmed href. It feeds the
        // multiple-reference warning after the leaf loop.
        Dictionary<string, List<ValLeafFileMetadata>> unreferencedPDFDictionary = new Dictionary<string, List<ValLeafFileMetadata>>();
        // Holds every leaf that passes the module and parent checks. After the loop, each of these
        // that is not a tagging file and has no ID in referencedLeafIds is reported as
        // unreferenced.
        List<ValLeafFileMetadata> unreferencedFilesList = new List<ValLeafFileMetadata>();
        // Used as a set of leaf IDs that documents in the tagging files link to. IDs are recorded
        // even when no indexed leaf has them.
        Dictionary<string, string> referencedLeafIds = new Dictionary<string, string>();
        // Filled by the first pass below and read when resolving document links. Only leaves from
        // the two application modules can be link targets.
        Dictionary<string, ValLeafFileMetadata> appFileDictionary = new Dictionary<string, ValLeafFileMetadata>();

        // The prefix of the submission's RegVersion selects how envelope values are read. In the
        // true case only the application type is set.
        bool isRemovingInvestigationalNumber = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595452192));

        if (!isRemovingInvestigationalNumber)
        {
            // The regional nodes are searched in document order. Only the first one whose flag
            // attribute parses as true is used, because of the break below.
            XmlNodeList regionalNodes = localDoc.SelectNodes(StringTable.zd(1595428006));

            for (int i = 0; i < regionalNodes.Count; i++)
            {
                XmlNode curElement = regionalNodes[i];
                string isNewElement = XMLQuery.GetAttribute(curElement, StringTable.zd(1595427914));
                // The attribute text is turned into a bool by TextOption. A node whose flag is
                // false contributes nothing.
                bool isNewElementBool = TextOption.GetBoolFromString(isNewElement);

                if (isNewElementBool)
                {
                    // Two single-child steps lead to the element holding the application number.
                    // If either step finds nothing, envelopeAppNumber keeps its previous value.
                    curElement = XMLQuery.GetSingleChild(curElement, StringTable.zd(1595443523));
                    curElement = XMLQuery.GetSingleChild(curElement, StringTable.zd(1595427622));

                    if (curElement != null)
                    {
                        GetSubmissionFrame().envelopeAppNumber = curElement.InnerText;
                    }

                    // The application type comes from an attribute of the same element reached by
                    // the two-step descent.
                    GetSubmissionFrame().envelopeApplicationType = XMLQuery.GetAttribute(curElement, StringTable.zd(1595437625));

                    // Resets to the regional node so a different two-step path can be walked for
                    // the submission type.
                    curElement = regionalNodes[i];
                    curElement = XMLQuery.GetSingleChild(curElement, StringTable.zd(1595443581));
                    curElement = XMLQuery.GetSingleChild(curElement, StringTable.zd(1595443486));
                    GetSubmissionFrame().envelopeSubmissionType = XMLQuery.GetAttribute(curElement, StringTable.zd(1595428246));

                    break;
                }
            }
        }
        else
        {
            // In this branch the envelope element is a direct child of the document root. Only
            // envelopeApplicationType is updated; the app number and submission type are left as
            // they were.
            XmlNode curElement = XMLQuery.GetSingleChild(localDoc.DocumentElement, StringTable.zd(1595433251));

            curElement = XMLQuery.GetSingleChild(curElement, StringTable.zd(1595443523));

            GetSubmissionFrame().envelopeApplicationType = XMLQuery.GetAttribute(curElement, StringTable.zd(1595437625));
        }

        // This first pass indexes the leaves of the two application modules by ID, so later
        // document links can be resolved. A leaf without an ID is not indexed, and for a repeated
        // ID the first leaf with that ID is kept.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            // get from validators leaves
            XmlNode curLeaf = GetSubmissionFrame().Leaves[i].Leaf;
            string curModule = GetSubmissionFrame().Leaves[i].Module;
            string curLeafID = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595418605));

            // Three conditions must all hold: the module is one of the two application modules,
            // the ID is non-empty, and the ID is not yet indexed. The same module pair gates the
            // per-leaf checks below.
            if ((TextOption.TextEquals(curModule, StringTable.zd(1595431653)) || TextOption.TextEquals(curModule, StringTable.zd(1595431570))) && !TextOption.IsEmpty(curLeafID) && !appFileDictionary.ContainsKey(curLeafID))
            {
                appFileDictionary.Add(curLeafID, GetSubmissionFrame().Leaves[i]);
            }
        }

        // These flags accumulate across all leaves. Each one enables its section of the checksum
        // pass at the end, and both together trigger the mixed-version warning.
        bool hasPrimaryVersionFile = false;
        bool hasAlternateVersionFile = false;

        //
        // Leaf element validations
        //
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            // get from validators leaves
            XmlNode curLeaf = GetSubmissionFrame().Leaves[i].Leaf;
            string curModule = GetSubmissionFrame().Leaves[i].Module;
            string currNodeID = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595418605));
            string currNodeVersion = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595418391));
            string currNodeOperation = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595419064));
            string currNodeHREF = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595419048));
            // The logical parent name is used for the real-parent test, for the category and
            // report prefix rules, and inside every location message.
            string nodeLogicalParent = XMLQuery.GetEctdLogicalParentName(curLeaf);
            // Stays false for leaves outside the two application modules. Those leaves leave the
            // loop at the module check anyway, before this flag is read.
            bool isRealParent = false;

            if (TextOption.TextEquals(curModule, StringTable.zd(1595431653)) || TextOption.TextEquals(curModule, StringTable.zd(1595431570)))
            {
                isRealParent = IsRealValue(nodeLogicalParent);
            }

            // A leaf with no href is skipped completely. It is not grouped for multiple references
            // and not queued for the unreferenced check, so it can never be reported as
            // unreferenced.
            if (TextOption.IsEmpty(currNodeHREF))
            {
                continue;
            }

            string lowestPathEntry = PathOptions.GetLowestPathEntry(currNodeHREF);
            // The last path entry is lowercased once here. It is then reused for the prefix and
            // suffix tests and in many messages.
            lowestPathEntry = lowestPathEntry.ToLower();

            // These are two location suffixes for messages. precededPath also carries the leaf ID,
            // while appendedPath starts at the href.
            string appendedPath = StringTable.zd(1595466737) + currNodeHREF + StringTable.zd(1595478223) + nodeLogicalParent + StringTable.zd(1595485811) + curModule;
            string precededPath = StringTable.zd(1595466644) + currNodeID + StringTable.zd(1595466628) + currNodeHREF + StringTable.zd(1595478223) + nodeLogicalParent + StringTable.zd(1595485811) + curModule;

            // These flags are reset for each leaf. The report checks after the document loop read
            // them.
            bool fileVersionMatched = false,
                    reportsRequired = false,
                    hasReportTypeA = false,
                    hasReportTypeB = false,
                    hasReportTypeC = false;

            // Every per-leaf check runs inside this try. Any exception, such as from loading
            // malformed XML, ends the checks for this leaf only. It is reported by the catch
            // block, and the loop then moves on to the next leaf.
            try
            {
                // There are three related tests. "In folder" needs the prefix plus a version.
                // "Tagging file" needs both the prefix and the suffix. "Checking" needs a tagging
                // file plus a version. For example, an entry with the prefix but another suffix is
                // in the folder without being a tagging file, and is reported as misplaced further
                // down.
                bool isLeafInTaggingFolder = lowestPathEntry.StartsWith(StringTable.zd(1595431579)) && !TextOption.IsEmpty(currNodeVersion);
                bool isTaggingVersion = currNodeVersion.ToLower().Contains(StringTable.zd(1595423931));
                bool isTaggingFile = lowestPathEntry.StartsWith(StringTable.zd(1595431579)) && lowestPathEntry.EndsWith(StringTable.zd(1595419021));
                bool isCheckingLeaf = isTaggingFile && !TextOption.IsEmpty(currNodeVersion);

                if (isCheckingLeaf)
                {
                    // Hrefs that differ only in case or in surrounding spaces fall under one key,
                    // so they count as the same file.
                    string curKey = currNodeHREF.ToLower().Trim();

                    List<ValLeafFileMetadata> currLeafList = null;

                    if (!unreferencedPDFDictionary.ContainsKey(curKey))
                    {
                        currLeafList = new List<ValLeafFileMetadata>();
                        unreferencedPDFDictionary.Add(curKey, currLeafList);
                    }
                    else
                    {
                        currLeafList = unreferencedPDFDictionary[curKey];
                        // A count of one before the add means this is the second reference to the
                        // key. This is how the key reaches multiRefPDFFileNames exactly once.
                        if (currLeafList.Count == 1)
                        {
                            multiRefPDFFileNames.Add(curKey);
                        }
                    }

                    // The leaf is grouped before the module and parent checks. A tagging file that
                    // is skipped by those checks still counts toward the multiple-reference
                    // warning.
                    currLeafList.Add(GetSubmissionFrame().Leaves[i]);
                }

                // For leaves outside the two application modules, a tagging file is reported as
                // unexpected and any other file is skipped without a message. Neither kind reaches
                // the unreferenced list.
                if (!TextOption.TextEquals(curModule, StringTable.zd(1595431653)) && !TextOption.TextEquals(curModule, StringTable.zd(1595431570)))
                {
                    if (isTaggingFile)
                    {
                        string wrongModuleMessage = StringTable.zd(1595478242) + precededPath;
                        AppendRuleNode(unexpectedTaggingFileNode, wrongModuleMessage, MessageSeverity.Error, currNodeID);
                    }

                    continue;
                }

                // The same handling applies when the logical parent fails IsRealValue: tagging
                // files are reported, and everything else is skipped quietly.
                if (!isRealParent)
                {
                    if (isTaggingFile)
                    {
                        string wrongParentMessage = StringTable.zd(1595478242) + precededPath;
                        AppendRuleNode(unexpectedTaggingFileNode, wrongParentMessage, MessageSeverity.Error, currNodeID);
                    }

                    continue;
                }

                // Tagging files are queued here too. The unreferenced pass after the loop drops
                // them again by the same prefix and suffix test.
                unreferencedFilesList.Add(GetSubmissionFrame().Leaves[i]);

                if (isLeafInTaggingFolder)
                {
                    // A file that sits under the tagging prefix and has a version, but lacks the
                    // tagging suffix, is reported as misplaced.
                    if (!lowestPathEntry.EndsWith(StringTable.zd(1595419021)))
                    {
                        string misplacedMessage = StringTable.zd(1595466586) + precededPath;
                        AppendRuleNode(misplacedFileNode, misplacedMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                // The test uses the lowercased version, so the version marker matches in any case.
                // A leaf whose version names the marker but whose file is not a tagging file is
                // reported as being in the wrong folder.
                if (isTaggingVersion)
                {
                    if (!isTaggingFile)
                    {
                        string wrongFolderMessage = StringTable.zd(1595466617) + precededPath;
                        AppendRuleNode(wrongFolderNode, wrongFolderMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                // Everything below applies only to tagging files.
                if (!isTaggingFile)
                {
                    continue;
                }

                // The link target attribute is passed to both link-resolver calls.
                string linkTarget = XMLQuery.GetAttribute(curLeaf, StringTable.zd(1595423956));

                // A missing version and an unrecognised one are exclusive reports. A non-empty
                // version must contain one of the two version strings that are later compared with
                // the root attribute.
                if (TextOption.IsEmpty(currNodeVersion))
                {
                    string missingVersionMessage = StringTable.zd(1595466523) + precededPath;
                    AppendRuleNode(missingVersionNode, missingVersionMessage, MessageSeverity.Error, currNodeID);
                }
                else if (!currNodeVersion.Contains(StringTable.zd(1595431558)) && !currNodeVersion.Contains(StringTable.zd(1595431564)))
                {
                    string invalidVersionMessage = StringTable.zd(1595466534) + precededPath;
                    AppendRuleNode(invalidVersionNode, invalidVersionMessage, MessageSeverity.Error, currNodeID);
                }

                // The operation must equal one of two values. Only the second value also triggers
                // the sequence-gap check below.
                if (!TextOption.TextEquals(currNodeOperation, StringTable.zd(1595416781)) && !TextOption.TextEquals(currNodeOperation, StringTable.zd(1595431748)))
                {
                    string operationMessage = StringTable.zd(1595473145) + currNodeOperation + StringTable.zd(1595473024) + precededPath;
                    AppendRuleNode(invalidOperationNode, operationMessage, MessageSeverity.Error, currNodeID);
                }

                if (TextOption.TextEquals(currNodeOperation, StringTable.zd(1595431748)))
                {
                    string linkError = null;
                    // CheckSequenceGap returns an int, and only a result of 1 counts as success.
                    // Any other result is reported with the resolver's error text placed in front
                    // of the location.
                    int linkResult = GetLinkResolver().CheckSequenceGap(currNodeHREF, linkTarget, out linkError);
                    if (linkResult != 1)
                    {
                        string linkMessage = linkError + StringTable.zd(1595420121) + precededPath;
                        AppendRuleNode(invalidOperationNode, linkMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                // The tagging file path is the href resolved against the current sequence folder.
                string taggingFilePath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, currNodeHREF);
                bool taggingFileExists = FileSystemOptions.VerifyFileExists(taggingFilePath);
                bool isDtdValid = false;

                // DTD validation runs only when the file exists. For a missing file, isDtdValid
                // stays false, but the continue below stops the leaf before that is reported.
                if (taggingFileExists)
                {
                    XMLValidator xmlValidator = new XMLValidator();
                    isDtdValid = xmlValidator.ValidateXMLConfirmsToDTD(taggingFilePath);
                }

                if (!taggingFileExists)
                {
                    string missingFileMessage = StringTable.zd(1595473038) + appendedPath;
                    AppendRuleNode(missingFileNode, missingFileMessage, MessageSeverity.Error, currNodeID);
                    continue;
                }

                // A DTD failure is reported twice, under the invalid-XML node and the
                // unreferenced-file node. Checking then continues. If the load below throws, the
                // catch block adds one more invalid-XML report.
                if (!isDtdValid)
                {
                    string dtdValidationMessage = StringTable.zd(1595472982) + appendedPath;
                    AppendRuleNode(invalidXmlNode, dtdValidationMessage, MessageSeverity.Error, currNodeID);
                    dtdValidationMessage = StringTable.zd(1595472995) + currNodeHREF + StringTable.zd(1595472917);
                    AppendRuleNode(unreferencedFileNode, dtdValidationMessage, MessageSeverity.Error, currNodeID);
                }

                string leafTitle = XMLQuery.GetEctdLeafTitle(curLeaf);
                string taggingId = null;
                string taggingTitle = null;
                XmlDocument taggingDoc = new XmlDocument();
                // XmlDocument.Load throws on malformed XML, which sends this leaf to the catch
                // block.
                taggingDoc.Load(taggingFilePath);
                // The root version attribute decides which identifier and documents layout is read
                // next.
                string taggingVersion = XMLQuery.GetAttribute(taggingDoc.DocumentElement, StringTable.zd(1595437837));
                List<XmlNode> documentNodes = null;
                List<XmlNode> propertyNodes = null;
                List<XmlNode> categoryNodes = null;
                bool isPrimaryVersion = false;

                // This is the primary layout. It sets the global flag, reads the ID and title from
                // the identifier element, and reads documents and properties from the documents
                // element.
                if (TextOption.TextEquals(taggingVersion, StringTable.zd(1595431558)))
                {
                    hasPrimaryVersionFile = true;
                    isPrimaryVersion = true;
                    XmlNode primaryIdentifierNode = XMLQuery.GetSingleChild(taggingDoc.DocumentElement, StringTable.zd(1595427831));
                    XmlNode primaryIdNode = XMLQuery.GetSingleChild(primaryIdentifierNode, StringTable.zd(1595427821));
                    XmlNode primaryTitleNode = XMLQuery.GetSingleChild(primaryIdentifierNode, StringTable.zd(1595419933));
                    taggingId = primaryIdNode.InnerText;
                    taggingTitle = primaryTitleNode.InnerText;
                    XmlNode primaryDocumentsNode = XMLQuery.GetSingleChild(taggingDoc.DocumentElement, StringTable.zd(1595427742));
                    documentNodes = XMLQuery.GetMultipleChildren(primaryDocumentsNode, StringTable.zd(1595417289));
                    propertyNodes = XMLQuery.GetMultipleChildren(primaryDocumentsNode, StringTable.zd(1595427721));
                    categoryNodes = XMLQuery.GetMultipleChildren(primaryIdentifierNode, StringTable.zd(1595431858));
                }
                else
                {
                    // This branch handles the alternate version and also any other value,
                    // including an empty one. Only an exact alternate match sets the global flag.
                    // Other values are still parsed with this layout and then reported as
                    // unsupported below.
                    if (TextOption.TextEquals(taggingVersion, StringTable.zd(1595431564)))
                    {
                        hasAlternateVersionFile = true;
                    }

                    XmlNode alternateIdentifierNode = XMLQuery.GetSingleChild(taggingDoc.DocumentElement, StringTable.zd(1595431524));
                    XmlNode alternateIdNode = XMLQuery.GetSingleChild(alternateIdentifierNode, StringTable.zd(1595443928));
                    XmlNode alternateTitleNode = XMLQuery.GetSingleChild(alternateIdentifierNode, StringTable.zd(1595419933));
                    // Missing elements give empty strings here. The ID is trimmed but the title is
                    // not, which matters for the case-sensitive title comparison below.
                    taggingId = alternateIdNode != null ? alternateIdNode.InnerText.Trim() : string.Empty;
                    taggingTitle = alternateTitleNode != null ? alternateTitleNode.InnerText : string.Empty;
                    XmlNode alternateDocumentsNode = XMLQuery.GetSingleChild(taggingDoc.DocumentElement, StringTable.zd(1595473340));
                    documentNodes = XMLQuery.GetMultipleChildren(alternateDocumentsNode, StringTable.zd(1595417289));
                    propertyNodes = XMLQuery.GetMultipleChildren(alternateDocumentsNode, StringTable.zd(1595427721));
                    categoryNodes = XMLQuery.GetMultipleChildren(alternateIdentifierNode, StringTable.zd(1595431858));
                }

                if (TextOption.IsEmpty(taggingTitle))
                {
                    string missingTitleMessage = StringTable.zd(1595473233) + appendedPath;
                    AppendRuleNode(missingTitleNode, missingTitleMessage, MessageSeverity.Error, currNodeID);
                }

                if (TextOption.IsEmpty(taggingId))
                {
                    string missingIdMessage = StringTable.zd(1595473266) + appendedPath;
                    AppendRuleNode(missingIdentifierNode, missingIdMessage, MessageSeverity.Error, currNodeID);
                }

                // The comparison is case-sensitive. An empty tagging title is reported both as
                // missing and as a mismatch, unless the leaf title is empty too.
                if (!TextOption.TextEqualsWithCase(taggingTitle, leafTitle))
                {
                    string titleMessage = StringTable.zd(1595473170) + taggingTitle + StringTable.zd(1595473153) + leafTitle + StringTable.zd(1595473024) + appendedPath;
                    AppendRuleNode(titleMismatchNode, titleMessage, MessageSeverity.Error, currNodeID);
                }

                // Only one of the three version reports can fire. The last one requires the leaf's
                // version attribute to contain the root version text.
                if (TextOption.IsEmpty(taggingVersion))
                {
                    string missingRootVersionMessage = StringTable.zd(1595473208) + appendedPath;
                    AppendRuleNode(missingRootVersionNode, missingRootVersionMessage, MessageSeverity.Error, currNodeID);
                }
                else if (!TextOption.TextEquals(taggingVersion, StringTable.zd(1595431558)) && !TextOption.TextEquals(taggingVersion, StringTable.zd(1595431564)))
                {
                    string unsupportedVersionMessage = StringTable.zd(1595473627) + taggingVersion + StringTable.zd(1595473651) + appendedPath;
                    AppendRuleNode(unsupportedVersionNode, unsupportedVersionMessage, MessageSeverity.Error, currNodeID);
                }
                else if (!currNodeVersion.Contains(taggingVersion))
                {
                    string versionMismatchMessage = StringTable.zd(1595473636) + taggingVersion + StringTable.zd(1595473556) + currNodeVersion + StringTable.zd(1595473024) + precededPath;
                    AppendRuleNode(versionMismatchNode, versionMismatchMessage, MessageSeverity.Error, currNodeID);
                }

                // Counts how many categories of each of the four known names appear. A category
                // with an unknown name is reported and skipped, so its value is never checked.
                int firstCategoryCount = 0;
                int secondCategoryCount = 0;
                int thirdCategoryCount = 0;
                int fourthCategoryCount = 0;

                for (int c = 0; c < categoryNodes.Count; c++)
                {
                    XmlNode categoryNode = categoryNodes[c];
                    string categoryName = XMLQuery.GetAttribute(categoryNode, StringTable.zd(1595417269));
                    string categoryValue = categoryNode.InnerText;

                    if (TextOption.TextEquals(categoryName, StringTable.zd(1595473434)))
                    {
                        firstCategoryCount++;
                    }
                    else if (TextOption.TextEquals(categoryName, StringTable.zd(1595473412)))
                    {
                        secondCategoryCount++;
                    }
                    else if (TextOption.TextEquals(categoryName, StringTable.zd(1595473465)))
                    {
                        thirdCategoryCount++;
                    }
                    else if (TextOption.TextEquals(categoryName, StringTable.zd(1595473875)))
                    {
                        fourthCategoryCount++;
                    }
                    else
                    {
                        string unknownCategoryMessage = StringTable.zd(1595473858) + categoryName + StringTable.zd(1595473535) + currNodeHREF + StringTable.zd(1595432681);
                        AppendRuleNode(categoryErrorNode, unknownCategoryMessage, MessageSeverity.Error, currNodeID);
                        continue;
                    }

                    // HasBothValues receives the root version, the category name and the value. A
                    // false result reports the value as invalid for that category.
                    bool hasCategoryValues = HasBothValues(taggingVersion, categoryName, categoryValue);
                    if (!hasCategoryValues)
                    {
                        string categoryValueMessage = StringTable.zd(1595473916) + categoryValue + StringTable.zd(1595473823) + categoryName + StringTable.zd(1595473535) + currNodeHREF + StringTable.zd(1595432681);
                        AppendRuleNode(categoryErrorNode, categoryValueMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                // Shared prefix for the required-category reports. Each parent rule below appends
                // its own suffix.
                string categoryMessage = StringTable.zd(1595473846) + currNodeHREF + StringTable.zd(1595473732) + nodeLogicalParent + StringTable.zd(1595473790);

                // Required categories depend on the parent prefix. The first prefix needs the
                // first and second categories. The second needs the first, second and fourth. The
                // third needs the first. The fourth needs the third. Only the first prefix that
                // matches applies, and a parent matching none has no requirement.
                if (nodeLogicalParent.StartsWith(StringTable.zd(1595473689)))
                {
                    if (secondCategoryCount <= 0 || firstCategoryCount <= 0)
                    {
                        AppendRuleNode(categoryErrorNode, categoryMessage + StringTable.zd(1595473672), MessageSeverity.Error, currNodeID);
                    }
                }
                else if (nodeLogicalParent.StartsWith(StringTable.zd(1595473710)))
                {
                    if (firstCategoryCount <= 0 || secondCategoryCount <= 0 || fourthCategoryCount <= 0)
                    {
                        AppendRuleNode(categoryErrorNode, categoryMessage + StringTable.zd(1595472089), MessageSeverity.Error, currNodeID);
                    }
                }
                else if (nodeLogicalParent.StartsWith(StringTable.zd(1595472107)))
                {
                    if (firstCategoryCount <= 0)
                    {
                        AppendRuleNode(categoryErrorNode, categoryMessage + StringTable.zd(1595472024), MessageSeverity.Error, currNodeID);
                    }
                }
                else if (nodeLogicalParent.StartsWith(StringTable.zd(1595472008)))
                {
                    if (thirdCategoryCount <= 0)
                    {
                        AppendRuleNode(categoryErrorNode, categoryMessage + StringTable.zd(1595472059), MessageSeverity.Error, currNodeID);
                    }
                }

                // Runs for every operation except the first accepted value. A result other than 1
                // is reported. On success, the tagging ID must match the identifier found for the
                // earlier sequence, compared case-sensitively.
                if (!TextOption.TextEquals(currNodeOperation, StringTable.zd(1595416781)))
                {
                    string modifiedIdentifier = null;
                    string modifiedSequence = null;
                    string modifiedError = null;
                    int modifiedResult = GetLinkResolver().ValidateSequenceFile(currNodeHREF, linkTarget, out modifiedError, out modifiedSequence, out modifiedIdentifier);

                    if (modifiedResult != 1)
                    {
                        string modifiedMessage = modifiedError + StringTable.zd(1595420121) + precededPath;
                        AppendRuleNode(modifiedFileNode, modifiedMessage, MessageSeverity.Error, currNodeID);
                    }
                    else if (!TextOption.TextEqualsWithCase(taggingId, modifiedIdentifier))
                    {
                        // The message names both sequences with their identifiers: the current
                        // sequence number and tagging ID, then the earlier sequence and its
                        // identifier.
                        string identifierMessage = StringTable.zd(1595471955) + GetSubmissionContext().sequenceInfo.sequenceNum + StringTable.zd(1595471984) + taggingId + StringTable.zd(1595432681);
                        identifierMessage = identifierMessage + StringTable.zd(1595471997) + modifiedSequence + StringTable.zd(1595471984) + modifiedIdentifier + StringTable.zd(1595432681);
                        identifierMessage = identifierMessage + StringTable.zd(1595420121) + appendedPath;
                        AppendRuleNode(modifiedFileNode, identifierMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                // A fresh pair is created for each tagging file, so duplicates are only detected
                // among the documents of one file.
                Dictionary<string, string> duplicateLinkedFiles = new Dictionary<string, string>();
                Dictionary<string, string> seenLinkedFiles = new Dictionary<string, string>();

                // A missing or empty documents list skips all link and report checks and gives the
                // single missing-documents error below.
                if (documentNodes != null && documentNodes.Count > 0)
                {
                    for (int d = 0; d < documentNodes.Count; d++)
                    {
                        XmlNode documentNode = documentNodes[d];
                        string documentLink = null;
                        string documentHref = XMLQuery.GetEctdLeafHref(documentNode);
                        ValLeafFileMetadata linkedLeaf = null;

                        // Primary files carry the link in a child tag selected by its name
                        // attribute, and carry the href separately. Alternate files use the href
                        // itself as the link.
                        if (isPrimaryVersion)
                        {
                            XmlNode linkNode = XMLQuery.GetSingleChildWithAttribute(documentNode, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595431808));
                            if (linkNode != null)
                            {
                                documentLink = linkNode.InnerText.Trim();
                            }

                            List<XmlNode> documentTags = XMLQuery.GetMultipleChildren(documentNode, StringTable.zd(1595417226));
                            if (documentTags.Count <= 0 || TextOption.IsEmpty(documentHref))
                            {
                                string documentError = string.Empty;
                                if (documentTags.Count <= 0)
                                {
                                    documentError = StringTable.zd(1595471881);
                                }
                                if (TextOption.IsEmpty(documentHref))
                                {
                                    documentError += StringTable.zd(1595471917);
                                }
                                // The error holds one or both reasons, followed by the document
                                // href and the tagging file name.
                                documentError = documentError + StringTable.zd(1595472383) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingDocumentHrefNode, documentError, MessageSeverity.Error, currNodeID);
                            }
                        }
                        else
                        {
                            documentLink = documentHref;
                        }

                        // The link is split at the last separator: the text before it is the index
                        // path and the text after it is the leaf ID. A separator at position zero,
                        // or no separator, gives neither part, and the link is reported as missing
                        // further down.
                        int separatorIndex = documentLink != null ? documentLink.LastIndexOf(StringTable.zd(1595425152)) : -1;
                        string linkedLeafId = null;
                        string linkedIndexPath = null;

                        if (separatorIndex > 0)
                        {
                            linkedLeafId = documentLink.Substring(separatorIndex + 1);
                            linkedIndexPath = documentLink.Substring(0, separatorIndex);
                        }

                        if (linkedIndexPath != null)
                        {
                            // The index path is resolved against the tagging file's own folder and
                            // made canonical. It must equal the submission's index XML path.
                            string documentFolder = PathOptions.GetFolderPath(taggingFilePath);
                            string combinedIndexPath = PathOptions.Combine(documentFolder, linkedIndexPath);
                            string canonicalIndexPath = PathOptions.GetCanonicalPath(combinedIndexPath);

                            if (!PathOptions.PathEquals(canonicalIndexPath, GetSubmissionFrame().indexXMLPath))
                            {
                                string indexPathMessage = StringTable.zd(1595472260) + documentLink + StringTable.zd(1595472291) + lowestPathEntry + StringTable.zd(1595432681);
                                if (isPrimaryVersion)
                                {
                                    indexPathMessage = StringTable.zd(1595472201) + documentLink + StringTable.zd(1595472291) + lowestPathEntry + StringTable.zd(1595432681);
                                }
                                AppendRuleNode(invalidLinkNode, indexPathMessage, MessageSeverity.Error, currNodeID);
                            }
                        }

                        if (!TextOption.IsEmpty(linkedLeafId))
                        {
                            // The ID is recorded before it is checked against the index. Even an
                            // unknown ID therefore counts as referenced.
                            if (!referencedLeafIds.ContainsKey(linkedLeafId))
                            {
                                referencedLeafIds.Add(linkedLeafId, string.Empty);
                            }

                            if (!appFileDictionary.ContainsKey(linkedLeafId))
                            {
                                string unknownLeafMessage = StringTable.zd(1595472225) + linkedLeafId + StringTable.zd(1595472148) + lowestPathEntry + StringTable.zd(1595472178);
                                AppendRuleNode(invalidLinkNode, unknownLeafMessage, MessageSeverity.Error, currNodeID);
                            }
                            else
                            {
                                linkedLeaf = appFileDictionary[linkedLeafId];
                                string linkedOperation = XMLQuery.GetAttribute(linkedLeaf.Leaf, StringTable.zd(1595419064));
                                string linkedHref = XMLQuery.GetEctdLeafHref(linkedLeaf.Leaf);

                                // Linking to a leaf whose operation is this value is an error. The
                                // same value excludes leaves from the unreferenced check after the
                                // loop.
                                if (TextOption.TextEquals(linkedOperation, StringTable.zd(1595418969)))
                                {
                                    string deletedLeafMessage = StringTable.zd(1595472601) + linkedLeafId + StringTable.zd(1595472622) + lowestPathEntry + StringTable.zd(1595432681);
                                    AppendRuleNode(invalidLinkNode, deletedLeafMessage, MessageSeverity.Error, currNodeID);
                                }

                                linkedHref = linkedHref.ToLower().Trim();
                                string linkedLowestPath = PathOptions.GetLowestPathEntry(linkedHref);

                                // The linked leaf is itself a tagging file, which is reported as
                                // nesting.
                                if (linkedLowestPath.StartsWith(StringTable.zd(1595431579)) && linkedLowestPath.EndsWith(StringTable.zd(1595419021)))
                                {
                                    string nestedMessage = StringTable.zd(1595472563) + linkedLowestPath + StringTable.zd(1595472551) + linkedLeafId + StringTable.zd(1595472469) + lowestPathEntry + StringTable.zd(1595432681);
                                    AppendRuleNode(nestedTaggingFileNode, nestedMessage, MessageSeverity.Error, currNodeID);
                                }

                                // Only linked paths with this suffix take part in duplicate
                                // detection. The first occurrence goes into seenLinkedFiles, and
                                // every later one tries to go into duplicateLinkedFiles.
                                if (linkedLowestPath.EndsWith(StringTable.zd(1595478147)))
                                {
                                    if (!seenLinkedFiles.ContainsKey(linkedLowestPath))
                                    {
                                        seenLinkedFiles.Add(linkedLowestPath, string.Empty);
                                    }
                                    else
                                    {
                                        // From the third occurrence of a path, Dictionary.Add
                                        // throws because the key is already present. The empty
                                        // catch keeps the key and carries on.
                                        try
                                        {
                                            duplicateLinkedFiles.Add(linkedLowestPath, string.Empty);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                // Both calls run for each resolved document and overwrite
                                // reportsRequired. After the loop, fileVersionMatched and
                                // reportsRequired hold the values from the last document that
                                // resolved to a leaf.
                                fileVersionMatched = CheckFileVersionDate(linkedHref, nodeLogicalParent, out reportsRequired);
                                CheckFileVersionAgainstChecksums(linkedHref, nodeLogicalParent, out reportsRequired, documentNode, lowestPathEntry, fileVersionNode);

                                // The three report flags become true if any resolved document's
                                // href ends with the matching suffix. They stay true for the rest
                                // of this leaf.
                                if (linkedHref.Trim().ToLower().EndsWith(StringTable.zd(1595478158)))
                                {
                                    hasReportTypeA = true;
                                }

                                if (linkedHref.Trim().ToLower().EndsWith(StringTable.zd(1595478204)))
                                {
                                    hasReportTypeB = true;
                                }

                                if (linkedHref.Trim().ToLower().EndsWith(StringTable.zd(1595478190)))
                                {
                                    hasReportTypeC = true;
                                }

                                // The entry is added to duplicateLinkedFiles before this test, so
                                // the report fires from the second occurrence on. For example,
                                // three documents linking the same file with this operation give
                                // two reports.
                                if (linkedHref.Trim().ToLower().EndsWith(StringTable.zd(1595478147)) && TextOption.TextEquals(linkedOperation, StringTable.zd(1595416781)))
                                {
                                    if (duplicateLinkedFiles.ContainsKey(linkedLowestPath))
                                    {
                                        string duplicateMessage = StringTable.zd(1595478110) + nodeLogicalParent + StringTable.zd(1595478021) + lowestPathEntry + StringTable.zd(1595478078) + linkedHref;
                                        AppendRuleNode(duplicateReferenceNode, duplicateMessage, MessageSeverity.Error, currNodeID);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when the link yields no leaf ID. Primary and alternate files
                            // use different message texts.
                            string missingLinkMessage = StringTable.zd(1595472490) + lowestPathEntry + StringTable.zd(1595432681);
                            if (isPrimaryVersion)
                            {
                                missingLinkMessage = StringTable.zd(1595472417) + lowestPathEntry + StringTable.zd(1595432681);
                            }
                            AppendRuleNode(invalidLinkNode, missingLinkMessage, MessageSeverity.Error, currNodeID);
                        }

                        List<XmlNode> fileTagNodes = XMLQuery.GetMultipleChildren(documentNode, StringTable.zd(1595417203));

                        // Each document must have exactly one file tag. More than one is reported
                        // as multiple, and none as missing.
                        if (fileTagNodes.Count > 1)
                        {
                            string multipleTagMessage = StringTable.zd(1595472889) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                            AppendRuleNode(multipleFileTagNode, multipleTagMessage, MessageSeverity.Error, currNodeID);
                        }

                        if (fileTagNodes.Count <= 0)
                        {
                            string missingTagMessage = StringTable.zd(1595472781) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                            AppendRuleNode(missingFileTagNode, missingTagMessage, MessageSeverity.Error, currNodeID);
                        }

                        bool hasRequiredAttribute = false;
                        string requiredAttributeName = null;
                        string knownCodeName = null;
                        bool hasKnownCode = false;

                        // The scan keeps the last matching required-attribute name and known-code
                        // name for the messages below. AreBothNonEmpty checks each tag's name and
                        // info type against the root version.
                        for (int t = 0; t < fileTagNodes.Count; t++)
                        {
                            XmlNode fileTagNode = fileTagNodes[t];
                            string tagName = XMLQuery.GetAttribute(fileTagNode, StringTable.zd(1595417269));
                            string tagInfoType = XMLQuery.GetAttribute(fileTagNode, StringTable.zd(1595417178));

                            if (requiredAttributes.ContainsKey(tagName))
                            {
                                requiredAttributeName = tagName;
                                hasRequiredAttribute = true;
                            }

                            if (knownCodes.ContainsKey(tagName))
                            {
                                knownCodeName = tagName;
                                hasKnownCode = true;
                            }

                            if (!AreBothNonEmpty(taggingVersion, tagName, tagInfoType))
                            {
                                string tagMessage = StringTable.zd(1595472735) + tagName + StringTable.zd(1595472759) + tagInfoType + StringTable.zd(1595472744) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingFileTagNode, tagMessage, MessageSeverity.Error, currNodeID);
                            }
                        }

                        // When any tag name is in the required set, the document must also have a
                        // named child tag with non-empty text.
                        if (hasRequiredAttribute)
                        {
                            XmlNode requiredValueNode = XMLQuery.GetSingleChildWithAttribute(documentNode, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595417248));
                            string requiredValue = null;
                            if (requiredValueNode != null)
                            {
                                requiredValue = requiredValueNode.InnerText;
                            }

                            if (TextOption.IsEmpty(requiredValue))
                            {
                                string requiredMessage = StringTable.zd(1595472652) + requiredAttributeName + StringTable.zd(1595471071) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingRequiredAttributeNode, requiredMessage, MessageSeverity.Error, currNodeID);
                            }
                        }

                        // This needs a resolved linked leaf with an href. The href must contain
                        // the linked leaf's module, the tagging ID and separators, concatenated as
                        // built on the next lines.
                        if (hasKnownCode)
                        {
                            if (linkedLeaf != null)
                            {
                                string linkedLeafHref = XMLQuery.GetEctdLeafHref(linkedLeaf.Leaf);
                                if (!TextOption.IsEmpty(linkedLeafHref))
                                {
                                    string expectedPathPart = linkedLeaf.Module + StringTable.zd(1595471102) + taggingId + StringTable.zd(1595420113);
                                    if (!linkedLeafHref.Contains(expectedPathPart))
                                    {
                                        string inconsistentMessage = StringTable.zd(1595471087) + linkedLeafHref + StringTable.zd(1595471028) + linkedLeafHref + StringTable.zd(1595470934) + documentHref + StringTable.zd(1595470961) + knownCodeName + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                                        AppendRuleNode(inconsistentReferenceNode, inconsistentMessage, MessageSeverity.Error, currNodeID);
                                    }
                                }
                            }
                        }

                        // Any title child on a document is reported. Documents must not carry
                        // their own title element.
                        XmlNode documentTitleNode = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595419933));
                        if (documentTitleNode != null)
                        {
                            string documentTitleMessage = StringTable.zd(1595470948) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                            AppendRuleNode(documentTitleErrorNode, documentTitleMessage, MessageSeverity.Error, currNodeID);
                        }

                        // The sibling that directly follows the last file tag must not be an
                        // element with the tag-element name. Otherwise the tags are reported as
                        // out of order.
                        if (fileTagNodes.Count > 0)
                        {
                            XmlNode lastFileTag = fileTagNodes[fileTagNodes.Count - 1];
                            XmlNode followingNode = lastFileTag.NextSibling;
                            bool isOutOfOrder = followingNode != null && TextOption.TextEquals(followingNode.Name, StringTable.zd(1595417226));

                            if (isOutOfOrder)
                            {
                                string orderMessage = StringTable.zd(1595470900) + documentHref + StringTable.zd(1595472275) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(fileTagOrderNode, orderMessage, MessageSeverity.Error, currNodeID);
                            }
                        }
                    }

                    // The check uses the envelope application type read at the top of the method,
                    // compared with exact ==. A leaf type error is raised only for the listed
                    // types and a parent matching one of the prefixes.
                    if (!fileVersionMatched)
                    {
                        string applicationType = GetSubmissionFrame().envelopeApplicationType;
                        bool isListedApplicationType = applicationType == StringTable.zd(1595456077) || applicationType == StringTable.zd(1595456108) || applicationType == StringTable.zd(1595456012) || applicationType == StringTable.zd(1595419278) || applicationType == StringTable.zd(1595457641) || applicationType == StringTable.zd(1595458012) || applicationType == StringTable.zd(1595457921) || applicationType == StringTable.zd(1595457970);

                        if (isListedApplicationType)
                        {
                            // The setting is a comma-separated prefix list. Trim applies only to
                            // the whole string, so spaces after the commas stay inside the items.
                            // The break limits the report to one per leaf. The same list also
                            // drives the first report check.
                            string[] typePrefixes = StringTable.zd(1595478481).Trim().Split(new char[] { ',' });
                            foreach (string typePrefix in typePrefixes)
                            {
                                if (nodeLogicalParent.StartsWith(typePrefix))
                                {
                                    string leafTypeMessage = StringTable.zd(1595478433) + lowestPathEntry + StringTable.zd(1595478360) + nodeLogicalParent;
                                    AppendRuleNode(leafTypeNode, leafTypeMessage, MessageSeverity.Error, currNodeID);
                                    break;
                                }
                            }
                        }
                    }

                    // Each report check needs reportsRequired from the last resolved document, and
                    // no linked href ending in that report's suffix. It then reports once for the
                    // first matching parent prefix.
                    if (!hasReportTypeA && reportsRequired)
                    {
                        string[] reportPrefixesA = StringTable.zd(1595478481).Trim().Split(new char[] { ',' });
                        foreach (string reportPrefixA in reportPrefixesA)
                        {
                            if (nodeLogicalParent.StartsWith(reportPrefixA))
                            {
                                string reportMessageA = StringTable.zd(1595478335) + nodeLogicalParent + StringTable.zd(1595478769) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingReportNode, reportMessageA, MessageSeverity.Error, currNodeID);
                                break;
                            }
                        }
                    }

                    if (!hasReportTypeB && reportsRequired)
                    {
                        string[] reportPrefixesB = StringTable.zd(1595478756).Trim().Split(new char[] { ',' });
                        foreach (string reportPrefixB in reportPrefixesB)
                        {
                            if (nodeLogicalParent.StartsWith(reportPrefixB))
                            {
                                string reportMessageB = StringTable.zd(1595478661) + nodeLogicalParent + StringTable.zd(1595478593) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingReportNode, reportMessageB, MessageSeverity.Error, currNodeID);
                                break;
                            }
                        }
                    }

                    // This third report also requires the parent to start with an extra prefix
                    // before its own list is consulted.
                    if (!hasReportTypeC && nodeLogicalParent.StartsWith(StringTable.zd(1595478644)) && reportsRequired)
                    {
                        string[] reportPrefixesC = StringTable.zd(1595478627).Trim().Split(new char[] { ',' });
                        foreach (string reportPrefixC in reportPrefixesC)
                        {
                            if (nodeLogicalParent.StartsWith(reportPrefixC))
                            {
                                string reportMessageC = StringTable.zd(1595478996) + nodeLogicalParent + StringTable.zd(1595478593) + lowestPathEntry + StringTable.zd(1595432681);
                                AppendRuleNode(missingReportNode, reportMessageC, MessageSeverity.Error, currNodeID);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    string missingDocumentsMessage = StringTable.zd(1595472563) + lowestPathEntry + StringTable.zd(1595471337);
                    AppendRuleNode(missingDocumentsNode, missingDocumentsMessage, MessageSeverity.Error, currNodeID);
                }

                // Any property element under the documents element is reported.
                if (propertyNodes.Count > 0)
                {
                    string propertyMessage = StringTable.zd(1595471275) + lowestPathEntry + StringTable.zd(1595432681);
                    AppendRuleNode(propertyErrorNode, propertyMessage, MessageSeverity.Error, currNodeID);
                }

                // The DTD and stylesheet references are each resolved against the tagging file's
                // folder and made canonical. The result must start with its designated subfolder
                // of the sequence folder.
                string dtdReference = ExtractRootElementValue(taggingDoc);
                string stylesheetReference = ExtractNestedElementValue(taggingDoc);
                string taggingFileFolder = PathOptions.GetFolderPath(taggingFilePath);

                if (TextOption.IsEmpty(dtdReference))
                {
                    string missingDtdMessage = StringTable.zd(1595471231) + currNodeHREF + StringTable.zd(1595432681);
                    AppendRuleNode(missingDtdNode, missingDtdMessage, MessageSeverity.Error, currNodeID);
                }
                else
                {
                    string dtdFolder = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, StringTable.zd(1595471133));
                    string dtdPath = PathOptions.Combine(taggingFileFolder, dtdReference);
                    string canonicalDtdPath = PathOptions.GetCanonicalPath(dtdPath);

                    // For the DTD only the location is checked. The stylesheet below also has to
                    // exist on disk.
                    if (!canonicalDtdPath.StartsWith(dtdFolder))
                    {
                        string invalidDtdMessage = StringTable.zd(1595471116) + currNodeHREF + StringTable.zd(1595471566) + dtdReference + StringTable.zd(1595432681);
                        AppendRuleNode(invalidDtdNode, invalidDtdMessage, MessageSeverity.Error, currNodeID);
                    }
                }

                if (TextOption.IsEmpty(stylesheetReference))
                {
                    string missingStylesheetMessage = StringTable.zd(1595471590) + currNodeHREF + StringTable.zd(1595432681);
                    AppendRuleNode(missingStylesheetNode, missingStylesheetMessage, MessageSeverity.Error, currNodeID);
                }
                else
                {
                    string stylesheetFolder = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
                    string stylesheetPath = PathOptions.Combine(taggingFileFolder, stylesheetReference);
                    string canonicalStylesheetPath = PathOptions.GetCanonicalPath(stylesheetPath);

                    if (!canonicalStylesheetPath.StartsWith(stylesheetFolder))
                    {
                        string invalidStylesheetMessage = StringTable.zd(1595471548) + currNodeHREF + StringTable.zd(1595471463) + stylesheetReference + StringTable.zd(1595432681);
                        AppendRuleNode(invalidStylesheetNode, invalidStylesheetMessage, MessageSeverity.Error, currNodeID);
                    }
                    else if (!FileSystemOptions.VerifyFileExists(canonicalStylesheetPath))
                    {
                        string missingStylesheetFileMessage = StringTable.zd(1595471366) + stylesheetReference + StringTable.zd(1595471413) + currNodeHREF + StringTable.zd(1595432681);
                        AppendRuleNode(invalidStylesheetNode, missingStylesheetFileMessage, MessageSeverity.Error, currNodeID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is reported under the invalid-XML node. An exception whose text
                // contains the marker string is also reported under the exception node.
                string exceptionMessage = StringTable.zd(1595478934) + precededPath;
                AppendRuleNode(invalidXmlNode, exceptionMessage, MessageSeverity.Error, currNodeID);

                if (ex.ToString().Contains(StringTable.zd(1595478949)))
                {
                    exceptionMessage = StringTable.zd(1595478851) + precededPath;
                    AppendRuleNode(exceptionNode, exceptionMessage, MessageSeverity.Error, currNodeID);
                }
            }
        }

        // A warning is given for each href shared by tagging leaves, listing their parents in
        // order. For example, parents X and Y give "X", then the separator, then "Y". No leaf ID
        // is attached.
        for (int m = 0; m < multiRefPDFFileNames.Count; m++)
        {
            string multiRefKey = multiRefPDFFileNames[m];
            List<ValLeafFileMetadata> multiRefLeaves = unreferencedPDFDictionary[multiRefKey];
            string parentNames = string.Empty;
            string multiRefLowestPath = PathOptions.GetLowestPathEntry(multiRefKey);

            for (int n = 0; n < multiRefLeaves.Count; n++)
            {
                ValLeafFileMetadata multiRefLeaf = multiRefLeaves[n];
                string parentName = XMLQuery.GetEctdLogicalParentName(multiRefLeaf.Leaf);

                if (n == 0)
                {
                    parentNames = parentName;
                }
                else
                {
                    parentNames = parentNames + StringTable.zd(1595420121) + parentName;
                }
            }

            string multiRefMessage = StringTable.zd(1595471768) + multiRefLowestPath + StringTable.zd(1595471752) + parentNames;
            AppendRuleNode(multipleReferenceNode, multiRefMessage, MessageSeverity.Warning, null);
        }

        for (int u = 0; u < unreferencedFilesList.Count; u++)
        {
            ValLeafFileMetadata fileLeaf = unreferencedFilesList[u];
            XmlNode fileLeafNode = fileLeaf.Leaf;
            string fileLeafId = XMLQuery.GetAttribute(fileLeafNode, StringTable.zd(1595418605));
            string fileLeafOperation = XMLQuery.GetAttribute(fileLeafNode, StringTable.zd(1595419064));
            string fileLeafHref = XMLQuery.GetAttribute(fileLeafNode, StringTable.zd(1595419048));
            string fileLeafParent = XMLQuery.GetEctdLogicalParentName(fileLeafNode);
            string fileLeafLowestPath = string.Empty;

            if (!TextOption.IsEmpty(fileLeafHref))
            {
                fileLeafLowestPath = PathOptions.GetLowestPathEntry(fileLeafHref);
                fileLeafLowestPath = fileLeafLowestPath.ToLower();
            }

            // Tagging files and leaves with the excluded operation are skipped. Any other queued
            // leaf whose ID never appeared as a link target is reported.
            bool isTaggingFileLeaf = fileLeafLowestPath.StartsWith(StringTable.zd(1595431579)) && fileLeafLowestPath.EndsWith(StringTable.zd(1595419021));

            if (isTaggingFileLeaf)
            {
                continue;
            }

            if (TextOption.TextEquals(fileLeafOperation, StringTable.zd(1595418969)))
            {
                continue;
            }

            if (!referencedLeafIds.ContainsKey(fileLeafId))
            {
                string fileLeafPath = StringTable.zd(1595466644) + fileLeafId + StringTable.zd(1595466628) + fileLeafHref + StringTable.zd(1595478223) + fileLeafParent + StringTable.zd(1595485811) + fileLeaf.Module;
                string unreferencedMessage = StringTable.zd(1595471701) + fileLeafPath;
                AppendRuleNode(unreferencedFileNode, unreferencedMessage, MessageSeverity.Error, fileLeafId);
            }
        }

        // Tagging files of both versions within one submission give a single warning, which is
        // reported under the checksum node.
        if (hasAlternateVersionFile && hasPrimaryVersionFile)
        {
            string mixedVersionsMessage = StringTable.zd(1595471719);
            AppendRuleNode(checksumMismatchNode, mixedVersionsMessage, MessageSeverity.Warning, null);
        }

        // The checksum list comes from the settings frame. Its group is selected by a name
        // attribute equal to the same marker used in the leaf version test.
        XmlDocument checksumDoc = GetSettingsFrame().GetChecksumListXML();
        XmlNode checksumGroupNode = XMLQuery.GetSingleChildWithAttribute(checksumDoc.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
        ChecksumOptions checksumOptions = new ChecksumOptions();

        // For each entry with a non-empty expected value, the MD5 of the file under the sequence
        // folder is compared with the value. A file that does not exist is skipped without a
        // report.
        if (hasPrimaryVersionFile)
        {
            XmlNode primaryChecksums = XMLQuery.GetSingleChildWithAttribute(checksumGroupNode, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431558));

            for (int k = 0; k < primaryChecksums.ChildNodes.Count; k++)
            {
                XmlNode primaryChecksumNode = primaryChecksums.ChildNodes[k];
                string primaryFileName = XMLQuery.GetAttribute(primaryChecksumNode, StringTable.zd(1595417269));
                string primaryFolder = XMLQuery.GetAttribute(primaryChecksumNode, StringTable.zd(1595414385));
                string primaryExpected = XMLQuery.GetAttribute(primaryChecksumNode, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(primaryExpected))
                {
                    continue;
                }

                string primaryFilePath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, primaryFolder, primaryFileName);
                string primaryRelativePath = PathOptions.Combine(primaryFolder, primaryFileName);

                if (FileSystemOptions.VerifyFileExists(primaryFilePath))
                {
                    string primaryActual = checksumOptions.GetMD5OfFile(primaryFilePath);
                    if (!TextOption.TextEquals(primaryExpected, primaryActual))
                    {
                        string primaryMessage = StringTable.zd(1595470064) + primaryRelativePath + StringTable.zd(1595471984) + primaryActual + StringTable.zd(1595469970) + primaryExpected + StringTable.zd(1595432681);
                        AppendRuleNode(checksumMismatchNode, primaryMessage, MessageSeverity.Warning, null);
                    }
                }
            }
        }

        if (hasAlternateVersionFile)
        {
            // Entries for the special file are not reported one by one. They are counted and
            // settled by the single check after the loop.
            int specialFileCount = 0;
            int specialFileMatches = 0;
            XmlNode alternateChecksums = XMLQuery.GetSingleChildWithAttribute(checksumGroupNode, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431564));
            XmlNode specialFileNode = null;

            for (int k = 0; k < alternateChecksums.ChildNodes.Count; k++)
            {
                XmlNode alternateChecksumNode = alternateChecksums.ChildNodes[k];
                string alternateFileName = XMLQuery.GetAttribute(alternateChecksumNode, StringTable.zd(1595417269));
                string alternateFolder = XMLQuery.GetAttribute(alternateChecksumNode, StringTable.zd(1595414385));
                string alternateExpected = XMLQuery.GetAttribute(alternateChecksumNode, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(alternateExpected))
                {
                    continue;
                }

                string alternateFilePath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, alternateFolder, alternateFileName);
                string alternateRelativePath = PathOptions.Combine(alternateFolder, alternateFileName);
                bool isSpecialFile = TextOption.TextEquals(alternateFileName, StringTable.zd(1595469984));

                if (FileSystemOptions.VerifyFileExists(alternateFilePath))
                {
                    if (isSpecialFile)
                    {
                        // Keeps the last existing special entry, whose attributes the final
                        // warning uses.
                        specialFileNode = alternateChecksumNode;
                        specialFileCount++;
                    }

                    string alternateActual = checksumOptions.GetMD5OfFile(alternateFilePath);
                    if (!TextOption.TextEquals(alternateExpected, alternateActual))
                    {
                        if (!isSpecialFile)
                        {
                            string alternateMessage = StringTable.zd(1595470064) + alternateRelativePath + StringTable.zd(1595471984) + alternateActual + StringTable.zd(1595469970) + alternateExpected + StringTable.zd(1595432681);
                            AppendRuleNode(checksumMismatchNode, alternateMessage, MessageSeverity.Warning, null);
                        }
                    }
                    else if (isSpecialFile)
                    {
                        specialFileMatches++;
                    }
                }
            }

            // The warning fires only when at least one special entry existed and none matched. For
            // example, two existing special entries with one match give no warning, and two
            // mismatches give one warning. The MD5 is computed again for the message.
            if (specialFileCount > 0 && specialFileMatches <= 0)
            {
                string specialFileName = XMLQuery.GetAttribute(specialFileNode, StringTable.zd(1595417269));
                string specialFolder = XMLQuery.GetAttribute(specialFileNode, StringTable.zd(1595414385));
                string specialExpected = XMLQuery.GetAttribute(specialFileNode, StringTable.zd(1595419074));
                string specialFilePath = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, specialFolder, specialFileName);
                string specialRelativePath = PathOptions.Combine(specialFolder, specialFileName);
                string specialActual = checksumOptions.GetMD5OfFile(specialFilePath);
                string specialMessage = StringTable.zd(1595470064) + specialRelativePath + StringTable.zd(1595471984) + specialActual + StringTable.zd(1595469970) + specialExpected + StringTable.zd(1595432681);
                AppendRuleNode(checksumMismatchNode, specialMessage, MessageSeverity.Warning, null);
            }
        }
    }
}
