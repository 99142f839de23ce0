/*
 * Runs rule checks over a submission's leaves, its listed sections and its regional module group,
 * and reports each failure as a message on the rule node that enables it. Each public method first
 * indexes the given rule nodes by key and looks up the ones it needs. ProcessNodes and
 * ValidateStructure run a check only when its node is found, while ValidateDtd passes its nodes on
 * whether or not they were found. ProcessNodes walks GetSubmissionFrame().Leaves twice: the first
 * pass collects titles that occur more than once, and the second tests each leaf's attributes,
 * content text, href and file against settings limits and observer lookups. ValidateStructure
 * walks NEList, and ValidateDtd groups the leaf children of the regional module group by module
 * name and checks their counts, files and hrefs against file-name lists and the envelope's
 * application type.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Util;

#region SubmissionValidator2

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
    /// <summary>
    /// Every check below is gated on its own rule node. A node that is absent from the list turns
    /// that check off without affecting the others. Messages go through AppendLeafMetadataElement
    /// together with the leaf entry being checked.
    /// </summary>
    public void ProcessNodes(List<XmlNode> nodes)
    {
        Dictionary<string, XmlNode> nodesByKey             = IndexNodesByKey(nodes);
        XmlNode                     operationInvalidNode   = FindNodeByKey(nodesByKey, StringTable.zd(1595442594));
        XmlNode                     attributeMismatchNode  = FindNodeByKey(nodesByKey, StringTable.zd(1595442518));
        XmlNode                     hrefNotAllowedNode     = FindNodeByKey(nodesByKey, StringTable.zd(1595442506));
        XmlNode                     hrefMissingNode        = FindNodeByKey(nodesByKey, StringTable.zd(1595442558));
        XmlNode                     titleNotAllowedNode    = FindNodeByKey(nodesByKey, StringTable.zd(1595442490));
        XmlNode                     titleMissingNode       = FindNodeByKey(nodesByKey, StringTable.zd(1595442478));
        XmlNode                     hrefLengthNode         = FindNodeByKey(nodesByKey, StringTable.zd(1595442450));
        XmlNode                     hrefFolderNode         = FindNodeByKey(nodesByKey, StringTable.zd(1595442438));
        XmlNode                     titleMappingNode       = FindNodeByKey(nodesByKey, StringTable.zd(1595442882));
        XmlNode                     textDataCharactersNode = FindNodeByKey(nodesByKey, StringTable.zd(1595442922));
        XmlNode                     textDataEmptyNode      = FindNodeByKey(nodesByKey, StringTable.zd(1595442846));
        XmlNode                     attributeCharactersNode = FindNodeByKey(nodesByKey, StringTable.zd(1595442586));
        XmlNode                     fileNameNode           = FindNodeByKey(nodesByKey, StringTable.zd(1595442934));
        XmlNode                     fileNameLengthNode     = FindNodeByKey(nodesByKey, StringTable.zd(1595442866));
        XmlNode                     checksumMissingNode    = FindNodeByKey(nodesByKey, StringTable.zd(1595442854));
        XmlNode                     fileMissingNode        = FindNodeByKey(nodesByKey, StringTable.zd(1595442778));
        XmlNode                     metadataNode           = FindNodeByKey(nodesByKey, StringTable.zd(1595442766));
        XmlNode                     metadataNode2          = FindNodeByKey(nodesByKey, StringTable.zd(1595442786));
        XmlNode                     metadataNode3          = FindNodeByKey(nodesByKey, StringTable.zd(1595442710));
        XmlNode                     metadataNode4          = FindNodeByKey(nodesByKey, StringTable.zd(1595442698));
        XmlNode                     checksumNotAllowedNode = FindNodeByKey(nodesByKey, StringTable.zd(1595442750));
        XmlNode                     textLengthNode         = FindNodeByKey(nodesByKey, StringTable.zd(1595443154));
        XmlNode                     leadingCharacterNode   = FindNodeByKey(nodesByKey, StringTable.zd(1595443142));
        XmlNode                     titleConsistencyNode   = FindNodeByKey(nodesByKey, StringTable.zd(1595443194));
        // Only the keys of these dictionaries matter, and the values are always empty strings.
        // duplicateTitles must be complete before the second loop, because a leaf is flagged as a
        // duplicate even when its twin comes later in the list.
        Dictionary<string, string>  duplicateTitles        = new Dictionary<string, string>();
        Dictionary<string, string>  seenTitles             = new Dictionary<string, string>();
        for (int index = 0; index < GetSubmissionFrame().Leaves.Count; index++)
        {
            XmlNode leaf  = GetSubmissionFrame().Leaves[index].Leaf;
            // A missing title attribute becomes an empty string. Empty titles are skipped, so any
            // number of untitled leaves never counts as a duplicate.
            string  title = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            // Titles are compared after lowercasing and trimming. For example, "Cover " and
            // "cover" fall on the same key, and the second one seen puts that key into
            // duplicateTitles.
            title = title.ToLower().Trim();
            if (!TextOption.IsEmpty(title))
            {
                if (!seenTitles.ContainsKey(title))
                {
                    seenTitles.Add(title, string.Empty);
                }
                else
                {
                    duplicateTitles[title] = string.Empty;
                }
            }
        }
        seenTitles.Clear();
        for (int index = 0; index < GetSubmissionFrame().Leaves.Count; index++)
        {
            XmlNode leaf           = GetSubmissionFrame().Leaves[index].Leaf;
            bool    isRegional     = GetSubmissionFrame().Leaves[index].IsRegionalLeaf();
            string  operation      = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
            string  attributeValue = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418420)) ?? string.Empty;
            // The raw value is kept apart from the empty-string fallback so that later checks can
            // tell a missing href from an empty one. The folder, filename and filename-length
            // checks run whenever the attribute exists, even if it is empty. The length, file and
            // metadata checks need non-empty text.
            string  rawHref        = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
            string  href           = rawHref ?? string.Empty;
            string  title          = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
            // textData stays null when the leaf has no child matching this name. The content
            // checks below rely on that null to tell "no content element" apart from empty text.
            string  textData       = null;
            XmlNode contentNode    = XMLQuery.GetSingleChild(leaf, StringTable.zd(1595419933));
            if (contentNode != null)
            {
                textData = contentNode.InnerText;
            }
            if (operationInvalidNode != null)
            {
                // The operation must equal one of four accepted values, and exact string equality
                // is used here. A missing operation attribute is tested as an empty string.
                if (!(operation == StringTable.zd(1595416781)) && !(operation == StringTable.zd(1595431748)) && !(operation == StringTable.zd(1595426484)) && !(operation == StringTable.zd(1595418969)))
                {
                    string message = StringTable.zd(1595446242) + operation + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(operationInvalidNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (attributeMismatchNode != null)
            {
                if (!TextOption.TextEquals(attributeValue, StringTable.zd(1595418408)))
                {
                    string message = StringTable.zd(1595490034) + attributeValue + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(attributeMismatchNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (hrefNotAllowedNode != null)
            {
                // For the fourth accepted operation value, the leaf must not carry an href. The
                // check below enforces the reverse for the other three values.
                if (operation == StringTable.zd(1595418969))
                {
                    if (!TextOption.IsEmpty(href))
                    {
                        string message = StringTable.zd(1595446156) + href + StringTable.zd(1595443591);
                        AppendLeafMetadataElement(hrefNotAllowedNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (hrefMissingNode != null)
            {
                // For the first three accepted operation values, an href is required. A leaf whose
                // operation is none of the four values gets neither href check, only the
                // invalid-operation message.
                if (operation == StringTable.zd(1595416781) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(href))
                    {
                        string message = StringTable.zd(1595446206);
                        AppendLeafMetadataElement(hrefMissingNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (titleNotAllowedNode != null)
            {
                // The first operation value forbids a title, while the fourth, second and third
                // values require one, as checked next. That makes the title rules mirror the href
                // rules with a different split.
                if (operation == StringTable.zd(1595416781))
                {
                    if (!TextOption.IsEmpty(title))
                    {
                        string message = StringTable.zd(1595446024) + title + StringTable.zd(1595443591);
                        AppendLeafMetadataElement(titleNotAllowedNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (titleMissingNode != null)
            {
                if (operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484))
                {
                    if (TextOption.IsEmpty(title))
                    {
                        string message = StringTable.zd(1595446051);
                        AppendLeafMetadataElement(titleMissingNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            // Both the mapping check and the consistency check share one observer lookup, so the
            // block runs when either node is present. Each outcome then reports only to the node
            // it belongs to.
            if (titleMappingNode != null || titleConsistencyNode != null)
            {
                if (operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484))
                {
                    if (!TextOption.IsEmpty(title))
                    {
                        XmlNode mappingNode   = null;
                        string  mappedValue   = null;
                        // FindRegionalNode is treated as three-valued. The result -1 and the
                        // result 0 each produce a different message on the mapping node. Any other
                        // value means mappingNode was filled, and it is read below.
                        int     mappingResult = GetContext().GetSubmissionObserver().FindRegionalNode(GetSubmissionFrame().Leaves[index].IsRegionalLeaf(), title, ref mappingNode, ref mappedValue);
                        if (mappingResult == -1)
                        {
                            string unmappedMessage = StringTable.zd(1595468940) + title + StringTable.zd(1595443591);
                            if (titleMappingNode != null)
                            {
                                AppendLeafMetadataElement(titleMappingNode, GetSubmissionFrame().Leaves[index], unmappedMessage);
                            }
                        }
                        else if (mappingResult == 0)
                        {
                            string shortMessage = StringTable.zd(1595468881) + title + StringTable.zd(1595443591);
                            if (titleMappingNode != null)
                            {
                                AppendLeafMetadataElement(titleMappingNode, GetSubmissionFrame().Leaves[index], shortMessage);
                            }
                        }
                        else
                        {
                            if (titleConsistencyNode != null)
                            {
                                // The operation attribute of the matched node is read, not the
                                // operation of the leaf. A match whose own operation is the fourth
                                // value is reported even when the leaf itself is valid.
                                string mappedOperation = XMLQuery.GetAttribute(mappingNode, StringTable.zd(1595419064));
                                if (TextOption.TextEquals(mappedOperation, StringTable.zd(1595418969)))
                                {
                                    string operationMessage = StringTable.zd(1595468915) + title + StringTable.zd(1595443591);
                                    AppendLeafMetadataElement(titleConsistencyNode, GetSubmissionFrame().Leaves[index], operationMessage);
                                }
                                // The title read in this loop is the raw attribute. It must be
                                // lowercased and trimmed the same way as in the first pass, or it
                                // would never hit a key in duplicateTitles.
                                string normalizedTitle = title.ToLower().Trim();
                                if (duplicateTitles.ContainsKey(normalizedTitle))
                                {
                                    string duplicateMessage = StringTable.zd(1595469003) + title + StringTable.zd(1595443591);
                                    AppendLeafMetadataElement(titleConsistencyNode, GetSubmissionFrame().Leaves[index], duplicateMessage);
                                }
                                string expectedValue;
                                // When no entry is found, HasEntryInSequence supplies
                                // expectedValue through its out parameter. The message prints that
                                // value next to the leaf's own title.
                                bool   titleMatches = GetContext().GetSubmissionObserver().HasEntryInSequence(GetSubmissionFrame().Leaves[index].IsRegionalLeaf(), normalizedTitle, out expectedValue);
                                if (!titleMatches)
                                {
                                    string mismatchMessage = StringTable.zd(1595469171) + expectedValue + StringTable.zd(1595469070) + title + StringTable.zd(1595443591);
                                    AppendLeafMetadataElement(titleConsistencyNode, GetSubmissionFrame().Leaves[index], mismatchMessage);
                                }
                            }
                        }
                    }
                }
            }
            if (hrefLengthNode != null)
            {
                if (!TextOption.IsEmpty(href))
                {
                    // The measured path is the href as it would sit under the sequence folder.
                    // Backslashes become forward slashes, leading slashes are dropped, and the
                    // sequence number is prefixed. Regional leaves also get the lowercased region
                    // in front. The total length is therefore the sequence number plus the
                    // separator strings, the region for regional leaves, and the cleaned href, all
                    // compared against MaxLengthHref.
                    string fullHref = href;
                    fullHref = fullHref.Replace('\\', '/');
                    fullHref = fullHref.TrimStart(new char[]
                    {
                        '/'
                    });
                    if (isRegional)
                    {
                        fullHref = GetContext().sequenceInfo.sequenceNum + StringTable.zd(1595443625) + GetContext().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + fullHref;
                    }
                    else
                    {
                        fullHref = GetContext().sequenceInfo.sequenceNum + StringTable.zd(1595420113) + fullHref;
                    }
                    if (fullHref.Length > GetSettingsFrame().MaxLengthHref)
                    {
                        // The message reports both the measured length and the configured limit,
                        // each wrapped in the same closing text used by the other messages.
                        string message = StringTable.zd(1595469550) + fullHref.Length.ToString() + StringTable.zd(1595443591);
                        message = message + StringTable.zd(1595469448) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
                        AppendLeafMetadataElement(hrefLengthNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (hrefFolderNode != null)
            {
                if (rawHref != null)
                {
                    // A new Regex is built for every leaf that has an href. The folder is
                    // everything before the last separator, or the whole href when there is none.
                    // Backslashes are not converted here, unlike in the length checks.
                    Regex  folderPattern = new Regex(StringTable.zd(1595469481));
                    string folder        = href.LastIndexOf(StringTable.zd(1595420113)) == -1 ? href : href.Substring(0, href.LastIndexOf(StringTable.zd(1595420113)));
                    if (!folderPattern.IsMatch(folder))
                    {
                        string message = StringTable.zd(1595469379);
                        AppendLeafMetadataElement(hrefFolderNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (fileNameNode != null)
            {
                if (rawHref != null)
                {
                    // The pattern is matched against only the part after the last separator, or
                    // against the whole href when it contains no separator.
                    string fileName = href;
                    if (href.Contains(StringTable.zd(1595420113)))
                    {
                        try
                        {
                            fileName = href.Substring(href.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch {}
                    }
                    Regex fileNamePattern = new Regex(StringTable.zd(1595469420));
                    if (!fileNamePattern.IsMatch(fileName))
                    {
                        string message = StringTable.zd(1595469313);
                        AppendLeafMetadataElement(fileNameNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (fileNameLengthNode != null)
            {
                if (rawHref != null)
                {
                    // Unlike the filename-pattern check, backslashes are first turned into forward
                    // slashes before the split. The length limit therefore applies to the last
                    // path segment under either style of separator.
                    string fileName = href.Replace('\\', '/');
                    if (fileName.Contains(StringTable.zd(1595420113)))
                    {
                        try
                        {
                            fileName = fileName.Substring(fileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
                        }
                        catch {}
                    }
                    if (fileName.Length > GetSettingsFrame().MaxFileNameLength)
                    {
                        string message = StringTable.zd(1595469782) + fileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
                        AppendLeafMetadataElement(fileNameLengthNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (textDataEmptyNode != null)
            {
                // This runs whether or not a content child exists, so textData may be null here.
                if (TextOption.IsEmpty(textData))
                {
                    string message = StringTable.zd(1595469800);
                    AppendLeafMetadataElement(textDataEmptyNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (textDataCharactersNode != null)
            {
                // The content text is flagged when it starts or ends with one fixed string. The
                // same test is applied to attribute values below and to section titles in
                // ValidateStructure.
                if (textData != null && (textData.StartsWith(StringTable.zd(1595469701)) || textData.EndsWith(StringTable.zd(1595469701))))
                {
                    string message = StringTable.zd(1595469709) + textData + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(textDataCharactersNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (attributeCharactersNode != null)
            {
                bool   hasInvalidAttrib = false;
                string attributeNames   = string.Empty;
                // Every attribute on the leaf is tested, not a fixed set. All offending attribute
                // names are gathered into a single message per leaf rather than one message each.
                for (int attributeIndex = 0; attributeIndex < leaf.Attributes.Count; attributeIndex++)
                {
                    string localName = leaf.Attributes[attributeIndex].Name;
                    string value     = leaf.Attributes[attributeIndex].Value;
                    if (value.StartsWith(StringTable.zd(1595469701)) || value.EndsWith(StringTable.zd(1595469701)))
                    {
                        attributeNames   = attributeNames + StringTable.zd(1595420148) + localName;
                        hasInvalidAttrib = true;
                    }
                }
                if (hasInvalidAttrib)
                {
                    // Each name was appended after a separator string, and any commas at the very
                    // start of the joined list are removed before it goes into the message.
                    attributeNames = attributeNames.TrimStart(new char[]
                    {
                        ','
                    });
                    string message = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);
                    AppendLeafMetadataElement(attributeCharactersNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (checksumMissingNode != null)
            {
                // A missing checksum is reported for every leaf, whatever its operation. For the
                // fourth operation value, a leaf with no checksum passes the not-allowed check
                // further down, so the two checks can disagree for the same leaf.
                string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                if (TextOption.IsEmpty(checksum))
                {
                    string message = StringTable.zd(1595469667);
                    AppendLeafMetadataElement(checksumMissingNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
            if (fileMissingNode != null)
            {
                if (operation != StringTable.zd(1595418969))
                {
                    if (!TextOption.IsEmpty(href))
                    {
                        // Doc.exists is only consulted for leaves that reference a file. Leaves
                        // with the fourth operation value and leaves with an empty href are never
                        // reported as missing files.
                        if (!GetSubmissionFrame().Leaves[index].Doc.exists)
                        {
                            string message = StringTable.zd(1595463087);
                            AppendLeafMetadataElement(fileMissingNode, GetSubmissionFrame().Leaves[index], message);
                        }
                    }
                }
            }
            if (metadataNode != null)
            {
                if (operation != StringTable.zd(1595418969))
                {
                    if (!TextOption.IsEmpty(href))
                    {
                        // ReportLeafMetadata runs under the same conditions as the file check. It
                        // receives all four metadata rule nodes, and only the first one is checked
                        // for null before the call.
                        ReportLeafMetadata(metadataNode, metadataNode2, metadataNode3, metadataNode4, GetSubmissionFrame().Leaves[index]);
                    }
                }
            }
            if (checksumNotAllowedNode != null)
            {
                if (TextOption.TextEquals(operation, StringTable.zd(1595418969)))
                {
                    string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
                    if (checksum != null && checksum.Length > 0)
                    {
                        string message = StringTable.zd(1595469630);
                        AppendLeafMetadataElement(checksumNotAllowedNode, GetSubmissionFrame().Leaves[index], message);
                    }
                }
            }
            if (textLengthNode != null)
            {
                // The content text and this attribute are measured against the same
                // MaxTextDataLength. Each one that exceeds it produces its own message, and the
                // two messages differ only in their opening text.
                string otherText = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595416790));
                if (textData != null && textData.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string textMessage = StringTable.zd(1595468027) + textData.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataElement(textLengthNode, GetSubmissionFrame().Leaves[index], textMessage);
                }
                if (otherText != null && otherText.Length > GetSettingsFrame().MaxTextDataLength)
                {
                    string otherMessage = StringTable.zd(1595467916) + otherText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString();
                    AppendLeafMetadataElement(textLengthNode, GetSubmissionFrame().Leaves[index], otherMessage);
                }
            }
            if (leadingCharacterNode != null)
            {
                string value = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
                bool   ok    = false;
                // A missing or empty attribute is reported, because ok starts false. char.IsLetter
                // accepts any Unicode letter, not just ASCII. A value that starts with the fixed
                // prefix is also accepted.
                if (value != null && value.Length > 0)
                {
                    char chr = value.ToCharArray()[0];
                    if (char.IsLetter(chr) || value.StartsWith(StringTable.zd(1595467946)))
                    {
                        ok = true;
                    }
                }
                if (!ok)
                {
                    string message = StringTable.zd(1595467858);
                    AppendLeafMetadataElement(leadingCharacterNode, GetSubmissionFrame().Leaves[index], message);
                }
            }
        }
    }

    /// <summary>
    /// The sections-present rule fires once, with no per-entry detail, as soon as NEList has any
    /// entry. The loop then checks each entry's title separately.
    /// </summary>
    public void ValidateStructure(List<XmlNode> nodes)
    {
        Dictionary<string, XmlNode> nodesByKey          = IndexNodesByKey(nodes);
        XmlNode                     emptyTitleNode      = FindNodeByKey(nodesByKey, StringTable.zd(1595441558));
        XmlNode                     sectionsPresentNode = FindNodeByKey(nodesByKey, StringTable.zd(1595441634));
        XmlNode                     titleCharactersNode = FindNodeByKey(nodesByKey, StringTable.zd(1595441546));
        if (sectionsPresentNode != null)
        {
            if (GetSubmissionFrame().NEList.Count > 0)
            {
                string message = StringTable.zd(1595467886);
                AppendElement(sectionsPresentNode, message);
            }
        }
        eCTDQuery query = new eCTDQuery();
        for (int index = 0; index < GetSubmissionFrame().NEList.Count; index++)
        {
            XmlNode section = GetSubmissionFrame().NEList[index].Secion;
            string  module  = GetSubmissionFrame().NEList[index].Module;
            // The title comes from eCTDQuery.GetOriginalLeafTitle on the section node, and the
            // emptiness check is left to TextOption.IsEmpty.
            string  title   = query.GetOriginalLeafTitle(section);
            if (emptyTitleNode != null)
            {
                if (TextOption.IsEmpty(title))
                {
                    // Both title checks build the same message from the name of the section's
                    // parent element and the module. Only the rule node they are appended to tells
                    // them apart.
                    string message = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendElement(emptyTitleNode, message);
                }
            }
            if (titleCharactersNode != null)
            {
                if (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701))))
                {
                    string message = StringTable.zd(1595467832) + section.ParentNode.Name + StringTable.zd(1595468253) + module;
                    AppendElement(titleCharactersNode, message);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other two methods, the checks here do not test their rule nodes for null before
    /// calling AppendElement. The method first builds three parallel collections from the regional
    /// module group: leavesByModule, namedLeavesByModule and moduleNames. The later loops all
    /// depend on those collections.
    /// </summary>
    public void ValidateDtd(List<XmlNode> nodes)
    {
        Dictionary<string, XmlNode>       nodesByKey            = IndexNodesByKey(nodes);
        XmlNode                           documentNode          = FindNodeByKey(nodesByKey, StringTable.zd(1595441490));
        XmlNode                           hrefUnknownNode       = FindNodeByKey(nodesByKey, StringTable.zd(1595441478));
        XmlNode                           moduleCountNode       = FindNodeByKey(nodesByKey, StringTable.zd(1595441462));
        XmlNode                           moduleMissingNode     = FindNodeByKey(nodesByKey, StringTable.zd(1595441450));
        XmlNode                           hrefModuleNameNode    = FindNodeByKey(nodesByKey, StringTable.zd(1595441886));
        XmlNode                           applicationTypeNode   = FindNodeByKey(nodesByKey, StringTable.zd(1595441906));
        // SelectSingleNode runs an XPath query against the regional document. If nothing matches,
        // the collections stay empty, so only the exemption and application-type checks at the end
        // can report anything.
        XmlNode                           modulesGroup          = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(StringTable.zd(1595468237));
        List<string>                      moduleNames           = new List<string>();
        Dictionary<string, List<XmlNode>> leavesByModule        = new Dictionary<string, List<XmlNode>>();
        Dictionary<string, List<XmlNode>> namedLeavesByModule   = new Dictionary<string, List<XmlNode>>();
        if (modulesGroup != null)
        {
            for (int x = 0; x < modulesGroup.ChildNodes.Count; x++)
            {
                XmlNode node = modulesGroup.ChildNodes[x];
                if (node.NodeType == XmlNodeType.Element)
                {
                    string name = node.Name;
                    // The module name is the part of the element name after the last separator.
                    // When there is no separator, LastIndexOf returns -1 and the whole name is
                    // kept.
                    name = name.Substring(name.LastIndexOf(StringTable.zd(1595422785)) + 1);
                    List<XmlNode> leafList      = new List<XmlNode>();
                    List<XmlNode> namedLeafList = new List<XmlNode>();
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        XmlNode childNode = node.ChildNodes[i];
                        if (childNode.NodeType == XmlNodeType.Element && TextOption.TextEquals(childNode.Name, StringTable.zd(1595418675)))
                        {
                            leafList.Add(childNode);
                            string href = XMLQuery.GetAttribute(childNode, StringTable.zd(1595419048));
                            // Only the href is lowercased before the test, and the module name is
                            // used as it stands. A leaf counts as "named" when its href mentions
                            // the module.
                            if (href.ToLower().Contains(name))
                            {
                                namedLeafList.Add(childNode);
                            }
                        }
                    }
                    // Modules with no leaf children are left out of all three collections.
                    // Dictionary.Add throws if two module elements reduce to the same name.
                    if (leafList.Count > 0)
                    {
                        leavesByModule.Add(name, leafList);
                        namedLeavesByModule.Add(name, namedLeafList);
                        moduleNames.Add(name);
                    }
                }
            }
        }
        List<string> fileNames = GetDefaultFileNames();
        for (int moduleIndex = 0; moduleIndex < moduleNames.Count; moduleIndex++)
        {
            string moduleName       = moduleNames[moduleIndex];
            // Only the three regional module names are counted. More than one named leaf in any of
            // them is reported, using the parent element of the first such leaf.
            bool   isRegionalModule = TextOption.TextEquals(moduleName, StringTable.zd(1595455765))
                                      || TextOption.TextEquals(moduleName, StringTable.zd(1595455854))
                                      || TextOption.TextEquals(moduleName, StringTable.zd(1595455744));
            if (isRegionalModule)
            {
                List<XmlNode> namedLeaves = namedLeavesByModule[moduleName];
                if (namedLeaves.Count > 1)
                {
                    string message = StringTable.zd(1595468268) + namedLeaves[0].ParentNode.Name;
                    AppendElement(moduleCountNode, message);
                }
            }
        }
        for (int moduleIndex = 0; moduleIndex < moduleNames.Count; moduleIndex++)
        {
            string        moduleName  = moduleNames[moduleIndex];
            List<XmlNode> namedLeaves = namedLeavesByModule[moduleName];
            for (int leafIndex = 0; leafIndex < namedLeaves.Count; leafIndex++)
            {
                XmlNode leaf     = namedLeaves[leafIndex];
                string  href     = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
                // Each named leaf's href is resolved against RegionalBackboneFolder. An existing
                // file must contain form fields, and a file that does not exist gets a different
                // message.
                string  filePath = PathOptions.Combine(GetSubmissionFrame().Submission.RegionalBackboneFolder, href);
                if (FileSystemOptions.VerifyFileExists(filePath))
                {
                    // reportElement is created by the leaf's document only to satisfy the
                    // XPDFDocument constructor, and it is never inserted into the tree.
                    XmlElement reportElement = leaf.OwnerDocument.CreateElement(StringTable.zd(1595411426));
                    bool       hasFormFields = false;
                    try
                    {
                        XPDFDocument document = new XPDFDocument(filePath, href, reportElement, GetContext().sequenceInfo.applicationFolder, GetContext().sequenceInfo.sequenceNum);
                        hasFormFields = document.IsFormFieldExists();
                    }
                    catch {}
                    if (!hasFormFields)
                    {
                        string message = StringTable.zd(1595468107) + href + StringTable.zd(1595468128);
                        AppendElement(documentNode, message);
                    }
                }
                else
                {
                    string message = StringTable.zd(1595468107) + href + StringTable.zd(1595468032);
                    AppendElement(documentNode, message);
                }
            }
        }
        for (int moduleIndex = 0; moduleIndex < moduleNames.Count; moduleIndex++)
        {
            string        moduleName = moduleNames[moduleIndex];
            List<XmlNode> leaves     = leavesByModule[moduleName];
            for (int leafIndex = 0; leafIndex < leaves.Count; leafIndex++)
            {
                XmlNode leaf = leaves[leafIndex];
                string  href = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));
                // Every leaf of every module is checked here, not just the named ones. An href
                // that passes the ContainsAnyOf test against the default file names must also
                // contain the module name. string.Contains is ordinal and case-sensitive, unlike
                // the lowercased test that built namedLeaves.
                if (!ContainsAnyOf(fileNames, href))
                {
                    string message = StringTable.zd(1595468091) + href + StringTable.zd(1595468505) + leaf.ParentNode.Name;
                    AppendElement(hrefUnknownNode, message);
                }
                else
                {
                    if (!href.Contains(moduleName))
                    {
                        string message = StringTable.zd(1595468533) + href + StringTable.zd(1595468438) + leaf.ParentNode.Name;
                        AppendElement(hrefModuleNameNode, message);
                    }
                }
            }
        }
        bool isExempt = TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468472))
                        || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595468462));
        // && binds tighter than ||, so this adds one exemption: the third application type
        // combined with one particular submission type. The two application types on the line
        // above are exempt for any submission type.
        isExempt = isExempt || TextOption.TextEquals(GetSubmissionFrame().envelopeApplicationType, StringTable.zd(1595419278)) && TextOption.TextEquals(GetSubmissionFrame().envelopeSubmissionType, StringTable.zd(1595468372));
        int firstRegionCount  = 0;
        int secondRegionCount = 0;
        int thirdRegionCount  = 0;
        // A module that is missing from moduleNames leaves its count at 0. For example, a group
        // holding only the first regional module with two named leaves gives counts of 2, 0 and 0.
        for (int moduleIndex = 0; moduleIndex < moduleNames.Count; moduleIndex++)
        {
            string        moduleName  = moduleNames[moduleIndex];
            List<XmlNode> namedLeaves = namedLeavesByModule[moduleName];
            if (TextOption.TextEquals(moduleName, StringTable.zd(1595455765)))
            {
                firstRegionCount = namedLeaves.Count;
            }
            if (TextOption.TextEquals(moduleName, StringTable.zd(1595455854)))
            {
                secondRegionCount = namedLeaves.Count;
            }
            if (TextOption.TextEquals(moduleName, StringTable.zd(1595455744)))
            {
                thirdRegionCount = namedLeaves.Count;
            }
        }
        if (!isExempt)
        {
            // Only non-exempt submissions are required to have at least one named leaf across the
            // three regional modules. A single named leaf in any one of them is enough.
            if (secondRegionCount == 0 && firstRegionCount == 0 && thirdRegionCount == 0)
            {
                string message = StringTable.zd(1595468360);
                AppendElement(moduleMissingNode, message);
            }
        }
        // The two checks are symmetric. If the region's file-name list includes the first regional
        // name, named leaves in the second module are reported, and the reverse also holds. Both
        // can fire for one submission, and the third regional module is not considered here.
        List<string> regionFileNames = GetFileNamesForRegion(GetSubmissionFrame().envelopeApplicationType);
        bool         hasFirstRegion  = regionFileNames.Contains(StringTable.zd(1595455765));
        bool         hasSecondRegion = regionFileNames.Contains(StringTable.zd(1595455854));
        if (hasFirstRegion && secondRegionCount > 0)
        {
            string message = StringTable.zd(1595468756) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendElement(applicationTypeNode, message);
        }
        if (hasSecondRegion && firstRegionCount > 0)
        {
            string message = StringTable.zd(1595468562) + GetSubmissionFrame().envelopeApplicationType + StringTable.zd(1595468693);
            AppendElement(applicationTypeNode, message);
        }
    }
}

#endregion SubmissionValidator2
