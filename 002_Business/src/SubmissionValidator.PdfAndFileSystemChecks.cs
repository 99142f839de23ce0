/*
 * Turns the output of external PDF and checksum validation runs, and file-system scan lists held
 * on the submission frame, into warning and error message nodes in an XML rule set. ApplyDefaults
 * finds its rule nodes by key in the given list, runs the console PDF validation, then walks one
 * result node per document and appends a warning for each failed check. The file checks each take
 * a parent node and append one message per offending path, found either from a frame list or from
 * a test on each file. Each returns the parent's total child count. ReportChecksumErrors alone
 * writes an attribute and saves the submission document before its console run, and can return
 * -100 early.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator : IXmlNodeHandler {

#region Helpers & Rule Set

#region PDF Checks

/// <summary>
/// Rule nodes are resolved once and shared across all documents, so a single rule node collects the
/// messages of every document that fails its check.
/// </summary>
public void ApplyDefaults(List<XmlNode> nodes) {

  Dictionary<string, XmlNode> nodeLookup = BuildNodeLookup(nodes);

  XmlNode restrictedNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469915));
  XmlNode firstListNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469903));
  XmlNode statusMatchNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469923));
  XmlNode statusOtherNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469847));
  XmlNode flagNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469835));
  XmlNode versionNode = FindNodeByKey(nodeLookup, StringTable.zd(1595469887));
  XmlNode layoutNode = FindNodeByKey(nodeLookup, StringTable.zd(1595470291));
  XmlNode secondListNode = FindNodeByKey(nodeLookup, StringTable.zd(1595470279));
  XmlNode missingFlagNode = FindNodeByKey(nodeLookup, StringTable.zd(1595470331));
  XmlNode attributeNode1 = FindNodeByKey(nodeLookup, StringTable.zd(1595470319));
  XmlNode attributeNode3 = FindNodeByKey(nodeLookup, StringTable.zd(1595470211));
  XmlNode attributeNode2 = FindNodeByKey(nodeLookup, StringTable.zd(1595470263));
  XmlNode attributeNode4 = FindNodeByKey(nodeLookup, StringTable.zd(1595470251));
  XmlNode attributeNode6 = FindNodeByKey(nodeLookup, StringTable.zd(1595470175));
  XmlNode attributeNode5 = FindNodeByKey(nodeLookup, StringTable.zd(1595470195));
  XmlNode attributeNode7 = FindNodeByKey(nodeLookup, StringTable.zd(1595470183));
  XmlNode attributeNode8 = FindNodeByKey(nodeLookup, StringTable.zd(1595470107));
  XmlNode itemNode1 = FindNodeByKey(nodeLookup, StringTable.zd(1595470095));
  XmlNode itemNode3 = FindNodeByKey(nodeLookup, StringTable.zd(1595470115));
  XmlNode itemNode2 = FindNodeByKey(nodeLookup, StringTable.zd(1595470551));
  XmlNode itemNode4 = FindNodeByKey(nodeLookup, StringTable.zd(1595470539));
  XmlNode itemNode6 = FindNodeByKey(nodeLookup, StringTable.zd(1595470591));
  XmlNode itemNode5 = FindNodeByKey(nodeLookup, StringTable.zd(1595470483));
  XmlNode itemNode7 = FindNodeByKey(nodeLookup, StringTable.zd(1595470471));
  XmlNode itemNode8 = FindNodeByKey(nodeLookup, StringTable.zd(1595470523));

  // Index i of both arrays pairs with categories[i] further down, so their order (1 to 8) must
  // follow that string array, not the lookup order above.
  XmlNode[] attributeCategoryNodes = new XmlNode[] {
    attributeNode1, attributeNode2, attributeNode3, attributeNode4,
    attributeNode5, attributeNode6, attributeNode7, attributeNode8
  };

  XmlNode[] itemCategoryNodes = new XmlNode[] {
    itemNode1, itemNode2, itemNode3, itemNode4,
    itemNode5, itemNode6, itemNode7, itemNode8
  };

  var consoleInvoker = new ConsoleInvoker(GetSubmissionContext());

  // The console run validates the frame's leaves against its pdfList and returns a result document
  // whose root carries the root path that each document path is cut against below.
  XmlDocument resultDoc = consoleInvoker.ValidatePDFsAsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().pdfList);

  string rootPath = XMLQuery.GetOriginalAttribute(resultDoc.DocumentElement, StringTable.zd(1595409939));

  // Each node returned here is treated as one document; its path attribute is read with the same
  // key as the root's.
  List<XmlNode> documentNodes = GroupChildNodesByAttribute(resultDoc.DocumentElement, StringTable.zd(1595409939));

  foreach (var documentNode in documentNodes) {

    XmlNode firstListParent = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595453704));
    List<XmlNode> firstListEntries = XMLQuery.GetMultipleChildren(firstListParent, StringTable.zd(1595453704));

    XmlNode flagParent = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595457402));
    string flagValue = XMLQuery.GetOriginalAttribute(flagParent, StringTable.zd(1595419618));
    bool isFlagged = TextOption.TextEquals(flagValue, StringTable.zd(1595411784));

    string pdfVersion = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595457389));
    string layoutValue = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595457380));
    string secondLayoutValue = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595457306));
    string thirdLayoutValue = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595457283));

    bool firstOption = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595456354)), StringTable.zd(1595420327));
    bool secondOption = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595455366)), StringTable.zd(1595420327));

    XmlNode itemParent = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595453588));
    List<XmlNode> itemEntries = XMLQuery.GetMultipleChildren(itemParent, StringTable.zd(1595453673));

    XmlNode secondListParent = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595453815));
    List<XmlNode> secondListEntries = XMLQuery.GetMultipleChildren(secondListParent, StringTable.zd(1595453724));

    XmlNode attributeParent = XMLQuery.GetSingleChild(documentNode, StringTable.zd(1595456370));
    List<XmlNode> attributeEntries = XMLQuery.GetMultipleChildren(attributeParent, StringTable.zd(1595456354));

    string documentPath = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595409939));
    // The +1 skips the separator after the root: root C:\sub and document C:\sub\a\x.pdf give
    // a\x.pdf. A document path shorter than the root plus one character makes Substring throw.
    string relativePath = documentPath.Substring(rootPath.Length + 1);

    string statusText = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595422738));

    // Tokens are searched in the lower-cased status text, so matching ignores the status's case; a
    // null status sets all four flags false.
    bool hasFirstToken = statusText != null && statusText.ToLower().Contains(StringTable.zd(1595461969));
    bool hasSecondToken = statusText != null && statusText.ToLower().Contains(StringTable.zd(1595435639));
    bool hasThirdToken = statusText != null && statusText.ToLower().Contains(StringTable.zd(1595461953));
    bool hasFourthToken = statusText != null && statusText.ToLower().Contains(StringTable.zd(1595462004));

    string restrictionValue = XMLQuery.GetOriginalAttribute(documentNode, StringTable.zd(1595429218));

    // A document counts as restricted when the restriction attribute is present and the second
    // token is absent, or whenever the first token is present.
    bool isRestricted = (restrictionValue != null && hasSecondToken == false) || hasFirstToken;

    // Only the first matching branch of this chain fires; the detailed checks in the final else
    // run only for documents that match none of the restriction or status cases.
    if (isRestricted) {

      var text = StringTable.zd(1595470375) + relativePath + StringTable.zd(1595432681);

      this.AppendRuleNode(restrictedNode, text, MessageSeverity.Warning, relativePath);

    } else if (hasFirstToken) {

      // Status branches start the message with the raw status text instead of a fixed prefix; the
      // third-token branch writes to the same rule node as this one.
      var text = statusText + StringTable.zd(1595470826) + relativePath + StringTable.zd(1595432681);

      this.AppendRuleNode(statusMatchNode, text, MessageSeverity.Warning, relativePath);

    } else if (hasThirdToken) {

      var text = statusText + StringTable.zd(1595470826) + relativePath + StringTable.zd(1595432681);

      this.AppendRuleNode(statusMatchNode, text, MessageSeverity.Warning, relativePath);

    } else if (hasFourthToken) {

      var text = statusText + StringTable.zd(1595470826) + relativePath + StringTable.zd(1595432681);

      this.AppendRuleNode(statusOtherNode, text, MessageSeverity.Warning, relativePath);

    } else {

      // Inside this branch every check runs independently, so one document can add warnings to
      // several rule nodes.
      if (isFlagged) {

        var text = StringTable.zd(1595470799) + relativePath + StringTable.zd(1595432681);

        this.AppendRuleNode(flagNode, text, MessageSeverity.Warning, relativePath);

      }

      // The version check is skipped when the attribute is absent; otherwise the settings decide
      // which versions pass.
      if (pdfVersion != null) {

        if (GetSettingsFrame().IsAllowedPDFVersion(pdfVersion) == false) {

          var text = StringTable.zd(1595470746) + pdfVersion + StringTable.zd(1595470734) + relativePath + StringTable.zd(1595432681);

          this.AppendRuleNode(versionNode, text, MessageSeverity.Warning, relativePath);

        }

      }

      if (secondOption == false) {

        var text = StringTable.zd(1595470783) + relativePath + StringTable.zd(1595432681);

        this.AppendRuleNode(missingFlagNode, text, MessageSeverity.Warning, relativePath);

      }

      if (layoutValue != null) {

        // Up to three mismatches are gathered into one text, so the layout rule gets at most one
        // warning per document.
        bool hasMismatch = false;

        string mismatchText = string.Empty;

        string expectedLayout = StringTable.zd(1595455681);

        // The expected layout depends on firstOption: the default value stands when it is true,
        // the alternative replaces it when false.
        if (firstOption == false) {

          expectedLayout = StringTable.zd(1595455697);

        }

        if (TextOption.TextEquals(layoutValue, expectedLayout) == false) {

          hasMismatch = true;

          mismatchText = StringTable.zd(1595470616) + layoutValue + StringTable.zd(1595470606) + expectedLayout + StringTable.zd(1595432681);

        }

        // This and the next check compare against the same expected value, and both run only when
        // layoutValue is present.
        if (TextOption.TextEquals(secondLayoutValue, StringTable.zd(1595470632)) == false) {

          hasMismatch = true;

          mismatchText = mismatchText + StringTable.zd(1595460826) + secondLayoutValue + StringTable.zd(1595460855);

        }

        if (TextOption.TextEquals(thirdLayoutValue, StringTable.zd(1595470632)) == false) {

          hasMismatch = true;

          mismatchText = mismatchText + StringTable.zd(1595460743) + thirdLayoutValue + StringTable.zd(1595460793);

        }

        if (hasMismatch) {

          // Leading commas are stripped before outer whitespace, and the path suffix is appended
          // only after trimming.
          mismatchText = mismatchText.TrimStart(',').Trim();

          mismatchText = mismatchText + StringTable.zd(1595460678) + relativePath + StringTable.zd(1595432681);

          this.AppendRuleNode(layoutNode, mismatchText, MessageSeverity.Warning, relativePath);

        }

      }

      // A header warning is added once for the document, then each entry's value follows as a
      // numbered entry under the same rule node.
      if (firstListEntries.Count > 0) {

        var text = StringTable.zd(1595460727) + relativePath + StringTable.zd(1595432681);

        this.AppendRuleNode(firstListNode, text, MessageSeverity.Warning, relativePath);

        foreach (var entry in firstListEntries) {

          this.AppendNumberedEntry(firstListNode, XMLQuery.GetOriginalAttribute(entry, StringTable.zd(1595453704)));

        }

      }

      if (secondListEntries.Count > 0) {

        var text = StringTable.zd(1595460727) + relativePath + StringTable.zd(1595432681);

        this.AppendRuleNode(secondListNode, text, MessageSeverity.Warning, relativePath);

        foreach (var entry in secondListEntries) {

          this.AppendNumberedEntry(secondListNode, XMLQuery.GetOriginalAttribute(entry, StringTable.zd(1595453724)));

        }

      }

      string[] categories = new string[] {
        StringTable.zd(1595455418), StringTable.zd(1595455313), StringTable.zd(1595455399), StringTable.zd(1595455345),
        StringTable.zd(1595455262), StringTable.zd(1595455339), StringTable.zd(1595455241), StringTable.zd(1595455269)
      };

      if (attributeEntries.Count > 0) {

        // Flags are per document and per category, so each category gets one header per document
        // however many entries it has.
        bool[] headerAdded = new bool[categories.Length];

        foreach (var entry in attributeEntries) {

          string category = XMLQuery.GetAttribute(entry, StringTable.zd(1595455385));

          string value = XMLQuery.GetAttribute(entry, StringTable.zd(1595455366));

          // Matching stops at the first equal category; an entry whose category matches none of
          // the eight is dropped without any message.
          for (int i = 0; i < categories.Length; ++i) {

            if (TextOption.TextEquals(category, categories[i])) {

              if (headerAdded[i] == false) {

                var text = StringTable.zd(1595460727) + relativePath + StringTable.zd(1595432681);

                this.AppendRuleNode(attributeCategoryNodes[i], text, MessageSeverity.Warning, relativePath);

                headerAdded[i] = true;

              }

              this.AppendNumberedEntry(attributeCategoryNodes[i], value);

              break;

            }

          }

        }

      }

      if (itemEntries.Count > 0) {

        // Item entries use the same category list but their own flags and their own eight rule
        // nodes.
        bool[] headerAdded = new bool[categories.Length];

        foreach (var entry in itemEntries) {

          string value = XMLQuery.GetAttribute(entry, StringTable.zd(1595455366));

          string category = XMLQuery.GetAttribute(entry, StringTable.zd(1595455385));

          for (int i = 0; i < categories.Length; ++i) {

            if (TextOption.TextEquals(category, categories[i])) {

              if (headerAdded[i] == false) {

                var text = StringTable.zd(1595460727) + relativePath + StringTable.zd(1595432681);

                this.AppendRuleNode(itemCategoryNodes[i], text, MessageSeverity.Warning, relativePath);

                headerAdded[i] = true;

              }

              this.AppendNumberedEntry(itemCategoryNodes[i], value);

              break;

            }

          }

        }

      }

    }

  }

}

#endregion

#region File Checks

/// <summary>
/// Returns -100 without changing anything when the root's skip attribute reads as true. Otherwise
/// it runs the console MD5 check, compares the stored checksum file with a freshly computed MD5 of
/// another sequence file, then compares each existing leaf's stored checksum attribute with
/// leaf.Checksum.
/// </summary>
private int ReportChecksumErrors(XmlNode parent) {

  string skipValue = XMLQuery.GetAttribute(parent.OwnerDocument.DocumentElement, StringTable.zd(1595460632));

  bool skipChecksum = TextOption.GetBoolFromString(skipValue);

  if (skipChecksum == true) {

    return -100;

  }

  ((XmlElement)parent).SetAttribute(StringTable.zd(1595419618), StringTable.zd(1595460622));

  // The attribute is set and the document saved before the console run starts, so the saved
  // document already carries it during that run.
  GetSubmissionContext().SaveDocument();

  var consoleInvoker = new ConsoleInvoker(GetSubmissionContext());

  consoleInvoker.ValidateMD5AsConsole(GetSubmissionFrame().Leaves, GetSubmissionFrame().fileList);

  var checksumFilePath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));

  if (FileSystemOptions.VerifyFileExists(checksumFilePath) == false) {

    // A missing checksum file is fatal and skips the file comparison; the leaf loop below still
    // runs.
    this.AppendMessageElement(parent, StringTable.zd(1595460668), MessageSeverity.Fatal, null);

  } else {

    // The stored text is read from one sequence file and compared against the MD5 computed from
    // the other.
    var checksumActual = FileSystemOptions.GetFileContents(checksumFilePath);

    var fullPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));

    var checksumOptions = new ChecksumOptions();

      var checksumExpected = checksumOptions.GetMD5OfFile(fullPath);

      // The comparison ignores case, so digests that differ only in letter case count as equal.
      if (string.Compare(checksumActual, checksumExpected, true) != 0) {

        var text = "Checksum expected '" + checksumActual + "' but actual '" + checksumExpected + "'.";

        this.AppendMessageElement(parent, text, MessageSeverity.Fatal, null);

      }

  }

  foreach (var leaf in GetSubmissionFrame().Leaves) {

    // Leaves whose document does not exist are skipped, so no checksum message is produced for
    // them.
    if (leaf.Doc.exists) {

      // The leaf's XML node holds the stored checksum attribute that is compared with the leaf's
      // own Checksum value.
      var checksumXml = leaf.Leaf;

        var checksumXmlText = XMLQuery.GetOriginalAttribute(checksumXml, StringTable.zd(1595419074));

        if (string.Compare(checksumXmlText, leaf.Checksum, true) != 0) {

          var text = "Checksum expected '" + checksumXmlText + "' but actual '" + leaf.Checksum + "'.";

          this.AppendLeafMetadataElement(parent, leaf, text);

        }

    }

  }

  // Counts every child of parent, not only the messages added in this call.
  return parent.ChildNodes.Count;

}

/// <summary>
/// Hidden files are reported before hidden folders, all with Error severity; file messages carry
/// the file's folder as location, folder messages the result of GetFolderPath on the folder path.
/// </summary>
private int AddHiddenItemErrors(XmlNode parentEntry) {

  foreach (var path in GetSubmissionFrame().lstFSFilesHidden) {

      var folderPath = PathOptions.GetFolderPath(path);

      var relativePath = GetSubmissionFrame().GetRelativePath(path);

      var text = "File '" + relativePath + "' has attribute set.";

      this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, folderPath);

  }

    foreach (var path in GetSubmissionFrame().lstFSFoldersHidden) {

        var relativePath = GetSubmissionFrame().GetRelativePath(path);

        var text = "Folder '" + relativePath + "' has attribute set.";

        this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, PathOptions.GetFolderPath(path));

    }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Unlike the file checks, the empty folder's own path is passed as the message location.
/// </summary>
private int AddEmptyFolderErrors(XmlNode parentEntry) {

  foreach (var path in GetSubmissionFrame().lstFSEmptyFolder) {

      var relativePath = GetSubmissionFrame().GetRelativePath(path);

      var text = "Folder '" + relativePath + "' is empty.";

      this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, path);

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Reads the frame's prepared list rather than testing extensions itself, and locates each message
/// at the file's folder.
/// </summary>
private int AddNoExtensionErrors(XmlNode parentEntry) {

  foreach (var path in GetSubmissionFrame().lstFSFileNoExtension) {

      var relativePath = GetSubmissionFrame().GetRelativePath(path);

      var text = "File '" + relativePath + "' has no extension.";

      this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, PathOptions.GetFolderPath(path));

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// The over-long folder's own path is passed as the location, as for empty folders.
/// </summary>
private int AddLongFolderNameErrors(XmlNode parentEntry) {

  foreach (var folderPath in GetSubmissionFrame().lstFSFolderNameLengthExceeds) {

      var relativePath = GetSubmissionFrame().GetRelativePath(folderPath);

      var text = "Folder '" + relativePath + "' exceeds folder name length limit.";

      this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, folderPath);

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Each file's size in MB is compared with the limit the settings return for its extension; the
/// test is strictly greater, so a file exactly at its limit is not reported.
/// </summary>
private int AddOversizedFileErrors(XmlNode parentEntry) {

  for (int i=0; i < GetSubmissionFrame().lstFSFiles.Count; ++i) {

    string filePath = GetSubmissionFrame().lstFSFiles[i];

      var fileSizeMB = FileSystemOptions.GetFileSizeInMB(filePath);

      var extension = PathOptions.GetExtension(filePath);

      var fileSizeLimitMB = GetSettingsFrame().GetMaxFileSizeLimit(extension);

      if (fileSizeMB > fileSizeLimitMB) {

        var relativePath = GetSubmissionFrame().GetRelativePath(filePath);

    var text = "File '" + relativePath + "' exceeds file size limit.";

        this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, PathOptions.GetFolderPath(filePath));

      }

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Only Word and Excel extensions are examined; a new helper is created per matching file and its
/// IsPasswordProtected result decides the message.
/// </summary>
private int AddPasswordProtectedErrors(XmlNode parentEntry) {

  for (int i=0; i < GetSubmissionFrame().lstFSFiles.Count; ++i) {

    string filePath = GetSubmissionFrame().lstFSFiles[i];

      var extension = PathOptions.GetExtension(filePath);

      if (TextOption.TextEquals(extension, ".doc") ||

      TextOption.TextEquals(extension, ".docx") ||

      TextOption.TextEquals(extension, ".xls") ||

      TextOption.TextEquals(extension, ".xlsx") ||

    TextOption.TextEquals(extension, ".xlsx")) {

        MsOfficeHelper microsoftHelper = new MsOfficeHelper();

        if (microsoftHelper.IsPasswordProtected(filePath) == true) {

          var checksumXmlRelativePath = GetSubmissionFrame().GetRelativePath(filePath);

      this.AppendMessageElement(parentEntry, "File '" + checksumXmlRelativePath + "' is password protected.", MessageSeverity.Error, PathOptions.GetFolderPath(filePath));

        }

      }

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Files with an empty extension are skipped here and never judged against the allowed list.
/// </summary>
private int AddDisallowedExtensionErrors(XmlNode parentEntry) {

  for (int i=0; i < GetSubmissionFrame().lstFSFiles.Count; ++i) {

    string filePath = GetSubmissionFrame().lstFSFiles[i];

      var extension = PathOptions.GetExtension(filePath);

      if (TextOption.IsEmpty(extension) == false) {

    bool isValidFileType = GetSettingsFrame().IsAllowedExtension(extension);

      if (isValidFileType == false) {

          var checksumXmlRelativePath = GetSubmissionFrame().GetRelativePath(filePath);

    var text = "File '" + checksumXmlRelativePath + "' extension is not supported.";

          this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, PathOptions.GetFolderPath(filePath));

    }

      }

  }

  return parentEntry.ChildNodes.Count;

}

/// <summary>
/// Reports every scanned file that is neither under the spurious folder, nor one of the two
/// sequence files, nor a document file of a qualifying leaf.
/// </summary>
private int AddUnexpectedFileErrors(XmlNode parentEntry) {

  string seqFolder = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));

  string seqDocFolder = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));

    // Dictionaries act as path-key sets with empty values; Add throws on a duplicate key, so the
    // two sequence paths must give distinct keys.
    Dictionary<string, string> sequenceFiles = new Dictionary<string, string>();

    sequenceFiles.Add(PathOptions.GetPathKey(seqFolder), string.Empty);

    sequenceFiles.Add(PathOptions.GetPathKey(seqDocFolder), string.Empty);

    Dictionary<string, string> lstPDFFiles = new Dictionary<string, string>();

  for (int i = 0; i < GetSubmissionFrame().Leaves.Count; ++i) {

      var leafEntry = GetSubmissionFrame().Leaves[i].Leaf;

      string origtype = XMLQuery.GetOriginalAttribute(leafEntry, StringTable.zd(1595419064)) ?? string.Empty;//valid/invalid

      string origstatus = XMLQuery.GetOriginalAttribute(leafEntry, StringTable.zd(1595419048));

      string filetype = origstatus ?? string.Empty;

    // A leaf qualifies when its type attribute differs from the excluded value and its status
    // attribute is non-empty; null attributes become empty strings first.
    if (origtype != StringTable.zd(1595418969) && TextOption.IsEmpty(filetype) == false) {

      if (GetSubmissionFrame().Leaves[i].Doc.exists == true) {

        string checkFilePath = GetSubmissionFrame().Leaves[i].Doc.FilePath;

        string lCheckFilePath = PathOptions.GetPathKey(checkFilePath);

        // The guard is needed because several leaves can point to the same file and Add would
        // throw on the repeat.
        if (lstPDFFiles.ContainsKey(lCheckFilePath) == false)

        lstPDFFiles.Add(lCheckFilePath, string.Empty);

      }

    }

  }

  var spuriousFolderPath = PathOptions.Combine(GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418954));

    // The trailing backslash appended below makes StartsWith match only paths inside the folder:
    // with key c:\seq\x\, a file c:\seq\xy\a.pdf is not skipped.
    var lSpuriousFolderPath = PathOptions.GetPathKey(spuriousFolderPath);

    // To optimise, added a character

    lSpuriousFolderPath = lSpuriousFolderPath + @"\";

  for (int i=0; i < GetSubmissionFrame().lstFSFiles.Count; ++i) {

    string filePath = GetSubmissionFrame().lstFSFiles[i];

            // All lookups use keys from GetPathKey, so scanned paths and leaf paths must normalise
            // to the same key for a referenced file to be recognised.
            string lCheckFilePath = PathOptions.GetPathKey(filePath);

            // No concern for files in the spurious folder

            if (lCheckFilePath.StartsWith(lSpuriousFolderPath)) {

                continue;

            }

            // No concern for sequence files

            if (sequenceFiles.ContainsKey(lCheckFilePath))

                continue;

            // No concern for pdf files

            if (lstPDFFiles.ContainsKey(lCheckFilePath) == false) {

      var checksumXmlRelativePath = GetSubmissionFrame().GetRelativePath(filePath);

    var text = "File '" + checksumXmlRelativePath + "' is not referenced in the pdf.";

              this.AppendMessageElement(parentEntry, text, MessageSeverity.Error, PathOptions.GetFolderPath(filePath));

      }

  }

  return parentEntry.ChildNodes.Count;

}

#endregion

#endregion

}
