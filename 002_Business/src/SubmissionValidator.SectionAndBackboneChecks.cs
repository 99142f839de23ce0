/*
 * Runs a series of submission checks that read the shared submission frame and context and add
 * error, warning or information messages under a given XML node through AppendMessageElement or
 * AppendRuleNode. Section checks walk the frame's section lists, and the sequence-folder checks
 * look for required files and validate a checksum's length. The special-section checks test
 * attribute presence and compare two section lists position by position. The regional and ICH
 * document checks inspect the loaded XML documents. Support methods build fixed code sets and code
 * mappings, and load code/value lookups from sequence-folder files, a configured lookup document
 * or downloaded documents, skipping any that fail to read.
 */
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using Prototype.Business.Model.Config;
using System.IO;
using System.Collections;
using System.Net;
using System.Collections.Generic;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
    #region Leaf location
    // Checks that a leaf file is stored in the folder of the module that holds it.
    private void ValidateLeafFile(XmlNode node, ValLeafFileMetadata leafFile)
    {
        // Leaves whose module equals this one table value, compared with TextEquals, are skipped
        // entirely and never produce a location warning.
        bool skip = TextOption.TextEquals(leafFile.Module, StringTable.zd(1595418566));

        if (skip)
        {
            return;
        }

        XmlNode leaf = leafFile.Leaf;

        // The reference attribute read here uses the same key that CheckRegionNodes reads as an
        // item's reference, and the title key matches the one it passes with its warnings.
        string hrefValue = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
        string titleValue = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));

        // A leaf with no reference has no folder to check, so it returns silently instead of
        // warning.
        bool isEmpty = TextOption.IsEmpty(hrefValue);

        if (isEmpty)
        {
            return;
        }

        string leafPath = hrefValue ?? string.Empty;
        // The expected folder comes from the leaf's logical parent, not its physical XML parent,
        // so a leaf nested under an intermediate element is checked against its logical section's
        // folder.
        string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
        string moduleName = GetSubmissionFrame().GetStructure().GetExpectedFolder(true, parentName);
        // Only the folder part of the reference is compared, so the file name itself plays no part
        // in the check.
        string folderPath = PathOptions.GetFolderPath(leafPath);
        bool processFolderPath = false;

        // A folder passes if it equals the module folder, lies below it, or is accepted by the
        // frame's own test. The keyword fallback below runs only when all three fail.
        bool equals = PathOptions.PathEquals(folderPath, moduleName);

        if (equals)
        {
            processFolderPath = true;
        }
        else
        {
            // The leaf's folder is the first argument, so this asks whether it starts with the
            // module path. A leaf stored below the module's own path passes.
            bool startsWithModule = PathOptions.PathStartsWith(folderPath, moduleName);

            if (startsWithModule)
            {
                processFolderPath = true;
            }
            else
            {
                processFolderPath = GetSubmissionFrame().GetStructure().IsKnownFolder(folderPath);
            }
        }

        // The fallback is a last chance for module names that contain the keyword: the keyword is
        // removed from the module path and the prefix test is repeated against what remains.
        bool reverseMatch = processFolderPath == false;

        if (reverseMatch)
        {
            string keyWord = StringTable.zd(1595461304);

            // Only the module name is lowercased before the search, so the keyword must be stored
            // in lower case for Contains to find it.
            bool hasKeyWord = moduleName.ToLower().Contains(keyWord);

            if (hasKeyWord)
            {
                // This overwrites moduleName with a lowercased copy that has every occurrence of
                // the keyword removed. The warning below therefore reports this altered name, not
                // the name the frame returned.
                moduleName = moduleName.ToLower().Replace(keyWord, string.Empty);
                bool startsWith = PathOptions.PathStartsWith(folderPath, moduleName);

                if (startsWith)
                {
                    processFolderPath = true;
                }
            }
        }

        bool questionableLeafLocation = processFolderPath == false;

        if (questionableLeafLocation)
        {
            // The warning names the leaf path, the module folder (possibly altered by the
            // fallback), the title and the logical parent. The title is also passed as the
            // message's extra argument.
            string message = StringTable.zd(1595461295) + leafPath + StringTable.zd(1595461187) + moduleName
                + StringTable.zd(1595478842) + titleValue + StringTable.zd(1595464379) + parentName;

            AppendMessageElement(node, message, MessageSeverity.Warning, titleValue);
        }
    }
    #endregion

    #region Section checks
    /// <summary>
    /// Reports, for each section in the frame's SectionList, every attribute whose value starts or
    /// ends with the same table string, and adds one error per section that lists all such
    /// attribute names. It returns the node's child count after any messages are added.
    /// </summary>
    public int CheckSectionAttributes(XmlNode node)
    {
        int index = 0;
        while (index < GetSubmissionFrame().SectionList.Count)
        {
            ValSectionMetadata section = GetSubmissionFrame().SectionList[index];
            XmlNode sectionNode = section.Secion;
            bool found = false;
            string attributeNames = string.Empty;

            for (int i = 0; i < sectionNode.Attributes.Count; i++)
            {
                string name = sectionNode.Attributes[i].Name;
                string value = sectionNode.Attributes[i].Value;

                // One attribute with that string at both ends is still counted only once, because
                // the two tests are joined by a single OR.
                bool padded = value.StartsWith(StringTable.zd(1595469701)) || value.EndsWith(StringTable.zd(1595469701));

                if (padded)
                {
                    // Each name is prefixed with the separator, so the built list begins with a
                    // separator that is stripped after the loop.
                    attributeNames = attributeNames + StringTable.zd(1595420148) + name;
                    found = true;
                }
            }

            if (found)
            {
                // TrimStart removes only leading ',' characters. For a section with padded
                // attributes a and b, the list is built as separator+a+separator+b, and this step
                // removes the leading commas.
                attributeNames = attributeNames.TrimStart(new char[] { ',' });
                string message = StringTable.zd(1595469728) + attributeNames + StringTable.zd(1595469652);
                message = message + StringTable.zd(1595487145) + sectionNode.Name + StringTable.zd(1595485811) + section.Module;
                // One error is added per offending section rather than per attribute. The message
                // names the section's element and module.
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }

            index += 1;
        }

        // Like the other Check methods, this returns the current child count of node rather than a
        // count of findings.
        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Reports an error if the checksum file is missing from the sequence folder. Otherwise it
    /// reads the file and reports an error unless the content is exactly 32 characters long.
    /// </summary>
    private int CheckSequenceChecksum(XmlNode node)
    {
        string checksumPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
        bool missing = !FileSystemOptions.VerifyFileExists(checksumPath);

        if (missing)
        {
            string message = StringTable.zd(1595460668);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            string checksum = FileSystemOptions.GetFileContents(checksumPath);
            // The length of the whole content is tested. Any extra character read from the file,
            // including one at the end, makes the length differ from 32 and triggers the error.
            bool wrongLength = checksum.Length != 32;

            if (wrongLength)
            {
                // The message includes the actual length, so a 33-character file is reported with
                // 33.
                string message = StringTable.zd(1595460559) + checksum.Length.ToString() + StringTable.zd(1595460581);
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one error when the named file is not present in the sequence folder. Nothing else about
    /// the file is examined.
    /// </summary>
    private int CheckSequenceFileExists(XmlNode node)
    {
        string filePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));
        bool missing = !FileSystemOptions.VerifyFileExists(filePath);

        if (missing)
        {
            string message = StringTable.zd(1595462594);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one error for each entry in the frame's SectionWithNoLeaf list. Each message names the
    /// entry's module, the section's element name and the name of the section's parent element.
    /// </summary>
    private int CheckSectionsWithoutLeaf(XmlNode node)
    {
        int index = 0;
        while (index < GetSubmissionFrame().SectionWithNoLeaf.Count)
        {
            XmlNode section = GetSubmissionFrame().SectionWithNoLeaf[index].Secion;
            string module = GetSubmissionFrame().SectionWithNoLeaf[index].Module;

            string message = StringTable.zd(1595501780) + module + StringTable.zd(1595501767) + section.Name
                + StringTable.zd(1595460538) + section.ParentNode.Name + StringTable.zd(1595443591);
            AppendMessageElement(node, message, MessageSeverity.Error, null);

            index += 1;
        }

        return node.ChildNodes.Count;
    }
    #endregion

    #region ICH special sections
    /// <summary>
    /// Reads one attribute on two groups of special sections fetched by key. Each section where the
    /// attribute is empty gets an error, and a single further error is added when SectionListsMatch
    /// finds that the two groups disagree.
    /// </summary>
    private int CheckIchSpecialSectionsFirst(XmlNode node)
    {
        string attributeName = StringTable.zd(1595427213);
        List<ValSectionMetadata> firstSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426711));
        List<ValSectionMetadata> secondSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595425023));

        for (int i = 0; i < firstSections.Count; i++)
        {
            XmlNode section = firstSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            // A section that lacks the attribute is reported here too, as long as
            // TextOption.IsEmpty treats the value read for it as empty. Such a section also takes
            // part in the list comparison below.
            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        for (int i = 0; i < secondSections.Count; i++)
        {
            XmlNode section = secondSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        // This runs even when empty-value errors were added above, so one submission can receive
        // both kinds of message.
        bool matches = SectionListsMatch(firstSections, secondSections, attributeName);

        if (matches == false)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595460378);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Same procedure as CheckIchSpecialSectionsFirst, with a different attribute, a different pair
    /// of section groups and a different closing mismatch message.
    /// </summary>
    private int CheckIchSpecialSectionsSecond(XmlNode node)
    {
        string attributeName = StringTable.zd(1595432627);
        List<ValSectionMetadata> firstSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426777));
        List<ValSectionMetadata> secondSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426593));

        for (int i = 0; i < firstSections.Count; i++)
        {
            XmlNode section = firstSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        for (int i = 0; i < secondSections.Count; i++)
        {
            XmlNode section = secondSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        bool matches = SectionListsMatch(firstSections, secondSections, attributeName);

        if (matches == false)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458753);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Same procedure again, with its own attribute, group keys and mismatch message.
    /// </summary>
    private int CheckIchSpecialSectionsThird(XmlNode node)
    {
        string attributeName = StringTable.zd(1595432462);
        List<ValSectionMetadata> firstSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432611));
        List<ValSectionMetadata> secondSections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432521));

        for (int i = 0; i < firstSections.Count; i++)
        {
            XmlNode section = firstSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        for (int i = 0; i < secondSections.Count; i++)
        {
            XmlNode section = secondSections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        bool matches = SectionListsMatch(firstSections, secondSections, attributeName);

        if (matches == false)
        {
            string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595458736);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Unlike the three checks above, this fetches a single group and only reports sections whose
    /// attribute is empty. It makes no comparison between groups.
    /// </summary>
    private int CheckIchSectionAttributes(XmlNode node)
    {
        string attributeName = StringTable.zd(1595432795);
        List<ValSectionMetadata> sections = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432837));

        for (int i = 0; i < sections.Count; i++)
        {
            XmlNode section = sections[i].Secion;
            string value = XMLQuery.GetOriginalAttribute(section, attributeName);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595460422) + attributeName + StringTable.zd(1595501818) + section.Name;
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        return node.ChildNodes.Count;
    }

    // Both lists must hold the same number of sections with equal attribute values, position by position.
    private bool SectionListsMatch(List<ValSectionMetadata> firstSections, List<ValSectionMetadata> secondSections, string attributeName)
    {
        bool matches = true;
        // If either list is empty there is nothing to compare, so the result stays true. For
        // example, first [x] and second [] counts as a match.
        bool bothFilled = firstSections.Count > 0 && secondSections.Count > 0;

        if (bothFilled)
        {
            matches = false;
            // Lists of different lengths never match. For example, two sections against three
            // returns false without reading any attribute.
            bool sameCount = firstSections.Count == secondSections.Count;

            if (sameCount)
            {
                matches = true;

                for (int i = 0; i < firstSections.Count; i++)
                {
                    string firstValue = XMLQuery.GetOriginalAttribute(firstSections[i].Secion, attributeName);
                    string secondValue = XMLQuery.GetOriginalAttribute(secondSections[i].Secion, attributeName);
                    // The comparison is ordinal and case-sensitive, and two missing (null) values
                    // count as equal. For example, first values [a, b] against [a, c] fail at the
                    // second position, and matches stays false for the rest of the loop.
                    matches &= firstValue == secondValue;
                }
            }
        }

        return matches;
    }

    /// <summary>
    /// Checks every section in the frame's ICHSpecialSections against six attribute names. Each
    /// section that has at least one of these attributes present but empty gets a single error
    /// naming all of them.
    /// </summary>
    private int CheckEmptyIchAttributes(XmlNode node)
    {
        List<string> attributeNames = new List<string>();
        attributeNames.Add(StringTable.zd(1595432627));
        attributeNames.Add(StringTable.zd(1595432698));
        attributeNames.Add(StringTable.zd(1595427213));
        attributeNames.Add(StringTable.zd(1595432666));
        attributeNames.Add(StringTable.zd(1595432462));
        attributeNames.Add(StringTable.zd(1595432795));

        List<ValSectionMetadata> sections = GetSubmissionFrame().ICHSpecialSections;

        for (int index = 0; index < sections.Count; index++)
        {
            XmlNode section = sections[index].Secion;
            List<string> emptyAttributes = new List<string>();

            for (int i = 0; i < attributeNames.Count; i++)
            {
                string attributeName = attributeNames[i];
                string value = XMLQuery.GetOriginalAttribute(section, attributeName);

                // The null test limits this to attributes that are present, so a missing attribute
                // is never reported by this method.
                bool presentButEmpty = value != null && TextOption.IsEmpty(value);

                if (presentButEmpty)
                {
                    emptyAttributes.Add(attributeName);
                }
            }

            if (emptyAttributes.Count > 0)
            {
                string joined = string.Empty;

                for (int i = 0; i < emptyAttributes.Count; i++)
                {
                    if (i == 0)
                    {
                        joined = emptyAttributes[i];
                    }
                    else
                    {
                        joined = joined + StringTable.zd(1595420148) + emptyAttributes[i];
                    }
                }

                string message = string.Empty;

                // The message prefix changes with the count. For example, two empty attributes a
                // and b are joined as a+separator+b and use the plural wording, while one
                // attribute uses the singular wording.
                if (emptyAttributes.Count > 1)
                {
                    message = StringTable.zd(1595458565) + joined + StringTable.zd(1595501720) + section.Name;
                }
                else
                {
                    message = StringTable.zd(1595459019) + joined + StringTable.zd(1595501735) + section.Name;
                }

                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        return node.ChildNodes.Count;
    }
    #endregion

    #region Support methods
    /// <summary>
    /// Returns false when the value equals, through TextEquals, either of the two table strings,
    /// and true otherwise.
    /// </summary>
    private bool IsRealValue(string value)
    {
        bool isReal = !TextOption.TextEquals(value, StringTable.zd(1595461599)) && !TextOption.TextEquals(value, StringTable.zd(1595461628));
        return isReal;
    }

    /// <summary>
    /// True only when both values are non-empty. The name argument does not affect the result.
    /// </summary>
    private bool HasBothValues(string name, string firstValue, string secondValue)
    {
        bool hasBoth = !TextOption.IsEmpty(firstValue) && !TextOption.IsEmpty(secondValue);
        return hasBoth;
    }

    /// <summary>
    /// The dictionary acts as a set: only its keys matter and every value is empty. Add throws on a
    /// repeated key, so the keys must stay distinct.
    /// </summary>
    private Dictionary<string, string> BuildRequiredAttributeSet()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(StringTable.zd(1595458955), string.Empty);
        values.Add(StringTable.zd(1595458979), string.Empty);
        values.Add(StringTable.zd(1595458906), string.Empty);
        return values;
    }

    /// <summary>
    /// Another key-only set, used as a list of known codes. Its last two keys are also keys of
    /// BuildRequiredAttributeSet.
    /// </summary>
    private Dictionary<string, string> BuildKnownCodeSet()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(StringTable.zd(1595458892), string.Empty);
        values.Add(StringTable.zd(1595458919), string.Empty);
        values.Add(StringTable.zd(1595458817), string.Empty);
        values.Add(StringTable.zd(1595458877), string.Empty);
        values.Add(StringTable.zd(1595459284), string.Empty);
        values.Add(StringTable.zd(1595459319), string.Empty);
        values.Add(StringTable.zd(1595459307), string.Empty);
        values.Add(StringTable.zd(1595459205), string.Empty);
        values.Add(StringTable.zd(1595459246), string.Empty);
        values.Add(StringTable.zd(1595459149), string.Empty);
        values.Add(StringTable.zd(1595459088), string.Empty);
        values.Add(StringTable.zd(1595459130), string.Empty);
        values.Add(StringTable.zd(1595459537), string.Empty);
        values.Add(StringTable.zd(1595458979), string.Empty);
        values.Add(StringTable.zd(1595458906), string.Empty);
        return values;
    }

    // Reports regional nodes whose attribute is empty or holds a code that is not known.
    private void ValidateAttributeCodes(XmlNode node, string searchPath, string attributeName, Dictionary<string, string> knownCodes)
    {
        XmlDocument region = GetSubmissionFrame().Submission.docRegion;
        XmlNodeList items = region.SelectNodes(searchPath);

        for (int i = 0; i < items.Count; i++)
        {
            XmlNode item = items[i];
            string code = XMLQuery.GetAttribute(item, attributeName);
            // Codes are lowercased and trimmed before the lookup, and Dictionary's default key
            // comparison is case-sensitive. Keys in knownCodes therefore only match when they are
            // stored lowercased and without surrounding spaces.
            code = code.ToLower().Trim();

            bool isEmpty = TextOption.IsEmpty(code);

            if (isEmpty)
            {
                string message = StringTable.zd(1595459572) + attributeName + StringTable.zd(1595459557);
                // Both findings in this method are added with AppendRuleNode at Information
                // severity, not as errors. An empty attribute and an unknown code get different
                // messages, and the unknown-code message includes the normalized code.
                AppendRuleNode(node, message, MessageSeverity.Information, null);
            }
            else
            {
                bool unknown = !knownCodes.ContainsKey(code);

                if (unknown)
                {
                    string message = StringTable.zd(1595459483) + attributeName + StringTable.zd(1595459466) + code + StringTable.zd(1595459507);
                    AppendRuleNode(node, message, MessageSeverity.Information, null);
                }
            }
        }
    }

    /// <summary>
    /// Maps three codes to three values. Its three keys also appear in BuildCodeMappingB, where
    /// each maps to one shared value.
    /// </summary>
    private Dictionary<string, string> BuildCodeMappingA()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(StringTable.zd(1595459512), StringTable.zd(1595459493));
        values.Add(StringTable.zd(1595459412), StringTable.zd(1595459393));
        values.Add(StringTable.zd(1595459430), StringTable.zd(1595459347));
        return values;
    }

    /// <summary>
    /// Several keys map to the same value here. As with every map in this file, Add throws if a key
    /// is repeated.
    /// </summary>
    private Dictionary<string, string> BuildCodeMappingB()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(StringTable.zd(1595459339), StringTable.zd(1595459380));
        values.Add(StringTable.zd(1595459512), StringTable.zd(1595459380));
        values.Add(StringTable.zd(1595459412), StringTable.zd(1595459380));
        values.Add(StringTable.zd(1595459430), StringTable.zd(1595459380));
        values.Add(StringTable.zd(1595457758), StringTable.zd(1595457739));
        values.Add(StringTable.zd(1595457789), StringTable.zd(1595457774));
        values.Add(StringTable.zd(1595457664), StringTable.zd(1595457677));
        values.Add(StringTable.zd(1595457703), StringTable.zd(1595457616));
        values.Add(StringTable.zd(1595457650), StringTable.zd(1595457739));
        values.Add(StringTable.zd(1595457663), StringTable.zd(1595457739));
        return values;
    }

    /// <summary>
    /// The last four keys map to an empty string, so a lookup for them succeeds but returns an
    /// empty value.
    /// </summary>
    private Dictionary<string, string> BuildCodeMappingC()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(StringTable.zd(1595457641), StringTable.zd(1595457562));
        values.Add(StringTable.zd(1595458012), StringTable.zd(1595457993));
        values.Add(StringTable.zd(1595457921), StringTable.zd(1595457562));
        values.Add(StringTable.zd(1595457970), StringTable.zd(1595457983));
        values.Add(StringTable.zd(1595457885), StringTable.zd(1595457870));
        values.Add(StringTable.zd(1595457893), StringTable.zd(1595459339));
        values.Add(StringTable.zd(1595457814), string.Empty);
        values.Add(StringTable.zd(1595457795), string.Empty);
        values.Add(StringTable.zd(1595457804), string.Empty);
        values.Add(StringTable.zd(1595457849), string.Empty);
        return values;
    }

    // Collects code/value pairs from the lookup files found in the sequence folder.
    private Dictionary<string, string> LoadSequenceFileValues()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        string folder = PathOptions.Combine(GetSubmissionContext().sequenceInfo.sequenceFolder, StringTable.zd(1595471503));

        bool hasFolder = FileSystemOptions.VerifyFolderExists(folder);

        if (hasFolder)
        {
            // The files are not sorted, so when two files define the same code, the value kept
            // depends on the order in which the folder lists them.
            List<string> files = FileSystemOptions.GetAllFilesFromFolderNoSort(folder, StringTable.zd(1595457835));

            for (int index = 0; index < files.Count; index++)
            {
                string file = files[index];

                // Each file is parsed inside its own try, so a file that fails to load or parse is
                // skipped. Pairs read before the failure, from this file or from earlier files,
                // are kept. A missing folder returns an empty dictionary.
                try
                {
                    XmlDocument document = new XmlDocument();
                    // With no resolver, external resources referenced by the file are not fetched
                    // while it loads.
                    document.XmlResolver = null;
                    document.Load(file);

                    XmlNodeList items = document.GetElementsByTagName(StringTable.zd(1595458257));

                    for (int i = 0; i < items.Count; i++)
                    {
                        XmlNode item = items[i];
                        string code = XMLQuery.GetAttribute(item, StringTable.zd(1595437661));
                        string value = XMLQuery.GetAttribute(item, StringTable.zd(1595458244));
                        code = code.ToLower().Trim();

                        // The first value seen for a normalized code wins, and later duplicates
                        // are ignored rather than causing Add to throw.
                        if (!values.ContainsKey(code))
                        {
                            values.Add(code, value);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        return values;
    }

    // Collects code/value pairs for the submission's regional version from the configured lookup.
    private Dictionary<string, string> LoadAppSubTypeLookup()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        // Walks down two levels of the lookup document: first to the child with a fixed attribute
        // value, then to the child whose attribute equals the submission's regional version.
        XmlDocument lookup = ConfigUtil.GetAppSubTypeLookupXML();

        XmlNode group = XMLQuery.GetSingleChildWithAttribute(lookup.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595437661), StringTable.zd(1595444769));
        group = XMLQuery.GetSingleChildWithAttribute(group, StringTable.zd(1595418391), StringTable.zd(1595437661), GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion);

        // If the version group is missing or reading fails, the empty catch returns whatever pairs
        // were collected up to that point.
        try
        {
            foreach (XmlNode child in group.ChildNodes)
            {
                // The pairs are taken from the grandchildren of the version group, not from its
                // direct children.
                for (int i = 0; i < child.ChildNodes.Count; i++)
                {
                    XmlNode item = child.ChildNodes[i];
                    string code = XMLQuery.GetAttribute(item, StringTable.zd(1595417269));
                    string value = XMLQuery.GetAttribute(item, StringTable.zd(1595446822));
                    code = code.ToLower().Trim();

                    if (!values.ContainsKey(code))
                    {
                        values.Add(code, value);
                    }
                }
            }
        }
        catch
        {
        }

        return values;
    }

    // Collects code/value pairs from the lookup documents published next to the configured source.
    private Dictionary<string, string> LoadRemoteLookupValues()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        try
        {
            string sourcePath = StringTable.zd(1595501645);
            // Nothing is fetched unless the source path starts with this prefix. In that case an
            // empty dictionary is returned.
            bool isRemote = sourcePath.StartsWith(StringTable.zd(1595501581));

            if (isRemote)
            {
                // The base address is the directory part of the source path, with one table string
                // replaced by another throughout.
                string baseAddress = Path.GetDirectoryName(sourcePath);
                baseAddress = baseAddress.Replace(StringTable.zd(1595420102), StringTable.zd(1595423997));

                // Ten document addresses are built from the same base by appending fixed table
                // strings. They are fetched in this order, which decides which value wins for a
                // repeated code.
                ArrayList addresses = new ArrayList();
                addresses.Add(baseAddress + StringTable.zd(1595501624));
                addresses.Add(baseAddress + StringTable.zd(1595502037));
                addresses.Add(baseAddress + StringTable.zd(1595502072));
                addresses.Add(baseAddress + StringTable.zd(1595501970));
                addresses.Add(baseAddress + StringTable.zd(1595502013));
                addresses.Add(baseAddress + StringTable.zd(1595501899));
                addresses.Add(baseAddress + StringTable.zd(1595501933));
                addresses.Add(baseAddress + StringTable.zd(1595501837));
                addresses.Add(baseAddress + StringTable.zd(1595501865));
                addresses.Add(baseAddress + StringTable.zd(1595502324));

                foreach (string address in addresses)
                {
                    // Each address has its own try, so one failed download or parse skips only
                    // that document and the loop moves on to the next.
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.XmlResolver = null;
                        WebClient client = new WebClient();
                        // ServicePointManager settings apply to the whole process, not just this
                        // WebClient, so they also affect any other HTTP calls the program makes.
                        ServicePointManager.Expect100Continue = true;
                        // Adds TLS 1.2 and removes SSL 3.0, keeping whatever other protocols were
                        // already enabled.
                        ServicePointManager.SecurityProtocol = (ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12) & ~SecurityProtocolType.Ssl3;
                        // The whole response is downloaded into memory first and then parsed from
                        // that buffer.
                        Stream stream = new MemoryStream(client.DownloadData(address));
                        document.Load(stream);

                        XmlNodeList items = document.GetElementsByTagName(StringTable.zd(1595458257));

                        foreach (XmlNode item in items)
                        {
                            // Unlike the other loaders, codes here are neither lowercased nor
                            // trimmed. An item that lacks either attribute makes GetNamedItem
                            // return null, and the resulting exception abandons the rest of that
                            // document while keeping pairs already added.
                            string code = item.Attributes.GetNamedItem(StringTable.zd(1595437661)).Value;
                            string value = item.Attributes.GetNamedItem(StringTable.zd(1595458244)).Value;

                            if (!values.ContainsKey(code))
                            {
                                values.Add(code, value);
                            }
                        }

                        document = null;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            // The outer catch returns the pairs collected so far, so callers get a dictionary even
            // when an exception escapes the loop.
            return values;
        }
        catch
        {
            return values;
        }
    }
    #endregion

    #region Regional and ICH document checks
    private int CheckRegionNodes(XmlNode node)
    {
        // The submission's regional version selects which of two paths is used to find the first
        // parent node. The second parent always comes from one fixed path.
        bool isVersionMatch = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith(StringTable.zd(1595452192));
        XmlDocument region = GetSubmissionFrame().Submission.docRegion;

        string firstPath = isVersionMatch ? StringTable.zd(1595468237) : StringTable.zd(1595475808);
        XmlNode firstParent = region.SelectSingleNode(firstPath);
        XmlNode secondParent = region.SelectSingleNode(StringTable.zd(1595458314));

        XmlNodeList secondItems = null;
        XmlNodeList firstItems = null;

        if (firstParent != null)
        {
            // Both parents use the same relative path to select their items.
            firstItems = firstParent.SelectNodes(StringTable.zd(1595452064));
        }

        if (secondParent != null)
        {
            secondItems = secondParent.SelectNodes(StringTable.zd(1595452064));
        }

        // The second group is checked first, so its messages come before those of the first group.
        // A missing parent and a parent with no items produce the same error.
        bool noSecondItems = secondItems == null || !(secondItems.Count > 0);

        if (noSecondItems)
        {
            string message = StringTable.zd(1595458337);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            for (int i = 0; i < secondItems.Count; i++)
            {
                XmlNode item = secondItems[i];
                string status = XMLQuery.GetAttribute(item, StringTable.zd(1595419064));

                // Any item whose status is not the expected value, including an item with no
                // status, gets a warning that names the status and the item's parent element. The
                // item's title is passed as the extra argument.
                if (!TextOption.TextEquals(status, StringTable.zd(1595416781)))
                {
                    string message = StringTable.zd(1595464900) + status + StringTable.zd(1595502234) + item.ParentNode.Name;
                    AppendMessageElement(node, message, MessageSeverity.Warning, XMLQuery.GetAttribute(item, StringTable.zd(1595418605)));
                }
            }
        }

        bool noFirstItems = firstItems == null || !(firstItems.Count > 0);

        if (noFirstItems)
        {
            string message = StringTable.zd(1595464852);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            for (int i = 0; i < firstItems.Count; i++)
            {
                XmlNode item = firstItems[i];
                string status = XMLQuery.GetAttribute(item, StringTable.zd(1595419064));
                string reference = XMLQuery.GetAttribute(item, StringTable.zd(1595419048));

                if (!TextOption.TextEquals(status, StringTable.zd(1595416781)))
                {
                    // Warnings for the first group also include the item's reference attribute, so
                    // a user can find the file involved.
                    string message = StringTable.zd(1595464894) + status + StringTable.zd(1595478223) + item.ParentNode.Name
                        + StringTable.zd(1595502217) + reference;
                    AppendMessageElement(node, message, MessageSeverity.Warning, XMLQuery.GetAttribute(item, StringTable.zd(1595418605)));
                }
            }
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one error when the path matches more than one node in the ICH document. Zero or one
    /// match passes.
    /// </summary>
    private int CheckIchDocumentCount(XmlNode node)
    {
        XmlDocument ich = GetSubmissionFrame().Submission.docICH;
        XmlNodeList documents = ich.SelectNodes(StringTable.zd(1595449894));

        bool tooMany = documents != null && documents.Count > 1;

        if (tooMany)
        {
            string message = StringTable.zd(1595464756);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Reports an error when the root element has no version attribute. Otherwise it reports an
    /// error when ExtractSubmissionValue returns an empty value.
    /// </summary>
    private int CheckIchDocumentRegion(XmlNode node)
    {
        XmlDocument ich = GetSubmissionFrame().Submission.docICH;
        string version = XMLQuery.GetOriginalAttribute(ich.DocumentElement, StringTable.zd(1595437837));

        // Only a missing attribute (null) takes this branch. An attribute that is present but
        // empty moves on to the value check instead.
        if (version == null)
        {
            string message = StringTable.zd(1595465185);
            AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            string value = ExtractSubmissionValue(ich);

            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595465137);
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Checks the ICH root's version attribute against one accepted value. For that version, it
    /// also requires the extracted submission value to end with a fixed suffix.
    /// </summary>
    private int CheckIchVersionSuffix(XmlNode node)
    {
        XmlDocument ich = GetSubmissionFrame().Submission.docICH;
        string version = XMLQuery.GetOriginalAttribute(ich.DocumentElement, StringTable.zd(1595437837));

        // A missing version is skipped here, because CheckIchDocumentRegion already reports it.
        if (version != null)
        {
            // The comparison is ordinal and case-sensitive, so a version that differs only in
            // letter case is reported as another version.
            bool otherVersion = version != StringTable.zd(1595456799);

            if (otherVersion)
            {
                string message = StringTable.zd(1595464981) + version + StringTable.zd(1595465009);
                AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
            else
            {
                string value = ExtractSubmissionValue(ich);

                // An empty value is left to CheckIchDocumentRegion, so the suffix test runs only
                // on a non-empty value.
                if (!TextOption.IsEmpty(value))
                {
                    bool wrongSuffix = !value.EndsWith(StringTable.zd(1595465424));

                    if (wrongSuffix)
                    {
                        string message = StringTable.zd(1595465419) + value + StringTable.zd(1595443591);
                        AppendMessageElement(node, message, MessageSeverity.Error, null);
                    }
                }
            }
        }

        return node.ChildNodes.Count;
    }
    #endregion
}
