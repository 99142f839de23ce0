/*
 * Validates each submission leaf against the manifest XML file its path points to, and reports
 * every failed check as a message tied to a rule node taken from the caller's sequence list.
 * Before the main pass, one pass indexes the leaves of the two regional modules by ID, so that
 * manifest entries can resolve to a leaf wherever it sits in the list. The main loop runs many
 * checks per leaf and fills shared collections as it goes: duplicate-path buckets, the leaves that
 * still need a manifest reference, and the set of IDs the manifests reference. After the loop,
 * these collections feed a duplicate-path report and a report of unreferenced leaves. The flags
 * `bona` and `us` then choose which checksum-list entries get their MD5 recomputed and compared.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using System;
using System.Collections.Generic;
using System.Xml;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// Expects seqNums to hold the rule nodes that the lookups below find by key. Every check in
    /// this method reports against one of those nodes, so a rule missing from the list changes what
    /// gets reported. The method returns nothing; its only output is the messages it appends.
    /// </summary>
    public void SortNodes(List<XmlNode> seqNums)
    {
        // Indexes the rule nodes once, so each of the lookups below is a keyed fetch rather than
        // another scan of seqNums.
        Dictionary<string, XmlNode> seqNodes = BuildNodeIndex(seqNums);

        XmlDocument regionXML = GetSubmissionFrame().Submission.docRegion;
        // Each local below holds one rule node and is passed later as the target of a message.
        // Several checks share a node; for example, sequenceManOper receives both the
        // per-operation errors and the count errors.
        XmlNode sequenceFile = FindNodeByKey(seqNodes, StringTable.zd(1595448186));
        XmlNode sequenceInput = FindNodeByKey(seqNodes, StringTable.zd(1595448118));
        XmlNode sequenceOperation = FindNodeByKey(seqNodes, StringTable.zd(1595446514));
        XmlNode sequenceExists = FindNodeByKey(seqNodes, StringTable.zd(1595446434));
        XmlNode sequenceManifest = FindNodeByKey(seqNodes, StringTable.zd(1595446346));
        XmlNode sequenceNotPdf = FindNodeByKey(seqNodes, StringTable.zd(1595446330));
        XmlNode sequenceNaming = FindNodeByKey(seqNodes, StringTable.zd(1595446318));
        XmlNode sequenceCodeName = FindNodeByKey(seqNodes, StringTable.zd(1595446722));
        XmlNode sequenceSeq = FindNodeByKey(seqNodes, StringTable.zd(1595446278));
        XmlNode sequenceLogicalType = FindNodeByKey(seqNodes, StringTable.zd(1595448174));
        XmlNode sequenceDocTypeHref = FindNodeByKey(seqNodes, StringTable.zd(1595448066));
        XmlNode sequenceDocTypeInvalid = FindNodeByKey(seqNodes, StringTable.zd(1595448106));
        XmlNode sequenceManRef = FindNodeByKey(seqNodes, StringTable.zd(1595446358));
        XmlNode sequenceLogicalTitle = FindNodeByKey(seqNodes, StringTable.zd(1595446398));
        XmlNode sequenceLogicalDup = FindNodeByKey(seqNodes, StringTable.zd(1595446290));
        XmlNode sequenceNotMissDoc = FindNodeByKey(seqNodes, StringTable.zd(1595446494));
        XmlNode sequenceManSPath = FindNodeByKey(seqNodes, StringTable.zd(1595446502));
        XmlNode sequenceNoLeaves = FindNodeByKey(seqNodes, StringTable.zd(1595446426));
        XmlNode sequenceManId = FindNodeByKey(seqNodes, StringTable.zd(1595446414));
        XmlNode sequenceManCs = FindNodeByKey(seqNodes, StringTable.zd(1595446774));
        XmlNode sequenceManCsMany = FindNodeByKey(seqNodes, StringTable.zd(1595446762));
        XmlNode sequenceManDesc = FindNodeByKey(seqNodes, StringTable.zd(1595446686));
        XmlNode sequenceManHref = FindNodeByKey(seqNodes, StringTable.zd(1595446698));
        XmlNode sequenceManOrder = FindNodeByKey(seqNodes, StringTable.zd(1595446622));
        XmlNode sequenceManLeaves = FindNodeByKey(seqNodes, StringTable.zd(1595446642));
        XmlNode sequencePath = FindNodeByKey(seqNodes, StringTable.zd(1595446630));
        XmlNode sequencePathOutside = FindNodeByKey(seqNodes, StringTable.zd(1595446554));
        XmlNode sequenceRegionPath = FindNodeByKey(seqNodes, StringTable.zd(1595446542));
        XmlNode sequenceRegionFile = FindNodeByKey(seqNodes, StringTable.zd(1595446562));
        XmlNode sequenceHeader = FindNodeByKey(seqNodes, StringTable.zd(1595446998));
        XmlNode sequenceIndexDup = FindNodeByKey(seqNodes, StringTable.zd(1595446986));
        XmlNode sequenceManDescEmpty = FindNodeByKey(seqNodes, StringTable.zd(1595447038));
        XmlNode sequenceManOper = FindNodeByKey(seqNodes, StringTable.zd(1595446930));
        XmlNode sequenceManFile = FindNodeByKey(seqNodes, StringTable.zd(1595446918));

        // Child `type` values in these two dictionaries mark the checksum-type children and the
        // file-match children of a manifest entry; only their keys are used.
        Dictionary<string, string> statusKeys = CreateStatusKeys();
        Dictionary<string, string> codeKeys = CreateCodeKeys();

        // Lowercased, trimmed paths that occur on two or more qualifying leaves. Each path is
        // added once, when its second leaf arrives, and is reported after the loop.
        List<string> sequenceLogicalParentIds = new List<string>();
        // Buckets every qualifying leaf by lowercased, trimmed path. For example, three leaves
        // that share a path give one bucket of three and one entry in sequenceLogicalParentIds.
        Dictionary<string, List<ValLeafFileMetadata>> leafPerFileRef = new Dictionary<string, List<ValLeafFileMetadata>>();
        // Leaves from the two regional modules whose parent passes IsNotPlaceholderValue. After
        // the loop, any of these that no manifest referenced is reported.
        List<ValLeafFileMetadata> nonFalsePositiveLeaves = new List<ValLeafFileMetadata>();
        // Used only as a set of the file parts of manifest IDs seen in any manifest; the stored
        // value is always string.Empty.
        Dictionary<string, string> encounteredIDsDict = new Dictionary<string, string>();
        // Regional leaves keyed by ID, so manifest references can be resolved to a leaf.
        // A leaf with no ID, or with an ID already indexed, is not added, so the first regional
        // leaf with a given ID is the one references resolve to.
        Dictionary<string, ValLeafFileMetadata> regionLeafNodes = new Dictionary<string, ValLeafFileMetadata>();

        // The index must be complete before the main loop starts, because a manifest read for an
        // early leaf can reference a leaf that comes later in the list.
        for (int iLeaf = 0; iLeaf < GetSubmissionFrame().Leaves.Count; ++iLeaf)
        {
            XmlNode metaLeafCurrent = GetSubmissionFrame().Leaves[iLeaf].Leaf;
            string metaLeafModule = GetSubmissionFrame().Leaves[iLeaf].Module;
            string currentLeafID = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595418605));

            // Only leaves of the modules named by entries 1595431653 and 1595431570 can be the
            // target of a reference; other modules never enter the index.
            if (TextOption.TextEquals(metaLeafModule, StringTable.zd(1595431653)) || TextOption.TextEquals(metaLeafModule, StringTable.zd(1595431570)))
            {
                if (!TextOption.IsEmpty(currentLeafID) && !regionLeafNodes.ContainsKey(currentLeafID))
                    regionLeafNodes.Add(currentLeafID, GetSubmissionFrame().Leaves[iLeaf]);
            }
        }

        // These flags only ever go from false to true, and they persist across leaves. bona is set
        // once any manifest's root type equals entry 1595431558; us is set once one equals entry
        // 1595431564. Together they drive the checksum comparison at the end.
        bool bona = false;
        bool us = false;
        for (int iMeta = 0; iMeta < GetSubmissionFrame().Leaves.Count; ++iMeta)
        {
            XmlNode metaLeafCurrent = GetSubmissionFrame().Leaves[iMeta].Leaf;
            string moduleCorrent = GetSubmissionFrame().Leaves[iMeta].Module;

            string metaLeafID = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595418605));
            string metaLeafHref = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595418391));
            string metaLeafOperation = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595419064));
            string metaLeafPath = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595419048));

            // nonFp stays false for leaves outside the two regional modules, so those leaves can
            // never join nonFalsePositiveLeaves.
            string currentParent = XMLQuery.GetEctdLogicalParentName(metaLeafCurrent);
            bool nonFp = false;

            if (TextOption.TextEquals(moduleCorrent, StringTable.zd(1595431653)) || TextOption.TextEquals(moduleCorrent, StringTable.zd(1595431570)))
            {
                nonFp = IsNotPlaceholderValue(currentParent);
            }

            // A leaf with an empty path gets no checks at all: no duplicate tracking, no messages,
            // and no place in the unreferenced-leaf report.
            if (TextOption.IsEmpty(metaLeafPath)) continue;

            // outputType is the last path segment, lowercased. The prefix and suffix tests below
            // are therefore case-insensitive on the file name.
            string outputType = PathOptions.GetLowestPathEntry(metaLeafPath);
            outputType = outputType.ToLower();
            // The shortened text omits the leaf ID; the expanded text includes it. Checks choose
            // one form or the other, and both end with parent and module.
            string logMessageShortened = StringTable.zd(1595466737) + metaLeafPath + StringTable.zd(1595466726) + currentParent + StringTable.zd(1595468253) + moduleCorrent;
            string logMessageExpanded = StringTable.zd(1595466644) + metaLeafID + StringTable.zd(1595466628) + metaLeafPath + StringTable.zd(1595466726) + currentParent + StringTable.zd(1595468253) + moduleCorrent;

            // Any exception inside this block ends work on the current leaf and is reported once
            // under sequenceManifest. Messages already appended for the leaf stay, and the loop
            // moves on to the next leaf.
            try
            {
                // beginsWithUs also requires a non-empty href. containsTextUs looks for entry
                // 1595423931 in the lowercased href. isOutputTypeEndsWithPdf needs the file name
                // to start with entry 1595431579 and end with entry 1595419021; most of the checks
                // below run only when it is true.
                bool beginsWithUs = outputType.StartsWith(StringTable.zd(1595431579)) && !TextOption.IsEmpty(metaLeafHref);
                bool containsTextUs = metaLeafHref.ToLower().Contains(StringTable.zd(1595423931));
                bool isOutputTypeEndsWithPdf = outputType.StartsWith(StringTable.zd(1595431579)) && outputType.EndsWith(StringTable.zd(1595419021));
                bool outputTypeHref = isOutputTypeEndsWithPdf && !TextOption.IsEmpty(metaLeafHref);

                #region "seqLogParentDup"
                // Duplicate tracking runs before any module filtering. A leaf from any module with
                // a matching file name and an href is therefore counted.
                if (outputTypeHref)
                {
                    string pathLower = metaLeafPath.ToLower().Trim();
                    List<ValLeafFileMetadata> fileLeaves = null;
                    if (!leafPerFileRef.ContainsKey(pathLower))
                    {
                        fileLeaves = new List<ValLeafFileMetadata>();
                        leafPerFileRef.Add(pathLower, fileLeaves);
                    }
                    else
                    {
                        fileLeaves = leafPerFileRef[pathLower];
                        // A count of 1 means this is the second leaf on the path. Adding the path
                        // here, and never again for later leaves, keeps each path listed once.
                        if (fileLeaves.Count == 1)
                        {
                            sequenceLogicalParentIds.Add(pathLower);
                        }
                    }
                    fileLeaves.Add(GetSubmissionFrame().Leaves[iMeta]);
                }
                #endregion

                // A matching manifest file under any other module is an error. Non-matching leaves
                // from other modules are skipped without a message.
                if (!TextOption.TextEquals(moduleCorrent, StringTable.zd(1595431653)) && !TextOption.TextEquals(moduleCorrent, StringTable.zd(1595431570)))
                {
                    if (isOutputTypeEndsWithPdf)
                        AppendMessageIfNotNull(sequenceCodeName, StringTable.zd(1595466677) + logMessageExpanded, MessageSeverity.Error, metaLeafID);

                    continue;
                }

                // Regional leaves whose parent fails IsNotPlaceholderValue get the same error as
                // leaves from other modules when they point at a matching file.
                if (!nonFp)
                {
                    if (isOutputTypeEndsWithPdf)
                        AppendMessageIfNotNull(sequenceCodeName, StringTable.zd(1595466677) + logMessageExpanded, MessageSeverity.Error, metaLeafID);

                    continue;
                }

                // The leaf is recorded before the name checks, so non-matching files also reach
                // the unreferenced-leaf report, unless their operation excludes them there.
                nonFalsePositiveLeaves.Add(GetSubmissionFrame().Leaves[iMeta]);

                // A name with the expected prefix but the wrong ending, or an href containing the
                // marker text while the file name fails the test, are reported as naming errors.
                if (beginsWithUs && !isOutputTypeEndsWithPdf)
                    AppendMessageIfNotNull(sequenceNotPdf, StringTable.zd(1595466586) + logMessageExpanded, MessageSeverity.Error, metaLeafID);

                if (containsTextUs && !isOutputTypeEndsWithPdf)
                    AppendMessageIfNotNull(sequenceNaming, StringTable.zd(1595466617) + logMessageExpanded, MessageSeverity.Error, metaLeafID);

                // Everything after this point applies only to leaves whose file name passes both
                // the prefix and the suffix test.
                if (!isOutputTypeEndsWithPdf) continue;

                string metaLeafChecksum = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595423956));

                #region "sequenceFile"
                if (TextOption.IsEmpty(metaLeafHref))
                {
                    string sequenceFileLog = StringTable.zd(1595466523) + logMessageExpanded;
                    AppendMessageIfNotNull(sequenceFile, sequenceFileLog, MessageSeverity.Error, metaLeafID);
                }
                #endregion

                #region "sequenceFormat"
                else if (!(metaLeafHref.Contains(StringTable.zd(1595431558))) && (!metaLeafHref.Contains(StringTable.zd(1595431564))))
                {
                    // The href is non-empty, but it contains neither manifest type value (entries
                    // 1595431558 and 1595431564); the comparison is case-sensitive.
                    string sequenceFormatLog = StringTable.zd(1595466534) + logMessageExpanded;
                    AppendMessageIfNotNull(sequenceInput, sequenceFormatLog, MessageSeverity.Error, metaLeafID);
                }
                #endregion

                #region "sequenceOpPath"   
                // The operation must equal one of two allowed values; any other value, including
                // empty, is reported, and the checks continue.
                if (!TextOption.TextEquals(metaLeafOperation, StringTable.zd(1595416781)) && !TextOption.TextEquals(metaLeafOperation, StringTable.zd(1595431748)))
                {
                    string sequenceOpPathLog = StringTable.zd(1595473145) + metaLeafOperation + StringTable.zd(1595473024) + logMessageExpanded;
                    AppendMessageIfNotNull(sequenceOperation, sequenceOpPathLog, MessageSeverity.Error, metaLeafID);
                }
                #endregion

                #region "sequenceOpPath2"
                // For this operation value, CheckSequenceGap must return exactly 1. Any other
                // count is reported with the modification text it gives back through its out
                // parameter.
                if (TextOption.TextEquals(metaLeafOperation, StringTable.zd(1595431748)))
                {
                    string metaLeafModification = null;
                    int numFp = GetFrameState().CheckSequenceGap(metaLeafPath, metaLeafChecksum, out metaLeafModification);
                    if (numFp != 1)
                    {
                        string currentMessage = metaLeafModification + StringTable.zd(1595420121) + logMessageExpanded;
                        AppendMessageIfNotNull(sequenceOperation, currentMessage, MessageSeverity.Error, metaLeafID);
                    }
                }
                #endregion


                // The manifest path is resolved against the sequence folder. It is only validated
                // against its DTD if it exists there.
                string seqInFile = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, metaLeafPath);

                bool seqInFileExists = FileSystemOptions.VerifyFileExists(seqInFile);
                bool xmlFileDtd = false;

                if (seqInFileExists)
                {
                    XMLValidator xmlDtdValidator = new XMLValidator();
                    xmlFileDtd = xmlDtdValidator.ValidateXMLConfirmsToDTD(seqInFile);
                }

                #region "manifestDtdFail"
                // A missing file or a DTD failure stops the checks for this leaf, because the
                // steps below need to load and read the document.
                if (!seqInFileExists)
                {
                    string manifestDtdFailLog = StringTable.zd(1595473038) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceExists, manifestDtdFailLog, MessageSeverity.Error, metaLeafID);

                    continue;
                }

                if (!xmlFileDtd)
                {
                    string manifestDtdFailLog2 = StringTable.zd(1595472982) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceManifest, manifestDtdFailLog2, MessageSeverity.Error, metaLeafID);

                    // On a DTD failure the leaf is also reported under sequenceNotMissDoc, with
                    // the path placed in its own message text.
                    string manifestDtdFailLog3 = StringTable.zd(1595472995) + metaLeafPath + StringTable.zd(1595472917);
                    AppendMessageIfNotNull(sequenceNotMissDoc, manifestDtdFailLog3, MessageSeverity.Error, metaLeafID);

                    continue;
                }
                #endregion

                string innerText = XMLQuery.GetEctdLeafTitle(metaLeafCurrent);
                string innerTextOper = null;
                string innerTextManifest = null;

                // The file has already passed the DTD check, but Load can still throw; that
                // exception is caught by the handler for this leaf.
                XmlDocument inputDoc = new XmlDocument();
                inputDoc.Load(seqInFile);

                // The root attribute read here decides which element layout is read, which flag is
                // set, and the type checks further down.
                string xmlDocType = XMLQuery.GetAttribute(inputDoc.DocumentElement, StringTable.zd(1595437837));

                List<XmlNode> allChildNodes = null;

                List<XmlNode> manifestLeaves = null;

                List<XmlNode> allOperationAttributes = null;

                bool manifestXML = false;

                // This layout reads the header and request text from one child of the root and the
                // entries from another. If a child is missing, the InnerText access throws and the
                // catch reports it.
                if (TextOption.TextEquals(xmlDocType, StringTable.zd(1595431558)))
                {
                    // manifestXML changes how each entry's ID is found later: from a typed child
                    // here, from the href for the other layout.
                    bona = true;
                    manifestXML = true;

                    XmlNode changeRequestNode = XMLQuery.GetSingleChild(inputDoc.DocumentElement, StringTable.zd(1595427831));

                    XmlNode changeRequestHeader = XMLQuery.GetSingleChild(changeRequestNode, StringTable.zd(1595427821));
                    XmlNode requestID = XMLQuery.GetSingleChild(changeRequestNode, StringTable.zd(1595419933));

                    innerTextOper = changeRequestHeader.InnerText;
                    innerTextManifest = requestID.InnerText;

                    XmlNode manifestNode = XMLQuery.GetSingleChild(inputDoc.DocumentElement, StringTable.zd(1595427742));

                    allChildNodes = XMLQuery.GetMultipleChildren(manifestNode, StringTable.zd(1595417289));
                    manifestLeaves = XMLQuery.GetMultipleChildren(manifestNode, StringTable.zd(1595427721));

                    allOperationAttributes = XMLQuery.GetMultipleChildren(changeRequestNode, StringTable.zd(1595431858));
                }
                else
                {
                    // Every root type other than entry 1595431558 falls into this layout,
                    // including empty and unknown types; only entry 1595431564 sets us.
                    if (TextOption.TextEquals(xmlDocType, StringTable.zd(1595431564)))
                    {
                        us = true;
                    }

                    XmlNode mrNode = XMLQuery.GetSingleChild(inputDoc.DocumentElement, StringTable.zd(1595431524));

                    XmlNode mrHeader = XMLQuery.GetSingleChild(mrNode, StringTable.zd(1595443928));
                    XmlNode mrCode = XMLQuery.GetSingleChild(mrNode, StringTable.zd(1595419933));

                    // Only this layout trims the header text, so surrounding whitespace can make
                    // the later case-sensitive compares differ between the two layouts.
                    innerTextOper = mrHeader.InnerText.Trim();
                    innerTextManifest = mrCode.InnerText;

                    XmlNode bodyXMLMR = XMLQuery.GetSingleChild(inputDoc.DocumentElement, StringTable.zd(1595473340));
                    allChildNodes = XMLQuery.GetMultipleChildren(bodyXMLMR, StringTable.zd(1595417289));
                    manifestLeaves = XMLQuery.GetMultipleChildren(bodyXMLMR, StringTable.zd(1595427721));
                    allOperationAttributes = XMLQuery.GetMultipleChildren(mrNode, StringTable.zd(1595431858));
                }

                #region "manifestReqIdCheck & manifestReqIdCheckRequestNo"
                // Empty request text and empty header text are each reported separately; the
                // checks still go on, because these values are used later.
                if (TextOption.IsEmpty(innerTextManifest))
                {
                    string manifestReqIdCheckLog = StringTable.zd(1595473233) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceManRef, manifestReqIdCheckLog, MessageSeverity.Error, metaLeafID);
                }

                if (TextOption.IsEmpty(innerTextOper))
                {
                    string manifestReqIdCheckRequestNoLog = StringTable.zd(1595473266) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceHeader, manifestReqIdCheckRequestNoLog, MessageSeverity.Error, metaLeafID);
                }
                #endregion

                #region "manifestOperTitleCheck"
                // The manifest's request text must equal the leaf title, including case.
                if (!TextOption.TextEqualsWithCase(innerTextManifest, innerText))
                {
                    string manifestOperTitleCheckLog = StringTable.zd(1595473170) + innerTextManifest + StringTable.zd(1595473153) + innerText + StringTable.zd(1595473024) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceLogicalTitle, manifestOperTitleCheckLog, MessageSeverity.Error, metaLeafID);
                }
                #endregion

                #region "manifestStatusCheck"
                // The type checks form one chain: an empty type, an unknown type, or a known type
                // missing from the href each raise a different message.
                if (TextOption.IsEmpty(xmlDocType))
                {
                    string manifestStatusCheckLog2 = StringTable.zd(1595473208) + logMessageShortened;
                    AppendMessageIfNotNull(sequenceLogicalType, manifestStatusCheckLog2, MessageSeverity.Error, metaLeafID);
                }
                else
                {
                    if (!TextOption.TextEquals(xmlDocType, StringTable.zd(1595431558)) && (!TextOption.TextEquals(xmlDocType, StringTable.zd(1595431564))))
                    {
                        string manifestStatusCheckLog = StringTable.zd(1595473627) + xmlDocType + StringTable.zd(1595473651) + logMessageShortened;
                        AppendMessageIfNotNull(sequenceDocTypeInvalid, manifestStatusCheckLog, MessageSeverity.Error, metaLeafID);
                    }
                    else
                    {
                        // String.Contains is ordinal and case-sensitive, so the href must carry
                        // the type value exactly as it appears in the root attribute.
                        if (!metaLeafHref.Contains(xmlDocType))
                        {
                            string manifestStatusCheckLog2 = StringTable.zd(1595473636) + xmlDocType + StringTable.zd(1595473556) + metaLeafHref + StringTable.zd(1595473024) + logMessageExpanded;
                            AppendMessageIfNotNull(sequenceDocTypeHref, manifestStatusCheckLog2, MessageSeverity.Error, metaLeafID);
                        }
                    }
                }
                #endregion

                // Per-manifest counts of the four known operation types; they start at zero for
                // every leaf and feed the count rules below.
                int manifestLeafCountTA = 0;
                int manifestLeafCountAA = 0;
                int manifestLeafCountSPT = 0;
                int manifestLeafCountER = 0;

                #region "manifestOpTypeEtcCheck"
                // Each operation child is counted by its `type` attribute. An unknown type is
                // reported and skips the value check for that child.
                for (int iOp = 0; iOp < allOperationAttributes.Count; ++iOp)
                {
                    XmlNode currentOperationNode = allOperationAttributes[iOp];
                    string attOpType = XMLQuery.GetAttribute(currentOperationNode, StringTable.zd(1595417269));
                    string innerTextOp = currentOperationNode.InnerText;

                    #region "manifestOpCountCheck"
                    // The first matching type wins, and exactly one counter goes up per known
                    // child.
                    if (TextOption.TextEquals(attOpType, StringTable.zd(1595473434))) manifestLeafCountTA++;
                    else if (TextOption.TextEquals(attOpType, StringTable.zd(1595473412))) manifestLeafCountAA++;
                    else if (TextOption.TextEquals(attOpType, StringTable.zd(1595473465))) manifestLeafCountSPT++;
                    else if (TextOption.TextEquals(attOpType, StringTable.zd(1595473875))) manifestLeafCountER++;
                    else
                    {
                    string manifestOpCountCheckLog = StringTable.zd(1595473858) + attOpType + StringTable.zd(1595473535) + metaLeafPath + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(sequenceManOper, manifestOpCountCheckLog, MessageSeverity.Error, metaLeafID);
                        continue;
                    }
                    #endregion

                    // AreValuesPresent is given the root type, the child type and the child text;
                    // a false result is reported with both of the child's values.
                    bool validAttrValPair = AreValuesPresent(xmlDocType, attOpType, innerTextOp);

                    #region "manifestOpInOpCheck"
                    if (!validAttrValPair)
                    {
                        string manifestOpInOpCheckLog = StringTable.zd(1595473916) + innerTextOp + StringTable.zd(1595473823) + attOpType + StringTable.zd(1595473535) + metaLeafPath + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sequenceManOper, manifestOpInOpCheckLog, MessageSeverity.Error, metaLeafID);
                    }
                    #endregion
                }
                #endregion

                // The count rules are keyed on the parent name's prefix. Only the first matching
                // prefix in the chain applies, and a parent matching none of them has no count
                // rule.
                string manifestOpCountCheckString = StringTable.zd(1595473846) + metaLeafPath + StringTable.zd(1595473732) + currentParent + StringTable.zd(1595473790);
                bool outputType2Match = currentParent.StartsWith(StringTable.zd(1595473689));

                #region "manifestOpCountCheck"
                // For example, with a parent on the first prefix, 2 children of the first type and
                // 0 of the second, the rule fails and one message is raised.
                if (outputType2Match)
                {
                    if (manifestLeafCountAA <= 0 || manifestLeafCountTA <= 0)
                    {
                        string opCountLog = manifestOpCountCheckString + StringTable.zd(1595473672);
                        AppendMessageIfNotNull(sequenceManOper, opCountLog, MessageSeverity.Error, metaLeafID);
                    }
                }
                else
                {
                    // The second prefix needs at least one of each of three types; with counts 2,
                    // 1 and 0, one message is raised.
                    bool outputType2Match2 = currentParent.StartsWith(StringTable.zd(1595473710));
                    if (outputType2Match2)
                    {
                        if (manifestLeafCountTA <= 0 || manifestLeafCountAA <= 0 || manifestLeafCountER <= 0)
                        {
                            string opCountLog = manifestOpCountCheckString + StringTable.zd(1595472089);
                            AppendMessageIfNotNull(sequenceManOper, opCountLog, MessageSeverity.Error, metaLeafID);
                        }
                    }
                    else
                    {
                        // The third prefix needs only one type; the fourth, below, needs only the
                        // remaining type.
                        bool outputType2Match3 = currentParent.StartsWith(StringTable.zd(1595472107));
                        if (outputType2Match3)
                        {
                            if (manifestLeafCountTA <= 0)
                            {
                                string opCountLog = manifestOpCountCheckString + StringTable.zd(1595472024);
                                AppendMessageIfNotNull(sequenceManOper, opCountLog, MessageSeverity.Error, metaLeafID);
                            }
                        }
                        else
                        {
                            bool outputType2Match4 = currentParent.StartsWith(StringTable.zd(1595472008));
                            if (outputType2Match4)
                            {
                                if (manifestLeafCountSPT <= 0)
                                {
                                    string opCountLog = manifestOpCountCheckString + StringTable.zd(1595472059);
                                    AppendMessageIfNotNull(sequenceManOper, opCountLog, MessageSeverity.Error, metaLeafID);
                                }
                            }
                        }
                    }
                }
                #endregion

                // Every operation except the one at entry 1595416781 is checked here, so the value
                // checked by CheckSequenceGap above also goes through this check.
                if (!TextOption.TextEquals(metaLeafOperation, StringTable.zd(1595416781)))
                {
                    string attSeqNum = null;
                    string attSeqNumPath = null;
                    string attSeqNumText = null;
                    // ValidateSequenceFile must return exactly 1. Only then are its out values
                    // trusted for the text comparison in the else branch.
                    int numFp = GetFrameState().ValidateSequenceFile(metaLeafPath, metaLeafChecksum, out attSeqNumPath, out attSeqNum, out attSeqNumText);
                    if (numFp != 1)
                    {
                        string lsmlathdAttSeqNumLog = attSeqNumPath + StringTable.zd(1595420121) + logMessageExpanded;
                        AppendMessageIfNotNull(sequenceSeq, lsmlathdAttSeqNumLog, MessageSeverity.Error, metaLeafID);
                    }
                    else
                    {
                        // The header text must equal the text returned for the referenced
                        // sequence, including case; the message shows both sequence numbers with
                        // their texts.
                        if (!TextOption.TextEqualsWithCase(innerTextOper, attSeqNumText))
                        {
                            string lsmlathdAttSeqIdNotMatchLog = StringTable.zd(1595471955) + GetContext().sequenceInfo.sequenceNum + StringTable.zd(1595471984) + innerTextOper + StringTable.zd(1595432681);
                            lsmlathdAttSeqIdNotMatchLog += StringTable.zd(1595471997) + attSeqNum + StringTable.zd(1595471984) + attSeqNumText + StringTable.zd(1595432681);
                            lsmlathdAttSeqIdNotMatchLog += StringTable.zd(1595420121) + logMessageShortened;
                            AppendMessageIfNotNull(sequenceSeq, lsmlathdAttSeqIdNotMatchLog, MessageSeverity.Error, metaLeafID);
                        }
                    }
                }

                // An empty or null entry list skips all per-entry checks and raises the no-entries
                // message instead.
                if (allChildNodes != null && allChildNodes.Count > 0)
                {
                    for (int iChild = 0; iChild < allChildNodes.Count; ++iChild)
                    {
                        XmlNode currentChildNode = allChildNodes[iChild];
                        string manifestManId = null;
                        // The entry href is read up front and appears in most per-entry messages,
                        // even when it is empty.
                        string manifestManHref = XMLQuery.GetEctdLeafHref(currentChildNode);

                        ValLeafFileMetadata leafFileManRef = null;
                        // With the manifestXML layout, the ID is the trimmed text of a child with
                        // the identifier type; with the other layout, the href itself serves as
                        // the ID.
                        if (manifestXML)
                        {
                            XmlNode manifestIdentifierNode = XMLQuery.GetSingleChildWithAttribute(currentChildNode, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595431808));

                            if (manifestIdentifierNode != null)
                            {
                                manifestManId = manifestIdentifierNode.InnerText.Trim();
                            }

                            // This check applies to the manifestXML layout only; a missing title
                            // child and an empty href add their own text parts to a single
                            // message.
                            List<XmlNode> manifestTitles = XMLQuery.GetMultipleChildren(currentChildNode, StringTable.zd(1595417226));
                            if (manifestTitles.Count <= 0 || TextOption.IsEmpty(manifestManHref))
                            {
                                string manifestHrefEmptyLog = string.Empty;
                                if (manifestTitles.Count <= 0) manifestHrefEmptyLog = StringTable.zd(1595471881);
                                if (TextOption.IsEmpty(manifestManHref)) manifestHrefEmptyLog += StringTable.zd(1595471917);
                                manifestHrefEmptyLog = manifestHrefEmptyLog + StringTable.zd(1595472383) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                                AppendMessageIfNotNull(sequenceManHref, manifestHrefEmptyLog, MessageSeverity.Error, metaLeafID);
                            }
                        }
                        else
                        {
                            manifestManId = manifestManHref;
                        }

                        // The ID is split at the last separator (entry 1595425152): text after it
                        // is the file part, text before it is the anchor. An ID with no separator,
                        // or with the separator only at position 0, leaves both parts null.
                        int lastIndex = manifestManId != null ? manifestManId.LastIndexOf(StringTable.zd(1595425152)) : -1;

                        string manifestManIdFile = null;
                        string manifestManIdAnchor = null;

                        if (lastIndex > 0)
                        {
                            manifestManIdFile = manifestManId.Substring(lastIndex + 1);
                            manifestManIdAnchor = manifestManId.Substring(0, lastIndex);
                        }

                        // The anchor is resolved against the manifest's own folder and
                        // canonicalized, and must name the submission's index file; any other
                        // target is reported.
                        if (manifestManIdAnchor != null)
                        {
                            string seqInFolderPath = PathOptions.GetFolderPath(seqInFile);
                            string manifestCombinedPath = PathOptions.Combine(seqInFolderPath, manifestManIdAnchor);
                            string manifestCombinedPathCanon = PathOptions.GetCanonicalPath(manifestCombinedPath);
                            // PathEquals is used here rather than a plain string compare, so how
                            // it treats case and separators decides this check.
                            bool manifestCombinedPathCanon2 = !PathOptions.PathEquals(manifestCombinedPathCanon, GetSubmissionFrame().indexXMLPath);

                            if (manifestCombinedPathCanon2)
                            {
                                string manManIdErrorLog = StringTable.zd(1595472260) + manifestManId + StringTable.zd(1595472291) + outputType + StringTable.zd(1595432681);
                                if (manifestXML)
                                {
                                    manManIdErrorLog = StringTable.zd(1595472201) + manifestManId + StringTable.zd(1595472291) + outputType + StringTable.zd(1595432681);
                                }
                                AppendMessageIfNotNull(sequenceManId, manManIdErrorLog, MessageSeverity.Error, metaLeafID);
                            }
                        }

                        #region "manifestManId"
                        // A missing file part falls into the else branch and is reported as a
                        // missing ID, with wording that depends on the layout.
                        if (!TextOption.IsEmpty(manifestManIdFile))
                        {
                            // The ID is recorded before it is resolved, so even an ID that matches
                            // no leaf excludes a leaf with that ID from the unreferenced report.
                            if (!encounteredIDsDict.ContainsKey(manifestManIdFile))
                            {
                                encounteredIDsDict.Add(manifestManIdFile, string.Empty);
                            }

                            // The lookup goes through regionLeafNodes, so a referenced ID has to
                            // belong to one of the two regional modules.
                            if (!regionLeafNodes.ContainsKey(manifestManIdFile))
                            {
                                string manManIdErrorLog = StringTable.zd(1595472225) + manifestManIdFile + StringTable.zd(1595472148) + outputType + StringTable.zd(1595472178);
                                AppendMessageIfNotNull(sequenceManId, manManIdErrorLog, MessageSeverity.Error, metaLeafID);
                            }
                            else
                            {
                                // leafFileManRef stays null unless this branch runs, and the
                                // file-match check below requires it.
                                leafFileManRef = regionLeafNodes[manifestManIdFile];

                                string leafFileOperation = XMLQuery.GetAttribute(leafFileManRef.Leaf, StringTable.zd(1595419064));

                                string leafFileHref = XMLQuery.GetEctdLeafHref(leafFileManRef.Leaf);

                                // A reference to a leaf whose operation equals entry 1595418969 is
                                // reported, but the rest of the checks on that reference still
                                // run.
                                if (TextOption.TextEquals(leafFileOperation, StringTable.zd(1595418969)))
                                {
                                    string manManIdErrorLog = StringTable.zd(1595472601) + manifestManIdFile + StringTable.zd(1595472622) + outputType + StringTable.zd(1595432681);
                                    AppendMessageIfNotNull(sequenceManId, manManIdErrorLog, MessageSeverity.Error, metaLeafID);
                                }

                                leafFileHref = leafFileHref.ToLower().Trim();

                                // A reference whose target file passes the same prefix and suffix
                                // test as the manifest itself is reported; a manifest may not
                                // reference another file of its own kind.
                                bool leafFileHrefCheck = PathOptions.GetLowestPathEntry(leafFileHref).StartsWith(StringTable.zd(1595431579)) && leafFileHref.EndsWith(StringTable.zd(1595419021));
                                if (leafFileHrefCheck)
                                {
                                    string manManIdErrorLogType = PathOptions.GetLowestPathEntry(leafFileHref);
                                    string manManIdErrorLog = StringTable.zd(1595472563) + manManIdErrorLogType + StringTable.zd(1595472551) + manifestManIdFile + StringTable.zd(1595472469) + outputType + StringTable.zd(1595432681);
                                    AppendMessageIfNotNull(sequenceManSPath, manManIdErrorLog, MessageSeverity.Error, metaLeafID);
                                }
                            }
                        }
                        else
                        {
                            string manManIdErrorLog = StringTable.zd(1595472490) + outputType + StringTable.zd(1595432681);
                            if (manifestXML)
                            {
                                manManIdErrorLog = StringTable.zd(1595472417) + outputType + StringTable.zd(1595432681);
                            }
                            AppendMessageIfNotNull(sequenceManId, manManIdErrorLog, MessageSeverity.Error, metaLeafID);
                        }
                        #endregion

                        // Checksum children are counted: more than one and none are separate
                        // errors, and exactly one passes both.
                        List<XmlNode> allManChildren = XMLQuery.GetMultipleChildren(currentChildNode, StringTable.zd(1595417203));
                        if (allManChildren.Count > 1)
                        {
                            string manyChildrenLog = StringTable.zd(1595472889) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sequenceManCsMany, manyChildrenLog, MessageSeverity.Error, metaLeafID);
                        }

                        if (allManChildren.Count <= 0)
                        {
                            string noChildrenLog = StringTable.zd(1595472781) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sequenceManCs, noChildrenLog, MessageSeverity.Error, metaLeafID);
                        }

                        // If several children match, the last matching type wins for
                        // attChecksumType and attDescType; the booleans only record that at least
                        // one matched.
                        bool checkType = false;
                        string attChecksumType = null;
                        string attDescType = null;
                        bool manifestFileMatch = false;
                        int iManSuppChild = 0;
                        for (; iManSuppChild < allManChildren.Count; ++iManSuppChild)
                        {
                            XmlNode currentManChildNode = allManChildren[iManSuppChild];
                            string tmpAttChType = XMLQuery.GetAttribute(currentManChildNode, StringTable.zd(1595417269));
                            string tmpAttChksum = XMLQuery.GetAttribute(currentManChildNode, StringTable.zd(1595417178));

                            // One child can set both flags if its type is a key in both
                            // dictionaries.
                            if (statusKeys.ContainsKey(tmpAttChType))
                            {
                                attChecksumType = tmpAttChType;
                                checkType = true;
                            }

                            if (codeKeys.ContainsKey(tmpAttChType))
                            {
                                attDescType = tmpAttChType;
                                manifestFileMatch = true;
                            }

                            // Every child is checked this way, whether or not its type was found
                            // in either dictionary.
                            bool validMatch = AreBothNonEmpty(xmlDocType, tmpAttChType, tmpAttChksum);

                            #region "manifestChecksumTypeMatch"
                            if (!validMatch)
                            {
                                string manifestChecksumTypeMatchLog = StringTable.zd(1595472735) + tmpAttChType + StringTable.zd(1595472759) + tmpAttChksum + StringTable.zd(1595472744) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                                AppendMessageIfNotNull(sequenceManCs, manifestChecksumTypeMatchLog, MessageSeverity.Error, metaLeafID);
                            }
                            #endregion
                        }

                        #region "manManDescNotMatch"
                        // Once a checksum-type child exists, the entry also needs a child with the
                        // type from entry 1595417248 and non-empty text; an absent child counts as
                        // empty.
                        if (checkType)
                        {
                            XmlNode checkSumNode = XMLQuery.GetSingleChildWithAttribute(currentChildNode, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595417248));
                            string description = null;

                            if (checkSumNode != null)
                            {
                                description = checkSumNode.InnerText;
                            }

                            if (TextOption.IsEmpty(description))
                            {
                                string manManDescNotMatchLog = StringTable.zd(1595472652) + attChecksumType + StringTable.zd(1595471071) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                                AppendMessageIfNotNull(sequenceManDescEmpty, manManDescNotMatchLog, MessageSeverity.Error, metaLeafID);
                            }
                        }
                        #endregion

                        #region "manManFileMis"
                        // The file check runs only when the entry has a file-match child and its
                        // ID resolved to a regional leaf.
                        if (manifestFileMatch)
                        {
                            if (leafFileManRef != null)
                            {
                                string fileForManifest = XMLQuery.GetEctdLeafHref(leafFileManRef.Leaf);
                                bool chkMan = !TextOption.IsEmpty(fileForManifest);
                                if (chkMan)
                                {
                                    // The referenced leaf's href must contain its module, a
                                    // separator, the header text and a closing separator. The
                                    // compare is case-sensitive, so a different case in the header
                                    // fails it.
                                    string urlFilePath = leafFileManRef.Module + StringTable.zd(1595471102) + innerTextOper + StringTable.zd(1595420113);
                                    bool cmpTaFile = !fileForManifest.Contains(urlFilePath);
                                    if (cmpTaFile)
                                    {
                                        string manManFileMisLog = StringTable.zd(1595471087) + fileForManifest + StringTable.zd(1595471028) + fileForManifest + StringTable.zd(1595470934) + manifestManHref + StringTable.zd(1595470961) + attDescType + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                                        AppendMessageIfNotNull(sequenceManFile, manManFileMisLog, MessageSeverity.Error, metaLeafID);
                                    }
                                }
                            }
                        }
                        #endregion

                        // If a child of this name is present on an entry, that is reported under
                        // sequenceManDesc.
                        XmlNode descriptionNode = XMLQuery.GetSingleChild(currentChildNode, StringTable.zd(1595419933));
                        #region "manifestDescAbsent"
                        if (descriptionNode != null)
                        {
                            string manifestDescAbsentLog = StringTable.zd(1595470948) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sequenceManDesc, manifestDescAbsentLog, MessageSeverity.Error, metaLeafID);
                        }
                        #endregion

                        #region "manifestDirExcl"
                        // Order check: the node right after the last checksum child must not be
                        // named by entry 1595417226; nodes of that name are expected to come
                        // before the checksum children.
                        if (allManChildren.Count > 0)
                        {
                            XmlNode lastElement = allManChildren[allManChildren.Count - 1];

                            if (lastElement.NextSibling != null && TextOption.TextEquals(lastElement.NextSibling.Name, StringTable.zd(1595417226)))
                            {
                                string manifestDirExclLog = StringTable.zd(1595470900) + manifestManHref + StringTable.zd(1595472275) + outputType + StringTable.zd(1595432681);
                                AppendMessageIfNotNull(sequenceManOrder, manifestDirExclLog, MessageSeverity.Error, metaLeafID);
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Reached when the manifest has no entries at all.
                    string manifestRegionMissingLog = StringTable.zd(1595472563) + outputType + StringTable.zd(1595471337);
                    AppendMessageIfNotNull(sequenceNoLeaves, manifestRegionMissingLog, MessageSeverity.Error, metaLeafID);
                }

                // A manifest with one or more children of the name at entry 1595427721 is reported
                // once, not once per child.
                if (manifestLeaves.Count > 0)
                {
                    string manifestLeavesLog = StringTable.zd(1595471275) + outputType + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(sequenceManLeaves, manifestLeavesLog, MessageSeverity.Error, metaLeafID);
                }

                // Both segments come from the loaded document and are resolved against the
                // manifest's folder. Each must stay under its own root inside the sequence folder.
                string firstSegment = ExtractFirstSegment(inputDoc);
                string segmentAfterTag = ExtractSegmentAfterTag(inputDoc);
                string inputFolder = PathOptions.GetFolderPath(seqInFile);

                if (TextOption.IsEmpty(firstSegment))
                {
                    string firstSegmentLog = StringTable.zd(1595471231) + metaLeafPath + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(sequencePath, firstSegmentLog, MessageSeverity.Error, metaLeafID);
                }
                else
                {
                    // The containment test is a plain, case-sensitive string-prefix check on the
                    // canonical path. A sibling folder whose name starts with the root text would
                    // also pass it.
                    string firstRoot = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595471133));
                    string firstCombined = PathOptions.Combine(inputFolder, firstSegment);
                    string firstCanon = PathOptions.GetCanonicalPath(firstCombined);
                    if (!firstCanon.StartsWith(firstRoot))
                    {
                        string firstOutsideLog = StringTable.zd(1595471116) + metaLeafPath + StringTable.zd(1595471566) + firstSegment + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sequencePathOutside, firstOutsideLog, MessageSeverity.Error, metaLeafID);
                    }
                }

                if (TextOption.IsEmpty(segmentAfterTag))
                {
                    string segmentLog = StringTable.zd(1595471590) + metaLeafPath + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(sequenceRegionPath, segmentLog, MessageSeverity.Error, metaLeafID);
                }
                else
                {
                    // The second segment has its own root, and it must also exist on disk. A path
                    // outside the root is reported, and its existence is then not checked.
                    string segmentRoot = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
                    string segmentCombined = PathOptions.Combine(inputFolder, segmentAfterTag);
                    string segmentCanon = PathOptions.GetCanonicalPath(segmentCombined);
                    if (!segmentCanon.StartsWith(segmentRoot))
                    {
                        string segmentOutsideLog = StringTable.zd(1595471548) + metaLeafPath + StringTable.zd(1595471463) + segmentAfterTag + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sequenceRegionFile, segmentOutsideLog, MessageSeverity.Error, metaLeafID);
                    }
                    else if (!FileSystemOptions.VerifyFileExists(segmentCanon))
                    {
                        // Both the outside-root failure and the missing-file failure report under
                        // sequenceRegionFile, with different message text.
                        string segmentMissingLog = StringTable.zd(1595471366) + segmentAfterTag + StringTable.zd(1595471413) + metaLeafPath + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sequenceRegionFile, segmentMissingLog, MessageSeverity.Error, metaLeafID);
                    }
                }
            }
            catch (Exception)
            {
                // Read, parse and null-dereference failures all end up here. The exception itself
                // is discarded; only the leaf context goes into the message.
                string errorMessage = StringTable.zd(1595471812) + logMessageExpanded;
                AppendMessageIfNotNull(sequenceManifest, errorMessage, MessageSeverity.Error, metaLeafID);
            }
        }

        // Runs after every leaf has been bucketed, so each bucket is complete. Every path listed
        // has at least two leaves.
        for (int iLeaf = 0; iLeaf < sequenceLogicalParentIds.Count; ++iLeaf)
        {
            string logParentID = sequenceLogicalParentIds[iLeaf];
            List<ValLeafFileMetadata> lefList = leafPerFileRef[logParentID];

            string logParentValue = string.Empty;
            string refLowestPathEntry = PathOptions.GetLowestPathEntry(logParentID);
            // The parent names of all leaves sharing the path are joined in leaf order. For
            // example, parents P1, P2 and P3 give P1, P2 and P3 joined by the separator at entry
            // 1595420121.
            for (int counter = 0; counter < lefList.Count; ++counter)
            {
                ValLeafFileMetadata lefData = lefList[counter];
                string parentName = XMLQuery.GetEctdLogicalParentName(lefData.Leaf);
                if (counter == 0)
                {
                    logParentValue = parentName;
                }
                else
                {
                    logParentValue = logParentValue + StringTable.zd(1595420121) + parentName;
                }
            }

            // Reported as Info with no leaf ID, once per duplicated path, naming only the last
            // path segment.
            string parentLogValue = StringTable.zd(1595471768) + refLowestPathEntry + StringTable.zd(1595471752) + logParentValue;

            AppendMessageIfNotNull(sequenceLogicalDup, parentLogValue, MessageSeverity.Info, null);
        }

        // Reports leaves that passed the regional filter but that no manifest ID referenced. This
        // depends on encounteredIDsDict being complete, which is why it runs after the main loop.
        for (int iLeaf = 0; iLeaf < nonFalsePositiveLeaves.Count; ++iLeaf)
        {
            ValLeafFileMetadata metaLeaf = nonFalsePositiveLeaves[iLeaf];
            XmlNode metaLeafCurrent = metaLeaf.Leaf;

            string metaLeafID = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595418605));
            string metaLeafHref = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595418391));
            string metaLeafOperation = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595419064));
            string metaLeafPath = XMLQuery.GetAttribute(metaLeafCurrent, StringTable.zd(1595419048));

            string currentParent = XMLQuery.GetEctdLogicalParentName(metaLeafCurrent);  
            string outputType = string.Empty;

            // With an empty path, outputType stays empty, so the prefix test below fails and the
            // leaf is not skipped on that ground.
            if (!TextOption.IsEmpty(metaLeafPath))
            {
                outputType = PathOptions.GetLowestPathEntry(metaLeafPath);
                outputType = outputType.ToLower();
            }

            // Leaves that are themselves manifest files are skipped; they are the ones that
            // reference other leaves.
            bool beginsWithUs = outputType.StartsWith(StringTable.zd(1595431579)) && outputType.EndsWith(StringTable.zd(1595419021));
            if (beginsWithUs) continue;

            // Leaves whose operation equals entry 1595418969 need no reference.
            bool isOperationDelete = TextOption.TextEquals(metaLeafOperation, StringTable.zd(1595418969));

            if (isOperationDelete) continue;

            // The leaf ID is compared with the file parts collected from the manifests, using the
            // dictionary's default ordinal comparison.
            bool encounteredContainKey = encounteredIDsDict.ContainsKey(metaLeafID);

            if (encounteredContainKey) continue;

            string manifestMissingNonBluFileReqLog = StringTable.zd(1595466644) + metaLeafID + StringTable.zd(1595466628) + metaLeafPath + StringTable.zd(1595466726) + currentParent + StringTable.zd(1595468253) + metaLeaf.Module;
            string manifestMissingNonBluFileReqLog2 = StringTable.zd(1595471701) + manifestMissingNonBluFileReqLog;

            AppendMessageIfNotNull(sequenceNotMissDoc, manifestMissingNonBluFileReqLog2, MessageSeverity.Error, metaLeafID);
        }

        // Both manifest types appeared in this submission; this adds an Info message with no leaf
        // attached.
        if (us && bona)
        {
            AppendMessageIfNotNull(sequenceIndexDup, StringTable.zd(1595471719), MessageSeverity.Info, null);
        }

        // Both checksum branches read from the same repository node, chosen by type entry
        // 1595423931 from the checksum list in settings.
        XmlDocument checksumXML = GetSettingsFrame().GetChecksumListXML();
        XmlNode repositoryChildNode = XMLQuery.GetSingleChildWithAttribute(checksumXML.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));

        ChecksumOptions checksumOptions = new ChecksumOptions();

        #region "seqInFileIdenCompalash"
        // For the bona type, every listed file that has an expected value and exists on disk is
        // hashed. A mismatch is reported as Info. A missing file or an empty expected value is
        // skipped without a message.
        if (bona)
        {
            XmlNode beginChildNode = XMLQuery.GetSingleChildWithAttribute(repositoryChildNode, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431558));
            for (int iBegin = 0; iBegin < beginChildNode.ChildNodes.Count; ++iBegin)
            {
                XmlNode currentChildNode = beginChildNode.ChildNodes[iBegin];
                string attPropType = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595417269));
                string attPath = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595414385));
                string attValue = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(attValue)) continue;

                // pathCombined is used on disk; pathCombined2 is the path relative to the sequence
                // folder, used in the message.
                string pathCombined = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, attPath, attPropType);
                string pathCombined2 = PathOptions.Combine(attPath, attPropType);
                bool pathCombinedCheck = FileSystemOptions.VerifyFileExists(pathCombined);
                if (pathCombinedCheck)
                {
                    string checkSumMD5 = checksumOptions.GetMD5OfFile(pathCombined);
                    // TextEquals does the comparison, so how it handles letter case decides
                    // whether a hash written in a different case matches.
                    bool checkSumMD5Check = !TextOption.TextEquals(attValue, checkSumMD5);
                    if (checkSumMD5Check)
                    {
                        string message = StringTable.zd(1595470064) + pathCombined2 + StringTable.zd(1595471984) + checkSumMD5 + StringTable.zd(1595469970) + attValue + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sequenceIndexDup, message, MessageSeverity.Info, null);
                    }
                }
            }

        }
        #endregion

        #region "seqInFileIdenCompalase"
        // Same comparison for the us type, except that entries whose type equals entry 1595469984
        // are never reported one by one; they are judged as a group afterward.
        if (us)
        {
            // seqInFileMatchesCountName counts existing files of the special type;
            // seqInFileMatchesCount counts those whose hash matched.
            int seqInFileMatchesCountName = 0;
            int seqInFileMatchesCount = 0;
            XmlNode repositoryChildNodeName = XMLQuery.GetSingleChildWithAttribute(repositoryChildNode, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431564));
            XmlNode repositoryChildNodeName2 = null;
            for (int index = 0; index < repositoryChildNodeName.ChildNodes.Count; ++index)
            {
                XmlNode currentChildNode = repositoryChildNodeName.ChildNodes[index];
                string attPropType = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595417269));
                string attPath = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595414385));
                string attValue = XMLQuery.GetAttribute(currentChildNode, StringTable.zd(1595419074));

                string pathCombined;
                string pathCombined2;

                if (TextOption.IsEmpty(attValue))
                {
                    continue;
                }
                else
                {
                    pathCombined = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, attPath, attPropType);
                    pathCombined2 = PathOptions.Combine(attPath, attPropType);
                }

                // Only existing files count toward either counter; a missing file of the special
                // type is ignored.
                bool isUsPdf = TextOption.TextEquals(attPropType, StringTable.zd(1595469984));
                bool pathCombinedCheck = FileSystemOptions.VerifyFileExists(pathCombined);

                if (pathCombinedCheck)
                {
                    if (isUsPdf)
                    {
                        // Each existing special entry overwrites this reference, so it ends up
                        // holding the last one in document order.
                        repositoryChildNodeName2 = currentChildNode;
                        seqInFileMatchesCountName++;
                    }

                    string checkSumMD5 = checksumOptions.GetMD5OfFile(pathCombined);
                    bool checkSumMD5Check = !TextOption.TextEquals(attValue, checkSumMD5);
                    if (checkSumMD5Check)
                    {
                        // A mismatch on an ordinary entry is reported right away; a mismatch on
                        // the special type only leaves its match counter where it is.
                        if (!isUsPdf)
                        {
                            string message = StringTable.zd(1595470064) + pathCombined2 + StringTable.zd(1595471984) + checkSumMD5 + StringTable.zd(1595469970) + attValue + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sequenceIndexDup, message, MessageSeverity.Info, null);    
                        }
                    }
                    else
                    {
                        if (isUsPdf)
                        {
                            seqInFileMatchesCount++;
                        }
                    }
                }
            }

            // A single matching special file clears the group. For example, two existing special
            // files that both mismatch give counts 2 and 0, and one message names the second file.
            bool seqInFileMatchesCountCheck = seqInFileMatchesCountName > 0 && !(seqInFileMatchesCount > 0);
            if (seqInFileMatchesCountCheck)
            {
                XmlNode repositoryChildNode2 = repositoryChildNodeName2;
                string attPropType = XMLQuery.GetAttribute(repositoryChildNode2, StringTable.zd(1595417269));
                string attPath = XMLQuery.GetAttribute(repositoryChildNode2, StringTable.zd(1595414385));
                string attValue = XMLQuery.GetAttribute(repositoryChildNode2, StringTable.zd(1595419074));

                string pathCombinedPage = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, attPath, attPropType);
                string pathCombinedPage2 = PathOptions.Combine(attPath, attPropType);

                // The hash is computed again for the message, because the loop above kept no
                // per-entry hash values.
                string checkSumMD5 = checksumOptions.GetMD5OfFile(pathCombinedPage);

                string messageOutput = StringTable.zd(1595470064) + pathCombinedPage2 + StringTable.zd(1595471984) + checkSumMD5 + StringTable.zd(1595469970) + attValue + StringTable.zd(1595432681);
                AppendMessageIfNotNull(sequenceIndexDup, messageOutput, MessageSeverity.Info, null);
            }
        }
        #endregion
    }
}
