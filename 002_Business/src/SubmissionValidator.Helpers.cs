using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
    #region Node Creation
    /// <summary>
    /// Appends an action-request element whose category attribute depends on the severity. Only the
    /// four validation-style severities also get a reference attribute, with a null id written as
    /// an empty string. Any other severity falls through to the page-number category and gets no
    /// reference. A null node does nothing.
    /// </summary>
    private void AppendRuleNode(XmlNode node, string text, MessageSeverity option, string id)
    {
        if (node != null)
        {
            XmlElement actionRequestElement = node.OwnerDocument.CreateElement(XMLElementName.ACTIONREQUEST);
            actionRequestElement.SetAttribute(XMLAttribute.TEXT, text);
            if (option == MessageSeverity.SendAckMessages)
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_OPT_SEND_ACK_MSGS);
            }
            else if (option == MessageSeverity.ValidationChecks)
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_OPT_VALIDAT_CHKS);
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_REF, id ?? string.Empty);
            }
            else if (option == MessageSeverity.FailedValidation)
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_OPT_FAILD_VAL);
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_REF, id ?? string.Empty);
            }
            else if (option == MessageSeverity.AdditionalDocument)
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_VALIDAT_ADDIT_DOC);
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_REF, id ?? string.Empty);
            }
            else if (option == MessageSeverity.NonConformance)
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_OPT_NON_CONF_SOFTWR);
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_REF, id ?? string.Empty);
            }
            else
            {
                actionRequestElement.SetAttribute(XMLAttribute.FDA_ACTIONREQUEST_CATEGORY, ConstNamingConv.BL_PAGE_NUM);
            }
            node.AppendChild(actionRequestElement);
        }
    }
    private void AppendNumberedEntry(XmlNode node, string text)
    {
        if (node != null)
        {
            // Numbers the entry by how many children the node's last child already holds, so its
            // third entry gets the prefix "3" plus the separator. The node must already have a
            // last child, or this throws.
            text = (node.LastChild.ChildNodes.Count + 1).ToString() + ConstNamingConv.BL_SPACE + text;
            XmlElement textNode = node.OwnerDocument.CreateElement(XMLElementName.MATERIALSHIPPED);
            textNode.SetAttribute(XMLAttribute.TEXT, text);
            node.LastChild.AppendChild(textNode);
        }
    }
    /// <summary>
    /// Validates the file against its DTD and writes one error message per non-blank line of the
    /// validator's text. The validation result itself is not used here, only the error text.
    /// </summary>
    private int ValidateAndReportErrors(string message, XmlNode node)
    {
        int linesWritten = 0;
        XMLValidator validator = new XMLValidator();
        bool retVal = validator.ValidateXMLConfirmsToDTD(message);
        string responseText = validator.validationError;
        string[] textSegments = responseText.Split('\n');

        for (int segmentIdx = 0; segmentIdx < textSegments.Length; segmentIdx++)
        {
            string textSegment = textSegments[segmentIdx].Trim();

            string lowestPath = PathOptions.GetLowestPathEntry(GetSubmissionContext().sequenceInfo.applicationFolder);
            // The path shown is cut down to start at the lowest folder of the application folder,
            // so messages stay short.
            textSegment = "Error at Root node 'n256_assembled_submission_unit', " + textSegment + " Message Id : [" + PathOptions.GetFilePathStartingFromSubFolder(message, lowestPath);

            if (textSegments[segmentIdx].Trim() != String.Empty)
            {
                AppendMessageElement(node, textSegment, MessageSeverity.Error, null);
                // Returns the index after the last non-blank segment, not how many messages were
                // written. For segments "a", "", "b", "" it returns 3.
                linesWritten = segmentIdx + 1;
            }
        }

        return linesWritten;
    }
    #endregion

    #region Validations
    /// <summary>
    /// Accepts only an 8-digit yyyymmdd string that forms a real calendar date. For example,
    /// "20240230" fails because the DateTime constructor throws, and the catch turns that into
    /// false. Null, empty or non-digit input also returns false.
    /// </summary>
    private bool IsValidDateString(string confirmationNumber)
    {
        bool retVal = false;

        if (!TextOption.IsEmpty(confirmationNumber))
        {
            if(confirmationNumber.Length == 8)
            {
                try
                {
                    char[] all = confirmationNumber.ToCharArray();

                    bool digits = true;
                    for (int idx = 0; idx < all.Length; idx++)
                    {
                        char iChar = all[idx];
                        digits = digits && (Char.IsDigit(iChar));
                        if (!digits)
                        {
                            break;
                        }
                    }

                    if(digits)
                    {
                        Int32 allDigit = Int32.Parse(confirmationNumber);
                        string dateYear = confirmationNumber.Substring(0, 4);
                        string dateMonth = confirmationNumber.Substring(4, 2);
                        string dateDay = confirmationNumber.Substring(6, 2);
                        int yr = Int32.Parse(dateYear);
                        int mnth = Int32.Parse(dateMonth);
                        int dy = Int32.Parse(dateDay);
                        DateTime date = new DateTime(yr, mnth, dy);
                        retVal = true;
                    }
                }
                catch{}
            }
        }

        return retVal;
    }
    /// <summary>
    /// True only when the submitted version is strictly greater than the loaded one. Equal versions
    /// return false.
    /// </summary>
    internal static bool IsGreaterVersion(string submittedNumber, string loadNumber)
    {
        List<string> loadParts = TextOption.ParseStringComponentsFromDelimeter(loadNumber, ConstNamingConv.BL_DECIMA, false);
        List<string> submitParts = TextOption.ParseStringComponentsFromDelimeter(submittedNumber, ConstNamingConv.BL_DECIMA, false);
        bool isOlder = false;
        for (int idx = 0; idx < Math.Max(loadParts.Count, submitParts.Count); idx++)
        {
            decimal loadRoot = idx < loadParts.Count ? Convert.ToDecimal(loadParts[idx]) : 0;
            decimal submitRoot = idx < submitParts.Count ? Convert.ToDecimal(submitParts[idx]) : 0;
            if (submitRoot != loadRoot)
            {
                isOlder = submitRoot > loadRoot;
                break;
            }
        }
        return isOlder;
    }
    /// <summary>
    /// Returns all children ordered by their attribute value, lower-cased and trimmed, with the
    /// groups sorted by that value. Nodes within a group keep their document order, so the result
    /// is a stable grouping.
    /// </summary>
    private List<XmlNode> GroupChildNodesByAttribute(XmlNode parentNode, string attributeName)
    {
        List<XmlNode> finalGroup = new List<XmlNode>();
        Dictionary<string, List<XmlNode>> groupLists = new Dictionary<string, List<XmlNode>>();
        List<string> extractValues = new List<string>();

        for (int netIdx = 0; netIdx < parentNode.ChildNodes.Count; netIdx++)
        {
            XmlNode iNode = parentNode.ChildNodes[netIdx];
            string alpha = XMLQuery.GetAttribute(iNode, attributeName);
            alpha = alpha.ToLower().Trim();

            List<XmlNode> allNodesWithAttr = null;
            if (groupLists.ContainsKey(alpha))
            {
                allNodesWithAttr = groupLists[alpha];
            }
            else
            {
                allNodesWithAttr = new List<XmlNode>();
                groupLists.Add(alpha, allNodesWithAttr);

                extractValues.Add(alpha);
            }

            allNodesWithAttr.Add(iNode);
        }

        extractValues.Sort();

        for (int firstIdx = 0; firstIdx < extractValues.Count; firstIdx++)
        {
            string first = extractValues[firstIdx];
            List<XmlNode> foundNodes = groupLists[first];
            for (int netIdx = 0; netIdx < foundNodes.Count; netIdx++)
            {
                XmlNode idx = foundNodes[netIdx];
                finalGroup.Add(idx);
            }
        }

        return finalGroup;
    }
    /// <summary>
    /// Turns a date such as "2024-05-17" into day, then year, then month, each formatted with the
    /// dot format. The separators "-" and "," are first folded into "/". Anything other than
    /// exactly three parts, or a non-numeric year or month, gives an empty string.
    /// </summary>
    public string NormalizeDateText(string fileName)
    {
        string ftype = string.Empty;

        try
        {
            if (!TextOption.IsEmpty(fileName))
            {
                fileName = fileName.Trim();
                fileName = fileName.Replace('-', '/');
                fileName = fileName.Replace(',', '/');

                List<string> filetype = TextOption.ParseStringComponentsFromDelimeter(fileName, ConstNamingConv.BL_FORWARD_SLASH, false);
                if(filetype.Count == 3)
                {
                    int year = int.Parse(filetype[0]);
                    int month = int.Parse(filetype[1]);
                    ftype = filetype[2] + year.ToString(ConstNamingConv.BL_DOT) + month.ToString(ConstNamingConv.BL_DOT);
                }
            }
        }
        catch{}

        return ftype;
    }
    /// <summary>
    /// The first argument plays no part in the result.
    /// </summary>
    private bool AreBothNonEmpty(string modifyDocument, string rootName, string attributeName)
    {
        bool affected = false;

        if (!TextOption.IsEmpty(rootName) && !TextOption.IsEmpty(attributeName))
        {
            affected = true;
        }

        return affected;
    }
    /// <summary>
    /// Finds text by string position in the serialized XML, not by DOM navigation. It takes the
    /// first matching tag before the child-root marker, then returns what lies between its first
    /// slash and last slash. If the marker is absent, Substring throws and the catch returns an
    /// empty string.
    /// </summary>
    private string ExtractRootElementValue(XmlDocument doc)
    {
        string retVal = string.Empty;

        try
        {
            string allLines = doc.OuterXml;
            string idOfUniqueChild = ConstNamingConv.BL_CHILD_ROOT;
            int endPos = allLines.IndexOf(idOfUniqueChild);
            string finLines = allLines.Substring(0, endPos);
            endPos = finLines.IndexOf(ConstNamingConv.ELEMENT_ICHAR);

            if (endPos > 0)
            {
                string forwardLines = finLines.Substring(endPos);
                endPos = forwardLines.IndexOf(XMLElementName.ELEMENTCLOSE);

                if (endPos > 0)
                {
                    string elementTag = forwardLines.Substring(0, endPos);
                    endPos = elementTag.IndexOf(ConstNamingConv.BL_FORWARD_SLASH);
                    if (endPos > 0)
                    {
                        string endTag = elementTag.Substring(endPos + 1);
                        endPos = endTag.LastIndexOf(ConstNamingConv.BL_FORWARD_SLASH);
                        if (endPos > 0)
                        {
                            retVal = endTag.Substring(0, endPos);
                        }
                    }
                }
            }
        }
        catch
        {
        }

        return retVal;
    }
    /// <summary>
    /// Same scan as the method above, except the value starts after the first ".//" in the tag
    /// rather than after the first slash.
    /// </summary>
    private string ExtractNestedElementValue(XmlDocument doc)
    {
        string retVal = string.Empty;

        try
        {
            string allLines = doc.OuterXml;
            string idOfUniqueChild = ConstNamingConv.BL_CHILD_ROOT;
            int endPos = allLines.IndexOf(idOfUniqueChild);
            string finLines = allLines.Substring(0, endPos);
            endPos = finLines.IndexOf(ConstNamingConv.ELEMENT_ICHAR);

            if (endPos > 0)
            {
                string forwardLines = finLines.Substring(endPos);
                endPos = forwardLines.IndexOf(XMLElementName.ELEMENTCLOSE);

                if (endPos > 0)
                {
                    string elementTag = forwardLines.Substring(0, endPos);
                    string pattern = ".//";
                    endPos = elementTag.IndexOf(pattern);
                    if (endPos > 0)
                    {
                        string forSlash = elementTag.Substring(endPos + pattern.Length);
                        endPos = forSlash.LastIndexOf(ConstNamingConv.BL_FORWARD_SLASH);
                        if (endPos > 0)
                        {
                            retVal = forSlash.Substring(0, endPos);
                        }
                    }
                }
            }
        }
        catch
        {
        }

        return retVal;
    }
    private string ReadFileTitleText(string filePath)
    {
        string ectdVersion = string.Empty;

        try
        {
            FileStream file = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read); // Open the file
            long bytes = file.Length; // Get the length in bytes
            BinaryReader reader = new BinaryReader(file); // Create a binary reader for the file
            // The cast to int limits this to files under 2 GB.
            byte[] b = reader.ReadBytes((int)bytes); // Read all the bytes

            Encoding enc = Encoding.ASCII; // Encode them to ASCII (characters are in normal ASCII encoding)
            // Reading as ASCII turns any non-ASCII bytes into '?'. Only the ASCII version marker
            // needs to survive.
            string fileContents = enc.GetString(b); // Turn the binary data into an actual string type
            file.Close(); // Close the file
            file.Dispose(); 

            // Takes 60 characters from the version marker onward, then strips quotes, the marker
            // name and dots. For example, "3.2" becomes "32". If the marker is missing, or fewer
            // than 60 characters follow it, this throws and the method returns an empty string.
            string olivingTheDream = fileContents.Substring(fileContents.IndexOf(XMLElementName.dtdversion), 60).Trim().Replace(ConstNamingConv.QUOTE, string.Empty);
            ectdVersion = olivingTheDream.ToLower().Replace(XMLElementName.dtdversion.ToLower(), string.Empty);
            ectdVersion = ectdVersion.Replace(ConstNamingConv.BL_DECIMA, string.Empty);
        }
        catch (Exception)
        {
        }

        return ectdVersion;
    }
    #endregion

    #region Page Numbers
    private List<string> GetStandardCodes()
    {
        List<string> allRoot = new List<string>();
        string edtdVersion = string.Empty;
        bool modified = true;

        allRoot.Add(ConstNamingConv.BL_LETTERED_CHK);
        allRoot.Add(ConstNamingConv.BL_COVER_LNK);
        allRoot.Add(ConstNamingConv.BL_HEAD);
        allRoot.Add(ConstNamingConv.BL_SUPPORTTING_DOC);
        allRoot.Add(ConstNamingConv.BL_APP_IDENITY);
        allRoot.Add(ConstNamingConv.BL_CN_EL);
        allRoot.Add(ConstNamingConv.BL_STRUCTURED_SB);

        return allRoot;
    }
    /// <summary>
    /// Lists the sections required for each recognised document type. Any other type gets an empty
    /// list.
    /// </summary>
    private List<string> GetSectionsForType(string rootName)
    {
        List<string> byList = new List<string>();
        string edtdVersion = string.Empty;
        bool modified = true;

        if (TextOption.TextEquals(rootName, ConstNamingConv.BL_COMPLETE_RE))
        {
            byList.Add(ConstNamingConv.BL_COVER_LNK);
            byList.Add(ConstNamingConv.BL_CN_EL);
            byList.Add(ConstNamingConv.BL_LETTERED_HD);
            byList.Add(ConstNamingConv.BL_SUPPORTTING_DOC);
            byList.Add(ConstNamingConv.BL_HEAD);
        }
        else if (TextOption.TextEquals(rootName, ConstNamingConv.BL_SEQUENED_RE))
        {
            byList.Add(ConstNamingConv.BL_COVER_LNK);
            byList.Add(ConstNamingConv.BL_HEAD);
            byList.Add(ConstNamingConv.BL_SUPPORTTING_DOC);
        }
        else if (TextOption.TextEquals(rootName, ConstNamingConv.BL_LETTER_HD))
        {
            byList.Add(ConstNamingConv.BL_COVER_LNK);
            byList.Add(ConstNamingConv.BL_HEAD);
            byList.Add(ConstNamingConv.BL_SUPPORTTING_DOC);
        }
        else if (TextOption.TextEquals(rootName, ConstNamingConv.BL_COVER_LT))
        {
            byList.Add(ConstNamingConv.BL_LETTERED_CHK);
            byList.Add(ConstNamingConv.BL_LETTERED_HD);
            byList.Add(ConstNamingConv.BL_STRUCTURED_SB);
            byList.Add(ConstNamingConv.BL_SUPPORTTING_DOC);
        }

        return byList;
    }
    private bool ContainsAnyEntry(List<string> list, string rootName)
    {
        bool isPresent = false;

        for (int idx = 0; idx < list.Count; idx++)
        {
            string found = list[idx];
            // This is a substring test on rootName, not an equality test, so any entry contained
            // in the name counts as a match.
            if (rootName.Contains(found))
            {
                isPresent = true;
                break;
            }
        }

        return isPresent;
    }
    #endregion
}
