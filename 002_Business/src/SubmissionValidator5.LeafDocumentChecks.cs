/*
 * Validates the regional XML documents that the submission's leaves point to, and reports each
 * problem through AppendMessageIfPresent with a message template node looked up by key from the
 * supplied metadata nodes. SortNodes works in phases. It first indexes the leaves of the two
 * module-level submodules by ID. It then walks the leaves, checking paths, versions, operations
 * and sequence rules, opens each regional document, and records which IDs that document
 * references. Afterwards it reports duplicated regional hrefs and module-level leaves that no
 * regional document references, then compares the checksums of files listed in the settings'
 * checksum XML for each DTD version that was found. The found-version flags and the reference
 * lookup are filled by the main loop and read only by the later passes, so the phases must run in
 * this order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator5
    : IXmlNodeHandler
{
    /// <summary>
    /// Orders nothing; it runs every check and returns no value, so the only results are the
    /// appended messages. metadataFiles supplies the message templates, keyed through
    /// IndexNodesByKey. Each template is handed to AppendMessageIfPresent together with the text
    /// and the severity. The leaf ID is passed too, or null for findings that concern the whole
    /// submission.
    /// </summary>
    public void SortNodes(List<XmlNode> metadataFiles)
    {
        Dictionary<string, XmlNode> dict_metadataFiles = IndexNodesByKey(metadataFiles);

        XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;

        // Every template is resolved once, before any leaf is read. The keys are passed from
        // StringTable to FindNodeByKey unchanged, and each variable carries the name of the check
        // that reports through it.
        XmlNode errorMissingVersion = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595448186));
        XmlNode errorInvalidVersion = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595448118));
        XmlNode errorInvalidOperation = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446514));
        XmlNode errorFileNotFound = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446434));
        XmlNode errorInvalidXml = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446346));
        XmlNode errorNotXmlFile = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446330));
        XmlNode errorNotRegionalFile = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446318));
        XmlNode errorRegionalFileLocation = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446722));
        XmlNode errorSequenceMismatch = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446278));
        XmlNode errorMissingDtdVersion = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595448174));
        XmlNode errorDtdVersionMismatch = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595448066));
        XmlNode errorInvalidDtdVersion = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595448106));
        XmlNode errorMissingTitle = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446358));
        XmlNode errorTitleMismatch = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446398));
        XmlNode errorDuplicateRegionalFile = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446290));
        XmlNode errorUnreferencedLeaf = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446494));
        XmlNode errorReferencesRegionalFile = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446502));
        XmlNode errorNoLeaves = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446426));
        XmlNode errorLeafReference = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446414));
        XmlNode errorEmptyProperty = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446970));
        XmlNode errorInvalidKeyword = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446774));
        XmlNode errorMultipleKeywords = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446762));
        XmlNode errorLeafTitleElement = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446686));
        XmlNode errorMissingLeafContent = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446698));
        XmlNode errorElementOrder = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446622));
        XmlNode errorUnexpectedElements = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446642));
        XmlNode errorMissingQuotedValue = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446630));
        XmlNode errorQuotedValueLocation = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446554));
        XmlNode errorMissingKeywordValue = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446542));
        XmlNode errorKeywordValueLocation = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446562));
        XmlNode errorMissingSequenceValue = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446998));
        XmlNode errorChecksumMismatch = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446986));
        XmlNode errorMissingRequiredValue = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595447038));
        XmlNode errorInvalidProperty = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446930));
        XmlNode errorRelatedSequenceHref = FindNodeByKey(dict_metadataFiles, StringTable.zd(1595446918));

        // These are two key sets. A keyword type found in the first set makes a child leaf require
        // a property with a non-empty value. A type found in the second set starts the
        // related-href check against the referenced leaf's module and this document's sequence
        // value.
        Dictionary<string, string> lookup_ids_in_checksumxml = GetRequiredRegionKeys();
        Dictionary<string, string> lookup_sequenceNum_ids_in_checksumxml = GetRequiredIchKeys();

        // The list holds each href that occurs on more than one regional leaf. The linkage
        // dictionary maps every lowercased, trimmed regional href to all leaves that carry it, in
        // leaf order. Both are read only after the main loop, to build one warning per duplicated
        // href.
        List<string> errorDuplicatePreviousVersionReferences = new List<string>();
        Dictionary<string, List<ValLeafFileMetadata>> dict_errorDuplicatePreviousVersionReferences_linkage = new Dictionary<string, List<ValLeafFileMetadata>>();

        // submission_Operation_add_leaves collects the module-level leaves that pass the
        // requires_md5_match test. lookup_addLeaf_HREFs is used only as a set of IDs that child
        // leaves of regional documents point to; its values stay empty. The final pass compares
        // the two collections to find leaves that nothing references.
        List<ValLeafFileMetadata> submission_Operation_add_leaves = new List<ValLeafFileMetadata>();
        Dictionary<string, string> lookup_addLeaf_HREFs = new Dictionary<string, string>();
        Dictionary<string, ValLeafFileMetadata> dict_medadataFiles_IDs = new Dictionary<string, ValLeafFileMetadata>();
        // The first pass builds the ID index before any regional document is opened, because a
        // regional document may reference a leaf that comes later in the leaf list.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leafNode = GetSubmissionFrame().Leaves[i].Leaf;
            string submoduleName = GetSubmissionFrame().Leaves[i].Module;
            string ID = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));

            bool isM1Leaf = (TextOption.TextEquals(submoduleName, StringTable.zd(1595431653)) ||
                TextOption.TextEquals(submoduleName, StringTable.zd(1595431570)));

            // Only the two module-level submodules are indexed here, so references from a regional
            // document can resolve only to leaves under those modules. A leaf without an ID is not
            // indexed, and for a repeated ID the first leaf with that ID is kept.
            if (isM1Leaf && !TextOption.IsEmpty(ID) && !dict_medadataFiles_IDs.ContainsKey(ID))
                dict_medadataFiles_IDs.Add(ID, GetSubmissionFrame().Leaves[i]);
        }

        bool foundSequence = false;
        bool foundVariable = false;
        // The second pass does the per-leaf checks. Each leaf reads its attributes fresh from its
        // XML node.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leafNode = GetSubmissionFrame().Leaves[i].Leaf;
            string submoduleName = GetSubmissionFrame().Leaves[i].Module;
            string ID = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));
            string version = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418391));
            string operation = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419064));
            string href = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419048));
            // The logical parent name does two jobs. It decides requires_md5_match, and its prefix
            // later selects which property types the regional document must carry.
            string checksum_id_references = XMLQuery.GetEctdLogicalParentName(leafNode);

            // This is true only for a leaf of the two module-level submodules whose logical parent
            // name passes IsMeaningfulValue. Any other leaf stops before its regional document is
            // opened.
            bool requires_md5_match = false;
            if (TextOption.TextEquals(submoduleName, StringTable.zd(1595431653)) ||
                TextOption.TextEquals(submoduleName, StringTable.zd(1595431570)))
                requires_md5_match = IsMeaningfulValue(checksum_id_references);

            // A leaf without an href is skipped entirely: it is not counted for duplicates, not
            // checked, and not collected for the reference pass.
            if (TextOption.IsEmpty(href))
                continue;

            // Only the last path entry, lowercased, goes through the prefix and ending tests. For
            // an href of the form folder/sub/File.Ext, the tests see only file.ext.
            string href_lower = PathOptions.GetLowestPathEntry(href);
            href_lower = href_lower.ToLower();

            // debugMsg describes the file and its place in the submission. debugMsg_asTokens also
            // carries the leaf ID. Each message below ends with one of the two.
            string debugMsg = StringTable.zd(1595466737) + href + StringTable.zd(1595466726) + checksum_id_references + StringTable.zd(1595468253) + submoduleName;
            string debugMsg_asTokens = StringTable.zd(1595466644) + ID + StringTable.zd(1595466628) + href + StringTable.zd(1595466726) + checksum_id_references + StringTable.zd(1595468253) + submoduleName;

            // Any exception while checking this leaf, including one raised while loading or
            // reading the regional document, ends that leaf's checks. It is reported as
            // errorInvalidXml, and messages already appended for the leaf remain.
            try
            {
                // isSequenceFilePath needs the name prefix and a non-empty version.
                // isVariableFilePath needs the prefix and the fixed ending, with no version test.
                // A name that has the prefix but another ending, with a version, is reported
                // further down as not an XML file.
                bool isSequenceFilePath = href_lower.StartsWith(StringTable.zd(1595431579)) && !TextOption.IsEmpty(version);
                // hasAdd is true when the lowercased version contains a fixed marker. A leaf whose
                // version has that marker must itself be a regional document, or
                // errorNotRegionalFile is raised.
                bool hasAdd = version.ToLower().Contains(StringTable.zd(1595423931));
                bool isVariableFilePath = href_lower.StartsWith(StringTable.zd(1595431579)) && href_lower.EndsWith(StringTable.zd(1595419021));
                // Only regional-document leaves that have a version take part in duplicate
                // detection. This runs before the module check, so regional files placed under
                // other modules are counted as well.
                bool requiresSeqenceAttribute = isVariableFilePath && !TextOption.IsEmpty(version);

                if (requiresSeqenceAttribute)
                {
                    // The duplicate key is the full href, lowercased and trimmed. Hrefs that
                    // differ only in case or surrounding spaces therefore count as the same file.
                    string currentLeafSequence = href.ToLower().Trim();

                    List<ValLeafFileMetadata> seqList = null;

                    if (!dict_errorDuplicatePreviousVersionReferences_linkage.ContainsKey(currentLeafSequence))
                    {
                        seqList = new List<ValLeafFileMetadata>();
                        dict_errorDuplicatePreviousVersionReferences_linkage.Add(currentLeafSequence, seqList);
                    }
                    else
                    {
                        seqList = dict_errorDuplicatePreviousVersionReferences_linkage[currentLeafSequence];
                        if (seqList.Count == 1)
                        {    // once we hit dupes, stop adding dupes...
                            errorDuplicatePreviousVersionReferences.Add(currentLeafSequence);
                        }
                    }

                    // The leaf is appended on every occurrence. With three leaves on one href, the
                    // href is listed once and its linkage list holds all three leaves.
                    seqList.Add(GetSubmissionFrame().Leaves[i]);
                }

                // Leaves outside the two module-level submodules get no further checks. If such a
                // leaf is a regional document, it is reported as misplaced.
                bool isNotModuleLevelLeaf = (!TextOption.TextEquals(submoduleName, StringTable.zd(1595431653)) &&
                    !TextOption.TextEquals(submoduleName, StringTable.zd(1595431570)));

                if (isNotModuleLevelLeaf)
                {
                    if (isVariableFilePath)
                        AppendMessageIfPresent(errorRegionalFileLocation, StringTable.zd(1595466677) + debugMsg_asTokens, MessageSeverity.Error, ID);

                    continue;
                }

                // A module-level leaf whose logical parent name fails IsMeaningfulValue is handled
                // the same way: the only check is for a misplaced regional document.
                if (!requires_md5_match)
                {
                    if (isVariableFilePath)
                        AppendMessageIfPresent(errorRegionalFileLocation, StringTable.zd(1595466677) + debugMsg_asTokens, MessageSeverity.Error, ID);

                    continue;
                }

                // From here on, the leaf is a candidate for the unreferenced-leaf pass whether or
                // not it is a regional document. Regional documents are filtered out again in that
                // pass.
                submission_Operation_add_leaves.Add(GetSubmissionFrame().Leaves[i]);

                if (isSequenceFilePath && !href_lower.EndsWith(StringTable.zd(1595419021)))
                    AppendMessageIfPresent(errorNotXmlFile, StringTable.zd(1595466586) + debugMsg_asTokens, MessageSeverity.Error, ID);

                if (hasAdd && !isVariableFilePath)
                    AppendMessageIfPresent(errorNotRegionalFile, StringTable.zd(1595466617) + debugMsg_asTokens, MessageSeverity.Error, ID);

                // Leaves that are not regional documents stop here. Everything below reads and
                // checks the regional document itself.
                if (!isVariableFilePath)
                    continue;

                string referenceAttribute = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595423956));

                // An empty version is reported as missing. A non-empty version must contain one of
                // the two accepted DTD version values, and the test is a case-sensitive Contains.
                if (TextOption.IsEmpty(version))
                    AppendMessageIfPresent(errorMissingVersion, StringTable.zd(1595466523) + debugMsg_asTokens, MessageSeverity.Error, ID);
                else if (!version.Contains(StringTable.zd(1595431558)) && !version.Contains(StringTable.zd(1595431564)))
                    AppendMessageIfPresent(errorInvalidVersion, StringTable.zd(1595466534) + debugMsg_asTokens, MessageSeverity.Error, ID);

                // Only two operation values are accepted. Any other value, including an empty one,
                // is quoted in the message.
                if (!TextOption.TextEquals(operation, StringTable.zd(1595416781)) && !TextOption.TextEquals(operation, StringTable.zd(1595431748)))
                    AppendMessageIfPresent(errorInvalidOperation, StringTable.zd(1595473145) + operation + StringTable.zd(1595473024) + debugMsg_asTokens, MessageSeverity.Error, ID);

                // The second accepted operation also has to pass CheckSequenceGap with the leaf's
                // reference attribute. Any result other than 1 is a failure, and the message is
                // the rule's own text.
                if (TextOption.TextEquals(operation, StringTable.zd(1595431748)))
                {
                    string ruleMessage = null;
                    int ruleResult = GetRuleFrame().CheckSequenceGap(href, referenceAttribute, out ruleMessage);
                    if (ruleResult != 1)
                        AppendMessageIfPresent(errorInvalidOperation, ruleMessage + StringTable.zd(1595420121) + debugMsg_asTokens, MessageSeverity.Error, ID);
                }

                // The href is resolved against the sequence folder. DTD validation runs only on a
                // file that exists, so a missing file gives only errorFileNotFound, and the leaf
                // stops there.
                string href_file = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, href);
                bool fileExists = FileSystemOptions.VerifyFileExists(href_file);
                bool isValidXml = false;
                if (fileExists)
                {
                    XMLValidator validator = new XMLValidator();
                    isValidXml = validator.ValidateXMLConfirmsToDTD(href_file);
                }

                if (!fileExists)
                {
                    AppendMessageIfPresent(errorFileNotFound, StringTable.zd(1595473038) + debugMsg, MessageSeverity.Error, ID);
                    continue;
                }

                // A file that fails DTD validation gets two messages: invalid XML, and an
                // unreferenced-leaf message that names the href. None of its contents are read.
                if (!isValidXml)
                {
                    string invalidMsg = StringTable.zd(1595472982) + debugMsg;
                    AppendMessageIfPresent(errorInvalidXml, invalidMsg, MessageSeverity.Error, ID);
                    invalidMsg = StringTable.zd(1595472995) + href + StringTable.zd(1595472917);
                    AppendMessageIfPresent(errorUnreferencedLeaf, invalidMsg, MessageSeverity.Error, ID);
                    continue;
                }

                // The document is loaded again into its own XmlDocument. The DTD version attribute
                // on its root decides which header and body element names are read.
                string leafTitle = XMLQuery.GetEctdLeafTitle(leafNode);
                string sequenceValue = null;
                string documentTitle = null;
                XmlDocument regionalDoc = new XmlDocument();
                regionalDoc.Load(href_file);
                string dtdVersion = XMLQuery.GetAttribute(regionalDoc.DocumentElement, StringTable.zd(1595437837));
                List<XmlNode> childLeaves = null;
                List<XmlNode> extraNodes = null;
                List<XmlNode> properties = null;
                bool isFirstDtd = false;

                // In the first DTD layout, the sequence value is used as read. The other layout
                // trims it. This matters for the case-sensitive comparison with the previous
                // sequence value further down.
                if (TextOption.TextEquals(dtdVersion, StringTable.zd(1595431558)))
                {
                    foundSequence = true;
                    isFirstDtd = true;
                    XmlNode header = XMLQuery.GetSingleChild(regionalDoc.DocumentElement, StringTable.zd(1595427831));
                    XmlNode sequenceNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595427821));
                    XmlNode titleNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419933));
                    sequenceValue = sequenceNode.InnerText;
                    documentTitle = titleNode.InnerText;
                    XmlNode body = XMLQuery.GetSingleChild(regionalDoc.DocumentElement, StringTable.zd(1595427742));
                    childLeaves = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595417289));
                    extraNodes = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595427721));
                    properties = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595431858));
                }
                else
                {
                    // Any DTD version other than the first, including an empty or unknown one, is
                    // read with the second layout. Only the exact second value sets foundVariable.
                    if (TextOption.TextEquals(dtdVersion, StringTable.zd(1595431564)))
                        foundVariable = true;

                    XmlNode header = XMLQuery.GetSingleChild(regionalDoc.DocumentElement, StringTable.zd(1595431524));
                    XmlNode sequenceNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595443928));
                    XmlNode titleNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419933));
                    sequenceValue = sequenceNode.InnerText.Trim();
                    documentTitle = titleNode.InnerText;
                    XmlNode body = XMLQuery.GetSingleChild(regionalDoc.DocumentElement, StringTable.zd(1595473340));
                    childLeaves = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595417289));
                    extraNodes = XMLQuery.GetMultipleChildren(body, StringTable.zd(1595427721));
                    properties = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595431858));
                }

                // The title and sequence checks report but do not stop the checks. The document
                // title is compared with case against the leaf title, so a single document can be
                // reported for both a missing title and a mismatch.
                if (TextOption.IsEmpty(documentTitle))
                    AppendMessageIfPresent(errorMissingTitle, StringTable.zd(1595473233) + debugMsg, MessageSeverity.Error, ID);

                if (TextOption.IsEmpty(sequenceValue))
                    AppendMessageIfPresent(errorMissingSequenceValue, StringTable.zd(1595473266) + debugMsg, MessageSeverity.Error, ID);

                if (!TextOption.TextEqualsWithCase(documentTitle, leafTitle))
                    AppendMessageIfPresent(errorTitleMismatch, StringTable.zd(1595473170) + documentTitle + StringTable.zd(1595473153) + leafTitle + StringTable.zd(1595473024) + debugMsg, MessageSeverity.Error, ID);

                // These DTD checks are exclusive and run in order: missing, then not one of the
                // two accepted values, then a leaf version that does not contain the document's
                // DTD version. A leaf whose version names the other accepted value is therefore
                // reported as a mismatch.
                if (TextOption.IsEmpty(dtdVersion))
                {
                    AppendMessageIfPresent(errorMissingDtdVersion, StringTable.zd(1595473208) + debugMsg, MessageSeverity.Error, ID);
                }
                else if (!TextOption.TextEquals(dtdVersion, StringTable.zd(1595431558)) && !TextOption.TextEquals(dtdVersion, StringTable.zd(1595431564)))
                {
                    AppendMessageIfPresent(errorInvalidDtdVersion, StringTable.zd(1595473627) + dtdVersion + StringTable.zd(1595473651) + debugMsg, MessageSeverity.Error, ID);
                }
                else if (!version.Contains(dtdVersion))
                {
                    AppendMessageIfPresent(errorDtdVersionMismatch, StringTable.zd(1595473636) + dtdVersion + StringTable.zd(1595473556) + version + StringTable.zd(1595473024) + debugMsg_asTokens, MessageSeverity.Error, ID);
                }

                // These count each of the four recognised property types in the header. A property
                // of any other type is reported and skipped, without the value check.
                int countType1 = 0;
                int countType2 = 0;
                int countType3 = 0;
                int countType4 = 0;
                for (int p = 0; p < properties.Count; p++)
                {
                    XmlNode property = properties[p];
                    string propertyType = XMLQuery.GetAttribute(property, StringTable.zd(1595417269));
                    string propertyValue = property.InnerText;

                    // An empty or whitespace-only value is reported but still counted by its type,
                    // so it still satisfies the required-type rules below.
                    if (propertyValue == null || propertyValue.Trim().Length <= 0)
                    {
                        if (errorEmptyProperty != null)
                            AppendMessageIfPresent(errorEmptyProperty, StringTable.zd(1595473580) + propertyType + StringTable.zd(1595473535) + href + StringTable.zd(1595432681), MessageSeverity.Error, ID);
                    }

                    if (TextOption.TextEquals(propertyType, StringTable.zd(1595473434)))
                        countType1++;
                    else if (TextOption.TextEquals(propertyType, StringTable.zd(1595473412)))
                        countType2++;
                    else if (TextOption.TextEquals(propertyType, StringTable.zd(1595473465)))
                        countType3++;
                    else if (TextOption.TextEquals(propertyType, StringTable.zd(1595473875)))
                        countType4++;
                    else
                    {
                        AppendMessageIfPresent(errorInvalidProperty, StringTable.zd(1595473858) + propertyType + StringTable.zd(1595473535) + href + StringTable.zd(1595432681), MessageSeverity.Error, ID);
                        continue;
                    }

                    // AreBothNonEmpty receives the DTD version together with the type and the
                    // value. A false result reports the value as invalid for that type.
                    if (!AreBothNonEmpty(dtdVersion, propertyType, propertyValue))
                        AppendMessageIfPresent(errorInvalidProperty, StringTable.zd(1595473916) + propertyValue + StringTable.zd(1595473823) + propertyType + StringTable.zd(1595473535) + href + StringTable.zd(1595432681), MessageSeverity.Error, ID);
                }

                // The prefix of the logical parent name picks the required property types. The
                // first prefix needs types one and two. The second needs one, two and four. The
                // third needs one, and the fourth needs three. A name with none of these prefixes
                // has no requirement. Only the first matching prefix applies.
                string propertyMsg = StringTable.zd(1595473846) + href + StringTable.zd(1595473732) + checksum_id_references + StringTable.zd(1595473790);
                if (checksum_id_references.StartsWith(StringTable.zd(1595473689)))
                {
                    if (countType2 <= 0 || countType1 <= 0)
                        AppendMessageIfPresent(errorInvalidProperty, propertyMsg + StringTable.zd(1595473672), MessageSeverity.Error, ID);
                }
                else if (checksum_id_references.StartsWith(StringTable.zd(1595473710)))
                {
                    if (countType1 <= 0 || countType2 <= 0 || countType4 <= 0)
                        AppendMessageIfPresent(errorInvalidProperty, propertyMsg + StringTable.zd(1595472089), MessageSeverity.Error, ID);
                }
                else if (checksum_id_references.StartsWith(StringTable.zd(1595472107)))
                {
                    if (countType1 <= 0)
                        AppendMessageIfPresent(errorInvalidProperty, propertyMsg + StringTable.zd(1595472024), MessageSeverity.Error, ID);
                }
                else if (checksum_id_references.StartsWith(StringTable.zd(1595472008)))
                {
                    if (countType3 <= 0)
                        AppendMessageIfPresent(errorInvalidProperty, propertyMsg + StringTable.zd(1595472059), MessageSeverity.Error, ID);
                }

                // For every operation except the first accepted one, ValidateSequenceFile resolves
                // the previous sequence. A result other than 1 reports the rule's message.
                // Otherwise the document's sequence value must equal the previous sequence value,
                // compared with case.
                if (!TextOption.TextEquals(operation, StringTable.zd(1595416781)))
                {
                    string previousSequenceValue = null;
                    string previousSequence = null;
                    string ruleMessage = null;
                    int ruleResult = GetRuleFrame().ValidateSequenceFile(href, referenceAttribute, out ruleMessage, out previousSequence, out previousSequenceValue);
                    if (ruleResult != 1)
                    {
                        AppendMessageIfPresent(errorSequenceMismatch, ruleMessage + StringTable.zd(1595420121) + debugMsg_asTokens, MessageSeverity.Error, ID);
                    }
                    else if (!TextOption.TextEqualsWithCase(sequenceValue, previousSequenceValue))
                    {
                        string sequenceMsg = StringTable.zd(1595471955) + Frame().sequenceInfo.sequenceNum + StringTable.zd(1595471984) + sequenceValue + StringTable.zd(1595432681);
                        sequenceMsg = sequenceMsg + StringTable.zd(1595471997) + previousSequence + StringTable.zd(1595471984) + previousSequenceValue + StringTable.zd(1595432681);
                        sequenceMsg = sequenceMsg + StringTable.zd(1595420121) + debugMsg;
                        AppendMessageIfPresent(errorSequenceMismatch, sequenceMsg, MessageSeverity.Error, ID);
                    }
                }

                // Each child leaf in the body is checked for its reference target, its keywords,
                // its required value, any title element and element order. A body with no child
                // leaves, or no child list at all, is reported as empty instead.
                if (childLeaves != null && childLeaves.Count > 0)
                {
                    for (int k = 0; k < childLeaves.Count; k++)
                    {
                        XmlNode childLeaf = childLeaves[k];
                        string reference = null;
                        string childHref = XMLQuery.GetEctdLeafHref(childLeaf);
                        ValLeafFileMetadata referencedLeaf = null;

                        // In the first DTD version, the reference is taken from a typed property
                        // of the child leaf. In later versions it is the child's href. If the
                        // property is missing, reference stays null and is reported below as
                        // missing its ID.
                        if (isFirstDtd)
                        {
                            XmlNode referenceNode = XMLQuery.GetSingleChildWithAttribute(childLeaf, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595431808));
                            if (referenceNode != null)
                                reference = referenceNode.InnerText.Trim();

                            // In the first DTD layout, a child leaf needs at least one property
                            // element and an href. The message names whichever is missing, and
                            // both when both are missing.
                            List<XmlNode> childProperties = XMLQuery.GetMultipleChildren(childLeaf, StringTable.zd(1595417226));
                            if (childProperties.Count <= 0 || TextOption.IsEmpty(childHref))
                            {
                                string contentMsg = String.Empty;
                                if (childProperties.Count <= 0)
                                    contentMsg = StringTable.zd(1595471881);
                                if (TextOption.IsEmpty(childHref))
                                    contentMsg += StringTable.zd(1595471917);
                                contentMsg = contentMsg + StringTable.zd(1595472383) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                                AppendMessageIfPresent(errorMissingLeafContent, contentMsg, MessageSeverity.Error, ID);
                            }
                        }
                        else
                        {
                            reference = childHref;
                        }

                        // The reference is split at its last separator: the text after it is the
                        // target ID, and the text before it is the path. For a 7-character
                        // reference with the separator at index 4, the path has 4 characters and
                        // the ID 2. No separator, or a separator at index 0, leaves both null, and
                        // the reference is then reported as missing its ID.
                        int separatorIndex = reference == null ? -1 : reference.LastIndexOf(StringTable.zd(1595425152));
                        string referencedId = null;
                        string referencedPath = null;
                        if (separatorIndex > 0)
                        {
                            referencedId = reference.Substring(separatorIndex + 1);
                            referencedPath = reference.Substring(0, separatorIndex);
                        }

                        if (referencedPath != null)
                        {
                            // The path part is resolved relative to the regional document's folder
                            // and must name the submission's index XML. Both sides are compared as
                            // canonical paths, so relative segments are resolved first.
                            string folderPath = PathOptions.GetFolderPath(href_file);
                            string referencedFile = PathOptions.Combine(folderPath, referencedPath);
                            string canonicalPath = PathOptions.GetCanonicalPath(referencedFile);
                            if (!PathOptions.PathEquals(canonicalPath, GetSubmissionFrame().indexXMLPath))
                            {
                                string pathMsg = StringTable.zd(1595472260) + reference + StringTable.zd(1595472291) + href_lower + StringTable.zd(1595432681);
                                if (isFirstDtd)
                                    pathMsg = StringTable.zd(1595472201) + reference + StringTable.zd(1595472291) + href_lower + StringTable.zd(1595432681);
                                AppendMessageIfPresent(errorLeafReference, pathMsg, MessageSeverity.Error, ID);
                            }
                        }

                        if (!TextOption.IsEmpty(referencedId))
                        {
                            // The ID is recorded before it is validated, so the final pass treats
                            // it as referenced whatever errors follow here.
                            if (!lookup_addLeaf_HREFs.ContainsKey(referencedId))
                                lookup_addLeaf_HREFs.Add(referencedId, String.Empty);

                            // An ID is unknown when it is not in the module-level index built by
                            // the first pass. A known target is reported when its operation equals
                            // a fixed value. It is reported separately when its own lowercased,
                            // trimmed href names a regional document, so a reference to another
                            // regional document is flagged.
                            if (!dict_medadataFiles_IDs.ContainsKey(referencedId))
                            {
                                string idMsg = StringTable.zd(1595472225) + referencedId + StringTable.zd(1595472148) + href_lower + StringTable.zd(1595472178);
                                AppendMessageIfPresent(errorLeafReference, idMsg, MessageSeverity.Error, ID);
                            }
                            else
                            {
                                referencedLeaf = dict_medadataFiles_IDs[referencedId];
                                string referencedOperation = XMLQuery.GetAttribute(referencedLeaf.Leaf, StringTable.zd(1595419064));
                                string referencedHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
                                if (TextOption.TextEquals(referencedOperation, StringTable.zd(1595418969)))
                                {
                                    string deletedMsg = StringTable.zd(1595472601) + referencedId + StringTable.zd(1595472622) + href_lower + StringTable.zd(1595432681);
                                    AppendMessageIfPresent(errorLeafReference, deletedMsg, MessageSeverity.Error, ID);
                                }

                                referencedHref = referencedHref.ToLower().Trim();
                                if (PathOptions.GetLowestPathEntry(referencedHref).StartsWith(StringTable.zd(1595431579)) && referencedHref.EndsWith(StringTable.zd(1595419021)))
                                {
                                    string referencedFileName = PathOptions.GetLowestPathEntry(referencedHref);
                                    string regionalMsg = StringTable.zd(1595472563) + referencedFileName + StringTable.zd(1595472551) + referencedId + StringTable.zd(1595472469) + href_lower + StringTable.zd(1595432681);
                                    AppendMessageIfPresent(errorReferencesRegionalFile, regionalMsg, MessageSeverity.Error, ID);
                                }
                            }
                        }
                        else
                        {
                            string missingIdMsg = StringTable.zd(1595472490) + href_lower + StringTable.zd(1595432681);
                            if (isFirstDtd)
                                missingIdMsg = StringTable.zd(1595472417) + href_lower + StringTable.zd(1595432681);
                            AppendMessageIfPresent(errorLeafReference, missingIdMsg, MessageSeverity.Error, ID);
                        }

                        // Exactly one keyword is expected per child leaf. More than one and none
                        // are reported as different errors, but every keyword present is still
                        // inspected below.
                        List<XmlNode> keywords = XMLQuery.GetMultipleChildren(childLeaf, StringTable.zd(1595417203));
                        if (keywords.Count > 1)
                        {
                            string multipleMsg = StringTable.zd(1595472889) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                            AppendMessageIfPresent(errorMultipleKeywords, multipleMsg, MessageSeverity.Error, ID);
                        }

                        if (keywords.Count <= 0)
                        {
                            string noKeywordMsg = StringTable.zd(1595472781) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                            AppendMessageIfPresent(errorInvalidKeyword, noKeywordMsg, MessageSeverity.Error, ID);
                        }

                        // When several keywords match a key set, regionKey and ichKey keep the
                        // type of the last one.
                        bool hasRegionKey = false;
                        string regionKey = null;
                        string ichKey = null;
                        bool hasIchKey = false;
                        for (int n = 0; n < keywords.Count; n++)
                        {
                            XmlNode keyword = keywords[n];
                            string keywordType = XMLQuery.GetAttribute(keyword, StringTable.zd(1595417269));
                            string keywordValue = XMLQuery.GetAttribute(keyword, StringTable.zd(1595417178));

                            if (lookup_ids_in_checksumxml.ContainsKey(keywordType))
                            {
                                regionKey = keywordType;
                                hasRegionKey = true;
                            }

                            if (lookup_sequenceNum_ids_in_checksumxml.ContainsKey(keywordType))
                            {
                                ichKey = keywordType;
                                hasIchKey = true;
                            }

                            // Each keyword's type and value are checked with AreBothNonEmpty2
                            // against the DTD version, whether or not the type belongs to either
                            // key set.
                            if (!AreBothNonEmpty2(dtdVersion, keywordType, keywordValue))
                            {
                                string keywordMsg = StringTable.zd(1595472735) + keywordType + StringTable.zd(1595472759) + keywordValue + StringTable.zd(1595472744) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                                AppendMessageIfPresent(errorInvalidKeyword, keywordMsg, MessageSeverity.Error, ID);
                            }
                        }

                        // A child leaf with a keyword from the first key set must carry a property
                        // of a fixed type with non-empty text. A missing property is reported the
                        // same way as an empty one.
                        if (hasRegionKey)
                        {
                            XmlNode requiredNode = XMLQuery.GetSingleChildWithAttribute(childLeaf, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595417248));
                            string requiredValue = null;
                            if (requiredNode != null)
                                requiredValue = requiredNode.InnerText;

                            if (TextOption.IsEmpty(requiredValue))
                            {
                                string requiredMsg = StringTable.zd(1595472652) + regionKey + StringTable.zd(1595471071) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                                AppendMessageIfPresent(errorMissingRequiredValue, requiredMsg, MessageSeverity.Error, ID);
                            }
                        }

                        // The referenced leaf's href must contain, in order, that leaf's module, a
                        // fixed separator, this document's sequence value and a fixed suffix. The
                        // check is skipped when the reference did not resolve to a known leaf, or
                        // when that leaf has no href.
                        if (hasIchKey)
                        {
                            if (referencedLeaf != null)
                            {
                                string relatedHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
                                if (!TextOption.IsEmpty(relatedHref))
                                {
                                    string expectedPart = referencedLeaf.Module + StringTable.zd(1595471102) + sequenceValue + StringTable.zd(1595420113);
                                    if (!relatedHref.Contains(expectedPart))
                                    {
                                        string relatedMsg = StringTable.zd(1595471087) + relatedHref + StringTable.zd(1595471028) + relatedHref + StringTable.zd(1595470934) + childHref + StringTable.zd(1595470961) + ichKey + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                                        AppendMessageIfPresent(errorRelatedSequenceHref, relatedMsg, MessageSeverity.Error, ID);
                                    }
                                }
                            }
                        }

                        // A title element inside a child leaf is reported whatever its content.
                        XmlNode childTitle = XMLQuery.GetSingleChild(childLeaf, StringTable.zd(1595419933));
                        if (childTitle != null)
                        {
                            string titleMsg = StringTable.zd(1595470948) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                            AppendMessageIfPresent(errorLeafTitleElement, titleMsg, MessageSeverity.Error, ID);
                        }

                        // Only the node directly after the last keyword is examined. If it is a
                        // property element, properties follow keywords, and the order is reported.
                        if (keywords.Count > 0)
                        {
                            XmlNode lastKeyword = keywords[keywords.Count - 1];
                            XmlNode nextSibling = lastKeyword.NextSibling;
                            bool wrongOrder = nextSibling != null && TextOption.TextEquals(nextSibling.Name, StringTable.zd(1595417226));
                            if (wrongOrder)
                            {
                                string orderMsg = StringTable.zd(1595470900) + childHref + StringTable.zd(1595472275) + href_lower + StringTable.zd(1595432681);
                                AppendMessageIfPresent(errorElementOrder, orderMsg, MessageSeverity.Error, ID);
                            }
                        }
                    }
                }
                else
                {
                    string noLeavesMsg = StringTable.zd(1595472563) + href_lower + StringTable.zd(1595471337);
                    AppendMessageIfPresent(errorNoLeaves, noLeavesMsg, MessageSeverity.Error, ID);
                }

                // Extra body elements are reported once per document, however many there are.
                if (extraNodes.Count > 0)
                {
                    string extraMsg = StringTable.zd(1595471275) + href_lower + StringTable.zd(1595432681);
                    AppendMessageIfPresent(errorUnexpectedElements, extraMsg, MessageSeverity.Error, ID);
                }

                // Two values are read from the regional document. Each must resolve, relative to
                // the document's folder, into a fixed subfolder of the sequence folder. An empty
                // value is reported as missing.
                string quotedValue = ExtractQuotedValue(regionalDoc);
                string keywordFileValue = ExtractKeywordValue(regionalDoc);
                string regionalFolder = PathOptions.GetFolderPath(href_file);

                if (TextOption.IsEmpty(quotedValue))
                {
                    string quotedMsg = StringTable.zd(1595471231) + href + StringTable.zd(1595432681);
                    AppendMessageIfPresent(errorMissingQuotedValue, quotedMsg, MessageSeverity.Error, ID);
                }
                else
                {
                    // StartsWith compares the canonical path with the combined folder as plain
                    // strings, so differences in case or separator form cause a location error.
                    string expectedFolder = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, StringTable.zd(1595471133));
                    string quotedPath = PathOptions.Combine(regionalFolder, quotedValue);
                    string canonicalQuotedPath = PathOptions.GetCanonicalPath(quotedPath);
                    if (!canonicalQuotedPath.StartsWith(expectedFolder))
                    {
                        string quotedMsg = StringTable.zd(1595471116) + href + StringTable.zd(1595471566) + quotedValue + StringTable.zd(1595432681);
                        AppendMessageIfPresent(errorQuotedValueLocation, quotedMsg, MessageSeverity.Error, ID);
                    }
                }

                if (TextOption.IsEmpty(keywordFileValue))
                {
                    string keywordFileMsg = StringTable.zd(1595471590) + href + StringTable.zd(1595432681);
                    AppendMessageIfPresent(errorMissingKeywordValue, keywordFileMsg, MessageSeverity.Error, ID);
                }
                else
                {
                    // The second value goes through the same folder test. It must also name an
                    // existing file, and a missing file is reported through the same location
                    // template.
                    string expectedFolder = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
                    string keywordFilePath = PathOptions.Combine(regionalFolder, keywordFileValue);
                    string canonicalKeywordPath = PathOptions.GetCanonicalPath(keywordFilePath);
                    if (!canonicalKeywordPath.StartsWith(expectedFolder))
                    {
                        string keywordFileMsg = StringTable.zd(1595471548) + href + StringTable.zd(1595471463) + keywordFileValue + StringTable.zd(1595432681);
                        AppendMessageIfPresent(errorKeywordValueLocation, keywordFileMsg, MessageSeverity.Error, ID);
                    }
                    else if (!FileSystemOptions.VerifyFileExists(canonicalKeywordPath))
                    {
                        string keywordFileMsg = StringTable.zd(1595471366) + keywordFileValue + StringTable.zd(1595471413) + href + StringTable.zd(1595432681);
                        AppendMessageIfPresent(errorKeywordValueLocation, keywordFileMsg, MessageSeverity.Error, ID);
                    }
                }
            }
            catch (Exception)
            {
                // No exception detail goes into the message. Only the leaf tokens identify where
                // the failure happened.
                string msg = StringTable.zd(1595471812) + debugMsg_asTokens;
                AppendMessageIfPresent(errorInvalidXml, msg, MessageSeverity.Error, ID);
            }
        }

        // This raises one warning per duplicated href, with a null ID. It lists the logical parent
        // names of all leaves that share the href, joined by a fixed separator. For three leaves
        // with parents A, B and C, the list reads A, B and C with the separator between each pair.
        for (int k = 0; k < errorDuplicatePreviousVersionReferences.Count; k++)
        {
            string duplicateHref = errorDuplicatePreviousVersionReferences[k];
            List<ValLeafFileMetadata> duplicateLeaves = dict_errorDuplicatePreviousVersionReferences_linkage[duplicateHref];
            string parents = String.Empty;
            string duplicateFileName = PathOptions.GetLowestPathEntry(duplicateHref);

            for (int n = 0; n < duplicateLeaves.Count; n++)
            {
                ValLeafFileMetadata duplicateLeaf = duplicateLeaves[n];
                string parentName = XMLQuery.GetEctdLogicalParentName(duplicateLeaf.Leaf);
                if (n == 0)
                    parents = parentName;
                else
                    parents = parents + StringTable.zd(1595420121) + parentName;
            }

            string duplicateMsg = StringTable.zd(1595471768) + duplicateFileName + StringTable.zd(1595471752) + parents;
            AppendMessageIfPresent(errorDuplicateRegionalFile, duplicateMsg, MessageSeverity.Warning, null);
        }

        // The final reference pass covers the module-level leaves collected above. Regional
        // documents and leaves with the fixed operation value are skipped. Every other leaf whose
        // ID no checked regional document referenced is reported.
        for (int fileLeaf = 0; fileLeaf < submission_Operation_add_leaves.Count; fileLeaf++)
        {
            ValLeafFileMetadata leaf = submission_Operation_add_leaves[fileLeaf];
            XmlNode leafNode = leaf.Leaf;
            string id = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));
            string version = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418391));
            string operation = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419064));
            string href = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419048));
            string logicalReference = XMLQuery.GetEctdLogicalParentName(leafNode);

            string href_lowest = String.Empty;
            if (!TextOption.IsEmpty(href))
            {
                href_lowest = PathOptions.GetLowestPathEntry(href);
                href_lowest = href_lowest.ToLower();
            }

            // Here the prefix and ending tests ignore the version, unlike in the main loop. An
            // empty href leaves href_lowest empty, so such a leaf is not skipped.
            bool isSequenceFileAdd = href_lowest.StartsWith(StringTable.zd(1595431579)) && href_lowest.EndsWith(StringTable.zd(1595419021));
            bool skipEntry = isSequenceFileAdd;

            if (skipEntry)
                continue;

            if (TextOption.TextEquals(operation, StringTable.zd(1595418969)))
                continue;

            if (!lookup_addLeaf_HREFs.ContainsKey(id))
            {
                string debugMsg = StringTable.zd(1595466644) + id + StringTable.zd(1595466628) + href + StringTable.zd(1595466726) + logicalReference + StringTable.zd(1595468253) + leaf.Module;
                AppendMessageIfPresent(errorUnreferencedLeaf, StringTable.zd(1595471701) + debugMsg, MessageSeverity.Error, id);
            }
        }

        // Finding regional documents of both DTD versions raises one submission-wide warning
        // through the checksum template.
        if (foundVariable & foundSequence)
            AppendMessageIfPresent(errorChecksumMismatch, StringTable.zd(1595471719), MessageSeverity.Warning, null);

        // The settings' checksum list has a group selected by a fixed type attribute, and that
        // group holds one child per DTD version. Each child lists files with a name, a folder and
        // an expected checksum.
        XmlDocument checksumList = GetSettingsFrame().GetChecksumListXML();
        XmlNode checksumGroup = XMLQuery.GetSingleChildWithAttribute(checksumList.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
        ChecksumOptions checksumOptions = new ChecksumOptions();

        // Only versions actually seen in regional documents are verified. Entries without an
        // expected checksum and files that do not exist are passed over silently. A mismatch is a
        // warning giving the relative path, the actual checksum and the expected checksum.
        if (foundSequence)
        {
            XmlNode versionNode = XMLQuery.GetSingleChildWithAttribute(checksumGroup, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431558));
            for (int r = 0; r < versionNode.ChildNodes.Count; r++)
            {
                XmlNode fileNode = versionNode.ChildNodes[r];
                string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
                string fileFolder = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));
                string expectedChecksum = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(expectedChecksum))
                    continue;

                string fullPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, fileFolder, fileName);
                string relativePath = PathOptions.Combine(fileFolder, fileName);
                if (FileSystemOptions.VerifyFileExists(fullPath))
                {
                    string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
                    if (!TextOption.TextEquals(expectedChecksum, actualChecksum))
                    {
                        string checksumMsg = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
                        AppendMessageIfPresent(errorChecksumMismatch, checksumMsg, MessageSeverity.Warning, null);
                    }
                }
            }
        }

        if (foundVariable)
        {
            // For the second version, one named file is treated differently. Its mismatches are
            // not reported inside the loop. Instead, after the loop, one warning is raised only if
            // at least one entry for that file exists on disk and none of those entries matched.
            // With two existing entries for the file, one of which matches, nothing is reported.
            int specialFound = 0;
            int specialMatched = 0;
            XmlNode versionNode = XMLQuery.GetSingleChildWithAttribute(checksumGroup, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431564));
            XmlNode specialNode = null;
            for (int r = 0; r < versionNode.ChildNodes.Count; r++)
            {
                XmlNode fileNode = versionNode.ChildNodes[r];
                string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
                string fileFolder = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));
                string expectedChecksum = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595419074));

                if (TextOption.IsEmpty(expectedChecksum))
                    continue;

                string fullPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, fileFolder, fileName);
                string relativePath = PathOptions.Combine(fileFolder, fileName);
                bool isSpecialFile = TextOption.TextEquals(fileName, StringTable.zd(1595469984));
                if (FileSystemOptions.VerifyFileExists(fullPath))
                {
                    if (isSpecialFile)
                    {
                        specialNode = fileNode;
                        specialFound++;
                    }

                    string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
                    if (!TextOption.TextEquals(expectedChecksum, actualChecksum))
                    {
                        if (!isSpecialFile)
                        {
                            string checksumMsg = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
                            AppendMessageIfPresent(errorChecksumMismatch, checksumMsg, MessageSeverity.Warning, null);
                        }
                    }
                    else if (isSpecialFile)
                    {
                        specialMatched++;
                    }
                }
            }

            // specialNode is the last existing entry for that file. Its checksum is computed again
            // here, just to build the message.
            if (specialFound > 0 && specialMatched <= 0)
            {
                XmlNode fileNode = specialNode;
                string fileName = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595417269));
                string fileFolder = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595414385));
                string expectedChecksum = XMLQuery.GetAttribute(fileNode, StringTable.zd(1595419074));
                string fullPath = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, fileFolder, fileName);
                string relativePath = PathOptions.Combine(fileFolder, fileName);
                string actualChecksum = checksumOptions.GetMD5OfFile(fullPath);
                string checksumMsg = StringTable.zd(1595470064) + relativePath + StringTable.zd(1595471984) + actualChecksum + StringTable.zd(1595469970) + expectedChecksum + StringTable.zd(1595432681);
                AppendMessageIfPresent(errorChecksumMismatch, checksumMsg, MessageSeverity.Warning, null);
            }
        }
    }
}
