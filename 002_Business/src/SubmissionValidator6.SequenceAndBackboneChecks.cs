/*
 * Runs file-system and XML checks over the submission frame from GetSubmissionFrame or
 * GetMainFrame, writing findings into a shared messageNode through AppendMessageElement. Most
 * checks end by returning messageNode.ChildNodes.Count, so the count includes children from any
 * earlier check that used the same node. The sequence-folder checks test fixed file names for
 * existence and exact letter case, compare a stored MD5 text with the hash of the backbone file,
 * and flag unexpected files. The docICH and docRegion checks read a root attribute and an
 * extracted name, test prefixes and suffixes, and hand passing values to CheckChecksumEntry. The
 * remaining checks compare leaf files with files on disk, match leaf folders to section folders,
 * and check section attributes and the numbering of sequence folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator6 : IXmlNodeHandler {


    /// <summary>
    /// Reports each file in lstFSFiles that no leaf refers to. It skips the two control files in
    /// the sequence folder and anything under one submission subfolder. Both sides are reduced with
    /// PathOptions.GetPathKey, so matching depends on that one key function and not on the raw path
    /// text.
    /// </summary>
    private int CheckUnreferencedFiles(XmlNode messageNode) {

        var stringModel = GetSubmissionFrame();

        string CTL_globalxml = PathOptions.Combine(
              stringModel.sequenceFolderPath,
              StringTable.zd(1595419090));

        string CTL_schemaxml = PathOptions.Combine(
             stringModel.sequenceFolderPath,
             StringTable.zd(1595418686));

        // Both dictionaries serve only as key sets, and their values are always string.Empty.
        Dictionary<string, string> ignoreList = new Dictionary<string, string>();

        // Add throws on a duplicate key, so this relies on the two control paths giving different
        // keys.
        ignoreList.Add(PathOptions.GetPathKey(CTL_globalxml), string.Empty);
        ignoreList.Add(PathOptions.GetPathKey(CTL_schemaxml), string.Empty);

        Dictionary<string, string> usedFileList = new Dictionary<string, string>();

        // A leaf counts as using its file only when three things hold. Its checksum attribute must
        // differ from the table value, its xref attribute must be non-empty, and its Doc must
        // exist. A leaf that fails any of these leaves its file unused and open to being reported.
        for (int i = 0; i < stringModel.Leaves.Count; i++) {

            XmlNode n = stringModel.Leaves[i].Leaf;

            // A missing checksum attribute becomes an empty string, so it reaches the comparison
            // below as an ordinary value.
            string checksum = XMLQuery.GetOriginalAttribute(
                n, 
                StringTable.zd(1595419064)
                ) ?? string.Empty;

            string xref = XMLQuery.GetOriginalAttribute(
                n, 
                StringTable.zd(1595419048)
                );

            string xrefString = xref ?? string.Empty;    

            if(checksum != StringTable.zd(1595418969)) {
                if(!TextOption.IsEmpty(xrefString)) {
                    if(stringModel.Leaves[i].Doc.exists) {
                        string filePath = stringModel.Leaves[i].Doc.FilePath;
                        string key = PathOptions.GetPathKey(filePath);

                        // Several leaves can point at the same file, so the guard stops Add from
                        // throwing on the second one.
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

        // The prefix is the folder's key with the table string appended. Files whose key starts
        // with this prefix are never reported, whether or not any leaf uses them.
        string validFileLocation = PathOptions.GetPathKey(submissionFolder);
        validFileLocation += StringTable.zd(1595420102);

        for (int i = 0; i < stringModel.lstFSFiles.Count; i++) {
            string fileName = stringModel.lstFSFiles[i];

            string key = PathOptions.GetPathKey(fileName);

            if (key.StartsWith(validFileLocation)) {
                continue;
            }

            if (ignoreList.ContainsKey(key)) {
                continue;
            }

            // A file reaches this point only when it is outside the skipped folder and is not a
            // control file. It is reported if no leaf claimed its key, and the message shows the
            // path relative to the frame.
            if (!usedFileList.ContainsKey(key)) {
                string relativeFileName = stringModel.GetRelativePath(fileName);

                string err = StringTable.zd(1595461262) + relativeFileName + StringTable.zd(1595443591);
                AppendMessageElement(messageNode, err);
            }

        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }



    /// <summary>
    /// Adds a message when the folder of a leaf's xref does not match the folder the structure
    /// expects for the leaf's logical parent. It returns nothing, so a caller counts results from
    /// messageNode itself. Leaves in the excluded module and leaves without an xref are skipped.
    /// </summary>
    private void CheckLeafReference(XmlNode messageNode, ValLeafFileMetadata vlfm) {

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

        // The expected folder comes from the leaf's logical parent name, not from where the file
        // actually sits.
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

        // This retry runs only when the table string occurs in the lowercased parent path. It
        // removes every occurrence and tests the folder prefix again. For example, a parent path
        // "Mod/Sub/Extra" with t1 = "extra/" becomes "mod/sub/".
        if (!b) {
            string t1 = StringTable.zd(1595461304);
            if (parentPath.ToLower().Contains(t1)) {
                // parentPath is overwritten here, so the error below shows the lowercased,
                // shortened path whenever this branch ran.
                parentPath = parentPath.ToLower().Replace(t1, string.Empty);

                if (PathOptions.PathStartsWith(folderPath, parentPath)) {
                    b = true;
                }
            }
        }


        if (!b) {

            // text may be null if the leaf lacks that attribute, and C# concatenation then adds
            // nothing in its place.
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


    /// <summary>
    /// Scans every attribute of every section in SectionList and flags values that begin or end
    /// with the table string. Each offending section produces one message listing its bad attribute
    /// names, together with the section name and module.
    /// </summary>
    public int CheckSectionAttributes(XmlNode messageNode) {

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
                    // Each name is prepended with the table separator, which gives a list like
                    // ",a,b" that the TrimStart below cleans up. This works only if the separator
                    // starts with a comma.
                    invalidAttributes += StringTable.zd(1595420148) + attName;
                    failure = true;
                }
            }

            if (failure) { // one or more attributes were invalid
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


    /// <summary>
    /// Adds one message when the fixed file named by the table string is missing from
    /// sequenceFolderPath. CheckSequenceFileCase and CheckSequenceChecksum build the same path.
    /// </summary>
    private int CheckSequenceFileExists(XmlNode messageNode) {
        var model = GetSubmissionFrame();
        string qualifierFile = PathOptions.Combine(
        model.sequenceFolderPath,
        StringTable.zd(1595418686));

        bool b = FileSystemOptions.VerifyFileExists(qualifierFile);

        if (!b) {
            string err = StringTable.zd(1595482455);
            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Only runs when the file exists. The name as stored on disk is compared with != (ordinal,
    /// case-sensitive), so a name that differs only in letter case is reported.
    /// </summary>
    private int CheckSequenceFileCase(XmlNode messageNode) {
        var model = GetSubmissionFrame();
        string qualifierFile = PathOptions.Combine(
        model.sequenceFolderPath,
        StringTable.zd(1595418686));

        bool b = FileSystemOptions.VerifyFileExists(qualifierFile);

        if (b) {
            string actualFileName = FileSystemOptions.GetActualFileNameFromFolder(qualifierFile);
            if (actualFileName != StringTable.zd(1595418686)) {
                string err = StringTable.zd(1595482389) + actualFileName + StringTable.zd(1595482382);

                AppendMessageElement(messageNode, err);
            }

        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Reports three cases: the file is missing, its contents are not exactly 32 characters (the
    /// length of a hex MD5), or the contents differ from the MD5 computed over
    /// Submission.BackboneFilePath.
    /// </summary>
    private int CheckSequenceChecksum(XmlNode messageNode) {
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
            // The length test counts every character returned, so any extra character in the file
            // fails here before any hash is computed.
            if (md5.Length != 32) {
                string err = StringTable.zd(1595460559) + (md5.Length.ToString()) + StringTable.zd(1595460581);
                AppendMessageElement(messageNode, err);
            } else {
                ChecksumOptions co = new ChecksumOptions();

                // The hash is taken of the backbone file, not of the file that was just read. The
                // file read here only supplies the expected value.
                string md5File = co.GetMD5OfFile(model.Submission.BackboneFilePath);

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
    /// A null name from ExtractDocumentName2 becomes empty and goes through the prefix test instead
    /// of being skipped. CheckIchDocumentEnd works the same way with a suffix and uses the same
    /// message text.
    /// </summary>
    private int CheckIchDocumentStart(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string backboneName = ExtractDocumentName2(doc) ?? string.Empty;

        bool rule1 = backboneName.StartsWith(StringTable.zd(1595482820));

        if (!rule1) {
            string err = StringTable.zd(1595482874) + backboneName + StringTable.zd(1595443591);
            AppendMessageElement(messageNode, err);
        }
      
        int retVal = messageNode.ChildNodes.Count;
        return retVal;


    }

    private int CheckIchDocumentEnd(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string backboneName = ExtractDocumentName2(doc) ?? string.Empty;

        bool rule1 = backboneName.EndsWith(StringTable.zd(1595482771));

        if (!rule1) {
            string err = StringTable.zd(1595482874) + backboneName + StringTable.zd(1595443591);
            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Nothing happens when the root attribute is absent or holds any other value. Only the one
    /// table value leads to CheckChecksumEntry, which receives the backbone name and a false flag.
    /// </summary>
    private int CheckIchRootAttribute(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            if (att == StringTable.zd(1595456799)) {
                string backboneName = ExtractDocumentName2(doc);

                CheckChecksumEntry(messageNode, false, StringTable.zd(1595464003), att, StringTable.zd(1595482771), backboneName);
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Uses the same gate on the root attribute as CheckIchRootAttribute. Inside it, the path from
    /// ExtractDocumentPath must start with the table prefix, and a null path counts as empty.
    /// </summary>
    private int CheckIchLeadingValue(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            if (att == StringTable.zd(1595456799)) {
                string regionName = ExtractDocumentPath(doc) ?? string.Empty;

                bool rule1 = regionName.StartsWith(StringTable.zd(1595482758));

                if (!rule1) {
                    string err = StringTable.zd(1595482806) + regionName + StringTable.zd(1595443591);
                    AppendMessageElement(messageNode, err);
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Same as CheckIchLeadingValue, except the test is a suffix. CheckIchSchemaVersion also uses
    /// this suffix as its condition for calling CheckChecksumEntry.
    /// </summary>
    private int CheckIchTrailingValue(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            if (att == StringTable.zd(1595456799)) {
                string regionName = ExtractDocumentPath(doc) ?? string.Empty;

                bool rule1 = regionName.EndsWith(StringTable.zd(1595465424));

                if (!rule1) {
                    string err = StringTable.zd(1595482806) + regionName + StringTable.zd(1595443591);
                    AppendMessageElement(messageNode, err);
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// A root attribute that is present but holds an unexpected value is reported with that value.
    /// When the value is the expected one, an empty path is passed over without a message. A path
    /// with the wrong suffix is reported, and only a path that passes reaches CheckChecksumEntry.
    /// </summary>
    private int CheckIchSchemaVersion(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docICH;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            if (att != StringTable.zd(1595456799)) {
                string err = StringTable.zd(1595464981) 
                    + att
                    + StringTable.zd(1595465009);

                AppendMessageElement(messageNode, err);
            } else {
                string referenceName = ExtractDocumentPath(doc);
                bool b = !TextOption.IsEmpty(referenceName);

                if (b) {
                    bool rule1 = referenceName.EndsWith(StringTable.zd(1595465424));

                    if (!rule1) {
                        string err = StringTable.zd(1595465419) + referenceName + StringTable.zd(1595443591);
                        AppendMessageElement(messageNode, err);
                    } else {
                        CheckChecksumEntry(messageNode, false, StringTable.zd(1595464003), att, StringTable.zd(1595465424), referenceName);
                    }
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Builds the path from Submission.SequenceFolderPath, a different member from the
    /// sequenceFolderPath used by the checks above, and reports when the file is missing.
    /// </summary>
    private int CheckRequiredSequenceFile(XmlNode messageNode) {

        string xName = StringTable.zd(1595482788);
        var model = GetMainFrame().GetSubmissionFrame();

        string filePath = PathOptions.Combine(model.Submission.SequenceFolderPath, xName);

        bool b =  !FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            string err = StringTable.zd(1595461262) + xName + StringTable.zd(1595482691);
            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    private int CheckRequiredFileCase(XmlNode messageNode) {
        string xName = StringTable.zd(1595482788);
        var model = GetMainFrame().GetSubmissionFrame();

        string filePath = PathOptions.Combine(model.Submission.SequenceFolderPath, xName);

        bool b = FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            // The on-disk name is compared with the string from zd(1595482747), a separate table
            // entry from the xName used to build the path.
            string actual = FileSystemOptions.GetActualFileNameFromFolder(filePath);
            bool isActual = actual != StringTable.zd(1595482747);

            if (isActual) {
                string err = StringTable.zd(1595482389) + actual + StringTable.zd(1595482729);
                AppendMessageElement(messageNode, err);
            }
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Only when the file exists does it pass Submission.RegVersion, the expected name and the file
    /// name to CheckChecksumEntry.
    /// </summary>
    private int ReportRequiredFileVersion(XmlNode messageNode) {
        string xName = StringTable.zd(1595482788);
        var model = GetMainFrame().GetSubmissionFrame();

        string filePath = PathOptions.Combine(model.Submission.SequenceFolderPath, xName);

        bool b = FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            CheckChecksumEntry(messageNode, false, StringTable.zd(1595437778), GetMainFrame().GetSubmissionFrame().Submission.RegVersion, StringTable.zd(1595482747), xName);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Same test and message text as CheckRequiredSequenceFile, applied to a second fixed name, so
    /// a missing file is reported in the same way.
    /// </summary>
    private int CheckOptionalSequenceFile(XmlNode messageNode) {
        string xName = StringTable.zd(1595482657) ;
        var model = GetMainFrame().GetSubmissionFrame();

        string filePath = PathOptions.Combine(model.Submission.SequenceFolderPath, xName);

        bool b =  !FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            string err = StringTable.zd(1595461262) + xName + StringTable.zd(1595482691);
            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Reads the path the same way, then compares the on-disk name with its own table entry. A
    /// difference, including one of letter case only, is reported.
    /// </summary>
    private int CheckOptionalFileCase(XmlNode messageNode) {

        string xName = StringTable.zd(1595482657);

        string filePath = PathOptions.Combine(
            GetMainFrame().GetSubmissionFrame().Submission.SequenceFolderPath, xName);

        bool b = FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            string actual = FileSystemOptions.GetActualFileNameFromFolder(filePath);

            bool isActual = actual != StringTable.zd(1595483072);

            if (isActual) {
                string err = StringTable.zd(1595482389) + actual + StringTable.zd(1595483130);
                AppendMessageElement(messageNode, err);
            }
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Gated only on the root attribute being present, whatever its value. This differs from the
    /// ICH checks, which also require a specific value.
    /// </summary>
    private int CheckRegionHrefSuffix(XmlNode messageNode) {

        var model = GetSubmissionFrame();

        XmlDocument doc = model.Submission.docRegion;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {

            string regionName = ExtractCodeFromXml(doc) ?? string.Empty;

            bool rule1 = regionName.EndsWith(StringTable.zd(1595483062));

            if (!rule1) {
                string err = StringTable.zd(1595482806) + regionName + StringTable.zd(1595443591);


                AppendMessageElement(messageNode, err);


            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }


    /// <summary>
    /// Unlike CheckRegionHrefSuffix, an empty extracted code is skipped without a message. A
    /// passing suffix leads to CheckChecksumEntry with the flag set to true.
    /// </summary>
    private int ReportRegionHrefSuffix(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docRegion;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            string regionName = ExtractCodeFromXml(doc);

            bool b = !TextOption.IsEmpty(regionName);
            
            if(b) {
                bool rule1 = regionName.EndsWith(StringTable.zd(1595483062));

                if (!rule1) {
                    string err = StringTable.zd(1595465419) + regionName + StringTable.zd(1595443591);


                    AppendMessageElement(messageNode, err);
                } else {
                    CheckChecksumEntry(messageNode, true, StringTable.zd(1595437778), att, StringTable.zd(1595483062), regionName);
                }

            }        
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// There is no gate on the root attribute here, so the suffix test runs even when the attribute
    /// is absent, and a null reference is checked as an empty one.
    /// </summary>
    private int CheckRegionFileSuffix(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docRegion;

        string baseName = ExtractReferenceFromXml(doc) ?? string.Empty;

        bool rule1 = baseName.EndsWith(StringTable.zd(1595483048));

        if (!rule1) {
            string err = StringTable.zd(1595482874) + baseName + StringTable.zd(1595443591);
            AppendMessageElement(messageNode, err);
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// This is the gated, reporting form of CheckRegionFileSuffix. An empty reference is skipped, a
    /// wrong suffix gets its own message text, and a passing suffix goes to CheckChecksumEntry with
    /// the flag set to true.
    /// </summary>
    private int ReportRegionFileSuffix(XmlNode messageNode) {

        var model = GetSubmissionFrame();
        XmlDocument doc = model.Submission.docRegion;

        string att = XMLQuery.GetOriginalAttribute(doc.DocumentElement, StringTable.zd(1595437837));

        if (att != null) {
            string baseName = ExtractReferenceFromXml(doc);
            
            bool b = !TextOption.IsEmpty(baseName);
            
            if(b) {

                bool rule1 = baseName.EndsWith(StringTable.zd(1595483048));

                if (!rule1) {
                    string err = StringTable.zd(1595482946) + baseName + StringTable.zd(1595443591);                     

                    AppendMessageElement(messageNode, err);
                }
                else {
                    CheckChecksumEntry(messageNode, true, StringTable.zd(1595437778), att, StringTable.zd(1595483048), baseName);
                }
            }
        }


        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// DirectoryInfo.GetFiles() with no arguments lists only the folder's own files, so subfolders
    /// and their contents are never examined. Any file other than the two control names, compared
    /// with TextEquals, is reported.
    /// </summary>
    private int CheckUnexpectedSequenceFiles(XmlNode messageNode) {

        var model = GetSubmissionFrame();

        string folderPath = model.sequenceFolderPath;

        bool b = FileSystemOptions.VerifyFolderExists(folderPath);

        if (b) {
            DirectoryInfo di = new DirectoryInfo(folderPath);

            FileInfo[] fileList = di.GetFiles();

            if (fileList != null && fileList.Length > 0) {
                for (int i = 0; i < fileList.Length; i++) {
                    string fileName = fileList[i].Name;
                    bool isValid = TextOption.TextEquals(fileName, StringTable.zd(1595419090)) || TextOption.TextEquals(fileName, StringTable.zd(1595418686));

                    if (!isValid) {
                        string err = StringTable.zd(1595458410) + fileName;
                        AppendMessageElement(messageNode, err);
                    }
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    /// <summary>
    /// Same as ReportRequiredFileVersion, but for the second fixed file and its own expected name.
    /// </summary>
    private int ReportOptionalFileVersion(XmlNode messageNode) {
        string xName = StringTable.zd(1595482657); ;
        var model = GetMainFrame().GetSubmissionFrame();

        string filePath = PathOptions.Combine(model.Submission.SequenceFolderPath, xName);

        bool b = FileSystemOptions.VerifyFileExists(filePath);

        if (b) {
            CheckChecksumEntry(messageNode, false, StringTable.zd(1595437778), GetMainFrame().GetSubmissionFrame().Submission.RegVersion, StringTable.zd(1595483072), xName);
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;
    }

    /// <summary>
    /// Fires only when the application folder contains exactly one four-digit folder, that folder
    /// matches the current sequence number, and the number differs from the table string. The same
    /// table string is used as the number format in CheckPreviousSequenceFolder.
    /// </summary>
    private int CheckSingleSequenceFolder(XmlNode messageNode) {

        eCTDQuery query = new eCTDQuery();

        List<string> seqList = query.Get4DigitSequenceFolders(GetMainFrame().sequenceInfo.applicationFolder);

        if (seqList.Count == 1) {
            string num = seqList[0];

            if (TextOption.TextEquals(num, GetMainFrame().sequenceInfo.sequenceNum)) {
                bool b = !TextOption.TextEquals(GetMainFrame().sequenceInfo.sequenceNum, StringTable.zd(1595442380));

                if (b) {
                    string err = StringTable.zd(1595482882) + GetMainFrame().sequenceInfo.sequenceNum;
                    AppendMessageElement(messageNode, err);
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    private int CheckPreviousSequenceFolder(XmlNode messageNode) {

        bool b1 = !TextOption.TextEquals(StringTable.zd(1595442380), GetMainFrame().sequenceInfo.sequenceNum);

        if (b1) {

            // int.Parse throws FormatException on a non-numeric sequence number. Otherwise, for
            // example, "0005" gives 4, which is then formatted with the table format string.
            int n = int.Parse(GetMainFrame().sequenceInfo.sequenceNum) - 1;
            string num = n.ToString(StringTable.zd(1595442380));

            eCTDQuery query = new eCTDQuery();

            List<string> seqList = query.Get4DigitSequenceFolders(GetMainFrame().sequenceInfo.applicationFolder);

            // With one folder or none, nothing is reported here, since the single-folder case
            // belongs to CheckSingleSequenceFolder.
            if (seqList.Count > 1) {
                bool b = false;

                for (int i = 0; i < seqList.Count; i++) {
                    string item = seqList[i];

                    if (TextOption.TextEquals(item, num)) {
                        b = true;
                        break;
                    }
                }

                if (!b) {
                    string err = StringTable.zd(1595489474) + GetMainFrame().sequenceInfo.sequenceNum + StringTable.zd(1595489437) + num;
                    AppendMessageElement(messageNode, err);
                }
            }
        }

        int retVal = messageNode.ChildNodes.Count;

        return retVal;

    }

 

    /// <summary>
    /// Adds one message for every entry in SectionWithNoLeaf, naming the section, its parent and
    /// its module. ParentNode must be non-null for each section, or the message building throws.
    /// </summary>
    private int CheckSectionsWithoutLeaves(XmlNode messageNode) {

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

    /// <summary>
    /// Reports each section in both special lists that lacks the attribute. It then reports once
    /// more if the two lists do not match pairwise on that attribute. CheckIchSectionIdentifiersAlt
    /// and CheckIchSectionReferences follow the same steps with other table keys and a different
    /// closing message.
    /// </summary>
    private int CheckIchSectionIdentifiers(XmlNode messageNode) {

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

        bool areEqual = SectionAttributesMatch(mainICHList, regIatList, att);

        if(!areEqual) {
            string err = StringTable.zd(1595460422) + att + StringTable.zd(1595460378);
            AppendMessageElement(messageNode, err);
        }


        int retVal = messageNode.ChildNodes.Count;
        return retVal;
    }

    private int CheckIchSectionIdentifiersAlt(XmlNode messageNode) {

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

    private int CheckIchSectionReferences(XmlNode messageNode) {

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


    /// <summary>
    /// Runs only the missing-attribute part over a single list, with no pairwise comparison.
    /// </summary>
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
    /// Returns true when either list is empty and false when both are non-empty but of different
    /// lengths. Otherwise it compares the attribute ordinally by index, so order matters: titles
    /// "A","B" against "B","A" give false. Two missing attributes count as equal, because null ==
    /// null.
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

                    retVal &= isEqual;
                }
            }
        }

        return retVal;

    }
}
