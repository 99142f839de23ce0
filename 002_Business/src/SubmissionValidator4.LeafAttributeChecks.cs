/*
 * Checks each leaf and section of a submission against a configurable set of rules and records a
 * message for every rule a node breaks. ProcessNodes indexes the supplied rule nodes by name and
 * looks each rule up. Most checks run only when their rule node was found, so leaving a rule out
 * of the list switches it off. The method first scans all leaves for values that occur more than
 * once, then checks each leaf in turn against the shared _ValidationFrame,
 * _ValidationSettingsFrame, _Rule and _DocumentLocator state, reporting through
 * AppendLeafMetadata. ValidateStructure applies the same lookup pattern to the sections in NEList
 * and reports through AppendErrorMessage, which is not tied to a leaf.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    /// <summary>
    /// Verifies the attributes, hrefs and references of every leaf.
    /// </summary>
    public void ProcessNodes(List<XmlNode> exceptionList)
    {
        // Builds the name lookup once, so the twenty-four FindNodeByKey calls below are dictionary
        // reads rather than repeated scans of exceptionList.
        Dictionary<String, XmlNode> constants = IndexNodesByName(exceptionList);

        // Any of these may come back null. The checks test their node before reporting, so a
        // missing rule produces no messages and raises no error.
        XmlNode fixedValueException         = FindNodeByKey(constants, StringTable.zd(1595442518));
        XmlNode referenceException          = FindNodeByKey(constants, StringTable.zd(1595442882));
        XmlNode operationException          = FindNodeByKey(constants, StringTable.zd(1595441258));
        XmlNode textCharException           = FindNodeByKey(constants, StringTable.zd(1595442922));
        XmlNode emptyTextException          = FindNodeByKey(constants, StringTable.zd(1595442846));
        XmlNode attributeCharException      = FindNodeByKey(constants, StringTable.zd(1595442586));
        XmlNode missingAttributeException   = FindNodeByKey(constants, StringTable.zd(1595442854));
        XmlNode missingFileException        = FindNodeByKey(constants, StringTable.zd(1595442778));
        XmlNode fileLocationException       = FindNodeByKey(constants, StringTable.zd(1595442766));
        XmlNode deleteAttributeException    = FindNodeByKey(constants, StringTable.zd(1595442750));
        XmlNode textLengthException         = FindNodeByKey(constants, StringTable.zd(1595443154));
        XmlNode firstCharException          = FindNodeByKey(constants, StringTable.zd(1595443142));
        XmlNode deletedReferenceException   = FindNodeByKey(constants, StringTable.zd(1595443194));
        XmlNode primaryFileException        = FindNodeByKey(constants, StringTable.zd(1595442978));
        XmlNode secondaryFileException      = FindNodeByKey(constants, StringTable.zd(1595441366));
        XmlNode invalidCharException        = FindNodeByKey(constants, StringTable.zd(1595441406));
        XmlNode hrefException               = FindNodeByKey(constants, StringTable.zd(1595441218));
        XmlNode duplicateTitleException     = FindNodeByKey(constants, StringTable.zd(1595443126));
        XmlNode sameFileException           = FindNodeByKey(constants, StringTable.zd(1595443046));
        XmlNode sameModuleFileException     = FindNodeByKey(constants, StringTable.zd(1595442970));
        XmlNode folderException             = FindNodeByKey(constants, StringTable.zd(1595441270));
        XmlNode repeatedOperationException  = FindNodeByKey(constants, StringTable.zd(1595442958));
        XmlNode stfOperationException       = FindNodeByKey(constants, StringTable.zd(1595441182));
        XmlNode duplicateHrefException      = FindNodeByKey(constants, StringTable.zd(1595441202));

        // These dictionaries serve only as sets, and their values are never read.
        // originalNameTitle and hrefXml hold values seen once. fileNames and hrefLeaf hold values
        // seen at least twice, and only those two are read by the second loop.
        Dictionary<String, String> fileNames = new Dictionary<String, string>();
        Dictionary<String, String> hrefXml   = new Dictionary<String, string>();
        Dictionary<String, String> hrefLeaf  = new Dictionary<String, string>();
        Dictionary<String, String> originalNameTitle = new Dictionary<string, string>();

        // Runs once with the rule node, before any per-leaf work, and receives it even when it is
        // null.
        ReportLongFolderNames(hrefException);

        // First pass: finds repeated values across all leaves before any leaf is checked, so the
        // second pass can report every leaf that shares a value, including the first one seen.
        for (int p = 0; p < _ValidationFrame.Leaves.Count; p++)
        {
            XmlNode xmlLeaf = _ValidationFrame.Leaves[p].Leaf;
            // The null result is replaced by an empty string so ToLower and Trim cannot throw.
            // Lowering and trimming make the duplicate test ignore case and surrounding spaces:
            // "A.pdf" and " a.pdf" both become "a.pdf" and count as the same value.
            String originalOriginalFileName   = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595423956)) ?? string.Empty;
            originalOriginalFileName          = originalOriginalFileName.ToLower().Trim();
            String originalLeaf               = XMLQuery.GetEctdLeafHref(xmlLeaf) ?? string.Empty;
            originalLeaf                      = originalLeaf.ToLower().Trim();
            // Empty values are skipped, so leaves that lack the attribute are never treated as
            // duplicates of one another.
            Boolean isEmptyOriginalTitle      = TextOption.IsEmpty(originalOriginalFileName);
            if (isEmptyOriginalTitle == false)
            {
                if (originalNameTitle.ContainsKey(originalOriginalFileName) == false)
                {
                    originalNameTitle.Add(originalOriginalFileName, String.Empty);
                }
                else
                {
                    // Only the second sighting adds the key. A third or later sighting finds it
                    // already present, so each repeated value is stored exactly once.
                    if (fileNames.ContainsKey(originalOriginalFileName) == false)
                    {
                        fileNames.Add(originalOriginalFileName, String.Empty);
                    }
                }
            }

            // Same first-seen and repeated bookkeeping as above, applied to the value from
            // GetEctdLeafHref. Repeats are collected in hrefLeaf.
            Boolean isEmptyLeaf = TextOption.IsEmpty(originalLeaf);
            if (isEmptyLeaf == false)
            {
                if (hrefXml.ContainsKey(originalLeaf) == false)
                {
                    hrefXml.Add(originalLeaf, String.Empty);
                }
                else
                {
                    if (hrefLeaf.ContainsKey(originalLeaf) == false)
                    {
                        hrefLeaf.Add(originalLeaf, String.Empty);
                    }
                }
            }
        }

        // Only the repeat sets are needed from here on, so the first-sighting sets are emptied.
        originalNameTitle.Clear();
        hrefXml.Clear();

        // Second pass: every block below runs independently for the current leaf. One leaf can
        // therefore collect several messages, appended in the order the blocks appear.
        for (int i = 0; i < _ValidationFrame.Leaves.Count; i++)
        {
            XmlNode xmlLeaf                 = _ValidationFrame.Leaves[i].Leaf;
            bool    isRegional              = _ValidationFrame.Leaves[i].IsRegionalLeaf();
            String  originalOperator        = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595419064)) ?? string.Empty;
            String  actualChecksum          = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595418420)) ?? string.Empty;

            // prevHashCode keeps the raw result, which may be null, because the invalid-character,
            // pattern, length and lower-case checks below must tell a missing attribute from an
            // empty one. checkSum is its null-safe form.
            string  prevHashCode            = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595419048));
            String  checkSum                = prevHashCode ?? string.Empty;

            String  originalFileName        = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595423956)) ?? string.Empty;
            String  modifiedFilePath        = null;
            // modifiedFilePath stays null when this child node is absent. The character and length
            // checks below test for null themselves, while the empty-text check hands it straight
            // to TextOption.IsEmpty.
            XmlNode attOrgFilePath = XMLQuery.GetSingleChild(xmlLeaf, StringTable.zd(1595419933));
            // Normalised the same way as the first pass (lower-cased and trimmed), so the lookup
            // in hrefLeaf matches the keys stored there.
            String  fileNameKey             = checkSum.ToLower().Trim();
            if (attOrgFilePath != null) { modifiedFilePath = attOrgFilePath.InnerText; }

            // originalOperator must exactly match one of four string-table values. The comparison
            // is ordinal and case-sensitive, and the empty string from a missing attribute is
            // compared like any other value.
            if (operationException != null)
            {
                if (originalOperator != StringTable.zd(1595416781) &&
                    originalOperator != StringTable.zd(1595431748) &&
                    originalOperator != StringTable.zd(1595426484) &&
                    originalOperator != StringTable.zd(1595418969))
                {
                    String msg = StringTable.zd(1595446242) + originalOperator + StringTable.zd(1595443591);
                    AppendLeafMetadata(operationException, _ValidationFrame.Leaves[i], msg);
                }
            }

            if (fixedValueException != null)
            {
                // Any value other than the single fixed string-table entry is reported, with the
                // actual value quoted in the message.
                if (TextOption.TextEquals(actualChecksum, StringTable.zd(1595418408)) == false)
                {
                    String msg = StringTable.zd(1595446167) + actualChecksum + StringTable.zd(1595443591);
                    AppendLeafMetadata(fixedValueException, _ValidationFrame.Leaves[i], msg);
                }
            }

            // For the last of the four accepted operator values, checkSum must be empty. The next
            // block enforces the opposite for the other three values, so every accepted operator
            // is covered by exactly one of the two rules.
            if (operationException != null)
            {
                if (originalOperator == StringTable.zd(1595418969))
                {
                    if (TextOption.IsEmpty(checkSum) == false)
                    {
                        String msg = StringTable.zd(1595446156) + checkSum + StringTable.zd(1595443591);
                        AppendLeafMetadata(operationException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (operationException != null)
            {
                if (originalOperator == StringTable.zd(1595416781) ||
                    originalOperator == StringTable.zd(1595431748) ||
                    originalOperator == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(checkSum))
                    {
                        String msg = StringTable.zd(1595446206);
                        AppendLeafMetadata(operationException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            // A hit means the lowered, trimmed GetEctdLeafHref value appeared on two or more
            // leaves in the first pass. Every leaf whose normalised checkSum matches it is
            // reported.
            if (TextOption.IsEmpty(checkSum) == false)
            {
                if (duplicateHrefException != null && hrefLeaf.ContainsKey(fileNameKey))
                {
                    String msg = StringTable.zd(1595446105) + checkSum + StringTable.zd(1595443591);
                    AppendLeafMetadata(duplicateHrefException, _ValidationFrame.Leaves[i], msg);
                }
            }

            // ClassifyPath decides which rule applies. A result of 1 goes to primaryFileException,
            // 2 goes to secondaryFileException, and any other result reports nothing. Either node
            // alone is enough to enter the block.
            if (TextOption.IsEmpty(checkSum) == false && (primaryFileException != null || secondaryFileException != null))
            {
                String filePath   = _ValidationFrame.Leaves[i].Doc.FilePath;
                Int32  fileResult = _DocumentLocator.ClassifyPath(filePath);

                if (fileResult == 1)
                {
                    String msg = StringTable.zd(1595446156) + checkSum + StringTable.zd(1595443591);

                    if (primaryFileException != null)
                    {
                        AppendLeafMetadata(primaryFileException, _ValidationFrame.Leaves[i], msg);
                    }
                }
                else if (fileResult == 2)
                {
                    String msg = StringTable.zd(1595446156) + checkSum + StringTable.zd(1595443591);

                    if (secondaryFileException != null)
                    {
                        AppendLeafMetadata(secondaryFileException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (invalidCharException != null)
            {
                // A null prevHashCode skips this test. An empty one is searched but cannot contain
                // either string-table substring, assuming both are non-empty.
                if (prevHashCode != null)
                {
                    if (checkSum.Contains(StringTable.zd(1595420102)) || checkSum.Contains(StringTable.zd(1595423898)))
                    {
                        String msg = StringTable.zd(1595446156) + checkSum + StringTable.zd(1595443591);
                        AppendLeafMetadata(invalidCharException, _ValidationFrame.Leaves[i], msg);
                    }
                }

                // The file-name value is searched for the same two substrings as checkSum, but
                // only when it holds non-whitespace text.
                if (originalFileName != null && originalFileName.Trim().Length > 0)
                {
                    if (originalFileName.Contains(StringTable.zd(1595420102)) || originalFileName.Contains(StringTable.zd(1595423898)))
                    {
                        String msg = StringTable.zd(1595446038) + originalFileName + StringTable.zd(1595443591);
                        AppendLeafMetadata(invalidCharException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            // The first operator value forbids an originalFileName. The next block requires one
            // for the other three, mirroring the checkSum pair above.
            if (operationException != null)
            {
                if (originalOperator == StringTable.zd(1595416781))
                {
                    if (TextOption.IsEmpty(originalFileName) == false)
                    {
                        String msg = StringTable.zd(1595446024) + originalFileName + StringTable.zd(1595443591);
                        AppendLeafMetadata(operationException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (operationException != null)
            {
                if (originalOperator == StringTable.zd(1595418969) ||
                    originalOperator == StringTable.zd(1595431748) ||
                    originalOperator == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(originalFileName))
                    {
                        String msg = StringTable.zd(1595446051);
                        AppendLeafMetadata(operationException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            // Reference checks apply only to operators that must name another leaf, and only when
            // at least one of the three reference-related rules is configured.
            if (referenceException != null || deletedReferenceException != null || duplicateTitleException != null)
            {
                if (originalOperator == StringTable.zd(1595418969) ||
                    originalOperator == StringTable.zd(1595431748) ||
                    originalOperator == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(originalFileName) == false)
                    {
                        // titleKey uses the same lower-case, trimmed form as the first pass, so
                        // the fileNames lookup below finds values that repeat across leaves.
                        String titleKey = originalFileName.ToLower().Trim();

                        if (duplicateTitleException != null && fileNames.ContainsKey(titleKey))
                        {
                            String msg = StringTable.zd(1595469003) + originalFileName + StringTable.zd(1595443591);
                            AppendLeafMetadata(duplicateTitleException, _ValidationFrame.Leaves[i], msg);
                        }

                        XmlNode referencedLeaf = null;
                        String  referencedPath = null;
                        // The lookup result selects the branch. -1 and 0 each give a distinct
                        // reference message, and any other value is treated as found. The code
                        // then reads referencedLeaf and referencedPath as set through the ref
                        // parameters.
                        Int32   lookupResult   = _Rule.GetSubmissionObserver().FindRegionalNode(_ValidationFrame.Leaves[i].IsRegionalLeaf(), originalFileName, ref referencedLeaf, ref referencedPath);

                        if (lookupResult == -1)
                        {
                            String msg = StringTable.zd(1595468940) + originalFileName + StringTable.zd(1595443591);

                            if (referenceException != null)
                            {
                                AppendLeafMetadata(referenceException, _ValidationFrame.Leaves[i], msg);
                            }
                        }
                        else if (lookupResult == 0)
                        {
                            String msg = StringTable.zd(1595468881) + originalFileName + StringTable.zd(1595443591);

                            if (referenceException != null)
                            {
                                AppendLeafMetadata(referenceException, _ValidationFrame.Leaves[i], msg);
                            }
                        }
                        else if (deletedReferenceException != null)
                        {
                            // The target's operator is read with GetAttribute, not
                            // GetOriginalAttribute as used for the current leaf.
                            String referencedOperator = XMLQuery.GetAttribute(referencedLeaf, StringTable.zd(1595419064));

                            // The target carries the operator value that forbids a checkSum, so a
                            // reference to it is reported.
                            if (TextOption.TextEquals(referencedOperator, StringTable.zd(1595418969)))
                            {
                                String msg = StringTable.zd(1595468915) + originalFileName + StringTable.zd(1595443591);
                                AppendLeafMetadata(deletedReferenceException, _ValidationFrame.Leaves[i], msg);
                            }

                            // The current leaf and its target share the second operator value.
                            // This is reported only for leaves that are not STF XML leaves, which
                            // are handled by the block that follows.
                            if (TextOption.TextEquals(referencedOperator, StringTable.zd(1595431748)) && TextOption.TextEquals(originalOperator, StringTable.zd(1595431748)))
                            {
                                if (repeatedOperationException != null && _ValidationFrame.Leaves[i].IsSTFXMLLeaf() == false)
                                {
                                    String msg = StringTable.zd(1595468850) + originalFileName + StringTable.zd(1595443591);
                                    AppendLeafMetadata(repeatedOperationException, _ValidationFrame.Leaves[i], msg);
                                }
                            }

                            // On STF XML leaves, the third operator value is always reported. The
                            // second value is reported only when the target carries the third or
                            // the fourth value.
                            if (stfOperationException != null && _ValidationFrame.Leaves[i].IsSTFXMLLeaf())
                            {
                                if (TextOption.TextEquals(originalOperator, StringTable.zd(1595426484)))
                                {
                                    String msg = StringTable.zd(1595469311) + originalFileName + StringTable.zd(1595443591);
                                    AppendLeafMetadata(stfOperationException, _ValidationFrame.Leaves[i], msg);
                                }
                                else if (TextOption.TextEquals(originalOperator, StringTable.zd(1595431748)))
                                {
                                    if (TextOption.TextEquals(referencedOperator, StringTable.zd(1595426484)) || TextOption.TextEquals(referencedOperator, StringTable.zd(1595418969)))
                                    {
                                        String msg = StringTable.zd(1595469235) + originalFileName + StringTable.zd(1595443591);
                                        AppendLeafMetadata(stfOperationException, _ValidationFrame.Leaves[i], msg);
                                    }
                                }
                            }

                            String  expectedFolder;
                            // HasEntryInSequence returns its verdict and fills expectedFolder
                            // through the out parameter. The folder message quotes expectedFolder
                            // next to the leaf's own value.
                            Boolean isFolderValid = _Rule.GetSubmissionObserver().HasEntryInSequence(_ValidationFrame.Leaves[i].IsRegionalLeaf(), titleKey, out expectedFolder);

                            if (folderException != null && isFolderValid == false)
                            {
                                String msg = StringTable.zd(1595469171) + expectedFolder + StringTable.zd(1595469070) + originalFileName + StringTable.zd(1595443591);
                                AppendLeafMetadata(folderException, _ValidationFrame.Leaves[i], msg);
                            }

                            // The same-file comparison runs only for the second and third operator
                            // values, and only when the current leaf's document exists on disk.
                            if (originalOperator == StringTable.zd(1595431748) || originalOperator == StringTable.zd(1595426484))
                            {
                                if (_ValidationFrame.Leaves[i].Doc.exists)
                                {
                                    String referencedHref   = XMLQuery.GetEctdLeafHref(referencedLeaf);
                                    // The target file path is built from the parent folder of
                                    // sequenceFolderPath, the referencedPath returned by the
                                    // lookup, and a fixed region segment used only for regional
                                    // leaves; the target leaf's href is then appended.
                                    String submissionFolder = PathOptions.GetFolderPath(_ValidationFrame.sequenceFolderPath);
                                    String regionFolder     = string.Empty;

                                    if (_ValidationFrame.Leaves[i].IsRegionalLeaf())
                                    {
                                        regionFolder = StringTable.zd(1595469095);
                                    }

                                    String referencedFolder = PathOptions.Combine(submissionFolder, referencedPath, regionFolder);
                                    String referencedFile   = PathOptions.Combine(referencedFolder, referencedHref);
                                    String currentFile      = _ValidationFrame.Leaves[i].Doc.FilePath;

                                    // The contents are compared only if the target file exists. A
                                    // match is routed to sameModuleFileException when the leaf's
                                    // Module equals the string-table value, and to
                                    // sameFileException otherwise.
                                    if (FileSystemOptions.VerifyFileExists(referencedFile))
                                    {
                                        if (FileSystemOptions.IsBothFilesSame(currentFile, referencedFile))
                                        {
                                            String msg = StringTable.zd(1595469523) + originalFileName + StringTable.zd(1595443591);

                                            if (TextOption.TextEquals(_ValidationFrame.Leaves[i].Module, StringTable.zd(1595418566)))
                                            {
                                                if (sameModuleFileException != null)
                                                {
                                                    AppendLeafMetadata(sameModuleFileException, _ValidationFrame.Leaves[i], msg);
                                                }
                                            }
                                            else if (sameFileException != null)
                                            {
                                                AppendLeafMetadata(sameFileException, _ValidationFrame.Leaves[i], msg);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Measures the href as it would appear from the sequence root. Backslashes become
            // forward slashes and leading slashes are removed, so "\m1\a.pdf" becomes "m1/a.pdf".
            // The sequence number, plus the lower-cased region for regional leaves, is then
            // prefixed.
            if (hrefException != null)
            {
                if (TextOption.IsEmpty(checkSum) == false)
                {
                    String fullHref = checkSum;
                    fullHref = fullHref.Replace('\\', '/');
                    fullHref = fullHref.TrimStart(new char[] { '/' });

                    if (isRegional)
                    {
                        fullHref = _Rule.sequenceInfo.sequenceNum + StringTable.zd(1595443625) + _Rule.sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + fullHref;
                    }
                    else
                    {
                        fullHref = _Rule.sequenceInfo.sequenceNum + StringTable.zd(1595420113) + fullHref;
                    }

                    // The check is strictly greater than, so a href exactly MaxLengthHref long
                    // passes. The message gives both the actual length and the limit.
                    if (fullHref.Length > _ValidationSettingsFrame.MaxLengthHref)
                    {
                        String msg = StringTable.zd(1595469550) + fullHref.Length.ToString() + StringTable.zd(1595443591);
                        msg = msg + StringTable.zd(1595469448) + _ValidationSettingsFrame.MaxLengthHref.ToString() + StringTable.zd(1595443591);
                        AppendLeafMetadata(hrefException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (hrefException != null)
            {
                if (prevHashCode != null)
                {
                    // Matches only the folder part: everything before the last string-table
                    // separator, or the whole checkSum when there is none. The Regex is rebuilt
                    // for every leaf.
                    Regex   pattern    = new Regex(StringTable.zd(1595469481));
                    String  folderPart = checkSum.LastIndexOf(StringTable.zd(1595420113)) == -1 ? checkSum : checkSum.Substring(0, checkSum.LastIndexOf(StringTable.zd(1595420113)));
                    Boolean IsMatched  = pattern.IsMatch(folderPart);
                    if (IsMatched == false)
                    {
                        String msg = StringTable.zd(1595469379);
                        AppendLeafMetadata(hrefException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (hrefException != null)
            {
                if (prevHashCode != null)
                {
                    // Takes the text after the last separator as the file-name part. Any exception
                    // from Substring is swallowed, and strLeaf then keeps the whole checkSum.
                    String strLeaf = checkSum;

                    if (checkSum.Contains(StringTable.zd(1595420113)))
                    {
                        try
                        {
                            strLeaf = checkSum.Substring(checkSum.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch { }
                    }

                    Regex   pattern   = new Regex(StringTable.zd(1595469420));
                    Boolean IsMatched = pattern.IsMatch(strLeaf);
                    if (IsMatched == false)
                    {
                        String msg = StringTable.zd(1595469313);
                        AppendLeafMetadata(hrefException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (hrefException != null)
            {
                if (prevHashCode != null)
                {
                    // Backslashes are converted first here, so backslash-separated values are
                    // split at the separator too. The length rule is strictly greater than: with a
                    // limit of 64, a 64-character name passes and a 65-character one is reported.
                    String strLeaf = checkSum.Replace('\\', '/');
                    if (strLeaf.Contains(StringTable.zd(1595420113)))
                    {
                        try
                        {
                            strLeaf = strLeaf.Substring(strLeaf.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch { }
                    }
                    if (strLeaf.Length > _ValidationSettingsFrame.MaxFileNameLength)
                    {
                        String msg = StringTable.zd(1595469782) + strLeaf.Length.ToString() + StringTable.zd(1595469814) + _ValidationSettingsFrame.MaxFileNameLength.ToString() + StringTable.zd(1595414535);
                        AppendLeafMetadata(hrefException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (hrefException != null)
            {
                // A whitespace-only value is skipped. Any character that ToLower changes fails the
                // test, for example "A.pdf" against "a.pdf".
                if (prevHashCode != null && prevHashCode.Trim().Length > 0)
                {
                    if (prevHashCode != prevHashCode.ToLower())
                    {
                        String msg = StringTable.zd(1595446156) + checkSum + StringTable.zd(1595443591);
                        AppendLeafMetadata(hrefException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            if (emptyTextException != null)
            {
                // Runs whether or not the child node exists, so a leaf without it can be reported
                // here.
                if (TextOption.IsEmpty(modifiedFilePath))
                {
                    String msg = StringTable.zd(1595469800);
                    AppendLeafMetadata(emptyTextException, _ValidationFrame.Leaves[i], msg);
                }
            }

            if (textCharException != null)
            {
                // Reports when the text starts or ends with the string-table value. A null
                // modifiedFilePath is skipped.
                if (modifiedFilePath != null && (modifiedFilePath.StartsWith(StringTable.zd(1595469701)) || modifiedFilePath.EndsWith(StringTable.zd(1595469701))))
                {
                    String msg = StringTable.zd(1595469709) + modifiedFilePath + StringTable.zd(1595443591);
                    AppendLeafMetadata(textCharException, _ValidationFrame.Leaves[i], msg);
                }
            }

            // Scans every attribute on the leaf, not only the ones read above. All offending
            // attribute names are gathered into one message per leaf instead of one message per
            // attribute.
            if (attributeCharException != null)
            {
                Boolean bRet = false;
                String printStr = string.Empty;

                for (Int32 k = 0; k < xmlLeaf.Attributes.Count; k++)
                {
                    String strName  = xmlLeaf.Attributes[k].Name;
                    String strValue = xmlLeaf.Attributes[k].Value;

                    // Each offending name is appended with a string-table prefix, so the joined
                    // list starts with a separator that is trimmed below.
                    if (strValue.StartsWith(StringTable.zd(1595469701)) || strValue.EndsWith(StringTable.zd(1595469701)))
                    {
                        printStr = printStr + StringTable.zd(1595420148) + strName;
                        bRet = true;
                    }
                }

                if (bRet)
                {
                    // Removes leading commas from the joined names before they are placed in the
                    // message.
                    printStr = printStr.TrimStart(new char[] { ',' });
                    String szDesc = StringTable.zd(1595469728) + printStr + StringTable.zd(1595469652);
                    AppendLeafMetadata(attributeCharException, _ValidationFrame.Leaves[i], szDesc);
                }
            }

            // This attribute is required whatever the operator. The deletion block below reports
            // the same attribute when the operator is the last accepted value, so such a leaf
            // fails one of the two rules whether the attribute is present or not.
            if (missingAttributeException != null)
            {
                String attributeValue = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595419074));
                if (TextOption.IsEmpty(attributeValue))
                {
                    String msg = StringTable.zd(1595469667);
                    AppendLeafMetadata(missingAttributeException, _ValidationFrame.Leaves[i], msg);
                }
            }

            if (missingFileException != null)
            {
                // Leaves with the operator value that forbids a checkSum, or with an empty
                // checkSum, have no file to look for and are skipped.
                if (originalOperator != StringTable.zd(1595418969))
                {
                    if (TextOption.IsEmpty(checkSum) == false)
                    {
                        if (_ValidationFrame.Leaves[i].Doc.exists == false)
                        {
                            String msg = StringTable.zd(1595469572);
                            AppendLeafMetadata(missingFileException, _ValidationFrame.Leaves[i], msg);
                        }
                    }
                }
            }

            if (fileLocationException != null)
            {
                if (originalOperator != StringTable.zd(1595418969))
                {
                    if (TextOption.IsEmpty(checkSum) == false)
                    {
                        // Runs under the same conditions as the missing-file check. Whatever
                        // CheckLeafFileLocation finds is reported through fileLocationException.
                        CheckLeafFileLocation(fileLocationException, _ValidationFrame.Leaves[i]);
                    }
                }
            }

            if (deleteAttributeException != null)
            {
                if (TextOption.TextEquals(originalOperator, StringTable.zd(1595418969)))
                {
                    String attributeValue = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595419074));
                    if (attributeValue != null && attributeValue.Length > 0)
                    {
                        String msg = StringTable.zd(1595469630);
                        AppendLeafMetadata(deleteAttributeException, _ValidationFrame.Leaves[i], msg);
                    }
                }
            }

            // Two texts are checked against the same MaxTextDataLength limit, so one leaf can
            // receive two length messages. A null value is skipped, and a length equal to the
            // limit passes.
            if (textLengthException != null)
            {
                String otherText = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595416790));

                if (modifiedFilePath != null && modifiedFilePath.Length > _ValidationSettingsFrame.MaxTextDataLength)
                {
                    String msg = StringTable.zd(1595468027) + modifiedFilePath.Length.ToString() + StringTable.zd(1595467922) + _ValidationSettingsFrame.MaxTextDataLength.ToString();
                    AppendLeafMetadata(textLengthException, _ValidationFrame.Leaves[i], msg);
                }

                if (otherText != null && otherText.Length > _ValidationSettingsFrame.MaxTextDataLength)
                {
                    String msg = StringTable.zd(1595467916) + otherText.Length.ToString() + StringTable.zd(1595467922) + _ValidationSettingsFrame.MaxTextDataLength.ToString();
                    AppendLeafMetadata(textLengthException, _ValidationFrame.Leaves[i], msg);
                }
            }

            if (firstCharException != null)
            {
                // The leaf passes only when the attribute is non-empty and either starts with a
                // letter or begins with the string-table prefix. A missing or empty attribute is
                // reported.
                String  attributeValue = XMLQuery.GetOriginalAttribute(xmlLeaf, StringTable.zd(1595418605));
                Boolean isValid        = false;

                if (attributeValue != null && attributeValue.Length > 0)
                {
                    Char firstChar = attributeValue.ToCharArray()[0];
                    if (Char.IsLetter(firstChar) || attributeValue.StartsWith(StringTable.zd(1595467946)))
                    {
                        isValid = true;
                    }
                }

                if (isValid == false)
                {
                    String msg = StringTable.zd(1595467858);
                    AppendLeafMetadata(firstCharException, _ValidationFrame.Leaves[i], msg);
                }
            }
        }
    }

    /// <summary>
    /// Verifies the titles of the sections of the submission.
    /// </summary>
    /// <param name="exceptionList"></param>
    public void ValidateStructure(List<XmlNode> exceptionList)
    {
        // Same lookup pattern as ProcessNodes, limited to the three section rules.
        Dictionary<String, XmlNode> constants = IndexNodesByName(exceptionList);

        XmlNode emptyTitleException   = FindNodeByKey(constants, StringTable.zd(1595441558));
        XmlNode sectionException      = FindNodeByKey(constants, StringTable.zd(1595441634));
        XmlNode invalidTitleException = FindNodeByKey(constants, StringTable.zd(1595441546));

        // A single submission-level message is issued when any section is listed at all, before
        // the per-section messages.
        if (sectionException != null)
        {
            if (_ValidationFrame.NEList.Count > 0)
            {
                String msg = StringTable.zd(1595467886);
                AppendErrorMessage(sectionException, msg);
            }
        }

        // Walks every entry in NEList. The title comes from GetOriginalLeafTitle on the entry's
        // Secion node.
        eCTDQuery query = new eCTDQuery();
        Int32 ct = 0 ;

        while ( ct < _ValidationFrame.NEList.Count)
        {
            XmlNode node   = _ValidationFrame.NEList[ct].Secion ;
            String module   = _ValidationFrame.NEList[ct].Module;
            String proposedTitle = query.GetOriginalLeafTitle(node);

            if (emptyTitleException != null)
            {
                if (TextOption.IsEmpty(proposedTitle))
                {
                    // The message names the section by its parent element and module, since the
                    // title itself is empty.
                    String msg = StringTable.zd(1595467832) + node.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendErrorMessage(emptyTitleException, msg);
                }
            }

            if (invalidTitleException != null)
            {
                // A null title is skipped here, although the emptiness check above may already
                // have reported it. This message uses the same wording as the empty-title one but
                // goes to a different rule node.
                if (proposedTitle != null && (proposedTitle.StartsWith(StringTable.zd(1595469701)) || proposedTitle.EndsWith(StringTable.zd(1595469701))))
                {
                    String msg = StringTable.zd(1595467832) + node.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendErrorMessage(invalidTitleException, msg);
                }
            }
            ct++;
        }
    }
}
