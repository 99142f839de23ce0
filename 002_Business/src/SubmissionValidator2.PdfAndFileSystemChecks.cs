/*
 * Checks a submission's PDFs, checksums and file-system layout, and records each finding as an
 * entry under an XML report node. ApplyDefaults runs the console PDF validator and walks the file
 * elements in the report it returns. It sorts each file by its location attribute, then files
 * version, flag, linearization, view-setting, feature, font and text findings under target nodes
 * looked up by key from the supplied list. The other methods each take one report node and append
 * an element per offending item, drawn from an MD5 check or from the submission frame's
 * file-system lists. They return the node's child count, except that CheckSequenceIntegrity
 * returns -100 when the document root asks for the check to be skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
    #region INSTANCE FUNCTIONS: Custom Validations on File System and Files
    /// <summary>
    /// Despite its name, this method fills report nodes with PDF findings. It uses AddErrorNode to
    /// write a per-file header entry and AddNumberedError to write the detail lines under it. Every
    /// file shares the same target nodes, so entries for many files pile up under one node in the
    /// order the validator reports the files.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> lstSuppData)
    {
        // Every target node is resolved once, before any file is tested. The later branches only
        // pick which of these nodes receives an entry.
        Dictionary<string, XmlNode> xmnTemp = IndexNodesByKey(lstSuppData);
        XmlNode xmnIncorrectCheckSumFile = FindNodeByKey(xmnTemp, StringTable.zd(1595469915));
        XmlNode xmnFileFeaturesFile = FindNodeByKey(xmnTemp, StringTable.zd(1595469903));
        XmlNode xmnUnusedFile1 = FindNodeByKey(xmnTemp, StringTable.zd(1595469923));
        XmlNode xmnUnusedFile2 = FindNodeByKey(xmnTemp, StringTable.zd(1595469847));
        XmlNode xmnLoadedFile = FindNodeByKey(xmnTemp, StringTable.zd(1595469835));
        XmlNode xmnPDFVersionFile = FindNodeByKey(xmnTemp, StringTable.zd(1595469887));
        XmlNode xmnPDFBelow14File = FindNodeByKey(xmnTemp, StringTable.zd(1595482143));
        XmlNode xmnViewSettingsFile = FindNodeByKey(xmnTemp, StringTable.zd(1595470291));
        XmlNode xmnFontFile = FindNodeByKey(xmnTemp, StringTable.zd(1595470279));
        XmlNode xmnFlagNotSetFile = FindNodeByKey(xmnTemp, StringTable.zd(1595470331));
        XmlNode xmnTextType1File = FindNodeByKey(xmnTemp, StringTable.zd(1595470211));
        XmlNode xmnTextType2File = FindNodeByKey(xmnTemp, StringTable.zd(1595470263));
        XmlNode xmnTextType3File = FindNodeByKey(xmnTemp, StringTable.zd(1595470251));
        XmlNode xmnTextType5File = FindNodeByKey(xmnTemp, StringTable.zd(1595470175));
        XmlNode xmnTextType4File = FindNodeByKey(xmnTemp, StringTable.zd(1595470195));
        XmlNode xmnType7File = FindNodeByKey(xmnTemp, StringTable.zd(1595482163));
        XmlNode xmnType8File = FindNodeByKey(xmnTemp, StringTable.zd(1595486381));
        XmlNode xmnEmbeddedType1File = FindNodeByKey(xmnTemp, StringTable.zd(1595470115));
        XmlNode xmnEmbeddedType2File = FindNodeByKey(xmnTemp, StringTable.zd(1595470551));
        XmlNode xmnEmbeddedType3File = FindNodeByKey(xmnTemp, StringTable.zd(1595470539));
        XmlNode xmnEmbeddedType9File = FindNodeByKey(xmnTemp, StringTable.zd(1595470591));
        XmlNode xmnEmbeddedType4File = FindNodeByKey(xmnTemp, StringTable.zd(1595470483));
        XmlNode xmnType6File = FindNodeByKey(xmnTemp, StringTable.zd(1595482151));
        XmlNode xmnUnusedFile3 = FindNodeByKey(xmnTemp, StringTable.zd(1595482587));
        XmlNode xmnSubFolderFile = FindNodeByKey(xmnTemp, StringTable.zd(1595482575));
        XmlNode xmnLinearizedExpectedFile = FindNodeByKey(xmnTemp, StringTable.zd(1595482595));
        XmlNode xmnLinearizedUnexpectedFile = FindNodeByKey(xmnTemp, StringTable.zd(1595486273));
        XmlNode xmnIndexedFile0 = FindNodeByKey(xmnTemp, StringTable.zd(1595470319));
        XmlNode xmnIndexedFile1 = FindNodeByKey(xmnTemp, StringTable.zd(1595482519));
        XmlNode xmnIndexedFile2 = FindNodeByKey(xmnTemp, StringTable.zd(1595482507));

        // The position in this list is what the index attribute of a text or embedded-font entry
        // selects. Entry 0 goes to xmnIndexedFile0, and so on. The list holds exactly three nodes,
        // so only indexes 0, 1 and 2 resolve.
        List<XmlNode> lstIndexedNodes = new List<XmlNode>();
        lstIndexedNodes.Add(xmnIndexedFile0);
        lstIndexedNodes.Add(xmnIndexedFile1);
        lstIndexedNodes.Add(xmnIndexedFile2);

        //validate + generate the PDF reports.
        ConsoleInvoker ivk = new ConsoleInvoker(GetContext());

        // The console validator receives the submission leaves and the PDF list, and returns its
        // findings as an XmlDocument that the rest of the loop reads.
        XmlDocument xdoc = ivk.ValidatePDFsAsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().pdfList);
        // The same attribute key is read twice: on the report root it gives the base directory,
        // and on each file element it gives that file's full path. Having both lets fileName be
        // derived by cutting off the base-directory prefix.
        string baseDir = XMLQuery.GetOriginalAttribute(xdoc.DocumentElement, StringTable.zd(1595409939));

        // The file elements to test are gathered from the report root using the path attribute
        // key. Each one is handled independently by the loop below.
        List<XmlNode> lstFileAttributeChild = GroupNodesByAttribute(xdoc.DocumentElement, StringTable.zd(1595409939));

        foreach (XmlNode xmnTested in lstFileAttributeChild)
        {
            // The features child and the property children inside it are looked up with the same
            // key. The number of property children decides whether a file-features entry is
            // written.
            XmlNode xnFileFeatures = XMLQuery.GetSingleChild(xmnTested, StringTable.zd(1595453704));
            List<XmlNode> xmnPropertyList = XMLQuery.GetMultipleChildren(xnFileFeatures, StringTable.zd(1595453704));

            XmlNode xnPDFInformation = XMLQuery.GetSingleChild(xmnTested, StringTable.zd(1595457402));
            string xreportType = XMLQuery.GetOriginalAttribute(xnPDFInformation, StringTable.zd(1595419618));
            // The report type must equal "Success" for boolType to be set. When it is, the file
            // gets an entry under the loaded-file node, but only on the branch where neither
            // checksum rule applies.
            bool boolType = TextOption.TextEquals(xreportType, "Success");

            string strVal = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595457389));
            string strIsLinearized = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595457380));
            string strViewSetting1 = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595457306));
            string strViewSetting2 = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595457283));
            // Both flags are true only when their attribute text matches "True" through
            // TextOption.TextEquals. Any other text leaves them false.
            bool boolCheckFlag1 = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595456354)), "True");
            bool boolCheckFlag2 = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595455366)), "True");

            // The fonts element supplies two separate lists of children, font entries and
            // embedded-font entries, and each list is processed in its own block further down.
            XmlNode xmnPDFFontsNodeList = XMLQuery.GetSingleChild(xmnTested, StringTable.zd(1595453588));
            List<XmlNode> xmlFontNode = XMLQuery.GetMultipleChildren(xmnPDFFontsNodeList, StringTable.zd(1595453724));
            List<XmlNode> xmlFontEmbedded = XMLQuery.GetMultipleChildren(xmnPDFFontsNodeList, StringTable.zd(1595453673));

            XmlNode xnPDFTextNodeList = XMLQuery.GetSingleChild(xmnTested, StringTable.zd(1595456370));
            List<XmlNode> xmlTextNode = XMLQuery.GetMultipleChildren(xnPDFTextNodeList, StringTable.zd(1595456354));

            string strFilePath = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595409939));
            // Cuts off the base directory plus one separator character. Example: baseDir "D:\s"
            // has length 4, so the path "D:\s\a.pdf" becomes "a.pdf". This requires the path to be
            // longer than baseDir; a shorter path makes Substring throw.
            string fileName = strFilePath.Substring(baseDir.Length + 1);

            string xnFileLocation = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595422738));
            // Location matching is a case-insensitive substring test done through ToLower. A null
            // location makes every flag false. A location can contain several markers at once; for
            // example, "c1 m1" sets both boolC1 and boolM1FOLDER.
            bool boolC1 = xnFileLocation != null && xnFileLocation.ToLower().Contains("c1");
            bool boolC2 = xnFileLocation != null && xnFileLocation.ToLower().Contains("c2");
            bool boolC3 = xnFileLocation != null && xnFileLocation.ToLower().Contains("c3");
            bool boolM1FOLDER = xnFileLocation != null && xnFileLocation.ToLower().Contains("m1");
            bool boolCOVERLETTERFOLDER = xnFileLocation != null && xnFileLocation.ToLower().Contains("cover letter");

            // These three flags record, per file, whether the header for indexed node 0, 1 or 2
            // has been written yet. They are recreated for each file, so the header appears once
            // per file. The text block and the embedded-font block share them.
            List<bool> lstColorModule1 = new List<bool>();
            lstColorModule1.Add(false);
            lstColorModule1.Add(false);
            lstColorModule1.Add(false);

            string fileCheckSum = XMLQuery.GetOriginalAttribute(xmnTested, StringTable.zd(1595429218));
            // The conditional operator binds last, so this reads as (checksum present && location
            // lacks "c1") ? true : boolCOVERLETTERFOLDER. Example: a checksum present with
            // location "m1" gives true. A checksum present with location "c1" gives true only if
            // the location also contains "cover letter".
            bool boolIsCheckSumFile = fileCheckSum != null && !boolC1 ? true : boolCOVERLETTERFOLDER;

            // The three branches are exclusive. A checksum file or a "c2" file gets one entry
            // under the checksum node and skips every other check.
            if (boolIsCheckSumFile)
            {
                // Every message in this method has the same shape: a table prefix, then the file
                // name or a value, then a table suffix.
                string fileInnerText = StringTable.zd(1595470375) + fileName + StringTable.zd(1595432681);
                AddErrorNode(xmnIncorrectCheckSumFile, fileInnerText);
            }
            else if (boolC2)
            {
                string fileInnerText = xnFileLocation + StringTable.zd(1595470826) + fileName + StringTable.zd(1595432681);
                AddErrorNode(xmnIncorrectCheckSumFile, fileInnerText);
            }
            else
            {
                if (boolType)
                {
                    string fileInnerText = StringTable.zd(1595486229) + fileName + StringTable.zd(1595432681);
                    AddErrorNode(xmnLoadedFile, fileInnerText);
                }
                // A "c3" file only gets the subfolder test. The version, flag, linearization,
                // feature, font and text checks apply only to files outside "c3".
                if (boolC3)
                {
                    // Reports only when the file name contains either table substring and the
                    // location also contains "m1".
                    if (fileName.Contains(StringTable.zd(1595486263)) || fileName.Contains(StringTable.zd(1595486254)))
                    {
                        if (boolM1FOLDER)
                        {
                            string fileInnerText = StringTable.zd(1595486656) + fileName + StringTable.zd(1595432681);
                            AddErrorNode(xmnSubFolderFile, fileInnerText);
                        }
                    }
                }
                else
                {
                    // Both version checks run only when the version attribute exists. They are
                    // independent, so one file can land under both nodes.
                    if (strVal != null)
                    {
                        // The settings frame decides which version strings are allowed. This check
                        // does not depend on the numeric comparison that follows.
                        if (!GetSettingsFrame().IsAllowedPDFVersion(strVal))
                        {
                            string fileInnerText = StringTable.zd(1595470746) + strVal + StringTable.zd(1595470734) + fileName + StringTable.zd(1595432681);
                            AddErrorNode(xmnPDFVersionFile, fileInnerText);
                        }
                        // The version is parsed with the invariant culture, so "1.3" reads as 1.3
                        // on any machine and, being below 1.4, adds a below-1.4 entry. A
                        // non-numeric version throws FormatException from double.Parse.
                        if (double.Parse(strVal, CultureInfo.InvariantCulture) < 1.4)
                        {
                            string fileInnerText = StringTable.zd(1595470746) + strVal + StringTable.zd(1595470734) + fileName + StringTable.zd(1595432681);
                            AddErrorNode(xmnPDFBelow14File, fileInnerText);
                        }
                    }
                    // When the second flag is not "True", the file gets an entry under the
                    // flag-not-set node.
                    if (!boolCheckFlag2)
                    {
                        string fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                        AddErrorNode(xmnFlagNotSetFile, fileInnerText);
                    }
                    // The linearization and view-setting checks all run only when the
                    // linearization attribute is present.
                    if (strIsLinearized != null)
                    {
                        string fileInnerText = string.Empty;

                        bool boolTemp = false;

                        string checker = string.Empty;

                        // The first flag picks the expected linearization value. When the flag is
                        // set, a mismatch goes to the expected-linearized node; otherwise it goes
                        // to the unexpected-linearized node. The message shows the actual value
                        // followed by the expected one.
                        if (boolCheckFlag1)
                        {
                            checker = StringTable.zd(1595455681);
                            if (!TextOption.TextEquals(strIsLinearized, checker))
                            {
                                fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                                fileInnerText = fileInnerText + StringTable.zd(1595486553) + strIsLinearized + StringTable.zd(1595486578) + checker + StringTable.zd(1595432681);
                                AddErrorNode(xmnLinearizedExpectedFile, fileInnerText);
                            }
                        }
                        else
                        {
                            checker = StringTable.zd(1595455697);
                            if (!TextOption.TextEquals(strIsLinearized, checker))
                            {
                                fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                                fileInnerText = fileInnerText + StringTable.zd(1595486553) + strIsLinearized + StringTable.zd(1595486578) + checker + StringTable.zd(1595432681);
                                AddErrorNode(xmnLinearizedUnexpectedFile, fileInnerText);
                            }
                        }

                        // Both view settings are compared with the same expected table value. Any
                        // mismatch sets boolTemp, rebuilds fileInnerText with the file-name
                        // prefix, and appends that setting's wording.
                        if (!TextOption.TextEquals(strViewSetting1, StringTable.zd(1595470632)))
                        {
                            fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                            boolTemp = true;
                            fileInnerText = fileInnerText + StringTable.zd(1595460826) + strViewSetting1 + StringTable.zd(1595460855);
                        }
                        if (!TextOption.TextEquals(strViewSetting2, StringTable.zd(1595470632)))
                        {
                            fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                            boolTemp = true;
                            fileInnerText = fileInnerText + StringTable.zd(1595460743) + strViewSetting2 + StringTable.zd(1595460793);
                        }
                        // Only one view-settings entry is written per file, after both settings
                        // have been compared.
                        if (boolTemp)
                        {
                            // The text is first stripped of leading commas and then trimmed of
                            // surrounding whitespace, before a trailer naming the file is
                            // appended.
                            fileInnerText = fileInnerText.TrimStart(new char[] { ',' }).Trim();
                            fileInnerText = fileInnerText + StringTable.zd(1595460678) + fileName + StringTable.zd(1595432681);
                            AddErrorNode(xmnViewSettingsFile, fileInnerText);
                        }
                    }
                    // One header names the file. It is followed by one numbered entry per property
                    // element, each taking its text from the property's attribute.
                    if (xmnPropertyList.Count > 0)
                    {
                        string fileInnerText = StringTable.zd(1595470783) + fileName + StringTable.zd(1595432681);
                        AddErrorNode(xmnFileFeaturesFile, fileInnerText);
                        foreach (XmlNode xmnTemporary in xmnPropertyList)
                        {
                            fileInnerText = XMLQuery.GetOriginalAttribute(xmnTemporary, StringTable.zd(1595453704));
                            AddNumberedError(xmnFileFeaturesFile, fileInnerText);
                        }
                    }
                    // Same pattern for fonts: one header per file, then one numbered entry per
                    // font node, holding that node's font attribute.
                    if (xmlFontNode.Count > 0)
                    {
                        string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                        AddErrorNode(xmnFontFile, fileInnerText);
                        foreach (XmlNode xmnTemporary in xmlFontNode)
                        {
                            fileInnerText = XMLQuery.GetOriginalAttribute(xmnTemporary, StringTable.zd(1595446822));
                            AddNumberedError(xmnFontFile, fileInnerText);
                        }
                    }
                    // Each text entry is routed by its type attribute. Only the first matching
                    // type applies, and a type that matches none of them produces nothing. Apart
                    // from the indexed case, each type has a boolean so that its header is written
                    // once per file in this block.
                    if (xmlTextNode.Count > 0)
                    {
                        bool boolType1Added = false;
                        bool boolType3Added = false;
                        bool boolType2Added = false;
                        bool boolType4Added = false;
                        bool boolType5Added = false;
                        bool boolType6Added = false;
                        bool boolType7Added = false;
                        foreach (XmlNode xmnEntry in xmlTextNode)
                        {
                            // The three attributes are read with GetAttribute, unlike the
                            // file-level reads above, which use GetOriginalAttribute.
                            string strType = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455385));
                            string strValue = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455366));
                            string strIndex = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455372));
                            if (TextOption.TextEquals(strType, StringTable.zd(1595455418)))
                            {
                                // An empty index is replaced by a table default before parsing. A
                                // non-numeric index throws FormatException, and a value outside 0
                                // to 2 throws from the list indexer.
                                if (TextOption.IsEmpty(strIndex))
                                {
                                    strIndex = StringTable.zd(1595419227);
                                }
                                int index = int.Parse(strIndex);
                                // Because lstColorModule1 is shared with the embedded-font block,
                                // a file that hits the same index in both lists gets only one
                                // header under that indexed node.
                                if (!lstColorModule1[index])
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    // The header goes to whichever of the three indexed nodes the
                                    // parsed index selects. The numbered value is then added under
                                    // that same node.
                                    AddErrorNode(lstIndexedNodes[index], fileInnerText);
                                    lstColorModule1[index] = true;
                                }
                                AddNumberedError(lstIndexedNodes[index], strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455313)))
                            {
                                if (!boolType2Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnTextType2File, fileInnerText);
                                    boolType2Added = true;
                                }
                                AddNumberedError(xmnTextType2File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455399)))
                            {
                                if (!boolType1Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnTextType1File, fileInnerText);
                                    boolType1Added = true;
                                }
                                AddNumberedError(xmnTextType1File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455345)))
                            {
                                if (!boolType3Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnTextType3File, fileInnerText);
                                    boolType3Added = true;
                                }
                                AddNumberedError(xmnTextType3File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455262)))
                            {
                                if (!boolType4Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnTextType4File, fileInnerText);
                                    boolType4Added = true;
                                }
                                AddNumberedError(xmnTextType4File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595460704)))
                            {
                                if (!boolType5Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnTextType5File, fileInnerText);
                                    boolType5Added = true;
                                }
                                AddNumberedError(xmnTextType5File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455241)))
                            {
                                // Types 6 and 7 use a different message prefix from the other text
                                // types. Their target nodes are also used by the embedded-font
                                // block, so one file can get a header there from each block.
                                if (!boolType6Added)
                                {
                                    string fileInnerText = StringTable.zd(1595464009) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnType6File, fileInnerText);
                                    boolType6Added = true;
                                }
                                AddNumberedError(xmnType6File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455269)))
                            {
                                if (!boolType7Added)
                                {
                                    string fileInnerText = StringTable.zd(1595464009) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnType7File, fileInnerText);
                                    boolType7Added = true;
                                }
                                AddNumberedError(xmnType7File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595453681)))
                            {
                                // Type 8 has no once-only flag, so every matching entry writes a
                                // new header followed by its numbered value.
                                string fileInnerText = StringTable.zd(1595464009) + fileName + StringTable.zd(1595432681);
                                AddErrorNode(xmnType8File, fileInnerText);
                                AddNumberedError(xmnType8File, strValue);
                            }
                        }
                    }
                    // The same dispatch runs over embedded-font entries, with its own set of
                    // once-only flags. Types 1 to 4 and type 9 go to embedded-specific nodes. The
                    // indexed types, 6, 7 and 8 share their nodes with the text block, and this
                    // block has no branch for type 5.
                    if (xmlFontEmbedded.Count > 0)
                    {
                        bool boolType1Added = false;
                        bool boolType3Added = false;
                        bool boolType2Added = false;
                        bool boolType4Added = false;
                        bool boolType9Added = false;
                        bool boolType6Added = false;
                        bool boolType7Added = false;
                        foreach (XmlNode xmnEntry in xmlFontEmbedded)
                        {
                            string strValue = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455366));
                            string strType = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455385));
                            string strIndex = XMLQuery.GetAttribute(xmnEntry, StringTable.zd(1595455372));
                            if (TextOption.TextEquals(strType, StringTable.zd(1595455418)))
                            {
                                if (TextOption.IsEmpty(strIndex))
                                {
                                    strIndex = StringTable.zd(1595419227);
                                }
                                // The index is parsed and checked in the same way as in the text
                                // block, and it uses the same per-file header flags.
                                int index = int.Parse(strIndex);
                                if (!lstColorModule1[index])
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(lstIndexedNodes[index], fileInnerText);
                                    lstColorModule1[index] = true;
                                }
                                AddNumberedError(lstIndexedNodes[index], strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455313)))
                            {
                                if (!boolType2Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnEmbeddedType2File, fileInnerText);
                                    boolType2Added = true;
                                }
                                AddNumberedError(xmnEmbeddedType2File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455399)))
                            {
                                if (!boolType1Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnEmbeddedType1File, fileInnerText);
                                    boolType1Added = true;
                                }
                                AddNumberedError(xmnEmbeddedType1File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455345)))
                            {
                                if (!boolType3Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnEmbeddedType3File, fileInnerText);
                                    boolType3Added = true;
                                }
                                AddNumberedError(xmnEmbeddedType3File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455262)))
                            {
                                if (!boolType4Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnEmbeddedType4File, fileInnerText);
                                    boolType4Added = true;
                                }
                                AddNumberedError(xmnEmbeddedType4File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455339)))
                            {
                                if (!boolType9Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnEmbeddedType9File, fileInnerText);
                                    boolType9Added = true;
                                }
                                AddNumberedError(xmnEmbeddedType9File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455241)))
                            {
                                // In this block, types 6 and 7 use the same message prefix as the
                                // other embedded types, not the prefix used for them in the text
                                // block.
                                if (!boolType6Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnType6File, fileInnerText);
                                    boolType6Added = true;
                                }
                                AddNumberedError(xmnType6File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595455269)))
                            {
                                if (!boolType7Added)
                                {
                                    string fileInnerText = StringTable.zd(1595460727) + fileName + StringTable.zd(1595432681);
                                    AddErrorNode(xmnType7File, fileInnerText);
                                    boolType7Added = true;
                                }
                                AddNumberedError(xmnType7File, strValue);
                            }
                            else if (TextOption.TextEquals(strType, StringTable.zd(1595453681)))
                            {
                                // As in the text block, each type-8 entry adds its own header and
                                // numbered value.
                                string fileInnerText = StringTable.zd(1595464009) + fileName + StringTable.zd(1595432681);
                                AddErrorNode(xmnType8File, fileInnerText);
                                AddNumberedError(xmnType8File, strValue);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records checksum problems under xnode and returns how many children xnode then has, or -100
    /// when the check is switched off.
    /// </summary>
    private int CheckSequenceIntegrity(XmlNode xnode)
    {
        // The skip switch is an attribute on the root of xnode's own document, so setting it there
        // disables this check for the whole report.
        string strSkip = XMLQuery.GetAttribute(xnode.OwnerDocument.DocumentElement, StringTable.zd(1595460632));
        bool boolSkip = TextOption.GetBoolFromString(strSkip);
        if (boolSkip)
        {
            // -100 cannot be mistaken for a result, because a child count is never negative.
            return -100;
        }

        ((XmlElement)xnode).SetAttribute(StringTable.zd(1595419618), StringTable.zd(1595460622));
        // The attribute is set and the document saved before the console MD5 run is started with
        // the same context.
        GetContext().SaveDocument();
        ConsoleInvoker ivk = new ConsoleInvoker(GetContext());
        ivk.ValidateMD5AsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().fileList);

        // The expected hash comes from a file in the sequence folder. When that file is missing, a
        // single entry is added and the comparison is skipped.
        string strChecksumFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));
        if (!FileSystemOptions.VerifyFileExists(strChecksumFile))
        {
            string fileInnerText = StringTable.zd(1595460668);
            AppendElement(xnode, fileInnerText);
        }
        else
        {
            // The whole contents of the checksum file are compared with the MD5 computed for the
            // index file. The comparison ignores case, so "AB12" and "ab12" count as equal.
            string strExpected = FileSystemOptions.GetFileContents(strChecksumFile);
            string strIndexFile = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));
            ChecksumOptions checksumOptions = new ChecksumOptions();
            string strActual = checksumOptions.GetMD5OfFile(strIndexFile);
            if (string.Compare(strExpected, strActual, true) != 0)
            {
                // The mismatch message shows the expected value first and the actual value second.
                string fileInnerText = StringTable.zd(1595461060) + strExpected + StringTable.zd(1595461016) + strActual + StringTable.zd(1595443591);
                AppendElement(xnode, fileInnerText);
            }
        }

        // Only leaves whose document exists are compared. For each, the checksum stored on the
        // leaf element is matched case-insensitively against the metadata checksum, and a mismatch
        // adds an entry tied to that leaf's metadata.
        foreach (ValLeafFileMetadata xvMetadata in GetSubmissionFrame().Leaves)
        {
            if (xvMetadata.Doc.exists)
            {
                XmlNode xmnJoinedFile = xvMetadata.Leaf;
                string strCheckSum = XMLQuery.GetOriginalAttribute(xmnJoinedFile, StringTable.zd(1595419074));
                if (string.Compare(strCheckSum, xvMetadata.Checksum, true) != 0)
                {
                    string fileInnerText = StringTable.zd(1595461047) + strCheckSum + StringTable.zd(1595461016) + xvMetadata.Checksum + StringTable.zd(1595443591);
                    AppendLeafMetadataElement(xnode, xvMetadata, fileInnerText);
                }
            }
        }
        // The count includes any children xnode already had before this call, not only those added
        // here. The same holds for every report method below.
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one entry per hidden file and then one per hidden folder, each with its path relative
    /// to the submission. Files and folders use different message prefixes.
    /// </summary>
    private int AddHiddenItemReports(XmlNode xnode)
    {
        foreach (string xfile in GetSubmissionFrame().lstFSFilesHidden)
        {
            string relativePath = GetSubmissionFrame().GetRelativePath(xfile);
            string fileInnerText = StringTable.zd(1595460946) + relativePath + StringTable.zd(1595443591);
            AppendElement(xnode, fileInnerText);
        }
        foreach (string xfolder in GetSubmissionFrame().lstFSFoldersHidden)
        {
            string relativePath = GetSubmissionFrame().GetRelativePath(xfolder);
            string fileInnerText = StringTable.zd(1595460959) + relativePath + StringTable.zd(1595443591);
            AppendElement(xnode, fileInnerText);
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one entry for each empty folder the submission frame has listed, showing its relative
    /// path.
    /// </summary>
    private int AddEmptyFolderReports(XmlNode xnode)
    {
        foreach (string xfolder in GetSubmissionFrame().lstFSEmptyFolder)
        {
            string relativePath = GetSubmissionFrame().GetRelativePath(xfolder);
            string fileInnerText = StringTable.zd(1595460959) + relativePath + StringTable.zd(1595443591);
            AppendElement(xnode, fileInnerText);
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one entry for each file listed as having no extension, using the same prefix as the
    /// hidden-file entries.
    /// </summary>
    private int AddNoExtensionFileReports(XmlNode xnode)
    {
        foreach (string xfile in GetSubmissionFrame().lstFSFileNoExtension)
        {
            string relativePath = GetSubmissionFrame().GetRelativePath(xfile);
            string fileInnerText = StringTable.zd(1595460946) + relativePath + StringTable.zd(1595443591);
            AppendElement(xnode, fileInnerText);
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Adds one entry for each folder whose name length the frame has flagged as too long.
    /// </summary>
    private int AddLongFolderNameReports(XmlNode xnode)
    {
        foreach (string xfolder in GetSubmissionFrame().lstFSFolderNameLengthExceeds)
        {
            string relativePath = GetSubmissionFrame().GetRelativePath(xfolder);
            string fileInnerText = StringTable.zd(1595460959) + relativePath + StringTable.zd(1595443591);
            AppendElement(xnode, fileInnerText);
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Checks every file against a size limit that depends on its extension and reports the files
    /// that exceed it.
    /// </summary>
    private int AddOversizedFileReports(XmlNode xnode)
    {
        foreach (string xfile in GetSubmissionFrame().lstFSFiles)
        {
            double fileSize = FileSystemOptions.GetFileSizeInMB(xfile);
            string ext = PathOptions.GetExtension(xfile);
            // The limit is a whole number of megabytes, while the measured size is fractional. The
            // test is strict: a file exactly at the limit passes.
            int maxFileSize = GetSettingsFrame().GetMaxFileSizeLimit(ext);

            if (fileSize > maxFileSize)
            {
                string relativePath = GetSubmissionFrame().GetRelativePath(xfile);
                // The size is rounded to one decimal place for the message. Example: 12.34 MB
                // against a 10 MB limit is reported as 12.3. ToString() uses the current culture,
                // so the decimal separator can differ between machines.
                string fileInnerText = StringTable.zd(1595486573) + Math.Round(fileSize, 1).ToString() + StringTable.zd(1595486467) + relativePath + StringTable.zd(1595443591);
                AppendElement(xnode, fileInnerText);
            }
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// Only files with one of five table-listed extensions are opened, each with a new
    /// MsOfficeHelper. Every password-protected file gets one entry.
    /// </summary>
    private int AddPasswordProtectedReports(XmlNode xnode)
    {
        foreach (string xfile in GetSubmissionFrame().lstFSFiles)
        {
            string ext = PathOptions.GetExtension(xfile);
            bool boolIsOfficeFile = TextOption.TextEquals(ext, StringTable.zd(1595461335))
                || TextOption.TextEquals(ext, StringTable.zd(1595461314))
                || TextOption.TextEquals(ext, StringTable.zd(1595461320))
                || TextOption.TextEquals(ext, StringTable.zd(1595461366))
                || TextOption.TextEquals(ext, StringTable.zd(1595461373));

            if (boolIsOfficeFile)
            {
                MsOfficeHelper officeHelper = new MsOfficeHelper();
                if (officeHelper.IsPasswordProtected(xfile))
                {
                    string relativePath = GetSubmissionFrame().GetRelativePath(xfile);
                    string fileInnerText = StringTable.zd(1595460946) + relativePath + StringTable.zd(1595443591);
                    AppendElement(xnode, fileInnerText);
                }
            }
        }
        return xnode.ChildNodes.Count;
    }

    /// <summary>
    /// boolModule1 chooses the population: true checks only files under the module-1 folder against
    /// the module-1 extension list, and false checks every other file against the ICH list.
    /// </summary>
    private int AddDisallowedFileReports(XmlNode xnode, bool boolModule1)
    {
        string strModule1Folder = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595476343));
        string strExcludedFolder = PathOptions.Combine(GetContext().sequenceInfo.sequenceFolder, StringTable.zd(1595462614));
        // Both folder paths and each file path are lowercased, which makes the prefix tests
        // case-insensitive.
        strModule1Folder = strModule1Folder.ToLower();
        strExcludedFolder = strExcludedFolder.ToLower();

        foreach (string xfile in GetSubmissionFrame().lstFSFiles)
        {
            bool boolInModule1 = xfile.ToLower().StartsWith(strModule1Folder);
            bool boolInExcluded = xfile.ToLower().StartsWith(strExcludedFolder);

            // The excluded-folder test runs first, so a file under that folder is never reported,
            // whichever population is chosen.
            if (boolInExcluded)
            {
                continue;
            }
            if (boolModule1)
            {
                if (!boolInModule1)
                {
                    continue;
                }
            }
            else if (boolInModule1)
            {
                continue;
            }

            string ext = PathOptions.GetExtension(xfile);
            // A file with an empty extension produces no entry here, whichever list would have
            // applied.
            if (!TextOption.IsEmpty(ext))
            {
                bool boolAllowed = false;
                if (boolModule1)
                {
                    boolAllowed = GetSettingsFrame().IsAllowedExtensionForModule1(ext);
                }
                else
                {
                    boolAllowed = GetSettingsFrame().IsAllowedExtensionForICH(ext);
                }
                if (!boolAllowed)
                {
                    string relativePath = GetSubmissionFrame().GetRelativePath(xfile);
                    // A file whose extension is not allowed gets one entry showing its path
                    // relative to the submission.
                    string fileInnerText = StringTable.zd(1595461355) + relativePath + StringTable.zd(1595443591);
                    AppendElement(xnode, fileInnerText);
                }
            }
        }
        return xnode.ChildNodes.Count;
    }
    #endregion
}
