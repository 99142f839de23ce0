/*
 * Validates the envelope section of the submission's regional document and attaches each finding,
 * with a severity, to one of the rule nodes taken from the list passed in. The rule nodes are
 * looked up once from an index. Type and id checks then use only the first envelope, and several
 * of them can end the method early. Next come value checks across the document and against the
 * previous sequence, then per-envelope checks that also write fields on the shared submission
 * frame. Last come leaf-to-envelope checks and, for application types C and D, checks on the
 * regional file's location and name. Every message goes through AppendMessageIfNotNull together
 * with the rule node it belongs to.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// The nodes list is used only to build the rule-node index. The method has three early
    /// returns: when there are no envelopes, when a single envelope fails its type-specific id
    /// check, and when an envelope id repeats. Each of them skips all of the later value, leaf and
    /// file checks.
    /// </summary>
    public void RemoveDuplicates(List<XmlNode> nodes)
    {
        // Every rule node below is fetched from this index. Messages are attached to these rule
        // nodes, not to the submission XML being checked.
        Dictionary<string, XmlNode> index = BuildNodeIndex(nodes);
        XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
        XmlNode sequenceInUseNode = FindNodeByKey(index, StringTable.zd(1595441710));
        XmlNode sequenceFormatNode = FindNodeByKey(index, StringTable.zd(1595442078));
        XmlNode sequenceMismatchNode = FindNodeByKey(index, StringTable.zd(1595442114));
        XmlNode multipleRelatedNode = FindNodeByKey(index, StringTable.zd(1595447914));
        XmlNode regionalPreviousVersionNode = FindNodeByKey(index, StringTable.zd(1595449038));
        XmlNode regionalNextVersionNode = FindNodeByKey(index, StringTable.zd(1595449058));
        XmlNode ichPreviousVersionNode = FindNodeByKey(index, StringTable.zd(1595448982));
        XmlNode ichNextVersionNode = FindNodeByKey(index, StringTable.zd(1595448970));
        XmlNode relatedSequenceNode = FindNodeByKey(index, StringTable.zd(1595447874));
        XmlNode relatedSequenceSameNode = FindNodeByKey(index, StringTable.zd(1595447926));
        XmlNode typeAEnvelopeNode = FindNodeByKey(index, StringTable.zd(1595448022));
        XmlNode typeASpecialEnvelopeNode = FindNodeByKey(index, StringTable.zd(1595448010));
        XmlNode typeCDEnvelopeNode = FindNodeByKey(index, StringTable.zd(1595448062));
        XmlNode typeBEnvelopeNode = FindNodeByKey(index, StringTable.zd(1595447954));
        XmlNode valuePatternNode = FindNodeByKey(index, StringTable.zd(1595447942));
        XmlNode valueConsistencyNode = FindNodeByKey(index, StringTable.zd(1595447994));
        XmlNode valuePreviousNode = FindNodeByKey(index, StringTable.zd(1595447982));
        XmlNode leafEnvelopeNode = FindNodeByKey(index, StringTable.zd(1595447838));
        XmlNode leafEnvelopeOperationNode = FindNodeByKey(index, StringTable.zd(1595447858));
        XmlNode regionalFileMissingNode = FindNodeByKey(index, StringTable.zd(1595447846));
        XmlNode regionalFileNameNode = FindNodeByKey(index, StringTable.zd(1595448282));
        XmlNode submissionCodesNode = FindNodeByKey(index, StringTable.zd(1595448270));
        XmlNode submissionCodesPresentNode = FindNodeByKey(index, StringTable.zd(1595448290));
        XmlNode subCodesNode = FindNodeByKey(index, StringTable.zd(1595448214));
        XmlNode lifecycleCodesNode = FindNodeByKey(index, StringTable.zd(1595448202));
        XmlNode envelopeIdTypeNode = FindNodeByKey(index, StringTable.zd(1595448254));
        XmlNode submissionTypeListANode = FindNodeByKey(index, StringTable.zd(1595448146));
        XmlNode submissionTypeListBNode = FindNodeByKey(index, StringTable.zd(1595448134));
        // All envelope checks below run over the children of this single root element. When the
        // list is empty, the method reports and returns.
        XmlNode root = XMLQuery.GetSingleChild(regionDoc.DocumentElement, StringTable.zd(1595490170));
        List<XmlNode> envelopes = XMLQuery.GetMultipleChildren(root, StringTable.zd(1595427332));

        // With no envelope there is no application type to read, so the same message goes to all
        // four envelope-type rule nodes and the method stops.
        if (envelopes.Count == 0)
        {
            string message = StringTable.zd(1595484593);
            AppendMessageIfNotNull(typeAEnvelopeNode, message, MessageSeverity.Error, null);
            AppendMessageIfNotNull(typeASpecialEnvelopeNode, message, MessageSeverity.Error, null);
            AppendMessageIfNotNull(typeBEnvelopeNode, message, MessageSeverity.Error, null);
            AppendMessageIfNotNull(typeCDEnvelopeNode, message, MessageSeverity.Error, null);
            return;
        }

        // The application type, the submission type and the id used by the type checks come only
        // from the first envelope, even when there are several. The flags set here are also reused
        // by the application type C/D file checks at the end of the method.
        XmlNode envelope = envelopes[0];
        string applicationType = GetChildAttribute(envelope, StringTable.zd(1595427134), StringTable.zd(1595413216));
        bool isTypeA = TextOption.TextEquals(applicationType, StringTable.zd(1595490152));
        bool isTypeB = TextOption.TextEquals(applicationType, StringTable.zd(1595490078));
        bool isTypeC = TextOption.TextEquals(applicationType, StringTable.zd(1595490057));
        bool isTypeD = TextOption.TextEquals(applicationType, StringTable.zd(1595490086));
        string submissionType = GetChildAttribute(envelope, StringTable.zd(1595427118), StringTable.zd(1595413216));
        bool isSpecialSubmission = TextOption.TextEquals(submissionType, StringTable.zd(1595488474));
        string envelopeId = XMLQuery.GetAttribute(envelope, StringTable.zd(1595413167));

        // When there are several envelopes, neither branch returns. An A or B application type is
        // itself reported on the C/D rule node, and a C or D type still gets the reserved-id
        // check. Processing then goes on to the value and per-envelope checks.
        if (envelopes.Count > 1)
        {
            if (isTypeA || isTypeB)
            {
                AppendMessageIfNotNull(typeCDEnvelopeNode, string.Concat(StringTable.zd(1595488448), applicationType), MessageSeverity.Error, null);
            }
            if (isTypeC || isTypeD)
            {
                // This is the same three-value reserved set that the single-envelope B and C/D
                // branches use. The comparison is made with TextEqualsWithCase.
                bool reservedId = TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595431110)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489816)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489797));
                if (reservedId)
                {
                    AppendMessageIfNotNull(typeCDEnvelopeNode, string.Concat(StringTable.zd(1595488409), envelopeId, StringTable.zd(1595432681)), MessageSeverity.Error, null);
                }
            }
        }
        else if (isTypeA)
        {
            // A special type A submission must carry one specific id. A normal type A submission
            // may carry either of two ids. The special id, and the first of the two normal ids,
            // are both in the reserved set that is rejected for types B, C and D.
            if (isSpecialSubmission)
            {
                if (!TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489797)))
                {
                    AppendMessageIfNotNull(typeASpecialEnvelopeNode, string.Concat(StringTable.zd(1595488353), envelopeId, StringTable.zd(1595432681)), MessageSeverity.Error, null);
                    return;
                }
            }
            else if (!TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595431110)) && !TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595431116)))
            {
                AppendMessageIfNotNull(typeAEnvelopeNode, string.Concat(StringTable.zd(1595488754), envelopeId, StringTable.zd(1595432681)), MessageSeverity.Error, null);
                return;
            }
        }
        else if (isTypeB)
        {
            bool reservedId = TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595431110)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489816)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489797));
            if (reservedId)
            {
                AppendMessageIfNotNull(typeBEnvelopeNode, string.Concat(StringTable.zd(1595488673), envelopeId, StringTable.zd(1595432681)), MessageSeverity.Error, null);
                return;
            }
        }
        else if (isTypeC || isTypeD)
        {
            bool reservedId = TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595431110)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489816)) || TextOption.TextEqualsWithCase(envelopeId, StringTable.zd(1595489797));
            if (reservedId)
            {
                AppendMessageIfNotNull(typeCDEnvelopeNode, string.Concat(StringTable.zd(1595488409), envelopeId, StringTable.zd(1595432681)), MessageSeverity.Error, null);
                return;
            }
        }

        // Every node selected by this query must pass MatchesPattern and must equal the first
        // node's text, using an ordinal != comparison. For example, with the values X, Y, X there
        // is one consistency message, at the second node (first X, got Y). Index 0 is always
        // compared with itself, so it never produces a consistency message.
        XmlNodeList valueNodes = regionDoc.SelectNodes(StringTable.zd(1595488529));
        if (valueNodes.Count > 0)
        {
            string firstValue = valueNodes[0].InnerText;
            for (int i = 0; i < valueNodes.Count; i++)
            {
                string value = valueNodes[i].InnerText;
                if (!MatchesPattern(value))
                {
                    AppendMessageIfNotNull(valuePatternNode, string.Concat(StringTable.zd(1595488525), value), MessageSeverity.Error, null);
                }
                if (value != firstValue)
                {
                    AppendMessageIfNotNull(valueConsistencyNode, string.Concat(StringTable.zd(1595488550), firstValue, StringTable.zd(1595420121), value), MessageSeverity.Error, null);
                }
            }
            string previousSequence;
            // The true argument selects regional documents; the ICH checks further down pass
            // false. Only the first value is compared with the previous document's value, and the
            // message names the previous sequence. If there is no previous document, or the query
            // finds no node in it, this check is skipped.
            XmlDocument previousDoc = GetFrameState().GetLatestLowerDocument(true, out previousSequence);
            if (previousDoc != null)
            {
                XmlNode previousNode = previousDoc.SelectSingleNode(StringTable.zd(1595488529));
                if (previousNode != null)
                {
                    string previousValue = previousNode.InnerText;
                    if (!TextOption.TextEqualsWithCase(firstValue, previousValue))
                    {
                        AppendMessageIfNotNull(valuePreviousNode, string.Concat(StringTable.zd(1595488979), previousSequence, StringTable.zd(1595432606)), MessageSeverity.Error, null);
                    }
                }
            }
        }

        // envelopeIds works as a set: its values are unused. It outlives the loop so that the leaf
        // check can look up envelope ids. A repeated id is reported on all four type rule nodes
        // and the method returns, after the envelopes before it have already been fully checked.
        Dictionary<string, string> envelopeIds = new Dictionary<string, string>();
        for (int i = 0; i < envelopes.Count; i++)
        {
            envelope = envelopes[i];
            string id = XMLQuery.GetAttribute(envelope, StringTable.zd(1595413167));
            if (envelopeIds.ContainsKey(id))
            {
                string message = StringTable.zd(1595488992);
                AppendMessageIfNotNull(typeAEnvelopeNode, message, MessageSeverity.Error, null);
                AppendMessageIfNotNull(typeASpecialEnvelopeNode, message, MessageSeverity.Error, null);
                AppendMessageIfNotNull(typeBEnvelopeNode, message, MessageSeverity.Error, null);
                AppendMessageIfNotNull(typeCDEnvelopeNode, message, MessageSeverity.Error, null);
                return;
            }
            envelopeIds.Add(id, string.Empty);

            List<XmlNode> relatedSequences = XMLQuery.GetMultipleChildren(envelope, StringTable.zd(1595438031));
            string sequenceNumber = GetChildText(envelope, StringTable.zd(1595427502));
            List<string> lifecycleCodes = GetChildTexts(envelope, StringTable.zd(1595427514));
            string envelopeSubmissionType = GetChildAttribute(envelope, StringTable.zd(1595427118), StringTable.zd(1595413216));
            string submissionTypeCode = GetChildAttribute(envelope, StringTable.zd(1595427118), StringTable.zd(1595427551));
            string lifecycle = GetChildAttribute(envelope, StringTable.zd(1595452393), StringTable.zd(1595413216));
            XmlNode submissionNode = XMLQuery.GetSingleChild(envelope, StringTable.zd(1595427118));
            List<string> submissionCodes = GetChildTexts(submissionNode, StringTable.zd(1595426070));
            bool hasCodedType = submissionTypeCode == StringTable.zd(1595488935) || submissionTypeCode == StringTable.zd(1595488854);
            XmlNode subNode = XMLQuery.GetSingleChild(submissionNode, StringTable.zd(1595452400));
            List<string> subCodes = GetChildTexts(subNode, StringTable.zd(1595426070));
            string subText = GetChildText(envelope, StringTable.zd(1595452291));
            // The frame fields are overwritten on every pass. After the loop they hold the values
            // written for the last envelope that was processed.
            GetSubmissionFrame().envelopeAppNumber = string.Empty;
            // The lifecycle counts as a change when it equals neither of the two listed values.
            // This flag alone decides which related-sequence rules apply below.
            bool isLifecycleChange = !TextOption.TextEquals(lifecycle, StringTable.zd(1595462818)) && !TextOption.TextEquals(lifecycle, StringTable.zd(1595488836));
            GetSubmissionFrame().envelopeSubmissionType = envelopeSubmissionType;

            // A coded submission type is one whose code attribute equals one of two values. For
            // these, the code list is passed to the bool-returning BuildNodeIndex overload, and a
            // true result is reported. A submission type without a code must not list any codes at
            // all.
            if (hasCodedType)
            {
                if (BuildNodeIndex(submissionCodes))
                {
                    AppendMessageIfNotNull(submissionCodesNode, StringTable.zd(1595488887), MessageSeverity.Error, null);
                }
            }
            else if (submissionCodes.Count > 0)
            {
                AppendMessageIfNotNull(submissionCodesPresentNode, StringTable.zd(1595488782), MessageSeverity.Error, null);
            }

            // Sub-codes are checked only when the envelope's sub text is non-empty.
            if (!TextOption.IsEmpty(subText) && BuildNodeIndex(subCodes))
            {
                AppendMessageIfNotNull(subCodesNode, StringTable.zd(1595489221), MessageSeverity.Error, null);
            }

            // The envelope's sequence number must equal the number held in the context's sequence
            // info. The comparison is ordinal, and the message includes the envelope id so that
            // multi-envelope findings can be told apart.
            string expectedSequence = GetContext().sequenceInfo.sequenceNum;
            if (expectedSequence != sequenceNumber)
            {
                string message = string.Concat(new string[] { StringTable.zd(1595467434), expectedSequence, StringTable.zd(1595467333), sequenceNumber, StringTable.zd(1595489212), id });
                AppendMessageIfNotNull(sequenceMismatchNode, message, MessageSeverity.Error, null);
            }

            // A valid sequence number has exactly four characters, all of them digits: "0007"
            // passes, while "7", "00a7" and null fail. Only a valid number is looked up with
            // FindSequenceByLeafTitle. A hit returns another name, and that name is reported on
            // the sequence-in-use rule node.
            bool sequenceValid = sequenceNumber != null && sequenceNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(sequenceNumber);
            if (!sequenceValid)
            {
                AppendMessageIfNotNull(sequenceFormatNode, string.Concat(StringTable.zd(1595467284), sequenceNumber, StringTable.zd(1595467314)), MessageSeverity.Error, null);
            }
            else
            {
                string otherName;
                if (GetFrameState().FindSequenceByLeafTitle(sequenceNumber, out otherName))
                {
                    AppendMessageIfNotNull(sequenceInUseNode, string.Concat(StringTable.zd(1595483996), otherName, StringTable.zd(1595443591)), MessageSeverity.Error, null);
                }
            }

            // Lifecycle codes are required only when the submission type and the lifecycle both
            // equal particular values. This uses ordinal ==, whereas the lifecycle flag above uses
            // TextEquals. That lifecycle value is one of the two that mark a non-change.
            if (envelopeSubmissionType == StringTable.zd(1595489107) && lifecycle == StringTable.zd(1595462818) && lifecycleCodes.Count == 0)
            {
                string message = string.Concat(new string[] { StringTable.zd(1595489113), lifecycle, StringTable.zd(1595489048), envelopeSubmissionType, StringTable.zd(1595443591) });
                AppendMessageIfNotNull(lifecycleCodesNode, message, MessageSeverity.Error, null);
            }

            // This check uses each envelope's own id but the first envelope's type. The special id
            // that type A submissions use is reported whenever that type is not A.
            if (id == StringTable.zd(1595489797) && !isTypeA)
            {
                AppendMessageIfNotNull(envelopeIdTypeNode, string.Concat(StringTable.zd(1595489081), applicationType), MessageSeverity.Error, null);
            }

            // The allowed submission types are a comma-separated string split on ',' with no
            // trimming, and the match must be exact. For example, "a,b" gives the entries a and b:
            // "b" passes, while "B" and " b" fail. The same check follows for the second code
            // value, with its own list.
            if (submissionTypeCode == StringTable.zd(1595488935) && !StringTable.zd(1595487369).Split(new char[] { ',' }).Contains(envelopeSubmissionType))
            {
                AppendMessageIfNotNull(submissionTypeListANode, string.Concat(StringTable.zd(1595487301), envelopeSubmissionType), MessageSeverity.Error, null);
            }

            if (submissionTypeCode == StringTable.zd(1595488854) && !StringTable.zd(1595487333).Split(new char[] { ',' }).Contains(envelopeSubmissionType))
            {
                AppendMessageIfNotNull(submissionTypeListBNode, string.Concat(StringTable.zd(1595487301), envelopeSubmissionType), MessageSeverity.Error, null);
            }

            // Having more than one related sequence is reported once. Each related sequence is
            // still checked individually below.
            if (relatedSequences.Count > 1)
            {
                AppendMessageIfNotNull(multipleRelatedNode, StringTable.zd(1595487242), MessageSeverity.Error, null);
            }

            // For a lifecycle change, every related number must be a valid four-digit number and
            // must differ from the current sequence. Otherwise, every related number must equal
            // the current sequence. For example, a non-change with sequence 0003 and related
            // sequence 0002 produces one message on the related-sequence rule node.
            if (relatedSequences.Count > 0)
            {
                for (int r = 0; r < relatedSequences.Count; r++)
                {
                    string relatedNumber = relatedSequences[r].InnerText;
                    bool relatedValid = relatedNumber != null && relatedNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(relatedNumber);
                    bool sameAsCurrent = TextOption.TextEqualsWithCase(relatedNumber, sequenceNumber);
                    if (isLifecycleChange)
                    {
                        if (!relatedValid)
                        {
                            AppendMessageIfNotNull(relatedSequenceNode, string.Concat(StringTable.zd(1595467731), relatedNumber, StringTable.zd(1595467314)), MessageSeverity.Error, null);
                        }
                        if (sameAsCurrent)
                        {
                            string message = string.Concat(new string[] { StringTable.zd(1595487701), lifecycle, StringTable.zd(1595487676), relatedNumber, StringTable.zd(1595487576), sequenceNumber, StringTable.zd(1595432681) });
                            AppendMessageIfNotNull(relatedSequenceSameNode, message, MessageSeverity.Error, null);
                        }
                    }
                    else if (!sameAsCurrent)
                    {
                        string message = string.Concat(new string[] { StringTable.zd(1595487604), lifecycle, StringTable.zd(1595487676), relatedNumber, StringTable.zd(1595487576), sequenceNumber, StringTable.zd(1595432681) });
                        AppendMessageIfNotNull(relatedSequenceNode, message, MessageSeverity.Error, null);
                    }
                }
            }
            else
            {
                // The two conditions are exclusive, so an envelope with no related sequence always
                // gets exactly one message. A non-change goes to the same-sequence rule node; a
                // change goes to the related-sequence rule node.
                if (!isLifecycleChange)
                {
                    string message = string.Concat(new string[] { StringTable.zd(1595487963), sequenceNumber, StringTable.zd(1595487897), lifecycle, StringTable.zd(1595443591) });
                    AppendMessageIfNotNull(relatedSequenceSameNode, message, MessageSeverity.Error, null);
                }
                if (isLifecycleChange)
                {
                    AppendMessageIfNotNull(relatedSequenceNode, string.Concat(StringTable.zd(1595487932), lifecycle, StringTable.zd(1595482262)), MessageSeverity.Error, null);
                }
            }

            // These four version comparisons do not depend on the current envelope, so they run
            // once per envelope. Each one compares the version attribute on a document's root
            // element.
            string previousRegionalName;
            XmlDocument previousRegional = GetFrameState().GetLatestLowerDocument(true, out previousRegionalName);
            if (previousRegional != null)
            {
                string previousVersion = XMLQuery.GetAttribute(previousRegional.DocumentElement, StringTable.zd(1595437837));
                string currentVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));
                // IsGreaterNumeric(previous, current) flags a version that went down compared with
                // the latest lower sequence. The next block flags the current version being above
                // the first higher sequence's version. Together, these keep versions
                // non-decreasing along the sequence order.
                if (IsGreaterNumeric(previousVersion, currentVersion))
                {
                    string message = string.Concat(new string[] { StringTable.zd(1595482292), GetSubmissionFrame().Submission.SequenceFolderName, StringTable.zd(1595482285), currentVersion, StringTable.zd(1595482181), previousRegionalName, StringTable.zd(1595482285), previousVersion, StringTable.zd(1595443591) });
                    AppendMessageIfNotNull(regionalPreviousVersionNode, message, MessageSeverity.Error, null);
                }
            }

            string nextRegionalName;
            XmlDocument nextRegional = GetFrameState().GetFirstHigherDocument(true, out nextRegionalName);
            if (nextRegional != null)
            {
                string nextVersion = XMLQuery.GetAttribute(nextRegional.DocumentElement, StringTable.zd(1595437837));
                string currentVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));
                if (IsGreaterNumeric(currentVersion, nextVersion))
                {
                    string message = string.Concat(new string[] { StringTable.zd(1595482292), GetSubmissionFrame().Submission.SequenceFolderName, StringTable.zd(1595482285), currentVersion, StringTable.zd(1595482214), nextRegionalName, StringTable.zd(1595482285), nextVersion, StringTable.zd(1595443591) });
                    AppendMessageIfNotNull(regionalNextVersionNode, message, MessageSeverity.Error, null);
                }
            }

            string previousIchName;
            // false selects the ICH documents, so these two comparisons use the submission's ICH
            // document instead of its regional one. They build their messages from a different
            // fragment than the regional pair above.
            XmlDocument previousIch = GetFrameState().GetLatestLowerDocument(false, out previousIchName);
            if (previousIch != null)
            {
                string previousVersion = XMLQuery.GetAttribute(previousIch.DocumentElement, StringTable.zd(1595437837));
                string currentVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docICH.DocumentElement, StringTable.zd(1595437837));
                if (IsGreaterNumeric(previousVersion, currentVersion))
                {
                    string message = string.Concat(new string[] { StringTable.zd(1595482292), GetSubmissionFrame().Submission.SequenceFolderName, StringTable.zd(1595487810), currentVersion, StringTable.zd(1595482181), previousIchName, StringTable.zd(1595487810), previousVersion, StringTable.zd(1595443591) });
                    AppendMessageIfNotNull(ichPreviousVersionNode, message, MessageSeverity.Error, null);
                }
            }

            string nextIchName;
            XmlDocument nextIch = GetFrameState().GetFirstHigherDocument(false, out nextIchName);
            if (nextIch != null)
            {
                string nextVersion = XMLQuery.GetAttribute(nextIch.DocumentElement, StringTable.zd(1595437837));
                string currentVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docICH.DocumentElement, StringTable.zd(1595437837));
                if (IsGreaterNumeric(currentVersion, nextVersion))
                {
                    string message = string.Concat(new string[] { StringTable.zd(1595482292), GetSubmissionFrame().Submission.SequenceFolderName, StringTable.zd(1595487810), currentVersion, StringTable.zd(1595482214), nextIchName, StringTable.zd(1595487810), nextVersion, StringTable.zd(1595443591) });
                    AppendMessageIfNotNull(ichNextVersionNode, message, MessageSeverity.Error, null);
                }
            }
        }

        // Only leaves whose Module equals one value, and that are not ICH special regional leaves,
        // are checked. Each leaf's envelope id must be one of the ids collected in envelopeIds
        // above.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            ValLeafFileMetadata leaf = GetSubmissionFrame().Leaves[i];
            if (!TextOption.TextEquals(leaf.Module, StringTable.zd(1595418566)) || leaf.IsICHSpecialRegionalLeaf())
            {
                continue;
            }
            XmlNode parent = leaf.Leaf.ParentNode;
            XmlNode grandParent = parent.ParentNode;
            // A leaf is skipped when neither its parent nor its grandparent carries an id
            // attribute. When both carry one, the grandparent's id wins.
            if (parent.Attributes.GetNamedItem(StringTable.zd(1595413167)) == null && grandParent.Attributes.GetNamedItem(StringTable.zd(1595413167)) == null)
            {
                continue;
            }
            string leafEnvelopeId = XMLQuery.GetAttribute(parent, StringTable.zd(1595413167));
            if (grandParent.Attributes.GetNamedItem(StringTable.zd(1595413167)) != null)
            {
                leafEnvelopeId = XMLQuery.GetAttribute(grandParent, StringTable.zd(1595413167));
            }
            // Leaves referring to this id, which is one of the three reserved ids, are never
            // reported.
            if (TextOption.TextEquals(leafEnvelopeId, StringTable.zd(1595489816)))
            {
                continue;
            }
            // An unknown envelope id gives a warning that carries the leaf id. The warning goes to
            // a separate rule node when the leaf's operation attribute equals a particular value.
            if (!envelopeIds.ContainsKey(leafEnvelopeId))
            {
                string href = XMLQuery.GetEctdLeafHref(leaf.Leaf);
                string leafId = XMLQuery.GetAttribute(leaf.Leaf, StringTable.zd(1595418605));
                string operation = XMLQuery.GetAttribute(leaf.Leaf, StringTable.zd(1595419064));
                string message = string.Concat(new string[] { StringTable.zd(1595487857), leafEnvelopeId, StringTable.zd(1595487748), leafId, StringTable.zd(1595487797), href });
                if (TextOption.TextEquals(operation, StringTable.zd(1595418969)))
                {
                    AppendMessageIfNotNull(leafEnvelopeOperationNode, message, MessageSeverity.Warning, leafId);
                }
                else
                {
                    AppendMessageIfNotNull(leafEnvelopeNode, message, MessageSeverity.Warning, leafId);
                }
            }
        }

        // The flags come from the first envelope, so the file checks depend only on its
        // application type. A RegVersion starting with either of two values keeps the default
        // prefix; any other RegVersion switches to the alternate prefix.
        if (isTypeD || isTypeC)
        {
            string regVersion = GetContext().GetSubmissionFrame().Submission.RegVersion;
            bool useAlternatePrefix = !regVersion.StartsWith(StringTable.zd(1595427431)) && !regVersion.StartsWith(StringTable.zd(1595427454));
            string filePrefix = StringTable.zd(1595487790);
            if (useAlternatePrefix)
            {
                filePrefix = StringTable.zd(1595488202);
            }
            // First search: only the top level of a fixed subfolder of the regional backbone
            // folder is listed, looking for a name with the chosen prefix and the fixed suffix.
            // StartsWith and EndsWith here use the default culture-sensitive comparison. A missing
            // folder and a folder with no match both give the same Info message.
            string folder = PathOptions.Combine(GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder, StringTable.zd(1595488252));
            DirectoryInfo directory = new DirectoryInfo(folder);
            bool found = false;
            if (!directory.Exists)
            {
                AppendMessageIfNotNull(regionalFileMissingNode, StringTable.zd(1595488151), MessageSeverity.Info, null);
            }
            else
            {
                FileInfo[] files = directory.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    string name = files[i].Name;
                    if (name.StartsWith(filePrefix) && name.EndsWith(StringTable.zd(1595429212)))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AppendMessageIfNotNull(regionalFileMissingNode, StringTable.zd(1595488151), MessageSeverity.Info, null);
                }
            }

            // Fallback: the whole backbone folder tree is searched with a wildcard pattern, and
            // each name is rechecked with the same prefix and suffix test. Every match found is
            // reported as an Info message with its relative path.
            if (!found)
            {
                string searchPattern = string.Concat(filePrefix, StringTable.zd(1595488069));
                directory = new DirectoryInfo(GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder);
                FileInfo[] files = directory.GetFiles(searchPattern, SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    string name = files[i].Name;
                    if (name.StartsWith(filePrefix) && name.EndsWith(StringTable.zd(1595429212)))
                    {
                        // The relative path is built by cutting the root's length off the full
                        // name, turning backslashes into slashes, trimming slashes, and prepending
                        // a fixed fragment. For example, root C:\r and file C:\r\a\b.f give
                        // "\a\b.f", which becomes "a/b.f".
                        int rootLength = GetContext().GetSubmissionFrame().Submission.RegionalBackboneFolder.Length;
                        string relativePath = files[i].FullName.Substring(rootLength);
                        relativePath = relativePath.Replace('\\', '/').Trim(new char[] { '/' });
                        relativePath = string.Concat(StringTable.zd(1595488113), relativePath);
                        AppendMessageIfNotNull(regionalFileMissingNode, string.Concat(StringTable.zd(1595488098), relativePath), MessageSeverity.Info, null);
                    }
                }
            }

            // Only leaf hrefs whose lowercase form contains a fixed fragment are checked, and only
            // when the file exists under the backbone folder. The href's last path entry must have
            // the chosen prefix and the fixed suffix. Otherwise an Info message names the actual
            // file name and the expected one.
            XmlNodeList leafNodes = regionDoc.SelectNodes(StringTable.zd(1595488057));
            for (int i = 0; i < leafNodes.Count; i++)
            {
                XmlNode leafNode = leafNodes[i];
                string href = XMLQuery.GetEctdLeafHref(leafNode);
                if (!href.ToLower().Contains(StringTable.zd(1595486430)))
                {
                    continue;
                }
                string fullPath = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, href);
                if (!FileSystemOptions.VerifyFileExists(fullPath))
                {
                    continue;
                }
                string fileName = PathOptions.GetLowestPathEntry(href);
                if (!fileName.StartsWith(filePrefix) || !fileName.EndsWith(StringTable.zd(1595429212)))
                {
                    string expectedName = string.Concat(filePrefix, StringTable.zd(1595486409));
                    string message = string.Concat(StringTable.zd(1595486456), fileName, StringTable.zd(1595486360), expectedName);
                    AppendMessageIfNotNull(regionalFileNameNode, message, MessageSeverity.Info, null);
                }
            }
        }
    }
}
