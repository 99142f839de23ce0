/*
 * Checks the file references in a submission's region document against files in the regional
 * backbone folder and against the envelope values, and appends error and warning messages to
 * category nodes drawn from the passed node list. ValidateDtd first gathers, per application id,
 * the file-reference elements found under the master node or nodes, using one of two layouts
 * chosen by the prefix of the submission's RegVersion. Later passes read only what was gathered: a
 * duplicate check, opening each matched file as a PDF to compare its form fields with the
 * envelope, file-name checks against standard codes, a grandparent check for sequence-format
 * applications, and a section cross-check. RemoveDuplicates uses the same RegVersion prefix test
 * to choose between ValidateSubmission2 and ValidateSubmission.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Util;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
    /// <summary>
    /// Runs every pass in a fixed order; each pass reads the id list and the two per-id
    /// dictionaries built by the two collection loops, so those loops must finish first.
    /// </summary>
    public void ValidateDtd(List<XmlNode> xNodes)
    {
        // Each message category below is a node found in this lookup by FindNodeByKey, and every
        // AppendMessageElement call writes into one of them.
        Dictionary<string, XmlNode> fileErrors = BuildNodeLookup(xNodes);
        XmlNode noFileRefs = FindNodeByKey(fileErrors, StringTable.zd(1595441490));
        XmlNode refNotFound = FindNodeByKey(fileErrors, StringTable.zd(1595441478));
        XmlNode appNumMisMatch = FindNodeByKey(fileErrors, StringTable.zd(1595441530));
        XmlNode subDateMisMatch = FindNodeByKey(fileErrors, StringTable.zd(1595441518));
        XmlNode submissionTypeMissMatch = FindNodeByKey(fileErrors, StringTable.zd(1595441410));
        XmlNode duplicateCombinedResultInSameApp = FindNodeByKey(fileErrors, StringTable.zd(1595441462));
        XmlNode fileNameMisMatch = FindNodeByKey(fileErrors, StringTable.zd(1595441886));
        XmlNode sectionMisMatch = FindNodeByKey(fileErrors, StringTable.zd(1595441906));

        // Two independent prefix tests on the same RegVersion; the first selects the sequence
        // layout, the second the master-collection layout and the submission-date check.
        bool isMasterCollSubmissionSequence = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595437859));
        bool isMasterCollSubmission = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595452192));

        // Maps an application attribute value to an application id or section name; a key that is
        // absent comes back from TryGetValue as null.
        Dictionary<string, string> appMiscNodes = LoadAppSubTypeLookup();

        // master is only the first node matching the XPath and drives the first loop; masterList
        // holds every match and drives the second loop.
        string masterXpath = isMasterCollSubmission ? StringTable.zd(1595468237) : StringTable.zd(1595475706);
        XmlNode master = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(masterXpath);
        XmlNodeList masterList = GetSubmissionFrame().Submission.docRegion.SelectNodes(masterXpath);

        // These four stay in step: an id lands in filerefAppIds only when both dictionaries
        // receive it, so later passes can index both dictionaries by any listed id.
        List<XmlNode> filerefNodes = new List<XmlNode>();
        List<string> filerefAppIds = new List<string>();
        Dictionary<string, List<XmlNode>> appFileRefs = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> appFileValRefs = new Dictionary<string, List<XmlNode>>();

        if (master != null && isMasterCollSubmission)
        {
            // In the master-collection layout the applications are the element children of the
            // first master node only.
            for (int i = 0; i < master.ChildNodes.Count; i++)
            {
                XmlNode currentApp = master.ChildNodes[i];
                if (currentApp.NodeType != XmlNodeType.Element)
                    continue;
                string appId = currentApp.Name;
                // An application element with the fixed name carries its id in an attribute; any
                // other element's id is the text after the last separator in its name, and when
                // the separator is absent LastIndexOf returns -1, so Substring(0) keeps the whole
                // name.
                if (TextOption.TextEquals(appId, StringTable.zd(1595431036)))
                {
                    appId = XMLQuery.GetAttribute(currentApp, StringTable.zd(1595430933));
                }
                else
                {
                    appId = appId.Substring(appId.LastIndexOf(StringTable.zd(1595422785)) + 1);
                }

                List<XmlNode> appFileNodes = new List<XmlNode>();
                List<XmlNode> appValNodes = new List<XmlNode>();
                for (int j = 0; j < currentApp.ChildNodes.Count; j++)
                {
                    XmlNode file = currentApp.ChildNodes[j];
                    // Only element children with the file-reference name count; text, comments and
                    // other elements are skipped.
                    if (file.NodeType != XmlNodeType.Element || !TextOption.TextEquals(file.Name, StringTable.zd(1595418675)))
                        continue;

                    appFileNodes.Add(file);
                    string filerefAppId = XMLQuery.GetAttribute(file, StringTable.zd(1595419048));
                    // The reference attribute is lowercased before the test but appId is used as
                    // is, so the match is case-sensitive on the appId side.
                    if (filerefAppId.ToLower().Contains(appId))
                    {
                        appValNodes.Add(file);
                    }
                }
                if (appFileNodes.Count > 0 && !appFileRefs.ContainsKey(appId))
                {
                    // As in the loop below, a second application resolving to an appId already
                    // seen under the master node is skipped, and the first one is kept.
                    appFileRefs.Add(appId, appFileNodes);
                    appFileValRefs.Add(appId, appValNodes);
                    filerefNodes.Add(currentApp);
                    filerefAppIds.Add(appId);
                }
            }
        }

        // In the sequence layout each XPath match is itself an application, and an attribute-based
        // id is replaced by its mapped value from appMiscNodes, becoming null when unmapped.
        bool isMasterCollSubmission_New = (masterList != null && isMasterCollSubmissionSequence);
        if (isMasterCollSubmission_New)
        {
            for (int i = 0; i < masterList.Count; i++)
            {
                XmlNode currentApp = masterList[i];
                if (currentApp.NodeType != XmlNodeType.Element)
                    continue;
                string appId = currentApp.Name;
                if (TextOption.TextEquals(appId, StringTable.zd(1595431036)))
                {
                    appId = XMLQuery.GetAttribute(currentApp, StringTable.zd(1595430933));
                    string mappedAppId;
                    appMiscNodes.TryGetValue(appId, out mappedAppId);
                    appId = mappedAppId;
                }
                else
                {
                    appId = appId.Substring(appId.LastIndexOf(StringTable.zd(1595422785)) + 1);
                }

                List<XmlNode> appFileNodes = new List<XmlNode>();
                List<XmlNode> appValNodes = new List<XmlNode>();
                for (int j = 0; j < currentApp.ChildNodes.Count; j++)
                {
                    XmlNode file = currentApp.ChildNodes[j];
                    if (file.NodeType != XmlNodeType.Element || !TextOption.TextEquals(file.Name, StringTable.zd(1595418675)))
                        continue;

                    appFileNodes.Add(file);
                    string filerefAppId = XMLQuery.GetAttribute(file, StringTable.zd(1595419048));
                    // A null appId matches no file, so such an application contributes file nodes
                    // but no validation nodes.
                    if (appId != null && filerefAppId.ToLower().Contains(appId))
                    {
                        appValNodes.Add(file);
                    }
                }
                // Dictionary.Add throws for a repeated or null key; appFileRefs is added first, so
                // on a throw nothing is recorded for this application and the four structures stay
                // in step.
                if (appFileNodes.Count > 0)
                {
                    try
                    {
                        appFileRefs.Add(appId, appFileNodes);
                        appFileValRefs.Add(appId, appValNodes);
                        filerefNodes.Add(currentApp);
                        filerefAppIds.Add(appId);
                    }
                    catch
                    {
                        // more than one source, for example esg, motif has same app id. 
                    }
                }
            }
        }

        List<string> standardCodes = GetStandardCodes();

        // For the three backbone ids, more than one matched file in one application gives one
        // error naming that application element; for example 2 matched files yield 1 message.
        for (int i = 0; i < filerefAppIds.Count; i++)
        {
            string appId = filerefAppIds[i];
            bool validBackboneApp = TextOption.TextEquals(appId, StringTable.zd(1595455765)) || TextOption.TextEquals(appId, StringTable.zd(1595455854))
                || TextOption.TextEquals(appId, StringTable.zd(1595455744));
            if (validBackboneApp)
            {
                List<XmlNode> nodes = appFileValRefs[appId];
                if (nodes.Count > 1)
                {
                    string message = StringTable.zd(1595468268) + nodes[0].ParentNode.Name;
                    AppendMessageElement(duplicateCombinedResultInSameApp, message, MessageSeverity.Error, null);
                }
            }
        }

        // Every matched file of every collected id is checked, but the envelope comparisons below
        // run only for backbone ids.
        for (int i = 0; i < filerefAppIds.Count; i++)
        {
            string appId = filerefAppIds[i];
            bool validBackboneApp = TextOption.TextEquals(appId, StringTable.zd(1595455765)) || TextOption.TextEquals(appId, StringTable.zd(1595455854))
                || TextOption.TextEquals(appId, StringTable.zd(1595455744));
            List<XmlNode> nodes = appFileValRefs[appId];
            for (int j = 0; j < nodes.Count; j++)
            {
                XmlNode file = nodes[j];
                string filename = XMLQuery.GetAttribute(file, StringTable.zd(1595419048));
                // The reference value is taken as a path relative to the regional backbone folder;
                // a file that is not there gets the second noFileRefs message instead of being
                // opened.
                string filePath = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, filename);
                bool backboneContainsFileRef = FileSystemOptions.VerifyFileExists(filePath);
                if (backboneContainsFileRef)
                {
                    // A new element is created in the file's own document but not inserted; it is
                    // handed to the PDF reader, which receives it as a constructor argument.
                    XmlElement formFieldElement = file.OwnerDocument.CreateElement(StringTable.zd(1595411426));
                    bool hasFormFields = false;
                    // Any exception in this block is swallowed, so hasFormFields keeps its last
                    // value: a failure before IsFormFieldExists returns leaves it false and
                    // reports no form fields, while a failure while reading the fields leaves it
                    // true and reports nothing.
                    try
                    {
                        XPDFDocument pdf = new XPDFDocument(filePath, filename, formFieldElement,
                            GetSubmissionContext().sequenceInfo.applicationFolder, GetSubmissionContext().sequenceInfo.sequenceNum);
                        hasFormFields = pdf.IsFormFieldExists();
                        if (hasFormFields && validBackboneApp)
                        {
                            string pdfAppNumber = null;
                            string pdfSubDate = null;
                            string pdfAppType = null;
                            // The region version comes from an attribute on the region document's
                            // root element and is passed on to the form-field reader.
                            string regionVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.zd(1595437837));
                            pdf.ReadFormFieldAppNumSubDate(regionVersion, out pdfAppNumber, out pdfSubDate, out pdfAppType);

                            // String inequality compares by value, so a PDF with no application
                            // number read (null) always differs from a non-null envelope number
                            // and is reported.
                            if (pdfAppNumber != GetSubmissionFrame().envelopeAppNumber)
                            {
                                string message = StringTable.zd(1595463477) + GetSubmissionFrame().envelopeAppNumber + StringTable.zd(1595475524)
                                    + pdfAppNumber + StringTable.zd(1595475465) + filename + StringTable.zd(1595443591);
                                AppendMessageElement(appNumMisMatch, message, MessageSeverity.Error, null);
                            }
                            // The submission date is compared only for the master-collection
                            // layout and only after NormalizeDateText; the message still shows the
                            // raw PDF value.
                            if (isMasterCollSubmission)
                            {
                                string normalizedSubDate = NormalizeDateText(pdfSubDate);
                                if (normalizedSubDate != GetSubmissionFrame().envelopSubDate)
                                {
                                    string message = StringTable.zd(1595463641) + GetSubmissionFrame().envelopSubDate + StringTable.zd(1595475927)
                                        + pdfSubDate + StringTable.zd(1595475849) + filename + StringTable.zd(1595443591);
                                    AppendMessageElement(subDateMisMatch, message, MessageSeverity.Error, null);
                                }
                            }
                            // The application type is compared only when the PDF supplied one, and
                            // both values are upper-cased solely for the message text.
                            if (pdfAppType != null && pdfAppType != GetSubmissionFrame().envelopeApplicationType)
                            {
                                string message = StringTable.zd(1595475787) + GetSubmissionFrame().envelopeApplicationType.ToUpper() + StringTable.zd(1595475524)
                                    + pdfAppType.ToUpper() + StringTable.zd(1595475465) + filename + StringTable.zd(1595443591);
                                AppendMessageElement(submissionTypeMissMatch, message, MessageSeverity.Error, null);
                            }
                        }
                    }
                    catch
                    {
                    }
                    if (!hasFormFields)
                    {
                        string message = StringTable.zd(1595468107) + filename + StringTable.zd(1595468128);
                        AppendMessageElement(noFileRefs, message, MessageSeverity.Error, null);
                    }
                }
                else
                {
                    string message = StringTable.zd(1595468107) + filename + StringTable.zd(1595468032);
                    AppendMessageElement(noFileRefs, message, MessageSeverity.Error, null);
                }
            }
        }

        // Unlike the form-field pass, this one covers every file element of each application, not
        // only those whose reference contains the id, and reports warnings carrying another
        // attribute of the file element.
        for (int i = 0; i < filerefAppIds.Count; i++)
        {
            string appId = filerefAppIds[i];
            List<XmlNode> nodes = appFileRefs[appId];
            for (int j = 0; j < nodes.Count; j++)
            {
                XmlNode file = nodes[j];
                string filename = XMLQuery.GetAttribute(file, StringTable.zd(1595419048));
                // A filename for which ContainsAnyEntry returns false against the standard codes
                // is reported as not found; only a name that passes is then tested for containing
                // the appId, case-sensitively.
                if (!ContainsAnyEntry(standardCodes, filename))
                {
                    string message = StringTable.zd(1595468091) + filename + StringTable.zd(1595468505) + file.ParentNode.Name;
                    AppendMessageElement(refNotFound, message, MessageSeverity.Warning,
                        XMLQuery.GetAttribute(file, StringTable.zd(1595418605)));
                }
                else if (!filename.Contains(appId))
                {
                    string message = StringTable.zd(1595468533) + filename + StringTable.zd(1595468438) + file.ParentNode.Name;
                    AppendMessageElement(fileNameMisMatch, message, MessageSeverity.Warning,
                        XMLQuery.GetAttribute(file, StringTable.zd(1595418605)));
                }
            }
        }

        // In the sequence layout, applications whose mapped section is one of the three backbone
        // values are errors unless their grandparent element has the fixed expected name.
        if (isMasterCollSubmissionSequence)
        {
            XmlNodeList applications = GetSubmissionFrame().Submission.docRegion.SelectNodes(StringTable.zd(1595475808));
            for (int i = 0; i < applications.Count; i++)
            {
                XmlNode currentApp = applications[i];
                if (currentApp.NodeType != XmlNodeType.Element)
                    continue;
                if (!TextOption.TextEquals(currentApp.Name, StringTable.zd(1595431036)))
                    continue;

                string appId = XMLQuery.GetAttribute(currentApp, StringTable.zd(1595430933));
                string section;
                appMiscNodes.TryGetValue(appId, out section);
                bool validBackboneApp = TextOption.TextEquals(section, StringTable.zd(1595455765)) || TextOption.TextEquals(section, StringTable.zd(1595455854))
                    || TextOption.TextEquals(section, StringTable.zd(1595455744));
                if (validBackboneApp && currentApp.ParentNode.ParentNode.Name != StringTable.zd(1595443581))
                {
                    string filename = string.Empty;
                    // When several file elements exist, the last one's reference value ends up in
                    // the message; with none, the message carries an empty filename.
                    for (int j = 0; j < currentApp.ChildNodes.Count; j++)
                    {
                        XmlNode file = currentApp.ChildNodes[j];
                        if (file.NodeType == XmlNodeType.Element && TextOption.TextEquals(file.Name, StringTable.zd(1595418675)))
                        {
                            filename = XMLQuery.GetAttribute(file, StringTable.zd(1595419048));
                        }
                    }
                    string message = StringTable.zd(1595468533) + filename + StringTable.zd(1595468438) + currentApp.ParentNode.Name;
                    AppendMessageElement(fileNameMisMatch, message, MessageSeverity.Error, null);
                }
            }
        }

        // Counts of matched files for two of the backbone ids; an id that was never collected
        // leaves its count at 0.
        int firstSectionCount = 0;
        int secondSectionCount = 0;
        for (int i = 0; i < filerefAppIds.Count; i++)
        {
            string appId = filerefAppIds[i];
            List<XmlNode> nodes = appFileValRefs[appId];
            if (TextOption.TextEquals(appId, StringTable.zd(1595455765)))
            {
                firstSectionCount = nodes.Count;
            }
            if (TextOption.TextEquals(appId, StringTable.zd(1595455854)))
            {
                secondSectionCount = nodes.Count;
            }
        }

        string envelopeSection;
        // The envelope's application type is mapped to a section, null when unmapped, and
        // GetSectionsForType lists the sections allowed for it.
        appMiscNodes.TryGetValue(GetSubmissionFrame().envelopeApplicationType, out envelopeSection);
        List<string> sections = GetSectionsForType(envelopeSection);
        bool hasFirstSection = sections.Contains(StringTable.zd(1595455765));
        bool hasSecondSection = sections.Contains(StringTable.zd(1595455854));

        // Files under the wrong section are errors: if the envelope's type allows the first
        // section and 2 files matched under the second, one message is added; the reverse case
        // adds its own message.
        if (hasFirstSection && secondSectionCount > 0)
        {
            string message = StringTable.zd(1595468756) + envelopeSection + StringTable.zd(1595468693);
            AppendMessageElement(sectionMisMatch, message, MessageSeverity.Error, null);
        }
        if (hasSecondSection && firstSectionCount > 0)
        {
            string message = StringTable.zd(1595468562) + envelopeSection + StringTable.zd(1595468693);
            AppendMessageElement(sectionMisMatch, message, MessageSeverity.Error, null);
        }
    }

    /// <summary>
    /// Chooses the validation routine by the same RegVersion prefix test ValidateDtd uses for its
    /// sequence layout; the node list is passed through unchanged.
    /// </summary>
    public void RemoveDuplicates(List<XmlNode> xNodes)
    {
        bool isMasterCollSubmissionSequence = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595437859));
        if (isMasterCollSubmissionSequence)
        {
            ValidateSubmission2(xNodes);
        }
        else
        {
            ValidateSubmission(xNodes);
        }
    }
}
