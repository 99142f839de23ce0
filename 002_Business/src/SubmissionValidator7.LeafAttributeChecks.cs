/*
 * Checks every leaf of the submission frame against a configurable set of rule nodes and attaches
 * a message to the leaf for each rule it breaks. ProcessNodes indexes the given rule nodes and
 * looks each rule up by key. A rule whose lookup returns null is skipped. One pass over the leaves
 * collects duplicate modified-file values and ids, and a second pass uses those sets while testing
 * each leaf's attributes, title, href, checksum and target. ValidateStructure handles the frame's
 * NEList entries in the same way but reports through AppendMessageElement with Error severity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler {
    /// <summary>
    /// Runs the leaf rules in two passes over GetSubmissionFrame().Leaves. The first pass must
    /// finish before the second, because the duplicate checks in the second pass read the sets it
    /// builds.
    /// </summary>
    public void ProcessNodes(List<XmlNode> nodes) {
        // Every rule below is looked up by key in this index. A null result disables that rule,
        // and its whole block is skipped for every leaf.
        Dictionary<string, XmlNode> index = BuildNodeIndex(nodes);
        XmlNode operationCheck = FindNodeByKey(index, StringTable.zd(1595442594));
        XmlNode checksumTypeCheck = FindNodeByKey(index, StringTable.zd(1595442518));
        XmlNode deleteWithHrefCheck = FindNodeByKey(index, StringTable.zd(1595442506));
        XmlNode missingHrefCheck = FindNodeByKey(index, StringTable.zd(1595442558));
        XmlNode newWithModifiedFileCheck = FindNodeByKey(index, StringTable.zd(1595442490));
        XmlNode missingModifiedFileCheck = FindNodeByKey(index, StringTable.zd(1595442478));
        XmlNode hrefLengthCheck = FindNodeByKey(index, StringTable.zd(1595442450));
        XmlNode folderNameCheck = FindNodeByKey(index, StringTable.zd(1595442438));
        XmlNode unresolvedModifiedFileCheck = FindNodeByKey(index, StringTable.zd(1595442882));
        XmlNode titleWhitespaceCheck = FindNodeByKey(index, StringTable.zd(1595442922));
        XmlNode missingTitleCheck = FindNodeByKey(index, StringTable.zd(1595442846));
        XmlNode attributeWhitespaceCheck = FindNodeByKey(index, StringTable.zd(1595442586));
        XmlNode fileNameCheck = FindNodeByKey(index, StringTable.zd(1595442934));
        XmlNode fileNameLengthCheck = FindNodeByKey(index, StringTable.zd(1595442866));
        XmlNode missingChecksumCheck = FindNodeByKey(index, StringTable.zd(1595442854));
        XmlNode missingFileCheck = FindNodeByKey(index, StringTable.zd(1595442778));
        XmlNode fileMetadataCheck = FindNodeByKey(index, StringTable.zd(1595442766));
        XmlNode fileMetadataCheck2 = FindNodeByKey(index, StringTable.zd(1595442786));
        XmlNode fileMetadataCheck3 = FindNodeByKey(index, StringTable.zd(1595442710));
        XmlNode fileMetadataCheck4 = FindNodeByKey(index, StringTable.zd(1595442698));
        XmlNode deleteWithChecksumCheck = FindNodeByKey(index, StringTable.zd(1595442750));
        XmlNode textLengthCheck = FindNodeByKey(index, StringTable.zd(1595443154));
        XmlNode idFormatCheck = FindNodeByKey(index, StringTable.zd(1595443142));
        XmlNode duplicateModifiedFileCheck = FindNodeByKey(index, StringTable.zd(1595443126));
        XmlNode duplicateIdCheck = FindNodeByKey(index, StringTable.zd(1595443038));
        XmlNode sectionMismatchCheck = FindNodeByKey(index, StringTable.zd(1595441338));
        XmlNode parentSectionMismatchCheck = FindNodeByKey(index, StringTable.zd(1595441326));
        XmlNode sectionAttributeCheck = FindNodeByKey(index, StringTable.zd(1595441190));
        XmlNode replacedReplaceCheck = FindNodeByKey(index, StringTable.zd(1595442958));
        XmlNode modifiedFileTargetCheck = FindNodeByKey(index, StringTable.zd(1595443194));
        // Dictionaries with empty-string values, used only as sets. The "seen" sets hold first
        // occurrences, and the "duplicate" sets hold each key that appeared at least twice.
        Dictionary<string, string> duplicateModifiedFiles = new Dictionary<string, string>();
        Dictionary<string, string> seenModifiedFiles = new Dictionary<string, string>();
        Dictionary<string, string> seenIds = new Dictionary<string, string>();
        Dictionary<string, string> duplicateIds = new Dictionary<string, string>();

        // First pass: only collects duplicates and reports nothing.
        for (int leafIndex = 0; leafIndex < GetSubmissionFrame().Leaves.Count; leafIndex++) {
            XmlNode leafNode = GetSubmissionFrame().Leaves[leafIndex].Leaf;
            string modifiedFileKey = XMLQuery.GetOriginalAttribute(leafNode, StringTable.zd(1595423956)) ?? string.Empty;
            // Modified-file values are lowercased and trimmed, so " Docs/A.pdf" and "docs/a.pdf "
            // count as the same key. An empty result is ignored.
            modifiedFileKey = modifiedFileKey.ToLower().Trim();
            if (!TextOption.IsEmpty(modifiedFileKey)) {
                // A value seen three times is added to duplicateModifiedFiles only once, because
                // of the ContainsKey guard.
                if (!seenModifiedFiles.ContainsKey(modifiedFileKey)) {
                    seenModifiedFiles.Add(modifiedFileKey, string.Empty);
                } else if (!duplicateModifiedFiles.ContainsKey(modifiedFileKey)) {
                    duplicateModifiedFiles.Add(modifiedFileKey, string.Empty);
                }
            }
            string idKey = XMLQuery.GetOriginalAttribute(leafNode, StringTable.zd(1595418605)) ?? string.Empty;
            // Ids are trimmed but not lowercased, so "X1" and "x1" count as different ids.
            idKey = idKey.Trim();
            if (!TextOption.IsEmpty(idKey)) {
                if (seenIds.ContainsKey(idKey)) {
                    if (!duplicateIds.ContainsKey(idKey)) {
                        duplicateIds.Add(idKey, string.Empty);
                    }
                } else {
                    seenIds.Add(idKey, string.Empty);
                }
            }
        }
        seenModifiedFiles.Clear();

        // Second pass: reads the leaf's attributes once, then runs each enabled rule in turn. One
        // leaf can receive several messages, including more than one under the same rule.
        for (int leafIndex = 0; leafIndex < GetSubmissionFrame().Leaves.Count; leafIndex++) {
            var leafInfo = GetSubmissionFrame().Leaves[leafIndex];
            XmlNode leaf = leafInfo.Leaf;
            bool isRegional = leafInfo.IsRegionalLeaf();
            string operation = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
            string checksumType = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418420)) ?? string.Empty;
            // The raw href is kept next to its empty-string fallback. This lets the folder and
            // file-name rules run whenever the attribute exists, even when it is empty, while
            // other rules treat missing and empty alike.
            string rawHref = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
            string href = rawHref ?? string.Empty;
            string modifiedFile = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            string leafId = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605)) ?? string.Empty;
            // title stays null when the leaf has no child with the zd(1595419933) name. The
            // missing-title rule treats null like empty, but the whitespace and length rules skip
            // null.
            string title = null;
            XmlNode titleNode = XMLQuery.GetSingleChild(leaf, StringTable.zd(1595419933));
            if (titleNode != null) {
                title = titleNode.InnerText;
            }

            if (operationCheck != null) {
                // The operation must equal one of these four values exactly (case-sensitive). A
                // missing attribute becomes an empty string, so it also fails here.
                if (operation != StringTable.zd(1595416781) && operation != StringTable.zd(1595431748) && operation != StringTable.zd(1595426484) && operation != StringTable.zd(1595418969)) {
                    string message = StringTable.zd(1595446242) + operation + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(operationCheck, leafInfo, message);
                }
            }

            if (checksumTypeCheck != null) {
                // Comparison goes through TextOption.TextEquals rather than ==. A missing checksum
                // type is compared as an empty string.
                if (!TextOption.TextEquals(checksumType, StringTable.zd(1595418408))) {
                    string message = StringTable.zd(1595490034) + checksumType + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(checksumTypeCheck, leafInfo, message);
                }
            }

            if (deleteWithHrefCheck != null) {
                // Flags a leaf with operation zd(1595418969) that still carries a non-empty href.
                if (operation == StringTable.zd(1595418969) && !TextOption.IsEmpty(href)) {
                    string message = StringTable.zd(1595446156) + href + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(deleteWithHrefCheck, leafInfo, message);
                }
            }

            if (missingHrefCheck != null) {
                // Each of the other three operation values needs a non-empty href.
                if ((operation == StringTable.zd(1595416781) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) && TextOption.IsEmpty(href)) {
                    AppendLeafMetadataElement(missingHrefCheck, leafInfo, StringTable.zd(1595446206));
                }
            }

            if (newWithModifiedFileCheck != null) {
                // Flags a leaf with operation zd(1595416781) that carries a non-empty
                // modified-file value.
                if (operation == StringTable.zd(1595416781) && !TextOption.IsEmpty(modifiedFile)) {
                    string message = StringTable.zd(1595446024) + modifiedFile + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(newWithModifiedFileCheck, leafInfo, message);
                }
            }

            if (missingModifiedFileCheck != null) {
                // Each operation value other than zd(1595416781) needs a non-empty modified-file
                // value.
                if ((operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) && TextOption.IsEmpty(modifiedFile)) {
                    AppendLeafMetadataElement(missingModifiedFileCheck, leafInfo, StringTable.zd(1595446051));
                }
            }

            // The target lookup runs when either of the two target rules is enabled. It runs only
            // for the three operations that use a modified file, and only when the value is
            // non-empty.
            if (unresolvedModifiedFileCheck != null || modifiedFileTargetCheck != null) {
                if ((operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) && !TextOption.IsEmpty(modifiedFile)) {
                    XmlNode targetLeaf = null;
                    string targetInfo = null;
                    // FindRegionalNode searches for the target using the leaf's regional flag. Its
                    // result picks the branch: -1 means unresolved, 0 means the section-placement
                    // checks run, and any other value means a target was found, possibly with
                    // targetLeaf filled through the ref argument.
                    int lookupResult = GetContext().GetSubmissionObserver().FindRegionalNode(leafInfo.IsRegionalLeaf(), modifiedFile, ref targetLeaf, ref targetInfo);
                    if (lookupResult == -1) {
                        if (unresolvedModifiedFileCheck != null) {
                            string message = StringTable.zd(1595468940) + modifiedFile + StringTable.zd(1595443591);
                            AppendLeafMetadataElement(unresolvedModifiedFileCheck, leafInfo, message);
                        }
                    } else if (lookupResult == 0) {
                        // allowedSections is a comma-separated list. After the split, the leaf's
                        // grandparent element name must equal one entry exactly, because LINQ
                        // Contains on strings is case-sensitive.
                        string allowedSections = StringTable.zd(1595490027);
                        string grandParentName = leaf.ParentNode.ParentNode.Name;
                        string parentAttribute = string.Empty;
                        // The parent's zd(1595413167) attribute defaults to empty when absent, so
                        // the tests below can compare against fixed values without a null check.
                        if (leaf.ParentNode.Attributes.GetNamedItem(StringTable.zd(1595413167)) != null) {
                            parentAttribute = leaf.ParentNode.Attributes.GetNamedItem(StringTable.zd(1595413167)).Value;
                        }
                        // Reported as unresolved when the grandparent is not in the list, or when
                        // the parent attribute equals zd(1595489816), even if the grandparent is
                        // allowed.
                        if (!allowedSections.Split(new char[] { ',' }).Contains(grandParentName) || parentAttribute == StringTable.zd(1595489816)) {
                            if (unresolvedModifiedFileCheck != null) {
                                string message = StringTable.zd(1595468881) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataElement(unresolvedModifiedFileCheck, leafInfo, message);
                            }
                        }
                        // A separate rule flags a non-empty parent attribute that is none of the
                        // three values listed here. Note that it reuses the zd(1595484164) message
                        // prefix.
                        if (sectionAttributeCheck != null && parentAttribute != string.Empty && parentAttribute != StringTable.zd(1595489816) && parentAttribute != StringTable.zd(1595431110) && parentAttribute != StringTable.zd(1595489797)) {
                            string message = StringTable.zd(1595484164) + modifiedFile + StringTable.zd(1595443591);
                            AppendLeafMetadataElement(sectionAttributeCheck, leafInfo, message);
                        }
                    } else {
                        // The section comparison only runs when the lookup actually returned a
                        // target node.
                        if (targetLeaf != null && !AreInSameSection(leaf, targetLeaf)) {
                            string message = StringTable.zd(1595484164) + modifiedFile + StringTable.zd(1595443591);
                            if (sectionMismatchCheck != null) {
                                AppendLeafMetadataElement(sectionMismatchCheck, leafInfo, message);
                            }
                            // The parent-section rule adds a second message only when the leaf's
                            // direct parent element name matches zd(1595418453) under TextEquals.
                            if (parentSectionMismatchCheck != null && TextOption.TextEquals(leaf.ParentNode.Name, StringTable.zd(1595418453))) {
                                string parentMessage = StringTable.zd(1595484164) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataElement(parentSectionMismatchCheck, leafInfo, parentMessage);
                            }
                        }
                        // Everything in this block is gated on modifiedFileTargetCheck alone. The
                        // replaced-replace and duplicate rules inside need their own nodes as
                        // well.
                        if (modifiedFileTargetCheck != null) {
                            string targetOperation = XMLQuery.GetAttribute(targetLeaf, StringTable.zd(1595419064));
                            if (TextOption.TextEquals(targetOperation, StringTable.zd(1595418969))) {
                                string message = StringTable.zd(1595468915) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataElement(modifiedFileTargetCheck, leafInfo, message);
                            }
                            // Both the target and this leaf must have operation zd(1595431748),
                            // and leaves for which IsSTFXMLLeaf returns true are not reported.
                            if (TextOption.TextEquals(targetOperation, StringTable.zd(1595431748)) && TextOption.TextEquals(operation, StringTable.zd(1595431748))) {
                                if (replacedReplaceCheck != null && !leafInfo.IsSTFXMLLeaf()) {
                                    string message = StringTable.zd(1595468850) + modifiedFile + StringTable.zd(1595443591);
                                    AppendLeafMetadataElement(replacedReplaceCheck, leafInfo, message);
                                }
                            }
                            // Normalized the same way as in the first pass, so the key matches the
                            // entries in duplicateModifiedFiles.
                            string normalizedModifiedFile = modifiedFile.ToLower().Trim();
                            // Because the first pass marked the value as duplicate, every leaf
                            // sharing it is reported, including the first one.
                            if (duplicateModifiedFileCheck != null && duplicateModifiedFiles.ContainsKey(normalizedModifiedFile)) {
                                string message = StringTable.zd(1595469003) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataElement(duplicateModifiedFileCheck, leafInfo, message);
                            }
                            string expectedTarget;
                            // HasEntryInSequence returns the expected target through its out
                            // parameter. When the result is false, that value is put into the
                            // message ahead of the modified-file value.
                            bool targetMatches = GetContext().GetSubmissionObserver().HasEntryInSequence(leafInfo.IsRegionalLeaf(), normalizedModifiedFile, out expectedTarget);
                            if (!targetMatches) {
                                string message = StringTable.zd(1595469171) + expectedTarget + StringTable.zd(1595469070) + modifiedFile + StringTable.zd(1595443591);
                                AppendLeafMetadataElement(modifiedFileTargetCheck, leafInfo, message);
                            }
                        }
                    }
                }
            }

            if (hrefLengthCheck != null) {
                if (!TextOption.IsEmpty(href)) {
                    string fullPath = href;
                    // Backslashes become forward slashes and all leading slashes are dropped, e.g.
                    // "\\m1\\a.pdf" becomes "m1/a.pdf".
                    fullPath = fullPath.Replace('\\', '/');
                    fullPath = fullPath.TrimStart(new char[] { '/' });
                    // The sequence number is prefixed. Regional leaves also get the lowercased
                    // region between the zd(1595443625) and zd(1595420113) separators. For a
                    // non-regional leaf with sequence "0001" and href "m1/a.pdf", the measured
                    // path is "0001", the zd(1595420113) separator, then "m1/a.pdf".
                    if (isRegional) {
                        fullPath = GetContext().sequenceInfo.sequenceNum + StringTable.zd(1595443625) + GetContext().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + fullPath;
                    } else {
                        fullPath = GetContext().sequenceInfo.sequenceNum + StringTable.zd(1595420113) + fullPath;
                    }
                    // Only a length strictly greater than MaxLengthHref is reported. A path of
                    // exactly the maximum passes.
                    if (fullPath.Length > GetSettingsFrame().MaxLengthHref) {
                        string message = StringTable.zd(1595469550) + fullPath.Length.ToString() + StringTable.zd(1595443591);
                        message = message + StringTable.zd(1595469448) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
                        AppendLeafMetadataElement(hrefLengthCheck, leafInfo, message);
                    }
                }
            }

            if (folderNameCheck != null) {
                if (rawHref != null) {
                    // The regex is built from the table pattern for every leaf that has an href
                    // attribute.
                    Regex folderPattern = new Regex(StringTable.zd(1595469481));
                    // The folder is the text before the last zd(1595420113) separator, or the
                    // whole href when there is none. Backslashes are not normalized here, unlike
                    // in the length rules.
                    string folder = href.LastIndexOf(StringTable.zd(1595420113)) == -1 ? href : href.Substring(0, href.LastIndexOf(StringTable.zd(1595420113)));
                    if (!folderPattern.IsMatch(folder)) {
                        AppendLeafMetadataElement(folderNameCheck, leafInfo, StringTable.zd(1595469379));
                    }
                }
            }

            if (fileNameCheck != null) {
                if (rawHref != null) {
                    string fileName = href;
                    // The file name is the text after the last separator. Without a separator, the
                    // whole href is tested against the file-name pattern.
                    if (href.Contains(StringTable.zd(1595420113))) {
                        fileName = href.Substring(href.LastIndexOf(StringTable.zd(1595420113)) + 1);
                    }
                    Regex fileNamePattern = new Regex(StringTable.zd(1595469420));
                    if (!fileNamePattern.IsMatch(fileName)) {
                        AppendLeafMetadataElement(fileNameCheck, leafInfo, StringTable.zd(1595469313));
                    }
                }
            }

            if (fileNameLengthCheck != null) {
                if (rawHref != null) {
                    // Backslashes are normalized before the name is split, so for "m1\\a.pdf" this
                    // rule measures "a.pdf" while the file-name pattern rule above sees the whole
                    // string.
                    string fileName = href.Replace('\\', '/');
                    if (fileName.Contains(StringTable.zd(1595420113))) {
                        fileName = fileName.Substring(fileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
                    }
                    // Strictly greater than MaxFileNameLength is reported. The message gives both
                    // the actual length and the limit.
                    if (fileName.Length > GetSettingsFrame().MaxFileNameLength) {
                        string message = StringTable.zd(1595489840) + fileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
                        AppendLeafMetadataElement(fileNameLengthCheck, leafInfo, message);
                    }
                }
            }

            if (missingTitleCheck != null) {
                if (TextOption.IsEmpty(title)) {
                    AppendLeafMetadataElement(missingTitleCheck, leafInfo, StringTable.zd(1595469800));
                }
            }

            if (titleWhitespaceCheck != null) {
                // Tests only the single zd(1595469701) string at either end of the title. Null
                // titles are left to the missing-title rule.
                if (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701)))) {
                    string message = StringTable.zd(1595469709) + title + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(titleWhitespaceCheck, leafInfo, message);
                }
            }

            if (attributeWhitespaceCheck != null) {
                bool hasPaddedAttribute = false;
                string paddedAttributes = string.Empty;
                // Scans every attribute on the leaf through Value, not through
                // GetOriginalAttribute. Each one that starts or ends with either of the two tested
                // strings is collected.
                for (int attributeIndex = 0; attributeIndex < leaf.Attributes.Count; attributeIndex++) {
                    string attributeName = leaf.Attributes[attributeIndex].Name;
                    string attributeValue = leaf.Attributes[attributeIndex].Value;
                    if (attributeValue.StartsWith(StringTable.zd(1595469701)) || attributeValue.EndsWith(StringTable.zd(1595469701)) || attributeValue.StartsWith(StringTable.zd(1595422785)) || attributeValue.EndsWith(StringTable.zd(1595422785))) {
                        // Each offending attribute name is appended after a zd(1595420148)
                        // separator. Leading ',' characters are then trimmed from the joined list
                        // before it goes into a single message.
                        paddedAttributes = paddedAttributes + StringTable.zd(1595420148) + attributeName;
                        hasPaddedAttribute = true;
                    }
                }
                if (hasPaddedAttribute) {
                    paddedAttributes = paddedAttributes.TrimStart(new char[] { ',' });
                    string message = StringTable.zd(1595490259) + paddedAttributes + StringTable.zd(1595490244);
                    AppendLeafMetadataElement(attributeWhitespaceCheck, leafInfo, message);
                }
            }

            if (missingChecksumCheck != null) {
                string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                // IsEmpty treats a missing checksum attribute the same as an empty one.
                if (TextOption.IsEmpty(checksum)) {
                    AppendLeafMetadataElement(missingChecksumCheck, leafInfo, StringTable.zd(1595469667));
                }
            }

            if (missingFileCheck != null) {
                // Only leaves that are not zd(1595418969) and have a non-empty href are checked.
                // The rule relies on leafInfo.Doc.exists, which is set outside this method.
                if (operation != StringTable.zd(1595418969) && !TextOption.IsEmpty(href)) {
                    if (!leafInfo.Doc.exists) {
                        AppendLeafMetadataElement(missingFileCheck, leafInfo, StringTable.zd(1595463087));
                    }
                }
            }

            if (fileMetadataCheck != null) {
                if (operation != StringTable.zd(1595418969) && !TextOption.IsEmpty(href)) {
                    // CheckLeafMetadata receives all four metadata rule nodes. Only the first is
                    // tested for null here, so the other three may be passed as null.
                    CheckLeafMetadata(fileMetadataCheck, fileMetadataCheck2, fileMetadataCheck3, fileMetadataCheck4, leafInfo);
                }
            }

            if (deleteWithChecksumCheck != null) {
                if (TextOption.TextEquals(operation, StringTable.zd(1595418969))) {
                    string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                    // Any non-empty checksum on a zd(1595418969) leaf is reported.
                    if (checksum != null && checksum.Length > 0) {
                        AppendLeafMetadataElement(deleteWithChecksumCheck, leafInfo, StringTable.zd(1595469630));
                    }
                }
            }

            if (textLengthCheck != null) {
                string attributeText = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595416790));
                // The title and the zd(1595416790) attribute are measured separately against
                // MaxTextDataLength. When both are too long, two messages go under the same rule.
                if (title != null && title.Length > GetSettingsFrame().MaxTextDataLength) {
                    string message = StringTable.zd(1595468027) + title.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataElement(textLengthCheck, leafInfo, message);
                }
                if (attributeText != null && attributeText.Length > GetSettingsFrame().MaxTextDataLength) {
                    string message = StringTable.zd(1595467916) + attributeText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataElement(textLengthCheck, leafInfo, message);
                }
            }

            if (idFormatCheck != null) {
                string idValue = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
                bool validId = false;
                // A valid id is non-empty and begins with a letter or with the zd(1595467946)
                // prefix, so "a1" passes and "1a" fails. A missing attribute also fails.
                if (idValue != null && idValue.Length > 0) {
                    char firstChar = idValue.ToCharArray()[0];
                    if (char.IsLetter(firstChar) || idValue.StartsWith(StringTable.zd(1595467946))) {
                        validId = true;
                    }
                }
                if (!validId) {
                    AppendLeafMetadataElement(idFormatCheck, leafInfo, StringTable.zd(1595467858));
                }
            }

            // Every leaf whose id is in the duplicate set is reported, so the first occurrence is
            // flagged as well as later ones.
            if (duplicateIdCheck != null && duplicateIds.ContainsKey(leafId)) {
                AppendLeafMetadataElement(duplicateIdCheck, leafInfo, StringTable.zd(1595490198));
            }
        }
    }

    /// <summary>
    /// Checks the frame's NEList entries. It looks up three rules by key in the same kind of index,
    /// and each report is an Error-severity message rather than a leaf element.
    /// </summary>
    public void ValidateStructure(List<XmlNode> nodes) {
        Dictionary<string, XmlNode> index = BuildNodeIndex(nodes);
        XmlNode emptyTitleCheck = FindNodeByKey(index, StringTable.zd(1595441558));
        XmlNode nodeExtensionCheck = FindNodeByKey(index, StringTable.zd(1595441634));
        XmlNode titleWhitespaceCheck = FindNodeByKey(index, StringTable.zd(1595441546));
        // One message is added when NEList is non-empty, however many entries it has. The entries
        // are then checked one by one below.
        if (nodeExtensionCheck != null) {
            if (GetSubmissionFrame().NEList.Count > 0) {
                AppendMessageElement(nodeExtensionCheck, StringTable.zd(1595467886), MessageSeverity.Error, null);
            }
        }
        eCTDQuery query = new eCTDQuery();
        for (int entryIndex = 0; entryIndex < GetSubmissionFrame().NEList.Count; entryIndex++) {
            XmlNode section = GetSubmissionFrame().NEList[entryIndex].Secion;
            string module = GetSubmissionFrame().NEList[entryIndex].Module;
            // The reported section name comes from the entry's parent element. When that parent is
            // named zd(1595431072), the grandparent's name is used instead.
            string sectionName = section.ParentNode.Name == StringTable.zd(1595431072) ? section.ParentNode.ParentNode.Name : section.ParentNode.Name;
            // The title is read with eCTDQuery.GetOriginalLeafTitle, and null is possible. The
            // empty-title rule treats null like empty, and the whitespace rule skips it.
            string title = query.GetOriginalLeafTitle(section);
            if (emptyTitleCheck != null) {
                if (TextOption.IsEmpty(title)) {
                    string message = StringTable.zd(1595490208) + sectionName + StringTable.zd(1595485811) + module;
                    AppendMessageElement(emptyTitleCheck, message, MessageSeverity.Error, null);
                }
            }
            if (titleWhitespaceCheck != null) {
                // Both per-entry rules build the same message text from section name and module.
                // They differ only in which rule node the message is attached to.
                if (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701)))) {
                    string message = StringTable.zd(1595490208) + sectionName + StringTable.zd(1595485811) + module;
                    AppendMessageElement(titleWhitespaceCheck, message, MessageSeverity.Error, null);
                }
            }
        }
    }
}
