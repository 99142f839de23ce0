/*
 * Runs three groups of checks over a parsed submission and records each finding by appending an
 * error element under the rule node that owns that check. Each public method first turns its
 * rule-node list into a dictionary with BuildNodeDictionary and fetches its rules by fixed keys.
 * In ProcessNodes and ValidateStructure a check runs only when its rule node was found, so the
 * supplied rule list decides which checks are active. ProcessNodes walks the leaves of
 * GetSubmissionFrame() in two passes. ValidateStructure inspects the frame's NEList, and
 * ValidateDtd groups the children of a lifecycle node from the regional document and checks file
 * presence, form fields, file types and counts against the envelope's application type.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Util;
using System;
using System.Collections.Generic;
using System.Xml;

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
    // Checks every leaf of the submission against the configured rules.
    public void ProcessNodes(List<XmlNode> nodes)
    {
        // Each of these variables holds the rule node for one check, or null. The null guards
        // further down make every check in this method optional. The lookups are done once here
        // rather than per leaf.
        Dictionary<string, XmlNode> dictionary1 = BuildNodeDictionary(nodes);
        XmlNode xmlNode1 = GetNodeByKey(dictionary1, StringTable.zd(1595442594));
        XmlNode xmlNode2 = GetNodeByKey(dictionary1, StringTable.zd(1595442518));
        XmlNode xmlNode3 = GetNodeByKey(dictionary1, StringTable.zd(1595442506));
        XmlNode xmlNode4 = GetNodeByKey(dictionary1, StringTable.zd(1595442558));
        XmlNode xmlNode5 = GetNodeByKey(dictionary1, StringTable.zd(1595442490));
        XmlNode xmlNode6 = GetNodeByKey(dictionary1, StringTable.zd(1595442478));
        XmlNode xmlNode7 = GetNodeByKey(dictionary1, StringTable.zd(1595442450));
        XmlNode xmlNode8 = GetNodeByKey(dictionary1, StringTable.zd(1595442438));
        XmlNode xmlNode9 = GetNodeByKey(dictionary1, StringTable.zd(1595442882));
        XmlNode xmlNode10 = GetNodeByKey(dictionary1, StringTable.zd(1595442922));
        XmlNode xmlNode11 = GetNodeByKey(dictionary1, StringTable.zd(1595442846));
        XmlNode xmlNode12 = GetNodeByKey(dictionary1, StringTable.zd(1595442586));
        XmlNode xmlNode13 = GetNodeByKey(dictionary1, StringTable.zd(1595442574));
        XmlNode xmlNode14 = GetNodeByKey(dictionary1, StringTable.zd(1595442934));
        XmlNode xmlNode15 = GetNodeByKey(dictionary1, StringTable.zd(1595442866));
        XmlNode xmlNode16 = GetNodeByKey(dictionary1, StringTable.zd(1595442854));
        XmlNode xmlNode17 = GetNodeByKey(dictionary1, StringTable.zd(1595442778));
        XmlNode xmlNode18 = GetNodeByKey(dictionary1, StringTable.zd(1595442766));
        XmlNode xmlNode19 = GetNodeByKey(dictionary1, StringTable.zd(1595442750));
        XmlNode xmlNode20 = GetNodeByKey(dictionary1, StringTable.zd(1595443154));
        XmlNode xmlNode21 = GetNodeByKey(dictionary1, StringTable.zd(1595443142));
        XmlNode xmlNode22 = GetNodeByKey(dictionary1, StringTable.zd(1595441286));
        XmlNode xmlNode23 = GetNodeByKey(dictionary1, StringTable.zd(1595441406));
        XmlNode xmlNode24 = GetNodeByKey(dictionary1, StringTable.zd(1595441338));
        XmlNode xmlNode25 = GetNodeByKey(dictionary1, StringTable.zd(1595441326));
        // Only the keys of these dictionaries matter; their values are always empty strings.
        // dictionary2 collects normalized reference values seen more than once. dictionary3 is a
        // scratch set that holds each value on its first sighting.
        Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
        Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
        // Pass 1: collect reference values that occur in more than one leaf.
        for (int i = 0; i < GetSubmissionFrame().Leaves.Count; i++)
        {
            XmlNode leaf = GetSubmissionFrame().Leaves[i].Leaf;
            // A missing attribute is turned into an empty string, which the IsEmpty test below
            // skips. This means leaves without the attribute never count toward duplicates.
            string attribute = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            // Lower-casing and trimming make the comparison case- and padding-insensitive, so "Abc
            // " and "abc" count as the same value. Pass 2 applies the same normalization before it
            // looks up dictionary2.
            attribute = attribute.ToLower().Trim();
            if (!TextOption.IsEmpty(attribute))
            {
                if (!dictionary3.ContainsKey(attribute))
                {
                    dictionary3.Add(attribute, string.Empty);
                }
                else
                {
                    // Setting the entry through the indexer instead of Add means a third or later
                    // occurrence overwrites the entry instead of throwing on a duplicate key.
                    // Example: values "a", "A", "a " all reduce to "a", and dictionary2 ends with
                    // the single key "a".
                    dictionary2[attribute] = string.Empty;
                }
            }
        }
        // Pass 2 reads only dictionary2, so the first-sighting set is emptied once duplicate
        // detection is done.
        dictionary3.Clear();
        // Pass 2: per-leaf validations.
        for (int j = 0; j < GetSubmissionFrame().Leaves.Count; j++)
        {
            XmlNode leaf = GetSubmissionFrame().Leaves[j].Leaf;
            // The regional flag is read once per leaf here and later decides whether the region is
            // included when the href length check builds its path.
            bool boolean1 = GetSubmissionFrame().Leaves[j].IsRegionalLeaf();
            string attribute1 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
            string attribute2 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418420)) ?? string.Empty;
            // attribute3 is kept as returned, possibly null, so that several checks below can
            // require the attribute to be present at all. text1 is the null-safe copy used for
            // Contains and IsEmpty.
            string attribute3 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
            string text1 = attribute3 ?? string.Empty;
            string attribute4 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            string text2 = null;
            // text2 stays null when the leaf has no such child. The emptiness check at the rule
            // for xmlNode11 treats that as missing, while the prefix/suffix and length checks skip
            // it.
            XmlNode singleChild = XMLQuery.GetSingleChild(leaf, StringTable.zd(1595419933));
            if (singleChild != null)
            {
                text2 = singleChild.InnerText;
            }
            // attribute1 must equal one of four fixed values. Any other value, including an empty
            // one, is reported with the offending value placed between fixed message parts.
            if (xmlNode1 != null && attribute1 != StringTable.zd(1595416781) && attribute1 != StringTable.zd(1595431748) && attribute1 != StringTable.zd(1595426484) && attribute1 != StringTable.zd(1595418969))
            {
                string errorMessage = StringTable.zd(1595446242) + attribute1 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode1, GetSubmissionFrame().Leaves[j], errorMessage);
            }
            if (xmlNode2 != null && !TextOption.TextEquals(attribute2, StringTable.zd(1595418408)))
            {
                string text4 = StringTable.zd(1595446167) + attribute2 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode2, GetSubmissionFrame().Leaves[j], text4);
            }
            // The fourth of those values forbids a non-empty text1, whereas the check for xmlNode4
            // requires text1 for the other three values.
            if (xmlNode3 != null && attribute1 == StringTable.zd(1595418969) && !TextOption.IsEmpty(text1))
            {
                string text5 = StringTable.zd(1595446156) + text1 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode3, GetSubmissionFrame().Leaves[j], text5);
            }
            if (xmlNode4 != null && (attribute1 == StringTable.zd(1595416781) || attribute1 == StringTable.zd(1595431748) || attribute1 == StringTable.zd(1595426484)) && TextOption.IsEmpty(text1))
            {
                string text6 = StringTable.zd(1595446206);
                AppendLeafElement(xmlNode4, GetSubmissionFrame().Leaves[j], text6);
            }
            // attribute4 follows the same split in another form. It must be empty for the first
            // value and present for the other three (the xmlNode6 check).
            if (xmlNode5 != null && attribute1 == StringTable.zd(1595416781) && !TextOption.IsEmpty(attribute4))
            {
                string text7 = StringTable.zd(1595446024) + attribute4 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode5, GetSubmissionFrame().Leaves[j], text7);
            }
            if (xmlNode6 != null && (attribute1 == StringTable.zd(1595418969) || attribute1 == StringTable.zd(1595431748) || attribute1 == StringTable.zd(1595426484)) && TextOption.IsEmpty(attribute4))
            {
                string text8 = StringTable.zd(1595446051);
                AppendLeafElement(xmlNode6, GetSubmissionFrame().Leaves[j], text8);
            }
            // This check applies only when the attribute exists, and it reuses the message prefix
            // of the xmlNode3 check.
            if (xmlNode23 != null && attribute3 != null && (text1.Contains(StringTable.zd(1595420102)) || text1.Contains(StringTable.zd(1595423898))))
            {
                string text9 = StringTable.zd(1595446156) + text1 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode23, GetSubmissionFrame().Leaves[j], text9);
            }
            // The observer lookup is done only when at least one of the four rules that consume
            // its result is present. It is also done only for leaves of the three values that
            // require attribute4.
            if ((xmlNode9 != null) || (xmlNode22 != null) || (xmlNode24 != null) || (xmlNode25 != null))
            {
                if ((attribute1 == StringTable.zd(1595418969) || attribute1 == StringTable.zd(1595431748) || attribute1 == StringTable.zd(1595426484)) && !TextOption.IsEmpty(attribute4))
                {
                    XmlNode previousLeaf = null;
                    string text11 = null;
                    // FindRegionalNode reports its outcome through the return value and fills
                    // previousLeaf by reference. -1 and 0 each produce their own message under
                    // xmlNode9, and any other value is treated as a match that is examined
                    // further.
                    int num4 = GetFrameSource().GetSubmissionObserver().FindRegionalNode(GetSubmissionFrame().Leaves[j].IsRegionalLeaf(), attribute4, ref previousLeaf, ref text11);
                    if (num4 == -1)
                    {
                        string text12 = StringTable.zd(1595468940) + attribute4 + StringTable.zd(1595443591);
                        if (xmlNode9 != null)
                        {
                            AppendLeafElement(xmlNode9, GetSubmissionFrame().Leaves[j], text12);
                        }
                    }
                    else if (num4 == 0)
                    {
                        string text13 = StringTable.zd(1595468881) + attribute4 + StringTable.zd(1595443591);
                        if (xmlNode9 != null)
                        {
                            AppendLeafElement(xmlNode9, GetSubmissionFrame().Leaves[j], text13);
                        }
                    }
                    else
                    {
                        if (previousLeaf != null)
                        {
                            // A matched leaf in a different section is reported under xmlNode25
                            // when the current leaf's parent element has one fixed name, and under
                            // xmlNode24 otherwise. Both use the same message text.
                            if (!AreSectionsSame(leaf, previousLeaf))
                            {
                                if (TextOption.TextEquals(leaf.ParentNode.Name, StringTable.zd(1595418453)))
                                {
                                    string text14 = StringTable.zd(1595484164) + attribute4 + StringTable.zd(1595443591);
                                    if (xmlNode25 != null)
                                    {
                                        AppendLeafElement(xmlNode25, GetSubmissionFrame().Leaves[j], text14);
                                    }
                                }
                                else
                                {
                                    string text15 = StringTable.zd(1595484164) + attribute4 + StringTable.zd(1595443591);
                                    if (xmlNode24 != null)
                                    {
                                        AppendLeafElement(xmlNode24, GetSubmissionFrame().Leaves[j], text15);
                                    }
                                }
                            }
                        }
                        if (xmlNode22 != null)
                        {
                            // The matched leaf's attribute is read with the same name as
                            // attribute1. A match carrying the fourth value is reported under
                            // xmlNode22.
                            string text16 = XMLQuery.GetAttribute(previousLeaf, StringTable.zd(1595419064));
                            if (TextOption.TextEquals(text16, StringTable.zd(1595418969)))
                            {
                                string text17 = StringTable.zd(1595468915) + attribute4 + StringTable.zd(1595443591);
                                AppendLeafElement(xmlNode22, GetSubmissionFrame().Leaves[j], text17);
                            }
                            // The reference is normalized exactly as in pass 1, so it hits
                            // dictionary2 whenever another leaf carries the same value in a
                            // different case or padding.
                            string text18 = attribute4.ToLower().Trim();
                            if (dictionary2.ContainsKey(text18))
                            {
                                string text19 = StringTable.zd(1595469003) + attribute4 + StringTable.zd(1595443591);
                                AppendLeafElement(xmlNode22, GetSubmissionFrame().Leaves[j], text19);
                            }
                            string sequence;
                            // HasEntryInSequence returns whether the value was found and also
                            // returns a sequence string. When the value is not found, that string
                            // is inserted into the message before the reference value.
                            bool found = GetFrameSource().GetSubmissionObserver().HasEntryInSequence(GetSubmissionFrame().Leaves[j].IsRegionalLeaf(), text18, out sequence);
                            if (!found)
                            {
                                string text20 = StringTable.zd(1595469171) + sequence + StringTable.zd(1595469070) + attribute4 + StringTable.zd(1595443591);
                                AppendLeafElement(xmlNode22, GetSubmissionFrame().Leaves[j], text20);
                            }
                        }
                    }
                }
            }
            // The length check applies to the full path as it would appear in the submission, not
            // to the raw reference. Backslashes become forward slashes and leading slashes are
            // removed before the prefix is added.
            if (xmlNode7 != null && !TextOption.IsEmpty(text1))
            {
                string path = text1;
                path = path.Replace('\\', '/');
                path = path.TrimStart(new char[] { '/' });
                // Regional leaves get the sequence number plus the lower-cased region of the
                // application record as a prefix, joined by fixed separator strings. Other leaves
                // get only the sequence number. Example: "\docs\a.pdf" becomes "docs/a.pdf" (10
                // characters) before the prefix is added.
                if (boolean1)
                {
                    path = GetFrameSource().sequenceInfo.sequenceNum + StringTable.zd(1595443625) + GetFrameSource().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + path;
                }
                else
                {
                    path = GetFrameSource().sequenceInfo.sequenceNum + StringTable.zd(1595420113) + path;
                }
                if (path.Length > GetSettingsFrame().MaxLengthHref)
                {
                    // The message is built in two parts. The first part carries the computed
                    // length and the second carries the configured MaxLengthHref.
                    string text21 = StringTable.zd(1595469550) + path.Length.ToString() + StringTable.zd(1595443591);
                    text21 = text21 + StringTable.zd(1595469448) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
                    AppendLeafElement(xmlNode7, GetSubmissionFrame().Leaves[j], text21);
                }
            }
            // This check searches the whole reference for any of eight fixed substrings. The
            // xmlNode14 check below applies the same eight substrings to the file-name part only.
            if (xmlNode8 != null && attribute3 != null)
            {
                if (text1.Contains(StringTable.zd(1595420102)) || text1.Contains(StringTable.zd(1595423898)) || text1.Contains(StringTable.zd(1595484222)) || text1.Contains(StringTable.zd(1595484198)) || text1.Contains(StringTable.zd(1595458219)) || text1.Contains(StringTable.zd(1595484206)) || text1.Contains(StringTable.zd(1595422447)) || text1.Contains(StringTable.zd(1595469701)))
                {
                    string text22 = StringTable.zd(1595484630);
                    AppendLeafElement(xmlNode8, GetSubmissionFrame().Leaves[j], text22);
                }
            }
            if (xmlNode14 != null && attribute3 != null)
            {
                string fileName = text1;
                // The file name is the text after the last occurrence of a fixed separator.
                // Without that separator the whole reference is used. Backslashes are not
                // converted here, unlike in the length check that follows.
                if (text1.Contains(StringTable.zd(1595420113)))
                {
                    try
                    {
                        fileName = text1.Substring(text1.LastIndexOf(StringTable.zd(1595420113)) + 1);
                    }
                    catch
                    {
                    }
                }
                if (fileName.Contains(StringTable.zd(1595420102)) || fileName.Contains(StringTable.zd(1595423898)) || fileName.Contains(StringTable.zd(1595484222)) || fileName.Contains(StringTable.zd(1595484198)) || fileName.Contains(StringTable.zd(1595458219)) || fileName.Contains(StringTable.zd(1595484206)) || fileName.Contains(StringTable.zd(1595422447)) || fileName.Contains(StringTable.zd(1595469701)))
                {
                    string text23 = StringTable.zd(1595484643);
                    AppendLeafElement(xmlNode14, GetSubmissionFrame().Leaves[j], text23);
                }
            }
            if (xmlNode15 != null && attribute3 != null)
            {
                // Backslashes are converted first, so references written with either slash style
                // give the same file name before its length is compared with MaxFileNameLength.
                string fileName = text1.Replace('\\', '/');
                if (fileName.Contains(StringTable.zd(1595420113)))
                {
                    try
                    {
                        fileName = fileName.Substring(fileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
                    }
                    catch
                    {
                    }
                }
                if (fileName.Length > GetSettingsFrame().MaxFileNameLength)
                {
                    string text24 = StringTable.zd(1595469782) + fileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
                    AppendLeafElement(xmlNode15, GetSubmissionFrame().Leaves[j], text24);
                }
            }
            // This reports a leaf whose child is missing, as well as one whose child text is
            // empty.
            if (xmlNode11 != null && TextOption.IsEmpty(text2))
            {
                string text25 = StringTable.zd(1595469800);
                AppendLeafElement(xmlNode11, GetSubmissionFrame().Leaves[j], text25);
            }
            // The same fixed string is tested at both ends of the title here, on every attribute
            // value of the leaf below, and on section titles in ValidateStructure.
            if (xmlNode10 != null && text2 != null && (text2.StartsWith(StringTable.zd(1595469701)) || text2.EndsWith(StringTable.zd(1595469701))))
            {
                string text26 = StringTable.zd(1595469709) + text2 + StringTable.zd(1595443591);
                AppendLeafElement(xmlNode10, GetSubmissionFrame().Leaves[j], text26);
            }
            if (xmlNode12 != null)
            {
                bool hasInvalidAttribute = false;
                string attributeNames = string.Empty;
                // All attributes of the leaf are scanned, not only the known ones. Each offending
                // attribute name is added with a separator string in front, so all of them are
                // reported in one message.
                for (int k = 0; k < leaf.Attributes.Count; k++)
                {
                    string attributeName = leaf.Attributes[k].Name;
                    string attributeValue = leaf.Attributes[k].Value;
                    if (attributeValue.StartsWith(StringTable.zd(1595469701)) || attributeValue.EndsWith(StringTable.zd(1595469701)))
                    {
                        attributeNames = attributeNames + StringTable.zd(1595420148) + attributeName;
                        hasInvalidAttribute = true;
                    }
                }
                if (hasInvalidAttribute)
                {
                    // TrimStart removes leading commas from the accumulated name list before it is
                    // placed in the message.
                    attributeNames = attributeNames.TrimStart(new char[] { ',' });
                    string text27 = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);
                    AppendLeafElement(xmlNode12, GetSubmissionFrame().Leaves[j], text27);
                }
            }
            if (xmlNode16 != null)
            {
                // The attribute read here is required by the xmlNode16 rule. The xmlNode19 rule
                // further down forbids the same attribute on leaves with the fourth value.
                string attribute5 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                if (TextOption.IsEmpty(attribute5))
                {
                    string text28 = StringTable.zd(1595469667);
                    AppendLeafElement(xmlNode16, GetSubmissionFrame().Leaves[j], text28);
                }
            }
            // For leaves other than the fourth value that carry a reference, a referenced document
            // whose Doc.exists flag is false is reported.
            if (xmlNode17 != null && attribute1 != StringTable.zd(1595418969) && !TextOption.IsEmpty(text1) && !GetSubmissionFrame().Leaves[j].Doc.exists)
            {
                string text29 = StringTable.zd(1595463087);
                AppendLeafElement(xmlNode17, GetSubmissionFrame().Leaves[j], text29);
            }
            if (xmlNode18 != null && attribute1 != StringTable.zd(1595418969) && !TextOption.IsEmpty(text1))
            {
                // This applies the same condition as the previous check without the existence
                // test. The finding is passed through AddError rather than AppendLeafElement, with
                // no message built here.
                AddError(xmlNode18, GetSubmissionFrame().Leaves[j]);
            }
            if (xmlNode19 != null && TextOption.TextEquals(attribute1, StringTable.zd(1595418969)))
            {
                string attribute6 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                if (attribute6 != null && attribute6.Length > 0)
                {
                    string text30 = StringTable.zd(1595469630);
                    AppendLeafElement(xmlNode19, GetSubmissionFrame().Leaves[j], text30);
                }
            }
            if (xmlNode20 != null)
            {
                string attribute7 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595416790));
                // The child text and the attribute read above are each compared with
                // MaxTextDataLength on their own. One leaf can therefore add up to two findings
                // under xmlNode20.
                if (text2 != null && text2.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string text31 = StringTable.zd(1595468027) + text2.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafElement(xmlNode20, GetSubmissionFrame().Leaves[j], text31);
                }
                if (attribute7 != null && attribute7.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string text32 = StringTable.zd(1595467916) + attribute7.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafElement(xmlNode20, GetSubmissionFrame().Leaves[j], text32);
                }
            }
            if (xmlNode21 != null)
            {
                string attribute8 = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
                bool isValid = false;
                // A null or empty value stays invalid. Otherwise the first character must be a
                // Unicode letter or the value must start with a fixed prefix. Example: "9abc"
                // fails unless it starts with that prefix.
                if (attribute8 != null && attribute8.Length > 0)
                {
                    char firstChar = attribute8.ToCharArray()[0];
                    if (char.IsLetter(firstChar) || attribute8.StartsWith(StringTable.zd(1595467946)))
                    {
                        isValid = true;
                    }
                }
                if (!isValid)
                {
                    string text33 = StringTable.zd(1595467858);
                    AppendLeafElement(xmlNode21, GetSubmissionFrame().Leaves[j], text33);
                }
            }
        }
    }

    /// <summary>
    /// This checks the entries of NEList. One finding is reported under xmlNode2 when the list has
    /// any entries, and then each entry's section is checked for a missing title or a title with
    /// the fixed string at either end.
    /// </summary>
    public void ValidateStructure(List<XmlNode> nodes)
    {
        Dictionary<string, XmlNode> dictionary1 = BuildNodeDictionary(nodes);
        XmlNode xmlNode1 = GetNodeByKey(dictionary1, StringTable.zd(1595441558));
        XmlNode xmlNode2 = GetNodeByKey(dictionary1, StringTable.zd(1595441634));
        XmlNode xmlNode3 = GetNodeByKey(dictionary1, StringTable.zd(1595441546));
        if (xmlNode2 != null)
        {
            if (GetSubmissionFrame().NEList.Count > 0)
            {
                string text1 = StringTable.zd(1595467886);
                AppendErrorElement(xmlNode2, text1);
            }
        }
        eCTDQuery eCTDQuery1 = new eCTDQuery();
        for (int i = 0; i < GetSubmissionFrame().NEList.Count; i++)
        {
            XmlNode xmlNode4 = GetSubmissionFrame().NEList[i].Secion;
            string text2 = GetSubmissionFrame().NEList[i].Module;
            // The title is read from the entry's Secion node. Each message names the section's
            // parent element and the entry's Module.
            string originalLeafTitle = eCTDQuery1.GetOriginalLeafTitle(xmlNode4);
            if ((xmlNode1 != null) && TextOption.IsEmpty(originalLeafTitle))
            {
                string text3 = StringTable.zd(1595467832) + xmlNode4.ParentNode.Name + StringTable.zd(1595468253) + text2;
                AppendErrorElement(xmlNode1, text3);
            }
            if ((xmlNode3 != null) && ((originalLeafTitle != null) && (originalLeafTitle.StartsWith(StringTable.zd(1595469701)) || originalLeafTitle.EndsWith(StringTable.zd(1595469701)))))
            {
                string text4 = StringTable.zd(1595467832) + xmlNode4.ParentNode.Name + StringTable.zd(1595468253) + text2;
                AppendErrorElement(xmlNode3, text4);
            }
        }
    }

    /// <summary>
    /// This groups lifecycle children and checks them. If the lifecycle node is absent, all groups
    /// stay empty and the loops do nothing. The three counts then stay zero, so the "none found"
    /// finding can still be raised unless the envelope is exempt.
    /// </summary>
    public void ValidateDtd(List<XmlNode> nodes)
    {
        Dictionary<string, XmlNode> dictionary1 = BuildNodeDictionary(nodes);
        XmlNode xmlNode1 = GetNodeByKey(dictionary1, StringTable.zd(1595441490));
        XmlNode xmlNode2 = GetNodeByKey(dictionary1, StringTable.zd(1595441478));
        XmlNode xmlNode3 = GetNodeByKey(dictionary1, StringTable.zd(1595441530));
        XmlNode xmlNode4 = GetNodeByKey(dictionary1, StringTable.zd(1595441518));
        XmlNode xmlNode5 = GetNodeByKey(dictionary1, StringTable.zd(1595441462));
        XmlNode xmlNode6 = GetNodeByKey(dictionary1, StringTable.zd(1595441450));
        XmlNode xmlNode7 = GetNodeByKey(dictionary1, StringTable.zd(1595441886));
        XmlNode xmlNode8 = GetNodeByKey(dictionary1, StringTable.zd(1595441906));
        XmlNode lifecycleNode = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(StringTable.zd(1595468237));
        List<XmlNode> list1 = new List<XmlNode>();
        List<string> list2 = new List<string>();
        Dictionary<string, List<XmlNode>> dictionary2 = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> dictionary3 = new Dictionary<string, List<XmlNode>>();
        if (lifecycleNode != null)
        {
            for (int i = 0; i < lifecycleNode.ChildNodes.Count; i++)
            {
                XmlNode xmlNode9 = lifecycleNode.ChildNodes[i];
                if (xmlNode9.NodeType == XmlNodeType.Element)
                {
                    string text1 = xmlNode9.Name;
                    // The group key is the element name after the last occurrence of a fixed
                    // string. When that string is absent, LastIndexOf returns -1, so Substring(0)
                    // keeps the whole name.
                    text1 = text1.Substring(text1.LastIndexOf(StringTable.zd(1595422785)) + 1);
                    List<XmlNode> list3 = new List<XmlNode>();
                    List<XmlNode> list4 = new List<XmlNode>();
                    for (int j = 0; j < xmlNode9.ChildNodes.Count; j++)
                    {
                        XmlNode xmlNode10 = xmlNode9.ChildNodes[j];
                        // list3 collects every child element with the fixed name. list4 keeps only
                        // those whose lower-cased reference attribute contains the group key.
                        if ((xmlNode10.NodeType == XmlNodeType.Element) && TextOption.TextEquals(xmlNode10.Name, StringTable.zd(1595418675)))
                        {
                            list3.Add(xmlNode10);
                            string text2 = XMLQuery.GetAttribute(xmlNode10, StringTable.zd(1595419048));
                            if (text2.ToLower().Contains(text1))
                            {
                                list4.Add(xmlNode10);
                            }
                        }
                    }
                    // Only groups with at least one such child are recorded. The keys must be
                    // unique across the lifecycle children, because a second element with the same
                    // key makes Dictionary.Add throw.
                    if (list3.Count > 0)
                    {
                        dictionary2.Add(text1, list3);
                        dictionary3.Add(text1, list4);
                        list1.Add(xmlNode9);
                        list2.Add(text1);
                    }
                }
            }
        }
        List<string> list5 = GetDefaultFileTypes();
        for (int i = 0; i < list2.Count; i++)
        {
            string str = list2[i];
            // For the three fixed group keys, more than one matching child is reported under
            // xmlNode5. The message names the parent element of the first child.
            if (TextOption.TextEquals(str, StringTable.zd(1595455765)) || TextOption.TextEquals(str, StringTable.zd(1595455854)) || TextOption.TextEquals(str, StringTable.zd(1595455744)))
            {
                List<XmlNode> list6 = dictionary3[str];
                if (list6.Count > 1)
                {
                    string text3 = StringTable.zd(1595468268) + list6[0].ParentNode.Name;
                    AppendErrorElement(xmlNode5, text3);
                }
            }
        }
        for (int i = 0; i < list2.Count; i++)
        {
            string str = list2[i];
            List<XmlNode> list6 = dictionary3[str];
            for (int j = 0; j < list6.Count; j++)
            {
                XmlNode xmlNode10 = list6[j];
                string attribute1 = XMLQuery.GetAttribute(xmlNode10, StringTable.zd(1595419048));
                // Each matching reference is resolved against RegionalBackboneFolder. A missing
                // file and a file without form fields get different message endings, and both are
                // reported under xmlNode1.
                string text4 = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, attribute1);
                if (FileSystemOptions.VerifyFileExists(text4))
                {
                    // A new element from the child's own document is passed to XPDFDocument
                    // together with the application folder and sequence number.
                    XmlElement xmlElement1 = xmlNode10.OwnerDocument.CreateElement(StringTable.zd(1595411426));
                    bool hasFormFields = false;
                    // Any exception while the PDF is opened or read leaves hasFormFields false, so an
                    // unreadable file is reported the same way as a form without form fields.
                    try
                    {
                        XPDFDocument xPDFDocument1 = new XPDFDocument(text4, attribute1, xmlElement1, GetFrameSource().sequenceInfo.applicationFolder, GetFrameSource().sequenceInfo.sequenceNum);
                        hasFormFields = xPDFDocument1.IsFormFieldExists();
                    }
                    catch
                    {
                    }
                    if (!hasFormFields)
                    {
                        string text7 = StringTable.zd(1595468107) + attribute1 + StringTable.zd(1595468128);
                        AppendErrorElement(xmlNode1, text7);
                    }
                }
                else
                {
                    string text8 = StringTable.zd(1595468107) + attribute1 + StringTable.zd(1595468032);
                    AppendErrorElement(xmlNode1, text8);
                }
            }
        }
        // This loop checks every child in each group, not only the matching ones. The reference
        // must contain one of the default file types. If it does but lacks the group key, it is
        // reported under xmlNode7 instead of xmlNode2.
        for (int i = 0; i < list2.Count; i++)
        {
            string text9 = list2[i];
            List<XmlNode> list7 = dictionary2[text9];
            for (int j = 0; j < list7.Count; j++)
            {
                XmlNode xmlNode10 = list7[j];
                string text10 = XMLQuery.GetAttribute(xmlNode10, StringTable.zd(1595419048));
                if (!ContainsAnyItem(list5, text10))
                {
                    string text11 = StringTable.zd(1595468091) + text10 + StringTable.zd(1595468505) + xmlNode10.ParentNode.Name;
                    AppendErrorElement(xmlNode2, text11);
                }
                else
                {
                    if (!text10.Contains(text9))
                    {
                        string text12 = StringTable.zd(1595468533) + text10 + StringTable.zd(1595468438) + xmlNode10.ParentNode.Name;
                        AppendErrorElement(xmlNode7, text12);
                    }
                }
            }
        }
        // The envelope is exempt from the "none found" check when its application type equals
        // either of two fixed values. It is also exempt when the application type equals a third
        // value and the submission type equals a fourth.
        bool isExempt = TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468472)) || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468462));
        isExempt = isExempt || (TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595419278)) && TextOption.TextEquals(GetSubmissionFrame().envelopeSubmissionType, StringTable.zd(1595468372)));
        // These counts hold the number of matching children in each of the three fixed groups. A
        // group that was never recorded leaves its count at zero.
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        for (int i = 0; i < list2.Count; i++)
        {
            string str = list2[i];
            List<XmlNode> list6 = dictionary3[str];
            if (TextOption.TextEquals(str, StringTable.zd(1595455765)))
            {
                num2 = list6.Count;
            }
            if (TextOption.TextEquals(str, StringTable.zd(1595455854)))
            {
                num3 = list6.Count;
            }
            if (TextOption.TextEquals(str, StringTable.zd(1595455744)))
            {
                num4 = list6.Count;
            }
        }
        if (!isExempt)
        {
            if (num3 == 0 && num2 == 0 && num4 == 0)
            {
                string text14 = StringTable.zd(1595468360);
                AppendErrorElement(xmlNode6, text14);
            }
        }
        // This is a cross-check against the category's file types. If the list includes the first
        // fixed key, matches in the second group are reported, and the reverse also applies.
        // Example: a list holding the first key with num3 = 2 adds one finding under xmlNode8.
        List<string> list8 = GetFileTypesForCategory(GetSubmissionFrame().envelopeApplicationType);
        bool flag23 = list8.Contains(StringTable.zd(1595455765));
        bool flag24 = list8.Contains(StringTable.zd(1595455854));
        if (flag23 && num3 > 0)
        {
            string text15 = StringTable.zd(1595468756) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendErrorElement(xmlNode8, text15);
        }
        if (flag24 && num2 > 0)
        {
            string text16 = StringTable.zd(1595468562) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendErrorElement(xmlNode8, text16);
        }
    }
}
