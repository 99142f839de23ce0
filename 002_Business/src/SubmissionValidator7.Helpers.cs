using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


using System.Text.RegularExpressions;

using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// Joins every component after the first into one run of digits and keeps a single decimal point after
    /// the first, then converts the result to decimal; for "3.1.2" the text becomes "3.12".
    /// </summary>
    private decimal ParseComponentsToDecimal(string rootItemNumber)
    {
        decimal volSequenceNumber = 0;

        List<string> itemComps = TextOption.ParseStringComponentsFromDelimeter(rootItemNumber, ".", false);

        string volMajorityItemNumber = string.Empty;

        // When no components come back, the method returns 0, so 0 cannot be told apart from a
        // parse that yielded nothing.
        if (itemComps.Count > 0)
        {
            string vols = rootItemNumber;
            for (int ix = 1; ix < itemComps.Count; ix++)
            {
                volMajorityItemNumber += itemComps[ix];
            }

            vols = itemComps[0] + "." + volMajorityItemNumber;

            // Convert.ToDecimal throws on malformed text, and nothing here catches it, so the
            // exception reaches the caller.
            volSequenceNumber = System.Convert.ToDecimal(vols, System.Globalization.CultureInfo.InvariantCulture);
        }

        return volSequenceNumber;
    }


    private List<string> GetDefaultFieldNames()
    {
        List<string> itemNumberRootElems = new List<string>();

        itemNumberRootElems.Add("chapter");
        itemNumberRootElems.Add("book");
        itemNumberRootElems.Add("article");
        itemNumberRootElems.Add("presentation");
        itemNumberRootElems.Add("interview");
        itemNumberRootElems.Add("diagnosis");
        itemNumberRootElems.Add("dosage");

        return itemNumberRootElems;
    }



    private List<string> GetFieldNamesForType(string lhsRootElement)
    {
        List<string> viableRootElems = new List<string>();


        if (TextOption.TextEquals(lhsRootElement, "chapter"))
        {
            viableRootElems.Add("book");
            viableRootElems.Add("diagnosis");
            viableRootElems.Add("volume");
            viableRootElems.Add("presentation");
            viableRootElems.Add("article");
        }
        else if (TextOption.TextEquals(lhsRootElement, "thematic-section"))
        {
            viableRootElems.Add("book");
            viableRootElems.Add("article");
            viableRootElems.Add("presentation");
        }
        else if (TextOption.TextEquals(lhsRootElement, "clinical-significance"))
        {
            viableRootElems.Add("book");
            viableRootElems.Add("article");
            viableRootElems.Add("presentation");
        }
        else if (TextOption.TextEquals(lhsRootElement, "image-and-video"))
        {
            viableRootElems.Add("chapter");
            viableRootElems.Add("edition");
            viableRootElems.Add("dosage");
            viableRootElems.Add("issue");
        }
        
        
        return viableRootElems;
    }

   
    private bool ContainsAnyOf(List<string> filteredValues, string ichType)
    {
        bool success = false;
        for (int ix = 0; ix < filteredValues.Count; ix++)
        {
            string tempMetadata = filteredValues[ix];
            if (ichType.Contains (tempMetadata) == true)
            {
                success = true;
                break;
            }
        }
        return success;
    }

    
    /// <summary>
    /// Method used to validate numeric date fields within
    /// a single date string in the form 10-02-2008.
    /// </summary>
    /// <param name="dateComponents">Input date as a text string.</param>
    /// <returns>The year followed by the two-digit first and second components, or an empty string.</returns>
    public string FormatDateString(string dateComponents)
    {
        string dateText = string.Empty;
        try
        {
            if (TextOption.IsEmpty (dateComponents) == false)
            {
                dateComponents = dateComponents.Trim ();
                // Hyphens and commas are both mapped to slashes so that a single split on "/"
                // handles all three separators.
                string tempDate = dateComponents.Replace ('-', '/');
                tempDate = tempDate.Replace (',', '/');
                List<string> dateComps = TextOption.ParseStringComponentsFromDelimeter (tempDate, "/", false);
                // Only exactly three components are accepted; any other count returns an empty
                // string.
                if (dateComps.Count == 3)
                {
                    int ia = int.Parse (dateComps[0]);
                    int ib = int.Parse (dateComps[1]);
                    dateText = dateComps[2] + ia.ToString ("00") + ib.ToString ("00");
                }
            }
        }
        catch
        {
        }

        return dateText;
    }   // end function: FormatDateString ()

    private bool AreBothNonEmpty(string fieldName, string lhsValue, string rhsValue)
    {
        bool success = false;
        if ((TextOption.IsEmpty (lhsValue) == false) && (TextOption.IsEmpty (rhsValue) == false))
        {
            success = true;
        }
        return success;
    }   // end function: AreBothNonEmpty ()

    /// <summary>
    /// Takes the text between the first and last "VALUE_DELIMITER" inside the
    /// SEGMENT_START..SEGMENT_END span, searching only before "HEADER_END" in the serialised
    /// document.
    /// </summary>
    private string ExtractFirstSegment(XmlDocument sourceDoc)
    {
        string segmentText = string.Empty;
        try
        {
            string docText = sourceDoc.OuterXml;
            string headerEnd = "HEADER_END";
            int location = docText.IndexOf (headerEnd);
            // When HEADER_END is absent, IndexOf gives -1 and Substring throws; the catch below
            // then yields an empty string.
            string headerText = docText.Substring (0, location);
            location = headerText.IndexOf ("SEGMENT_START");
            // A match at index 0 is treated as not found because the test is greater than zero.
            if (location > 0)
            {
                string segmentStart = headerText.Substring (location);
                location = segmentStart.IndexOf ("SEGMENT_END");
                if (location > 0)
                {
                    string segmentBody = segmentStart.Substring (0, location);
                    location = segmentBody.IndexOf ("VALUE_DELIMITER");
                    if (location > 0)
                    {
                        string valueText = segmentBody.Substring (location + 1);
                        location = valueText.LastIndexOf ("VALUE_DELIMITER");
                        if (location > 0)
                        {
                            segmentText = valueText.Substring (0, location);
                        }
                    }
                }
            }
        }
        catch
        {
        }

        return segmentText;
    }   // end function: ExtractFirstSegment ()

    /// <summary>
    /// Same search as ExtractFirstSegment, but it starts at "TAG_START" and takes the value after
    /// the full "TAG_PREFIX" text.
    /// </summary>
    private string ExtractSegmentAfterTag(XmlDocument sourceDoc)
    {
        string segmentText = string.Empty;
        try
        {
            string docText = sourceDoc.OuterXml;
            string headerEnd = "HEADER_END";
            int location = docText.IndexOf (headerEnd);
            string headerText = docText.Substring (0, location);
            location = headerText.IndexOf ("TAG_START");
            if (location > 0)
            {
                string segmentStart = headerText.Substring (location);
                location = segmentStart.IndexOf ("SEGMENT_END");
                if (location > 0)
                {
                    string segmentBody = segmentStart.Substring (0, location);
                    string tagPrefix = "TAG_PREFIX";
                    location = segmentBody.IndexOf (tagPrefix);
                    if (location > 0)
                    {
                        string valueText = segmentBody.Substring (location + tagPrefix.Length);
                        location = valueText.LastIndexOf ("VALUE_DELIMITER");
                        if (location > 0)
                        {
                            segmentText = valueText.Substring (0, location);
                        }
                    }
                }
            }
        }
        catch
        {
        }

        return segmentText;
    }   // end function: ExtractSegmentAfterTag ()


    /// <summary>
    /// Returns true when the list is null or empty, or when any entry is empty; returns false only
    /// when every entry has text.
    /// </summary>
    private bool BuildNodeIndex(List<string> fieldValues)
    {
        bool success = false;
        if ((fieldValues == null) || (fieldValues.Count <= 0))
        {
            success = true;
        }
        else
        {
            success = false;
            for (int ix = 0; ix < fieldValues.Count; ix++)
            {
                string fieldValue = fieldValues[ix];
                if (TextOption.IsEmpty (fieldValue) == true)
                {
                    success = true;
                    break;
                }
            }
        }

        return success;
    }


    /// <summary>
    /// Returns null when no child matches the xpath, which is different from a matching child with
    /// empty text.
    /// </summary>
    private string GetChildText(XmlNode rootNode, string xpath)
    {
        string nodeText = null;

        XmlNode removeNode = XMLQuery.GetSingleChild (rootNode, xpath);
        if (removeNode != null)
        {
            nodeText = removeNode.InnerText;
        }
        return nodeText;
    }   // end function: GetChildText ()

    private List<string> GetChildTexts(XmlNode rootNode, string xpath)
    {
        List<string> nodeText = new List<string> ();
        List<XmlNode> removeNodes = XMLQuery.GetMultipleChildren (rootNode, xpath);
        for (int ix = 0; ix < removeNodes.Count; ix++)
        {
            XmlNode tempNode = removeNodes[ix];
            string chapterLoc = tempNode.InnerText;
            nodeText.Add (chapterLoc);
        }
        return nodeText;
    }   // end function: GetChildTexts ()

    private List<string> GetChildAttributes(XmlNode rootNode, string elemName, string attribName)
    {
        List<string> attributeValues = new List<string> ();
        List<XmlNode> removeNodes = XMLQuery.GetMultipleChildren (rootNode, elemName);
        for (int ix = 0; ix < removeNodes.Count; ix++)
        {
            XmlNode tempNode = removeNodes[ix];
            string chapterLoc = XMLQuery.GetAttribute (tempNode, attribName);
            attributeValues.Add (chapterLoc);
        }
        return attributeValues;
    }   // end function: GetChildAttributes ()

    /// <summary>
    /// Obtains the child nodes of the given node, grouped by the
    /// lower-cased value of the given attribute and ordered by that value.
    /// </summary>
    /// <param name="rootNode">Parent node of which children are assessed for every element.</param>
    /// <param name="attribName">Attribute to compose by.</param>
    private List<XmlNode> GroupChildrenByAttribute(XmlNode rootNode, string attribName)
    {
        Dictionary<string, List<XmlNode>> nodeList = new Dictionary<string,List<XmlNode>> ();
        List<string> strize = new List<string> ();

        for (int ix = 0; ix < rootNode.ChildNodes.Count; ix++)
        {
            XmlNode tempNode = rootNode.ChildNodes[ix];

            string stamp = XMLQuery.GetAttribute (tempNode, attribName);
            // Trimming and lower-casing here make "A " and "a" fall into one group.
            stamp = stamp.ToLower ().Trim ();
            List<XmlNode> customItems = null;
            if (nodeList.ContainsKey (stamp) == true)
            {
                customItems = nodeList[stamp];
            }   // end if ()
            else
            {
                customItems = new List<XmlNode> ();
                nodeList.Add (stamp, customItems);
                // Each key is added once, so the ordered list holds no duplicates.
                strize.Add (stamp);
            }   // end else ()

            customItems.Add (tempNode);
        }   // for ()

        // sort the attributes
        strize.Sort ();

        // collect the items in order
        List<XmlNode> sortedItems = new List<XmlNode> ();
        for (int ix = 0; ix < strize.Count; ix++)
        {
            string tempStrize = strize[ix];
            List<XmlNode> customItems = nodeList[tempStrize];
            for (int ixb = 0; ixb < customItems.Count; ixb++)
            {
                XmlNode tempCustomItem = customItems[ixb];
                sortedItems.Add (tempCustomItem);
            }   // end for ()
        }   // end for ()

        return sortedItems;
    }   // end function: GroupChildrenByAttribute ()

    /// <summary>
    /// Adds an error message to masterNode for each related special section that lacks the
    /// attribute named by filename, then returns the child count of masterNode, which includes any
    /// messages just added.
    /// </summary>
    private int CountSectionChildren(XmlNode masterNode, 
        string filename, enmICHMetadataAttribute metadataAttribute)
    {
        List<ValSectionMetadata> propMetadata = this.GetSubmissionFrame ().GetICHSpecialSectionsRelatedToAttribute (metadataAttribute);
        for (int ix = 0; ix < propMetadata.Count; ix++)
        {
            XmlNode tempMetadataNode = propMetadata[ix].Secion;

            string tempNodeStream = XMLQuery.GetOriginalAttribute (tempMetadataNode, filename);
            if (TextOption.IsEmpty (tempNodeStream) == true)
            {
                string outMetadata = "allDocuments\\section@name=\"" +
                    filename + "\"" + tempMetadataNode.Name;
                this.AppendMessageElement (masterNode, outMetadata, MessageSeverity.Error, null);
            }   // end if (TextOption.IsEmpty ())
        }   // end for ()

        int sectionCount = masterNode.ChildNodes.Count;
        return sectionCount;
    }
    
    /// <summary>
    /// Method returns singular instances ...
    /// </summary>
    /// <param name="sectionNode"></param>
    /// <param name="xpath"></param>
    /// <param name="attribName"></param>
    private string GetChildAttribute (XmlNode sectionNode, string xpath, string attribName)
    {
        string nodeText = null;

        XmlNode removeNode = XMLQuery.GetSingleChild (sectionNode, xpath);
        if (removeNode != null)
        {
            nodeText = XMLQuery.GetAttribute (removeNode, attribName);
        }
        return nodeText;
    }   // end function: GetChildAttribute ()

    private bool MatchesPattern (string sourceText)
    {
        bool success = false;
        // The Regex is built on every call; RegexOptions.Compiled makes that construction more
        // expensive.
        Regex pattern = new Regex ("PATTERN", RegexOptions.Compiled);
        // Null input returns false rather than throwing.
        if (sourceText != null)
        {
            if (pattern.IsMatch (sourceText))
            {
                success = true;
            }
        }
        return success;
    }   // end function: MatchesPattern ()
}   // end class
