/*
 * Turns the output of a PDF validation run and of earlier file-system scans into text appended
 * under result nodes of a validation report. ApplyDefaults indexes the given leaf nodes by name
 * and looks up a fixed set of result nodes. It then runs the PDF validator through ConsoleInvoker
 * and walks each grouped document element of the returned XML, deciding which result nodes receive
 * text for that document. The Report methods each take one result node, read paths gathered in the
 * shared _ValidationFrame and limits from _ValidationSettingsFrame, append one error per offending
 * entry and return that node's child count. ReportChecksumErrors also sets an attribute, saves the
 * rule document and starts a console MD5 pass before it compares checksums, so it changes state
 * beyond its node.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;


using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    /// <summary>
    /// Returns nothing: every finding becomes text appended to one of the result nodes looked up at
    /// the start. Documents are handled one at a time, and all per-document values, including the
    /// header flags, are declared inside the loop, so they start fresh for each document.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> Leaves)
    {
        // Builds the name index once, so each lookup below is a dictionary access rather than a
        // scan of Leaves.
        Dictionary<string, XmlNode> microResults = IndexNodesByName(Leaves);
        XmlNode mrEmbeddedFonts = FindNodeByKey(microResults, StringTable.Get(1595469915));
        XmlNode mrValidationIssues = FindNodeByKey(microResults, StringTable.Get(1595469903));
        XmlNode mrAnnotation = FindNodeByKey(microResults, StringTable.Get(1595469923));
        XmlNode mrAnnotationDict = FindNodeByKey(microResults, StringTable.Get(1595469847));
        XmlNode mrFileDescription = FindNodeByKey(microResults, StringTable.Get(1595469835));
        XmlNode mrPDFVersion = FindNodeByKey(microResults, StringTable.Get(1595469887));
        XmlNode mrAttachment = FindNodeByKey(microResults, StringTable.Get(1595470291));
        XmlNode mrFontSet = FindNodeByKey(microResults, StringTable.Get(1595470279));
        XmlNode mrEmbeddedFiles = FindNodeByKey(microResults, StringTable.Get(1595470331));
        // Content and font nodes are used in pairs by number: in the two dispatch loops further
        // down, ContentN and FontN are chosen by the same type key.
        XmlNode mrContent1 = FindNodeByKey(microResults, StringTable.Get(1595470319));
        XmlNode mrContent2 = FindNodeByKey(microResults, StringTable.Get(1595470211));
        XmlNode mrContent3 = FindNodeByKey(microResults, StringTable.Get(1595470263));
        XmlNode mrContent4 = FindNodeByKey(microResults, StringTable.Get(1595470251));
        XmlNode mrContent5 = FindNodeByKey(microResults, StringTable.Get(1595470175));
        XmlNode mrContent6 = FindNodeByKey(microResults, StringTable.Get(1595470195));
        XmlNode mrContent7 = FindNodeByKey(microResults, StringTable.Get(1595470183));
        XmlNode mrContent8 = FindNodeByKey(microResults, StringTable.Get(1595470107));
        XmlNode mrFont1 = FindNodeByKey(microResults, StringTable.Get(1595470095));
        XmlNode mrFont2 = FindNodeByKey(microResults, StringTable.Get(1595470115));
        XmlNode mrFont3 = FindNodeByKey(microResults, StringTable.Get(1595470551));
        XmlNode mrFont4 = FindNodeByKey(microResults, StringTable.Get(1595470539));
        XmlNode mrFont5 = FindNodeByKey(microResults, StringTable.Get(1595470591));
        XmlNode mrFont6 = FindNodeByKey(microResults, StringTable.Get(1595470483));
        XmlNode mrFont7 = FindNodeByKey(microResults, StringTable.Get(1595470471));
        XmlNode mrFont8 = FindNodeByKey(microResults, StringTable.Get(1595470523));
        XmlNode mrEmbeddedFilesCount = FindNodeByKey(microResults, StringTable.Get(1595470511));
        XmlNode mrPageLimit = FindNodeByKey(microResults, StringTable.Get(1595470403));
        XmlNode mrContent9 = FindNodeByKey(microResults, StringTable.Get(1595470455));
        XmlNode mrContent10 = FindNodeByKey(microResults, StringTable.Get(1595470443));
        XmlNode mrFont9 = FindNodeByKey(microResults, StringTable.Get(1595470367));
        XmlNode mrFont10 = FindNodeByKey(microResults, StringTable.Get(1595470387));

        // Everything checked per document comes from the XML this call returns, built from the
        // current leaves and the frame's PDF list.
        ConsoleInvoker consoleInvoker = new ConsoleInvoker(_Rule);
        XmlDocument xmlDocPDFValidation = consoleInvoker.ValidatePDFsAsConsole(_ValidationFrame.Leaves, _ValidationFrame.pdfList);
        // The root's path attribute is the prefix cut from each document path. The same attribute
        // name is used as the grouping key on the next line.
        string xPathDocPublicationRoot = XMLQuery.GetOriginalAttribute(xmlDocPDFValidation.DocumentElement, StringTable.Get(1595409939));
        List<XmlNode> docPublications = GroupNodesByAttribute(xmlDocPDFValidation.DocumentElement, StringTable.Get(1595409939));

        // An index loop over the grouped document elements. Results are appended in this order, so
        // report order follows grouping order.
        for (int k=0; k < docPublications.Count; k++)
        {
            XmlNode docPublication = docPublications[k];
            XmlNode valResult = XMLQuery.GetSingleChild(docPublication, StringTable.Get(1595453704));
            List<XmlNode> locations = XMLQuery.GetMultipleChildren(valResult, StringTable.Get(1595453704));
            XmlNode fileDescription = XMLQuery.GetSingleChild(docPublication, StringTable.Get(1595457402));
            // The file-description flag is true only when this attribute equals the table string,
            // compared with TextEquals.
            string fileDescAlreadyExists = XMLQuery.GetOriginalAttribute(fileDescription, StringTable.Get(1595419618));

            bool fileDescApplicable = fileDescAlreadyExists.TextEquals(StringTable.Get(1595411784));
            string strVersion = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457389));
            string strAttachments = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457380));
            string strOriginalAttachments = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457306));
            string strOriginalAttachmentsType = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457283));
            // The encryption and embedded-files flags come from attributes compared against one
            // table string. The raw encryption text is read again below for the page-limit test,
            // which compares it against a different table string.
            bool blEncryption = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595456354)).TextEquals(StringTable.Get(1595420327));
            bool blEmbeddedFiles = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595455366)).TextEquals(StringTable.Get(1595420327));
            string strEncryption = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595456354));
            string strPageCount = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457288));
            string strEmbeddedFilesCount = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595457329));
            XmlNode fonts = XMLQuery.GetSingleChild(docPublication, StringTable.Get(1595453588));
            List<XmlNode> lstFontSet = XMLQuery.GetMultipleChildren(fonts, StringTable.Get(1595453724));
            List<XmlNode> lstFont = XMLQuery.GetMultipleChildren(fonts, StringTable.Get(1595453673));
            XmlNode content = XMLQuery.GetSingleChild(docPublication, StringTable.Get(1595456370));
            List<XmlNode> lstContentItem = XMLQuery.GetMultipleChildren(content, StringTable.Get(1595456354));
            string fullPath = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595409939));
            // Drops the root prefix plus one separator character. For a root of "C:\seq" (6
            // characters) and a path of "C:\seq\a.pdf", Substring(7) gives "a.pdf". The document
            // path must be longer than the root, or Substring throws ArgumentOutOfRangeException.
            string relativePath = fullPath.Substring(xPathDocPublicationRoot.Length + 1);
            string strAnnotation = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595422738));
            // Only the attribute is lower-cased, so this test can match only when the table string
            // itself has no upper-case letters. A null attribute counts as not present.
            bool blAnnotationDictPresent = (strAnnotation != null && strAnnotation.ToLower().Contains(StringTable.Get(1595435639)));
            string embeddedFontresult = XMLQuery.GetOriginalAttribute(docPublication, StringTable.Get(1595429218));
            // Embedded fonts count as present only when their attribute exists and the annotation
            // test failed. So a document with the annotation match never takes the font-only
            // branch.
            bool blEmbeddedFontsPresent = (embeddedFontresult != null && !blAnnotationDictPresent);
            string pathSuffix = StringTable.Get(1595432681);
            // Built once per document and reused as the heading line for every list-style node
            // below, so all lists for one document carry the same heading.
            string sectionHeader = StringTable.Get(1595460727) + relativePath + pathSuffix;
            string strFontMessage;

            // When fonts are present, the font message is the only output for this document, and
            // every other check is skipped.
            if (blEmbeddedFontsPresent)
            {
                strFontMessage = StringTable.Get(1595470375) + relativePath + pathSuffix;
                AppendMessage(mrEmbeddedFonts, strFontMessage);
            }
            else
            {
                // This check sits before the annotation test, so the file-description message is
                // added whether or not the annotation matched.
                if (fileDescApplicable)
                {
                    string strFSPVMessage = StringTable.Get(1595470799) + relativePath + pathSuffix;
                    AppendMessage(mrFileDescription, strFSPVMessage);
                }

                // An annotation match sends the same message to two nodes and skips the version,
                // embedded-file, page, attachment, location, font-set, content and font checks.
                if (blAnnotationDictPresent)
                {
                    string strCheckMessage = strAnnotation + StringTable.Get(1595470826) + relativePath + pathSuffix;
                    AppendMessage(mrAnnotation, strCheckMessage);
                    AppendMessage(mrAnnotationDict, strCheckMessage);
                }
                else
                {
                    // A null version attribute skips the allowed-version check. Otherwise the
                    // settings frame decides, and the rejected version text is placed inside the
                    // message.
                    if (strVersion != null)
                    {
                        bool blIsAllowedPDFVersion=_ValidationSettingsFrame.IsAllowedPDFVersion(strVersion);
                        if (!blIsAllowedPDFVersion)
                        {
                            string strErrMessage = StringTable.Get(1595470746) + strVersion + StringTable.Get(1595470734) + relativePath + pathSuffix;
                            AppendMessage(mrPDFVersion, strErrMessage);
                        }
                    }

                    // The message is added when the embedded-files attribute did not equal the
                    // table string. A missing attribute therefore produces it as well.
                    if (!blEmbeddedFiles)
                    {
                        string strUnnecessaryDataMessage = StringTable.Get(1595470783) + relativePath + pathSuffix;
                        AppendMessage(mrEmbeddedFiles, strUnnecessaryDataMessage);
                    }

                    // An empty page count skips the test. A non-empty one must parse as an
                    // integer, or int.Parse throws FormatException.
                    if (!strPageCount.IsEmpty())
                    {
                        // The limit is strict: "11" triggers the next check, "10" does not.
                        if (int.Parse(strPageCount) > 10)
                        {
                            // Over-limit documents are reported only when the encryption text does
                            // not equal this table string.
                            if (!strEncryption.TextEquals(StringTable.Get(1595411804)))
                            {
                                string strPageLimitMessage = StringTable.Get(1595470761) + relativePath + pathSuffix;
                                AppendMessage(mrPageLimit, strPageLimitMessage);
                            }
                        }
                    }

                    // The count must be numeric when present. For "3", the message ends with "3".
                    // For "0", nothing is added.
                    if (!strEmbeddedFilesCount.IsEmpty())
                    {
                        int embeddedFilesCount = int.Parse(strEmbeddedFilesCount);
                        if (embeddedFilesCount > 0)
                        {
                            string strEmbeddedFilesMessage = StringTable.Get(1595470783) + relativePath + StringTable.Get(1595470712) + embeddedFilesCount.ToString();
                            AppendMessage(mrEmbeddedFilesCount, strEmbeddedFilesMessage);
                        }
                    }

                    // A null attachments attribute skips the whole attachment check. Otherwise up
                    // to three mismatches are collected into one message.
                    if (strAttachments != null)
                    {
                        bool blAttachmentMismatch = false;
                        string strAttachmentMessage = string.Empty;
                        // The expected value depends on the encryption flag: one table string when
                        // encrypted, another when not.
                        string strExpectedAttachments = StringTable.Get(1595455681);
                        if (!blEncryption)
                        {
                            strExpectedAttachments = StringTable.Get(1595455697);
                        }
                        if (!strAttachments.TextEquals(strExpectedAttachments))
                        {
                            blAttachmentMismatch = true;
                            strAttachmentMessage = StringTable.Get(1595470616) + strAttachments + StringTable.Get(1595470606) + strExpectedAttachments + pathSuffix;
                        }
                        // Both original-attachment attributes are compared against the same table
                        // string. Each mismatch appends its own fragment to the text built so far.
                        if (!strOriginalAttachments.TextEquals(StringTable.Get(1595470632)))
                        {
                            blAttachmentMismatch = true;
                            strAttachmentMessage = strAttachmentMessage + StringTable.Get(1595460826) + strOriginalAttachments + StringTable.Get(1595460855);
                        }
                        if (!strOriginalAttachmentsType.TextEquals(StringTable.Get(1595470632)))
                        {
                            blAttachmentMismatch = true;
                            strAttachmentMessage = strAttachmentMessage + StringTable.Get(1595460743) + strOriginalAttachmentsType + StringTable.Get(1595460793);
                        }
                        if (blAttachmentMismatch)
                        {
                            // Leading commas are removed first, then surrounding whitespace,
                            // before the trailing path text is added. The message is appended
                            // once, however many of the three checks failed.
                            strAttachmentMessage = strAttachmentMessage.TrimStart(',').Trim();
                            strAttachmentMessage = strAttachmentMessage + StringTable.Get(1595460678) + relativePath + pathSuffix;
                            AppendMessage(mrAttachment, strAttachmentMessage);
                        }
                    }

                    // The heading is written only when there is at least one location, and then
                    // once, followed by one numbered entry per location.
                    if (locations.Count > 0)
                    {
                        AppendMessage(mrValidationIssues, sectionHeader);
                        foreach (XmlNode location in locations)
                        {
                            // Each location's text is read with the same attribute name used to
                            // find the result element and its children above.
                            string strLocationMessage = XMLQuery.GetOriginalAttribute(location, StringTable.Get(1595453704));
                            AppendNumberedMessage(mrValidationIssues, strLocationMessage);
                        }
                    }

                    // Same pattern as the locations: one heading, then one numbered entry per
                    // font-set child.
                    if (lstFontSet.Count > 0)
                    {
                        AppendMessage(mrFontSet, sectionHeader);
                        foreach (XmlNode fontSet in lstFontSet)
                        {
                            string strFontSetMessage = XMLQuery.GetOriginalAttribute(fontSet, StringTable.Get(1595446822));
                            AppendNumberedMessage(mrFontSet, strFontSetMessage);
                        }
                    }

                    // Each item goes to one content node chosen by its type attribute. The first
                    // item of a type writes the heading before its numbered value, so a node gets
                    // at most one heading per document.
                    if (lstContentItem.Count > 0)
                    {
                        // One flag per content node, reset for each document because they are
                        // declared inside the document loop.
                        bool blContent1Added = false;
                        bool blContent2Added = false;
                        bool blContent3Added = false;
                        bool blContent4Added = false;
                        bool blContent5Added = false;
                        bool blContent6Added = false;
                        bool blContent7Added = false;
                        bool blContent8Added = false;
                        bool blContent9Added = false;
                        bool blContent10Added = false;
                        foreach (XmlNode contentItem in lstContentItem)
                        {
                            // These use GetAttribute, not GetOriginalAttribute, which is used for
                            // the document-level values above.
                            string strItemType = XMLQuery.GetAttribute(contentItem, StringTable.Get(1595455385));
                            string strItemValue = XMLQuery.GetAttribute(contentItem, StringTable.Get(1595455366));
                            // Types are tested in this order and the first match wins. The second
                            // and third tests route to Content3 and Content2, and the fifth and
                            // sixth to Content6 and Content5. An item whose type matches none of
                            // the ten keys is dropped without any message.
                            if (strItemType.TextEquals(StringTable.Get(1595455418)))
                            {
                                if (!blContent1Added)
                                {
                                    AppendMessage(mrContent1, sectionHeader);
                                    blContent1Added = true;
                                }
                                AppendNumberedMessage(mrContent1, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455313)))
                            {
                                if (!blContent3Added)
                                {
                                    AppendMessage(mrContent3, sectionHeader);
                                    blContent3Added = true;
                                }
                                AppendNumberedMessage(mrContent3, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455399)))
                            {
                                if (!blContent2Added)
                                {
                                    AppendMessage(mrContent2, sectionHeader);
                                    blContent2Added = true;
                                }
                                AppendNumberedMessage(mrContent2, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455345)))
                            {
                                if (!blContent4Added)
                                {
                                    AppendMessage(mrContent4, sectionHeader);
                                    blContent4Added = true;
                                }
                                AppendNumberedMessage(mrContent4, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455262)))
                            {
                                if (!blContent6Added)
                                {
                                    AppendMessage(mrContent6, sectionHeader);
                                    blContent6Added = true;
                                }
                                AppendNumberedMessage(mrContent6, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455339)))
                            {
                                if (!blContent5Added)
                                {
                                    AppendMessage(mrContent5, sectionHeader);
                                    blContent5Added = true;
                                }
                                AppendNumberedMessage(mrContent5, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455241)))
                            {
                                if (!blContent7Added)
                                {
                                    AppendMessage(mrContent7, sectionHeader);
                                    blContent7Added = true;
                                }
                                AppendNumberedMessage(mrContent7, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595455269)))
                            {
                                if (!blContent8Added)
                                {
                                    AppendMessage(mrContent8, sectionHeader);
                                    blContent8Added = true;
                                }
                                AppendNumberedMessage(mrContent8, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595453660)))
                            {
                                if (!blContent9Added)
                                {
                                    AppendMessage(mrContent9, sectionHeader);
                                    blContent9Added = true;
                                }
                                AppendNumberedMessage(mrContent9, strItemValue);
                            }
                            else if (strItemType.TextEquals(StringTable.Get(1595460704)))
                            {
                                if (!blContent10Added)
                                {
                                    AppendMessage(mrContent10, sectionHeader);
                                    blContent10Added = true;
                                }
                                AppendNumberedMessage(mrContent10, strItemValue);
                            }
                        }
                    }

                    // Mirrors the content dispatch: the same ten type keys in the same order, with
                    // each key routed to the font node of the same number as in the content loop.
                    if (lstFont.Count > 0)
                    {
                        // Per-document heading flags for the font nodes, independent of the
                        // content flags, so a document can head both a content node and a font
                        // node.
                        bool blFont1Added = false;
                        bool blFont2Added = false;
                        bool blFont3Added = false;
                        bool blFont4Added = false;
                        bool blFont5Added = false;
                        bool blFont6Added = false;
                        bool blFont7Added = false;
                        bool blFont8Added = false;
                        bool blFont9Added = false;
                        bool blFont10Added = false;
                        foreach (XmlNode font in lstFont)
                        {
                            // The value and type attribute names are the same ones the content
                            // loop reads.
                            string strFontValue = XMLQuery.GetAttribute(font, StringTable.Get(1595455366));
                            string strFontType = XMLQuery.GetAttribute(font, StringTable.Get(1595455385));
                            // Font types that match no key are dropped, as in the content loop.
                            if (strFontType.TextEquals(StringTable.Get(1595455418)))
                            {
                                if (!blFont1Added)
                                {
                                    AppendMessage(mrFont1, sectionHeader);
                                    blFont1Added = true;
                                }
                                AppendNumberedMessage(mrFont1, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455313)))
                            {
                                if (!blFont3Added)
                                {
                                    AppendMessage(mrFont3, sectionHeader);
                                    blFont3Added = true;
                                }
                                AppendNumberedMessage(mrFont3, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455399)))
                            {
                                if (!blFont2Added)
                                {
                                    AppendMessage(mrFont2, sectionHeader);
                                    blFont2Added = true;
                                }
                                AppendNumberedMessage(mrFont2, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455345)))
                            {
                                if (!blFont4Added)
                                {
                                    AppendMessage(mrFont4, sectionHeader);
                                    blFont4Added = true;
                                }
                                AppendNumberedMessage(mrFont4, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455262)))
                            {
                                if (!blFont6Added)
                                {
                                    AppendMessage(mrFont6, sectionHeader);
                                    blFont6Added = true;
                                }
                                AppendNumberedMessage(mrFont6, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455339)))
                            {
                                if (!blFont5Added)
                                {
                                    AppendMessage(mrFont5, sectionHeader);
                                    blFont5Added = true;
                                }
                                AppendNumberedMessage(mrFont5, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455241)))
                            {
                                if (!blFont7Added)
                                {
                                    AppendMessage(mrFont7, sectionHeader);
                                    blFont7Added = true;
                                }
                                AppendNumberedMessage(mrFont7, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595455269)))
                            {
                                if (!blFont8Added)
                                {
                                    AppendMessage(mrFont8, sectionHeader);
                                    blFont8Added = true;
                                }
                                AppendNumberedMessage(mrFont8, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595453660)))
                            {
                                if (!blFont9Added)
                                {
                                    AppendMessage(mrFont9, sectionHeader);
                                    blFont9Added = true;
                                }
                                AppendNumberedMessage(mrFont9, strFontValue);
                            }
                            else if (strFontType.TextEquals(StringTable.Get(1595460704)))
                            {
                                if (!blFont10Added)
                                {
                                    AppendMessage(mrFont10, sectionHeader);
                                    blFont10Added = true;
                                }
                                AppendNumberedMessage(mrFont10, strFontValue);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -100 when checksum checking is switched off. That value cannot be confused with a
    /// child count, which is never negative. Otherwise it returns majorResult's child count after
    /// all checksum errors are appended.
    /// </summary>
    private int ReportChecksumErrors(XmlNode majorResult)
    {
        // The skip flag is read from the root element of majorResult's owner document, not from
        // majorResult itself.
        string strSkipChecksum = XMLQuery.GetAttribute(majorResult.OwnerDocument.DocumentElement, StringTable.Get(1595460632));
        bool blSkipChecksum = TextOption.GetBoolFromString(strSkipChecksum);
        if (blSkipChecksum)
        {
            return -100;
        }

        ((XmlElement)majorResult).SetAttribute(StringTable.Get(1595419618), StringTable.Get(1595460622));
        // The attribute is set just before this call, so the saved document already carries it
        // when the console MD5 run starts. The cast before it requires majorResult to be an
        // XmlElement, or it throws InvalidCastException.
        _Rule.SaveDocument();
        ConsoleInvoker consoleInvoker = new ConsoleInvoker(_Rule);
        // The leaf comparison further down runs only after this console call has finished.
        consoleInvoker.ValidateMD5AsConsole(_ValidationFrame.Leaves, _ValidationFrame.fileList);

        // The expected checksum file lives in the sequence folder. If it is missing, one error is
        // appended and the index-file comparison is skipped, but the per-leaf loop still runs.
        string checksumFilePath = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.Get(1595418686));
        bool blChecksumFileMissing = !FileSystemOptions.VerifyFileExists(checksumFilePath);
        if (blChecksumFileMissing)
        {
            string strMissingError = StringTable.Get(1595460668);
            AppendErrorMessage(majorResult, strMissingError);
        }
        else
        {
            // The whole file content is taken as the expected value, and the MD5 of the index file
            // in the same folder is the actual value.
            string strExpectedChecksum = FileSystemOptions.GetFileContents(checksumFilePath);
            string indexFilePath = PathOptions.Combine(_ValidationFrame.sequenceFolderPath, StringTable.Get(1595419090));
            ChecksumOptions checksumOptions = new ChecksumOptions();
            string strActualChecksum = checksumOptions.GetMD5OfFile(indexFilePath);
            // The last argument makes the comparison case-insensitive, so "ABC123" and "abc123"
            // match. The exact file text must otherwise equal the computed hash.
            bool blChecksumMismatch = string.Compare(strExpectedChecksum, strActualChecksum, true) != 0;
            if (blChecksumMismatch)
            {
                string strChecksumError = StringTable.Get(1595461060) + strExpectedChecksum + StringTable.Get(1595461016) + strActualChecksum + StringTable.Get(1595443591);
                AppendErrorMessage(majorResult, strChecksumError);
            }
        }

        // Checks every leaf in the frame, in list order, and appends at most one error per leaf.
        for (int i = 0; i < _ValidationFrame.Leaves.Count; i++)
        {
            ValLeafFileMetadata leafMetadata = _ValidationFrame.Leaves[i];
            // Leaves whose document does not exist are skipped, so no checksum error is reported
            // for them.
            if (leafMetadata.Doc.exists)
            {
                XmlNode leaf = leafMetadata.Leaf;
                string strLeafChecksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.Get(1595419074));
                // The leaf's recorded attribute is compared case-insensitively with the metadata
                // checksum. By string.Compare rules, two nulls compare equal and a null against
                // any string does not.
                bool blLeafChecksumMismatch = string.Compare(strLeafChecksum, leafMetadata.Checksum, true) != 0;
                if (blLeafChecksumMismatch)
                {
                    string strLeafChecksumError = StringTable.Get(1595461047) + strLeafChecksum + StringTable.Get(1595461016) + leafMetadata.Checksum + StringTable.Get(1595443591);
                    AppendLeafMetadata(majorResult, leafMetadata, strLeafChecksumError);
                }
            }
        }
        // Counts every child of majorResult, including any added before this method ran, not only
        // the errors added here.
        return majorResult.ChildNodes.Count;
    }

    /// <summary>
    /// Appends one error per hidden file, then one per hidden folder, from lists the frame already
    /// holds, and returns the node's total child count.
    /// </summary>
    private int ReportHiddenEntries(XmlNode majorResult)
    {
        // Files are reported before folders, and each path is shown relative to the frame's root
        // through GetRelativePath.
        for (int i = 0; i < _ValidationFrame.lstFSFilesHidden.Count; i++)
        {
            string filePath = _ValidationFrame.lstFSFilesHidden[i];
            string relativeFilesHidden = _ValidationFrame.GetRelativePath(filePath);
            string strFilesHiddenError=StringTable.Get(1595460946) + relativeFilesHidden + StringTable.Get(1595443591);
            AppendErrorMessage(majorResult, strFilesHiddenError);
        }

        for (int i = 0; i < _ValidationFrame.lstFSFoldersHidden.Count; i++)
        {
            string directoryPath = _ValidationFrame.lstFSFoldersHidden[i];
            string relativeFoldersHidden = _ValidationFrame.GetRelativePath(directoryPath);
            string strFoldersHiddenError=StringTable.Get(1595460959) + relativeFoldersHidden + StringTable.Get(1595443591);
            AppendErrorMessage(majorResult, strFoldersHiddenError);
        }
        return majorResult.ChildNodes.Count;
    }

    /// <summary>
    /// One error per empty folder in the frame's list. The relative path ends the message, with no
    /// trailing table string added.
    /// </summary>
    private int ReportEmptyFolders(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSEmptyFolder.Count; i++)
        {
            string directoryPath = _ValidationFrame.lstFSEmptyFolder[i];
            string relativeEmptyFolder = _ValidationFrame.GetRelativePath(directoryPath);
            string strEmptyFolderError= StringTable.Get(1595460942) + relativeEmptyFolder;
            AppendErrorMessage(majorResult, strEmptyFolderError);
        }
        return majorResult.ChildNodes.Count;
    } 

    /// <summary>
    /// One error per path in the frame's no-extension list, using its relative path. Returns the
    /// node's total child count.
    /// </summary>
    private int ReportFilesWithoutExtension(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSFileNoExtension.Count; i++)
        {
            string filePath = _ValidationFrame.lstFSFileNoExtension[i];
            string strRelativePathFileNoExtension = _ValidationFrame.GetRelativePath(filePath);
            string strFileNoExtensionError=StringTable.Get(1595460946) + strRelativePathFileNoExtension + StringTable.Get(1595443591);
            AppendErrorMessage(majorResult, strFileNoExtensionError);
        }
        return majorResult.ChildNodes.Count;
    } 

    /// <summary>
    /// One error per folder whose name the frame listed as too long. The length rule itself is
    /// applied wherever that list is filled.
    /// </summary>
    private int ReportLongFolderNames(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSFolderNameLengthExceeds.Count; i++)
        {
            string directoryPath = _ValidationFrame.lstFSFolderNameLengthExceeds[i];
            string strRelativePathFolderNameLength = _ValidationFrame.GetRelativePath(directoryPath);
            string strFolderNameLengthError=StringTable.Get(1595460883) + strRelativePathFolderNameLength + StringTable.Get(1595443591);
            AppendErrorMessage(majorResult, strFolderNameLengthError);
        }
        return majorResult.ChildNodes.Count;
    }

    /// <summary>
    /// Checks each file's size in MB against a per-extension limit and appends one error per file
    /// over it.
    /// </summary>
    private int ReportOversizedFiles(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSFiles.Count; i++)
        {
            string filePath = _ValidationFrame.lstFSFiles[i];
            double fileSize = FileSystemOptions.GetFileSizeInMB(filePath);
            string extn = PathOptions.GetExtension(filePath);
            int maxFileSizeLimit = _ValidationSettingsFrame.GetMaxFileSizeLimit(extn);
            // The test is strict and mixes a double with an int: with a limit of 10, a size of
            // 10.5 is reported but exactly 10.0 is not.
            bool isMaxFileSizeLimitExceeds = fileSize > maxFileSizeLimit;
            if (isMaxFileSizeLimitExceeds)
            {
                string strRelativePathFileSize = _ValidationFrame.GetRelativePath(filePath);
                string strFileSizeError=StringTable.Get(1595460897) + strRelativePathFileSize;
                AppendErrorMessage(majorResult, strFileSizeError);
            }
        }
        return majorResult.ChildNodes.Count;
    }

    /// <summary>
    /// Opens only files whose extension matches one of five table strings and appends one error for
    /// each file the helper reports as password protected.
    /// </summary>
    private int ReportPasswordProtectedOffice(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSFiles.Count; i++)
        {
            string filePath = _ValidationFrame.lstFSFiles[i];
            double fileSize = FileSystemOptions.GetFileSizeInMB(filePath);
            string extn = PathOptions.GetExtension(filePath);
            // Each extension is compared with TextEquals against its own table string. Any other
            // extension skips the helper entirely.
            bool blIsOfficeFile = (extn.TextEquals(StringTable.Get(1595461335)) || extn.TextEquals(StringTable.Get(1595461314)) || extn.TextEquals(StringTable.Get(1595461320)) || extn.TextEquals(StringTable.Get(1595461366)) || extn.TextEquals(StringTable.Get(1595461373)));
            if(blIsOfficeFile)
            {
                // A new helper is created for each matching file, and no helper is shared between
                // files.
                MsOfficeHelper objMsOffice = new MsOfficeHelper();
                bool isPasswordProtected = objMsOffice.IsPasswordProtected(filePath);
                if (isPasswordProtected)
                {
                    string strValidatonFileName = _ValidationFrame.GetRelativePath(filePath);
                    string strPasswordProtectionError=StringTable.Get(1595460946) + strValidatonFileName + StringTable.Get(1595443591);
                    AppendErrorMessage(majorResult, strPasswordProtectionError);
                }
            }                    
        }
        return majorResult.ChildNodes.Count;
    }

    /// <summary>
    /// Checks each file's extension against the allowed list from the settings frame and appends
    /// one error per file whose extension is not allowed.
    /// </summary>
    private int ReportDisallowedExtensions(XmlNode majorResult)
    {
        for (int i = 0; i < _ValidationFrame.lstFSFiles.Count; i++)
        {
            string filePath = _ValidationFrame.lstFSFiles[i];
            string extn = PathOptions.GetExtension(filePath);

            // Despite its name, this flag is true when the extension is non-empty. Files without
            // an extension are skipped here and never reach the allowed-extension test.
            bool blIsExtensionEmpty = !(extn.IsEmpty());
            if (blIsExtensionEmpty)
            {
                bool blIsAllowedExtension = _ValidationSettingsFrame.IsAllowedExtension(extn);
                if (!blIsAllowedExtension)
                { 

                    string strFilesWithout=StringTable.Get(1595461355) + _ValidationFrame.GetRelativePath(filePath) + StringTable.Get(1595443591);
                    AppendErrorMessage(majorResult, strFilesWithout);                        
                }
            }
        }
        return majorResult.ChildNodes.Count;
    }       

}
