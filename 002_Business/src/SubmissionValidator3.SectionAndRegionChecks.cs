using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

/// <summary>
/// The checks and helpers the gb dispatcher names that no other piece of this class held, written
/// as the other regions' handlers have them for the same rule keys.
/// </summary>
internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
    /// <summary>
    /// Reports each section that has any attribute value starting or ending with a given text. The
    /// names of all such attributes are joined into a single message per section.
    /// </summary>
    private int CheckSectionPlaceholderAttributes(XmlNode messageNode) {

        for (int i = 0; i < GetSubmissionFrame().SectionList.Count; i++) {

            ValSectionMetadata vsm = GetSubmissionFrame().SectionList[i];
            XmlNode section = vsm.Secion;
            
            bool failure = false;
            string invalidAttributes = string.Empty;

            for (int j = 0; j < section.Attributes.Count; j++) {

                string attName = section.Attributes[j].Name;
                string attValue = section.Attributes[j].Value;


                bool invalid =
                 attValue.StartsWith(StringTable.zd(1595469701)) ||
                 attValue.EndsWith(StringTable.zd(1595469701));

                if (invalid) {
                    // Each name is prefixed with a separator, for example ",a,b". The TrimStart
                    // below then removes the leading comma, giving "a,b".
                    invalidAttributes += StringTable.zd(1595420148) + attName;
                    failure = true;
                }
            }

            if (failure) { // one or more attributes were invalid
                // TrimStart removes every leading comma, not just one, so an attribute name that
                // itself began with a comma would lose it in the first position.
                invalidAttributes = invalidAttributes.TrimStart(new char[] { ',' }); // remove comma

                string err = StringTable.zd(1595469728) +
                    invalidAttributes +
                    StringTable.zd(1595469652);

                err += StringTable.zd(1595461128)  + section.Name + StringTable.zd(1595468253) + vsm.Module;                  

                AppendMessageElement(messageNode, err);
            }
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    private int CheckChecksumFile(XmlNode messageNode) {
        var model = GetSubmissionFrame();
        string qualifierFile = PathOptions.Combine(
        model.sequenceFolderPath,
        StringTable.zd(1595418686));

        bool b = FileSystemOptions.VerifyFileExists(qualifierFile);

        if (!b) {
            string err = StringTable.zd(1595460668);

            AppendMessageElement(messageNode, err);

        } else {
            string md5 = FileSystemOptions.GetFileContents(qualifierFile);
            // The file content must be exactly 32 characters, the length of an MD5 hash in hex.
            // Trailing whitespace or a newline makes the length wrong, and the actual length goes
            // into the message.
            if (md5.Length != 32) {
                string err = StringTable.zd(1595460559) + (md5.Length.ToString()) + StringTable.zd(1595460581);
                AppendMessageElement(messageNode, err);
            } else {
                ChecksumOptions co = new ChecksumOptions();

                string md5File = co.GetMD5OfFile(model.Submission.BackboneFilePath);

                // The hash of the backbone file is compared through TextEquals, not with ==, so
                // any case handling comes from that helper.
                if (!TextOption.TextEquals(md5File, md5)) {
                    string err = StringTable.zd(1595461060)
                        + md5
                        +  StringTable.zd(1595461016)
                        +md5File
                        + StringTable.zd(1595443591)
                        ;
                    AppendMessageElement(messageNode, err);

                }

            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Reports each file in the sequence folder that no leaf references. A file counts as used only
    /// when its leaf has a non-empty reference, the file exists and the leaf's checksum attribute
    /// differs from the excluded value. Two fixed files in the sequence folder, and everything
    /// under one subfolder, are never reported.
    /// </summary>
    private int CheckUnreferencedFiles(XmlNode messageNode) {

        var stringModel = GetSubmissionFrame();

        string CTL_globalxml = PathOptions.Combine(
              stringModel.sequenceFolderPath,
              StringTable.zd(1595419090));

        string CTL_schemaxml = PathOptions.Combine(
             stringModel.sequenceFolderPath,
             StringTable.zd(1595418686));

        Dictionary<string, string> ignoreList = new Dictionary<string, string>();

        // Both names go through GetPathKey so they match the keys built for the folder listing
        // below. Dictionary.Add throws on a duplicate key, so the two fixed names must map to
        // different keys.
        ignoreList.Add(PathOptions.GetPathKey(CTL_globalxml), string.Empty);
        ignoreList.Add(PathOptions.GetPathKey(CTL_schemaxml), string.Empty);

        Dictionary<string, string> usedFileList = new Dictionary<string, string>();

        for (int i = 0; i < stringModel.Leaves.Count; i++) {

            XmlNode n = stringModel.Leaves[i].Leaf;

            string checksum = XMLQuery.GetOriginalAttribute(
                n, 
                StringTable.zd(1595419064)
                ) ?? string.Empty;

            string xref = XMLQuery.GetOriginalAttribute(
                n, 
                StringTable.zd(1595419048)
                );

            string xrefString = xref ?? string.Empty;    

            // Leaves whose checksum equals this value never mark their file as used, so such a
            // file is still reported unless it is skipped by the checks below.
            if(checksum != StringTable.zd(1595418969)) {
                if(!TextOption.IsEmpty(xrefString)) {
                    if(stringModel.Leaves[i].Doc.exists) {
                        string filePath = stringModel.Leaves[i].Doc.FilePath;
                        string key = PathOptions.GetPathKey(filePath);

                        // Several leaves can point at the same file; the ContainsKey guard keeps
                        // Add from throwing on the second one.
                        if(!usedFileList.ContainsKey(key)) {
                            usedFileList.Add(key, string.Empty);
                        }
                    }
                }
            }
        }

        string submissionFolder = PathOptions.Combine(
             stringModel.sequenceFolderPath,
             StringTable.zd(1595418954));

        string validFileLocation = PathOptions.GetPathKey(submissionFolder);
        // A suffix is appended to the folder key before the StartsWith test below. Without it, any
        // path that merely begins with the same text would also be skipped.
        validFileLocation += StringTable.zd(1595420102);

        for (int i = 0; i < stringModel.lstFSFiles.Count; i++) {
            string fileName = stringModel.lstFSFiles[i];

            string key = PathOptions.GetPathKey(fileName);

            // Files under this subfolder are skipped whether they are referenced or not.
            if (key.StartsWith(validFileLocation)) {
                continue;
            }

            if (ignoreList.ContainsKey(key)) {
                continue;
            }

            if (!usedFileList.ContainsKey(key)) {
                string relativeFileName = stringModel.GetRelativePath(fileName);

                string err = StringTable.zd(1595461262) + relativeFileName + StringTable.zd(1595443591);
                AppendMessageElement(messageNode, err);
            }

        }

        // Returns the total child count of messageNode, so the result includes messages added
        // before this call, not only those this method added. The other checks that return
        // messageNode.ChildNodes.Count behave the same way.
        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    private int CheckEmptySections(XmlNode messageNode) {

        var model = GetSubmissionFrame();

        for (int i = 0; i < model.SectionWithNoLeaf.Count; i++) {
            XmlNode section = model.SectionWithNoLeaf[i].Secion;
            string module = model.SectionWithNoLeaf[i].Module;

            string err = StringTable.zd(1595460485) + 
                section.Name + 
                StringTable.zd(1595460538) + 
                section.ParentNode.Name + 
                StringTable.zd(1595460433) + module;

            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    private int CheckIchRequiredAttributes(XmlNode messageNode) {

        string att = StringTable.zd(1595427213);

        List<ValSectionMetadata> mainICHList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426711));
        List<ValSectionMetadata> regIatList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595425023));


        for (int i = 0; i < mainICHList.Count; i++) {
            XmlNode section = mainICHList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {

                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;
                AppendMessageElement(messageNode, err);
            }
        }

        for (int i = 0; i < regIatList.Count; i++) {
            XmlNode section = regIatList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {
                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469)+ section.Name;

                AppendMessageElement(messageNode, err);
            }
        }

        // The missing-attribute loops and the match check are independent, so a section with an
        // empty attribute can be reported both there and by the mismatch message.
        bool areEqual = SectionAttributesMatch(mainICHList, regIatList, att);

        if(!areEqual) {
            string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460378);
            AppendMessageElement(messageNode, err);
        }


        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    private int CheckIchOptionalAttributes(XmlNode messageNode) {

        string att = StringTable.zd(1595432627);

        List<ValSectionMetadata> mainICHList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426777));
        List<ValSectionMetadata> regIatList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595426593));


        for (int i = 0; i < mainICHList.Count; i++) {
            XmlNode section = mainICHList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {

                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;
                AppendMessageElement(messageNode, err);
            }
        }

        for (int i = 0; i < regIatList.Count; i++) {
            XmlNode section = regIatList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {
                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;

                AppendMessageElement(messageNode, err);
            }
        }

        bool areEqual = SectionAttributesMatch(mainICHList, regIatList, att);

        if (!areEqual) {
            string err = StringTable.zd(1595460422) + att + StringTable.zd(1595458753);
            AppendMessageElement(messageNode, err);
        }


        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    private int CheckIchConditionalAttributes(XmlNode messageNode) {

        string att = StringTable.zd(1595432462);

        List<ValSectionMetadata> mainICHList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432611));
        List<ValSectionMetadata> regIatList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432521));


        for (int i = 0; i < mainICHList.Count; i++) {
            XmlNode section = mainICHList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {

                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;
                AppendMessageElement(messageNode, err);
            }
        }

        for (int i = 0; i < regIatList.Count; i++) {
            XmlNode section = regIatList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {
                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;

                AppendMessageElement(messageNode, err);
            }
        }

        bool areEqual = SectionAttributesMatch(mainICHList, regIatList, att);

        if (!areEqual) {
            string err = StringTable.zd(1595460422) + att + StringTable.zd(1595458736);
            AppendMessageElement(messageNode, err);
        }


        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    private int CheckIchSectionAttributes(XmlNode messageNode) {

        string att = StringTable.zd(1595432795);

        List<ValSectionMetadata> regionLocationList = GetSubmissionFrame().GetICHSpecialSections(StringTable.zd(1595432837));

        for (int i = 0; i < regionLocationList.Count; i++) {
            XmlNode section = regionLocationList[i].Secion;

            string title = XMLQuery.GetOriginalAttribute(section, att);
            bool rule1 = TextOption.IsEmpty(title);
            if (rule1) {

                string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460469) + section.Name;
                AppendMessageElement(messageNode, err);
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Returns true when either list is empty. Otherwise the lists must have the same count, and
    /// each pair at the same index must hold the same attribute value, compared ordinally. Two
    /// nulls count as equal. Because the comparison is by position, the same values in a different
    /// order do not match.
    /// </summary>
    private bool SectionAttributesMatch(List<ValSectionMetadata> aa, List<ValSectionMetadata> bb, string att) {

        bool retVal = true;

        if(aa.Count > 0 && bb.Count > 0) {
            retVal = false;

            if(aa.Count == bb.Count) {
                retVal = true;

                for (int i = 0; i < aa.Count; i++) {
                    string titleA = XMLQuery.GetOriginalAttribute(aa[i].Secion, att);
                    string titleB = XMLQuery.GetOriginalAttribute(bb[i].Secion, att);

                    bool isEqual = titleA == titleB;

                    // The &= keeps comparing after the first mismatch, so every pair is read. The
                    // result is false if any single pair differs.
                    retVal &= isEqual;
                }
            }
        }

        return retVal;

    }

    /// <summary>
    /// Lists each special section that has one or more of the listed attributes present but empty.
    /// The return value is the total child count of messages, so it includes messages added before
    /// this call.
    /// </summary>
    private int CheckIchMissingAttributes(XmlNode messages)
    {
        List<string> attributeNames = new List<string>();
        attributeNames.Add(StringTable.Get(1595432627));
        attributeNames.Add(StringTable.Get(1595432698));
        attributeNames.Add(StringTable.Get(1595427213));
        attributeNames.Add(StringTable.Get(1595432666));
        attributeNames.Add(StringTable.Get(1595432462));
        attributeNames.Add(StringTable.Get(1595432795));
        List<ValSectionMetadata> specialSections = GetSubmissionFrame().ICHSpecialSections;
        for (int i = 0; i < specialSections.Count; i++)
        {
            XmlNode section = specialSections[i].Secion;
            List<string> emptyAttributes = new List<string>();
            for (int j = 0; j < attributeNames.Count; j++)
            {
                string attributeName = attributeNames[j];
                string value = XMLQuery.GetOriginalAttribute(section, attributeName);
                // A null value means the attribute is absent, and that case is not reported here.
                // Only an attribute that is present with empty text is collected.
                if (value != null && TextOption.IsEmpty(value))
                {
                    emptyAttributes.Add(attributeName);
                }
            }
            if (emptyAttributes.Count > 0)
            {
                string attributeList = string.Empty;
                for (int j = 0; j < emptyAttributes.Count; j++)
                {
                    // Joins names with the separator and no leading separator. For example, three
                    // names a, b, c give "a<sep>b<sep>c".
                    if (j == 0)
                    {
                        attributeList = emptyAttributes[j];
                    }
                    else
                    {
                        attributeList = attributeList + StringTable.Get(1595420148) + emptyAttributes[j];
                    }
                }
                string message;
                // Separate wording for one attribute and for several. The section name always goes
                // last.
                if (emptyAttributes.Count > 1)
                {
                    message = StringTable.Get(1595458565) + attributeList + StringTable.Get(1595458621) + section.Name;
                }
                else
                {
                    message = StringTable.Get(1595459019) + attributeList + StringTable.Get(1595459042) + section.Name;
                }
                AppendErrorElement(messages, message);
            }
        }
        return messages.ChildNodes.Count;
    }

    private int CheckRegionEntries(XmlNode messages)
    {
        XmlDocument regionDocument = GetSubmissionFrame().Submission.docRegion;
        // Both nodes are optional. A missing node or a node with no leaves produces a single
        // message instead of per-leaf checks.
        XmlNode secondaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458327));
        XmlNode primaryNode = regionDocument.SelectSingleNode(StringTable.Get(1595458314));
        XmlNodeList primaryLeaves = null;
        XmlNodeList secondaryLeaves = null;
        if (secondaryNode != null)
        {
            secondaryLeaves = secondaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        if (primaryNode != null)
        {
            primaryLeaves = primaryNode.SelectNodes(StringTable.Get(1595452064));
        }
        // This message is the same one CheckRegionPresence adds, so both checks can report it
        // for the same submission.
        if (primaryLeaves == null || !(primaryLeaves.Count > 0))
        {
            AppendErrorElement(messages, StringTable.Get(1595458337));
        }
        else
        {
            // Primary leaves are checked before secondary ones, which fixes the order of the
            // messages.
            for (int i = 0; i < primaryLeaves.Count; i++)
            {
                XmlNode leaf = primaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464900) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendErrorElement(messages, message);
                }
            }
        }
        if (secondaryLeaves == null || !(secondaryLeaves.Count > 0))
        {
            AppendErrorElement(messages, StringTable.Get(1595464852));
        }
        else
        {
            for (int i = 0; i < secondaryLeaves.Count; i++)
            {
                XmlNode leaf = secondaryLeaves[i];
                string value = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(value, StringTable.Get(1595416781)))
                {
                    string message = StringTable.Get(1595464894) + value + StringTable.Get(1595459830) + leaf.ParentNode.Name;
                    AppendErrorElement(messages, message);
                }
            }
        }
        return messages.ChildNodes.Count;
    }

    private int CheckRegionPresence(XmlNode messages)
    {
        XmlDocument regionDocument = GetSubmissionFrame().Submission.docRegion;
        XmlNodeList nodes = XMLQuery.XSelectNodes(regionDocument, StringTable.Get(1595464734));
        // A null or empty selection is reported once.
        if (nodes == null || !(nodes.Count > 0))
        {
            AppendErrorElement(messages, StringTable.Get(1595458337));
        }
        return messages.ChildNodes.Count;
    }

    /// <summary>
    /// Reports a leaf whose referenced file lies outside the folder expected for its logical
    /// parent. Leaves in one module, and leaves with no reference, are skipped.
    /// </summary>
    private void AddError(XmlNode messageNode, ValLeafFileMetadata vlfm) {

        if (TextOption.TextEquals(vlfm.Module, StringTable.zd(1595418566))) {
            return;
        }

        XmlNode leaf = vlfm.Leaf;

        string xref = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
        string text = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));

        if (TextOption.IsEmpty(xref)) {
            return;
        }

        string fileRef = xref ?? string.Empty;

        string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
        string parentPath = GetSubmissionFrame().GetStructure().GetExpectedFolder(true, parentName);

        string folderPath = PathOptions.GetFolderPath(fileRef);

        bool b = false;

        // The folder is accepted if it equals the parent path, if it starts with the parent path,
        // or if the structure knows it. Only when all three fail does the fallback below run.
        if(PathOptions.PathEquals(folderPath, parentPath)) {
            b = true;
        }
        else if(PathOptions.PathStartsWith(folderPath, parentPath)) {
            b = true;
        }        
        else {
            b = GetSubmissionFrame().GetStructure().IsKnownFolder(folderPath);
        }

        if (!b) {
            string t1 = StringTable.zd(1595461304);
            // Fallback: one text is removed from the lower-cased parent path, and the test is run
            // again with folderPath as the longer path. On this branch parentPath stays
            // lower-cased, so the error message shows the lower-cased, stripped form.
            if (parentPath.ToLower().Contains(t1)) {
                parentPath = parentPath.ToLower().Replace(t1, string.Empty);

                if (PathOptions.PathStartsWith(folderPath, parentPath)) {
                    b = true;
                }
            }
        }


        if (!b) {

            string err2 = StringTable.zd(1595461295) +
                fileRef +
                StringTable.zd(1595461187) +
                parentPath +
                StringTable.zd(1595461246) +
                text +
                StringTable.zd(1595461147) +
                parentName;


            AppendMessageElement(messageNode, err2);
        }
    }

	private bool IsNotPlaceholder(string value)
	{
		return !TextOption.TextEquals(value, StringTable.zd(1595461599)) && !TextOption.TextEquals(value, StringTable.zd(1595461628));
	}

    private Dictionary<string, string> GetRequiredPrefixes()
    {
        // Dictionary.Add throws on a duplicate key, so these keys must stay distinct. The empty
        // values mean the map is used only as a set.
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458955), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }

    private Dictionary<string, string> GetExpectedCodes()
    {
        // Used as a set of known names. Adding a key twice here throws ArgumentException when the
        // map is built.
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add(StringTable.Get(1595458892), string.Empty);
        map.Add(StringTable.Get(1595458919), string.Empty);
        map.Add(StringTable.Get(1595458817), string.Empty);
        map.Add(StringTable.Get(1595458877), string.Empty);
        map.Add(StringTable.Get(1595459284), string.Empty);
        map.Add(StringTable.Get(1595459319), string.Empty);
        map.Add(StringTable.Get(1595459307), string.Empty);
        map.Add(StringTable.Get(1595459205), string.Empty);
        map.Add(StringTable.Get(1595459246), string.Empty);
        map.Add(StringTable.Get(1595459149), string.Empty);
        map.Add(StringTable.Get(1595459088), string.Empty);
        map.Add(StringTable.Get(1595459130), string.Empty);
        map.Add(StringTable.Get(1595459537), string.Empty);
        map.Add(StringTable.Get(1595458979), string.Empty);
        map.Add(StringTable.Get(1595458906), string.Empty);
        return map;
    }

	/// <summary>
	/// Reports each attribute of the region document's root that is present with empty text.
	/// </summary>
	private int CheckRegionAttributes(XmlNode errorNode)
	{
		XmlElement root = GetSubmissionFrame().Submission.docRegion.DocumentElement;
		for (int i = 0; root != null && i < root.Attributes.Count; i++)
		{
			if (TextOption.IsEmpty(root.Attributes[i].Value))
			{
				string message = StringTable.zd(1595459019) + root.Attributes[i].Name + StringTable.zd(1595459042) + root.Name;
				AppendErrorElement(errorNode, message);
			}
		}
		return errorNode.ChildNodes.Count;
	}

	private int CheckCoreEnvelopeNode(XmlNode errorNode)
	{
		return CheckEnvelopeNode(errorNode, "core");
	}

	private int CheckAttachmentEnvelopeNode(XmlNode errorNode)
	{
		return CheckEnvelopeNode(errorNode, "attachment");
	}

	private int CheckSubmissionEnvelopeNode(XmlNode errorNode)
	{
		return CheckEnvelopeNode(errorNode, "submission");
	}

	/// <summary>
	/// The envelope CheckEnvelopeTypeRequired reads must hold a child of the given name; a missing
	/// envelope or child is reported under that name.
	/// </summary>
	private int CheckEnvelopeNode(XmlNode errorNode, string childName)
	{
		XmlNode envelopeNode = GetSubmissionFrame().Submission.docRegion.SelectSingleNode(StringTable.zd(1595499926));
		if (envelopeNode == null || XMLQuery.GetSingleChild(envelopeNode, childName) == null)
		{
			AppendErrorElement(errorNode, childName);
		}
		return errorNode.ChildNodes.Count;
	}
}
