/*
 * Runs validation checks on a submission: its sequence folders, ICH special sections, envelope
 * footers, root application-type values, region paths and region leaf attributes. Each problem is
 * reported as an error message appended under the node passed in. The int-returning validators
 * read shared state from GetContext (sequence info) and GetSubmissionFrame (parsed documents and
 * collected section lists), and each ends by returning the child count of that node. Several root
 * and path checks rely on helpers that cut a value out of a document's raw OuterXml text instead
 * of querying it as XML. Dictionary factories and a heading-template loader build lookup tables,
 * and ReportUnknownAttributeValues checks XPath-selected attributes against such a table.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;
using System.Xml;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// Checks that the sequence just before the current one exists as a folder in the application
    /// folder. Sequence "0000" is skipped because it has no predecessor. sequenceNum must parse as
    /// an integer.
    /// </summary>
    private int ValidateSequenceFolder(XmlNode node)
    {
        if (TextOption.TextEquals("0000", this.GetContext().sequenceInfo.sequenceNum) == false)
        {
            // Worked example: sequenceNum "0007" parses to 7, so seqBefore is 6, and the "0000"
            // format turns it into "0006" to match the four-digit folder names.
            int seqBefore = int.Parse(this.GetContext().sequenceInfo.sequenceNum) - 1;
            string seqBeforeString = seqBefore.ToString("0000");
            eCTDQuery queryTask = new eCTDQuery();
            List<string> list = queryTask.Get4DigitSequenceFolders(this.GetContext().sequenceInfo.applicationFolder);
            // The check only runs when more than one sequence folder is found. With a single
            // folder, or none, no message is produced even if the predecessor is absent.
            if (list.Count > 1)
            {
                bool foundSeq = false;
                for (int k = 0; k < list.Count; k++)
                {
                    string seq = list[k];
                    if (TextOption.TextEquals(seq, seqBeforeString))
                    {
                        foundSeq = true;
                        break;
                    }
                }
                if (foundSeq == false)
                {
                    // The text "00" is prepended to both sequence numbers in the message, so
                    // "0007" appears as "000007".
                    string message = "Sequence 00" + this.GetContext().sequenceInfo.sequenceNum + " is submitted, but sequence 00" + seqBeforeString;
                    this.AppendMessageElement(node, message, MessageSeverity.Error, null);
                }
            }
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Emits one error for each entry the submission frame collected in SectionWithNoLeaf, naming
    /// the section element, its parent element and the module id. Each collected section must have
    /// a parent node for the message to be built.
    /// </summary>
    private int ValidateSectionsWithNoLeaf(XmlNode node)
    {
        for (int k = 0; k < this.GetSubmissionFrame().SectionWithNoLeaf.Count; k++)
        {
            XmlNode curSection = this.GetSubmissionFrame().SectionWithNoLeaf[k].Secion;
            string moduleId = this.GetSubmissionFrame().SectionWithNoLeaf[k].Module;
            string message = "The section '" + curSection.Name + "' in node '" + curSection.ParentNode.Name + "' should have an explicit leaf element with ID = '" + moduleId;
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Requires a title attribute on every "pass" and every "fail" ICH special section, then
    /// requires the two lists to carry the same titles in the same order. Missing attributes and a
    /// failed mapping are reported as separate messages, so one bad section can produce both.
    /// </summary>
    private int ValidateSpecialSectionAttributesFirst(XmlNode node)
    {
        string tName = "title";
        // The pass and fail lists are fetched again from the frame on each call, and the other
        // attribute validators below fetch them the same way.
        List<ValSectionMetadata> pass = this.GetSubmissionFrame().GetICHSpecialSections("pass");
        List<ValSectionMetadata> fail = this.GetSubmissionFrame().GetICHSpecialSections("fail");
        for (int k = 0; k < pass.Count; k++)
        {
            XmlNode thisSection = pass[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, tName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + tName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        for (int k = 0; k < fail.Count; k++)
        {
            XmlNode thisSection = fail[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, tName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + tName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        // The mapping check pairs sections by list position, so reordering either list changes the
        // result even when the sets of titles are equal.
        bool oneToOne = SectionAttributesMatch(pass, fail, tName);
        if (oneToOne == false)
        {
            string message = "Attribute '" + tName + "' for 'pass' and 'fail' must have one to one mapping in 'ich-special-section'";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Same procedure as the title check, applied to the contact-name attribute: presence on every
    /// pass and fail section, then a positional one-to-one comparison.
    /// </summary>
    private int ValidateSpecialSectionAttributesSecond(XmlNode node)
    {
        string contactName = "contact-name";
        List<ValSectionMetadata> pass = this.GetSubmissionFrame().GetICHSpecialSections("pass");
        List<ValSectionMetadata> fail = this.GetSubmissionFrame().GetICHSpecialSections("fail");
        for (int k = 0; k < pass.Count; k++)
        {
            XmlNode thisSection = pass[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, contactName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + contactName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        for (int k = 0; k < fail.Count; k++)
        {
            XmlNode thisSection = fail[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, contactName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + contactName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        bool oneToOne = SectionAttributesMatch(pass, fail, contactName);
        if (oneToOne == false)
        {
            string message = "Attribute '" + contactName + "' for 'pass' and 'fail' must have one to one mapping in 'ich-special-section'";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Same procedure again for month-day: each pass and fail section must carry it, and the values
    /// must pair up position by position across the two lists.
    /// </summary>
    private int ValidateSpecialSectionAttributesThird(XmlNode node)
    {
        string tName = "month-day";
        List<ValSectionMetadata> pass = this.GetSubmissionFrame().GetICHSpecialSections("pass");
        List<ValSectionMetadata> fail = this.GetSubmissionFrame().GetICHSpecialSections("fail");
        for (int k = 0; k < pass.Count; k++)
        {
            XmlNode thisSection = pass[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, tName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + tName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        for (int k = 0; k < fail.Count; k++)
        {
            XmlNode thisSection = fail[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, tName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + tName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        bool oneToOne = SectionAttributesMatch(pass, fail, tName);
        if (oneToOne == false)
        {
            string message = "Attribute '" + tName + "' for 'pass' and 'fail' must have one to one mapping in 'ich-special-section'";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Only "fail" special sections are checked here, and only for presence of
    /// clinical-trial-phase. There is no pass/fail mapping comparison for this attribute.
    /// </summary>
    private int ValidateSectionAttributePresence(XmlNode node)
    {
        string tName = "clinical-trial-phase";
        List<ValSectionMetadata> fail = this.GetSubmissionFrame().GetICHSpecialSections("fail");
        for (int k = 0; k < fail.Count; k++)
        {
            XmlNode thisSection = fail[k].Secion;
            string title = XMLQuery.GetOriginalAttribute(thisSection, tName);
            if (TextOption.IsEmpty(title))
            {
                string message = "Attribute '" + tName + "' missing for element '" + thisSection.Name;
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Returns true when either list is empty, since there is nothing to pair. Returns false when
    /// both are non-empty but their counts differ. Otherwise it compares the attribute on sections
    /// at the same index with ordinal string equality. Example: titles [A, B] against [A, B] give
    /// true; [A, B] against [B, A] give false. Two missing values count as equal.
    /// </summary>
    private bool SectionAttributesMatch(List<ValSectionMetadata> sectionTwo, List<ValSectionMetadata> sectionOne, string attName)
    {
        bool bolInterResult = true;
        if (sectionTwo.Count > 0 && sectionOne.Count > 0)
        {
            bolInterResult = false;
            if (sectionOne.Count == sectionTwo.Count)
            {
                bolInterResult = true;
                for (int k = 0; k < sectionTwo.Count; k++)
                {
                    // bolInterResult is combined with &= rather than returning at the first
                    // mismatch, so every pair is read and any single difference makes the result
                    // false.
                    string titleTwo = XMLQuery.GetOriginalAttribute(sectionTwo[k].Secion, attName);
                    string titleOne = XMLQuery.GetOriginalAttribute(sectionOne[k].Secion, attName);
                    bolInterResult &= (titleTwo == titleOne);
                }
            }
        }
        return bolInterResult;
    }


    /// <summary>
    /// For every ICH special section, gathers which of the six listed attributes are present but
    /// empty and reports them together in one message per section. Sections with no such attribute
    /// produce no message.
    /// </summary>
    private int ValidateMissingSpecialAttributes(XmlNode node)
    {
        List<string> compareList = new List<string>();
        compareList.Add("contact-name");
        compareList.Add("expiry-days");
        compareList.Add("title");
        compareList.Add("date");
        compareList.Add("month-day");
        compareList.Add("clinical-trial-phase");
        List<ValSectionMetadata> sections = this.GetSubmissionFrame().ICHSpecialSections;
        for (int j = 0; j < sections.Count; j++)
        {
            XmlNode secionNode = sections[j].Secion;
            List<string> reqAttributes = new List<string>();
            for (int k = 0; k < compareList.Count; k++)
            {
                string attName = compareList[k];
                string value = XMLQuery.GetOriginalAttribute(secionNode, attName);
                // A null value is skipped, so an absent attribute is not reported by this check.
                // Only an attribute that exists with empty text is collected.
                if (value != null && TextOption.IsEmpty(value))
                {
                    reqAttributes.Add(attName);
                }
            }
            if (reqAttributes.Count > 0)
            {
                // Joins the names with ", ". Example: contact-name and date both empty give
                // "contact-name, date".
                string attList = string.Empty;
                for (int k = 0; k < reqAttributes.Count; k++)
                {
                    string attName = reqAttributes[k];
                    if (k == 0)
                    {
                        attList = attName;
                    }
                    else
                    {
                        attList = attList + ", " + attName;
                    }
                }
                string message = string.Empty;
                // Chooses "Attributes" or "Attribute" in the message depending on whether more
                // than one name was collected.
                if (reqAttributes.Count > 1)
                {
                    message = "Attributes " + attList + " not appropriate for element '" + secionNode.Name;
                }
                else
                {
                    message = "Attribute " + attList + " not appropriate for element '" + secionNode.Name;
                }
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }

        return node.ChildNodes.Count;
    }

    /// <summary>
    /// Returns false only when key equals either of the two listed names; any other key, including
    /// an empty one, yields true.
    /// </summary>
    private bool IsNotPlaceholderValue(string key)
    {
        bool isValid = (TextOption.TextEquals(key, "m1.gen.cover") == false && TextOption.TextEquals(key, "m1.gen.form") == false);
        return isValid;
    }


    /// <summary>
    /// True only when both AttValue and tagName are non-empty.
    /// </summary>
    private bool AreValuesPresent(string key, string AttValue, string tagName)
    {
        bool isValid = !TextOption.IsEmpty(AttValue) && !TextOption.IsEmpty(tagName);
        return isValid;
    }


    /// <summary>
    /// Builds a new lookup on each call whose keys act as a set of allowed names; the values are
    /// all empty strings.
    /// </summary>
    private Dictionary<string, string> CreateStatusKeys()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>
        {
            {"Leaflet text", string.Empty},
            {"Carton or label", string.Empty},
            {"Drawings", string.Empty}
        };
        return lookupDic;
    }


    /// <summary>
    /// Builds a new lookup of fifteen allowed keys: thirteen read from StringTable and two literals
    /// also present in CreateStatusKeys. A collection initializer calls Add, so two keys with equal
    /// text would make this throw ArgumentException when the table is built.
    /// </summary>
    private Dictionary<string, string> CreateCodeKeys()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>
        {
            {StringTable.zd(1595458892), string.Empty},
            {StringTable.zd(1595458919), string.Empty},
            {StringTable.zd(1595458817), string.Empty},
            {StringTable.zd(1595458877), string.Empty},
            {StringTable.zd(1595459284), string.Empty},
            {StringTable.zd(1595459319), string.Empty},
            {StringTable.zd(1595459307), string.Empty},
            {StringTable.zd(1595459205), string.Empty},
            {StringTable.zd(1595459246), string.Empty},
            {StringTable.zd(1595459149), string.Empty},
            {StringTable.zd(1595459088), string.Empty},
            {StringTable.zd(1595459130), string.Empty},
            {StringTable.zd(1595459537), string.Empty},
            {"Carton or label", string.Empty},
            {"Drawings", string.Empty}
        };
        return lookupDic;
    }


    /// <summary>
    /// Selects nodes in the region document with the given XPath and checks attribute attName on
    /// each. An empty value gets one error; a value that is not a key of allowedValues gets another
    /// error that includes the value.
    /// </summary>
    private void ReportUnknownAttributeValues(XmlNode node, string xpath, string attName, Dictionary<string, string> allowedValues)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;
        XmlNodeList nodeList = doc.SelectNodes(xpath);
        for (int k = 0; k < nodeList.Count; k++)
        {
            XmlNode curNode = nodeList[k];
            string value = XMLQuery.GetAttribute(curNode, attName);
            // The value is lowercased and trimmed before both the empty test and the dictionary
            // lookup, so surrounding whitespace never counts. GetAttribute must return a non-null
            // string here.
            value = value.ToLower().Trim();
            if (TextOption.IsEmpty(value))
            {
                string message = StringTable.zd(1595459572) + attName + StringTable.zd(1595459557);
                // Messages here go through AppendMessageIfNotNull, unlike the other validators in
                // this class, which use AppendMessageElement.
                this.AppendMessageIfNotNull(node, message, MessageSeverity.Error, null);
            }
            else
            {
                bool isUnknown = !allowedValues.ContainsKey(value);
                if (isUnknown)
                {
                    string message = StringTable.zd(1595459483) + attName + StringTable.zd(1595459466) + value + StringTable.zd(1595459507);
                    this.AppendMessageIfNotNull(node, message, MessageSeverity.Error, null);
                }
            }
        }
    }


    /// <summary>
    /// Builds a three-entry table; all three of its keys also appear as keys in CreateRemapTable,
    /// read from the same StringTable entries.
    /// </summary>
    private Dictionary<string, string> CreateMappingTable()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>
        {
            {StringTable.zd(1595459512), StringTable.zd(1595459493)},
            {StringTable.zd(1595459412), StringTable.zd(1595459393)},
            {StringTable.zd(1595459430), StringTable.zd(1595459347)}
        };
        return lookupDic;
    }


    /// <summary>
    /// Builds a ten-entry table in which several keys share a target value. The first four entries
    /// all map to the same StringTable entry, and three other keys share another target.
    /// </summary>
    private Dictionary<string, string> CreateRemapTable()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>
        {
            {StringTable.zd(1595459339), StringTable.zd(1595459380)},
            {StringTable.zd(1595459512), StringTable.zd(1595459380)},
            {StringTable.zd(1595459412), StringTable.zd(1595459380)},
            {StringTable.zd(1595459430), StringTable.zd(1595459380)},
            {StringTable.zd(1595457758), StringTable.zd(1595457739)},
            {StringTable.zd(1595457789), StringTable.zd(1595457774)},
            {StringTable.zd(1595457664), StringTable.zd(1595457677)},
            {StringTable.zd(1595457703), StringTable.zd(1595457616)},
            {StringTable.zd(1595457650), StringTable.zd(1595457739)},
            {StringTable.zd(1595457663), StringTable.zd(1595457739)}
        };
        return lookupDic;
    }


    /// <summary>
    /// Builds a ten-entry table; the last four keys map to empty strings. Two keys share the same
    /// target. One target is read from the same StringTable entry as the first key of
    /// CreateRemapTable.
    /// </summary>
    private Dictionary<string, string> CreateLegacyMapping()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>
        {
            {StringTable.zd(1595457641), StringTable.zd(1595457562)},
            {StringTable.zd(1595458012), StringTable.zd(1595457993)},
            {StringTable.zd(1595457921), StringTable.zd(1595457562)},
            {StringTable.zd(1595457970), StringTable.zd(1595457983)},
            {StringTable.zd(1595457885), StringTable.zd(1595457870)},
            {StringTable.zd(1595457893), StringTable.zd(1595459339)},
            {StringTable.zd(1595457814), string.Empty},
            {StringTable.zd(1595457795), string.Empty},
            {StringTable.zd(1595457804), string.Empty},
            {StringTable.zd(1595457849), string.Empty}
        };
        return lookupDic;
    }


    /// <summary>
    /// Collects heading-template type to element pairs from every XML file in a folder named
    /// m1.headings.xml inside the sequence folder. If that folder does not exist, an empty
    /// dictionary is returned.
    /// </summary>
    private Dictionary<string, string> LoadFileAttributeMap()
    {
        Dictionary<string, string> lookupDic = new Dictionary<string, string>();
        string fileLocation = PathOptions.Combine(this.GetContext().sequenceInfo.sequenceFolder, "m1.headings.xml");
        bool fileExist = FileSystemOptions.VerifyFolderExists(fileLocation);
        if (fileExist)
        {
            // Files are listed without sorting, so when two files define the same type, which
            // element wins depends on the listing order.
            List<string> fileList = FileSystemOptions.GetAllFilesFromFolderNoSort(fileLocation, "*.xml");
            //It will loop through all the files in the folder
            for (int k = 0; k < fileList.Count; k++)
            {
                string file = fileList[k];
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);

                    XmlNodeList eracheckType = doc.GetElementsByTagName("heading-template");
                    for (int j = 0; j < eracheckType.Count; j++)
                    {
                        XmlNode getType = eracheckType[j];
                        string type = XMLQuery.GetAttribute(getType, "type");
                        string element = XMLQuery.GetAttribute(getType, "element");

                        // Keys are lowercased and trimmed, and only the first element seen for a
                        // type is kept. If reading or lowercasing throws, the catch below abandons
                        // the rest of that file but keeps entries already added.
                        type = type.ToLower().Trim();
                        bool isNew = !lookupDic.ContainsKey(type);
                        if (isNew)
                        {
                            lookupDic.Add(type, element);
                        }
                    }
                }
                catch
                {
                    //Do nothing failed to load the head template file
                }
            }
        }
        return lookupDic;
    }


    /// <summary>
    /// Every 'display' under msg-footers must have name "yes", and every 'display' under footer
    /// name "no". The missing-element error is raised when the parent is absent and also when it
    /// has no display children.
    /// </summary>
    private int ValidateRequiredNodeAttributes(XmlNode node)
    {
        // Both parents are looked up with env-prefixed XPath on the region document, and each
        // parent's display children are collected separately.
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;
        XmlNode footerDisplayA = doc.SelectSingleNode("/env:envelope/env:footer");
        XmlNode footerDisplayB = doc.SelectSingleNode("/env:envelope/env:msg-footers");

        XmlNodeList footerNo = null;
        XmlNodeList footerYes = null;

        // A parent that is absent leaves its list null, and the checks below treat null the same
        // as an empty list.
        if (footerDisplayA != null)
        {
            footerNo = footerDisplayA.SelectNodes("env:display");
        }
        if (footerDisplayB != null)
        {
            footerYes = footerDisplayB.SelectNodes("env:display");
        }

        if (footerYes == null || footerYes.Count <= 0)
        {
            string message = "The element 'msg-footers' should exist under 'envelope' element and atleast one 'display' element must exist";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            //check attribute name and value
            for (int k = 0; k < footerYes.Count; k++)
            {
                XmlNode headerNode = footerYes[k];
                string nameValue = XMLQuery.GetAttribute(headerNode, "name");
                // Any name other than "yes", including a missing one, is reported. The message
                // quotes the value found and the parent element's name.
                bool isTrue = !TextOption.TextEquals(nameValue, "yes");
                if (isTrue)
                {
                    string message = "The value of attribute name should be yes for element 'display' given value " + nameValue + " for element " + headerNode.ParentNode.Name;
                    this.AppendMessageElement(node, message, MessageSeverity.Error, null);
                }
            }
        }

        if (footerNo == null || footerNo.Count <= 0)
        {
            string message = "The element 'footer' should exist under 'envelope' element and atleast one 'display' element must exist";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            //check attribute name and value
            for (int k = 0; k < footerNo.Count; k++)
            {
                XmlNode headerNode = footerNo[k];
                string nameValue = XMLQuery.GetAttribute(headerNode, "name");
                // Mirrors the msg-footers loop, except that here every display must have the name
                // "no".
                bool isTrue = !TextOption.TextEquals(nameValue, "no");
                if (isTrue)
                {
                    string message = "The value of attribute name should be no for element 'display' given value " + nameValue + " for element " + headerNode.ParentNode.Name;
                    this.AppendMessageElement(node, message, MessageSeverity.Error, null);
                }
            }
        }
        return node.ChildNodes.Count;
    }


    private int ValidateSingleIchChild(XmlNode node)
    {
        // Reads from the ICH document. Only more than one applicant element is an error; zero
        // applicants, or a null list, pass.
        XmlDocument doc = this.GetSubmissionFrame().Submission.docICH;
        XmlNode applicantsApplicant = XMLQuery.GetSingleChild(doc, "applicants-applicant");
        List<XmlNode> listNode = XMLQuery.GetMultipleChildren(applicantsApplicant, "applicant");
        if (listNode != null && listNode.Count > 1)
        {
            string message = "The element 'applicants-applicant' cannot have > 1 'applicant' element";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// An application-type attribute that is absent (null) gets one error. When it is present, even
    /// with empty text, the check moves on to the submission-unit-type text, so at most one of the
    /// two errors is raised per call.
    /// </summary>
    private int ValidateIchRootAttribute(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docICH;
        string appType = XMLQuery.GetOriginalAttribute(doc.DocumentElement, "application-type");
        bool invalidAppType = appType == null;
        if (invalidAppType)
        {
            string message = "The application-type attribute is missing, a valid value must be entered as part of surface validation (e.g. PR2 methods).";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            string city = this.ExtractIchFolder(doc);
            bool isInvalid = TextOption.IsEmpty(city);
            if (isInvalid)
            {
                string message = "Submission-unit-type is missing, a valid value must be entered.";
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        return node.ChildNodes.Count;
    }


    private int ValidateIchRootValue(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docICH;
        string appType = XMLQuery.GetOriginalAttribute(doc.DocumentElement, "application-type");
        // Runs only when application-type is present; an absent attribute is left to
        // ValidateIchRootAttribute.
        bool invalidAppType = appType != null;
        if (invalidAppType)
        {
            // The comparison is exact and case-sensitive, so "Sub-NL-Leaflet" is rejected.
            bool isNotSubNlLeaflet = appType != "sub-nl-leaflet";
            if (isNotSubNlLeaflet)
            {
                string message = "The application-type requires 'sub-nl-leaflet' but '" + appType + "' is entered, A valid instance of submission-unit-type can be resolved.";
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
            else
            {
                string city = this.ExtractIchFolder(doc);
                // An empty submission-unit-type is not reported here; ValidateIchRootAttribute
                // covers that case.
                bool isInvalid = !TextOption.IsEmpty(city);
                if (isInvalid)
                {
                    // Example: "xyz-app" passes; "xyz-national" ends otherwise and is reported.
                    bool isTypeCheck = !city.EndsWith("-app");
                    if (isTypeCheck)
                    {
                        string message = "Application type " + city + "\"";
                        this.AppendMessageElement(node, message, MessageSeverity.Error, null);
                    }
                }
            }
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Same two-stage check as ValidateIchRootAttribute, applied to the region document and its
    /// extracted submission-unit-type text.
    /// </summary>
    private int ValidateRegionRootAttribute(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;
        string appType = XMLQuery.GetOriginalAttribute(doc.DocumentElement, "application-type");
        bool invalidAppType = appType == null;
        if (invalidAppType)
        {
            string message = "The application-type attribute is missing, a valid value must be entered as part of surface validation (e.g. PR2 methods).";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        else
        {
            string city = this.ExtractRegionFolder(doc);
            bool isInvalid = TextOption.IsEmpty(city);
            if (isInvalid)
            {
                string message = "Submission-unit-type is missing, a valid value must be entered.";
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
        }
        return node.ChildNodes.Count;
    }


    private int ValidateRegionRootValue(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;
        string appType = XMLQuery.GetOriginalAttribute(doc.DocumentElement, "application-type");
        bool invalidAppType = appType != null;
        if (invalidAppType)
        {
            // Accepts exactly "sub-reg" or "sub-next-reg", case-sensitive; any other present value
            // is reported with the value quoted.
            bool isNotSubRegOrOutRegExport = appType != "sub-reg" && appType != "sub-next-reg";
            if (isNotSubRegOrOutRegExport)
            {
                string message = "The application-type requires 'sub-reg' | 'sub-next-reg' but '" + appType + "' is entered, A valid instance of submission-unit-type can be resolved.";
                this.AppendMessageElement(node, message, MessageSeverity.Error, null);
            }
            else
            {
                string city = this.ExtractRegionFolder(doc);
                bool isInvalid = !TextOption.IsEmpty(city);
                if (isInvalid)
                {
                    // Example: "abc-national" and "abc-national-ebv" pass; "abc-app" is reported.
                    bool isTypeCheck = !city.EndsWith("-national") && !city.EndsWith("-national-ebv");
                    if (isTypeCheck)
                    {
                        string message = "Application type " + city + "\"";
                        this.AppendMessageElement(node, message, MessageSeverity.Error, null);
                    }
                }
            }
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Requires the extracted region text to begin with the au/list-of-regulators/ prefix.
    /// </summary>
    private int ValidateRegionPath(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;

        string file = this.ExtractRegionFolder(doc);
        // Lowercasing and turning backslashes into forward slashes let "AU\List-Of-Regulators\x"
        // pass as "au/list-of-regulators/x". An empty extraction fails the prefix and is reported
        // with an empty value.
        string fileLower = file.ToLower().Replace('\\', '/');
        bool isIncorrectLeafHrefName = !fileLower.StartsWith("au/list-of-regulators/");
        if (isIncorrectLeafHrefName)
        {
            string message = "The value must start with 'au/list-of-regulators/' but '" + file + "' has been populated ";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// This reads docRegion through ExtractAltFolder.
    /// </summary>
    private int ValidateIchPath(XmlNode node)
    {
        XmlDocument doc = this.GetSubmissionFrame().Submission.docRegion;

        string file = this.ExtractAltFolder(doc);
        // The same normalization as ValidateRegionPath, checked against the us/list-eug/ prefix.
        string fileLower = file.ToLower().Replace('\\', '/');
        bool isIncorrectLeafHrefName = !fileLower.StartsWith("us/list-eug/");
        if (isIncorrectLeafHrefName)
        {
            string message = "The value must start with 'us/list-eug/' but '" + file + "' has been populated ";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    /// <summary>
    /// Works on raw text, not XML nodes. It keeps the serialized document up to the first
    /// "&lt;envelope", finds "&lt;submission-unit-type" there, cuts at the first "attributes", and
    /// returns what lies between the first and last double quote of that slice. Example:
    /// `&lt;submission-unit-type code="abc-app" attributes` gives `abc-app`.
    /// </summary>
    private string ExtractIchFolder(XmlDocument doc)
    {
        string resuli = string.Empty;
        try
        {
            string enName = doc.OuterXml;
            string enNameB = "<envelope";
            int startM = enName.IndexOf(enNameB);
            // If "<envelope" is not present, IndexOf returns -1 and Substring throws. The empty
            // catch then leaves the result as the empty string, which the callers report as
            // missing.
            string enNameABank = enName.Substring(0, startM);
            startM = enNameABank.IndexOf("<submission-unit-type");
            // The tests use > 0, so a match at index 0 of the searched text is handled the same as
            // no match.
            if (startM > 0)
            {
                string country = enNameABank.Substring(startM);
                startM = country.IndexOf("attributes");
                if (startM > 0)
                {
                    string country1 = country.Substring(0, startM);

                    startM = country1.IndexOf("\"");
                    if (startM > 0)
                    {
                        string country2 = country1.Substring(startM + 1);
                        startM = country2.LastIndexOf("\"");
                        if (startM > 0)
                        {
                            resuli = country2.Substring(0, startM);
                        }
                    }
                }
            }
        }
        catch
        {

        }
        return resuli;
    }


    /// <summary>
    /// Follows the same text-scanning steps as ExtractIchFolder, so both return the same value for
    /// the same document; the callers here pass the region document.
    /// </summary>
    private string ExtractRegionFolder(XmlDocument doc)
    {
        string resuli = string.Empty;
        try
        {
            string enName = doc.OuterXml;
            string enNameB = "<envelope";
            int startM = enName.IndexOf(enNameB);
            string enNameABank = enName.Substring(0, startM);
            startM = enNameABank.IndexOf("<submission-unit-type");
            if (startM > 0)
            {
                string country = enNameABank.Substring(startM);
                startM = country.IndexOf("attributes");
                if (startM > 0)
                {
                    string country1 = country.Substring(0, startM);
                    startM = country1.IndexOf("\"");
                    if (startM > 0)
                    {
                        string country2 = country1.Substring(startM + 1);
                        startM = country2.LastIndexOf("\"");
                        if (startM > 0)
                        {
                            resuli = country2.Substring(0, startM);
                        }
                    }
                }
            }
        }
        catch
        {

        }
        return resuli;
    }


    /// <summary>
    /// This scans the "&lt;cover-letter-listed-authority" tag instead and takes the text after
    /// "xlink:href" up to the last double quote before "attributes", without the '="' that follows
    /// the attribute name.
    /// </summary>
    private string ExtractAltFolder(XmlDocument doc)
    {
        string resuli = string.Empty;
        try
        {
            string enName = doc.OuterXml;
            string enNameB = "<envelope";
            int startM = enName.IndexOf(enNameB);
            string enNameABank = enName.Substring(0, startM);
            string seaker = "<cover-letter-listed-authority";
            startM = enNameABank.IndexOf(seaker);
            if (startM > 0)
            {
                string country = enNameABank.Substring(startM);
                startM = country.IndexOf("attributes");
                if (startM > 0)
                {
                    string country1 = country.Substring(0, startM);
                    seaker = "xlink:href";
                    startM = country1.IndexOf(seaker);
                    if (startM > 0)
                    {
                        string country2 = country1.Substring(startM + seaker.Length);
                        // If no quote follows the attribute name, IndexOf returns -1 and +1 gives
                        // 0, so the text is kept whole. Example: `="us/list-eug/x" ` becomes
                        // `us/list-eug/x" `, and the last-quote cut then yields `us/list-eug/x`.
                        country2 = country2.Substring(country2.IndexOf('"') + 1);

                        startM = country2.LastIndexOf("\"");
                        if (startM > 0)
                        {
                            resuli = country2.Substring(0, startM);
                        }
                    }
                }
            }
        }
        catch
        {

        }
        return resuli;
    }


    /*
     *Operation attribute should be an add 
     */
    private int ValidateRegLeafOperation(XmlNode node)
    {
        // Reads regLeafOperation from the submission frame, so that value must already have been
        // collected there before this runs.
        string operation = this.GetSubmissionFrame().Submission.regLeafOperation;
        bool invalidType = !TextOption.TextEqualsWithCase(operation, "add");
        if (invalidType)
        {
            string message = "operation attribute is '" + operation + "\"";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


    private int ValidateRegLeafHref(XmlNode node)
    {
        string atthref = this.GetSubmissionFrame().Submission.regLeafHref;
        // Example: region "East" gives "us/east/" after lowercasing. Only this expected fragment
        // is lowercased, not the href itself.
        string moduleRegion = "us/" + this.GetContext().sequenceInfo.appRecord.Region + "/";
        moduleRegion = moduleRegion.ToLower();
        // Contains matches the fragment anywhere in the href, not only at the start. Contains
        // compares ordinally and case-sensitively, so "US/east/" in the href does not match.
        // regLeafHref must be non-null.
        bool invalideffect = !atthref.Contains(moduleRegion);
        if (invalideffect)
        {
            string message = "HREF should start with '" + atthref + "\"";
            this.AppendMessageElement(node, message, MessageSeverity.Error, null);
        }
        return node.ChildNodes.Count;
    }


}
