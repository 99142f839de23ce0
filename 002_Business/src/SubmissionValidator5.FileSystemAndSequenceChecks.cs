/*
 * Runs file-system, checksum, sequence-folder and backbone checks on one submission sequence. Each
 * check reads lists and metadata already collected on the submission frame, such as file lists,
 * hidden and empty folders, leaves and sections, and appends messages as children of the result
 * node it is given. Most checks return node.ChildNodes.Count, which includes any children the node
 * already had, not only the ones this check added. The settings frame supplies size limits and
 * allowed extensions, and eCTDQuery lists the sibling four-digit sequence folders under the
 * application folder. CheckSequenceChecksums also changes shared state: it sets an attribute on
 * the node and saves the frame's document before it runs its comparisons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator5 : IXmlNodeHandler {
    /// <summary>
    /// Returns -100 and checks nothing when the document element's control attribute parses as
    /// true. Otherwise it marks the node, saves the document and runs the console MD5 validation.
    /// It then compares the checksum file with the digest of a second file in the sequence folder.
    /// Last, it compares each existing leaf's recorded checksum with its computed one. All findings
    /// here are Information messages except the per-leaf errors from AppendLeafError.
    /// </summary>
    private int CheckSequenceChecksums(System.Xml.XmlNode node) {
        // The attribute is read from the root of the node's own document, so the node must belong
        // to a loaded XmlDocument (its OwnerDocument must not be null).
        string checksumControl = XMLQuery.GetAttribute(node.OwnerDocument.DocumentElement, StringTable.Get(1595460632));
        bool b = TextOption.GetBoolFromString(checksumControl);
        int result;
        if (b) {
            result = -100;
        } else {
            ((System.Xml.XmlElement)node).SetAttribute(StringTable.Get(1595419618), StringTable.Get(1595460622));
            Frame().SaveDocument();
            ConsoleInvoker invoker = new ConsoleInvoker(Frame());
            // Runs over the same Leaves collection and file list that the comparisons below read,
            // and runs before them.
            invoker.ValidateMD5AsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().fileList);
            string fp = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418686));
            // v is true when the checksum file is missing. In that case one Information message
            // replaces the digest comparison, but the per-leaf loop below still runs.
            bool v = !FileSystemOptions.VerifyFileExists(fp);
            if (v) {
                string text = StringTable.Get(1595460668);
                AppendMessage(node, text, MessageSeverity.Information, PathOptions.GetFolderPath(fp));
            } else {
                string fileContents = FileSystemOptions.GetFileContents(fp);
                string seqlstFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595419090));
                ChecksumOptions op = new ChecksumOptions();
                string md51 = op.GetMD5OfFile(seqlstFilePath);
                // Despite its name, equals is true when the two strings differ, because
                // string.Compare with ignoreCase true returns non-zero only on a mismatch. For
                // example, an upper-case and a lower-case spelling of the same hex digest add no
                // message.
                bool equals = string.Compare(fileContents, md51, true) != 0;
                if (equals) {
                    string text2 = StringTable.Get(1595461060) + fileContents + StringTable.Get(1595461016) + md51 + StringTable.Get(1595443591);
                    AppendMessage(node, text2, MessageSeverity.Information, PathOptions.GetFolderPath(fp));
                }
            }
            int i = 0;
            while (i < GetSubmissionFrame().Leaves.Count) {
                ValLeafFileMetadata xyz = GetSubmissionFrame().Leaves[i];
                // Leaves whose document does not exist are skipped, so a missing file never
                // produces a checksum mismatch here.
                bool exists = xyz.Doc.exists;
                if (exists) {
                    XmlNode xlink = xyz.Leaf;
                    // The attribute value is taken as written on the leaf and compared with
                    // xyz.Checksum without regard to case. An empty or missing attribute counts as
                    // a mismatch against any non-empty computed checksum.
                    string checksum1 = XMLQuery.GetOriginalAttribute(xlink, StringTable.Get(1595419074));
                    if (string.Compare(checksum1, xyz.Checksum, true) != 0) {
                        string text3 = StringTable.Get(1595461047) + checksum1 + StringTable.Get(1595461016) + xyz.Checksum + StringTable.Get(1595443591);
                        AppendLeafError(node, xyz, text3);
                    }
                }
                i++;
            }
            // The count includes the informational messages added above as well as the leaf
            // errors.
            result = node.ChildNodes.Count;
        }
        return result;
    }
    /// <summary>
    /// Reports every hidden file first and then every hidden folder, one Information message each.
    /// When both lists are empty, nothing is added and the existing child count is returned.
    /// </summary>
    private int CheckHiddenFiles(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFilesHidden.Count) {
            string file = GetSubmissionFrame().lstFSFilesHidden[i];
            // The relative path goes into the message text. GetFolderPath of the full path is
            // passed as the message's location argument.
            string path = GetSubmissionFrame().GetRelativePath(file);
            string errmsg = StringTable.Get(1595460946) + path + StringTable.Get(1595443591);
            AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(file));
            i++;
        }
        int j = 0;
        while (j < GetSubmissionFrame().lstFSFoldersHidden.Count) {
            string file2 = GetSubmissionFrame().lstFSFoldersHidden[j];
            string path2 = GetSubmissionFrame().GetRelativePath(file2);
            string errmsg2 = StringTable.Get(1595460959) + path2 + StringTable.Get(1595443591);
            AppendMessage(node, errmsg2, MessageSeverity.Information, PathOptions.GetFolderPath(file2));
            j++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Adds one Information message for each entry in the frame's empty-folder list. The method
    /// finds no folders itself.
    /// </summary>
    private int CheckEmptyFolders(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSEmptyFolder.Count) {
            string folder = GetSubmissionFrame().lstFSEmptyFolder[i];
            string path = GetSubmissionFrame().GetRelativePath(folder);
            string errmsg = StringTable.Get(1595462234) + path + StringTable.Get(1595443591);
            AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(folder));
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Reports each file in the frame's no-extension list. It uses the same message prefix as the
    /// hidden-file check.
    /// </summary>
    private int CheckFilesWithoutExtension(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFileNoExtension.Count) {
            string file = GetSubmissionFrame().lstFSFileNoExtension[i];
            string path = GetSubmissionFrame().GetRelativePath(file);
            string errmsg = StringTable.Get(1595460946) + path + StringTable.Get(1595443591);
            AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(file));
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Unlike the other folder checks, this one passes the full folder path itself as the location
    /// argument, rather than GetFolderPath of it.
    /// </summary>
    private int CheckFolderNameLength(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFolderNameLengthExceeds.Count) {
            string folderPath = GetSubmissionFrame().lstFSFolderNameLengthExceeds[i];
            string path = GetSubmissionFrame().GetRelativePath(folderPath);
            string errmsg = StringTable.Get(1595460959) + path + StringTable.Get(1595443591);
            AppendMessage(node, errmsg, MessageSeverity.Information, folderPath);
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Looks up a limit for each file by extension and reports files strictly larger than it. For
    /// example, a 12.5 MB file with a limit of 10 is reported, but a file of exactly 10.0 MB is
    /// not. The int limit is widened to double for the comparison.
    /// </summary>
    private int CheckFileSizeLimits(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double filesize = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            int maxsizeallowed = GetSettingsFrame().GetMaxFileSizeLimit(extension);
            if (filesize > maxsizeallowed) {
                string path = GetSubmissionFrame().GetRelativePath(file);
                // double.ToString() uses the current culture, so the decimal separator in the
                // reported size depends on the machine's settings.
                string errmsg = StringTable.Get(1595460946) + path + StringTable.Get(1595462220) + filesize.ToString();
                AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(file));
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Only files whose extension IsNormalFileExtension accepts are checked. One specific extension
    /// is flagged only when its size lies strictly between 150 and 200 MB; every other normal
    /// extension is flagged above 100 MB. For example, 175 MB of the special type is flagged and
    /// 250 MB of it is not, while 120 MB of any other normal type is flagged.
    /// </summary>
    private int CheckFileSizeRanges(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double filesize = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            bool b = GetSettingsFrame().IsNormalFileExtension(extension);
            if (b) {
                // The == comparison is ordinal and case-sensitive, unlike the TextEquals calls
                // used elsewhere. An upper-case spelling of the special extension therefore falls
                // into the branch below.
                if (extension == StringTable.Get(1595455187) && (filesize > 150d && filesize < 200d)) {
                    string path = GetSubmissionFrame().GetRelativePath(file);
                    string errmsg = StringTable.Get(1595460946) + path + StringTable.Get(1595462220) + filesize.ToString();
                    AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(file));
                }
                // The two conditions exclude each other on the extension, so each file gets at
                // most one message.
                if (extension != StringTable.Get(1595455187) && filesize > 100d) {
                    string path2 = GetSubmissionFrame().GetRelativePath(file);
                    string errmsg2 = StringTable.Get(1595460946) + path2 + StringTable.Get(1595462220) + filesize.ToString();
                    AppendMessage(node, errmsg2, MessageSeverity.Information, PathOptions.GetFolderPath(file));
                }
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Only files whose extension matches one of five string-table entries are passed to
    /// MsOfficeHelper. Every protected file gets an Information message.
    /// </summary>
    private int CheckPasswordProtectedFiles(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[i];
            double filesize = FileSystemOptions.GetFileSizeInMB(file);
            string extension = PathOptions.GetExtension(file);
            if (TextOption.TextEquals(extension, StringTable.Get(1595461335)) || TextOption.TextEquals(extension, StringTable.Get(1595461314)) || TextOption.TextEquals(extension, StringTable.Get(1595461320)) || TextOption.TextEquals(extension, StringTable.Get(1595461366)) || TextOption.TextEquals(extension, StringTable.Get(1595461373))) {
                // A new helper is created for every matching file, and each file is opened
                // separately by IsPasswordProtected.
                MsOfficeHelper mo = new MsOfficeHelper();
                bool pp = mo.IsPasswordProtected(file);
                if (pp) {
                    string path = GetSubmissionFrame().GetRelativePath(file);
                    string errmsg = StringTable.Get(1595460946) + path + StringTable.Get(1595443591);
                    AppendMessage(node, errmsg, MessageSeverity.Information, PathOptions.GetFolderPath(file));
                }
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Reports, as an Error, each file whose non-empty extension does not occur in one string-table
    /// value. Files with an empty extension are skipped.
    /// </summary>
    private int CheckUnusualFileExtensions(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[i];
            string extn = PathOptions.GetExtension(file);
            if (!TextOption.IsEmpty(extn)) {
                // string.Contains is an ordinal, case-sensitive substring test on a single string.
                // An extension is therefore accepted if its text appears anywhere inside that
                // value, not only as a whole entry.
                bool contains = StringTable.Get(1595462243).Contains(extn);
                if (!contains) {
                    string path = GetSubmissionFrame().GetRelativePath(file);
                    string text = StringTable.Get(1595461355) + path + StringTable.Get(1595443591);
                    AppendMessage(node, text, MessageSeverity.Error, null);
                }
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Files under the second application folder are never checked. For an eCTD submission, only
    /// files under the first folder are checked, against the Module 1 list. Otherwise only files
    /// outside the first folder are checked, against the ICH list. Disallowed non-empty extensions
    /// produce an Error with no location.
    /// </summary>
    private int CheckAllowedFileExtensions(System.Xml.XmlNode node, bool eCTDSubmission) {
        string appFolderM1 = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, StringTable.Get(1595462181));
        string appFolderM2 = PathOptions.Combine(Frame().sequenceInfo.sequenceFolder, StringTable.Get(1595462614));
        // Both the folder prefixes and each file path are lower-cased before StartsWith, so the
        // folder test ignores case. appFolderM2 is lowered again on every iteration.
        appFolderM1 = appFolderM1.ToLower();
        int i = 0;
        while (i < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[i];
            bool inFolderM1 = file.ToLower().StartsWith(appFolderM1);
            bool startsWith = file.ToLower().StartsWith(appFolderM2.ToLower());
            if (!startsWith) {
                bool skip;
                // skip is true for files on the wrong side of the first folder for this submission
                // type. For example, with eCTDSubmission false, a file under the first folder is
                // skipped.
                if (eCTDSubmission) {
                    skip = !inFolderM1;
                } else {
                    skip = inFolderM1;
                }
                if (!skip) {
                    string extn = PathOptions.GetExtension(file);
                    if (!TextOption.IsEmpty(extn)) {
                        bool isallowed = false;
                        if (eCTDSubmission) {
                            isallowed = GetSettingsFrame().IsAllowedExtensionForModule1(extn);
                        } else {
                            isallowed = GetSettingsFrame().IsAllowedExtensionForICH(extn);
                        }
                        if (!isallowed) {
                            string path = GetSubmissionFrame().GetRelativePath(file);
                            string text = StringTable.Get(1595461355) + path + StringTable.Get(1595443591);
                            AppendMessage(node, text, MessageSeverity.Error, null);
                        }
                    }
                }
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Builds a set of path keys for files that leaves reference, then reports as an Error every
    /// file in lstFSFiles that is not in that set. The two root files and everything under one
    /// subfolder are exempt. The dictionaries are used only as sets; their values are always empty
    /// strings.
    /// </summary>
    private int CheckUnreferencedFiles(System.Xml.XmlNode node) {
        string seqlstFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595419090));
        string checksumFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418686));
        System.Collections.Generic.Dictionary<string, string> ignoreList = new System.Collections.Generic.Dictionary<string, string>();
        // Dictionary.Add throws ArgumentException on a duplicate key, so this relies on the two
        // file names giving different path keys.
        ignoreList.Add(PathOptions.GetPathKey(seqlstFilePath), string.Empty);
        ignoreList.Add(PathOptions.GetPathKey(checksumFilePath), string.Empty);
        System.Collections.Generic.Dictionary<string, string> tempItems = new System.Collections.Generic.Dictionary<string, string>();
        int i = 0;
        while (i < GetSubmissionFrame().Leaves.Count) {
            System.Xml.XmlNode leaf = GetSubmissionFrame().Leaves[i].Leaf;
            // A missing href becomes an empty string before the comparison. Leaves whose href
            // equals the string-table value are left out of the referenced set.
            string href = XMLQuery.GetOriginalAttribute(leaf, StringTable.Get(1595419064)) ?? string.Empty;
            string checksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.Get(1595419048));
            string c_sum = checksum ?? string.Empty;
            if (href != StringTable.Get(1595418969)) {
                // A leaf with an empty value in this attribute contributes nothing. If no other
                // leaf points at the same file, that file is reported as unreferenced below.
                if (!TextOption.IsEmpty(c_sum)) {
                    bool exists = GetSubmissionFrame().Leaves[i].Doc.exists;
                    if (exists) {
                        string path = GetSubmissionFrame().Leaves[i].Doc.FilePath;
                        string tokey = PathOptions.GetPathKey(path);
                        // Several leaves can point at the same file, and without this guard Add
                        // would throw on the second one.
                        if (!tempItems.ContainsKey(tokey)) {
                            tempItems.Add(tokey, string.Empty);
                        }
                    }
                }
            }
            i++;
        }
        string seqfiles = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418954));
        string seqfilesKey = PathOptions.GetPathKey(seqfiles);
        // A string-table suffix is appended to the folder's key, and the prefix test below is made
        // against that key plus suffix.
        seqfilesKey += StringTable.Get(1595420102);
        int j = 0;
        while (j < GetSubmissionFrame().lstFSFiles.Count) {
            string file = GetSubmissionFrame().lstFSFiles[j];
            string fKey = PathOptions.GetPathKey(file);
            // Files whose key starts with that prefix are excluded from the unreferenced check.
            bool startsWith = fKey.StartsWith(seqfilesKey);
            if (!startsWith) {
                if (!ignoreList.ContainsKey(fKey)) {
                    if (!tempItems.ContainsKey(fKey)) {
                        string path = GetSubmissionFrame().GetRelativePath(file);
                        string text = StringTable.Get(1595461262) + path + StringTable.Get(1595443591);
                        AppendMessage(node, text, MessageSeverity.Error, null);
                    }
                }
            }
            j++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Does nothing for leaves of one particular module or leaves with an empty attribute value.
    /// Otherwise a leaf's folder is accepted if it equals the expected folder, starts with it, or
    /// is a known folder of the structure. It is also accepted if it starts with the expected
    /// folder once one string-table segment is removed from that folder. Failing all of these adds
    /// a Warning with the leaf id as the location.
    /// </summary>
    private void CheckLeafReferences(System.Xml.XmlNode node, ValLeafFileMetadata xyz) {
        if (TextOption.TextEquals(xyz.Module, StringTable.Get(1595418566))) {
            return;
        }
        XmlNode xlink = xyz.Leaf;
        string href = XMLQuery.GetOriginalAttribute(xlink, StringTable.Get(1595419048));
        string id = XMLQuery.GetOriginalAttribute(xlink, StringTable.Get(1595418605));
        if (TextOption.IsEmpty(href)) {
            return;
        }
        string m_fileName = href ?? string.Empty;
        string fileParent = XMLQuery.GetEctdLogicalParentName(xlink);
        // The expected folder is derived from the leaf's logical eCTD parent name, with the flag
        // passed as true.
        string attribParent = GetSubmissionFrame().GetStructure().GetExpectedFolder(true, fileParent);
        string dirpath = PathOptions.GetFolderPath(m_fileName);
        bool ff = false;
        bool eqs = PathOptions.PathEquals(dirpath, attribParent);
        bool sw1;
        if (eqs) {
            ff = true;
        } else {
            // This tests whether the leaf's folder starts with the expected folder, so a leaf
            // folder below it is accepted.
            sw1 = PathOptions.PathStartsWith(dirpath, attribParent);
            if (sw1) {
                ff = true;
            } else {
                ff = GetSubmissionFrame().GetStructure().IsKnownFolder(dirpath);
            }
        }
        if (!ff) {
            string f24 = StringTable.Get(1595461304);
            // The expected folder is lower-cased before the Contains test, so the segment only
            // matches as it appears in lower case. After the Replace, attribParent stays
            // lower-cased and shortened, and that changed value is what the warning reports.
            bool cn = attribParent.ToLower().Contains(f24);
            if (cn) {
                attribParent = attribParent.ToLower().Replace(f24, string.Empty);
                bool sw2 = PathOptions.PathStartsWith(dirpath, attribParent);
                if (sw2) {
                    ff = true;
                }
            }
        }
        if (!ff) {
            // The message combines the leaf's attribute value, the expected folder, the leaf id
            // and the logical parent name.
            string errmsg1 = StringTable.Get(1595461295) + m_fileName + StringTable.Get(1595461187) + attribParent + StringTable.Get(1595461246) + id + StringTable.Get(1595461147) + fileParent;
            AppendMessage(node, errmsg1, MessageSeverity.Warning, id);
        }
    }
    /// <summary>
    /// For each section, collects the name of every attribute whose value starts or ends with one
    /// string-table value. A section with any such attribute gets one Error that lists them all
    /// with the section name and module. Unlike the other checks here, this one is public.
    /// </summary>
    public int CheckSectionLinkAttributes(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().SectionList.Count) {
            ValSectionMetadata xyz = GetSubmissionFrame().SectionList[i];
            System.Xml.XmlNode section = xyz.Secion;
            bool zf = false;
            string str = string.Empty;
            int j = 0;
            // Attributes is null for XmlNodes that are not elements, so each Secion must be an
            // element.
            while (j < section.Attributes.Count) {
                string attr = section.Attributes[j].Name;
                string val = section.Attributes[j].Value;
                bool startsWith = val.StartsWith(StringTable.Get(1595469701)) || val.EndsWith(StringTable.Get(1595469701));
                if (startsWith) {
                    str = str + StringTable.Get(1595420148) + attr;
                    zf = true;
                }
                j++;
            }
            bool zf2 = zf;
            if (zf2) {
                // TrimStart removes only ',' characters at the start of the joined list that the
                // separator-per-name loop built.
                str = str.TrimStart(new char[] { ',' });
                string errmsg = StringTable.Get(1595469728) + str + StringTable.Get(1595469652);
                errmsg += StringTable.Get(1595461128) + section.Name + StringTable.Get(1595468253) + xyz.Module;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Error-level check of the checksum file. A missing file is one error. Otherwise a length
    /// other than 32, the length of a hex MD5 digest, is reported with the actual length. Only a
    /// 32-character value is compared, ignoring case, with the second file's digest. For example, a
    /// digest followed by a newline has 33 characters and fails the length check.
    /// </summary>
    private int CheckChecksumFile(System.Xml.XmlNode node) {
        string fp = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418686));
        if (!FileSystemOptions.VerifyFileExists(fp)) {
            string text = StringTable.Get(1595460668);
            AppendMessage(node, text, MessageSeverity.Error, null);
        } else {
            string fileContents = FileSystemOptions.GetFileContents(fp);
            if (fileContents.Length != 32) {
                string text2 = StringTable.Get(1595460559) + fileContents.Length.ToString() + StringTable.Get(1595460581);
                AppendMessage(node, text2, MessageSeverity.Error, null);
            } else {
                string seqlstFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595419090));
                ChecksumOptions op = new ChecksumOptions();
                string md51 = op.GetMD5OfFile(seqlstFilePath);
                bool equals = string.Compare(fileContents, md51, true) != 0;
                if (equals) {
                    string text3 = StringTable.Get(1595461060) + fileContents + StringTable.Get(1595461016) + md51 + StringTable.Get(1595443591);
                    AppendMessage(node, text3, MessageSeverity.Error, null);
                }
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Tests the two required root files separately, so when both are missing, two errors are
    /// added.
    /// </summary>
    private int CheckRequiredFilesExist(System.Xml.XmlNode node) {
        string seqlstFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595419090));
        if (!FileSystemOptions.VerifyFileExists(seqlstFilePath)) {
            string text = StringTable.Get(1595462594);
            AppendMessage(node, text, MessageSeverity.Error, null);
        }
        string fp = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418686));
        if (!FileSystemOptions.VerifyFileExists(fp)) {
            string text2 = StringTable.Get(1595460668);
            AppendMessage(node, text2, MessageSeverity.Error, null);
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Adds one Error for each section the frame recorded as having no leaf, naming the module, the
    /// section and its parent. section.ParentNode must not be null.
    /// </summary>
    private int CheckSectionsWithoutLeaves(System.Xml.XmlNode node) {
        int i = 0;
        while (i < GetSubmissionFrame().SectionWithNoLeaf.Count) {
            System.Xml.XmlNode section = GetSubmissionFrame().SectionWithNoLeaf[i].Secion;
            string module = GetSubmissionFrame().SectionWithNoLeaf[i].Module;
            string errmsg = StringTable.Get(1595462630) + module + StringTable.Get(1595462550) + section.Name + StringTable.Get(1595462534) + section.ParentNode.Name;
            AppendMessage(node, errmsg, MessageSeverity.Error, null);
            i++;
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// GetFiles with no pattern lists only the files directly in the sequence folder. Every file
    /// not named as one of the two allowed root files is reported, and subfolders are not examined.
    /// If the folder does not exist, nothing is added.
    /// </summary>
    private int CheckRootFiles(System.Xml.XmlNode node) {
        string folder = GetSubmissionFrame().sequenceFolderPath;
        if (FileSystemOptions.VerifyFolderExists(folder)) {
            System.IO.DirectoryInfo d = new DirectoryInfo(folder);
            System.IO.FileInfo[] files = d.GetFiles();
            if (files != null && files.Length != 0) {
                int i = 0;
                while (i < files.Length) {
                    string file = files[i].Name;
                    if (!TextOption.TextEquals(file, StringTable.Get(1595419090)) && !TextOption.TextEquals(file, StringTable.Get(1595418686))) {
                        string errmsg = StringTable.Get(1595458410) + file;
                        AppendMessage(node, errmsg, MessageSeverity.Error, null);
                    }
                    i++;
                }
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Reports every file directly inside one subfolder of the sequence folder. Files in deeper
    /// folders are not listed, and a missing subfolder adds nothing.
    /// </summary>
    private int CheckSubfolderFiles(System.Xml.XmlNode node) {
        string folder = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.Get(1595418566));
        if (FileSystemOptions.VerifyFolderExists(folder)) {
            System.IO.DirectoryInfo d = new DirectoryInfo(folder);
            System.IO.FileInfo[] files = d.GetFiles();
            if (files != null && files.Length != 0) {
                int i = 0;
                while (i < files.Length) {
                    string file = files[i].Name;
                    string errmsg = StringTable.Get(1595458410) + file;
                    AppendMessage(node, errmsg, MessageSeverity.Error, null);
                    i++;
                }
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Adds an Error when the first entry of the sequence-folder list equals the current sequence
    /// number, unless that number equals one string-table value. An empty list adds nothing.
    /// </summary>
    private int CheckSequenceNumberMatches(System.Xml.XmlNode node) {
        eCTDQuery ectdquery = new eCTDQuery();
        System.Collections.Generic.List<string> sequences = ectdquery.Get4DigitSequenceFolders(Frame().sequenceInfo.applicationFolder);
        if (sequences.Count > 0 && TextOption.TextEquals(sequences[0], Frame().sequenceInfo.sequenceNum)) {
            if (!TextOption.TextEquals(Frame().sequenceInfo.sequenceNum, StringTable.Get(1595442380))) {
                string errmsg = StringTable.Get(1595462591) + Frame().sequenceInfo.sequenceNum;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    private int CheckPreviousSequenceFolder(System.Xml.XmlNode node) {
        if (!TextOption.TextEquals(StringTable.Get(1595442380), Frame().sequenceInfo.sequenceNum)) {
            // int.Parse throws FormatException when sequenceNum is not an integer. For example,
            // "0005" parses to 5 and becomes 4, which is then formatted with the string-table
            // value as a custom numeric format and compared with the folder names.
            int prevSeqNum = int.Parse(Frame().sequenceInfo.sequenceNum) - 1;
            string prevSeqNum2 = prevSeqNum.ToString(StringTable.Get(1595442380));
            eCTDQuery ectdquery = new eCTDQuery();
            System.Collections.Generic.List<string> sequences = ectdquery.Get4DigitSequenceFolders(Frame().sequenceInfo.applicationFolder);
            // The search runs only when more than one sequence folder exists. With a single
            // folder, a missing previous sequence is never reported.
            if (sequences.Count > 1) {
                bool found = false;
                int i = 0;
                while (i < sequences.Count) {
                    string seq = sequences[i];
                    // The loop stops at the first folder name that matches the formatted previous
                    // number.
                    if (TextOption.TextEquals(seq, prevSeqNum2)) {
                        found = true;
                        break;
                    }
                    i++;
                }
                if (!found) {
                    string errmsg = StringTable.Get(1595462418) + Frame().sequenceInfo.sequenceNum + StringTable.Get(1595485384) + prevSeqNum2;
                    AppendMessage(node, errmsg, MessageSeverity.Error, null);
                }
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Compares the current sequence number with the last entry of the sequence-folder list and
    /// adds an Error when they differ. For example, a list ending in a later folder than the
    /// current one reports that later name.
    /// </summary>
    private int CheckLatestSequenceFolder(System.Xml.XmlNode node) {
        eCTDQuery ectdquery = new eCTDQuery();
        System.Collections.Generic.List<string> sequences = ectdquery.Get4DigitSequenceFolders(Frame().sequenceInfo.applicationFolder);
        if (sequences.Count > 0) {
            string lastSequence = sequences[(sequences.Count - 1)];
            if (!TextOption.TextEquals(lastSequence, Frame().sequenceInfo.sequenceNum)) {
                string errmsg = StringTable.Get(1595485335) + Frame().sequenceInfo.sequenceNum + StringTable.Get(1595485250) + lastSequence;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Validates the regional backbone file against a schema when IsSchemaUsed reports one, and
    /// against its DTD otherwise. Each kind of failure adds its own Error message together with the
    /// file path.
    /// </summary>
    private int CheckRegionalBackboneValidity(System.Xml.XmlNode node) {
        string dtdPath = Frame().GetSubmissionFrame().Submission.RegionalBackbonePath;
        bool isSchemaused = XMLQuery.IsSchemaUsed(dtdPath);
        if (isSchemaused) {
            XMLValidator schemaValidator = new XMLValidator();
            bool validatedSchema = schemaValidator.ValidateXMLConfirmsToSchema(dtdPath);
            bool bValidDTD1 = !validatedSchema;
            if (bValidDTD1) {
                string errmsg = StringTable.Get(1595485305) + dtdPath;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
        } else {
            XMLValidator schemaValidator = new XMLValidator();
            bool validateddtd = schemaValidator.ValidateXMLConfirmsToDTD(dtdPath);
            bool bValidDTD = !validateddtd;
            if (bValidDTD) {
                string errmsg = StringTable.Get(1595485239) + dtdPath;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Requires the run attribute to be non-empty on every section in both special-section lists
    /// and reports each section where it is missing. It then adds one more Error when
    /// AreSectionAttributesEqual finds that the two lists do not agree on that attribute.
    /// </summary>
    private int CheckIchSpecialSectionsFirst(System.Xml.XmlNode node) {
        string runAttr = StringTable.Get(1595427213);
        System.Collections.Generic.List<ValSectionMetadata> ichM4 = GetSubmissionFrame().GetICHSpecialSections(StringTable.Get(1595426711));
        System.Collections.Generic.List<ValSectionMetadata> ichM4QIG = GetSubmissionFrame().GetICHSpecialSections(StringTable.Get(1595425023));
        int i = 0;
        while (i < ichM4.Count) {
            System.Xml.XmlNode xyz = ichM4[i].Secion;
            string att = XMLQuery.GetOriginalAttribute(xyz, runAttr);
            if (TextOption.IsEmpty(att)) {
                string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595460469) + xyz.Name;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
            i++;
        }
        int j = 0;
        while (j < ichM4QIG.Count) {
            System.Xml.XmlNode xyz = ichM4QIG[j].Secion;
            string att = XMLQuery.GetOriginalAttribute(xyz, runAttr);
            bool e = TextOption.IsEmpty(att);
            if (e) {
                string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595460469) + xyz.Name;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
            j++;
        }
        // The agreement check runs even when some sections lacked the attribute, so one bad
        // section can produce errors from both the loops and this test.
        if (!AreSectionAttributesEqual(ichM4, ichM4QIG, runAttr)) {
            string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595460378);
            AppendMessage(node, errmsg, MessageSeverity.Error, null);
        }
        int result = node.ChildNodes.Count;
        return result;
    }
    /// <summary>
    /// Works like CheckIchSpecialSectionsFirst but with a different attribute, different section
    /// keys and a different final message text.
    /// </summary>
    private int CheckIchSpecialSectionsSecond(System.Xml.XmlNode node) {
        string runAttr = StringTable.Get(1595432627);
        System.Collections.Generic.List<ValSectionMetadata> ichM4 = GetSubmissionFrame().GetICHSpecialSections(StringTable.Get(1595426777));
        System.Collections.Generic.List<ValSectionMetadata> ichM4QIG = GetSubmissionFrame().GetICHSpecialSections(StringTable.Get(1595426593));
        int i = 0;
        while (i < ichM4.Count) {
            System.Xml.XmlNode xyz = ichM4[i].Secion;
            string att = XMLQuery.GetOriginalAttribute(xyz, runAttr);
            if (TextOption.IsEmpty(att)) {
                string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595460469) + xyz.Name;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
            i++;
        }
        int j = 0;
        while (j < ichM4QIG.Count) {
            System.Xml.XmlNode xyz = ichM4QIG[j].Secion;
            string att = XMLQuery.GetOriginalAttribute(xyz, runAttr);
            bool e = TextOption.IsEmpty(att);
            if (e) {
                string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595460469) + xyz.Name;
                AppendMessage(node, errmsg, MessageSeverity.Error, null);
            }
            j++;
        }
        if (!AreSectionAttributesEqual(ichM4, ichM4QIG, runAttr)) {
            string errmsg = StringTable.Get(1595460422) + runAttr + StringTable.Get(1595458753);
            AppendMessage(node, errmsg, MessageSeverity.Error, null);
        }
        int result = node.ChildNodes.Count;
        return result;
    }
}
