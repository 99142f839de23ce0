/*
 * Validates the envelope region document of the current submission and records each problem found
 * as a message on one of several error nodes, which are looked up by key from the node list passed
 * to RemoveDuplicates. The method first requires exactly one matching payload element with an
 * exact attribute value, and returns early otherwise. It then reads that element's child texts and
 * attributes into lists and checks them one after another, adding a message for each failure
 * instead of stopping. It also writes the envelope application number and type onto the submission
 * frame. Finally, it checks the application number against the main frame's sequence number, the
 * sub-class children against the submission type, and this document's version attribute against
 * neighbouring documents supplied by the context frame.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator6 : IXmlNodeHandler
{
    public void RemoveDuplicates(List<XmlNode> nodes)
    {
        // The lookup is built once so that every FindAndMarkNode call below resolves its key
        // against the same set of nodes passed in by the caller.
        Dictionary<string, XmlNode> nodes_lookup = BuildNodeDictionary(nodes);

        XmlDocument region_doc = GetSubmissionFrame().Submission.docRegion;

        // Each result is the target node that later AppendMessage calls write to. Most messages in
        // this method go to error_AppClassValue, and the others each have their own node.
        XmlNode error_AppNumberYearInvalid = FindAndMarkNode(nodes_lookup, StringTable.zd(1595441710));
        XmlNode error_AppNumberFormatInvalid = FindAndMarkNode(nodes_lookup, StringTable.zd(1595442078));
        XmlNode error_AppSubClassFormatInvalid = FindAndMarkNode(nodes_lookup, StringTable.zd(1595442098));
        XmlNode error_AppNumberSequenceNumberMismatch = FindAndMarkNode(nodes_lookup, StringTable.zd(1595442114));
        FindAndMarkNode(nodes_lookup, StringTable.zd(1595442086));
        XmlNode error_xmlMetadataVersionError = FindAndMarkNode(nodes_lookup, StringTable.zd(1595449038));
        XmlNode error_IsRegionAEnvelope = FindAndMarkNode(nodes_lookup, StringTable.zd(1595447654));
        XmlNode error_AppSubClassMissing = FindAndMarkNode(nodes_lookup, StringTable.zd(1595447578));
        XmlNode error_AppSubClassValue = FindAndMarkNode(nodes_lookup, StringTable.zd(1595447566));
        XmlNode error_CheckDocRegionVersion = FindAndMarkNode(nodes_lookup, StringTable.zd(1595449058));
        XmlNode error_AppClassValue = FindAndMarkNode(nodes_lookup, StringTable.zd(1595447586));

        XmlNode electronicFilingNode = XMLQuery.GetSingleChild(region_doc.DocumentElement, StringTable.zd(1595427632));
        List<XmlNode> payloadNodes = XMLQuery.GetMultipleChildren(electronicFilingNode, StringTable.zd(1595427332));
        // The structural checks here are the only ones that end the method early. Zero matching
        // children and more than one matching child each get their own message, and no later check
        // runs, because all of them read from the single payload element.
        if (payloadNodes.Count == 0)
        {
            string errMsg = StringTable.zd(1595484593);
            AppendMessage(error_IsRegionAEnvelope, errMsg);
            return;
        }
        else if (payloadNodes.Count > 1)
        {
            string errMsg = StringTable.zd(1595484485);
            AppendMessage(error_IsRegionAEnvelope, errMsg);
            return;
        }

        // The variable is reused from here on to mean the single payload element, not the outer
        // element it was first found under.
        electronicFilingNode = payloadNodes[0];
        string value = XMLQuery.GetAttribute(electronicFilingNode, StringTable.zd(1595413167));
        // This comparison is case-sensitive. The actual attribute value is embedded in the
        // message, so a value that differs only in case is reported with its real spelling.
        if (TextOption.TextEqualsWithCase(value, StringTable.zd(1595437778)) == false)
        {
            string errMsg = StringTable.zd(1595484425) + value + StringTable.zd(1595432681);
            AppendMessage(error_IsRegionAEnvelope, errMsg);
            return;
        }

        XmlNode singleChild_payloadNode = XMLQuery.GetSingleChild(electronicFilingNode, StringTable.zd(1595425997));
        List<XmlNode> appSubClassNodes = XMLQuery.GetMultipleChildren(electronicFilingNode, StringTable.zd(1595426017));

        List<string> docType_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595425872));
        List<string> docType_fileName = GetChildTexts(electronicFilingNode, StringTable.zd(1595425970));
        List<string> appSubClass_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595425955));
        List<string> appClass_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595425949));
        List<string> ResubmissionStatus_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595427514));
        List<string> ReceiptDateStamp_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595425857));
        List<string> SignatureDate_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595427462));
        List<string> appNum_list = GetChildTexts(electronicFilingNode, StringTable.zd(1595427622));
        // These single values are read as inner text or attribute value, while the lists above
        // gather the text of every matching child so that repeated children are checked too.
        string AppConfirmationNum = GetChildInnerText(electronicFilingNode, StringTable.zd(1595427530));
        string categoryCode = GetChildInnerText(electronicFilingNode, StringTable.zd(1595419173));
        string formatCode = GetChildInnerText(electronicFilingNode, StringTable.zd(1595427477));
        string Type = GetChildAttributeValue(electronicFilingNode, StringTable.zd(1595426015), StringTable.zd(1595413216));
        List<XmlNode> receivedNodes = XMLQuery.GetMultipleChildren(electronicFilingNode, StringTable.zd(1595425912));

        string submissionType = Type;
        string appNumber = null;
        string add_an_xxxxx;

        // This stores the first application number on the submission frame before any validation
        // of it takes place.
        GetSubmissionFrame().envelopeAppNumber = appNum_list[0];
        if (singleChild_payloadNode != null)
        {
            // appNumber stays null when the single child is absent. It is later compared with the
            // sequence number and tested for format, and both of those tests then report it.
            appNumber = singleChild_payloadNode.InnerText;
        }
        // Each received node is checked on its own, so a problem that repeats across several nodes
        // produces one message per node.
        for (int i = 0; i < receivedNodes.Count; ++i)
        {
            XmlNode element_node = receivedNodes[i];

            string actionType = XMLQuery.GetAttribute(element_node, StringTable.zd(1595417269));
            List<string> classCodeList = GetChildTexts(element_node, StringTable.zd(1595452146));
            List<string> resubmissionStatusList = GetChildAttributes(element_node, StringTable.zd(1595452138), StringTable.zd(1595452057));
            List<string> signatureDate = GetChildTexts(element_node, StringTable.zd(1595452138));

            if (TextOption.IsEmpty(actionType))
            {
                add_an_xxxxx = StringTable.zd(1595484926);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }

            if (AnyItemEmpty(resubmissionStatusList) == true)
            {
                add_an_xxxxx = StringTable.zd(1595484814);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
            else
            {
                // The status values are compared with != against three literals, which is an
                // exact, case-sensitive match. A status that passes the empty check but matches
                // none of the three gets one message per value.
                for (int j = 0; j < resubmissionStatusList.Count; j++)
                {
                    string status = resubmissionStatusList[j];
                    if (status != StringTable.zd(1595484739) &&
                        status != StringTable.zd(1595484744) &&
                        status != StringTable.zd(1595484785))
                    {
                        add_an_xxxxx = StringTable.zd(1595484798);
                        AppendMessage(error_AppClassValue, add_an_xxxxx);
                    }
                }
            }

            if (AnyItemEmpty(classCodeList) == true)
            {
                add_an_xxxxx = StringTable.zd(1595484680);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
            else
            {
                // A code is rejected if it equals a specific literal. Otherwise it must be an
                // integer with no decimal part and exactly 5 characters once trimmed. For example,
                // "12345" passes, while "1234" (length 4) and "12a45" (not an integer) each
                // produce a message that includes the code.
                for (int j = 0; j < classCodeList.Count; j++)
                {
                    string code = classCodeList[j];
                    if (TextOption.TextEqualsWithCase(code, StringTable.zd(1595485145)) || TextOption.TextEqualsWithCase(code, StringTable.zd(1595485145)))
                    {
                        add_an_xxxxx = StringTable.zd(1595485131) + code;
                        AppendMessage(error_AppClassValue, add_an_xxxxx);
                    }
                    else if (TextOption.IsIntWithoutDecimal(code) == false || code.Trim().Length != 5)
                    {
                        add_an_xxxxx = StringTable.zd(1595485061) + code + StringTable.zd(1595432681);
                        AppendMessage(error_AppClassValue, add_an_xxxxx);
                    }
                }
            }

            if (AnyItemEmpty(signatureDate) == true)
            {
                add_an_xxxxx = StringTable.zd(1595485006);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
        }
        // Each application number is checked in order: an empty value, then a specific literal,
        // then the format. The format needs a trimmed length of 3 to 6, no forbidden leading
        // prefix, and an integer with no decimal. For example, "12" fails on length and "1234567"
        // fails on length, while "4567" passes if it lacks the prefix.
        for (int i = 0; i < appNum_list.Count; ++i)
        {
            string appNum = appNum_list[i];

            if (TextOption.IsEmpty(appNum))
            {
                add_an_xxxxx = StringTable.zd(1595484952);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
            else if (TextOption.TextEqualsWithCase(appNum, StringTable.zd(1595485145)))
            {
                add_an_xxxxx = StringTable.zd(1595484991) + appNum;
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
            else if (appNum.Trim().Length < 3 || appNum.Trim().Length > 6 || appNum.StartsWith(StringTable.zd(1595442380)) == true || TextOption.IsIntWithoutDecimal(appNum) == false)
            {
                add_an_xxxxx = StringTable.zd(1595483390) + appNum + StringTable.zd(1595432681);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
        }
        if (AnyItemEmpty(SignatureDate_list) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483220);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        if (TextOption.IsEmpty(AppConfirmationNum) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483233);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        if (TextOption.IsEmpty(categoryCode) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483195);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        else if (TextOption.TextEqualsWithCase(Type, StringTable.zd(1595483584)) || TextOption.TextEqualsWithCase(Type, StringTable.zd(1595468462)))
        {
            if (TextOption.TextEqualsWithCase(categoryCode, StringTable.zd(1595483598)) == false)
            {
                add_an_xxxxx = StringTable.zd(1595483636) + categoryCode;
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
        }
        if (AnyItemEmpty(docType_list) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483557);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        if (AnyItemEmpty(docType_fileName) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483507);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        if (AnyItemEmpty(appSubClass_list) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483417);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        else if (TextOption.TextEquals(appSubClass_list[0], StringTable.zd(1595485145)) && TextOption.TextEqualsWithCase(appSubClass_list[0], StringTable.zd(1595485145)) == false)
        {
            add_an_xxxxx = StringTable.zd(1595483431);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        else if (TextOption.TextEquals(appSubClass_list[0], StringTable.zd(1595483598)) && TextOption.TextEqualsWithCase(appSubClass_list[0], StringTable.zd(1595483598)) == false)
        {
            add_an_xxxxx = StringTable.zd(1595483431);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        if (AnyItemEmpty(appClass_list) == true)
        {
            add_an_xxxxx = StringTable.zd(1595483900);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        else if (TextOption.TextEquals(appClass_list[0], StringTable.zd(1595485145)) && TextOption.TextEqualsWithCase(appClass_list[0], StringTable.zd(1595485145)) == false)
        {
            add_an_xxxxx = StringTable.zd(1595483786);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        else if (TextOption.TextEquals(appClass_list[0], StringTable.zd(1595483598)) && TextOption.TextEqualsWithCase(appClass_list[0], StringTable.zd(1595483598)) == false)
        {
            add_an_xxxxx = StringTable.zd(1595483786);
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        // Resubmission status children are optional, so they are only validated when at least one
        // exists. Each present value then gets the same near-match test as the class values.
        if (ResubmissionStatus_list.Count > 0)
        {
            if (AnyItemEmpty(ResubmissionStatus_list) == true)
            {
                add_an_xxxxx = StringTable.zd(1595483715);
                AppendMessage(error_AppClassValue, add_an_xxxxx);
            }
            else
            {
                for (int i = 0; i < ResubmissionStatus_list.Count; ++i)
                {
                    if (TextOption.TextEquals(ResubmissionStatus_list[i], StringTable.zd(1595485145)) && TextOption.TextEqualsWithCase(ResubmissionStatus_list[i], StringTable.zd(1595485145)) == false)
                    {
                        add_an_xxxxx = StringTable.zd(1595483766);
                        AppendMessage(error_AppClassValue, add_an_xxxxx);
                    }
                }
            }
        }
        // The format code must equal one literal exactly. A missing element gives a null or empty
        // value, which also differs from the literal and is reported together with that value.
        if (formatCode != StringTable.zd(1595483679))
        {
            add_an_xxxxx = StringTable.zd(1595483660) + formatCode;
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }
        // Only the first receipt date stamp is checked, and it must exactly equal one of two
        // literals.
        if (ReceiptDateStamp_list[0] != StringTable.zd(1595484101) && ReceiptDateStamp_list[0] != StringTable.zd(1595484147))
        {
            add_an_xxxxx = StringTable.zd(1595484152) + ReceiptDateStamp_list[0];
            AppendMessage(error_AppClassValue, add_an_xxxxx);
        }

        // This flag picks which sub-class rules apply below. submissionType is a copy of Type, so
        // both frame fields receive the same value.
        bool isNonProvisionalEnvelope = TextOption.TextEquals(submissionType, StringTable.zd(1595484086)) || TextOption.TextEquals(submissionType, StringTable.zd(1595484078));
        GetSubmissionFrame().envelopeApplicationType = Type;
        GetSubmissionFrame().envelopeSubmissionType = submissionType;

        string appNN = GetMainFrame().sequenceInfo.sequenceNum;
        // This is an ordinal string comparison. A null appNumber therefore differs from any
        // non-null sequence number, and it appears as an empty gap in the concatenated message.
        if (appNN != appNumber)
        {
            add_an_xxxxx = "The Submission Sequence number " + appNN + " and the Application Number " + appNumber + StringTable.zd(1595443591);

            AppendMessage(error_AppNumberSequenceNumberMismatch, add_an_xxxxx);
        }
        // Well-formed means exactly 4 characters, all numeric digits. For example, "0042" passes,
        // while "42", "12345" and null fail.
        bool isAppNumberWellFormed = appNumber != null && appNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(appNumber);

        if (!isAppNumberWellFormed)
        {
            string errMsg = StringTable.zd(1595467284) + appNumber + StringTable.zd(1595467314);
            AppendMessage(error_AppNumberFormatInvalid, errMsg);
        }

        // The year lookup only runs on a well-formed number. A malformed number gets only the
        // format message above, not a year message as well.
        if (isAppNumberWellFormed)
        {
            string seriesYear = null;
            // A true result from the context frame is treated as an error, and the year it returns
            // through the out parameter is quoted in the message.
            if (GetContextFrame().FindSequenceByLeafTitle(appNumber, out seriesYear))
            {
                string errMsg = StringTable.zd(1595483996) + seriesYear + StringTable.zd(1595443591);
                AppendMessage(error_AppNumberYearInvalid, errMsg);
            }
        }

        if (appSubClassNodes.Count > 0)
        {
            for (int f = 0; f < appSubClassNodes.Count; f++)
            {
                XmlNode child = appSubClassNodes[f];

                string appSubClass = child.InnerText;

                bool isAppSubClassWellFormed = appSubClass != null && appSubClass.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(appSubClass);
                bool isPCT = TextOption.TextEqualsWithCase(appSubClass, StringTable.zd(1595453242));

                // When the flag is false, each sub-class must be 4 digits. When it is true, each
                // sub-class must equal one literal with exact case. The two rules never apply to
                // the same envelope.
                if (!isNonProvisionalEnvelope)
                {
                    if (!isAppSubClassWellFormed)
                    {
                        string errMsg = StringTable.zd(1595467731) + appSubClass + StringTable.zd(1595467314);
                        AppendMessage(error_AppSubClassFormatInvalid, errMsg);
                    }
                }
                else
                {
                    if (!isPCT)
                    {
                        string errMsg = StringTable.zd(1595483952) + submissionType + StringTable.zd(1595443591);
                        AppendMessage(error_AppSubClassValue, errMsg);
                    }
                }
            }
        }
        else
        {
            // The two conditions here are complementary, so an envelope with no sub-class children
            // always gets exactly one message, and which one depends on the flag.
            if (!isNonProvisionalEnvelope)
            {
                string errMsg = StringTable.zd(1595483952) + submissionType + StringTable.zd(1595443591);
                AppendMessage(error_AppSubClassValue, errMsg);
            }
            if (isNonProvisionalEnvelope)
            {
                string errMsg = StringTable.zd(1595482357) + submissionType + StringTable.zd(1595482262);
                AppendMessage(error_AppSubClassMissing, errMsg);
            }
        }

        string path;
        // The version attribute of the nearest lower document must not be greater than this
        // document's. Otherwise the message quotes both folder names and both versions.
        XmlDocument targetRegion = GetContextFrame().GetLatestLowerDocument(true, out path);
        if (targetRegion != null)
        {
            string verA = XMLQuery.GetAttribute(targetRegion.DocumentElement, StringTable.zd(1595437837));
            string verB = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));

            if (IsGreaterVersion(verA, verB))
            {
                string errMsg = "Submission Sequence folder " + GetSubmissionFrame().Submission.SequenceFolderName + StringTable.zd(1595482285) + verB + StringTable.zd(1595482181) + path + StringTable.zd(1595482285) + verA + StringTable.zd(1595443591);
                AppendMessage(error_xmlMetadataVersionError, errMsg);
            }
        }

        string path2;
        // The check against the first higher document runs the opposite way: this document's
        // version must not be greater than that one's. Together with the check above, this keeps
        // the current version within the range set by its neighbours, and each neighbour that is
        // missing simply skips its check.
        XmlDocument targetRegion2 = GetContextFrame().GetFirstHigherDocument(true, out path2);
        if (targetRegion2 != null)
        {
            string verA = XMLQuery.GetAttribute(targetRegion2.DocumentElement, StringTable.zd(1595437837));
            string verB = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));

            if (IsGreaterVersion(verB, verA))
            {
                string errMsg = "Submission Sequence folder " + GetSubmissionFrame().Submission.SequenceFolderName + StringTable.zd(1595482285) + verB + StringTable.zd(1595482214) + path2 + StringTable.zd(1595482285) + verA + StringTable.zd(1595443591);
                AppendMessage(error_CheckDocRegionVersion, errMsg);
            }
        }
    }
}
