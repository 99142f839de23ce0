/*
 * Checks the envelope section of the submission document held by the submission frame against a
 * series of rules, appending an error for each failure through AppendRuleNode. ValidateSubmission
 * first indexes the supplied rule nodes, then reads the envelope's submission number, applicant
 * identifications, application type, entity code, sequence number and referenced file names. These
 * values are compared with the application folder name, the sequence information in the submission
 * context, and documents fetched through GetLinkResolver, such as the latest lower document and
 * each referenced file's document. Some envelope values are written back into the submission frame
 * before any check runs. No check returns early, so one submission can collect many errors.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
    /// <summary>
    /// Runs the envelope checks in a fixed sequence and reports every failure with error severity.
    /// It returns nothing; its results exist only as appended rule nodes and as the frame fields it
    /// sets.
    /// </summary>
    public void ValidateSubmission(List<XmlNode> xmlnodes)
    {
        // This lookup is the only source of rule nodes. Every AppendRuleNode call below passes one
        // of the nodes fetched from it, so each reported failure is tied to a specific rule.
        Dictionary<string, XmlNode> dictionary =
            BuildNodeLookup(xmlnodes);

        // All envelope reads below come from this document, the submission currently held by the
        // frame.
        XmlDocument doc = GetSubmissionFrame().Submission.docRegion;

        // Each rule node is fetched up front whether or not its check fails. A check that fails
        // later passes its node to AppendRuleNode.
        XmlNode xmlnodeDateFormatMissing = FindNodeByKey(dictionary, StringTable.zd(1595441894));
        XmlNode xmlnodeDateFormatInvalid = FindNodeByKey(dictionary, StringTable.zd(1595441670));
        XmlNode xmlnodeDateEmpty = FindNodeByKey(dictionary, StringTable.zd(1595441722));
        XmlNode xmlnodeDateInvalid = FindNodeByKey(dictionary, StringTable.zd(1595441682));
        XmlNode xmlnodeSubmissionNoEmpty = FindNodeByKey(dictionary, StringTable.zd(1595441818));
        XmlNode xmlnodeApplicantIdMissing = FindNodeByKey(dictionary, StringTable.zd(1595441806));
        XmlNode xmlnodeApplicantIdEmpty = FindNodeByKey(dictionary, StringTable.zd(1595441826));
        XmlNode xmlnodeApplicantTypeEmpty = FindNodeByKey(dictionary, StringTable.zd(1595441750));
        XmlNode xmlnodeApplicationTypeUnknown = FindNodeByKey(dictionary, StringTable.zd(1595441738));
        XmlNode xmlnodeFolderNumberMisMatch = FindNodeByKey(dictionary, StringTable.zd(1595441790));
        XmlNode xmlnodeSequenceAlreadyUsed = FindNodeByKey(dictionary, StringTable.zd(1595441710));
        XmlNode xmlnodeRegistrantNumberInvalid = FindNodeByKey(dictionary, StringTable.zd(1595442154));
        XmlNode xmlnodeSequenceNumberInvalid = FindNodeByKey(dictionary, StringTable.zd(1595442078));
        XmlNode xmlnodeFileNameInvalid = FindNodeByKey(dictionary, StringTable.zd(1595442098));
        XmlNode xmlnodeSequenceNumberMisMatch = FindNodeByKey(dictionary, StringTable.zd(1595442114));
        XmlNode xmlnodeMultipleFileNames = FindNodeByKey(dictionary, StringTable.zd(1595442086));
        XmlNode xmlnodeFileReferencesSelf = FindNodeByKey(dictionary, StringTable.zd(1595448682));
        XmlNode xmlnodeSubmissionNumberMisMatch = FindNodeByKey(dictionary, StringTable.zd(1595448694));
        XmlNode xmlnodeReferencedTypeInvalid = FindNodeByKey(dictionary, StringTable.zd(1595448606));
        XmlNode xmlnodeFileNamesNotAllowed = FindNodeByKey(dictionary, StringTable.zd(1595448626));
        XmlNode xmlnodeFileNamesRequired = FindNodeByKey(dictionary, StringTable.zd(1595448614));
        XmlNode xmlnodeReferencedFolderMissing = FindNodeByKey(dictionary, StringTable.zd(1595449050));
        XmlNode xmlnodeVersionOutdated = FindNodeByKey(dictionary, StringTable.zd(1595449038));

        // Walks down from the document element to the envelope, then to its sections, then to the
        // leaf nodes. Each GetSingleChild call takes the previous result as its parent.
        XmlNode xmlnodeEnvelop = XMLQuery.GetSingleChild(doc.DocumentElement, StringTable.zd(1595433251));
        XmlNode xmlnodeEnvelopeSSNSection = XMLQuery.GetSingleChild(xmlnodeEnvelop, StringTable.zd(1595445188));
        XmlNode xmlnodeEnvelopeSubmissionNo = XMLQuery.GetSingleChild(xmlnodeEnvelopeSSNSection, StringTable.zd(1595450433));
        XmlNode xmlnodeEnvelopeIdentifierDataSection = XMLQuery.GetSingleChild(xmlnodeEnvelop, StringTable.zd(1595444782));
        XmlNode xmlnodeSubmissionNumber = XMLQuery.GetSingleChild(xmlnodeEnvelopeIdentifierDataSection, StringTable.zd(1595427622));

        // Collects every applicant identification under the identifier section. The loop further
        // down checks each entry, and an empty list raises three errors at once.
        List<XmlNode> xmlnodePanelApplicantIdentifications = XMLQuery.GetMultipleChildren(xmlnodeEnvelopeIdentifierDataSection, StringTable.zd(1595410688));

        XmlNode xmlnodeApplicationType = XMLQuery.GetSingleChild(xmlnodeEnvelop, StringTable.zd(1595443523));
        XmlNode xmlnodeEntityCode = XMLQuery.GetSingleChild(xmlnodeApplicationType, StringTable.zd(1595427118));

        // The entity code node holds both the sequence number that the context's sequence must
        // match and the list of referenced file names.
        XmlNode xmlnodeSupplyFileName = XMLQuery.GetSingleChild(xmlnodeEntityCode, StringTable.zd(1595437704));
        List<XmlNode> xmlnodePanel_FileNames = XMLQuery.GetMultipleChildren(xmlnodeEntityCode, StringTable.zd(1595427219));

        // The date node is found by an XPath query on the whole document rather than through the
        // envelope chain. Its format attribute and text are checked only for the extended version.
        XmlNode xmlnodeSubmissionDate = doc.SelectSingleNode(StringTable.zd(1595428761));
        string submissionDateFormat = XMLQuery.GetOriginalAttribute(xmlnodeSubmissionDate, StringTable.zd(1595475821));

        // Text values default to null when their node is absent. A null registrant or sequence
        // number fails the length test below and is reported as invalid.
        string submissionDate = null;
        if (xmlnodeSubmissionDate != null)
        {
            submissionDate = xmlnodeSubmissionDate.InnerText;
        }

        string registrantSequenceNum = null;
        if (xmlnodeSubmissionNumber != null)
        {
            registrantSequenceNum = xmlnodeSubmissionNumber.InnerText;
        }

        // The version prefix turns on the date checks and the folder prefix stripping. All other
        // checks run for every version.
        bool isExtendedVersion = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595452192));
        Dictionary<string, string> applicationTypeIdentities = LoadAppSubTypeLookup();
        string supplySequenceNum = null;

        // These frame fields are set before any check, so they hold the envelope values even when
        // errors are reported below.
        GetSubmissionFrame().envelopeAppNumber = registrantSequenceNum;
        GetSubmissionFrame().envelopSubDate = submissionDate;

        if (xmlnodeSupplyFileName != null)
        {
            supplySequenceNum = xmlnodeSupplyFileName.InnerText;
        }

        string envelopeApplicationType =
            XMLQuery.GetAttribute(xmlnodeApplicationType, StringTable.zd(1595437625));

        string envelopeSubmissionType =
            XMLQuery.GetAttribute(xmlnodeEntityCode, StringTable.zd(1595428246));

        // Two submission types require at least one referenced file name. The same two values are
        // compared later against the acknowledgement type read from each referenced document.
        bool isFileNameRequired =
            TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595475742))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595475725));

        // For these six submission types the envelope must list no file names. The flag is applied
        // after the file-name loop.
        bool isFileTypeAndNumberNeedToVerify =
            TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595475773))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595474136))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595474124))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595474154))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595474048))
            || TextOption.TextEquals(envelopeSubmissionType, StringTable.zd(1595474006));

        GetSubmissionFrame().envelopeApplicationType = envelopeApplicationType;
        GetSubmissionFrame().envelopeSubmissionType = envelopeSubmissionType;

        string applicationTypeName;
        applicationTypeIdentities.TryGetValue(envelopeApplicationType, out applicationTypeName);

        // The frame keeps the raw application type only when the lookup knows it. For an unknown
        // type the field ends up null, overwriting the value set a few lines above.
        GetSubmissionFrame().envelopeApplicationType = applicationTypeName != null ? envelopeApplicationType : applicationTypeName;

        string message;
        // An unknown application type is reported, but all later checks still run.
        if (applicationTypeName == null)
        {
            message =
                StringTable.zd(1595473986) +
                envelopeApplicationType +
                StringTable.zd(1595474040);

            AppendRuleNode(xmlnodeApplicationTypeUnknown, message, MessageSeverity.Error, null);
        }

        if (isExtendedVersion)
        {
            // The four date checks are independent. A missing format attribute raises both the
            // missing-format and the invalid-format errors, because null is then compared as an
            // empty string against the expected format, with case.
            bool isDateFormatNull =
                submissionDateFormat == null;
            if (isDateFormatNull)
            {
                message =
                    StringTable.zd(1595473948) +
                    (xmlnodeSubmissionDate != null ? xmlnodeSubmissionDate.OuterXml : string.Empty) +
                    StringTable.zd(1595443591);

                AppendRuleNode(xmlnodeDateFormatMissing, message, MessageSeverity.Error, null);
            }

            bool isDateFormatInvalid =
                !TextOption.TextEqualsWithCase(submissionDateFormat ?? string.Empty, StringTable.zd(1595450613));
            if (isDateFormatInvalid)
            {
                message =
                    StringTable.zd(1595473977) +
                    (xmlnodeSubmissionDate != null ? xmlnodeSubmissionDate.OuterXml : string.Empty) +
                    StringTable.zd(1595443591);

                AppendRuleNode(xmlnodeDateFormatInvalid, message, MessageSeverity.Error, null);
            }

            // The empty check covers both an absent node and a node with blank text. The validity
            // check after it runs regardless of this result.
            bool isNullOrEmptyDate =
                submissionDate == null || TextOption.IsEmpty(submissionDate);
            if (isNullOrEmptyDate)
            {
                message =
                    StringTable.zd(1595474394) +
                    (xmlnodeSubmissionDate != null ? xmlnodeSubmissionDate.OuterXml : string.Empty) +
                    StringTable.zd(1595443591);

                AppendRuleNode(xmlnodeDateEmpty, message, MessageSeverity.Error, null);
            }

            bool isInvalidDate =
                !IsValidDateString(submissionDate);
            if (isInvalidDate)
            {
                message =
                    StringTable.zd(1595474419) +
                    (xmlnodeSubmissionDate != null ? xmlnodeSubmissionDate.OuterXml : string.Empty) +
                    StringTable.zd(1595443591);

                AppendRuleNode(xmlnodeDateInvalid, message, MessageSeverity.Error, null);
            }
        }

        string envelopeSubmissionNo = null;
        if (xmlnodeEnvelopeSubmissionNo != null)
        {
            envelopeSubmissionNo = xmlnodeEnvelopeSubmissionNo.InnerText;
        }

        // An empty submission number raises both the empty error and the mismatch error, since
        // there is nothing to compare with the earlier document.
        if (TextOption.IsEmpty(envelopeSubmissionNo))
        {
            message = StringTable.zd(1595474333);
            AppendRuleNode(xmlnodeSubmissionNoEmpty, message, MessageSeverity.Error, null);

            message = StringTable.zd(1595474367);
            AppendRuleNode(xmlnodeSubmissionNumberMisMatch, message, MessageSeverity.Error, null);
        }
        else
        {
            string sequencefolder;
            // Otherwise the number is compared, with case, against the value in the latest lower
            // document, and sequencefolder names that document's folder for the message. With no
            // earlier document the comparison is skipped. A missing node in that document compares
            // as an empty string, which cannot match the non-empty envelope value.
            XmlDocument ssnno = GetLinkResolver().GetLatestLowerDocument(true, out sequencefolder);
            if (ssnno != null)
            {
                XmlNode irssubmissionno = ssnno.SelectSingleNode(StringTable.zd(1595428038));
                string valuessubmissionno = string.Empty;
                if (irssubmissionno != null)
                {
                    valuessubmissionno = irssubmissionno.InnerText;
                }

                if (!TextOption.TextEqualsWithCase(envelopeSubmissionNo, valuessubmissionno))
                {
                    message =
                        StringTable.zd(1595474284) +
                        envelopeSubmissionNo +
                        StringTable.zd(1595474650) +
                        sequencefolder +
                        StringTable.zd(1595474659) +
                        valuessubmissionno;

                    AppendRuleNode(xmlnodeSubmissionNumberMisMatch, message, MessageSeverity.Error, null);
                }
            }
        }

        // When there is no applicant identification at all, the missing error, the empty-id error
        // and the empty-type error are all reported.
        if (xmlnodePanelApplicantIdentifications.Count <= 0)
        {
            message =
                StringTable.zd(1595474665);
            AppendRuleNode(xmlnodeApplicantIdMissing, message, MessageSeverity.Error, null);

            message =
                StringTable.zd(1595474594);
            AppendRuleNode(xmlnodeApplicantIdEmpty, message, MessageSeverity.Error, null);

            message =
                StringTable.zd(1595474434);
            AppendRuleNode(xmlnodeApplicantTypeEmpty, message, MessageSeverity.Error, null);
        }
        else
        {
            // Each entry is checked separately for an empty type attribute and for empty text. One
            // entry can raise both errors, and several entries can raise the same error more than
            // once.
            for (int count = 0; count < xmlnodePanelApplicantIdentifications.Count; count++)
            {
                XmlNode xmlnodePanelApplicantIdentification =
                    xmlnodePanelApplicantIdentifications[count];

                string applicationTypeValue =
                    XMLQuery.GetAttribute(xmlnodePanelApplicantIdentification, StringTable.zd(1595413216));

                string applicantIdValue =
                    xmlnodePanelApplicantIdentification.InnerText;

                bool isEmptyApplicationType =
                    TextOption.IsEmpty(applicationTypeValue);
                if (isEmptyApplicationType)
                {
                    message =
                        StringTable.zd(1595474914);
                    AppendRuleNode(xmlnodeApplicantTypeEmpty, message, MessageSeverity.Error, null);
                }

                bool isEmptyApplicantId =
                    TextOption.IsEmpty(applicantIdValue);
                if (isEmptyApplicantId)
                {
                    message =
                        StringTable.zd(1595474824);
                    AppendRuleNode(xmlnodeApplicantIdEmpty, message, MessageSeverity.Error, null);
                }
            }
        }

        // The folder comparison uses only the last path entry of the application folder.
        // lowestPath keeps the unstripped name for the message.
        string lowestPath = PathOptions.GetLowestPathEntry(GetSubmissionContext().sequenceInfo.applicationFolder);

        string applicationFolder =
            lowestPath;

        if (isExtendedVersion)
        {
            // For the extended version, each comma-separated prefix that the folder name starts
            // with is removed. Prefixes are tried in order, so once one is stripped the next is
            // tested against the shortened name. For example, with prefixes P and Q, PQ123456
            // becomes 123456. Replace removes every occurrence of the prefix, not only the leading
            // one.
            string[] prefixes =
                StringTable.zd(1595474774).Split(new char[] { ',' });
            foreach (string prefix in prefixes)
            {
                bool containsPrefix =
                    applicationFolder.StartsWith(prefix);
                if (containsPrefix)
                {
                    applicationFolder = applicationFolder.Replace(prefix, string.Empty);
                }
            }
        }

        // This is an ordinal string inequality. A missing envelope number never matches a folder
        // name, and leading zeros count: 012345 differs from 12345.
        bool numberMisMatch =
            applicationFolder != registrantSequenceNum;
        if (numberMisMatch)
        {
            message =
                StringTable.zd(1595466820) +
                lowestPath +
                StringTable.zd(1595474765) +
                registrantSequenceNum +
                StringTable.zd(1595443591);

            AppendRuleNode(xmlnodeFolderNumberMisMatch, message, MessageSeverity.Error, null);
        }

        // The registrant number must be exactly six characters, all accepted by the digit check.
        // For example, 012345 passes, while 12345 and 12345A fail.
        bool isRegistrantNumberWellFormed =
            registrantSequenceNum != null &&
            registrantSequenceNum.Length == 6 &&
            TextOption.IsAllCharactersAreNumericDigits(registrantSequenceNum);

        bool isRegistrantSequenceNumberInvalid = !isRegistrantNumberWellFormed;
        if (isRegistrantSequenceNumberInvalid)
        {
            message =
                StringTable.zd(1595463477) +
                registrantSequenceNum +
                StringTable.zd(1595474717);

            AppendRuleNode(xmlnodeRegistrantNumberInvalid, message, MessageSeverity.Error, null);
        }

        // The sequence number from the submission context must equal the envelope's number
        // exactly. Both being null counts as a match.
        string schemaSequenceNumber =
            GetSubmissionContext().sequenceInfo.sequenceNum;

        bool isSequenceNumMisMatch =
            schemaSequenceNumber != supplySequenceNum;
        if (isSequenceNumMisMatch)
        {
            message =
                StringTable.zd(1595467434) +
                schemaSequenceNumber +
                StringTable.zd(1595467333) +
                supplySequenceNum +
                StringTable.zd(1595443591);

            AppendRuleNode(xmlnodeSequenceNumberMisMatch, message, MessageSeverity.Error, null);
        }

        // A sequence number is well-formed only when it has exactly four digit characters, for
        // example 0003. This flag also gates the lookup below.
        bool isSequenceNumberWellFormed =
            supplySequenceNum != null &&
            supplySequenceNum.Length == 4 &&
            TextOption.IsAllCharactersAreNumericDigits(supplySequenceNum);
        bool isSequenceNumberInvalid = !isSequenceNumberWellFormed;
        if (isSequenceNumberInvalid)
        {
            message =
                StringTable.zd(1595467284) +
                supplySequenceNum +
                StringTable.zd(1595467314);

            AppendRuleNode(xmlnodeSequenceNumberInvalid, message, MessageSeverity.Error, null);
        }

        // Only a well-formed sequence number is searched for among existing sequences. When
        // FindSequenceByLeafTitle returns true, ssn names the sequence that already uses that
        // number, and it goes into the message.
        if (isSequenceNumberWellFormed)
        {
            string ssn = null;
            bool verify =
                GetLinkResolver().FindSequenceByLeafTitle(supplySequenceNum, out ssn);
            if (verify)
            {
                message =
                    StringTable.zd(1595483996) +
                    ssn +
                    StringTable.zd(1595443591);

                AppendRuleNode(xmlnodeSequenceAlreadyUsed, message, MessageSeverity.Error, null);
            }
        }

        // More than one file name is reported once here, and each name is still checked on its own
        // in the loop.
        if (xmlnodePanel_FileNames.Count > 1)
        {
            message =
                StringTable.zd(1595474722);
            AppendRuleNode(xmlnodeMultipleFileNames, message, MessageSeverity.Error, null);
        }

        for (int count = 0; count < xmlnodePanel_FileNames.Count; count++)
        {
            XmlNode xmlnodePanel_FileName = xmlnodePanel_FileNames[count];
            string fileNameValue = xmlnodePanel_FileName.InnerText;

            // File names follow the same four-digit rule as sequence numbers. A malformed name is
            // reported and skips the folder and document checks.
            bool isFileNameWellFormed =
                fileNameValue != null &&
                fileNameValue.Length == 4 &&
                TextOption.IsAllCharactersAreNumericDigits(fileNameValue);

            bool isFileNameInvalid = !isFileNameWellFormed;
            if (isFileNameInvalid)
            {
                message =
                    StringTable.zd(1595467731) +
                    fileNameValue +
                    StringTable.zd(1595467314);
                AppendRuleNode(xmlnodeFileNameInvalid, message, MessageSeverity.Error, null);
            }

            bool isFileTypeValidAndNumberValid =
                isFileNameWellFormed;
            if (isFileTypeValidAndNumberValid)
            {
                // The referenced folder is expected directly under the application folder. If it
                // is missing, that is reported, but the document load that follows still runs.
                string applicationFolderFileName = PathOptions.Combine(GetSubmissionContext().sequenceInfo.applicationFolder, fileNameValue);

                bool pathNotExists =
                    !FileSystemOptions.VerifyFolderExists(applicationFolderFileName);
                if (pathNotExists)
                {
                    message =
                        StringTable.zd(1595481332) +
                        fileNameValue +
                        StringTable.zd(1595443591);
                    AppendRuleNode(xmlnodeReferencedFolderMissing, message, MessageSeverity.Error, null);
                }

                // The referenced document is loaded by name. When none is returned, the
                // self-reference and type checks for this name are skipped without a message.
                XmlDocument irssubmissionno = GetLinkResolver().LoadDocument(fileNameValue, true);
                if (irssubmissionno != null)
                {
                    XmlNodeList submissionnoNodeList = irssubmissionno.SelectNodes(StringTable.zd(1595428826));

                    // If any submission number listed in the referenced document equals the
                    // current sequence number, the file refers back to this submission. The break
                    // reports this at most once per referenced file.
                    for (int k = 0; k < submissionnoNodeList.Count; k++)
                    {
                        XmlNode reportSubmissionNoNode = submissionnoNodeList[k];
                        string submissionnoValue = reportSubmissionNoNode.InnerText;

                        bool isSameSubmission =
                            TextOption.TextEquals(submissionnoValue, GetSubmissionContext().sequenceInfo.sequenceNum);
                        if (isSameSubmission)
                        {
                            message =
                                StringTable.zd(1595481254) +
                                fileNameValue +
                                StringTable.zd(1595443591);
                            AppendRuleNode(xmlnodeFileReferencesSelf, message, MessageSeverity.Error, null);
                            break;
                        }
                    }

                    XmlNode irsAcknowledgementType = irssubmissionno.SelectSingleNode(StringTable.zd(1595428722));
                    string irsAcknowledgementTypeAttribute = XMLQuery.GetAttribute(irsAcknowledgementType, StringTable.zd(1595428246));

                    // A referenced document whose acknowledgement type matches one of the two
                    // types that require file names is reported. The message shows both the
                    // envelope type and the referenced type.
                    bool irsAcknowledgementTypeErrorExist =
                        TextOption.TextEquals(irsAcknowledgementTypeAttribute, StringTable.zd(1595475742))
                        || TextOption.TextEquals(irsAcknowledgementTypeAttribute, StringTable.zd(1595475725));

                    if (irsAcknowledgementTypeErrorExist)
                    {
                        string messages =
                            StringTable.zd(1595481187) +
                            envelopeSubmissionType +
                            StringTable.zd(1595481562) +
                            fileNameValue +
                            StringTable.zd(1595481591) +
                            irsAcknowledgementTypeAttribute +
                            StringTable.zd(1595443591);

                        AppendRuleNode(xmlnodeReferencedTypeInvalid, messages, MessageSeverity.Error, null);
                    }
                }
            }
        }

        // This check and the next use only the count, after the loop. They still fire even when
        // the individual names were already reported.
        if (isFileTypeAndNumberNeedToVerify && xmlnodePanel_FileNames.Count > 0)
        {
            string messages =
                StringTable.zd(1595482357) +
                envelopeSubmissionType +
                StringTable.zd(1595476396);
            AppendRuleNode(xmlnodeFileNamesNotAllowed, messages, MessageSeverity.Error, null);
        }

        // For a type that requires file names but lists none, the loop above did nothing, so this
        // is the only error raised about file names.
        if (isFileNameRequired && xmlnodePanel_FileNames.Count <= 0)
        {
            string messages =
                StringTable.zd(1595482357) +
                envelopeSubmissionType +
                StringTable.zd(1595482262);
            AppendRuleNode(xmlnodeFileNamesRequired, messages, MessageSeverity.Error, null);
        }

        string previousSequenceFolder;
        // The latest lower document is fetched again here. If the version check fails, its folder
        // name is reported next to the current sequence folder.
        XmlDocument validSchemaDocument =
            GetLinkResolver().GetLatestLowerDocument(true, out previousSequenceFolder);

        if (validSchemaDocument != null)
        {
            string lineOfbusinessDecription =
                XMLQuery.GetAttribute(validSchemaDocument.DocumentElement, StringTable.zd(1595437837));

            string lineOfbusinessDecriptionXMLnode =
                XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));

            // The earlier document's attribute is passed first and the current one second. The
            // error is raised when IsGreaterVersion returns true, and no version check happens
            // when there is no earlier document.
            bool isNotSameVersion =
                IsGreaterVersion(lineOfbusinessDecription, lineOfbusinessDecriptionXMLnode);
            if (isNotSameVersion)
            {
                string messages =
                    StringTable.zd(1595482292) +
                    GetSubmissionFrame().Submission.SequenceFolderName +
                    StringTable.zd(1595482285) +
                    lineOfbusinessDecriptionXMLnode +
                    StringTable.zd(1595482181) +
                    previousSequenceFolder +
                    StringTable.zd(1595482285) +
                    lineOfbusinessDecription +
                    StringTable.zd(1595443591);
                AppendRuleNode(xmlnodeVersionOutdated, messages, MessageSeverity.Error, null);
            }
        }
    }
}
