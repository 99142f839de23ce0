/*
 * Turns the output of external PDF and checksum validation, and file and folder lists already held
 * by the submission frame, into message elements appended under template nodes. ApplyDefaults runs
 * PDF validation through ConsoleInvoker and fetches 28 target nodes by key from the supplied list.
 * It then walks one result node per file and sends that file's messages to whichever targets its
 * attributes and child entries select. The other methods each take one template node and append
 * one error element per offending checksum, file or folder. They return that node's child count,
 * except that VerifyChecksums may instead return -100. All of them share the objects returned by
 * GetSubmissionFrame, GetSettingsFrame and GetFrameSource.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
    /// <summary>
    /// Builds a keyed lookup of the supplied nodes, validates the submission's PDFs, and then fills
    /// the target nodes file by file. For most categories the first message a file adds to a target
    /// is headerMessage, and the numbered entries for that file follow it. The state that controls
    /// this is local to each loop pass, so every file starts its own header block in every target
    /// it touches.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> xmlResults)
    {
        // Each target node below is fetched once from this dictionary and reused for every file in
        // the loop.
        Dictionary<string, XmlNode> dictionaryNodes = BuildNodeDictionary(xmlResults);

        XmlNode nFlaggedDocument = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469915));
        XmlNode nItemProblems = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469903));
        XmlNode nStatusProblems1 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469923));
        XmlNode nStatusProblems2 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469847));
        XmlNode nResultProblems = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469835));
        XmlNode nVersionNotAllowed = GetNodeByKey(dictionaryNodes, StringTable.zd(1595469887));
        XmlNode nVersionTooOld = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482143));
        XmlNode nPropertyProblems = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470291));
        XmlNode nProblemDetails = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470279));
        XmlNode nMissingFlag = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470331));
        XmlNode nCheckProblems1 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470211));
        XmlNode nCheckProblems2 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470263));
        XmlNode nCheckProblems3 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470251));
        XmlNode nCheckProblems4 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470175));
        XmlNode nCheckProblems5 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470195));
        XmlNode nSharedCategory2 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482163));
        XmlNode nCheckNotes1 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470115));
        XmlNode nCheckNotes2 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470551));
        XmlNode nCheckNotes3 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470539));
        XmlNode nCheckNotes4 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470591));
        XmlNode nCheckNotes5 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470483));
        XmlNode nSharedCategory1 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482151));
        XmlNode nStatusProblems3 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482587));
        XmlNode nStatusProblems4 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482575));
        XmlNode nLayoutMismatch = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482595));
        XmlNode nIndexedCategory0 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595470319));
        XmlNode nIndexedCategory1 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482519));
        XmlNode nIndexedCategory2 = GetNodeByKey(dictionaryNodes, StringTable.zd(1595482507));

        // The order here matters: a parsed index of 0, 1 or 2 picks the target node directly, and
        // indexedStarted below has the same three slots.
        List<XmlNode> indexedNodes = new List<XmlNode>();
        indexedNodes.Add(nIndexedCategory0);
        indexedNodes.Add(nIndexedCategory1);
        indexedNodes.Add(nIndexedCategory2);

        ConsoleInvoker invoker = new ConsoleInvoker(GetFrameSource());
        // The returned document's root carries the root path, and its content holds one result
        // entry per PDF that the loop walks.
        XmlDocument pdfResults = invoker.ValidatePDFsAsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().pdfList);
        // rootPath is used only to cut each file's full path down to a relative one, so its length
        // must not exceed any file path's length.
        string rootPath = XMLQuery.GetOriginalAttribute(pdfResults.DocumentElement, StringTable.zd(1595409939));

        // The list is built from the same attribute key as rootPath, and each entry is handled as
        // one file's result node.
        List<XmlNode> lstAllResults = GroupNodesByAttribute(pdfResults.DocumentElement, StringTable.zd(1595409939));

        for (int i = 0; i < lstAllResults.Count; i++)
        {
            XmlNode patternNode = lstAllResults[i];

            XmlNode itemsNode = XMLQuery.GetSingleChild(patternNode, StringTable.zd(1595453704));
            // The item entries sit one level down, under a wrapper child that has the same key as
            // the entries themselves.
            List<XmlNode> lItems = XMLQuery.GetMultipleChildren(itemsNode, StringTable.zd(1595453704));

            XmlNode standardNode = XMLQuery.GetSingleChild(patternNode, StringTable.zd(1595457402));
            string checkResult = XMLQuery.GetOriginalAttribute(standardNode, StringTable.zd(1595419618));
            // hasProblem is true only when the result attribute of the standard child matches the
            // compared key.
            bool hasProblem = TextOption.TextEquals(checkResult, StringTable.zd(1595411784));

            string version = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595457389));
            string layout = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595457380));
            string firstProperty = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595457306));
            string secondProperty = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595457283));
            // Both flags come from comparing the same key, so an absent attribute leaves the flag
            // false. firstFlag later selects the expected layout, and a false secondFlag adds a
            // missing-flag message.
            bool firstFlag = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595456354)), StringTable.zd(1595420327));
            bool secondFlag = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595455366)), StringTable.zd(1595420327));

            XmlNode checkNode = XMLQuery.GetSingleChild(patternNode, StringTable.zd(1595453588));
            // Problems and notes are two kinds of children of the same check node. They are
            // handled by separate blocks further down.
            List<XmlNode> lProblems = XMLQuery.GetMultipleChildren(checkNode, StringTable.zd(1595453724));
            List<XmlNode> lNotes = XMLQuery.GetMultipleChildren(checkNode, StringTable.zd(1595453673));

            XmlNode detailNode = XMLQuery.GetSingleChild(patternNode, StringTable.zd(1595456370));
            List<XmlNode> lDetails = XMLQuery.GetMultipleChildren(detailNode, StringTable.zd(1595456354));

            string fullPath = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595409939));
            // The extra 1 skips the separator after the root. For example, a rootPath of "root" (4
            // characters) and a fullPath of "root/a.pdf" give Substring(5), which is "a.pdf".
            string relativePath = fullPath.Substring(rootPath.Length + 1);

            string status = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595422738));
            // A null status counts as no status problem. Otherwise the status is lowercased and
            // searched for the key.
            bool hasStatusProblem = status != null && status.ToLower().Contains(StringTable.zd(1595435639));

            // These flags are shared by the details loop and the notes loop below, so each indexed
            // target receives this file's header only once, even when both lists hit it.
            List<bool> indexedStarted = new List<bool>();
            indexedStarted.Add(false);
            indexedStarted.Add(false);
            indexedStarted.Add(false);

            string flaggedValue = XMLQuery.GetOriginalAttribute(patternNode, StringTable.zd(1595429218));
            // A flagged file with a status problem is not treated as flagged; it falls through to
            // the status handling below instead.
            bool isFlagged = flaggedValue != null && !hasStatusProblem;

            string headerMessage = StringTable.zd(1595460727) + relativePath + StringTable.zd(1595432681);

            // A flagged file produces only the flagged-document message, and every later check is
            // skipped for it.
            if (isFlagged)
            {
                string flaggedMessage = StringTable.zd(1595470375) + relativePath + StringTable.zd(1595432681);
                AppendMessageElement(nFlaggedDocument, flaggedMessage);
                continue;
            }

            // This comes before the status check, so a file with a status problem can still add a
            // result-problem message before it is skipped.
            if (hasProblem)
            {
                string resultMessage = StringTable.zd(1595470799) + relativePath + StringTable.zd(1595432681);
                AppendMessageElement(nResultProblems, resultMessage);
            }

            // The same status message goes to four targets. The file is then skipped, so version,
            // layout, property and list checks never run for it.
            if (hasStatusProblem)
            {
                string statusMessage = status + StringTable.zd(1595470826) + relativePath + StringTable.zd(1595432681);
                AppendMessageElement(nStatusProblems1, statusMessage);
                AppendMessageElement(nStatusProblems2, statusMessage);
                AppendMessageElement(nStatusProblems3, statusMessage);
                AppendMessageElement(nStatusProblems4, statusMessage);
                continue;
            }

            // The two version checks are independent, so one version can add a message to both
            // targets.
            if (version != null)
            {
                string versionMessage = StringTable.zd(1595470746) + version + StringTable.zd(1595470734) + relativePath + StringTable.zd(1595432681);

                if (!GetSettingsFrame().IsAllowedPDFVersion(version))
                {
                    AppendMessageElement(nVersionNotAllowed, versionMessage);
                }

                // The invariant culture makes a dot-decimal version such as "1.3" parse the same
                // way under every locale. For example, 1.3 is below 1.4, so it adds a too-old
                // message; 1.7 does not. A non-numeric version makes double.Parse throw.
                if (double.Parse(version, CultureInfo.InvariantCulture) < 1.4)
                {
                    AppendMessageElement(nVersionTooOld, versionMessage);
                }
            }

            if (!secondFlag)
            {
                string missingMessage = StringTable.zd(1595470783) + relativePath + StringTable.zd(1595432681);
                AppendMessageElement(nMissingFlag, missingMessage);
            }

            // The layout and property checks run only when the layout attribute is present.
            if (layout != null)
            {
                bool hasPropertyProblem = false;
                string propertyMessage = string.Empty;
                // The expected layout switches to a second key when firstFlag is false. The
                // mismatch message shows both the actual layout and the expected one.
                string expectedLayout = StringTable.zd(1595455681);

                if (!firstFlag)
                {
                    expectedLayout = StringTable.zd(1595455697);
                }

                if (!TextOption.TextEquals(layout, expectedLayout))
                {
                    string layoutMessage = StringTable.zd(1595470616) + layout + StringTable.zd(1595470606) + expectedLayout + StringTable.zd(1595432681);
                    AppendMessageElement(nLayoutMismatch, layoutMessage);
                }

                // Each property that differs from the compared key adds its own segment to
                // propertyMessage. With both properties off, the message holds both segments in
                // this order.
                if (!TextOption.TextEquals(firstProperty, StringTable.zd(1595470632)))
                {
                    hasPropertyProblem = true;
                    propertyMessage = propertyMessage + StringTable.zd(1595460826) + firstProperty + StringTable.zd(1595460855);
                }

                if (!TextOption.TextEquals(secondProperty, StringTable.zd(1595470632)))
                {
                    hasPropertyProblem = true;
                    propertyMessage = propertyMessage + StringTable.zd(1595460743) + secondProperty + StringTable.zd(1595460793);
                }

                if (hasPropertyProblem)
                {
                    // Leading commas are removed from the combined text, then surrounding
                    // whitespace, and only after that is the relative path appended.
                    propertyMessage = propertyMessage.TrimStart(',').Trim();
                    propertyMessage = propertyMessage + StringTable.zd(1595460678) + relativePath + StringTable.zd(1595432681);
                    AppendMessageElement(nPropertyProblems, propertyMessage);
                }
            }

            // The header goes in first, then one numbered entry per item, taken from the item's
            // attribute that has the same key as the item elements.
            if (lItems.Count > 0)
            {
                AppendMessageElement(nItemProblems, headerMessage);

                foreach (XmlNode itemNode in lItems)
                {
                    AppendNumberedElement(nItemProblems, XMLQuery.GetOriginalAttribute(itemNode, StringTable.zd(1595453704)));
                }
            }

            // The problem list uses the same header-then-entries layout, with each entry's text
            // read from a different attribute.
            if (lProblems.Count > 0)
            {
                AppendMessageElement(nProblemDetails, headerMessage);

                foreach (XmlNode problemNode in lProblems)
                {
                    AppendNumberedElement(nProblemDetails, XMLQuery.GetOriginalAttribute(problemNode, StringTable.zd(1595446822)));
                }
            }

            // Each detail entry is routed by its category attribute to one target. An entry whose
            // category matches none of the keys is dropped. The started flags make sure this
            // file's header is written once per target.
            if (lDetails.Count > 0)
            {
                bool startedProblems1 = false;
                bool startedProblems2 = false;
                bool startedProblems3 = false;
                bool startedProblems4 = false;
                bool startedProblems5 = false;
                bool startedShared1 = false;
                bool startedShared2 = false;

                foreach (XmlNode resultNode in lDetails)
                {
                    string category = XMLQuery.GetAttribute(resultNode, StringTable.zd(1595455385));
                    string value = XMLQuery.GetAttribute(resultNode, StringTable.zd(1595455366));
                    string index = XMLQuery.GetAttribute(resultNode, StringTable.zd(1595455372));

                    // This is the indexed category: the index attribute, rather than a fixed node,
                    // picks which of the three indexed targets receives the entry.
                    if (TextOption.TextEquals(category, StringTable.zd(1595455418)))
                    {
                        if (TextOption.IsEmpty(index))
                        {
                            // A missing or empty index falls back to the key's value before
                            // parsing.
                            index = StringTable.zd(1595419227);
                        }

                        // int.Parse throws on non-numeric text. A position outside 0 to 2 throws
                        // ArgumentOutOfRangeException, because both indexedNodes and
                        // indexedStarted hold three entries.
                        int position = int.Parse(index);

                        if (!indexedStarted[position])
                        {
                            AppendMessageElement(indexedNodes[position], headerMessage);
                            indexedStarted[position] = true;
                        }

                        AppendNumberedElement(indexedNodes[position], value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455313)))
                    {
                        if (!startedProblems2)
                        {
                            AppendMessageElement(nCheckProblems2, headerMessage);
                            startedProblems2 = true;
                        }

                        AppendNumberedElement(nCheckProblems2, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455399)))
                    {
                        if (!startedProblems1)
                        {
                            AppendMessageElement(nCheckProblems1, headerMessage);
                            startedProblems1 = true;
                        }

                        AppendNumberedElement(nCheckProblems1, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455345)))
                    {
                        if (!startedProblems3)
                        {
                            AppendMessageElement(nCheckProblems3, headerMessage);
                            startedProblems3 = true;
                        }

                        AppendNumberedElement(nCheckProblems3, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455262)))
                    {
                        if (!startedProblems5)
                        {
                            AppendMessageElement(nCheckProblems5, headerMessage);
                            startedProblems5 = true;
                        }

                        AppendNumberedElement(nCheckProblems5, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595460704)))
                    {
                        if (!startedProblems4)
                        {
                            AppendMessageElement(nCheckProblems4, headerMessage);
                            startedProblems4 = true;
                        }

                        AppendNumberedElement(nCheckProblems4, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455241)))
                    {
                        if (!startedShared1)
                        {
                            AppendMessageElement(nSharedCategory1, headerMessage);
                            startedShared1 = true;
                        }

                        AppendNumberedElement(nSharedCategory1, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455269)))
                    {
                        if (!startedShared2)
                        {
                            AppendMessageElement(nSharedCategory2, headerMessage);
                            startedShared2 = true;
                        }

                        AppendNumberedElement(nSharedCategory2, value);
                    }
                }
            }

            // Notes follow the same routing as details but go to the note targets. The fourth note
            // category is matched by a different key than the fourth detail category. The
            // shared-category flags here are separate from those in the details loop, so a file
            // that hits a shared category in both lists gets the header there twice.
            if (lNotes.Count > 0)
            {
                bool startedNotes1 = false;
                bool startedNotes2 = false;
                bool startedNotes3 = false;
                bool startedNotes4 = false;
                bool startedNotes5 = false;
                bool startedShared1 = false;
                bool startedShared2 = false;

                foreach (XmlNode noteNode in lNotes)
                {
                    string value = XMLQuery.GetAttribute(noteNode, StringTable.zd(1595455366));
                    string category = XMLQuery.GetAttribute(noteNode, StringTable.zd(1595455385));
                    string index = XMLQuery.GetAttribute(noteNode, StringTable.zd(1595455372));

                    if (TextOption.TextEquals(category, StringTable.zd(1595455418)))
                    {
                        if (TextOption.IsEmpty(index))
                        {
                            index = StringTable.zd(1595419227);
                        }

                        int position = int.Parse(index);

                        if (!indexedStarted[position])
                        {
                            AppendMessageElement(indexedNodes[position], headerMessage);
                            indexedStarted[position] = true;
                        }

                        AppendNumberedElement(indexedNodes[position], value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455313)))
                    {
                        if (!startedNotes2)
                        {
                            AppendMessageElement(nCheckNotes2, headerMessage);
                            startedNotes2 = true;
                        }

                        AppendNumberedElement(nCheckNotes2, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455399)))
                    {
                        if (!startedNotes1)
                        {
                            AppendMessageElement(nCheckNotes1, headerMessage);
                            startedNotes1 = true;
                        }

                        AppendNumberedElement(nCheckNotes1, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455345)))
                    {
                        if (!startedNotes3)
                        {
                            AppendMessageElement(nCheckNotes3, headerMessage);
                            startedNotes3 = true;
                        }

                        AppendNumberedElement(nCheckNotes3, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455262)))
                    {
                        if (!startedNotes5)
                        {
                            AppendMessageElement(nCheckNotes5, headerMessage);
                            startedNotes5 = true;
                        }

                        AppendNumberedElement(nCheckNotes5, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455339)))
                    {
                        if (!startedNotes4)
                        {
                            AppendMessageElement(nCheckNotes4, headerMessage);
                            startedNotes4 = true;
                        }

                        AppendNumberedElement(nCheckNotes4, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455241)))
                    {
                        if (!startedShared1)
                        {
                            AppendMessageElement(nSharedCategory1, headerMessage);
                            startedShared1 = true;
                        }

                        AppendNumberedElement(nSharedCategory1, value);
                    }
                    else if (TextOption.TextEquals(category, StringTable.zd(1595455269)))
                    {
                        if (!startedShared2)
                        {
                            AppendMessageElement(nSharedCategory2, headerMessage);
                            startedShared2 = true;
                        }

                        AppendNumberedElement(nSharedCategory2, value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stamps the node, runs MD5 validation through ConsoleInvoker, and then adds errors for an
    /// index checksum that is missing or wrong and for leaves whose declared checksum differs from
    /// the computed one.
    /// </summary>
    private int VerifyChecksums(XmlNode node)
    {
        string skipValue = XMLQuery.GetAttribute(node.OwnerDocument.DocumentElement, StringTable.zd(1595460632));
        // The skip setting is read from the root element of the document that owns the node.
        bool skipCheck = TextOption.GetBoolFromString(skipValue);

        if (skipCheck)
        {
            // When skipping, nothing is written to the node, and the method returns -100, a value
            // no child count can take.
            return -100;
        }

        ((XmlElement)node).SetAttribute(StringTable.zd(1595419618), StringTable.zd(1595460622));
        // The attribute just set on the node is saved before the console validation runs. The cast
        // above requires the node to be an element.
        GetFrameSource().SaveDocument();

        ConsoleInvoker invoker = new ConsoleInvoker(GetFrameSource());
        invoker.ValidateMD5AsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().fileList);

        // The expected checksum is read from a file in the sequence folder. If that file is
        // missing, a single error is added and no comparison is made.
        string checksumFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));

        if (!FileSystemOptions.VerifyFileExists(checksumFile))
        {
            string missingMessage = StringTable.zd(1595460668);
            AppendErrorElement(node, missingMessage);
        }
        else
        {
            string expectedChecksum = FileSystemOptions.GetFileContents(checksumFile);
            string indexFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));
            ChecksumOptions checksumOptions = new ChecksumOptions();
            string actualChecksum = checksumOptions.GetMD5OfFile(indexFile);

            // The file's whole contents are compared with the computed MD5 of the index file,
            // ignoring case, so upper- and lowercase hex digits compare as equal.
            if (string.Compare(expectedChecksum, actualChecksum, true) != 0)
            {
                string message = StringTable.zd(1595461060) + expectedChecksum + StringTable.zd(1595461016) + actualChecksum + StringTable.zd(1595443591);
                AppendErrorElement(node, message);
            }
        }

        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            ValLeafFileMetadata leaf = GetSubmissionFrame().Leaves[i];

            // Only leaves whose document exists are compared, and each mismatch is added through
            // AppendLeafElement, which also receives the leaf.
            if (leaf.Doc.exists)
            {
                XmlNode leafNode = leaf.Leaf;
                string declaredChecksum = XMLQuery.GetOriginalAttribute(leafNode, StringTable.zd(1595419074));

                if (string.Compare(declaredChecksum, leaf.Checksum, true) != 0)
                {
                    string message = StringTable.zd(1595461047) + declaredChecksum + StringTable.zd(1595461016) + leaf.Checksum + StringTable.zd(1595443591);
                    AppendLeafElement(node, leaf, message);
                }
            }
        }

        // The count covers every child of the node, including any that were present before this
        // call.
        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Hidden files and hidden folders are reported with different message prefixes. All files come
    /// before all folders.
    /// </summary>
    private int AddHiddenFilesErrorToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFilesHidden.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFilesHidden[i];
            string path = GetSubmissionFrame().GetRelativePath(file);
            string message = StringTable.zd(1595460946) + path + StringTable.zd(1595443591);

            AppendErrorElement(node, message);
        }

        for (int i = 0; i < GetSubmissionFrame().lstFSFoldersHidden.Count; i++)
        {
            string folder = GetSubmissionFrame().lstFSFoldersHidden[i];
            string path = GetSubmissionFrame().GetRelativePath(folder);
            string message = StringTable.zd(1595460959) + path + StringTable.zd(1595443591);

            AppendErrorElement(node, message);
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Empty folders reuse the same prefix as hidden folders.
    /// </summary>
    private int AddEmptyFolderErrorToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSEmptyFolder.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSEmptyFolder[i];
            string path = GetSubmissionFrame().GetRelativePath(file);
            string message = StringTable.zd(1595460959) + path + StringTable.zd(1595443591);

            AppendErrorElement(node, message);
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Files without an extension use the same prefix as hidden files.
    /// </summary>
    private int AddFileNoExtensionsErrorToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFileNoExtension.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFileNoExtension[i];
            string path = GetSubmissionFrame().GetRelativePath(file);
            string message = StringTable.zd(1595460946) + path + StringTable.zd(1595443591);

            AppendErrorElement(node, message);
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Folders whose names are too long use the folder prefix as well.
    /// </summary>
    private int AddFolderNameLengthExceedsErrorToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFolderNameLengthExceeds.Count; i++)
        {
            string folder = GetSubmissionFrame().lstFSFolderNameLengthExceeds[i];
            string path = GetSubmissionFrame().GetRelativePath(folder);
            string message = StringTable.zd(1595460959) + path + StringTable.zd(1595443591);

            AppendErrorElement(node, message);
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Each file is checked against the size limit for its own extension.
    /// </summary>
    private int AddFilesExceedsCustomSizeToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double fileSize = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            int maxSize = GetSettingsFrame().GetMaxFileSizeLimit(extension);

            // The size in megabytes is a double and the limit is an int. For example, a limit of
            // 10 flags a 10.5 MB file but not one of exactly 10.0 MB.
            if (fileSize > maxSize)
            {
                string path = GetSubmissionFrame().GetRelativePath(file);
                string message = StringTable.zd(1595460946) + path + StringTable.zd(1595443591);

                AppendErrorElement(node, message);
            }
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Only files whose extension matches one of five keys are opened to test for a password.
    /// </summary>
    private int AddEncryptedWordDocumentsToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            string extension = PathOptions.GetExtension(file);

            if (
                    TextOption.TextEquals(extension, StringTable.zd(1595461335))
                    || TextOption.TextEquals(extension, StringTable.zd(1595461314))
                    || TextOption.TextEquals(extension, StringTable.zd(1595461320))
                    || TextOption.TextEquals(extension, StringTable.zd(1595461366))
                    || TextOption.TextEquals(extension, StringTable.zd(1595461373))
                )
            {

                // A new helper is created for every matching file.
                MsOfficeHelper msOfficeHelper = new MsOfficeHelper();

                bool isEncrypted = msOfficeHelper.IsPasswordProtected(file);
                if (isEncrypted)
                {
                    string path = GetSubmissionFrame().GetRelativePath(file);
                    string message = StringTable.zd(1595460946) + path + StringTable.zd(1595443591);

                    AppendErrorElement(node, message);
                }
            }
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Checks extensions in one of two areas of the sequence folder, chosen by isLegacy. Files
    /// under sp are never checked. With isLegacy true, only files under cp are checked, against the
    /// Module1 list. With isLegacy false, only files outside cp are checked, against the ICH list.
    /// </summary>
    private int IsLegacyCheck(XmlNode node, bool isLegacy)
    {
        string cp = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595462181));
        string sp = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.zd(1595462614));

        // Both prefixes and each file path are lowercased, so the StartsWith tests ignore case.
        // Because the match is on a plain prefix, a sibling path that starts with the same text
        // also matches.
        cp = cp.ToLower();
        sp = sp.ToLower();

        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];

            // Files under sp take the empty branch and are passed over.
            if (file.ToLower().StartsWith(sp))
            {
            }
            else
            {
                bool isAntistaticfile = file.ToLower().StartsWith(cp);

                if (isLegacy)
                {
                    if (!isAntistaticfile)
                    {
                        continue;
                    }
                }
                else if (isAntistaticfile)
                {
                    continue;
                }

                // Files without an extension are never reported here.
                string extension = PathOptions.GetExtension(file);

                if (!TextOption.IsEmpty(extension))
                {
                    bool isAllowed = false;

                    if (isLegacy)
                    {
                        isAllowed = GetSettingsFrame().IsAllowedExtensionForModule1(extension);
                    }
                    else
                    {
                        isAllowed = GetSettingsFrame().IsAllowedExtensionForICH(extension);
                    }

                    if (!isAllowed)
                    {
                        string relativePath = GetSubmissionFrame().GetRelativePath(file);
                        string message = StringTable.zd(1595461355) + relativePath + StringTable.zd(1595443591);

                        AppendErrorElement(node, message);
                    }
                }
            }
        }

        int count = node.ChildNodes.Count;

        return count;
    }

    /// <summary>
    /// Checks every file in the sequence against the general allowed-extension list, skipping files
    /// that have no extension.
    /// </summary>
    private int AddNonAllowedFilesInSequenceToTemplate(XmlNode node)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            string extension = PathOptions.GetExtension(file);

            if (!TextOption.IsEmpty(extension))
            {
                bool isAllowed = GetSettingsFrame().IsAllowedExtension(extension);
                if (!isAllowed)
                {
                    string path = GetSubmissionFrame().GetRelativePath(file);
                    string message = StringTable.zd(1595461355) + path + StringTable.zd(1595443591);

                    AppendErrorElement(node, message);
                }
            }
        }

        int count = node.ChildNodes.Count;

        return count;
    }
}
