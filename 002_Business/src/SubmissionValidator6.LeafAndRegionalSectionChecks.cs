/*
 * Checks a submission's leaves and regional sections against a set of rules and records each
 * failure under the error node for that rule. Each public method first indexes the caller's error
 * nodes with BuildNodeDictionary and then fetches one node per rule through FindAndMarkNode. A
 * rule whose node comes back null is skipped entirely, so the caller's list decides which checks
 * run. ProcessNodes walks GetSubmissionFrame().Leaves twice: once to find modified-file values
 * used more than once, then to test each leaf's attributes, title, href and referenced target.
 * ValidateStructure tests the titles of the NEList entries, and ValidateDtd groups the leaves of
 * the regional document by section to check form fields, href placement and which sections the
 * envelope application type permits.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Util;

/// <summary>
/// validation for backbone.xml documents
/// </summary>
internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{
    /// <summary>
    /// Validates the attributes, title and references of every leaf of the submission.
    /// </summary>
    /// <param name="onErrors"></param>
    public void ProcessNodes(List<XmlNode> onErrors)
    {
        Dictionary<string, XmlNode> errNodes = BuildNodeDictionary(onErrors);

        // Every rule below has its own node. Each check in the leaf loop first tests its node for
        // null, so a rule the caller did not request costs no lookups and builds no messages.
        XmlNode operationInvalid = FindAndMarkNode(errNodes, StringTable.zd(1595442594));
        XmlNode checksumTypeInvalid = FindAndMarkNode(errNodes, StringTable.zd(1595442518));
        XmlNode hrefNotAllowed = FindAndMarkNode(errNodes, StringTable.zd(1595442506));
        XmlNode hrefMissing = FindAndMarkNode(errNodes, StringTable.zd(1595442558));
        XmlNode modifiedFileNotAllowed = FindAndMarkNode(errNodes, StringTable.zd(1595442490));
        XmlNode modifiedFileMissing = FindAndMarkNode(errNodes, StringTable.zd(1595442478));
        XmlNode hrefMaxLength = FindAndMarkNode(errNodes, StringTable.zd(1595442450));
        XmlNode hrefInvalidChar = FindAndMarkNode(errNodes, StringTable.zd(1595442438));
        XmlNode modifiedFileNotFound = FindAndMarkNode(errNodes, StringTable.zd(1595442882));
        XmlNode titleStartAndEndSpace = FindAndMarkNode(errNodes, StringTable.zd(1595442922));
        XmlNode titleEmpty = FindAndMarkNode(errNodes, StringTable.zd(1595442846));
        XmlNode attributeStartAndEndSpace = FindAndMarkNode(errNodes, StringTable.zd(1595442586));
        FindAndMarkNode(errNodes, StringTable.zd(1595442574));
        XmlNode fileNameInvalidChar = FindAndMarkNode(errNodes, StringTable.zd(1595442934));
        XmlNode fileNameMaxLength = FindAndMarkNode(errNodes, StringTable.zd(1595442866));
        XmlNode checksumEmpty = FindAndMarkNode(errNodes, StringTable.zd(1595442854));
        XmlNode fileNotFound = FindAndMarkNode(errNodes, StringTable.zd(1595442778));
        XmlNode leafReference = FindAndMarkNode(errNodes, StringTable.zd(1595442766));
        XmlNode checksumNotAllowed = FindAndMarkNode(errNodes, StringTable.zd(1595442750));
        XmlNode textMaxLength = FindAndMarkNode(errNodes, StringTable.zd(1595443154));
        XmlNode idInvalid = FindAndMarkNode(errNodes, StringTable.zd(1595443142));
        XmlNode modifiedFileDuplicate = FindAndMarkNode(errNodes, StringTable.zd(1595443126));
        XmlNode sectionMismatch = FindAndMarkNode(errNodes, StringTable.zd(1595441338));
        XmlNode modifiedTargetInvalid = FindAndMarkNode(errNodes, StringTable.zd(1595441270));
        XmlNode modifiedTargetNotStf = FindAndMarkNode(errNodes, StringTable.zd(1595442958));

        // Together these hold modified-file values that appear on more than one leaf. Values are
        // lowercased and trimmed, so " A.xml" and "a.XML" count as the same target. The second
        // pass normalizes the same way before looking a value up in duplicateModifiedFiles.
        Dictionary<string, string> duplicateModifiedFiles = new Dictionary<string, string>();
        Dictionary<string, string> seenModifiedFiles = new Dictionary<string, string>();

        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leafLeaf = GetSubmissionFrame().Leaves[i].Leaf;
            string modifiedFile = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595423956)) ?? string.Empty;
            modifiedFile = modifiedFile.ToLower().Trim();
            // Leaves without a modified file are left out here, so empty values are never treated
            // as duplicates.
            if (TextOption.IsEmpty(modifiedFile))
            {
                continue;
            }

            // The first sighting of a value goes into seenModifiedFiles and the second into
            // duplicateModifiedFiles. A third or later sighting changes nothing because both keys
            // already exist. For example, three leaves naming "x.xml" leave exactly one entry in
            // each dictionary.
            if (seenModifiedFiles.ContainsKey(modifiedFile) == false)
            {
                seenModifiedFiles.Add(modifiedFile, string.Empty);
            }
            else if (duplicateModifiedFiles.ContainsKey(modifiedFile) == false)
            {
                duplicateModifiedFiles.Add(modifiedFile, string.Empty);
            }
        }

        seenModifiedFiles.Clear();

        // Each enabled rule is evaluated independently for each leaf. One leaf can therefore
        // collect several errors, and a failing rule never stops the rules after it.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leafLeaf = GetSubmissionFrame().Leaves[i].Leaf;
            bool isRegionalLeaf = GetSubmissionFrame().Leaves[i].IsRegionalLeaf();
            string operation = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595419064)) ?? string.Empty;
            string checksumType = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595418420)) ?? string.Empty;
            // rawHref keeps the difference between a missing attribute (null) and an empty one.
            // The character and file-name rules below run only when the attribute is present,
            // while the other href rules use the null-coalesced leafHref.
            string rawHref = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595419048));
            string leafHref = rawHref ?? string.Empty;
            string modifiedFile = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595423956)) ?? string.Empty;

            // titleText stays null when the leaf has no title child. The space and length rules
            // below test for null explicitly before using it.
            string titleText = null;
            XmlNode titleNode = XMLQuery.GetSingleChild(leafLeaf, StringTable.zd(1595419933));
            if (titleNode != null)
            {
                titleText = titleNode.InnerText;
            }

            if (operationInvalid != null)
            {
                // The operation must match one of four table strings; the comments below call them
                // the first to fourth operation, in this order. The comparison uses plain != and
                // is therefore ordinal and case-sensitive, unlike the checksum type, which goes
                // through TextOption.TextEquals.
                if (operation != StringTable.zd(1595416781)
                    && operation != StringTable.zd(1595431748)
                    && operation != StringTable.zd(1595426484)
                    && operation != StringTable.zd(1595418969))
                {
                    string errmsg = StringTable.zd(1595446242) + operation + StringTable.zd(1595443591);
                    AppendLeafMetadataNode(operationInvalid, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (checksumTypeInvalid != null)
            {
                // Only one checksum type is accepted. Any other value is reported and shown inside
                // the message.
                if (TextOption.TextEquals(checksumType, StringTable.zd(1595418408)) == false)
                {
                    string errmsg = StringTable.zd(1595446167) + checksumType + StringTable.zd(1595443591);
                    AppendLeafMetadataNode(checksumTypeInvalid, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (hrefNotAllowed != null)
            {
                // An href is rejected only for the fourth operation. That same operation also
                // exempts a leaf from the file-existence and reference rules and forbids a
                // checksum further down.
                if (operation == StringTable.zd(1595418969) && TextOption.IsEmpty(leafHref) == false)
                {
                    string errmsg = StringTable.zd(1595446156) + leafHref + StringTable.zd(1595443591);
                    AppendLeafMetadataNode(hrefNotAllowed, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (hrefMissing != null)
            {
                // The first three operations require an href. Together with the previous rule,
                // each of the four operations has exactly one href expectation.
                if (operation == StringTable.zd(1595416781)
                    || operation == StringTable.zd(1595431748)
                    || operation == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(leafHref))
                    {
                        AppendLeafMetadataNode(hrefMissing, GetSubmissionFrame().Leaves[i], StringTable.zd(1595446206));
                    }
                }
            }

            if (modifiedFileNotAllowed != null)
            {
                // Only the first operation forbids a modified-file attribute. The next rule
                // requires one for the other three, so the two rules split the four operations
                // between them.
                if (operation == StringTable.zd(1595416781) && TextOption.IsEmpty(modifiedFile) == false)
                {
                    string errmsg = StringTable.zd(1595446024) + modifiedFile + StringTable.zd(1595443591);
                    AppendLeafMetadataNode(modifiedFileNotAllowed, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (modifiedFileMissing != null)
            {
                if (operation == StringTable.zd(1595418969)
                    || operation == StringTable.zd(1595431748)
                    || operation == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(modifiedFile))
                    {
                        AppendLeafMetadataNode(modifiedFileMissing, GetSubmissionFrame().Leaves[i], StringTable.zd(1595446051));
                    }
                }
            }

            // Target resolution runs when either of its two rules is enabled. It only applies to
            // the three operations that must name a modified file, and only when that value is
            // non-empty. The lookup uses the raw attribute, while the duplicate and sequence
            // checks further down use the lowercased, trimmed form.
            if (modifiedFileNotFound != null || modifiedTargetInvalid != null)
            {
                bool isModifyingOperation = operation == StringTable.zd(1595418969)
                                         || operation == StringTable.zd(1595431748)
                                         || operation == StringTable.zd(1595426484);
                if (isModifyingOperation && TextOption.IsEmpty(modifiedFile) == false)
                {
                    XmlNode targetLeaf = null;
                    string targetPath = null;
                    // FindRegionalNode reports its outcome as an int and may fill targetLeaf and
                    // targetPath by reference. Results -1 and 0 are two separate not-found
                    // outcomes, each with its own message. Any other value continues to the target
                    // checks.
                    int lookupResult = GetMainFrame().GetSubmissionObserver().FindRegionalNode(GetSubmissionFrame().Leaves[i].IsRegionalLeaf(), modifiedFile, ref targetLeaf, ref targetPath);
                    if (lookupResult == -1)
                    {
                        string errmsg = StringTable.zd(1595468940) + modifiedFile + StringTable.zd(1595443591);
                        if (modifiedFileNotFound != null)
                        {
                            AppendLeafMetadataNode(modifiedFileNotFound, GetSubmissionFrame().Leaves[i], errmsg);
                        }
                    }
                    else if (lookupResult == 0)
                    {
                        string errmsg = StringTable.zd(1595468881) + modifiedFile + StringTable.zd(1595443591);
                        if (modifiedFileNotFound != null)
                        {
                            AppendLeafMetadataNode(modifiedFileNotFound, GetSubmissionFrame().Leaves[i], errmsg);
                        }
                    }
                    else
                    {
                        // The section comparison needs the resolved target node, so it is skipped
                        // when the lookup result was positive but targetLeaf was not filled.
                        if (targetLeaf != null)
                        {
                            if (sectionMismatch != null && AreSectionParentsEqual(leafLeaf, targetLeaf) == false)
                            {
                                string errmsg = StringTable.zd(1595484164) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataNode(sectionMismatch, GetSubmissionFrame().Leaves[i], errmsg);
                            }
                        }

                        if (modifiedTargetInvalid != null)
                        {
                            // The target's own operation drives two rules. A target that carries
                            // the fourth operation is reported. When both the target and this leaf
                            // use the second operation, the leaf must also satisfy IsSTFXMLLeaf.
                            string targetOperation = XMLQuery.GetAttribute(targetLeaf, StringTable.zd(1595419064));
                            if (TextOption.TextEquals(targetOperation, StringTable.zd(1595418969)))
                            {
                                string errmsg = StringTable.zd(1595468915) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataNode(modifiedTargetInvalid, GetSubmissionFrame().Leaves[i], errmsg);
                            }

                            if (TextOption.TextEquals(targetOperation, StringTable.zd(1595431748))
                                && TextOption.TextEquals(operation, StringTable.zd(1595431748)))
                            {
                                if (modifiedTargetNotStf != null && GetSubmissionFrame().Leaves[i].IsSTFXMLLeaf() == false)
                                {
                                    string errmsg = StringTable.zd(1595468850) + modifiedFile + StringTable.zd(1595443591);
                                    AppendLeafMetadataNode(modifiedTargetNotStf, GetSubmissionFrame().Leaves[i], errmsg);
                                }
                            }

                            // The duplicate check sits inside this block. It therefore runs only
                            // after a successful lookup, and only while modifiedTargetInvalid is
                            // enabled. Every leaf sharing a duplicated value is reported, not just
                            // the later ones.
                            string normalizedModifiedFile = modifiedFile.ToLower().Trim();
                            if (modifiedFileDuplicate != null && duplicateModifiedFiles.ContainsKey(normalizedModifiedFile))
                            {
                                string errmsg = StringTable.zd(1595469003) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataNode(modifiedFileDuplicate, GetSubmissionFrame().Leaves[i], errmsg);
                            }

                            string resolvedPath;
                            // HasEntryInSequence is queried with the normalized name. When it
                            // returns false, resolvedPath is still written into the message, so
                            // the out value matters in the failure case. That failure is reported
                            // under modifiedTargetInvalid.
                            bool isResolved = GetMainFrame().GetSubmissionObserver().HasEntryInSequence(GetSubmissionFrame().Leaves[i].IsRegionalLeaf(), normalizedModifiedFile, out resolvedPath);
                            if (isResolved == false)
                            {
                                string errmsg = StringTable.zd(1595469171) + resolvedPath + StringTable.zd(1595469070) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataNode(modifiedTargetInvalid, GetSubmissionFrame().Leaves[i], errmsg);
                            }
                        }
                    }
                }
            }

            if (hrefMaxLength != null)
            {
                if (TextOption.IsEmpty(leafHref) == false)
                {
                    // Worked example: an href of "\m1\a.pdf" becomes "/m1/a.pdf" after Replace and
                    // "m1/a.pdf" after TrimStart. The measured length is that text plus the prefix
                    // added next.
                    string fullHref = leafHref;
                    fullHref = fullHref.Replace('\\', '/');
                    fullHref = fullHref.TrimStart(new char[] { '/' });
                    // Regional leaves are prefixed with the sequence number, a table string, the
                    // lowercased region of the application record and a second table string. Other
                    // leaves get only the sequence number and the second table string.
                    // MaxLengthHref therefore limits the prefixed path, and a length exactly at
                    // the limit passes because the test is strictly greater.
                    if (isRegionalLeaf)
                    {
                        fullHref = GetMainFrame().sequenceInfo.sequenceNum + StringTable.zd(1595443625) + GetMainFrame().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + fullHref;
                    }
                    else
                    {
                        fullHref = GetMainFrame().sequenceInfo.sequenceNum + StringTable.zd(1595420113) + fullHref;
                    }

                    if (fullHref.Length > GetSettingsFrame().MaxLengthHref)
                    {
                        string errmsg = StringTable.zd(1595469550) + fullHref.Length.ToString() + StringTable.zd(1595443591);
                        errmsg = errmsg + StringTable.zd(1595469448) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
                        AppendLeafMetadataNode(hrefMaxLength, GetSubmissionFrame().Leaves[i], errmsg);
                    }
                }
            }

            if (hrefInvalidChar != null)
            {
                if (rawHref != null)
                {
                    // Eight substrings are searched in the href as given. One of them is the same
                    // string used for the leading and trailing tests on titles and attribute
                    // values below.
                    bool containsInvalidChar = leafHref.Contains(StringTable.zd(1595420102))
                                            || leafHref.Contains(StringTable.zd(1595423898))
                                            || leafHref.Contains(StringTable.zd(1595484222))
                                            || leafHref.Contains(StringTable.zd(1595484198))
                                            || leafHref.Contains(StringTable.zd(1595458219))
                                            || leafHref.Contains(StringTable.zd(1595484206))
                                            || leafHref.Contains(StringTable.zd(1595422447))
                                            || leafHref.Contains(StringTable.zd(1595469701));
                    if (containsInvalidChar)
                    {
                        AppendLeafMetadataNode(hrefInvalidChar, GetSubmissionFrame().Leaves[i], StringTable.zd(1595484630));
                    }
                }
            }

            if (fileNameInvalidChar != null)
            {
                if (rawHref != null)
                {
                    string fileName = leafHref;
                    // The file name is the text after the last occurrence of the table string that
                    // the length rule also splits on. When that string is absent, the whole href
                    // is tested. Backslashes are not converted here, unlike in the length rule, so
                    // an href separated only by backslashes is tested in full.
                    if (leafHref.Contains(StringTable.zd(1595420113)))
                    {
                        // If Substring throws, the empty catch keeps the whole href as the file
                        // name.
                        try
                        {
                            fileName = leafHref.Substring(leafHref.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch
                        {
                        }
                    }

                    bool containsInvalidChar = fileName.Contains(StringTable.zd(1595420102))
                                            || fileName.Contains(StringTable.zd(1595423898))
                                            || fileName.Contains(StringTable.zd(1595484222))
                                            || fileName.Contains(StringTable.zd(1595484198))
                                            || fileName.Contains(StringTable.zd(1595458219))
                                            || fileName.Contains(StringTable.zd(1595484206))
                                            || fileName.Contains(StringTable.zd(1595422447))
                                            || fileName.Contains(StringTable.zd(1595469701));
                    if (containsInvalidChar)
                    {
                        AppendLeafMetadataNode(fileNameInvalidChar, GetSubmissionFrame().Leaves[i], StringTable.zd(1595484643));
                    }
                }
            }

            if (fileNameMaxLength != null)
            {
                if (rawHref != null)
                {
                    // Backslashes become forward slashes before splitting. The text after the last
                    // split string is then measured against MaxFileNameLength, and a name exactly
                    // at the limit passes.
                    string fileName = leafHref.Replace('\\', '/');
                    if (fileName.Contains(StringTable.zd(1595420113)))
                    {
                        try
                        {
                            fileName = fileName.Substring(fileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch
                        {
                        }
                    }

                    if (fileName.Length > GetSettingsFrame().MaxFileNameLength)
                    {
                        string errmsg = StringTable.zd(1595469782) + fileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
                        AppendLeafMetadataNode(fileNameMaxLength, GetSubmissionFrame().Leaves[i], errmsg);
                    }
                }
            }

            if (titleEmpty != null)
            {
                if (TextOption.IsEmpty(titleText))
                {
                    AppendLeafMetadataNode(titleEmpty, GetSubmissionFrame().Leaves[i], StringTable.zd(1595469800));
                }
            }

            if (titleStartAndEndSpace != null)
            {
                // The title is tested for the same table string at either end. A missing title is
                // skipped here and left to the empty-title rule above.
                if (titleText != null && (titleText.StartsWith(StringTable.zd(1595469701)) || titleText.EndsWith(StringTable.zd(1595469701))))
                {
                    string errmsg = StringTable.zd(1595469709) + titleText + StringTable.zd(1595443591);
                    AppendLeafMetadataNode(titleStartAndEndSpace, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (attributeStartAndEndSpace != null)
            {
                bool hasSpacedAttribute = false;
                string attributeNames = string.Empty;
                // Every attribute of the leaf element is scanned, including ones no other rule
                // reads. Each offending name is appended after a table separator, so all offenders
                // end up in a single message rather than one message per attribute.
                for (int j = 0; j < leafLeaf.Attributes.Count; j++)
                {
                    string attributeName = leafLeaf.Attributes[j].Name;
                    string attributeValue = leafLeaf.Attributes[j].Value;
                    if (attributeValue.StartsWith(StringTable.zd(1595469701)) || attributeValue.EndsWith(StringTable.zd(1595469701)))
                    {
                        attributeNames = attributeNames + StringTable.zd(1595420148) + attributeName;
                        hasSpacedAttribute = true;
                    }
                }

                if (hasSpacedAttribute)
                {
                    // TrimStart removes only leading comma characters from the collected list.
                    attributeNames = attributeNames.TrimStart(new char[] { ',' });
                    string errmsg = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);
                    AppendLeafMetadataNode(attributeStartAndEndSpace, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (checksumEmpty != null)
            {
                // This rule runs for every operation, including the fourth. For that operation,
                // the checksumNotAllowed rule further down reports any non-empty checksum.
                string checksum = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595419074));
                if (TextOption.IsEmpty(checksum))
                {
                    AppendLeafMetadataNode(checksumEmpty, GetSubmissionFrame().Leaves[i], StringTable.zd(1595469667));
                }
            }

            if (fileNotFound != null)
            {
                if (operation != StringTable.zd(1595418969) && TextOption.IsEmpty(leafHref) == false)
                {
                    // Existence comes from the Doc already attached to the leaf, so no file-system
                    // check happens here.
                    if (GetSubmissionFrame().Leaves[i].Doc.exists == false)
                    {
                        AppendLeafMetadataNode(fileNotFound, GetSubmissionFrame().Leaves[i], StringTable.zd(1595463087));
                    }
                }
            }

            if (leafReference != null)
            {
                // References are checked under the same conditions as file existence: not the
                // fourth operation, and a non-empty href.
                if (operation != StringTable.zd(1595418969) && TextOption.IsEmpty(leafHref) == false)
                {
                    CheckLeafReference(leafReference, GetSubmissionFrame().Leaves[i]);
                }
            }

            if (checksumNotAllowed != null)
            {
                if (TextOption.TextEquals(operation, StringTable.zd(1595418969)))
                {
                    string checksum = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595419074));
                    // Only a present, non-empty checksum counts; a missing attribute passes.
                    if (checksum != null && checksum.Length > 0)
                    {
                        AppendLeafMetadataNode(checksumNotAllowed, GetSubmissionFrame().Leaves[i], StringTable.zd(1595469630));
                    }
                }
            }

            if (textMaxLength != null)
            {
                // The title and the text attribute are measured separately against the same
                // MaxTextDataLength, so one leaf can receive two textMaxLength errors. Each limit
                // must be strictly exceeded to report.
                string attributeText = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595416790));
                if (titleText != null && titleText.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string errmsg = StringTable.zd(1595468027) + titleText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataNode(textMaxLength, GetSubmissionFrame().Leaves[i], errmsg);
                }

                if (attributeText != null && attributeText.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string errmsg = StringTable.zd(1595467916) + attributeText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataNode(textMaxLength, GetSubmissionFrame().Leaves[i], errmsg);
                }
            }

            if (idInvalid != null)
            {
                // A missing or empty id is reported as invalid.
                string leafId = XMLQuery.GetOriginalAttribute(leafLeaf, StringTable.zd(1595418605));
                bool isValidId = false;
                if (leafId != null && leafId.Length > 0)
                {
                    // Only the first character is tested. char.IsLetter accepts any Unicode
                    // letter, so "a12" passes, while "1ab" fails unless it begins with the
                    // alternative prefix string tested next.
                    char firstChar = leafId.ToCharArray()[0];
                    if (char.IsLetter(firstChar) || leafId.StartsWith(StringTable.zd(1595467946)))
                    {
                        isValidId = true;
                    }
                }

                if (isValidId == false)
                {
                    AppendLeafMetadataNode(idInvalid, GetSubmissionFrame().Leaves[i], StringTable.zd(1595467858));
                }
            }
        }
    }

    /// <summary>
    /// Validates the titles of the node extensions of the submission.
    /// </summary>
    /// <param name="onErrors"></param>
    public void ValidateStructure(List<XmlNode> onErrors)
    {
        // Only three rules apply here, each fetched from the caller's error nodes.
        Dictionary<string, XmlNode> errNodes = BuildNodeDictionary(onErrors);

        XmlNode titleEmpty = FindAndMarkNode(errNodes, StringTable.zd(1595441558));
        XmlNode nodeExtensionUsed = FindAndMarkNode(errNodes, StringTable.zd(1595441634));
        XmlNode titleStartAndEndSpace = FindAndMarkNode(errNodes, StringTable.zd(1595441546));

        // This message is added once for the whole submission when NEList has any entry,
        // independent of the per-entry title checks below.
        if (nodeExtensionUsed != null)
        {
            if (GetSubmissionFrame().NEList.Count > 0)
            {
                AppendMessageElement(nodeExtensionUsed, StringTable.zd(1595467886));
            }
        }

        // One eCTDQuery instance serves every entry. Each title is read from the entry's section
        // node with GetOriginalLeafTitle.
        eCTDQuery query = new eCTDQuery();
        for (int i = 0; i < GetSubmissionFrame().NEList.Count; i++)
        {
            XmlNode section = GetSubmissionFrame().NEList[i].Secion;
            string module = GetSubmissionFrame().NEList[i].Module;
            string title = query.GetOriginalLeafTitle(section);

            if (titleEmpty != null)
            {
                if (TextOption.IsEmpty(title))
                {
                    // Both title rules build the same message from the name of the section's
                    // parent element and the entry's module. Only the error node it is attached to
                    // tells the two cases apart.
                    string errmsg = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendMessageElement(titleEmpty, errmsg);
                }
            }

            if (titleStartAndEndSpace != null)
            {
                if (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701))))
                {
                    string errmsg = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendMessageElement(titleStartAndEndSpace, errmsg);
                }
            }
        }
    }

    /// <summary>
    /// Validates the documents of the regional sections against the application type.
    /// </summary>
    /// <param name="onErrors"></param>
    public void ValidateDtd(List<XmlNode> onErrors)
    {
        // The section checks below work on the regional document only, collected first into
        // per-section leaf lists.
        Dictionary<string, XmlNode> errNodes = BuildNodeDictionary(onErrors);

        XmlNode formFieldMissing = FindAndMarkNode(errNodes, StringTable.zd(1595441490));
        XmlNode hrefNotAllowed = FindAndMarkNode(errNodes, StringTable.zd(1595441478));
        FindAndMarkNode(errNodes, StringTable.zd(1595441530));
        FindAndMarkNode(errNodes, StringTable.zd(1595441518));
        XmlNode multipleDocuments = FindAndMarkNode(errNodes, StringTable.zd(1595441462));
        XmlNode noDocuments = FindAndMarkNode(errNodes, StringTable.zd(1595441450));
        XmlNode hrefSectionMismatch = FindAndMarkNode(errNodes, StringTable.zd(1595441886));
        XmlNode sectionNotAllowed = FindAndMarkNode(errNodes, StringTable.zd(1595441906));

        // regionRoot is selected from the regional document with a fixed XPath. When it is absent,
        // no section is collected and every count below stays zero. The noDocuments rule then
        // fires unless the application type is exempt.
        XmlNode regionRoot = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(StringTable.zd(1595468237));
        List<string> sectionNames = new List<string>();
        Dictionary<string, List<XmlNode>> leavesBySection = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> matchingLeavesBySection = new Dictionary<string, List<XmlNode>>();

        if (regionRoot != null)
        {
            for (int i = 0; i < regionRoot.ChildNodes.Count; i++)
            {
                XmlNode section = regionRoot.ChildNodes[i];
                // Only element children are sections; text, comments and whitespace nodes are
                // skipped.
                if (section.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string sectionName = section.Name;
                // The section name is the element name after the last occurrence of a table
                // string. When that string is absent, LastIndexOf returns -1 and the whole name is
                // kept.
                sectionName = sectionName.Substring(sectionName.LastIndexOf(StringTable.zd(1595422785)) + 1);

                List<XmlNode> leaves = new List<XmlNode>();
                List<XmlNode> matchingLeaves = new List<XmlNode>();
                for (int j = 0; j < section.ChildNodes.Count; j++)
                {
                    XmlNode child = section.ChildNodes[j];
                    // A child is a leaf when its name matches a table string via TextEquals. It is
                    // also a matching leaf when its lowercased href contains the section name. The
                    // section name is not lowercased, so on the section-name side this match is
                    // case-sensitive.
                    if (child.NodeType == XmlNodeType.Element && TextOption.TextEquals(child.Name, StringTable.zd(1595418675)))
                    {
                        leaves.Add(child);
                        string childHref = XMLQuery.GetAttribute(child, StringTable.zd(1595419048));
                        if (childHref.ToLower().Contains(sectionName))
                        {
                            matchingLeaves.Add(child);
                        }
                    }
                }

                // Sections without any leaf are not recorded and are invisible to every later
                // loop. Names must be unique after stripping, because Dictionary.Add throws on a
                // repeated key.
                if (leaves.Count > 0)
                {
                    leavesBySection.Add(sectionName, leaves);
                    matchingLeavesBySection.Add(sectionName, matchingLeaves);
                    sectionNames.Add(sectionName);
                }
            }
        }

        // The default section names are gathered once and reused for every leaf in the href rule
        // below.
        List<string> defaultSectionNames = GetDefaultSectionNames();

        for (int i = 0; i < sectionNames.Count; i++)
        {
            string sectionName = sectionNames[i];
            // Three specific sections may each hold at most one matching leaf. A second one
            // reports multipleDocuments, naming the section element of the first matching leaf.
            // Other sections may hold any number.
            bool isFormSection = TextOption.TextEquals(sectionName, StringTable.zd(1595455765))
                              || TextOption.TextEquals(sectionName, StringTable.zd(1595455854))
                              || TextOption.TextEquals(sectionName, StringTable.zd(1595455744));
            if (isFormSection)
            {
                List<XmlNode> matchingLeaves = matchingLeavesBySection[sectionName];
                if (matchingLeaves.Count > 1)
                {
                    string errmsg = StringTable.zd(1595468268) + matchingLeaves[0].ParentNode.Name;
                    AppendMessageElement(multipleDocuments, errmsg);
                }
            }
        }

        // Every matching leaf in every recorded section, not only the three above, must point to
        // an existing file that contains a form field. The path is the href combined with
        // RegionalBackboneFolder.
        for (int i = 0; i < sectionNames.Count; i++)
        {
            List<XmlNode> matchingLeaves = matchingLeavesBySection[sectionNames[i]];
            for (int j = 0; j < matchingLeaves.Count; j++)
            {
                XmlNode leaf = matchingLeaves[j];
                string leafHref = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
                string leafPath = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, leafHref);
                if (FileSystemOptions.VerifyFileExists(leafPath))
                {
                    // CreateElement returns a new element that is not attached to the document.
                    // XPDFDocument receives it together with the path, the href, the application
                    // folder and the sequence number.
                    XmlElement emptyElement = leaf.OwnerDocument.CreateElement(StringTable.zd(1595411426));
                    bool hasFormField = false;
                    // Any exception while building or querying the document leaves hasFormField
                    // false. An unreadable file is therefore reported with the same message as a
                    // file without form fields.
                    try
                    {
                        XPDFDocument document = new XPDFDocument(leafPath, leafHref, emptyElement, GetMainFrame().sequenceInfo.applicationFolder, GetMainFrame().sequenceInfo.sequenceNum);
                        hasFormField = document.IsFormFieldExists();
                    }
                    catch
                    {
                    }

                    if (hasFormField == false)
                    {
                        string errmsg = StringTable.zd(1595468107) + leafHref + StringTable.zd(1595468128);
                        AppendMessageElement(formFieldMissing, errmsg);
                    }
                }
                else
                {
                    // A missing file goes to the same error node, with a different closing text.
                    string errmsg = StringTable.zd(1595468107) + leafHref + StringTable.zd(1595468032);
                    AppendMessageElement(formFieldMissing, errmsg);
                }
            }
        }

        // Every leaf is checked here, matching or not. An href that ContainsAnyOf rejects against
        // the default section names gets only hrefNotAllowed. Otherwise the href must contain its
        // own section name, and this test is case-sensitive, so a leaf counted as matching above
        // through its lowercased href can still be reported as mismatched here.
        for (int i = 0; i < sectionNames.Count; i++)
        {
            string sectionName = sectionNames[i];
            List<XmlNode> leaves = leavesBySection[sectionName];
            for (int j = 0; j < leaves.Count; j++)
            {
                XmlNode leaf = leaves[j];
                string leafHref = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
                if (ContainsAnyOf(defaultSectionNames, leafHref) == false)
                {
                    string errmsg = StringTable.zd(1595468091) + leafHref + StringTable.zd(1595468505) + leaf.ParentNode.Name;
                    AppendMessageElement(hrefNotAllowed, errmsg);
                }
                else if (leafHref.Contains(sectionName) == false)
                {
                    string errmsg = StringTable.zd(1595468533) + leafHref + StringTable.zd(1595468438) + leaf.ParentNode.Name;
                    AppendMessageElement(hrefSectionMismatch, errmsg);
                }
            }
        }

        // The && binds tighter than ||, so a submission is exempt for either of the first two
        // application types, or for the third type combined with one specific submission type.
        bool isExempt = TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468472))
                     || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468462));
        isExempt = isExempt
                || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595419278))
                && TextOption.TextEquals(GetSubmissionFrame().envelopeSubmissionType, StringTable.zd(1595468372));

        // Each count holds the matching leaves of one of the three form sections. A count stays
        // zero when its section is absent or has no leaf.
        int firstSectionCount = 0;
        int secondSectionCount = 0;
        int thirdSectionCount = 0;
        for (int i = 0; i < sectionNames.Count; i++)
        {
            string sectionName = sectionNames[i];
            List<XmlNode> matchingLeaves = matchingLeavesBySection[sectionName];
            if (TextOption.TextEquals(sectionName, StringTable.zd(1595455765)))
            {
                firstSectionCount = matchingLeaves.Count;
            }

            if (TextOption.TextEquals(sectionName, StringTable.zd(1595455854)))
            {
                secondSectionCount = matchingLeaves.Count;
            }

            if (TextOption.TextEquals(sectionName, StringTable.zd(1595455744)))
            {
                thirdSectionCount = matchingLeaves.Count;
            }
        }

        if (isExempt == false)
        {
            // The noDocuments rule needs at least one matching leaf in any of the three sections.
            // For example, counts of 0, 0 and 1 pass.
            if (secondSectionCount == 0 && firstSectionCount == 0 && thirdSectionCount == 0)
            {
                AppendMessageElement(noDocuments, StringTable.zd(1595468360));
            }
        }

        // The permitted sections come from the envelope application type. When the list contains
        // the first section, any matching leaf in the second section is reported, and the reverse
        // also holds. A type whose list contains both reports whichever of the two holds
        // documents. The third section plays no part in this rule.
        List<string> allowedSectionNames = GetSectionNamesForType(GetSubmissionFrame().envelopeApplicationType);
        bool allowsFirstSection = allowedSectionNames.Contains(StringTable.zd(1595455765));
        bool allowsSecondSection = allowedSectionNames.Contains(StringTable.zd(1595455854));

        if (allowsFirstSection && secondSectionCount > 0)
        {
            string errmsg = StringTable.zd(1595468756) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessageElement(sectionNotAllowed, errmsg);
        }

        if (allowsSecondSection && firstSectionCount > 0)
        {
            string errmsg = StringTable.zd(1595468562) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessageElement(sectionNotAllowed, errmsg);
        }
    }
}
