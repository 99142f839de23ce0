/*
 * Two checks run over the submission's regional XML document, and each reports problems by
 * attaching messages to target nodes. It finds those targets by key in the node list it is given.
 * ValidateDtd groups the attachment entries under each envelope child by the child's local name,
 * then checks how many match each form type, whether each file exists and has PDF form fields,
 * whether file names are known and match their type, and whether the form types present fit what
 * the envelope's application type allows. RemoveDuplicates reads the header in one of two layouts,
 * chosen by the registry version. It checks the folder entries, folder name, application number
 * and sequence number against the sequence info. It also writes the application number into the
 * shared submission frame and resets the frame's other envelope fields to empty. ValidateDtd reads
 * the application and submission type from that frame.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Util;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
    public void ValidateDtd(List<XmlNode> fl)
    {
        // Message targets are looked up by key from the supplied node list; a key not present
        // yields whatever FindNodeByKey returns for a miss, and AppendMessage is called with it
        // regardless.
        Dictionary<string, XmlNode> nodesByKey = IndexNodesByKey(fl);
        XmlNode nAttachmentError = FindNodeByKey(nodesByKey, StringTable.zd(1595441490));
        XmlNode nUnknownFile = FindNodeByKey(nodesByKey, StringTable.zd(1595441478));
        XmlNode nMultipleNumbers = FindNodeByKey(nodesByKey, StringTable.zd(1595441462));
        XmlNode nMissingAttachment = FindNodeByKey(nodesByKey, StringTable.zd(1595441450));
        XmlNode nMismatchedFile = FindNodeByKey(nodesByKey, StringTable.zd(1595441886));
        XmlNode nFormNotAllowed = FindNodeByKey(nodesByKey, StringTable.zd(1595441906));

        XmlNode submissionRegion = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(StringTable.zd(1595468237));

        List<string> appTypeList = new List<string>();
        // appsCntMap holds every matching attachment child per type, while appsCntMapOF keeps only
        // those whose attribute value contains the type; both maps share the same keys, listed in
        // appTypeList in document order.
        Dictionary<string, List<XmlNode>> appsCntMap = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> appsCntMapOF = new Dictionary<string, List<XmlNode>>();
        if (submissionRegion != null)
        {
            for (int i = 0; i < submissionRegion.ChildNodes.Count; i++)
            {
                XmlNode envelopeApp = submissionRegion.ChildNodes[i];
                if (envelopeApp.NodeType == XmlNodeType.Element)
                {
                    string appType = envelopeApp.Name;
                    // Keeps the text after the last separator, so a prefixed name yields its local
                    // part; with no separator LastIndexOf gives -1, and adding 1 makes the
                    // substring start at 0, keeping the whole name.
                    appType = appType.Substring(appType.LastIndexOf(StringTable.zd(1595422785)) + 1);
                    List<XmlNode> appsCnt = new List<XmlNode>();
                    List<XmlNode> appsCntOF = new List<XmlNode>();
                    for (int j = 0; j < envelopeApp.ChildNodes.Count; j++)
                    {
                        XmlNode subApp = envelopeApp.ChildNodes[j];
                        if (subApp.NodeType == XmlNodeType.Element && TextOption.TextEquals(subApp.Name, StringTable.zd(1595418675)))
                        {
                            appsCnt.Add(subApp);
                            string val = XMLQuery.GetAttribute(subApp, StringTable.zd(1595419048));
                            // Only the attribute value is lowercased before the containment test,
                            // so the type name itself must already match the lowercased value's
                            // text.
                            bool existderivativeAppType = val.ToLower().Contains(appType);
                            if (existderivativeAppType)
                            {
                                appsCntOF.Add(subApp);
                            }
                        }
                    }
                    // Types are registered only when they have at least one matching child;
                    // Dictionary.Add throws if the same local name appears for two envelope
                    // children.
                    if (appsCnt.Count > 0)
                    {
                        appsCntMap.Add(appType, appsCnt);
                        appsCntMapOF.Add(appType, appsCntOF);
                        appTypeList.Add(appType);
                    }
                }
            }
        }

        List<string> requiredFileNames = GetRequiredFileNames();

        // Only one matching attachment is allowed per form type
        for (int i = 0; i < appTypeList.Count; i++)
        {
            string appType = appTypeList[i];
            bool isPdfFormType = TextOption.TextEquals(appType, StringTable.zd(1595455765))
                || TextOption.TextEquals(appType, StringTable.zd(1595455854))
                || TextOption.TextEquals(appType, StringTable.zd(1595455744));
            // Only the three form types get the count check; more than one value-matching
            // attachment for a type is reported once at Info severity, naming the envelope child
            // from the first one.
            if (isPdfFormType)
            {
                List<XmlNode> appsCnt = appsCntMapOF[appType];
                if (appsCnt.Count > 1)
                {
                    string a = StringTable.zd(1595468268) + appsCnt[0].ParentNode.Name;
                    AppendMessage(nMultipleNumbers, a, MessageSeverity.Info, null);
                }
            }
        }

        // Begin checking attachment availability and form content
        for (int i = 0; i < appTypeList.Count; i++)
        {
            string appType = appTypeList[i];
            bool isPdfFormType = TextOption.TextEquals(appType, StringTable.zd(1595455765))
                || TextOption.TextEquals(appType, StringTable.zd(1595455854))
                || TextOption.TextEquals(appType, StringTable.zd(1595455744));
            // Existence and content checks use the filtered lists, so an attachment whose value
            // does not contain its type name is never opened here.
            List<XmlNode> list = appsCntMapOF[appType];
            for (int j = 0; j < list.Count; j++)
            {
                XmlNode atch = list[j];
                string val = XMLQuery.GetAttribute(atch, StringTable.zd(1595419048));
                string absoluteFileName = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, val);
                bool fileExists = FileSystemOptions.VerifyFileExists(absoluteFileName);
                if (fileExists)
                {
                    // A fresh element is created in the attachment's document and handed to the
                    // PDF reader; it is not inserted into the tree at this point.
                    XmlElement descendant = atch.OwnerDocument.CreateElement(StringTable.zd(1595411426));
                    bool pdfFormFieldsExist = false;
                    // Any exception while opening or inspecting the PDF is swallowed and leaves
                    // pdfFormFieldsExist false, so an unreadable file is reported the same way as
                    // a PDF without form fields.
                    try
                    {
                        XPDFDocument xpdfDoc = new XPDFDocument(absoluteFileName, val, descendant,
                            Frame().sequenceInfo.applicationFolder, Frame().sequenceInfo.sequenceNum);
                        pdfFormFieldsExist = xpdfDoc.IsFormFieldExists();
                    }
                    catch
                    {
                    }

                    bool inValid = !pdfFormFieldsExist;
                    if (inValid)
                    {
                        string a = StringTable.zd(1595468107) + val + StringTable.zd(1595468128);
                        // A present file without form fields is Critical, while a missing file
                        // below is only Error and carries its folder path as the location.
                        AppendMessage(nAttachmentError, a, MessageSeverity.Critical, null);
                    }
                }
                else
                {
                    string a = StringTable.zd(1595468107) + val + StringTable.zd(1595468032);
                    AppendMessage(nAttachmentError, a, MessageSeverity.Error, PathOptions.GetFolderPath(absoluteFileName));
                }
            }
        }
        // End checking attachment availability and form content

        // Attachment file names must be known and match their form type
        for (int i = 0; i < appTypeList.Count; i++)
        {
            string appType = appTypeList[i];
            // Name checks use the unfiltered lists, so every attachment child is tested: an
            // unknown name gives one warning, and only a known name is then tested for containing
            // its type, case-sensitively.
            List<XmlNode> list = appsCntMap[appType];
            for (int j = 0; j < list.Count; j++)
            {
                XmlNode subApp = list[j];
                string val = XMLQuery.GetAttribute(subApp, StringTable.zd(1595419048));
                string elementRef = XMLQuery.GetAttribute(subApp, StringTable.zd(1595418605));
                bool isKnownFile = ContainsAnyItem(requiredFileNames, val);
                if (!isKnownFile)
                {
                    string a = StringTable.zd(1595468091) + val + StringTable.zd(1595468505) + subApp.ParentNode.Name;
                    AppendMessage(nUnknownFile, a, MessageSeverity.Warning, elementRef);
                }
                else if (!val.Contains(appType))
                {
                    string a = StringTable.zd(1595468533) + val + StringTable.zd(1595468438) + subApp.ParentNode.Name;
                    AppendMessage(nMismatchedFile, a, MessageSeverity.Warning, elementRef);
                }
            }
        }

        // Because && binds tighter than ||, the third application type allows no attachment only
        // when paired with the specific submission type, while the first two allow it on their
        // own.
        bool allowsNoAttachment = TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468472))
            || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468462));
        allowsNoAttachment = allowsNoAttachment
            || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595419278))
            && TextOption.TextEquals(GetSubmissionFrame().envelopeSubmissionType, StringTable.zd(1595468372));

        // Each count stays 0 when its form type never appeared among the envelope children, and it
        // counts only value-matching attachments.
        int firstFormCount = 0;
        int secondFormCount = 0;
        int thirdFormCount = 0;
        for (int i = 0; i < appTypeList.Count; i++)
        {
            string appType = appTypeList[i];
            List<XmlNode> list = appsCntMapOF[appType];
            if (TextOption.TextEquals(appType, StringTable.zd(1595455765)))
            {
                firstFormCount = list.Count;
            }
            if (TextOption.TextEquals(appType, StringTable.zd(1595455854)))
            {
                secondFormCount = list.Count;
            }
            if (TextOption.TextEquals(appType, StringTable.zd(1595455744)))
            {
                thirdFormCount = list.Count;
            }
        }

        if (!allowsNoAttachment)
        {
            // When no form attachment exists at all and the type does not allow that, a single
            // Info message is added.
            if (secondFormCount == 0 && firstFormCount == 0 && thirdFormCount == 0)
            {
                string a = StringTable.zd(1595468360);
                AppendMessage(nMissingAttachment, a, MessageSeverity.Info, null);
            }
        }

        // The region's required files decide which of the first two forms is expected; an
        // attachment of the other form is Fatal. For example, if the list contains the first form
        // and secondFormCount is 2, one message is raised.
        List<string> regionFiles = GetRequiredFilesForRegion(GetSubmissionFrame().envelopeApplicationType);
        bool requiresFirstForm = regionFiles.Contains(StringTable.zd(1595455765));
        bool requiresSecondForm = regionFiles.Contains(StringTable.zd(1595455854));
        if (requiresFirstForm && secondFormCount > 0)
        {
            string a = StringTable.zd(1595468756) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessage(nFormNotAllowed, a, MessageSeverity.Fatal, null);
        }
        if (requiresSecondForm && firstFormCount > 0)
        {
            string a = StringTable.zd(1595468562) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessage(nFormNotAllowed, a, MessageSeverity.Fatal, null);
        }
    }

    public void RemoveDuplicates(List<XmlNode> fl)
    {
        // Several message targets below may be absent; most appends are guarded or go through
        // AppendMessageIfPresent.
        Dictionary<string, XmlNode> nodesByKey = IndexNodesByKey(fl);
        XmlDocument docRegion = GetSubmissionFrame().Submission.docRegion;
        XmlNode nHeader = FindNodeByKey(nodesByKey, StringTable.zd(1595449022));
        XmlNode nSequenceMismatch = FindNodeByKey(nodesByKey, StringTable.zd(1595442114));
        XmlNode nAppNumber = FindNodeByKey(nodesByKey, StringTable.zd(1595448914));
        XmlNode nReference = FindNodeByKey(nodesByKey, StringTable.zd(1595448942));
        XmlNode nFolderName = FindNodeByKey(nodesByKey, StringTable.zd(1595448834));
        XmlNode nFolderEntry = FindNodeByKey(nodesByKey, StringTable.zd(1595448886));
        XmlNode nRelatedSequenceFormat = FindNodeByKey(nodesByKey, StringTable.zd(1595448874));
        XmlNode nRelatedSequenceRange = FindNodeByKey(nodesByKey, StringTable.zd(1595449310));
        XmlNode nSequenceFormat = FindNodeByKey(nodesByKey, StringTable.zd(1595449330));
        XmlNode nSubmissionDate = FindNodeByKey(nodesByKey, StringTable.zd(1595449318));

        // The version prefix selects the header layout: matching versions read everything from one
        // header child, others use the alternate layout in the branch below.
        bool isCurrentVersion = Frame().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595428665));

        XmlNode header = XMLQuery.GetSingleChild(docRegion.DocumentElement, StringTable.zd(1595426856));
        XmlNode folderNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419173));
        List<XmlNode> folderEntries = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595427213));
        XmlNode sequenceNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595437704));
        XmlNode appNumberNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595427322));
        XmlNode dateNode = null;

        if (!isCurrentVersion)
        {
            // In the alternate layout, folder name and entries come from the outer header, and
            // header is then moved to a nested child, from which the sequence, application number,
            // date and reference attribute are read.
            header = XMLQuery.GetSingleChild(docRegion.DocumentElement, StringTable.zd(1595463338));
            folderNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595419173));
            folderEntries = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595427213));
            header = XMLQuery.GetSingleChild(header, StringTable.zd(1595463257));
            sequenceNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595437704));
            appNumberNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595463284));
            dateNode = XMLQuery.GetSingleChild(header, StringTable.zd(1595427614));
            string referenceAttr = XMLQuery.GetAttribute(header, StringTable.zd(1595428246));
            string submissionDate = dateNode != null ? dateNode.InnerText : null;
            if (dateNode != null)
            {
                // A reference attribute alongside a date element is Fatal; either one alone passes
                // this check.
                if (!TextOption.IsEmpty(referenceAttr))
                {
                    string a = StringTable.zd(1595463184);
                    if (nReference != null)
                    {
                        AppendMessageIfPresent(nReference, a, MessageSeverity.Fatal, null);
                    }
                }
            }

            List<XmlNode> relatedSequences = XMLQuery.GetMultipleChildren(header, StringTable.zd(1595427219));
            for (int i = 0; i < relatedSequences.Count; i++)
            {
                string relatedSeq = relatedSequences[i].InnerText;
                // A related sequence must be exactly four digits, such as "0003"; null, "3" or
                // "00a3" fail the format check and skip the range check.
                bool isWellFormed = relatedSeq != null && relatedSeq.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(relatedSeq);
                if (!isWellFormed)
                {
                    string a = StringTable.zd(1595467731) + relatedSeq + StringTable.zd(1595467314);
                    AppendMessageIfPresent(nRelatedSequenceFormat, a, MessageSeverity.Fatal, null);
                }
                else if (int.Parse(relatedSeq) >= int.Parse(GetSubmissionFrame().Submission.SequenceFolderName))
                {
                    string a = StringTable.zd(1595467731) + relatedSeq + StringTable.zd(1595463231) +
                        GetSubmissionFrame().Submission.SequenceFolderName + StringTable.zd(1595443591);
                    AppendMessageIfPresent(nRelatedSequenceRange, a, MessageSeverity.Fatal, null);
                }
            }

            if (!IsValidIsoDate(submissionDate))
            {
                string a = StringTable.zd(1595463641) + submissionDate + StringTable.zd(1595463665);
                AppendMessageIfPresent(nSubmissionDate, a, MessageSeverity.Fatal, null);
            }
        }

        string appNumber = null;
        if (appNumberNode != null)
        {
            appNumber = appNumberNode.InnerText;
        }
        string sequence = null;
        // The application number is stored in the frame even when null, and the submission date,
        // application type and submission type are reset to empty strings here.
        GetSubmissionFrame().envelopeAppNumber = appNumber;
        GetSubmissionFrame().envelopSubDate = string.Empty;
        if (sequenceNode != null)
        {
            sequence = sequenceNode.InnerText;
        }
        GetSubmissionFrame().envelopeApplicationType = string.Empty;
        GetSubmissionFrame().envelopeSubmissionType = string.Empty;

        string folderName = null;
        if (folderNode != null)
        {
            folderName = folderNode.InnerText;
        }

        // With no folder entries, one message goes to each available target; otherwise each empty
        // entry produces its own pair of messages.
        if (folderEntries.Count <= 0)
        {
            string a = StringTable.zd(1595463569);
            if (nHeader != null)
            {
                AppendMessageIfPresent(nHeader, a, MessageSeverity.Fatal, null);
            }
            if (nFolderEntry != null)
            {
                AppendMessageIfPresent(nFolderEntry, a, MessageSeverity.Fatal, null);
            }
        }
        else
        {
            for (int i = 0; i < folderEntries.Count; i++)
            {
                string entry = folderEntries[i].InnerText;
                if (TextOption.IsEmpty(entry))
                {
                    string a = StringTable.zd(1595463603);
                    if (nHeader != null)
                    {
                        AppendMessageIfPresent(nHeader, a, MessageSeverity.Fatal, null);
                    }
                    if (nFolderEntry != null)
                    {
                        AppendMessageIfPresent(nFolderEntry, a, MessageSeverity.Fatal, null);
                    }
                }
            }
        }

        if (TextOption.IsEmpty(folderName))
        {
            string a = StringTable.zd(1595463599);
            if (nHeader != null)
            {
                AppendMessageIfPresent(nHeader, a, MessageSeverity.Fatal, null);
            }
            if (nFolderName != null)
            {
                AppendMessageIfPresent(nFolderName, a, MessageSeverity.Fatal, null);
            }
        }

        // The last segment of the application folder path must equal the header's application
        // number exactly; a missing number (null) always mismatches a folder name.
        string applicationFolderName = PathOptions.GetLowestPathEntry(Frame().sequenceInfo.applicationFolder);
        if (applicationFolderName != appNumber)
        {
            string a = StringTable.zd(1595466820) + applicationFolderName + StringTable.zd(1595463540) + appNumber + StringTable.zd(1595443591);
            AppendMessageIfPresent(nAppNumber, a, MessageSeverity.Fatal, null);
        }

        // A null application number also fails the prefix check, so a missing number yields both a
        // mismatch and a prefix message.
        bool hasValidPrefix = appNumber != null &&
            (appNumber.StartsWith(StringTable.zd(1595463429)) || appNumber.StartsWith(StringTable.zd(1595463437)));
        if (!hasValidPrefix)
        {
            string a = StringTable.zd(1595463477) + appNumber + StringTable.zd(1595461840);
            AppendMessageIfPresent(nAppNumber, a, MessageSeverity.Fatal, null);
            if (nFolderName != null)
            {
                AppendMessageIfPresent(nFolderName, a, MessageSeverity.Fatal, null);
            }
        }

        // The sequence follows the same four-digit rule as related sequences; a missing sequence
        // node leaves it null and fails.
        bool isWellFormedSequence = sequence != null && sequence.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(sequence);
        if (!isWellFormedSequence)
        {
            string a = StringTable.zd(1595461882) + sequence + StringTable.zd(1595467314);
            if (nSequenceFormat != null)
            {
                AppendMessageIfPresent(nSequenceFormat, a, MessageSeverity.Fatal, null);
            }
        }

        string sequenceNum = Frame().sequenceInfo.sequenceNum;
        // The header's sequence must equal the sequence number from the sequence info exactly as
        // strings, so "4" and "0004" differ.
        if (sequenceNum != sequence)
        {
            string a = StringTable.zd(1595467434) + sequenceNum + StringTable.zd(1595467333) + sequence + StringTable.zd(1595443591);
            AppendMessageIfPresent(nSequenceMismatch, a, MessageSeverity.Fatal, null);
        }
    }
}
