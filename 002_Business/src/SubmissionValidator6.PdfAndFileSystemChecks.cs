using System;
using System.Collections.Generic;
using System.Globalization;
using System.DirectoryServices;
using System.Xml;

using Prototype.Data;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{
    /// <summary>
    /// Looks up every rule node it may write to, runs the PDF console validation, and walks the
    /// per-file result elements in order. For each file, two early conditions can append messages
    /// and skip all later checks for that file; otherwise version, DRM, encryption/XFA, error,
    /// selectable-text, form-field and warning checks each add messages to their own rules. Where a
    /// category can report several entries, a header naming the file is written once per file and
    /// category, followed by one numbered entry per finding.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> nodes)
    {
        // Keys the incoming nodes so that each rule below is fetched by its lookup string instead
        // of scanning the list each time.
        Dictionary<string, XmlNode> rules = BuildNodeDictionary(nodes);

        // Every rule node used later is resolved up front, whether or not this run reports
        // anything for it; the variable names keep the rule numbers exactly as they stand.
        XmlNode rule_3700001 = FindAndMarkNode(rules, StringTable.Get(1595469915));
        XmlNode rule_3700003 = FindAndMarkNode(rules, StringTable.Get(1595469903));
        XmlNode rule_3700005 = FindAndMarkNode(rules, StringTable.Get(1595469923));
        XmlNode rule_3700007 = FindAndMarkNode(rules, StringTable.Get(1595469847));
        XmlNode rule_3700009 = FindAndMarkNode(rules, StringTable.Get(1595469835));
        XmlNode rule_3700010 = FindAndMarkNode(rules, StringTable.Get(1595469887));

        XmlNode rule_3400012 = FindAndMarkNode(rules, StringTable.Get(1595482143));

        XmlNode rule_3700015 = FindAndMarkNode(rules, StringTable.Get(1595470291));
        XmlNode rule_3700017 = FindAndMarkNode(rules, StringTable.Get(1595470279));
        XmlNode rule_3700018 = FindAndMarkNode(rules, StringTable.Get(1595470331));
        XmlNode rule_3700020 = FindAndMarkNode(rules, StringTable.Get(1595470211));
        XmlNode rule_3700022 = FindAndMarkNode(rules, StringTable.Get(1595470263));
        XmlNode rule_3700024 = FindAndMarkNode(rules, StringTable.Get(1595470251));
        XmlNode rule_3700026 = FindAndMarkNode(rules, StringTable.Get(1595470175));
        XmlNode rule_3700028 = FindAndMarkNode(rules, StringTable.Get(1595470195));
        XmlNode rule_3700029 = FindAndMarkNode(rules, StringTable.Get(1595482163));
        XmlNode rule_3700037 = FindAndMarkNode(rules, StringTable.Get(1595470115));

        XmlNode rule_3800001 = FindAndMarkNode(rules, StringTable.Get(1595470551));
        XmlNode rule_3800002 = FindAndMarkNode(rules, StringTable.Get(1595470539));
        XmlNode rule_3800004 = FindAndMarkNode(rules, StringTable.Get(1595470591));
        XmlNode rule_3800006 = FindAndMarkNode(rules, StringTable.Get(1595470483));
        XmlNode rule_3800007 = FindAndMarkNode(rules, StringTable.Get(1595482151));

        XmlNode rule_3800003 = FindAndMarkNode(rules, StringTable.Get(1595482587));
        XmlNode rule_3800008 = FindAndMarkNode(rules, StringTable.Get(1595482575));
        XmlNode rule_3800009 = FindAndMarkNode(rules, StringTable.Get(1595482595));
        XmlNode rule_4500000 = FindAndMarkNode(rules, StringTable.Get(1595470319));

        XmlNode rule_2000017 = FindAndMarkNode(rules, StringTable.Get(1595482519));
        XmlNode rule_2000018 = FindAndMarkNode(rules, StringTable.Get(1595482507));
        
        // Positional list: a parsed page index of 0 selects rule_4500000, 1 selects rule_2000017
        // and 2 selects rule_2000018. An index below 0 or above 2 makes the list indexer throw
        // ArgumentOutOfRangeException.
        List<XmlNode> listFileErrorNodes = new List<XmlNode>();
        listFileErrorNodes.Add(rule_4500000);
        listFileErrorNodes.Add(rule_2000017);
        listFileErrorNodes.Add(rule_2000018);

        // The console run gets both the leaf metadata and the PDF list from the submission frame
        // and returns its findings as an XmlDocument, which is the only input to the loop below.
        ConsoleInvoker consoleApp = new ConsoleInvoker(GetMainFrame());
        XmlDocument validationDoc = consoleApp.ValidatePDFsAsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().pdfList);

        // The root carries a directory under the same attribute key that each item uses for its
        // full file name; its length is used further down to cut the directory off each file name.
        string xmlDocDir = XMLQuery.GetOriginalAttribute(validationDoc.DocumentElement, StringTable.Get(1595409939));
        // Per-file result elements come from the helper, and the loop visits them in the order it
        // returns them, so messages for one file are grouped before the next file starts.
        List<XmlNode> listNodes = GroupNodesByAttributeSorted(validationDoc.DocumentElement, StringTable.Get(1595409939));
        for (int i = 0; i < listNodes.Count; i++)
        {
            XmlNode item = listNodes[i];
            // The errors container and its children are looked up with the same key; the child
            // elements' attribute under that key is read later as the error text.
            XmlNode errorsNode = XMLQuery.GetSingleChild(item, StringTable.Get(1595453704));
            List<XmlNode> listErrors = XMLQuery.GetMultipleChildren(errorsNode, StringTable.Get(1595453704));
            XmlNode fileValNode = XMLQuery.GetSingleChild(item, StringTable.Get(1595457402));
            string fileVal = XMLQuery.GetOriginalAttribute(fileValNode, StringTable.Get(1595419618));
            // Set when the status attribute of the file-validation child matches one fixed string;
            // it leads to a rule_3700009 message but does not stop the remaining checks.
            bool blnValid = TextOption.TextEquals(fileVal, StringTable.Get(1595411784));
            string pageCount = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595457389));
            string strPDFVersion = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595457380));
            string strIsPdfEncrypted = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595457306));
            string strHasPdfXFA = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595457283));
            // Both flags are true only when the attribute text matches the same fixed comparison
            // string; any other text gives false.
            bool blnIsPdfTagged = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595456354)), StringTable.Get(1595420327));
            bool blnIsDRMProtected = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595455366)), StringTable.Get(1595420327));
            XmlNode selectableTexts = XMLQuery.GetSingleChild(item, StringTable.Get(1595453588));
            List<XmlNode> listSelectableTextErrors = XMLQuery.GetMultipleChildren(selectableTexts, StringTable.Get(1595453724));
            List<XmlNode> listSelectableTextWarnings = XMLQuery.GetMultipleChildren(selectableTexts, StringTable.Get(1595453673));
            XmlNode formFields = XMLQuery.GetSingleChild(item, StringTable.Get(1595456370));
            List<XmlNode> listFormFields = XMLQuery.GetMultipleChildren(formFields, StringTable.Get(1595456354));
            string fileName = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595409939));
            // Drops the directory plus one separator character: a directory "D:\seq" (6
            // characters) and file "D:\seq\a.pdf" give "a.pdf". The file name must be longer than
            // the directory, or Substring throws ArgumentOutOfRangeException. If the root
            // attribute is null, reading its Length throws NullReferenceException.
            string fileNameOnly = fileName.Substring(xmlDocDir.Length + 1);
            string pdfFileHrefContentType = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595422738));
            // The three flags come from case-insensitive substring tests on the lowercased
            // content-type attribute; when that attribute is null, all three are false.
            bool isWellFormedXML = pdfFileHrefContentType != null && pdfFileHrefContentType.ToLower().Contains(StringTable.Get(1595435639));
            bool isValidatedXML = pdfFileHrefContentType != null && pdfFileHrefContentType.ToLower().Contains(StringTable.Get(1595457127));
            bool isSchemaValidatedXML = pdfFileHrefContentType != null && pdfFileHrefContentType.ToLower().Contains(StringTable.Get(1595457143));
            // Three slots parallel to listFileErrorNodes, created fresh for each file and shared
            // by the form-field and warning loops, so each of those three rules gets the file
            // header at most once per file across both loops.
            List<bool> bFileErrorOnce = new List<bool>();
            bFileErrorOnce.Add(false);
            bFileErrorOnce.Add(false);
            bFileErrorOnce.Add(false);


            string md5Checksum = XMLQuery.GetOriginalAttribute(item, StringTable.Get(1595429218));
            // True when a checksum attribute is present and the content-type flag above is false.
            // In that case the file gets only the rule_3700001 message and the continue skips
            // every other check for it.
            bool blnValidatedMD5 = md5Checksum != null && !isWellFormedXML;

            if (blnValidatedMD5 == true)
            {
                string errorText = StringTable.Get(1595470375) + fileNameOnly + StringTable.Get(1595432681);
                AppendMessage(rule_3700001, errorText);
                continue;
            }
            // Does not short-circuit: a file can get this message and also the messages from the
            // checks below.
            if (blnValid == true)
            {
                string errorText = StringTable.Get(1595470799) + fileNameOnly + StringTable.Get(1595432681);
                AppendMessage(rule_3700009, errorText);
            }

            // When the content-type flag is set, the same text, prefixed with the content type,
            // goes to four rules and the continue skips the remaining checks. The else branch
            // therefore runs only for files that passed neither early exit.
            if (isWellFormedXML == true)
            {
                string errorText = pdfFileHrefContentType + StringTable.Get(1595470826) + fileNameOnly + StringTable.Get(1595432681);
                AppendMessage(rule_3700005, errorText);
                AppendMessage(rule_3700007, errorText);
                AppendMessage(rule_3800003, errorText);
                AppendMessage(rule_3800008, errorText);
                continue;
            }
            else
            {
                if (pageCount != null)
                {
                    // Both checks use the same attribute value and run independently, so one value
                    // can produce both messages.
                    if (!GetSettingsFrame().IsAllowedPDFVersion(pageCount))
                    {
                        string errorText = StringTable.Get(1595470746) + pageCount + StringTable.Get(1595470734) + fileNameOnly + StringTable.Get(1595432681);
                        AppendMessage(rule_3700010, errorText);
                    }
                    // Parsed with the invariant culture so a dot is always the decimal separator:
                    // "1.3" gives 1.3 < 1.4 and a rule_3400012 message, while "1.7" gives none.
                    // Text that is not a number throws FormatException, which is not caught here
                    // and ends the whole method.
                    if (double.Parse(pageCount, CultureInfo.InvariantCulture) < 1.4)
                    {
                        string errorText = StringTable.Get(1595470746) + pageCount + StringTable.Get(1595470734) + fileNameOnly + StringTable.Get(1595432681);
                        AppendMessage(rule_3400012, errorText);
                    }
                }
                // Fires whenever the flag is false, which includes an absent attribute or any text
                // other than the comparison string.
                if (blnIsDRMProtected == false)
                {
                    string errorText = StringTable.Get(1595470783) + fileNameOnly + StringTable.Get(1595432681);
                    AppendMessage(rule_3700018, errorText);
                }
                // Skipped entirely when the attribute is missing, so the encryption and XFA checks
                // below also run only when it is present.
                if (strPDFVersion != null)
                {
                    bool hasErrorToShow = false;
                    string warning = string.Empty;
                    // The expected value depends on the tagged flag: one string when tagged,
                    // another when not, and any mismatch is reported to rule_3800009 with both
                    // values in the text.
                    string strExpected = StringTable.Get(1595455681);
                    if (blnIsPdfTagged == false)
                    {
                        strExpected = StringTable.Get(1595455697);
                    }
                    if (!TextOption.TextEquals(strPDFVersion, strExpected))
                    {
                        string errorText = StringTable.Get(1595470616) + strPDFVersion + StringTable.Get(1595470606) + strExpected + StringTable.Get(1595432681);
                        AppendMessage(rule_3800009, errorText);
                    }

                    // Encryption and XFA findings are not reported separately; each adds a
                    // fragment to one combined warning that is sent once to rule_3700015.
                    if (!TextOption.TextEquals(strIsPdfEncrypted, StringTable.Get(1595470632)))
                    {
                        hasErrorToShow = true;
                        warning = warning + StringTable.Get(1595460826) + strIsPdfEncrypted + StringTable.Get(1595460855);
                    }
                    if (!TextOption.TextEquals(strHasPdfXFA, StringTable.Get(1595470632)))
                    {
                        hasErrorToShow = true;
                        warning = warning + StringTable.Get(1595460743) + strHasPdfXFA + StringTable.Get(1595460793);
                    }
                    if (hasErrorToShow == true)
                    {
                        // Removes any leading commas and then surrounding whitespace before the
                        // file-name suffix is added.
                        warning = warning.TrimStart(new char[] { ',' }).Trim();
                        warning = warning + StringTable.Get(1595460678) + fileNameOnly + StringTable.Get(1595432681);
                        AppendMessage(rule_3700015, warning);
                    }
                }
                // A header naming the file goes first, then one numbered entry per error element,
                // using the text stored in that element's attribute.
                if (listErrors.Count > 0)
                {
                    string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                    AppendMessage(rule_3700003, error);
                    for (int k = 0; k < listErrors.Count; k++)
                    {
                        error = XMLQuery.GetOriginalAttribute(listErrors[k], StringTable.Get(1595453704));
                        AppendNumberedMessage(rule_3700003, error);
                    }
                }
                if (listSelectableTextErrors.Count > 0)
                {
                    string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                    AppendMessage(rule_3700017, error);
                    for (int k = 0; k < listSelectableTextErrors.Count; k++)
                    {
                        // Selectable-text errors take their text from a different attribute key
                        // than the general errors above.
                        error = XMLQuery.GetOriginalAttribute(listSelectableTextErrors[k], StringTable.Get(1595446822));
                        AppendNumberedMessage(rule_3700017, error);
                    }
                }
                // Each form-field type has its own flag, declared inside the per-file loop, so
                // every type's header is written once per file and reset for the next file.
                // Entries with a type that matches none of the branches are ignored.
                if (listFormFields.Count > 0)
                {
                    bool bAlreadyInformed = false;
                    bool bBarcodeInformed = false;
                    bool bIntelligentMailBarcodeInformed = false;
                    bool bBarcode0Informed = false;
                    bool bJBIG2Informed = false;
                    bool bTransparencyInformed = false;
                    bool bFlateDecodeInformed = false;

                    for (int i1 = 0; i1 < listFormFields.Count; i1++)
                    {
                        XmlNode item1 = listFormFields[i1];

                        // Type picks the target rule, content becomes the numbered entry, and page
                        // index is used only by the first branch.
                        string strType = XMLQuery.GetAttribute(item1, StringTable.Get(1595455385));
                        string strContent = XMLQuery.GetAttribute(item1, StringTable.Get(1595455366));
                        string strPageIndex = XMLQuery.GetAttribute(item1, StringTable.Get(1595455372));

                        // This type is routed by page index into listFileErrorNodes instead of a
                        // fixed rule. An empty index is replaced by a default string before
                        // parsing. Non-numeric text makes int.Parse throw FormatException, and a
                        // value outside 0 to 2 throws ArgumentOutOfRangeException.
                        if (TextOption.TextEquals(strType, StringTable.Get(1595455418)))
                        {
                            if (TextOption.IsEmpty(strPageIndex))
                            {
                                strPageIndex = StringTable.Get(1595419227);
                            }
                            int pageIndex = int.Parse(strPageIndex);
                            // Checks the per-file slot shared with the warning loop, so the header
                            // for that rule appears once per file even if both loops report this
                            // type.
                            if (!bFileErrorOnce[pageIndex])
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(listFileErrorNodes[pageIndex], error);
                                bFileErrorOnce[pageIndex] = true;
                            }
                            AppendNumberedMessage(listFileErrorNodes[pageIndex], strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455313)))
                        {
                            // The pattern repeats for each remaining type: write the header once
                            // per file, set the flag, then append the numbered entry on every
                            // match.
                            if (!bJBIG2Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700022, error);
                                bJBIG2Informed = true;
                            }
                            AppendNumberedMessage(rule_3700022, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455399)))
                        {
                            if (!bTransparencyInformed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700020, error);
                                bTransparencyInformed = true;
                            }
                            AppendNumberedMessage(rule_3700020, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455345)))
                        {
                            if (!bAlreadyInformed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700024, error);
                                bAlreadyInformed = true;
                            }
                            AppendNumberedMessage(rule_3700024, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455262)))
                        {
                            if (!bBarcodeInformed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700028, error);
                                bBarcodeInformed = true;
                            }
                            AppendNumberedMessage(rule_3700028, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595460704)))
                        {
                            if (!bIntelligentMailBarcodeInformed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700026, error);
                                bIntelligentMailBarcodeInformed = true;
                            }
                            AppendNumberedMessage(rule_3700026, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455241)))
                        {
                            // Shares rule_3800007 with a branch in the warning loop, but each loop
                            // keeps its own flag, so one file can get a header for this rule from
                            // each loop.
                            if (!bBarcode0Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800007, error);
                                bBarcode0Informed = true;
                            }
                            AppendNumberedMessage(rule_3800007, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455269)))
                        {
                            // rule_3700029 is likewise also written by the warning loop, which
                            // uses a separate flag.
                            if (!bFlateDecodeInformed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700029, error);
                                bFlateDecodeInformed = true;
                            }
                            AppendNumberedMessage(rule_3700029, strContent);
                        }
                    } //for
                }
                // Mirrors the form-field loop with the same type tests but mostly different target
                // rules; its flags are also declared per file.
                if (listSelectableTextWarnings.Count > 0)
                {
                    bool bWarning475Informed = false;
                    bool bWarning631Informed = false;
                    bool bWarning468Informed = false;
                    bool bWarning055Informed = false;
                    bool bWarning083Informed = false;
                    bool bWarning084Informed = false;
                    bool bWarning001Informed = false;
                    for (int i1 = 0; i1 < listSelectableTextWarnings.Count; i1++)
                    {
                        XmlNode item1 = listSelectableTextWarnings[i1];

                        string strContent = XMLQuery.GetAttribute(item1, StringTable.Get(1595455366));
                        string strType = XMLQuery.GetAttribute(item1, StringTable.Get(1595455385));
                        string strPageIndex = XMLQuery.GetAttribute(item1, StringTable.Get(1595455372));

                        // Same page-index routing as in the form-field loop, including the shared
                        // bFileErrorOnce slots and the same parse and range limits.
                        if (TextOption.TextEquals(strType, StringTable.Get(1595455418)))
                        {
                            if (TextOption.IsEmpty(strPageIndex))
                            {
                                strPageIndex = StringTable.Get(1595419227);
                            }
                            int pageIndex = int.Parse(strPageIndex);
                            if (!bFileErrorOnce[pageIndex])
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(listFileErrorNodes[pageIndex], error);
                                bFileErrorOnce[pageIndex] = true;
                            }
                            AppendNumberedMessage(listFileErrorNodes[pageIndex], strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455313)))
                        {
                            // The flag names carry numbers as they stand; each only stops a
                            // repeated header for its rule within this file's warnings.
                            if (!bWarning475Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800001, error);
                                bWarning475Informed = true;
                            }
                            AppendNumberedMessage(rule_3800001, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455399)))
                        {
                            if (!bWarning631Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700037, error);
                                bWarning631Informed = true;
                            }
                            AppendNumberedMessage(rule_3700037, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455345)))
                        {
                            if (!bWarning468Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800002, error);
                                bWarning468Informed = true;
                            }
                            AppendNumberedMessage(rule_3800002, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455262)))
                        {
                            if (!bWarning055Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800006, error);
                                bWarning055Informed = true;
                            }
                            AppendNumberedMessage(rule_3800006, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455339)))
                        {
                            if (!bWarning083Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800004, error);
                                bWarning083Informed = true;
                            }
                            AppendNumberedMessage(rule_3800004, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455241)))
                        {
                            // Writes to the same rule_3800007 as the form-field loop but checks
                            // only its own flag.
                            if (!bWarning084Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3800007, error);
                                bWarning084Informed = true;
                            }
                            AppendNumberedMessage(rule_3800007, strContent);
                        }
                        else if (TextOption.TextEquals(strType, StringTable.Get(1595455269)))
                        {
                            if (!bWarning001Informed)
                            {
                                string error = StringTable.Get(1595460727) + fileNameOnly + StringTable.Get(1595432681);
                                AppendMessage(rule_3700029, error);
                                bWarning001Informed = true;
                            }
                            AppendNumberedMessage(rule_3700029, strContent);
                        }


                    } //for
                }
            }
        }
    }

    /// <summary>
    /// Returns -100 without doing anything else when the root's flag attribute reads as true. Since
    /// every other return is a child count of zero or more, callers can tell that sentinel apart.
    /// Otherwise it checks the sequence-level checksum file and then each existing leaf's recorded
    /// checksum, adding a message element for every mismatch.
    /// </summary>
    private int ValidateFilesAndChecksums(XmlNode parentNode)
    {
        string attribute = XMLQuery.GetAttribute(parentNode.OwnerDocument.DocumentElement, StringTable.Get(1595460632));
        bool bLogWarning = TextOption.GetBoolFromString(attribute);

        if (bLogWarning)
        {
            // The early return comes before the attribute write and the save, so a flagged
            // document is left unchanged.
            return -100;
        }
        ((XmlElement)parentNode).SetAttribute(StringTable.Get(1595419618), StringTable.Get(1595460622));
        GetMainFrame().SaveDocument();
        ConsoleInvoker consoleApp = new ConsoleInvoker(GetMainFrame());
        XmlDocument validationDoc_1 = consoleApp.ValidateMD5AsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().fileList);
        string sequenceMD5Path = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418686));
        // A missing checksum file adds one message and skips the sequence-level comparison; the
        // per-leaf loop below still runs.
        bool missingSequnceMD5 = !FileSystemOptions.VerifyFileExists(sequenceMD5Path);
        if (missingSequnceMD5)
        {
            string error = StringTable.Get(1595460668);
            AppendMessageElement(parentNode, error);
        }
        else
        {
            string md5InSeqPkg = FileSystemOptions.GetFileContents(sequenceMD5Path);
            string md5SeqFolder = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595419090));
            ChecksumOptions checksumOptions = new ChecksumOptions();
            // The recorded value is read from one file in the sequence folder and compared with
            // the MD5 computed over a second file in the same folder.
            string md5Actual = checksumOptions.GetMD5OfFile(md5SeqFolder);
            // The third argument makes the comparison ignore case, so "AB12" and "ab12" count as
            // equal and only a real difference in the hex text is reported.
            if (string.Compare(md5InSeqPkg, md5Actual, true) != 0)
            {
                string error = StringTable.Get(1595461060) + md5InSeqPkg + StringTable.Get(1595461016) + md5Actual + StringTable.Get(1595443591);
                AppendMessageElement(parentNode, error);
            }
        }

        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            ValLeafFileMetadata item = GetSubmissionFrame().Leaves[i];
            // Leaves whose document does not exist are skipped, so only present files are
            // compared.
            if (item.Doc.exists)
            {
                XmlNode fileNode = item.Leaf;
                // The expected checksum comes from the leaf's XML attribute and is compared,
                // ignoring case, with the checksum held on the metadata item; mismatches get a
                // message tied to that leaf.
                string md5InSeqPkg = XMLQuery.GetOriginalAttribute(fileNode, StringTable.Get(1595419074));
                if (string.Compare(md5InSeqPkg, item.Checksum, true) != 0)
                {
                    string error = StringTable.Get(1595461047) + md5InSeqPkg + StringTable.Get(1595461016) + item.Checksum + StringTable.Get(1595443591);
                    AppendLeafMetadataNode(parentNode, item, error);
                }
            }
        }
        // The count covers every child of parentNode, including the status-related messages added
        // above and any children already there.
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Hidden files and hidden folders are reported in that order, with different message prefixes
    /// for files and folders; paths are shown relative to the submission.
    /// </summary>
    private int AddHiddenItemMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFilesHidden.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFilesHidden[i];
            string relativePath = GetSubmissionFrame().GetRelativePath(file);
            string error = StringTable.Get(1595460946) + relativePath + StringTable.Get(1595443591);
            AppendMessageElement(parentNode, error);
        }
        for (int i = 0; i < GetSubmissionFrame().lstFSFoldersHidden.Count; i++)
        {
            string folder = GetSubmissionFrame().lstFSFoldersHidden[i];
            string relativePath = GetSubmissionFrame().GetRelativePath(folder);
            string error = StringTable.Get(1595460959) + relativePath + StringTable.Get(1595443591);
            AppendMessageElement(parentNode, error);
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Each empty folder gets the folder prefix and its relative path; an empty list adds nothing
    /// and returns the existing child count.
    /// </summary>
    private int AddEmptyFolderMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSEmptyFolder.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSEmptyFolder[i];
            string relativePath = GetSubmissionFrame().GetRelativePath(file);
            string error = StringTable.Get(1595460959) + relativePath + StringTable.Get(1595443591);
            AppendMessageElement(parentNode, error);
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Reports each path in the no-extension list with the file prefix.
    /// </summary>
    private int AddNoExtensionMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFileNoExtension.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFileNoExtension[i];
            string relativePath = GetSubmissionFrame().GetRelativePath(file);
            string error = StringTable.Get(1595460946) + relativePath + StringTable.Get(1595443591);
            AppendMessageElement(parentNode, error);
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Reports each folder from the over-length list with the folder prefix.
    /// </summary>
    private int AddLongFolderNameMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFolderNameLengthExceeds.Count; i++)
        {
            string folder = GetSubmissionFrame().lstFSFolderNameLengthExceeds[i];
            string relativePath = GetSubmissionFrame().GetRelativePath(folder);
            string error = StringTable.Get(1595460959) + relativePath + StringTable.Get(1595443591);
            AppendMessageElement(parentNode, error);
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// The size in MB, which can have a fraction, is compared with an integer limit looked up by
    /// extension. A 10.5 MB file with a limit of 10 is reported, while a file of exactly 10.0 MB is
    /// not, since the test is strictly greater.
    /// </summary>
    private int AddOversizedFileMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double fileSizeMB = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            int maxFileSizeMB = GetSettingsFrame().GetMaxFileSizeLimit(extension);
            if (fileSizeMB > maxFileSizeMB)
            {
                string relativePath = GetSubmissionFrame().GetRelativePath(file);
                string error = StringTable.Get(1595460946) + relativePath + StringTable.Get(1595443591);
                AppendMessageElement(parentNode, error);
            }
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Only files whose extension matches one of five fixed strings are opened by the helper; all
    /// other files are skipped without a size or password check.
    /// </summary>
    private int AddPasswordProtectedMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double fileSizeMB = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            bool isMSOffice = ( TextOption.TextEquals(extension, StringTable.Get(1595461335))
                   || TextOption.TextEquals(extension, StringTable.Get(1595461314))
                   || TextOption.TextEquals(extension, StringTable.Get(1595461320))
                   || TextOption.TextEquals(extension, StringTable.Get(1595461366))
                   || TextOption.TextEquals(extension, StringTable.Get(1595461373)) );

            if(isMSOffice)
            {
                // A new helper is created for each matching file, and only a true result from it
                // adds a message.
                MsOfficeHelper msOfficeHelper = new MsOfficeHelper();
                bool isPasswordProtected = msOfficeHelper.IsPasswordProtected(file);
                if(isPasswordProtected)
                {
                    string relativePath = GetSubmissionFrame().GetRelativePath(file);
                    string error = StringTable.Get(1595460946) + relativePath + StringTable.Get(1595443591);
                    AppendMessageElement(parentNode, error);
                }
            }
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Runs an XPath query on the submission's region document and adds one message when the query
    /// returns null or no nodes; otherwise it adds nothing.
    /// </summary>
    private int AddMissingRegionMessages(XmlNode parentNode)
    {
        XmlDocument submission = GetSubmissionFrame().Submission.docRegion;
        XmlNodeList nodesRegions = XMLQuery.XSelectNodes(submission, StringTable.Get(1595482559));

        if (nodesRegions == null || nodesRegions.Count <= 0)
        {
            string error = StringTable.Get(1595458337);
            AppendMessageElement(parentNode, error);
        }

        return parentNode.ChildNodes.Count;

    }

    /// <summary>
    /// Files with an empty extension are skipped here; every other extension is checked against the
    /// general allow-list from the settings frame.
    /// </summary>
    private int AddDisallowedExtensionMessages(XmlNode parentNode)
    {
        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            string extension = PathOptions.GetExtension(file);
            if (!TextOption.IsEmpty(extension))
            {
                bool isAllowedExtension = GetSettingsFrame().IsAllowedExtension(extension);
                if (!isAllowedExtension)
                {
                    string relativePath = GetSubmissionFrame().GetRelativePath(file);
                    string error = StringTable.Get(1595461355) + relativePath + StringTable.Get(1595443591);
                    AppendMessageElement(parentNode, error);
                }
            }
        }
        return parentNode.ChildNodes.Count;
    }

    /// <summary>
    /// Splits the files by whether their path lies under a fixed subfolder of the sequence folder.
    /// When includeAllSequences is true, only files inside it are checked, against the Module 1
    /// list. When it is false, only files outside it are checked, against the ICH list. Calling it
    /// once with each value covers every file with an extension once.
    /// </summary>
    private int AddSequenceFileExtensionErrors(XmlNode parentNode, bool includeAllSequences)
    {
        string sequencesFolder = PathOptions.Combine(GetMainFrame().sequenceInfo.sequenceFolder, StringTable.Get(1595462181));
        // Both the folder and each file path are lowercased, so the prefix test ignores case: a
        // folder "Seq\M1" matches a file "seq\m1\a.pdf".
        sequencesFolder = sequencesFolder.ToLower();

        for (int i = 0; i < GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string file = GetSubmissionFrame().lstFSFiles[i];
            string file_LowerCase = file.ToLower();
            bool isMod1SeqFile = file_LowerCase.StartsWith(sequencesFolder);

            if (includeAllSequences)
            {
                if (!isMod1SeqFile)
                    continue;
            }
            else
            {
                if (isMod1SeqFile)
                    continue;
            }

            // As in the general extension check, files without an extension are not reported by
            // this method.
            string extension = PathOptions.GetExtension(file);
            if (!TextOption.IsEmpty(extension))
            {
                bool isAllowedExtension = false;
                if (includeAllSequences)
                {
                    isAllowedExtension = GetSettingsFrame().IsAllowedExtensionForModule1(extension);
                }
                else
                {
                    isAllowedExtension = GetSettingsFrame().IsAllowedExtensionForICH(extension);
                }
                if (!isAllowedExtension)
                {
                    string relativePath = GetSubmissionFrame().GetRelativePath(file);
                    string error = StringTable.Get(1595461355) + relativePath + StringTable.Get(1595443591);
                    AppendMessageElement(parentNode, error);
                }
            }
        }
        return parentNode.ChildNodes.Count;
    }
}
