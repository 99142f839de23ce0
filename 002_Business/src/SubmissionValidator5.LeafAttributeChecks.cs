/*
 * Checks every leaf of the current submission against a set of optional rule nodes and records an
 * error for each violation, and runs a smaller set of checks over the entries of NEList. Both
 * public methods index the rule nodes they are given by key and look up each rule they know. A
 * rule that is absent comes back null and switches its check off, so the caller picks the checks
 * through the nodes it passes in. ProcessNodes walks GetSubmissionFrame().Leaves twice: the first
 * pass finds modified-file values and regional hrefs that occur more than once, and the second
 * runs the per-leaf checks using those results. Findings are recorded through AppendLeafError or
 * AppendMessage, and neither method returns anything.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler {
    /// <summary>
    /// Runs every active leaf-level rule over all submission leaves. Several checks share inputs:
    /// isInitialSequence, applicationFolderName and the two duplicate sets are all worked out once
    /// before the main loop.
    /// </summary>
    public void ProcessNodes(List<XmlNode> nodes) {
        // Each FindNodeByKey result below is null when the rule is not among the nodes, and every
        // check further down tests its rule for null before reporting.
        Dictionary<string, XmlNode> rules = IndexNodesByKey(nodes);
        XmlNode checksumTypeRule = FindNodeByKey(rules, StringTable.zd(1595442518));
        XmlNode titleWhitespaceRule = FindNodeByKey(rules, StringTable.zd(1595442922));
        XmlNode titleMissingRule = FindNodeByKey(rules, StringTable.zd(1595442846));
        XmlNode attributeWhitespaceRule = FindNodeByKey(rules, StringTable.zd(1595442586));
        XmlNode hrefRule = FindNodeByKey(rules, StringTable.zd(1595441354));
        XmlNode fileNameLengthRule = FindNodeByKey(rules, StringTable.zd(1595442866));
        XmlNode checksumMissingRule = FindNodeByKey(rules, StringTable.zd(1595442854));
        XmlNode missingFileRule = FindNodeByKey(rules, StringTable.zd(1595442778));
        XmlNode leafReferenceRule = FindNodeByKey(rules, StringTable.zd(1595442766));
        XmlNode deleteChecksumRule = FindNodeByKey(rules, StringTable.zd(1595442750));
        XmlNode textLengthRule = FindNodeByKey(rules, StringTable.zd(1595443154));
        XmlNode idFormatRule = FindNodeByKey(rules, StringTable.zd(1595443142));
        XmlNode regionOperationRule = FindNodeByKey(rules, StringTable.zd(1595443182));
        XmlNode lifecycleRule = FindNodeByKey(rules, StringTable.zd(1595443074));
        XmlNode duplicateModifiedFileRule = FindNodeByKey(rules, StringTable.zd(1595443126));
        XmlNode duplicateHrefRule = FindNodeByKey(rules, StringTable.zd(1595443114));
        XmlNode identicalFileRule = FindNodeByKey(rules, StringTable.zd(1595443058));
        XmlNode stfReplaceRule = FindNodeByKey(rules, StringTable.zd(1595442958));
        XmlNode fileCategoryOneRule = FindNodeByKey(rules, StringTable.zd(1595442978));
        XmlNode fileCategoryTwoRule = FindNodeByKey(rules, StringTable.zd(1595441366));
        XmlNode invalidCharacterRule = FindNodeByKey(rules, StringTable.zd(1595441406));
        XmlNode lowerCaseHrefRule = FindNodeByKey(rules, StringTable.zd(1595442438));
        XmlNode hrefCharacterRule = FindNodeByKey(rules, StringTable.zd(1595441298));

        // The false set here is always replaced on the next assignment. isInitialSequence is later
        // used by the lifecycle checks and by the region operation check.
        bool isInitialSequence = false;
        string regionText = string.Empty;
        // Region text is fetched only when the region operation rule is active; otherwise
        // regionText keeps its empty default.
        if (regionOperationRule != null) {
            regionText = GetRegionText();
        }
        isInitialSequence = TextOption.TextEquals(GetSubmissionFrame().Submission.SequenceFolderName, StringTable.zd(1595442380)) || TextOption.TextEquals(regionText, StringTable.zd(1595462818));
        // This is the last path entry of the application folder. It becomes the first segment of
        // the full href rebuilt for the href length check.
        string applicationFolderName = PathOptions.GetLowestPathEntry(Frame().sequenceInfo.applicationFolder);
        // These dictionaries act as sets and their values are never read. The seen sets record a
        // key's first occurrence, and the duplicate sets get a key on its second occurrence only.
        // For example, modified-file values "A.pdf", " a.pdf " and "b.pdf" normalise to "a.pdf",
        // "a.pdf" and "b.pdf", so only "a.pdf" ends up in duplicateModifiedFiles.
        Dictionary<string, string> duplicateModifiedFiles = new Dictionary<string, string>();
        Dictionary<string, string> seenModifiedFiles = new Dictionary<string, string>();
        Dictionary<string, string> duplicateHrefs = new Dictionary<string, string>();
        Dictionary<string, string> seenHrefs = new Dictionary<string, string>();

        // The first pass collects duplicates across all leaves, so the second pass can flag every
        // leaf involved, not only the later ones.
        for (int index = 0; index < GetSubmissionFrame().Leaves.Count; index++) {
            XmlNode leaf = GetSubmissionFrame().Leaves[index].Leaf;
            // Values are lowercased and trimmed so that case and surrounding whitespace do not
            // hide a duplicate. The same normalisation is repeated at the lookups in the second
            // pass.
            string modifiedFile = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            modifiedFile = modifiedFile.ToLower().Trim();
            string href = XMLQuery.GetEctdLeafHref(leaf);
            href = href.ToLower().Trim();
            if (!TextOption.IsEmpty(modifiedFile)) {
                if (!seenModifiedFiles.ContainsKey(modifiedFile)) {
                    seenModifiedFiles.Add(modifiedFile, string.Empty);
                } else if (!duplicateModifiedFiles.ContainsKey(modifiedFile)) {
                    duplicateModifiedFiles.Add(modifiedFile, string.Empty);
                }
            }
            // Only hrefs of regional leaves are counted. The lookup in the second pass does not
            // check the leaf kind, so any leaf whose href matches a repeated regional href is also
            // flagged.
            if (!TextOption.IsEmpty(href) && GetSubmissionFrame().Leaves[index].IsRegionalLeaf()) {
                if (!seenHrefs.ContainsKey(href)) {
                    seenHrefs.Add(href, string.Empty);
                } else if (!duplicateHrefs.ContainsKey(href)) {
                    duplicateHrefs.Add(href, string.Empty);
                }
            }
        }
        // Only the duplicate sets are read after this point.
        seenModifiedFiles.Clear();
        seenHrefs.Clear();

        // This is the second pass, where each block below is one independent rule and a single
        // leaf can collect several errors.
        for (int index = 0; index < GetSubmissionFrame().Leaves.Count; index++) {
            XmlNode leaf = GetSubmissionFrame().Leaves[index].Leaf;
            bool isStfXmlLeaf = GetSubmissionFrame().Leaves[index].IsSTFXMLLeaf();
            bool isRegionalLeaf = GetSubmissionFrame().Leaves[index].IsRegionalLeaf();
            // operation, checksumType and modifiedFile default to empty when their attribute is
            // missing. rawHref keeps the null, so the href-format checks further down can skip
            // leaves that have no href attribute at all while still treating an empty one as
            // present.
            string operation = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
            string checksumType = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418420)) ?? string.Empty;
            string rawHref = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
            string href = rawHref ?? string.Empty;
            string modifiedFile = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            // title stays null when the leaf has no title child. Checks that use
            // TextOption.IsEmpty treat this like an empty title, while the whitespace and length
            // checks skip null.
            string title = null;
            XmlNode titleNode = XMLQuery.GetSingleChild(leaf, StringTable.zd(1595419933));
            if (titleNode != null) {
                title = titleNode.InnerText;
            }

            // ClassifyPath is called only for leaves with an href and only when one of the two
            // category rules is active. A result of 1 or 2 selects the matching rule and message;
            // any other result reports nothing.
            if (!TextOption.IsEmpty(href) && (fileCategoryOneRule != null || fileCategoryTwoRule != null)) {
                string filePath = GetSubmissionFrame().Leaves[index].Doc.FilePath;
                int fileCategory = GetRuleFrame().ClassifyPath(filePath);
                if (fileCategory == 1) {
                    string message = StringTable.zd(1595462828);
                    if (fileCategoryOneRule != null) {
                        AppendLeafError(fileCategoryOneRule, GetSubmissionFrame().Leaves[index], message);
                    }
                } else if (fileCategory == 2) {
                    string message = StringTable.zd(1595462769);
                    if (fileCategoryTwoRule != null) {
                        AppendLeafError(fileCategoryTwoRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The whole lifecycle block runs if any of these rules is present. Most messages
            // inside it are still only appended when lifecycleRule itself is non-null. The
            // identical-file check needs both identicalFileRule and stfReplaceRule to open the
            // block.
            if (lifecycleRule != null || duplicateModifiedFileRule != null || duplicateHrefRule != null || (identicalFileRule != null && stfReplaceRule != null)) {
                // The operation must be one of four fixed values, compared with the ordinal,
                // case-sensitive string operator. An empty or missing operation fails this test,
                // and its message shows an empty value.
                if (operation != StringTable.zd(1595416781) && operation != StringTable.zd(1595431748) && operation != StringTable.zd(1595426484) && operation != StringTable.zd(1595418969)) {
                    string message = StringTable.zd(1595446242) + operation + StringTable.zd(1595443591);
                    if (lifecycleRule != null) {
                        AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
                // A leaf with the zd(1595418969) operation must not carry an href.
                if (operation == StringTable.zd(1595418969)) {
                    if (!TextOption.IsEmpty(href)) {
                        string message = StringTable.zd(1595446156) + href + StringTable.zd(1595443591);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
                // Leaves with the other three operations need both an href and a title. Each
                // missing part gets its own lifecycle error.
                if (operation == StringTable.zd(1595416781) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) {
                    if (TextOption.IsEmpty(href)) {
                        string message = StringTable.zd(1595446206);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                    if (TextOption.IsEmpty(title)) {
                        string message = StringTable.zd(1595469800);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
                // The href is normalised the same way as in the first pass before the lookup, but
                // the message shows it as written in the leaf.
                if (!TextOption.IsEmpty(href)) {
                    string normalizedHref = href.ToLower().Trim();
                    if (duplicateHrefs.ContainsKey(normalizedHref)) {
                        string message = StringTable.zd(1595462681) + href + StringTable.zd(1595443591);
                        if (duplicateHrefRule != null) {
                            AppendLeafError(duplicateHrefRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
                // The zd(1595416781) operation must not reference a modified file.
                if (operation == StringTable.zd(1595416781)) {
                    if (!TextOption.IsEmpty(modifiedFile)) {
                        string message = StringTable.zd(1595446024) + modifiedFile + StringTable.zd(1595443591);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
                // The remaining three operations must reference a modified file, and they are
                // reported outright when the sequence is an initial one.
                if (operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) {
                    if (TextOption.IsEmpty(modifiedFile)) {
                        string message = StringTable.zd(1595446051);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                    if (isInitialSequence) {
                        string message = StringTable.zd(1595463128);
                        if (lifecycleRule != null) {
                            AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
                // FindRegionalNode resolves the referenced leaf and its sequence through the ref
                // arguments. A result of -1 or 0 yields its own message. Any other result is
                // treated as found, and only then are modifiedLeaf and modifiedSequence used.
                if (operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) {
                    if (!TextOption.IsEmpty(modifiedFile)) {
                        XmlNode modifiedLeaf = null;
                        string modifiedSequence = null;
                        int lookupResult = Frame().GetSubmissionObserver().FindRegionalNode(GetSubmissionFrame().Leaves[index].IsRegionalLeaf(), modifiedFile, ref modifiedLeaf, ref modifiedSequence);
                        if (lookupResult == -1) {
                            string message = StringTable.zd(1595468940) + modifiedFile + StringTable.zd(1595443591);
                            if (lifecycleRule != null) {
                                AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                            }
                        } else if (lookupResult == 0) {
                            string message = StringTable.zd(1595468881) + modifiedFile + StringTable.zd(1595443591);
                            if (lifecycleRule != null) {
                                AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                            }
                        } else {
                            // The referenced leaf's operation is read with GetAttribute rather
                            // than GetOriginalAttribute.
                            string modifiedOperation = XMLQuery.GetAttribute(modifiedLeaf, StringTable.zd(1595419064));
                            // An STF XML leaf whose referenced leaf carries the zd(1595431748)
                            // operation is reported under stfReplaceRule, not under lifecycleRule.
                            if (isStfXmlLeaf) {
                                if (TextOption.TextEquals(modifiedOperation, StringTable.zd(1595431748))) {
                                    string message = StringTable.zd(1595463149) + modifiedFile + StringTable.zd(1595443591);
                                    if (stfReplaceRule != null) {
                                        AppendLeafError(stfReplaceRule, GetSubmissionFrame().Leaves[index], message);
                                    }
                                }
                            }
                            // A leaf may not point at a leaf whose own operation is
                            // zd(1595418969).
                            if (TextOption.TextEquals(modifiedOperation, StringTable.zd(1595418969))) {
                                string message = StringTable.zd(1595468915) + modifiedFile + StringTable.zd(1595443591);
                                if (lifecycleRule != null) {
                                    AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                                }
                            }
                            // Duplicate modified-file references are reported only here, so a leaf
                            // is flagged only when its operation is one of these three and its
                            // target was found.
                            string normalizedModifiedFile = modifiedFile.ToLower().Trim();
                            if (duplicateModifiedFiles.ContainsKey(normalizedModifiedFile)) {
                                string message = StringTable.zd(1595469003) + modifiedFile + StringTable.zd(1595443591);
                                if (duplicateModifiedFileRule != null) {
                                    AppendLeafError(duplicateModifiedFileRule, GetSubmissionFrame().Leaves[index], message);
                                }
                            }
                            string expectedPath;
                            // When the referenced path has no entry in the expected sequence,
                            // HasEntryInSequence returns false and supplies expectedPath for the
                            // message.
                            bool pathMatches = Frame().GetSubmissionObserver().HasEntryInSequence(GetSubmissionFrame().Leaves[index].IsRegionalLeaf(), normalizedModifiedFile, out expectedPath);
                            if (!pathMatches) {
                                string message = StringTable.zd(1595469171) + expectedPath + StringTable.zd(1595469070) + modifiedFile + StringTable.zd(1595443591);
                                if (lifecycleRule != null) {
                                    AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                                }
                            }
                            // The file comparison is limited to two of the operations and to
                            // leaves whose own document exists. The target path is built as
                            // application folder path, then modifiedSequence, then the regional
                            // folder (left empty for non-regional leaves), then the referenced
                            // leaf's href.
                            if (operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484)) {
                                if (GetSubmissionFrame().Leaves[index].Doc.exists) {
                                    string modifiedHref = XMLQuery.GetEctdLeafHref(modifiedLeaf);
                                    string applicationPath = PathOptions.GetFolderPath(GetSubmissionFrame().sequenceFolderPath);
                                    string regionalFolder = string.Empty;
                                    if (GetSubmissionFrame().Leaves[index].IsRegionalLeaf()) {
                                        regionalFolder = StringTable.zd(1595469095);
                                    }
                                    string modifiedFolder = PathOptions.Combine(applicationPath, modifiedSequence, regionalFolder);
                                    string modifiedFilePath = PathOptions.Combine(modifiedFolder, modifiedHref);
                                    string currentFilePath = GetSubmissionFrame().Leaves[index].Doc.FilePath;
                                    if (FileSystemOptions.VerifyFileExists(modifiedFilePath)) {
                                        // An error is raised only when the target file exists and
                                        // IsBothFilesSame reports the two files as the same.
                                        if (FileSystemOptions.IsBothFilesSame(currentFilePath, modifiedFilePath)) {
                                            string message = StringTable.zd(1595469523) + modifiedFile + StringTable.zd(1595443591);
                                            if (identicalFileRule != null) {
                                                AppendLeafError(identicalFileRule, GetSubmissionFrame().Leaves[index], message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This is the same missing-document test as the missingFileRule block further
                // down, but reported under lifecycleRule.
                if (operation != StringTable.zd(1595418969)) {
                    if (!TextOption.IsEmpty(href)) {
                        if (!GetSubmissionFrame().Leaves[index].Doc.exists) {
                            string message = StringTable.zd(1595463087);
                            if (lifecycleRule != null) {
                                AppendLeafError(lifecycleRule, GetSubmissionFrame().Leaves[index], message);
                            }
                        }
                    }
                }
            }

            // checksumType is empty when the attribute is missing, so a missing checksum type
            // fails the comparison and is reported with an empty value.
            if (checksumTypeRule != null) {
                if (!TextOption.TextEquals(checksumType, StringTable.zd(1595418408))) {
                    string message = StringTable.zd(1595446167) + checksumType + StringTable.zd(1595443591);
                    AppendLeafError(checksumTypeRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // Any href containing the zd(1595420102) string is rejected under hrefCharacterRule.
            if (hrefCharacterRule != null) {
                if (!TextOption.IsEmpty(href)) {
                    if (href.Contains(StringTable.zd(1595420102))) {
                        string message = StringTable.zd(1595462982);
                        AppendLeafError(hrefCharacterRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The length is measured on the path the href would have inside the application.
            // Backslashes become forward slashes and leading slashes are dropped. The result is
            // then prefixed with the application folder name and sequence number, plus the
            // lowercased region for regional leaves, joined by the separator strings.
            if (hrefRule != null) {
                if (!TextOption.IsEmpty(href)) {
                    string fullHref = href;
                    fullHref = fullHref.Replace('\\', '/');
                    fullHref = fullHref.TrimStart('/');
                    if (isRegionalLeaf) {
                        fullHref = applicationFolderName + StringTable.zd(1595420113) + Frame().sequenceInfo.sequenceNum + StringTable.zd(1595443625) + Frame().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + fullHref;
                    } else {
                        fullHref = applicationFolderName + StringTable.zd(1595420113) + Frame().sequenceInfo.sequenceNum + StringTable.zd(1595420113) + fullHref;
                    }
                    // The limit comes from settings, and the message reports both the measured
                    // length and the limit.
                    if (fullHref.Length > GetSettingsFrame().MaxLengthHref) {
                        string message = StringTable.zd(1595469550) + fullHref.Length.ToString() + StringTable.zd(1595443591);
                        message = message + StringTable.zd(1595469448) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
                        AppendLeafError(hrefRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The folder part is everything before the last zd(1595420113) separator, or the whole
            // href when there is none. Unlike the length check, backslashes are not converted
            // here.
            if (hrefRule != null) {
                if (rawHref != null) {
                    Regex folderPattern = new Regex(StringTable.zd(1595469481));
                    string folderPart = href.LastIndexOf(StringTable.zd(1595420113)) == -1 ? href : href.Substring(0, href.LastIndexOf(StringTable.zd(1595420113)));
                    if (!folderPattern.IsMatch(folderPart)) {
                        string message = StringTable.zd(1595469379);
                        AppendLeafError(hrefRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The href must already be lowercase. A whitespace-only href is skipped, and the
            // message shows the href value.
            if (lowerCaseHrefRule != null) {
                if (rawHref != null && rawHref.Trim().Length > 0) {
                    if (rawHref != rawHref.ToLower()) {
                        string message = StringTable.zd(1595446156) + href + StringTable.zd(1595443591);
                        AppendLeafError(lowerCaseHrefRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // Both href and modified-file values are tested for either of two substrings, and each
            // gets its own message. modifiedFile is never null here because it defaults to empty.
            if (invalidCharacterRule != null) {
                if (rawHref != null) {
                    if (href.Contains(StringTable.zd(1595420102)) || href.Contains(StringTable.zd(1595423898))) {
                        string message = StringTable.zd(1595446156) + href + StringTable.zd(1595443591);
                        AppendLeafError(invalidCharacterRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
                if (modifiedFile != null && modifiedFile.Trim().Length > 0) {
                    if (modifiedFile.Contains(StringTable.zd(1595420102)) || modifiedFile.Contains(StringTable.zd(1595423898))) {
                        string message = StringTable.zd(1595446038) + modifiedFile + StringTable.zd(1595443591);
                        AppendLeafError(invalidCharacterRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The file name is the text after the last separator, or the whole href when there is
            // none, and it must match the file-name pattern.
            if (hrefRule != null) {
                if (rawHref != null) {
                    string fileName = href;
                    if (href.Contains(StringTable.zd(1595420113))) {
                        try {
                            fileName = href.Substring(href.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        } catch {
                        }
                    }
                    Regex fileNamePattern = new Regex(StringTable.zd(1595469420));
                    if (!fileNamePattern.IsMatch(fileName)) {
                        string message = StringTable.zd(1595469313);
                        AppendLeafError(hrefRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // Backslashes are turned into forward slashes before the name is split off, which the
            // pattern check above does not do, so the two checks can see different file names.
            if (fileNameLengthRule != null) {
                if (rawHref != null) {
                    string fileName = href.Replace('\\', '/');
                    if (fileName.Contains(StringTable.zd(1595420113))) {
                        try {
                            fileName = fileName.Substring(fileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        } catch {
                        }
                    }
                    if (fileName.Length > GetSettingsFrame().MaxFileNameLength) {
                        string message = StringTable.zd(1595469782) + fileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
                        AppendLeafError(fileNameLengthRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // A null title counts as missing here as well.
            if (titleMissingRule != null) {
                if (TextOption.IsEmpty(title)) {
                    string message = StringTable.zd(1595469800);
                    AppendLeafError(titleMissingRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // The title is flagged when it starts or ends with the zd(1595469701) string. A
            // missing title is left to the rule above.
            if (titleWhitespaceRule != null) {
                if (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701)))) {
                    string message = StringTable.zd(1595469709) + title + StringTable.zd(1595443591);
                    AppendLeafError(titleWhitespaceRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // This collects every attribute whose value starts or ends with the zd(1595469701)
            // string. Each name is added with the zd(1595420148) prefix, and leading commas are
            // trimmed afterwards. For example, flagged attributes a and b give prefix+a+prefix+b
            // before the trim, and only one error is raised per leaf.
            if (attributeWhitespaceRule != null) {
                bool found = false;
                string attributeNames = string.Empty;
                // The loop reads the leaf's current attribute values, not the original ones used
                // elsewhere.
                for (int attributeIndex = 0; attributeIndex < leaf.Attributes.Count; attributeIndex++) {
                    string attributeName = leaf.Attributes[attributeIndex].Name;
                    string attributeValue = leaf.Attributes[attributeIndex].Value;
                    if (attributeValue.StartsWith(StringTable.zd(1595469701)) || attributeValue.EndsWith(StringTable.zd(1595469701))) {
                        attributeNames = attributeNames + StringTable.zd(1595420148) + attributeName;
                        found = true;
                    }
                }
                if (found) {
                    attributeNames = attributeNames.TrimStart(',');
                    string message = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);
                    AppendLeafError(attributeWhitespaceRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // An empty or missing checksum attribute is reported.
            if (checksumMissingRule != null) {
                string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                if (TextOption.IsEmpty(checksum)) {
                    string message = StringTable.zd(1595469667);
                    AppendLeafError(checksumMissingRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // Only leaves that do not have the zd(1595418969) operation and do have an href are
            // expected to have an existing document.
            if (missingFileRule != null) {
                if (operation != StringTable.zd(1595418969)) {
                    if (!TextOption.IsEmpty(href)) {
                        if (!GetSubmissionFrame().Leaves[index].Doc.exists) {
                            string message = StringTable.zd(1595463087);
                            AppendLeafError(missingFileRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
            }

            // CheckLeafReferences runs under the same conditions as the missing-file check.
            if (leafReferenceRule != null) {
                if (operation != StringTable.zd(1595418969)) {
                    if (!TextOption.IsEmpty(href)) {
                        CheckLeafReferences(leafReferenceRule, GetSubmissionFrame().Leaves[index]);
                    }
                }
            }

            // A leaf with the zd(1595418969) operation must not carry a non-empty checksum.
            if (deleteChecksumRule != null) {
                if (TextOption.TextEquals(operation, StringTable.zd(1595418969))) {
                    string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                    if (checksum != null && checksum.Length > 0) {
                        string message = StringTable.zd(1595469630);
                        AppendLeafError(deleteChecksumRule, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }

            // The title and one text attribute are each compared with the same MaxTextDataLength.
            // Each gets its own message, so one leaf can receive two errors from this rule.
            if (textLengthRule != null) {
                string attributeText = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595416790));
                if (title != null && title.Length > GetSettingsFrame().MaxTextDataLength) {
                    string message = StringTable.zd(1595468027) + title.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafError(textLengthRule, GetSubmissionFrame().Leaves[index], message);
                }
                if (attributeText != null && attributeText.Length > GetSettingsFrame().MaxTextDataLength) {
                    string message = StringTable.zd(1595467916) + attributeText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafError(textLengthRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // The id must be non-empty and start with a letter or with the zd(1595467946) prefix.
            // For example, "a12" passes, while "12a" passes only if that prefix matches. A missing
            // id is reported.
            if (idFormatRule != null) {
                string leafId = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
                bool validId = false;
                if (leafId != null && leafId.Length > 0) {
                    char firstCharacter = leafId.ToCharArray()[0];
                    if (char.IsLetter(firstCharacter) || leafId.StartsWith(StringTable.zd(1595467946))) {
                        validId = true;
                    }
                }
                if (!validId) {
                    string message = StringTable.zd(1595467858);
                    AppendLeafError(idFormatRule, GetSubmissionFrame().Leaves[index], message);
                }
            }

            // This only applies to leaves whose parent element has the given name. In an initial
            // sequence the operation must be zd(1595416781); otherwise it must be zd(1595418969)
            // or zd(1595426484).
            if (regionOperationRule != null) {
                if (TextOption.TextEquals(leaf.ParentNode.Name, StringTable.zd(1595463018))) {
                    if (isInitialSequence) {
                        if (!TextOption.TextEquals(operation, StringTable.zd(1595416781))) {
                            string message = StringTable.zd(1595462963) + operation + StringTable.zd(1595462958);
                            AppendLeafError(regionOperationRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    } else {
                        if (!TextOption.TextEquals(operation, StringTable.zd(1595418969)) && !TextOption.TextEquals(operation, StringTable.zd(1595426484))) {
                            string message = StringTable.zd(1595462963) + operation + StringTable.zd(1595463372);
                            AppendLeafError(regionOperationRule, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the checks tied to NEList entries, each entry having a section node and a module name.
    /// Findings go through AppendMessage at Error severity rather than being tied to a leaf.
    /// </summary>
    public void ValidateStructure(List<XmlNode> nodes) {
        Dictionary<string, XmlNode> rules = IndexNodesByKey(nodes);
        XmlNode missingTitleRule = FindNodeByKey(rules, StringTable.zd(1595441558));
        XmlNode nodeExtensionRule = FindNodeByKey(rules, StringTable.zd(1595441634));
        XmlNode titleWhitespaceRule = FindNodeByKey(rules, StringTable.zd(1595441546));
        XmlNode leafCountRule = FindNodeByKey(rules, StringTable.zd(1595441598));
        if (nodeExtensionRule != null) {
            // One message is raised if any entries exist, however many there are.
            if (GetSubmissionFrame().NEList.Count > 0) {
                string message = StringTable.zd(1595467886);
                AppendMessage(nodeExtensionRule, message, MessageSeverity.Error, null);
            }
        }
        // A single query object is reused to read the original title of each section.
        eCTDQuery query = new eCTDQuery();
        for (int index = 0; index < GetSubmissionFrame().NEList.Count; index++) {
            XmlNode section = GetSubmissionFrame().NEList[index].Secion;
            string module = GetSubmissionFrame().NEList[index].Module;
            string sectionTitle = query.GetOriginalLeafTitle(section);
            if (leafCountRule != null) {
                if (TextOption.TextEquals(module, StringTable.zd(1595431570))) {
                    // Only sections of the zd(1595431570) module are counted. The limit is strict:
                    // 1000 matching children pass and 1001 are reported.
                    List<XmlNode> newLeaves = XMLQuery.GetMultipleChildWithAttribute(section, StringTable.zd(1595418675), StringTable.zd(1595419064), StringTable.zd(1595416781));
                    if (newLeaves.Count > 1000) {
                        string message = StringTable.zd(1595463298) + newLeaves.Count.ToString() + StringTable.zd(1595463308) + sectionTitle + StringTable.zd(1595461147) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                        AppendMessage(leafCountRule, message, MessageSeverity.Error, null);
                    }
                }
            }
            // An empty or missing section title is reported. The message names the parent element
            // and module, since no title is available.
            if (missingTitleRule != null) {
                if (TextOption.IsEmpty(sectionTitle)) {
                    string message = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendMessage(missingTitleRule, message, MessageSeverity.Error, null);
                }
            }
            if (titleWhitespaceRule != null) {
                // A title with leading or trailing zd(1595469701) text is reported. The message is
                // built the same way as the missing-title message, so both can only be told apart
                // by their rule.
                if (sectionTitle != null && (sectionTitle.StartsWith(StringTable.zd(1595469701)) || sectionTitle.EndsWith(StringTable.zd(1595469701)))) {
                    string message = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendMessage(titleWhitespaceRule, message, MessageSeverity.Error, null);
                }
            }
        }
    }
}
