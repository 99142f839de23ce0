/*
 * Validates a submission envelope and reports each problem by appending a message to a result node
 * looked up by key from the handler's node list. ValidateDtd groups the document entries under
 * each application element by type suffix. It then checks file presence and PDF form fields, file
 * names against the default list, per-type counts, and the categories the envelope application
 * type requires. RemoveDuplicates reads the envelope specification fields, checks them against
 * format rules and configuration lookup tables, and stores the application number and submission
 * type in the shared validation frame. ValidateDtd reads envelopeSubmissionType and
 * envelopeApplicationType from that frame, so its phase checks depend on what was stored there
 * before it runs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Util;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
  /// <summary> Validate the document categories of the envelope. </summary>
  public void ValidateDtd(List<XmlNode> listOfNodes)
  {
    //
    Dictionary<string, XmlNode> dicNodes = IndexNodesByName(listOfNodes);
    //
    XmlNode crpRecordedDocs = FindNodeByKey(dicNodes, StringTable.GetString(1595441490));
    // Each result node is fetched from the name index built above; the messages for each kind of
    // problem are appended to its own node.
    XmlNode crpAppNumErrors = FindNodeByKey(dicNodes, StringTable.GetString(1595441478));
    XmlNode crpOrgReqErrors = FindNodeByKey(dicNodes, StringTable.GetString(1595441462));
    XmlNode crpReqErrors = FindNodeByKey(dicNodes, StringTable.GetString(1595441450));
    XmlNode crpDocErrors = FindNodeByKey(dicNodes, StringTable.GetString(1595441886));
    XmlNode crpEnvDocsCount = FindNodeByKey(dicNodes, StringTable.GetString(1595441906));
    // Unlike the result nodes, this section comes from the submission's region document by XPath;
    // when it is absent, no types are collected and every later loop runs zero times.
    XmlNode crpEnvDocsNoMatchCollection = _ValidationFrame.Submission.docRegion.SelectSingleNode(StringTable.GetString(1595468237));
    //
    List<XmlNode> listApplications = new List<XmlNode>(); // a place to store target app nodes
    // Holds each type suffix once, in first-seen order; every later loop walks this list, so no
    // type is checked twice.
    List<string> pageApplicationTypes = new List<string>(); // a place to iterate over application types
    Dictionary<string, List<XmlNode>> pageDocuments = new Dictionary<string, List<XmlNode>>(); // a place to iterate documents within app types
    // Holds, per type, only the documents whose lowercased file name contains the type suffix, a
    // subset of the matching pageDocuments list.
    Dictionary<string, List<XmlNode>> pageRequirements = new Dictionary<string, List<XmlNode>>(); // A place to iterate documents within app types
    //
    if (crpEnvDocsNoMatchCollection != null)
    {
      // Group document nodes into dictionaries based on app type
      foreach (XmlNode xmlNodeApplication in crpEnvDocsNoMatchCollection.ChildNodes)
      {
        // Text, comment and other non-element children are skipped, so whitespace between elements
        // never creates a type.
        if (xmlNodeApplication.NodeType == XmlNodeType.Element)
        {
          string applicationType = xmlNodeApplication.Name;
          // Keeps only the part after the last separator; if the separator is absent, LastIndexOf
          // gives -1 and -1 + 1 = 0 keeps the whole name.
          applicationType = applicationType.Substring(applicationType.LastIndexOf(StringTable.GetString(1595422785)) + 1);
          //
          List<XmlNode> documentWithErrors = new List<XmlNode>();
          List<XmlNode> documentWithFailedRequirements = new List<XmlNode>();
          //
          for (int docNodeWithErrorsIndex = 0; docNodeWithErrorsIndex < xmlNodeApplication.ChildNodes.Count; docNodeWithErrorsIndex++)
          {
            XmlNode xmlNodeDocumentWithError = xmlNodeApplication.ChildNodes[docNodeWithErrorsIndex];
            // Only child elements with one particular name count as documents; any other children
            // of the application element are ignored.
            if (xmlNodeDocumentWithError.NodeType == XmlNodeType.Element && TextOption.TextEquals(xmlNodeDocumentWithError.Name, StringTable.GetString(1595418675)))
            {
              documentWithErrors.Add(xmlNodeDocumentWithError);
              string filename = XMLQuery.GetAttribute(xmlNodeDocumentWithError, StringTable.GetString(1595419048));
              // The lowercased file name is searched for the type suffix as a substring, so the
              // suffix may appear anywhere in the name.
              bool hasFailedRequirement = filename.ToLower().Contains(applicationType);
              if (hasFailedRequirement)
              {
                documentWithFailedRequirements.Add(xmlNodeDocumentWithError);
              }
            }
          }
          // Only create entries for application types containing documents
          if (documentWithErrors.Count > 0)
          {
            // Application elements that end in the same type suffix share one entry per type.
            if (pageDocuments.ContainsKey(applicationType))
            {
              // A second application element with the same suffix adds its documents to the
              // existing lists instead of replacing them.
              pageDocuments[applicationType].AddRange(documentWithErrors);
              pageRequirements[applicationType].AddRange(documentWithFailedRequirements);
              listApplications.Add(xmlNodeApplication);
            }
            else
            {
              pageDocuments.Add(applicationType, documentWithErrors);
              pageRequirements.Add(applicationType, documentWithFailedRequirements);
              listApplications.Add(xmlNodeApplication);
              // The type is recorded only on first sight, so pageApplicationTypes stays free of
              // duplicates.
              pageApplicationTypes.Add(applicationType);
            }
          }
        }
      }
    }
    //
    List<string> availableDocuments = GetDefaultFileList();
    // Checks only the three recognized types, using the same three strings as the count loop
    // further down.
    for (int applicationTypeIndex = 0; applicationTypeIndex < pageApplicationTypes.Count; applicationTypeIndex++)
    {
      string applicationType = pageApplicationTypes[applicationTypeIndex];
      bool isApplicationTypeTakenIntoAccount = TextOption.TextEquals(applicationType, StringTable.GetString(1595455765)) || TextOption.TextEquals(applicationType, StringTable.GetString(1595455854)) || TextOption.TextEquals(applicationType, StringTable.GetString(1595455744));
      if (isApplicationTypeTakenIntoAccount)
      {
        List<XmlNode> nodes = pageRequirements[applicationType];
        // More than one matching document for one of these types is a single error, not one per
        // extra document.
        if (nodes.Count > 1)
        {
          // The message names the parent of the first node; when several applications share the
          // suffix, this is the first application that contributed documents.
          string text = StringTable.GetString(1595468268) + nodes[0].ParentNode.Name;
          AppendErrorMessage(crpOrgReqErrors, text);
        }
      }
    }
    // Second pass: each requirement-matched document must exist in the regional backbone folder
    // and be a PDF with form fields.
    for (int applicationTypeIndex = 0; applicationTypeIndex < pageApplicationTypes.Count; applicationTypeIndex++)
    {
      string applicationType = pageApplicationTypes[applicationTypeIndex];
      List<XmlNode> nodes = pageRequirements[applicationType];
      for (int documentIndex = 0; documentIndex < nodes.Count; documentIndex++)
      {
        XmlNode xmlNodeDocumentWithError = nodes[documentIndex];
        string filename = XMLQuery.GetAttribute(xmlNodeDocumentWithError, StringTable.GetString(1595419048));
        string path = PathOptions.Combine(_ValidationFrame.Submission.RegionalBackboneFolder, filename);
        bool wasFileFound = FileSystemOptions.VerifyFileExists(path);
        if (wasFileFound)
        {
          // A fresh element from the same owner document is handed to the PDF wrapper along with
          // the path and sequence details.
          XmlElement nodeToFill = xmlNodeDocumentWithError.OwnerDocument.CreateElement(StringTable.GetString(1595411426));
          bool hasFormFields = false;
          try
          {
            // Any exception while opening the PDF or reading its fields is swallowed, which leaves
            // hasFormFields false and reports the file like one without form fields.
            XPDFDocument pdfDocument = new XPDFDocument(path, filename, nodeToFill, _Rule.sequenceInfo.applicationFolder, _Rule.sequenceInfo.sequenceNum);
            hasFormFields = pdfDocument.IsFormFieldExists();
          }
          catch
          {
          }
          bool hasErrorInEnvelopeXml = !hasFormFields;
          if (hasErrorInEnvelopeXml)
          {
            string result = StringTable.GetString(1595468107) + filename + StringTable.GetString(1595468128);
            AppendErrorMessage(crpRecordedDocs, result);
            // Both continue statements skip the missing-file message below, which only a file that
            // was not found reaches.
            continue;
          }
          continue;
        }
        // Reached only when the file does not exist at the combined path.
        string message = StringTable.GetString(1595468107) + filename + StringTable.GetString(1595468032);
        AppendErrorMessage(crpRecordedDocs, message);
      }
    }
    //
    for (int applicationTypeIndex = 0; applicationTypeIndex < pageApplicationTypes.Count; applicationTypeIndex++)
    {
      string applicationType = pageApplicationTypes[applicationTypeIndex];
      List<XmlNode> nodes = pageDocuments[applicationType];
      for (int documentIndex = 0; documentIndex < nodes.Count; documentIndex++)
      {
        XmlNode requirementNodeWithError = nodes[documentIndex];
        string filename = XMLQuery.GetAttribute(requirementNodeWithError, StringTable.GetString(1595419048));
        // A name missing from the default list is reported under application-number errors,
        // together with the parent application element name.
        bool isFileKnown = ContainsAnyItem(availableDocuments, filename);
        bool isFileUnknown = !isFileKnown;
        if (isFileUnknown)
        {
          string message = StringTable.GetString(1595468091) + filename + StringTable.GetString(1595468505) + requirementNodeWithError.ParentNode.Name;
          AppendErrorMessage(crpAppNumErrors, message);
        }
        else
        {
          // For a known name, the flag is true when the file name does not contain the type
          // suffix. This test is case-sensitive, unlike the lowercased match used when grouping,
          // and the true case reports a document error.
          bool isNameAppropriate = !filename.Contains(applicationType);
          if (isNameAppropriate)
          {
            string message = StringTable.GetString(1595468533) + filename + StringTable.GetString(1595468438) + requirementNodeWithError.ParentNode.Name;
            AppendErrorMessage(crpDocErrors, message);
          }
        }
      }
    }
    //
    bool isPhaseApplicationType1 = TextOption.TextEquals(_ValidationFrame.envelopeApplicationType, StringTable.GetString(1595468472)) || TextOption.TextEquals(_ValidationFrame.envelopeApplicationType, StringTable.GetString(1595468462));
    // Either condition exempts the envelope from the all-zero count check below.
    bool isPhaseScanningComplete = TextOption.TextEquals(_ValidationFrame.envelopeApplicationType, StringTable.GetString(1595419278)) && TextOption.TextEquals(_ValidationFrame.envelopeSubmissionType, StringTable.GetString(1595468372));
    int documentsStandardCount = 0;
    int documentsTCCount = 0;
    int documentsACCount = 0;
    // Because each type appears once in pageApplicationTypes, each count is assigned at most once;
    // types that never appeared keep their count of 0.
    for (int applicationTypeIndex = 0; applicationTypeIndex < pageApplicationTypes.Count; applicationTypeIndex++)
    {
      string applicationType = pageApplicationTypes[applicationTypeIndex];
      List<XmlNode> nodes = pageRequirements[applicationType];
      if (TextOption.TextEquals(applicationType, StringTable.GetString(1595455765)))
      {
        documentsStandardCount = nodes.Count;
      }
      if (TextOption.TextEquals(applicationType, StringTable.GetString(1595455854)))
      {
        documentsTCCount = nodes.Count;
      }
      if (TextOption.TextEquals(applicationType, StringTable.GetString(1595455744)))
      {
        documentsACCount = nodes.Count;
      }
    }
    // Confirm page counts are correct
    if (!isPhaseApplicationType1 && !isPhaseScanningComplete)
    {
      // Example: if none of the three types had a matching document, all three counts are 0 and
      // one missing-tag error is added, unless a phase flag applies.
      bool allEnvDocTagsZero = documentsTCCount == 0 && documentsStandardCount == 0 && documentsACCount == 0;
      if (allEnvDocTagsZero)
      {
        string docTagMissingError = StringTable.GetString(1595468360);
        AppendErrorMessage(crpReqErrors, docTagMissingError);
      }
    }
    //
    // Confirm environement parameter choices are correct
    List<string> applicationTypes = GetRequiredFileList(_ValidationFrame.envelopeApplicationType);
    //
    bool hasStandardDocs = applicationTypes.Contains(StringTable.GetString(1595455765));
    bool hasExhibitDocs = applicationTypes.Contains(StringTable.GetString(1595455854));
    //
    bool standardDocuments = hasStandardDocs && documentsTCCount > 0;
    if (standardDocuments)
    {
      string errorMessage = StringTable.GetString(1595468756) + _ValidationFrame.envelopeApplicationType + StringTable.GetString(1595468693);
      AppendErrorMessage(crpEnvDocsCount, errorMessage);
    }
    // The reverse case: an application type that requires the second category but has standard
    // documents gets a count error with the same suffix text.
    bool exhibitDocuments = hasExhibitDocs && documentsStandardCount > 0;
    if (exhibitDocuments)
    {
      string errorMessage = StringTable.GetString(1595468562) + _ValidationFrame.envelopeApplicationType + StringTable.GetString(1595468693);
      AppendErrorMessage(crpEnvDocsCount, errorMessage);
    }
  }
  /// <summary> Validate the envelope specification values. </summary>
  public void RemoveDuplicates(List<XmlNode> listOfNodes)
  {
    // Result nodes here are indexed from the handler's list in the same way as in ValidateDtd.
    Dictionary<string, XmlNode> dicNodes = IndexNodesByName(listOfNodes);
    XmlDocument docRegion = _ValidationFrame.Submission.docRegion;
    XmlDocument docAppLookup = ConfigUtil.GetAppSubTypeLookupXML();
    XmlNode docAppLookupRoot = docAppLookup.DocumentElement;
    // Two-step lookup: first the lookup child with a fixed attribute value, then inside it the
    // child whose attribute equals the submission's RegVersion.
    XmlNode docRegVersionRoot = XMLQuery.GetSingleChildWithAttribute(docAppLookupRoot, StringTable.GetString(1595422936), StringTable.GetString(1595437661), StringTable.GetString(1595466963));
    docRegVersionRoot = XMLQuery.GetSingleChildWithAttribute(docRegVersionRoot, StringTable.GetString(1595418391), StringTable.GetString(1595437661), _Rule.GetSubmissionFrame().Submission.RegVersion);
    //
    XmlNode appTypes = XMLQuery.GetSingleChild(docRegVersionRoot, StringTable.GetString(1595429615));
    XmlNode subTypesApp = XMLQuery.GetSingleChild(docRegVersionRoot, StringTable.GetString(1595429534));
    XmlNode subTypesSub = XMLQuery.GetSingleChild(docRegVersionRoot, StringTable.GetString(1595466968));
    //
    XmlNode first = XMLQuery.GetSingleChild(docAppLookupRoot, StringTable.GetString(1595466994));
    first = XMLQuery.GetSingleChild(first, StringTable.GetString(1595437787));
    XmlNode phase = XMLQuery.GetSingleChildWithAttribute(first, StringTable.GetString(1595467007), StringTable.GetString(1595437837), _Rule.GetSubmissionFrame().Submission.RegVersion);
    XmlNode transupdate = XMLQuery.GetSingleChildWithAttribute(first, StringTable.GetString(1595438032), StringTable.GetString(1595437837), _Rule.GetSubmissionFrame().Submission.RegVersion);
    //
    List<string> listNodeList = new List<string>();
    List<string> listString = new List<string>();
    List<string> listAAPCharacters = new List<string>();
    // Each dictionary is built from a node's attribute pairs and is used only for ContainsKey
    // membership tests.
    Dictionary<string, string> dicAppTypes = GetAttributePairs(appTypes);
    Dictionary<string, string> dicSubTypesApp = GetAttributePairs(subTypesApp);
    Dictionary<string, string> dicSubTypesSub = GetAttributePairs(subTypesSub);
    //
    XmlNode crpSequenceNumFormat = FindNodeByKey(dicNodes, StringTable.GetString(1595442078));
    XmlNode crpSequenceNumMismatch = FindNodeByKey(dicNodes, StringTable.GetString(1595442114));
    XmlNode crpAppNumErrors = FindNodeByKey(dicNodes, StringTable.GetString(1595449106));
    XmlNode crpAppNumFormat = FindNodeByKey(dicNodes, StringTable.GetString(1595449094));
    XmlNode crpMandatoryText = FindNodeByKey(dicNodes, StringTable.GetString(1595449146));
    XmlNode crpRequiredEntries = FindNodeByKey(dicNodes, StringTable.GetString(1595449134));
    XmlNode crpEntryList = FindNodeByKey(dicNodes, StringTable.GetString(1595447490));
    XmlNode crpNumberList = FindNodeByKey(dicNodes, StringTable.GetString(1595447542));
    XmlNode crpSubmissionTypeMissing = FindNodeByKey(dicNodes, StringTable.GetString(1595447530));
    XmlNode crpSubmissionTypeUnknown = FindNodeByKey(dicNodes, StringTable.GetString(1595447454));
    XmlNode crpContentTypeMissing = FindNodeByKey(dicNodes, StringTable.GetString(1595447474));
    XmlNode crpContentTypeUnknown = FindNodeByKey(dicNodes, StringTable.GetString(1595447462));
    XmlNode crpSubTypeMissing = FindNodeByKey(dicNodes, StringTable.GetString(1595447386));
    XmlNode crpSubTypeUnknown = FindNodeByKey(dicNodes, StringTable.GetString(1595447374));
    XmlNode crpCodeList = FindNodeByKey(dicNodes, StringTable.GetString(1595447394));
    XmlNode crpStatusText = FindNodeByKey(dicNodes, StringTable.GetString(1595447318));
    XmlNode crpEmailList = FindNodeByKey(dicNodes, StringTable.GetString(1595447306));
    XmlNode crpDocEnvelopDocList = FindNodeByKey(dicNodes, StringTable.GetString(1595447358));
    XmlNode crpCodeCombination = FindNodeByKey(dicNodes, StringTable.GetString(1595447762));
    XmlNode crpChildLeafReferences = FindNodeByKey(dicNodes, StringTable.GetString(1595447750));
    XmlNode crpLeafModuleAttributes = FindNodeByKey(dicNodes, StringTable.GetString(1595447802));
    XmlNode crpSequenceValueMatch = FindNodeByKey(dicNodes, StringTable.GetString(1595447790));
    XmlNode crpSequenceValues = FindNodeByKey(dicNodes, StringTable.GetString(1595447682));
    XmlNode crpAttributeList = FindNodeByKey(dicNodes, StringTable.GetString(1595447734));
    XmlNode crpListNodeList = FindNodeByKey(dicNodes, StringTable.GetString(1595447722));
    XmlNode crpListString = FindNodeByKey(dicNodes, StringTable.GetString(1595447646));
    XmlNode crpListAAPCharacters = FindNodeByKey(dicNodes, StringTable.GetString(1595447666));
    //
    XmlNode xmlNodeEnvelopAndCorrespondSpecification = XMLQuery.GetSingleChild(docRegion.DocumentElement, StringTable.GetString(1595425854));
    // All envelope values are read from a single specification element under the region document
    // root; list values keep every matching child.
    string applicationNumber = GetChildText(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595426210));
    string mandatoryText = GetChildText(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595466896));
    string statusText = GetChildText(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595466880));
    List<string> codeList = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595427650));
    string sequenceNum = GetChildText(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595437704));
    List<string> requiredEntries = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595426220));
    List<string> entryList = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595427213));
    List<string> numberList = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595426138));
    List<string> docEnvelopDocList = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595427219));
    List<string> subTypeAttributes = GetChildAttributes(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595426120), StringTable.GetString(1595437661));
    List<string> emailList = GetChildTexts(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595410587));
    XmlNode xmlNodeMainContent = XMLQuery.GetSingleChild(xmlNodeEnvelopAndCorrespondSpecification, StringTable.GetString(1595437573));
    string submissionType = XMLQuery.GetAttribute(xmlNodeMainContent, StringTable.GetString(1595437661));
    XmlNode transactionContent = XMLQuery.GetSingleChild(xmlNodeMainContent, StringTable.GetString(1595438032));
    string contentType = XMLQuery.GetAttribute(transactionContent, StringTable.GetString(1595437661));
    //
    _ValidationFrame.envelopeAppNumber = applicationNumber;
    _ValidationFrame.envelopeSubmissionType = submissionType;
    // The application number expected from the folder is the last entry of the application folder
    // path.
    string folderApplicationNumber = PathOptions.GetLowestPathEntry(_Rule.sequenceInfo.applicationFolder);
    string message;
    if (TextOption.IsEmpty(applicationNumber))
    {
      message = StringTable.GetString(1595466938);
      AppendMessage(crpAppNumErrors, message);
    }
    else
    {
      // The comparison is ordinal and case-sensitive: folder entry "123456" and envelope value
      // "123456" match, while surrounding whitespace would not.
      bool isAppNumOutOfSync = folderApplicationNumber != applicationNumber;
      if (isAppNumOutOfSync)
      {
        message = StringTable.GetString(1595466820) + folderApplicationNumber + StringTable.GetString(1595466852) + applicationNumber + StringTable.GetString(1595443591);
        AppendMessage(crpAppNumErrors, message);
      }
    }
    // The pattern is checked whether or not the number is empty, so an empty number can be
    // reported under both the missing and the format nodes.
    Regex validNumberRegex = new Regex(StringTable.GetString(1595466761));
    bool isAppNumValid = validNumberRegex.IsMatch(applicationNumber);
    if (!isAppNumValid)
    {
      message = StringTable.GetString(1595467223) + applicationNumber;
      AppendMessage(crpAppNumFormat, message);
    }
    if (TextOption.IsEmpty(mandatoryText))
    {
      message = StringTable.GetString(1595467151);
      AppendMessage(crpMandatoryText, message);
    }
    // Only the first required entry is tested for emptiness; later entries are not inspected.
    if (requiredEntries.Count == 0 || TextOption.IsEmpty(requiredEntries[0]))
    {
      message = StringTable.GetString(1595467103);
      AppendMessage(crpRequiredEntries, message);
    }
    // An empty list gives one message, and a non-empty list gives one message for each empty
    // entry, with the same text in both cases.
    if (entryList.Count == 0)
    {
      message = StringTable.GetString(1595467109);
      AppendMessage(crpEntryList, message);
    }
    else
    {
      foreach (string entry in entryList)
      {
        if (TextOption.IsEmpty(entry))
        {
          message = StringTable.GetString(1595467109);
          AppendMessage(crpEntryList, message);
        }
      }
    }
    // Number entries are optional. Each one present must be non-empty, 4 to 6 characters long and
    // parse as an int. For example, "12345" passes, "123" fails on length and "12a45" fails on
    // parsing.
    if (numberList.Count > 0)
    {
      foreach (string numberText in numberList)
      {
        if (TextOption.IsEmpty(numberText))
        {
          message = StringTable.GetString(1595467064);
          AppendMessage(crpNumberList, message);
        }
        else if (numberText.Length != 4 && numberText.Length != 5 && numberText.Length != 6)
        {
          message = StringTable.GetString(1595467470) + numberText;
          AppendMessage(crpNumberList, message);
        }
        else
        {
          int number = 0;
          // int.TryParse also accepts a leading sign, so a 5-character value such as "-1234"
          // passes this check.
          bool isNum = int.TryParse(numberText, out number);
          if (!isNum)
          {
            message = StringTable.GetString(1595467470) + numberText;
            AppendMessage(crpNumberList, message);
          }
        }
      }
    }
    string sequenceNum2 = _Rule.sequenceInfo.sequenceNum;
    // Compares the rule's sequence number with the envelope's ordinally; either being null while
    // the other is not also counts as a mismatch.
    bool notEqual = sequenceNum2 != sequenceNum;
    if (notEqual)
    {
      message = StringTable.GetString(1595467434) + sequenceNum2 + StringTable.GetString(1595467333) + sequenceNum + StringTable.GetString(1595443591);
      AppendMessage(crpSequenceNumMismatch, message);
    }
    // The sequence number must be exactly four digits, such as "0003". A null value or "03" fails
    // and is reported with the value as read.
    bool isSequenceNumValid = sequenceNum != null && sequenceNum.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(sequenceNum);
    if (!isSequenceNumValid)
    {
      message = StringTable.GetString(1595467284) + sequenceNum + StringTable.GetString(1595467314);
      AppendMessage(crpSequenceNumFormat, message);
    }
    // The sequence lookup by leaf title runs only for a well-formed number, so a malformed one
    // never reaches the locator.
    if (isSequenceNumValid)
    {
      string sequenceFolder = null;
      _DocumentLocator.FindSequenceByLeafTitle(sequenceNum, out sequenceFolder);
    }
    foreach (string docString in docEnvelopDocList)
    {
      string docstring = docString;
      // Each referenced sequence must be four digits. A well-formed reference is then compared
      // numerically with the current sequence folder name.
      bool docstringHasNumLen = docstring != null && docstring.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(docstring);
      bool docstringHasInvNumLen = !docstringHasNumLen;
      if (docstringHasInvNumLen)
      {
        message = StringTable.GetString(1595467731) + docstring + StringTable.GetString(1595467314);
        AppendMessage(crpDocEnvelopDocList, message);
      }
      else
      {
        // Example: reference "0007" against folder "0005" gives 7 > 5 and is reported, while
        // "0005" itself is allowed.
        bool hasMatch = int.Parse(docstring) > int.Parse(_ValidationFrame.Submission.SequenceFolderName);
        if (hasMatch)
        {
          message = StringTable.GetString(1595467731) + docstring + StringTable.GetString(1595467763) + _ValidationFrame.Submission.SequenceFolderName + StringTable.GetString(1595443591);
          AppendMessage(crpDocEnvelopDocList, message);
        }
      }
    }
    if (emailList.Count > 0)
    {
      foreach (string email in emailList)
      {
        // Each address is checked on its own, so every invalid address produces its own message.
        bool isEmailInvalid = !TextOption.IsValidEmail(email);
        if (isEmailInvalid)
        {
          message = StringTable.GetString(1595467673) + email;
          AppendMessage(crpEmailList, message);
        }
      }
    }
    // The status must equal one of three values with exact case; any other value, including an
    // empty one, is reported.
    bool isStatusUnknown = !TextOption.TextEqualsWithCase(statusText, StringTable.GetString(1595467707)) && !TextOption.TextEqualsWithCase(statusText, StringTable.GetString(1595467695)) && !TextOption.TextEqualsWithCase(statusText, StringTable.GetString(1595467586));
    if (isStatusUnknown)
    {
      message = StringTable.GetString(1595467599) + statusText;
      AppendMessage(crpStatusText, message);
    }
    // Only the first sub-type attribute is checked. It is missing when the list is empty or its
    // first item is empty, and unknown when it is not a key of the sub-type lookup.
    if (subTypeAttributes.Count == 0 || TextOption.IsEmpty(subTypeAttributes[0]))
    {
      message = StringTable.GetString(1595467631);
      AppendMessage(crpSubTypeMissing, message);
    }
    else if (!dicSubTypesApp.ContainsKey(subTypeAttributes[0]))
    {
      message = StringTable.GetString(1595467559) + subTypeAttributes[0];
      AppendMessage(crpSubTypeUnknown, message);
    }
    if (TextOption.IsEmpty(submissionType))
    {
      message = StringTable.GetString(1595465955);
      AppendMessage(crpSubmissionTypeMissing, message);
    }
    else if (!dicAppTypes.ContainsKey(submissionType))
    {
      message = StringTable.GetString(1595465911) + submissionType;
      AppendMessage(crpSubmissionTypeUnknown, message);
    }
    if (TextOption.IsEmpty(contentType))
    {
      message = StringTable.GetString(1595465807);
      AppendMessage(crpContentTypeMissing, message);
    }
    else if (!dicSubTypesSub.ContainsKey(contentType))
    {
      message = StringTable.GetString(1595465738) + contentType;
      AppendMessage(crpContentTypeUnknown, message);
    }
    // An empty code list is reported once; otherwise each code is checked on its own.
    if (codeList.Count <= 0)
    {
      message = StringTable.GetString(1595466181);
      AppendMessage(crpCodeList, message);
    }
    else
    {
      foreach (string code in codeList)
      {
        if (TextOption.IsEmpty(code))
        {
          message = StringTable.GetString(1595466181);
          AppendMessage(crpCodeList, message);
        }
        else
        {
          // A code is known when it starts with any of the eight configured prefixes; the two
          // statements are one OR split over two lines.
          bool isCodeKnown = code.StartsWith(StringTable.GetString(1595466141)) || code.StartsWith(StringTable.GetString(1595466122)) || code.StartsWith(StringTable.GetString(1595466163));
          isCodeKnown = isCodeKnown || (code.StartsWith(StringTable.GetString(1595466168)) || code.StartsWith(StringTable.GetString(1595466145)) || code.StartsWith(StringTable.GetString(1595466158)) || code.StartsWith(StringTable.GetString(1595466071)) || code.StartsWith(StringTable.GetString(1595466076)));
          if (!isCodeKnown)
          {
            message = StringTable.GetString(1595466053) + code;
            AppendMessage(crpCodeList, message);
          }
        }
      }
      // The combination check runs only for two or more codes; a single code never reaches it.
      if (codeList.Count > 1)
      {
        List<string> codePrefixes = new List<string>();
        foreach (string code in codeList)
        {
          // Codes shorter than two characters add no prefix, so they drop out of the combination.
          if (code != null && code.Length >= 2)
          {
            codePrefixes.Add(code.Substring(0, 2));
          }
        }
        // Sorting makes the combination independent of code order, so the same codes in any order
        // build the same string.
        codePrefixes.Sort();
        string combination = string.Empty;
        foreach (string codePrefix in codePrefixes)
        {
          combination = combination + StringTable.GetString(1595420148) + codePrefix;
        }
        // The prefixes are joined with a table string in front of each, then any leading or
        // trailing commas are trimmed from the result.
        combination = combination.Trim(new char[] { ',' });
        List<string> allowedCombinations = new List<string>();
        allowedCombinations.Add(StringTable.GetString(1595465995));
        allowedCombinations.Add(StringTable.GetString(1595466042));
        allowedCombinations.Add(StringTable.GetString(1595466021));
        allowedCombinations.Add(StringTable.GetString(1595466449));
        allowedCombinations.Add(StringTable.GetString(1595466432));
        bool isCombinationAllowed = false;
        foreach (string allowedCombination in allowedCombinations)
        {
          // Uses substring containment: a combination is allowed when it appears anywhere inside
          // one of the listed allowed strings, so a contiguous part of an allowed combination also
          // passes.
          isCombinationAllowed = allowedCombination.Contains(combination);
          if (isCombinationAllowed)
          {
            break;
          }
        }
        if (!isCombinationAllowed)
        {
          message = StringTable.GetString(1595466483) + combination + StringTable.GetString(1595466479);
          AppendMessage(crpCodeCombination, message);
        }
      }
    }
    // The child leaf reference check runs here for one particular submission type, or at the later
    // branch for one content type with any other submission type. It therefore runs at most once.
    if (TextOption.TextEquals(submissionType, StringTable.GetString(1595466240)))
    {
      CheckChildLeafReferences(crpChildLeafReferences);
    }
    if (TextOption.TextEquals(contentType, StringTable.GetString(1595466294)))
    {
      CheckLeafModuleAttributes(crpLeafModuleAttributes);
    }
    // For this content type and any other submission type, the sequence match and child leaf
    // reference results both go to the sequence-value-match node.
    if (TextOption.TextEquals(contentType, StringTable.GetString(1595466294)) && !TextOption.TextEquals(submissionType, StringTable.GetString(1595466240)))
    {
      CheckRegionSequenceValueMatch(crpSequenceValueMatch, submissionType, docEnvelopDocList);
      CheckChildLeafReferences(crpSequenceValueMatch);
    }
    // The sequence values check runs for every envelope, whatever its types.
    CheckRegionSequenceValues(crpSequenceValues, submissionType, docEnvelopDocList);
    // Picks the transaction-update child whose attribute matches the content type, for the
    // attribute list check.
    XmlNode transupdateContent = XMLQuery.GetSingleChildWithAttribute(transupdate, StringTable.GetString(1595419208), StringTable.GetString(1595437661), contentType);
    CheckAttributeListContains(crpAttributeList, transupdateContent, submissionType, contentType);
    // Fills the three lists from the phase node for the submission type; each list is then
    // reported to its own node with its own label.
    CollectRegionNodeNames(submissionType, phase, listNodeList, listString, listAAPCharacters);
    ReportListedItems(crpListNodeList, listNodeList, StringTable.GetString(1595466276), submissionType);
    ReportListedItems(crpListString, listString, StringTable.GetString(1595466711), submissionType);
    ReportListedItems(crpListAAPCharacters, listAAPCharacters, StringTable.GetString(1595466694), submissionType);
  }
}
