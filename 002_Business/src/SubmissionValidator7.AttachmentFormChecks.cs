/*
 * Checks the AttachmentFile entries under a submission's generated transmission envelope and
 * appends error messages to sections chosen from the given node list. ValidateDtd first groups
 * each envelope child's AttachmentFile nodes by the suffix of the child's element name. It builds
 * one map holding every file and a second holding only files whose name carries that suffix. Later
 * passes read these two maps to report duplicate standalone packages, package files that are
 * missing or have no form fields, and form names that are unknown or do not match. It also reports
 * a missing standalone form outside NAIP-like cases, and standalone kinds that clash with the
 * program's field-name list.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Util;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// The nodes passed in supply the message sections. Findings are added through
    /// AppendMessageElement with default severity and no extra data, and nothing is returned.
    /// </summary>
    public void ValidateDtd(List<XmlNode> nodeXMLs)
    {
        Dictionary<string, XmlNode> nodes = BuildNodeIndex(nodeXMLs);
        // Each lookup selects, by its key in the index, the section that one kind of finding is
        // appended to further down.
        XmlNode aggregatedFormsSection = FindNodeByKey(nodes, "bizAggregatedFormsSectionError");
        XmlNode PdfFormIdNotExistSection = FindNodeByKey(nodes, "bizPdfFormIdNotExistError");
        XmlNode uniqueIDSection = FindNodeByKey(nodes, "bizBackboneFormUniqueIDError");
        XmlNode uniqueIDNotExistSection = FindNodeByKey(nodes, "bizBackboneFormUniqueIDNotExistError");
        XmlNode uniqueIDNotExistInAttachmentSection = FindNodeByKey(nodes, "bizBackboneFormUniqueIDNotExistInAttachmentError");
        XmlNode attachmentSection = FindNodeByKey(nodes, "bizBackboneFormUniqueIDNotExistInBackboneError");
        XmlNode IDNotMatchSection = FindNodeByKey(nodes, "bizPdfFormIDNotMatchedError");
        XmlNode missAttachmentIdDefinitionSection = FindNodeByKey(nodes, "bizFormIDNotBackFoundError");
        // Only the first File whose Role equals the generated envelope role is read. If there is
        // none, every map stays empty and, of the checks below, only the missing-standalone check
        // can report.
        XmlNode generatedEnvelopeSection = GetSubmissionFrame().Submission.docRegion.SelectSingleNode("Transaction/docRegion/AttachmentFiles/File[Role='CpsGeneratedTransmissionEnvelope']");
        
        List<XmlNode> attachmentNodes = new List<XmlNode>();
        List<string> attachmentTypes = new List<string>();
        // attachmentMap holds every AttachmentFile for each suffix. attachmentIDMap holds only
        // those whose lowercased packageFileName contains the suffix.
        Dictionary<string, List<XmlNode>> attachmentMap = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> attachmentIDMap = new Dictionary<string, List<XmlNode>>();

        if (generatedEnvelopeSection != null)
        {
            
            for (int i = 0; i < generatedEnvelopeSection.ChildNodes.Count; i++)
            {
                XmlNode attachment = generatedEnvelopeSection.ChildNodes[i];
                if (attachment.NodeType == XmlNodeType.Element)
                {
                    string attachmentName = attachment.Name;
                    // Keeps the text after the last underscore, so "env_addendum" gives
                    // "addendum". With no underscore, LastIndexOf returns -1, so the whole name is
                    // kept.
                    attachmentName = attachmentName.Substring(attachmentName.LastIndexOf("_") + 1);
                    List<XmlNode> sectionAttachment = new List<XmlNode>();
                    List<XmlNode> allSectionAttachment = new List<XmlNode>();
                    for (int j = 0; j < attachment.ChildNodes.Count; j++)
                    {
                        XmlNode attach = attachment.ChildNodes[j];
                        if (attach.NodeType == XmlNodeType.Element && attach.Name.TextEquals("AttachmentFile"))
                        {
                            sectionAttachment.Add(attach);
                            string formType = XMLQuery.GetAttribute(attach, "packageFileName");
                            // The file name is lowercased but the suffix is not, so this test only
                            // succeeds when the suffix itself is lowercase.
                            bool tipResult = formType.ToLower().Contains(attachmentName);
                            if (tipResult)
                            {
                                allSectionAttachment.Add(attach);
                            }

                        }
                    }
                    // Children without any AttachmentFile are left out of all maps. A second child
                    // with the same suffix makes Dictionary.Add throw ArgumentException.
                    if (sectionAttachment.Count > 0)
                    {
                        attachmentMap.Add(attachmentName, sectionAttachment);
                        attachmentIDMap.Add(attachmentName, allSectionAttachment);
                        attachmentNodes.Add(attachment);
                        attachmentTypes.Add(attachmentName);
                    }
                }
            }
        }

        List<string> defaultFieldNames = GetDefaultFieldNames();

        // For each of the three standalone kinds, more than one matching package is reported once,
        // naming the envelope child that holds them.
        for (int i = 0; i < attachmentTypes.Count; i++)
        {
            string type = attachmentTypes[i];
            bool tipResult = type.TextEquals(FileConstants.TNCFOPADDENDUM) || type.TextEquals(FileConstants.APPLICABLECERTSASTANDALONE) || type.TextEquals(FileConstants.BASICFACTSSHEETASTANDALONE);
            if (tipResult)
            {
                List<XmlNode> packages = attachmentIDMap[type];
                if (packages.Count > 1)
                {
                    // packages[0].ParentNode is that envelope child, since every entry was taken
                    // from its ChildNodes.
                    string path = "CPSGeneratedTransmissionEnvelope:" + packages[0].ParentNode.Name;
                    AppendMessageElement(uniqueIDNotExistInAttachmentSection, path, default(MessageSeverity), null);
                }
            }
        }

        // Each suffix-matched package is looked up in the regional backbone folder. A missing file
        // and a file without form fields both go to the aggregated forms section, each with its
        // own note.
        for (int i = 0; i < attachmentTypes.Count; i++)
        {
            string type = attachmentTypes[i];
            List<XmlNode> packages = attachmentIDMap[type];
            for (int j = 0; j < packages.Count; j++)
            {
                XmlNode attachment = packages[j];
                string packageFileName = XMLQuery.GetAttribute(attachment, "packageFileName");
                string packagePath = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, packageFileName);
                bool pdfResult = FileSystemOptions.VerifyFileExists(packagePath);
                if (pdfResult)
                {
                    XmlElement docInfo = attachment.OwnerDocument.CreateElement("docInfo");
                    bool isFormExist = false;
                    // Any exception while opening or reading the PDF is swallowed and leaves
                    // isFormExist false, so an unreadable package is reported as having no form
                    // fields.
                    try
                    {
                        XPDFDocument packageDocument = new XPDFDocument(packagePath,
                                packageFileName, docInfo,
                                GetContext().sequenceInfo.applicationFolder,
                                GetContext().sequenceInfo.sequenceNum);
                        isFormExist = packageDocument.IsFormFieldExists();
                    }
                    catch { }
                   
                    
                    if(!isFormExist)
                    {
                        string path = "packageFileName:" + packageFileName + "(There is no form fields in this package)";
                        AppendMessageElement(aggregatedFormsSection, path, default(MessageSeverity), null);
                    }
                }
                else
                {
                    string path = "packageFileName:" + packageFileName + "(The package file does not exist)";
                    AppendMessageElement(aggregatedFormsSection, path, default(MessageSeverity), null);
                }
            }
        }

        // This pass walks every AttachmentFile, not only the suffix-matched ones. A name holding
        // none of the default field names is reported as an unknown form. Otherwise, a name
        // lacking the suffix is reported as a mismatch, using case-sensitive string.Contains.
        for (int i = 0; i < attachmentTypes.Count; i++)
        {
            string type = attachmentTypes[i];
            List<XmlNode> attachments = attachmentMap[type];
            for (int j = 0; j < attachments.Count; j++)
            {
                XmlNode attachment = attachments[j];
                string packageFileName = XMLQuery.GetAttribute(attachment, "packageFileName");
                bool isKnownField = ContainsAnyOf(defaultFieldNames, packageFileName);
                if (!isKnownField)
                {
                    string path = StringTable.zd(1595468091) + packageFileName + StringTable.zd(1595468505) + attachment.ParentNode.Name;
                    AppendMessageElement(PdfFormIdNotExistSection, path, default(MessageSeverity), null);
                }
                else if (!packageFileName.Contains(type))
                {
                    string path = StringTable.zd(1595468533) + packageFileName + StringTable.zd(1595468438) + attachment.ParentNode.Name;
                    AppendMessageElement(IDNotMatchSection, path, default(MessageSeverity), null);
                }
            }
        }
       
        // The envelope counts as NAIP-like when its application type matches NAIP or a second
        // table value, or when it is FCL submitted as LOCKBOX.
        bool isApplicationNAIP = GetSubmissionFrame().envelopeApplicationType.TextEquals("NAIP")
                            || GetSubmissionFrame().envelopeApplicationType.TextEquals(StringTable.zd(1595468462));
        isApplicationNAIP = isApplicationNAIP
                            || (GetSubmissionFrame().envelopeApplicationType.TextEquals("FCL")
                            && GetSubmissionFrame().envelopeSubmissionType.TextEquals("LOCKBOX"));
        // Counts come from the suffix-matched map, so AttachmentFiles whose name lacks the suffix
        // are not counted. A kind absent from the envelope keeps 0.
        int addendumSize = 0;
        int applicablecertsSize = 0;
        int basicfactsSize = 0;
        for (int i = 0; i < attachmentTypes.Count; i++)
        {
            string type = attachmentTypes[i];

            List<XmlNode> packages = attachmentIDMap[type];

            if (type.TextEquals(FileConstants.TNCFOPADDENDUM))
            {
                addendumSize = packages.Count;
            }
            if (type.TextEquals(FileConstants.APPLICABLECERTSASTANDALONE))
            {
                applicablecertsSize = packages.Count;
            }
            if (type.TextEquals(FileConstants.BASICFACTSSHEETASTANDALONE))
            {
                basicfactsSize = packages.Count;
            }
        }

        // Outside NAIP-like cases at least one standalone package is required. With all three
        // counts at 0, for example when the envelope had no generated File at all, one message
        // lists all three form names.
        if (!isApplicationNAIP)
        {
            if ((addendumSize == 0) && (applicablecertsSize == 0) && (basicfactsSize == 0))
            {
                string path = "[FormName='TNC ADDENDUM', 'APPLICABLE CERTS AS STANDALONE', 'BASIC FACTS SHEET AS STANDALONE']";
                AppendMessageElement(attachmentSection, path, default(MessageSeverity), null);
            }
        }

        // The program's field names for the application type decide which standalone kind is
        // expected.
        List<string> programFieldNames = GetFieldNamesForType(GetSubmissionFrame().envelopeApplicationType);
        bool hasAddendumField = programFieldNames.Contains(FileConstants.TNCFOPADDENDUM);
        bool hasApplicableCertsField = programFieldNames.Contains(FileConstants.APPLICABLECERTSASTANDALONE);
        // Listing the addendum while certs packages exist adds a message.
        if (hasAddendumField && applicablecertsSize > 0)
        {
            string path = StringTable.zd(1595468756) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessageElement(missAttachmentIdDefinitionSection, path, default(MessageSeverity), null);
        }
        // Listing certs while addendum packages exist adds a message to the same section, so both
        // checks can fire for one submission.
        if (hasApplicableCertsField && addendumSize > 0)
        {
            string path = StringTable.zd(1595468562) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendMessageElement(missAttachmentIdDefinitionSection, path, default(MessageSeverity), null);
        }
    }

}
