/*
 * Runs a console-based PDF check over the submission's files and turns the XML report it returns
 * into messages attached to model nodes. ApplyDefaults first indexes the caller's item nodes by
 * key and looks up each target node it may report to. It then walks every per-file node of the
 * report and reads its attributes and child lists. A chain of remark and rejection tests picks a
 * single outcome per file, and only files that pass all of them go through the detailed version,
 * form, structure, reason and element-type checks. Two counters run across all files and are
 * reported once at the end, after the loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Val;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
    /// <summary>
    /// Takes the model's item nodes, runs the external PDF validation, and writes its findings onto
    /// the matching items. The method keeps no state between calls: both counters and all the
    /// "Listed" flags are locals.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> itemNodes)
    {
        // The index is built once so that each of the lookups below reads the dictionary instead
        // of scanning itemNodes again.
        Dictionary<string, XmlNode> modelNodesDictionary = IndexNodesByKey(itemNodes);

        // Each lookup resolves the target item that one kind of finding is reported to. The result
        // is passed straight to AppendMessageIfPresent or AppendCountedError and is never checked
        // here, so what happens when a key has no node is up to those helpers.
        XmlNode rejectedNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469915));
        XmlNode structureErrorNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469903));
        XmlNode remarkNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469923));
        XmlNode statusRemarkNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469847));
        XmlNode optionRemarkNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461778));
        XmlNode returnValueNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469835));
        XmlNode pdfVersionNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595469887));
        XmlNode formAttributeNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470291));
        XmlNode reasonNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470279));
        XmlNode matchStatusNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470331));
        XmlNode countNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470511));
        XmlNode thresholdNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470403));
        XmlNode statusFirstNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461766));
        XmlNode statusSecondNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461818));
        XmlNode reservedNode1 = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461806));
        XmlNode reservedNode2 = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461698));
        XmlNode primaryTypeANode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470319));
        XmlNode primaryTypeCNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470211));
        XmlNode primaryTypeBNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470263));
        XmlNode primaryTypeDNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470251));
        XmlNode primaryTypeFNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470175));
        XmlNode primaryTypeENode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470195));
        XmlNode primaryTypeGNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470183));
        XmlNode primaryTypeHNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470107));
        XmlNode primaryTypeINode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470455));
        XmlNode secondaryTypeANode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470095));
        XmlNode secondaryTypeCNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470115));
        XmlNode secondaryTypeBNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470551));
        XmlNode secondaryTypeDNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470539));
        XmlNode secondaryTypeFNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470591));
        XmlNode secondaryTypeENode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470483));
        XmlNode secondaryTypeGNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470471));
        XmlNode secondaryTypeHNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470523));
        XmlNode secondaryTypeINode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595470367));
        XmlNode primaryRowCNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461750));
        XmlNode primaryRowBNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461738));
        XmlNode primaryRowANode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461662));
        XmlNode secondaryRowCNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461682));
        XmlNode secondaryRowBNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595461670));
        XmlNode secondaryRowANode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595462106));
        XmlNode primaryNameMatchNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595462094));
        XmlNode secondaryNameMatchNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595462114));
        XmlNode minimumCountNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595462038));
        XmlNode preferredCountNode = FindNodeByKey(modelNodesDictionary, StringTable.zd(1595462026));

        // Both counters add up values from every file in the report and are only printed after the
        // loop, as the summaries at the end of the method.
        int failureValidCounter = 0;
        int failureFormCounter = 0;

        // The invoker is built from Frame() and returns a whole XmlDocument; everything below
        // reads only that document and the nodes found above.
        ConsoleInvoker consoleFileInvoker = new ConsoleInvoker(Frame());
        // The submission's leaves and its PDF list are passed together, so the report covers
        // whatever files that frame holds at the time of the call.
        XmlDocument documentPDFXmlIn = consoleFileInvoker.ValidatePDFsAsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().pdfList);

        string pdfRootPath = XMLQuery.GetOriginalAttribute(documentPDFXmlIn.DocumentElement, StringTable.zd(1595409939));
        // The root's children are grouped by that same path attribute, and each grouped node is
        // handled as one checked file in the loop.
        List<XmlNode> pdfAccountNodeList = GroupChildNodesByAttribute(documentPDFXmlIn.DocumentElement, StringTable.zd(1595409939));
        foreach (XmlNode pdfNode in pdfAccountNodeList)
        {
            // The container and its items share a single key, so structureNodeList holds the items
            // found under the container child of this file node.
            XmlNode structureNode = XMLQuery.GetSingleChild(pdfNode, StringTable.zd(1595453704));
            List<XmlNode> structureNodeList = XMLQuery.GetMultipleChildren(structureNode, StringTable.zd(1595453704));
            // The base child's attribute is compared to a fixed value. A match is reported as a
            // return-value error, but only in the final else branch.
            XmlNode pdfBaseNode = XMLQuery.GetSingleChild(pdfNode, StringTable.zd(1595457402));
            string pdfBaseValue = XMLQuery.GetOriginalAttribute(pdfBaseNode, StringTable.zd(1595419618));
            bool returnValueMatches = TextOption.TextEquals(pdfBaseValue, StringTable.zd(1595411784));
            string returnPdfVersion = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457389));
            string returnPdfFormDesign = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457380));
            string returnPdfFormFactor = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457306));
            string returnPdfFormSecondFactor = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457283));
            // The risk flag and returnPdfFormStatus are read from the same attribute. The flag is
            // that value compared to a constant, and the string is used as it is in the score
            // check.
            bool returnPdfFormRisk = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595456354)), StringTable.zd(1595420327));
            bool returnPdfFormMatch = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595455366)), StringTable.zd(1595420327));
            string returnPdfFormStatus = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595456354));
            string returnPdfFormScore = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457288));
            string returnPdfFormCount = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457329));
            string returnPdfMinNumber = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457506));
            string returnPdfPrefNumber = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595457517));
            // The secondary, reason and primary child lists are each read from their own container
            // child. The lists drive the per-item error loops further down.
            XmlNode secondaryParentNode = XMLQuery.GetSingleChild(pdfNode, StringTable.zd(1595453588));
            List<XmlNode> secondaryNodeList = XMLQuery.GetMultipleChildren(secondaryParentNode, StringTable.zd(1595453673));
            XmlNode reasonParentNode = XMLQuery.GetSingleChild(pdfNode, StringTable.zd(1595453815));
            List<XmlNode> reasonNodeList = XMLQuery.GetMultipleChildren(reasonParentNode, StringTable.zd(1595453724));
            XmlNode primaryParentNode = XMLQuery.GetSingleChild(pdfNode, StringTable.zd(1595456370));
            List<XmlNode> primaryNodeList = XMLQuery.GetMultipleChildren(primaryParentNode, StringTable.zd(1595456354));
            // The file's full path comes from the same attribute key that the nodes were grouped
            // by.
            string pdfFile = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595409939));
            // The relative path assumes the full path starts with the root path plus one separator
            // character. For a root "/in" of length 3 and a file "/in/a.pdf", Substring(4) gives
            // "a.pdf". A shorter path, or a null one, makes this line throw and ends the whole
            // method.
            string currentPDFPath = pdfFile.Substring(pdfRootPath.Length + 1);
            // The rule message feeds all seven remark flags and is also placed at the start of the
            // remark messages themselves.
            string returnPdfRuleMessage = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595422738));
            // Each flag is a lowercase substring test on the rule message. A null message sets
            // every flag to false. One message can set several flags at once, and the else-if
            // chain below then decides which one wins.
            bool remarkStatusFirst = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595462078)));
            bool remarkStatusSecond = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595462053)));
            bool remarkRejects = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595461969)));
            bool remarkExempts = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595435639)));
            bool remarkFlagged = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595461953)));
            bool remarkStatus = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595462004)));
            bool remarkOption = (returnPdfRuleMessage != null && returnPdfRuleMessage.ToLower().Contains(StringTable.zd(1595461995)));
            // Only the presence of the reject attribute matters, not its value.
            string returnPdfRejectAttribute = XMLQuery.GetOriginalAttribute(pdfNode, StringTable.zd(1595429218));

            // TryParse leaves minPPNo at 0 when the attribute is missing or not a number, so such
            // a file neither changes the counter nor produces a message.
            int minPPNo = 0;
            // For example, "2" adds 2 to failureValidCounter and produces a message naming the
            // file and 2. A negative value is still added to the counter but gives no message,
            // because of the > 0 test.
            if (int.TryParse(returnPdfMinNumber, out minPPNo))
                failureValidCounter += minPPNo;
            if (minPPNo > 0)
            {
                string message = StringTable.zd(1595461915) + currentPDFPath + StringTable.zd(1595461897) + minPPNo.ToString();
                AppendMessageIfPresent(minimumCountNode, message, MessageSeverity.Information, null);
            }
            // Same pattern as the minimum count, applied to the preferred count and
            // failureFormCounter. These counts are taken before the rejection chain, so rejected
            // and remarked files are counted too.
            int minPDFNo = 0;
            if (int.TryParse(returnPdfPrefNumber, out minPDFNo))
                failureFormCounter += minPDFNo;
            if (minPDFNo > 0)
            {
                string message = StringTable.zd(1595461915) + currentPDFPath + StringTable.zd(1595461927) + minPDFNo.ToString();
                AppendMessageIfPresent(preferredCountNode, message, MessageSeverity.Information, null);
            }

            // A file counts as rejected when it has the reject attribute and its message does not
            // contain the exempt marker, or when its message contains the reject marker. The
            // reject marker therefore rejects the file even when the exempt marker is also
            // present.
            bool rejected = (returnPdfRejectAttribute != null && !remarkExempts) || remarkRejects;

            // Only the first matching branch of this chain runs. A rejected or remarked file gets
            // a single message for that reason and skips every detailed check in the final else.
            if (rejected)
            {
                string message = StringTable.zd(1595470375) + currentPDFPath + StringTable.zd(1595432681);
                AppendMessageIfPresent(rejectedNode, message, MessageSeverity.Error, currentPDFPath);
            }
            else if (remarkRejects)
            {
                string message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                AppendMessageIfPresent(remarkNode, message, MessageSeverity.Error, currentPDFPath);
            }
            else if (remarkFlagged)
            {
                string message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                AppendMessageIfPresent(remarkNode, message, MessageSeverity.Error, currentPDFPath);
            }
            else if (remarkStatus)
            {
                // Status remarks report to the general status node first. The two sub-flags can
                // add the same text to one or both of the more specific nodes, so one file can
                // produce up to three entries.
                string message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                AppendMessageIfPresent(statusRemarkNode, message, MessageSeverity.Error, currentPDFPath);
                if (remarkStatusFirst)
                {
                    message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(statusFirstNode, message, MessageSeverity.Error, currentPDFPath);
                }
                if (remarkStatusSecond)
                {
                    message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(statusSecondNode, message, MessageSeverity.Error, currentPDFPath);
                }
            }
            else if (remarkOption)
            {
                // Checked only when none of the earlier remark flags matched.
                string message = returnPdfRuleMessage + StringTable.zd(1595470826) + currentPDFPath + StringTable.zd(1595432681);
                AppendMessageIfPresent(optionRemarkNode, message, MessageSeverity.Error, currentPDFPath);
            }
            else
            {
                // Everything in this branch runs only for files with no rejection and no remark.
                // Each check below is independent, so one file can collect several errors.
                if (returnValueMatches)
                {
                    string message = StringTable.zd(1595470799) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(returnValueNode, message, MessageSeverity.Error, currentPDFPath);
                }
                // A missing version attribute skips the version check completely instead of being
                // treated as disallowed. Whether a present version is allowed is decided by the
                // settings frame.
                if (returnPdfVersion != null)
                {
                    if (!GetSettingsFrame().IsAllowedPDFVersion(returnPdfVersion))
                    {
                        string message = StringTable.zd(1595470746) + returnPdfVersion + StringTable.zd(1595470734) + currentPDFPath + StringTable.zd(1595432681);
                        AppendMessageIfPresent(pdfVersionNode, message, MessageSeverity.Error, currentPDFPath);
                    }
                }
                // The match flag is true only when the attribute equals the expected constant, so
                // any other value produces the match-status error.
                if (!returnPdfFormMatch)
                {
                    string message = StringTable.zd(1595470783) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(matchStatusNode, message, MessageSeverity.Error, currentPDFPath);
                }
                // Scores are only looked at when present. int.Parse throws on a non-numeric score,
                // which ends the whole method.
                if (!TextOption.IsEmpty(returnPdfFormScore))
                {
                    // The limit is strictly greater than 10. A score of "12" goes on to the status
                    // test, while "10" produces nothing.
                    if (int.Parse(returnPdfFormScore) > 10)
                    {
                        // Even a score above 10 is reported only when the status attribute equals
                        // this specific value. The message ends with the score text as it was
                        // read.
                        if (TextOption.TextEquals(returnPdfFormStatus, StringTable.zd(1595411804)))
                        {
                            string message = StringTable.zd(1595470761) + currentPDFPath + StringTable.zd(1595462338) + returnPdfFormScore;
                            AppendMessageIfPresent(thresholdNode, message, MessageSeverity.Error, currentPDFPath);
                        }
                    }
                }
                // Any positive count is an error. For example, "3" produces a message ending in 3,
                // and "0" produces none. As with the score, a non-numeric count throws from
                // int.Parse.
                if (!TextOption.IsEmpty(returnPdfFormCount))
                {
                    int formCount = int.Parse(returnPdfFormCount);
                    if (formCount > 0)
                    {
                        string message = StringTable.zd(1595470783) + currentPDFPath + StringTable.zd(1595470712) + formCount.ToString();
                        AppendMessageIfPresent(countNode, message, MessageSeverity.Error, currentPDFPath);
                    }
                }
                // The form settings checks run only when the design attribute exists. Their
                // failures are gathered into a single message instead of one message per setting.
                if (returnPdfFormDesign != null)
                {
                    bool formSettingsFail = false;
                    string formMessage = string.Empty;
                    // The expected design depends on the risk flag. It keeps the first value when
                    // the flag is set and switches to the second when it is not.
                    string expectedDesign = StringTable.zd(1595455681);
                    if (!returnPdfFormRisk)
                        expectedDesign = StringTable.zd(1595455697);
                    if (!TextOption.TextEquals(returnPdfFormDesign, expectedDesign))
                    {
                        formSettingsFail = true;
                        formMessage = StringTable.zd(1595470616) + returnPdfFormDesign + StringTable.zd(1595470606) + expectedDesign + StringTable.zd(1595432681);
                    }
                    // Both factor attributes are compared to the same expected constant. Each
                    // mismatch adds its own fragment after any earlier text.
                    if (!TextOption.TextEquals(returnPdfFormFactor, StringTable.zd(1595470632)))
                    {
                        formSettingsFail = true;
                        formMessage = formMessage + StringTable.zd(1595460826) + returnPdfFormFactor + StringTable.zd(1595460855);
                    }
                    if (!TextOption.TextEquals(returnPdfFormSecondFactor, StringTable.zd(1595470632)))
                    {
                        formSettingsFail = true;
                        formMessage = formMessage + StringTable.zd(1595460743) + returnPdfFormSecondFactor + StringTable.zd(1595460793);
                    }
                    // formMessage stays empty and nothing is appended unless at least one of the
                    // three checks set formSettingsFail.
                    if (formSettingsFail)
                    {
                        // TrimStart removes leading commas and Trim then removes whitespace at
                        // both ends. A message that starts with ", x" becomes "x", so a factor
                        // fragment that opens the message does not begin with a separator.
                        formMessage = formMessage.TrimStart(',').Trim();
                        // The file path is added only after trimming, so the suffix is never
                        // touched by the trim.
                        formMessage = formMessage + StringTable.zd(1595460678) + currentPDFPath + StringTable.zd(1595432681);
                        AppendMessageIfPresent(formAttributeNode, formMessage, MessageSeverity.Error, currentPDFPath);
                    }
                }
                // One header message per file is followed by one counted entry per structure item,
                // all on the same target node.
                if (structureNodeList.Count > 0)
                {
                    string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(structureErrorNode, message, MessageSeverity.Error, currentPDFPath);
                    foreach (XmlNode childNode in structureNodeList)
                    {
                        // Each item's text is read from an attribute that has the same key as the
                        // item element itself.
                        AppendCountedError(structureErrorNode, XMLQuery.GetOriginalAttribute(childNode, StringTable.zd(1595453704)));
                    }
                }
                // Reason items follow the same header-then-items pattern, using their own
                // container, item key and target node.
                if (reasonNodeList.Count > 0)
                {
                    string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                    AppendMessageIfPresent(reasonNode, message, MessageSeverity.Error, currentPDFPath);
                    foreach (XmlNode childNode in reasonNodeList)
                    {
                        AppendCountedError(reasonNode, XMLQuery.GetOriginalAttribute(childNode, StringTable.zd(1595453724)));
                    }
                }
                // Each primary element is sorted by its file-type attribute into at most one of
                // nine type targets. It can also land in row and name-match targets that apply
                // only to the first type value.
                if (primaryNodeList.Count > 0)
                {
                    // The flags are declared inside the per-file loop, so each file gets its own
                    // header on every target it reaches, and a target's header is written at most
                    // once per file.
                    bool primaryTypeAListed = false;
                    bool primaryTypeCListed = false;
                    bool primaryTypeDListed = false;
                    bool primaryTypeBListed = false;
                    bool primaryTypeEListed = false;
                    bool primaryTypeFListed = false;
                    bool primaryTypeGListed = false;
                    bool primaryTypeHListed = false;
                    bool primaryTypeIListed = false;
                    bool primaryRowAListed = false;
                    bool primaryRowBListed = false;
                    bool primaryRowCListed = false;
                    bool primaryNameMatchListed = false;
                    // Elements are handled in document order, so each target's header is written
                    // just before that target's first counted entry.
                    foreach (XmlNode elementNode in primaryNodeList)
                    {
                        // The file, name and row attributes are read with GetAttribute, not
                        // GetOriginalAttribute as used for the file-level attributes above.
                        string fileValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455385));
                        string nameValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455366));
                        string rowValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455372));
                        // The type tests form an else-if chain, so an element whose file value
                        // matches none of the nine constants adds nothing to a type target. It is
                        // still tested by the separate row and name checks that follow.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)))
                        {
                            // The header goes out only on the first matching element. Later
                            // elements of the same type for this file add entries only.
                            if (!primaryTypeAListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeANode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeAListed = true;
                            }
                            // The element's name value is what gets recorded for it under the type
                            // target.
                            AppendCountedError(primaryTypeANode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455313)))
                        {
                            if (!primaryTypeBListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeBNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeBListed = true;
                            }
                            AppendCountedError(primaryTypeBNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455399)))
                        {
                            if (!primaryTypeCListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeCNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeCListed = true;
                            }
                            AppendCountedError(primaryTypeCNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455345)))
                        {
                            if (!primaryTypeDListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeDNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeDListed = true;
                            }
                            AppendCountedError(primaryTypeDNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455262)))
                        {
                            if (!primaryTypeEListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeENode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeEListed = true;
                            }
                            AppendCountedError(primaryTypeENode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455339)))
                        {
                            if (!primaryTypeFListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeFNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeFListed = true;
                            }
                            AppendCountedError(primaryTypeFNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455241)))
                        {
                            if (!primaryTypeGListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeGNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeGListed = true;
                            }
                            AppendCountedError(primaryTypeGNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455269)))
                        {
                            if (!primaryTypeHListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeHNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeHListed = true;
                            }
                            AppendCountedError(primaryTypeHNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595453660)))
                        {
                            if (!primaryTypeIListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryTypeINode, message, MessageSeverity.Error, currentPDFPath);
                                primaryTypeIListed = true;
                            }
                            AppendCountedError(primaryTypeINode, nameValue);
                        }
                        // These row and name checks are separate if statements placed after the
                        // type chain. An element of the first type can therefore be recorded under
                        // its type, under a row target and under the name-match target as well.
                        // Row values are compared with ==, which is ordinal and case-sensitive,
                        // unlike the file value tests that use TextOption.TextEquals.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595432202))
                        {
                            if (!primaryRowAListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryRowANode, message, MessageSeverity.Error, currentPDFPath);
                                primaryRowAListed = true;
                            }
                            AppendCountedError(primaryRowANode, nameValue);
                        }
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595419531))
                        {
                            if (!primaryRowBListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryRowBNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryRowBListed = true;
                            }
                            AppendCountedError(primaryRowBNode, nameValue);
                        }
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595419227))
                        {
                            if (!primaryRowCListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryRowCNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryRowCListed = true;
                            }
                            AppendCountedError(primaryRowCNode, nameValue);
                        }
                        // The name-match check looks for a fixed substring in the element's name,
                        // and only for elements of the first type.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && nameValue.Contains(StringTable.zd(1595454004)))
                        {
                            if (!primaryNameMatchListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(primaryNameMatchNode, message, MessageSeverity.Error, currentPDFPath);
                                primaryNameMatchListed = true;
                            }
                            AppendCountedError(primaryNameMatchNode, nameValue);
                        }
                    }
                }
                // Secondary elements are checked exactly like primary ones, with the same
                // attribute keys and constants, but each result goes to the secondary target nodes
                // and uses a separate set of per-file flags.
                if (secondaryNodeList.Count > 0)
                {
                    bool secondaryTypeAListed = false;
                    bool secondaryTypeCListed = false;
                    bool secondaryTypeDListed = false;
                    bool secondaryTypeBListed = false;
                    bool secondaryTypeEListed = false;
                    bool secondaryTypeFListed = false;
                    bool secondaryTypeGListed = false;
                    bool secondaryTypeHListed = false;
                    bool secondaryTypeIListed = false;
                    bool secondaryRowAListed = false;
                    bool secondaryRowBListed = false;
                    bool secondaryRowCListed = false;
                    bool secondaryNameMatchListed = false;
                    // Each secondary element is handled in the same way as a primary element: at
                    // most one type target, plus the row and name-match checks for the first type.
                    foreach (XmlNode elementNode in secondaryNodeList)
                    {
                        // The name is read here before the file value. Neither read depends on the
                        // other, so the order has no effect.
                        string nameValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455366));
                        string fileValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455385));
                        string rowValue = XMLQuery.GetAttribute(elementNode, StringTable.zd(1595455372));
                        // The type constants and their order match the primary chain, so a given
                        // file value always maps to the same letter on both sides.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)))
                        {
                            if (!secondaryTypeAListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeANode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeAListed = true;
                            }
                            AppendCountedError(secondaryTypeANode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455313)))
                        {
                            if (!secondaryTypeBListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeBNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeBListed = true;
                            }
                            AppendCountedError(secondaryTypeBNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455399)))
                        {
                            if (!secondaryTypeCListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeCNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeCListed = true;
                            }
                            AppendCountedError(secondaryTypeCNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455345)))
                        {
                            if (!secondaryTypeDListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeDNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeDListed = true;
                            }
                            AppendCountedError(secondaryTypeDNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455262)))
                        {
                            if (!secondaryTypeEListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeENode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeEListed = true;
                            }
                            AppendCountedError(secondaryTypeENode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455339)))
                        {
                            if (!secondaryTypeFListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeFNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeFListed = true;
                            }
                            AppendCountedError(secondaryTypeFNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455241)))
                        {
                            if (!secondaryTypeGListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeGNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeGListed = true;
                            }
                            AppendCountedError(secondaryTypeGNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595455269)))
                        {
                            if (!secondaryTypeHListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeHNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeHListed = true;
                            }
                            AppendCountedError(secondaryTypeHNode, nameValue);
                        }
                        else if (TextOption.TextEquals(fileValue, StringTable.zd(1595453660)))
                        {
                            if (!secondaryTypeIListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryTypeINode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryTypeIListed = true;
                            }
                            AppendCountedError(secondaryTypeINode, nameValue);
                        }
                        // Row checks for secondary elements, using the same three row constants as
                        // the primary checks.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595432202))
                        {
                            if (!secondaryRowAListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryRowANode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryRowAListed = true;
                            }
                            AppendCountedError(secondaryRowANode, nameValue);
                        }
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595419531))
                        {
                            if (!secondaryRowBListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryRowBNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryRowBListed = true;
                            }
                            AppendCountedError(secondaryRowBNode, nameValue);
                        }
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && rowValue == StringTable.zd(1595419227))
                        {
                            if (!secondaryRowCListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryRowCNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryRowCListed = true;
                            }
                            AppendCountedError(secondaryRowCNode, nameValue);
                        }
                        // The name-match check for secondary elements uses the same substring as
                        // the primary check.
                        if (TextOption.TextEquals(fileValue, StringTable.zd(1595455418)) && nameValue.Contains(StringTable.zd(1595454004)))
                        {
                            if (!secondaryNameMatchListed)
                            {
                                string message = StringTable.zd(1595460727) + currentPDFPath + StringTable.zd(1595432681);
                                AppendMessageIfPresent(secondaryNameMatchNode, message, MessageSeverity.Error, currentPDFPath);
                                secondaryNameMatchListed = true;
                            }
                            AppendCountedError(secondaryNameMatchNode, nameValue);
                        }
                    }
                }
            }
        }

        // The summaries are written once, after every file has been handled, and appear even when
        // the total is 0. For example, two files with minimum counts of 2 and 3 give a total of 5
        // here.
        string minimumSummary = StringTable.zd(1595462388) + failureValidCounter.ToString();
        AppendMessageIfPresent(minimumCountNode, minimumSummary, MessageSeverity.Information, null);
        // The preferred total is reported the same way, on its own node, with Information
        // severity.
        string preferredSummary = StringTable.zd(1595462282) + failureFormCounter.ToString();
        AppendMessageIfPresent(preferredCountNode, preferredSummary, MessageSeverity.Information, null);
    }
}
