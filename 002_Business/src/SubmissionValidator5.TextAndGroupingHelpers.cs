using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Val;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
    private string ExtractQuotedValue(XmlDocument fileDoc)
    {
        string encoding = string.Empty;

        try
        {
            string strContent = fileDoc.OuterXml;

            string xmldecl = StringTable.zd(1595464220);
            // If the marker is absent, IndexOf returns -1 and Substring throws; the catch then
            // leaves the empty default.
            int encodingEnd = strContent.IndexOf(xmldecl);

            string contenServise = strContent.Substring(0, encodingEnd);

            int startOfEncoding = contenServise.IndexOf(StringTable.zd(1595463815));
            // A match at index 0 is treated as not found, because every check uses > 0.
            if (startOfEncoding > 0)
            {
                string contentEncoding = contenServise.Substring(startOfEncoding);
                int endOfEncoding = contentEncoding.IndexOf(StringTable.zd(1595458219));
                if (endOfEncoding > 0)
                {
                    string strEncoding = contentEncoding.Substring(0, endOfEncoding);
                    int firstQuote = strEncoding.IndexOf(StringTable.zd(1595443591));
                    if (firstQuote > 0)
                    {
                        string val = strEncoding.Substring(firstQuote + 1);
                        // Taking the last quote keeps any inner quotes, so the value runs from the
                        // first quote to the final one in the slice.
                        int lastQuote = val.LastIndexOf(StringTable.zd(1595443591));
                        if (lastQuote > 0)
                        {
                            encoding = val.Substring(0, lastQuote);
                        }
                    }
                }
            }
        }
        catch
        {
            //default value will be used
        }
        return encoding;
    }

    private string ExtractKeywordValue(XmlDocument fileDoc)
    {
        string strDtd = string.Empty;
        try
        {
            string strContent = fileDoc.OuterXml;

            string xmldecl = StringTable.zd(1595464220);
            // Same failure path as in ExtractQuotedValue: with no marker, the empty string is
            // returned.
            int encodingEnd = strContent.IndexOf(xmldecl);

            string contenServise = strContent.Substring(0, encodingEnd);

            int startOfDTD = contenServise.IndexOf(StringTable.zd(1595458224));
            if (startOfDTD > 0)
            {
                string text = contenServise.Substring(startOfDTD);
                int end = text.IndexOf(StringTable.zd(1595458219));
                if (end > 0)
                {
                    string text2 = text.Substring(0, end);
                    string token = StringTable.zd(1595458131);
                    int start = text2.IndexOf(token);
                    if (start > 0)
                    {
                        string text3 = text2.Substring(start + token.Length);
                        int lastQuote = text3.LastIndexOf(StringTable.zd(1595443591));
                        if (lastQuote > 0)
                        {
                            strDtd = text3.Substring(0, lastQuote);
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return strDtd;
    }

    /// <summary>
    /// Returns all children ordered by the trimmed, lower-cased attribute value. Nodes with equal
    /// values stay in document order. The values are sorted with the current culture's string
    /// comparison.
    /// </summary>
    private List<XmlNode> GroupChildNodesByAttribute(XmlNode secDoc, string attribute)
    {
        List<XmlNode> result = new List<XmlNode>();

        Dictionary<string, List<XmlNode>> dity = new Dictionary<string, List<XmlNode>>();
        List<String> lisName = new List<string>();

        for (int i = 0; i < secDoc.ChildNodes.Count; i++)
        {
            XmlNode section = secDoc.ChildNodes[i];

            string attr = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(section, attribute);
            // This assumes GetAttribute never returns null for a missing attribute; a null here
            // would throw.
            attr = attr.ToLower().Trim();

            List<XmlNode> lNode = null;

            if (dity.ContainsKey(attr))
            {
                lNode = dity[attr];
            }
            else
            {
                lNode = new List<XmlNode>();

                dity.Add(attr, lNode);
                lisName.Add(attr);
            }

            lNode.Add(section);
        }

        lisName.Sort();

        for (int j = 0; j < lisName.Count; j++)
        {
            string key = lisName[j];

            List<XmlNode> lNode = dity[key];

            for (int k = 0; k < lNode.Count; k++)
            {
                result.Add(lNode[k]);
            }
        }

        return result;
    }

    /// <summary>
    /// Reports one critical message per listed section whose attribute is empty. It returns the
    /// child count of secCheck, not the number of sections reported.
    /// </summary>
    private int ValidateSectionAttributes(XmlNode secCheck, string attribute)
    {
        List<ValSectionMetadata> lMissedSections = GetSubmissionFrame().GetICHSpecialSectionsWithAttribute(attribute);

        for (int i = 0; i < lMissedSections.Count; i++)
        {
            XmlNode section = lMissedSections[i].Secion;
            string strID = Prototype.Business.Model.Lib.XMLQuery.GetOriginalAttribute(section, attribute);

            if (Prototype.Business.Model.Lib.TextOption.IsEmpty(strID))
            {
                string missed = StringTable.zd(1595460422) + attribute + StringTable.zd(1595460469) + section.Name;
                AppendMessage(secCheck, missed, MessageSeverity.Critical, null);
            }
        }

        int secTotal = secCheck.ChildNodes.Count;
        return secTotal;
    }

    private bool IsValidIsoDate(string vText)
    {
        // 2006-01-01
        bool validDate = false;
        // A null text throws here as well and yields false, never an exception.
        try
        {
            if (vText.Length == 10)
            {
                // Only the digit positions are read, so characters 4 and 7 may be any separator;
                // int.Parse still accepts a leading sign or spaces, as in "2006- 1-01".
                int year = int.Parse(vText.Substring(0, 4));
                int month = int.Parse(vText.Substring(5, 2));
                int day = int.Parse(vText.Substring(8, 2));

                // The constructor throws for an impossible date such as 2006-02-30, which the
                // catch turns into false; the value itself is not kept.
                DateTime valDate = new DateTime(year, month, day);

                validDate = true;
            }
        }
        catch
        {
        }
        return validDate;
    }
}
