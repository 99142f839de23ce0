/*
 * Runs configured validation checks over a parsed submission and attaches each finding to the
 * check node that asked for it. GetNodeIndex reads a function attribute from one check node and
 * hands that node to the matching check method, returning its result. ProcessNodes and
 * ValidateStructure index a list of check nodes by key and look up each check they know. They run
 * only the checks that were found, walking every leaf or every NEList entry of the submission
 * frame. The four fields are captured from the SequenceRunner in the constructor and are only read
 * after that.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;

using Prototype.Business.Val;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator : IXmlNodeHandler
{
  /// <summary>
  /// Source of the sequence info and submission frame used by the href-length and modified-file
  /// lookups; the other three fields are also taken from it at construction.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private SequenceRunner      submissionContext;
  /// <summary>
  /// Holds the Leaves walked by ProcessNodes and the NEList walked by ValidateStructure.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ValSubmissionFrame  submissionFrame;
  /// <summary>
  /// Set from GetSubmissionObserver, but ProcessNodes reaches the observer through
  /// GetSubmissionContext instead of through this field.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EctdDocumentLocator linkResolver;
  /// <summary>
  /// Supplies the upper limits MaxLengthHref, MaxFileNameLength and MaxTextDataLength; a value
  /// equal to a limit passes, and only a longer one is reported.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ValSettingsFrame    settingsFrame;

  /// <summary>
  /// submissionAnalysis must be non-null because three of its methods are called here. The frames
  /// are fetched once, so the validator keeps the objects the runner returned at this point.
  /// </summary>
  public SubmissionValidator(SequenceRunner submissionAnalysis)
  {
    this.SetSubmissionContext(submissionAnalysis);

    this.SetSubmissionFrame(submissionAnalysis.GetSubmissionFrame());
    this.SetLinkResolver   (submissionAnalysis.GetSubmissionObserver());
    this.SetSettingsFrame  (submissionAnalysis.GetSettingsFrame());
  }

  private SequenceRunner GetSubmissionContext()
  {
    return this.submissionContext;
  }

  private void SetSubmissionContext(SequenceRunner value)
  {
    this.submissionContext = value;
  }

  private ValSubmissionFrame GetSubmissionFrame()
  {
    return this.submissionFrame;
  }

  private void SetSubmissionFrame(ValSubmissionFrame value)
  {
    this.submissionFrame = value;
  }

  private EctdDocumentLocator GetLinkResolver()
  {
    return this.linkResolver;
  }

  private void SetLinkResolver(EctdDocumentLocator value)
  {
    this.linkResolver = value;
  }

  private ValSettingsFrame GetSettingsFrame()
  {
    return this.settingsFrame;
  }

  private void SetSettingsFrame(ValSettingsFrame value)
  {
    this.settingsFrame = value;
  }

  /// <summary>
  /// Dispatches one check node by its function attribute. The names are compared in order with
  /// TextOption.TextEquals and the first match wins. A missing or unknown function leaves the
  /// result at -1.
  /// </summary>
  public int GetNodeIndex(XmlNode leaf)
  {
    // -1 is returned when no branch below matches.
    int r = -1;
    string function = XMLQuery.GetAttribute(leaf, StringTable.zd(1595425052));
    string oid      = XMLQuery.GetAttribute(leaf, StringTable.zd(1595446822));

    if (TextOption.TextEquals(function, StringTable.zd(1595446829)))
    {
      r = ReportChecksumErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447233)))
    {
      r = AddHiddenItemErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595442586)))
    {
      r = CheckSectionAttributes(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447285)))
    {
      r = CheckSequenceChecksum(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447273)))
    {
      r = AddEmptyFolderErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447197)))
    {
      r = AddNoExtensionErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447217)))
    {
      r = AddLongFolderNameErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447205)))
    {
      r = AddOversizedFileErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447129)))
    {
      r = AddPasswordProtectedErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447117)))
    {
      r = AddDisallowedExtensionErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447137)))
    {
      r = AddUnexpectedFileErrors(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447061)))
    {
      r = CheckSectionsWithoutLeaf(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447049)))
    {
      r = CheckIchSpecialSectionsThird(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595447101)))
    {
      r = CheckIchSpecialSectionsFirst(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445457)))
    {
      r = CheckIchSpecialSectionsSecond(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445445)))
    {
      r = CheckIchSectionAttributes(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595442574)))
    {
      r = CheckEmptyIchAttributes(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445485)))
    {
      r = CheckRegionNodes(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445429)))
    {
      r = CheckIchDocumentCount(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445417)))
    {
      r = CheckIchDocumentRegion(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445341)))
    {
      r = CheckIchVersionSuffix(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445361)))
    {
      r = CheckDocumentNotEmpty(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445349)))
    {
      r = CheckOriginalAttributeValue(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445273)))
    {
      r = CheckRegionPathPrefix(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445261)))
    {
      r = CheckAlternateRegionPathPrefix(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445281)))
    {
      r = CheckLeafOperation(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445717)))
    {
      r = CheckHrefContainsRegion(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595476899)))
    {
      r = CheckSequenceFileExists(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445705)))
    {
      r = CheckChecksumsForRegVersion(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445757)))
    {
      r = CheckChecksumsForStfVersion(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445649)))
    {
      r = CheckUnlistedFiles(leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595445934)))
    {
      // This function validates two XML files in turn, the regional backbone and then the index
      // XML, and both report against the same check node; r holds the index-file call's result
      // when the method returns.
      string backbonePath = GetSubmissionContext().GetSubmissionFrame().Submission.RegionalBackbonePath;
      r = ValidateAndReportErrors(backbonePath, leaf);

      string indexPath = GetSubmissionContext().GetSubmissionFrame().indexXMLPath;
      r = ValidateAndReportErrors(indexPath, leaf);
    }
    else if (TextOption.TextEquals(function, StringTable.zd(1595476823)))
    {
      r = CheckBothRegionPathPrefixes(leaf);
    }
    return r;
  }

  /// <summary>
  /// Applies the leaf-level checks to every leaf in the submission frame. A first pass finds
  /// modified-file values shared by several leaves. A second pass runs each configured check on
  /// each leaf, so one leaf can gather several findings from different checks.
  /// </summary>
  public void ProcessNodes(List<XmlNode> nodes)
  {
    // Check nodes are keyed so that each known check can be fetched directly instead of scanning
    // the list once per check.
    Dictionary<string, XmlNode> dictNode = BuildNodeLookup(nodes);

    // Each check is resolved once before the loops; a null result switches that check off, because
    // every block below tests its node for null first.
    XmlNode OPERATION_INVALID         = FindNodeByKey(dictNode, StringTable.zd(1595442594));
    XmlNode CHECKSUM_TYPE_INVALID     = FindNodeByKey(dictNode, StringTable.zd(1595442518));
    XmlNode DELETE_WITH_HREF          = FindNodeByKey(dictNode, StringTable.zd(1595442506));
    XmlNode HREF_MISSING              = FindNodeByKey(dictNode, StringTable.zd(1595442558));
    XmlNode NEW_WITH_MODIFIED_FILE    = FindNodeByKey(dictNode, StringTable.zd(1595442490));
    XmlNode MODIFIED_FILE_MISSING     = FindNodeByKey(dictNode, StringTable.zd(1595442478));
    XmlNode HREF_LENGTH               = FindNodeByKey(dictNode, StringTable.zd(1595442450));
    XmlNode FOLDER_NAME_INVALID       = FindNodeByKey(dictNode, StringTable.zd(1595442438));
    XmlNode MODIFIED_FILE_NOT_FOUND   = FindNodeByKey(dictNode, StringTable.zd(1595442882));
    XmlNode CONTENT_SPECIAL_CHARS     = FindNodeByKey(dictNode, StringTable.zd(1595442922));
    XmlNode CONTENT_EMPTY             = FindNodeByKey(dictNode, StringTable.zd(1595442846));
    XmlNode ATTRIBUTE_SPECIAL_CHARS   = FindNodeByKey(dictNode, StringTable.zd(1595442586));
    XmlNode FILE_NAME_INVALID         = FindNodeByKey(dictNode, StringTable.zd(1595442934));
    XmlNode FILE_NAME_LENGTH          = FindNodeByKey(dictNode, StringTable.zd(1595442866));
    XmlNode ATTRIBUTE_EMPTY           = FindNodeByKey(dictNode, StringTable.zd(1595442854));
    XmlNode DOCUMENT_MISSING          = FindNodeByKey(dictNode, StringTable.zd(1595442778));
    XmlNode LEAF_FILE                 = FindNodeByKey(dictNode, StringTable.zd(1595442766));
    XmlNode DELETE_WITH_ATTRIBUTE     = FindNodeByKey(dictNode, StringTable.zd(1595442750));
    XmlNode TEXT_LENGTH               = FindNodeByKey(dictNode, StringTable.zd(1595443154));
    XmlNode FIRST_CHAR_INVALID        = FindNodeByKey(dictNode, StringTable.zd(1595443142));
    XmlNode MODIFIED_FILE_LIFECYCLE   = FindNodeByKey(dictNode, StringTable.zd(1595443194));
    // titleFilterDictE2B ends up holding every normalised modified-file value seen on two or more
    // leaves. titleFilterDictFileComp only records values already seen in the first pass.
    Dictionary<string, string> titleFilterDictE2B      = new Dictionary<string, string>();
    Dictionary<string, string> titleFilterDictFileComp = new Dictionary<string, string>();
    // First pass. With modified-file values " X.pdf ", "x.pdf" and "y.pdf", both x.pdf entries
    // normalise to the same key. The first goes into FileComp and the second into E2B, while y.pdf
    // stays in FileComp only, so E2B = {x.pdf}.
    int iLeaf = 0;
    for(iLeaf = 0; iLeaf < GetSubmissionFrame().Leaves.Count; iLeaf++)
    {
      XmlNode leaf = GetSubmissionFrame().Leaves[iLeaf].Leaf;
      // A missing attribute becomes empty. Lower-casing and trimming make case or whitespace
      // variants count as the same file.
      string modifiedFile = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
      modifiedFile = modifiedFile.ToLower().Trim();
      // Leaves with no modified-file value take no part in the duplicate count.
      if(TextOption.IsEmpty(modifiedFile))
      {
        continue;
      }
      // The ContainsKey guards keep Add from throwing when a value occurs a third or later time;
      // E2B gets each duplicate only once.
      if(!titleFilterDictFileComp.ContainsKey(modifiedFile))
      {
        titleFilterDictFileComp.Add(modifiedFile, string.Empty);
      }
      else if(!titleFilterDictE2B.ContainsKey(modifiedFile))
      {
        titleFilterDictE2B.Add(modifiedFile, string.Empty);
      }
    }
    // The seen-set is only needed by the first pass and is emptied before the per-leaf checks.
    titleFilterDictFileComp.Clear();
    // Second pass. The checks below are independent blocks, each gated on its own check node, so
    // their order affects only the order in which findings are appended.
    for(iLeaf = 0; iLeaf < GetSubmissionFrame().Leaves.Count; iLeaf++)
    {
      XmlNode leaf          = GetSubmissionFrame().Leaves[iLeaf].Leaf;
      bool    bRegionalLeaf = GetSubmissionFrame().Leaves[iLeaf].IsRegionalLeaf();
      // Operation, checksum type and modified file are null-coalesced so that the string
      // comparisons below run on empty text instead of null.
      string  operation     = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419064)) ?? string.Empty;
      string  checksumType  = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418420)) ?? string.Empty;
      // rawHref keeps null apart from empty. The folder and file-name checks run whenever the
      // attribute exists, even if it is empty, while the other href checks test strHref for
      // emptiness.
      string  rawHref       = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419048));
      string  strHref       = rawHref ?? string.Empty;
      string  modifiedFile  = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595423956)) ?? string.Empty;
      // sText stays null when the leaf has no matching content child. CONTENT_EMPTY treats that as
      // empty, and the special-character and length checks skip it.
      string  sText         = null;
      XmlNode contentNode   = XMLQuery.GetSingleChild(leaf, StringTable.zd(1595419933));
      if(contentNode != null)
      {
        sText = contentNode.InnerText;
      }
      if(OPERATION_INVALID != null)
      {
        // Operation must equal one of four StringTable values, compared with == (exact ordinal
        // match). An empty or missing operation matches none and is reported with its value in the
        // message.
        if(!(operation == StringTable.zd(1595416781)) && !(operation == StringTable.zd(1595431748)) && !(operation == StringTable.zd(1595426484)) && !(operation == StringTable.zd(1595418969)))
        {
          string s = StringTable.zd(1595476811) + operation + StringTable.zd(1595443591);
          this.AppendLeafMetadataElement(OPERATION_INVALID, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
      if(CHECKSUM_TYPE_INVALID != null)
      {
        // The checksum type is compared with TextOption.TextEquals against a single accepted
        // value.
        if(!TextOption.TextEquals(checksumType, StringTable.zd(1595418408)))
        {
          string s = StringTable.zd(1595446167) + checksumType + StringTable.zd(1595443591);
          this.AppendLeafMetadataElement(CHECKSUM_TYPE_INVALID, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
      if(DELETE_WITH_HREF != null)
      {
        // Leaves whose operation is the fourth accepted value above must not carry an href.
        if(operation == StringTable.zd(1595418969))
        {
          if(!TextOption.IsEmpty(strHref))
          {
            string s = StringTable.zd(1595476833) + operation + StringTable.zd(1595476748);
            this.AppendLeafMetadataElement(DELETE_WITH_HREF, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(HREF_MISSING != null)
      {
        // The three other accepted operations each require a non-empty href.
        bool b = operation == StringTable.zd(1595416781) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484);
        if(b)
        {
          if(TextOption.IsEmpty(strHref))
          {
            string s = StringTable.zd(1595446206);
            this.AppendLeafMetadataElement(HREF_MISSING, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(NEW_WITH_MODIFIED_FILE != null)
      {
        // The first accepted operation must come without a modified-file value.
        if(operation == StringTable.zd(1595416781))
        {
          if(!TextOption.IsEmpty(modifiedFile))
          {
            string s = StringTable.zd(1595476789) + modifiedFile + StringTable.zd(1595443591);
            this.AppendLeafMetadataElement(NEW_WITH_MODIFIED_FILE, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(MODIFIED_FILE_MISSING != null)
      {
        // Every accepted operation except the first requires a modified-file value.
        bool b = operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484);
        if(b)
        {
          if(TextOption.IsEmpty(modifiedFile))
          {
            string s = StringTable.zd(1595446051);
            this.AppendLeafMetadataElement(MODIFIED_FILE_MISSING, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      // Both checks share the same parent lookup, so it runs if either is configured. When only
      // MODIFIED_FILE_NOT_FOUND is set and a parent is found, nothing is reported.
      if(MODIFIED_FILE_NOT_FOUND != null || MODIFIED_FILE_LIFECYCLE != null)
      {
        bool b = operation == StringTable.zd(1595418969) || operation == StringTable.zd(1595431748) || operation == StringTable.zd(1595426484);
        if(b)
        {
          if(!TextOption.IsEmpty(modifiedFile))
          {
            XmlNode parent = null;
            string indexOfParent = null;
            // FindRegionalNode returns a level and fills parent by ref. Level -1 and level 0 each
            // give their own not-found message. Any other level means a parent node was located,
            // and the lifecycle checks then run against it.
            int iParentLvl = GetSubmissionContext().GetSubmissionObserver().FindRegionalNode(GetSubmissionFrame().Leaves[iLeaf].IsRegionalLeaf(), modifiedFile, ref parent, ref indexOfParent);
            if(iParentLvl == -1)
            {
              string s = StringTable.zd(1595468940) + modifiedFile + StringTable.zd(1595443591);
              if(MODIFIED_FILE_NOT_FOUND != null)
              {
                this.AppendLeafMetadataElement(MODIFIED_FILE_NOT_FOUND, GetSubmissionFrame().Leaves[iLeaf], s);
              }
            }
            else if(iParentLvl == 0)
            {
              string s = StringTable.zd(1595468881) + modifiedFile + StringTable.zd(1595443591);
              if(MODIFIED_FILE_NOT_FOUND != null)
              {
                this.AppendLeafMetadataElement(MODIFIED_FILE_NOT_FOUND, GetSubmissionFrame().Leaves[iLeaf], s);
              }
            }
            else if(MODIFIED_FILE_LIFECYCLE != null)
            {
              // The parent's own operation attribute is read directly. If it equals the operation
              // tested by DELETE_WITH_HREF, the leaf is reported for pointing at such a leaf.
              string op = XMLQuery.GetAttribute(parent, StringTable.zd(1595419064));
              if(TextOption.TextEquals(op, StringTable.zd(1595418969)))
              {
                string s = StringTable.zd(1595468915) + modifiedFile + StringTable.zd(1595443591);
                this.AppendLeafMetadataElement(MODIFIED_FILE_LIFECYCLE, GetSubmissionFrame().Leaves[iLeaf], s);
              }
              // Normalised the same way as in the first pass, so a leaf with " X.pdf " finds the
              // x.pdf key and is reported as one of several leaves sharing that target.
              string ss = modifiedFile.ToLower().Trim();
              if(titleFilterDictE2B.ContainsKey(ss))
              {
                string s = StringTable.zd(1595469003) + modifiedFile + StringTable.zd(1595443591);
                this.AppendLeafMetadataElement(MODIFIED_FILE_LIFECYCLE, GetSubmissionFrame().Leaves[iLeaf], s);
              }
              string sequence;
              // The sequence value filled by HasEntryInSequence is put into the message even when
              // no entry is found.
              bool found = GetSubmissionContext().GetSubmissionObserver().HasEntryInSequence(GetSubmissionFrame().Leaves[iLeaf].IsRegionalLeaf(), ss, out sequence);
              if(!found)
              {
                string s = StringTable.zd(1595469171) + sequence + StringTable.zd(1595469070) + modifiedFile + StringTable.zd(1595443591);
                this.AppendLeafMetadataElement(MODIFIED_FILE_LIFECYCLE, GetSubmissionFrame().Leaves[iLeaf], s);
              }
            }
          }
        }
      }
      // Length is measured on the href as it would sit under the sequence folder rather than on
      // the bare attribute.
      if(HREF_LENGTH != null)
      {
        if(!TextOption.IsEmpty(strHref))
        {
          // Backslashes become slashes and leading slashes are dropped, so "\m1\doc.pdf" becomes
          // "m1/doc.pdf" before the prefix is added.
          string strE2B = strHref;
          strE2B = strE2B.Replace('\\', '/');
          strE2B = strE2B.TrimStart(new char[]{'/'});
          string strHrefExt = PathOptions.GetLowestPathEntry(GetSubmissionContext().sequenceInfo.applicationFolder);
          string strSqcNum  = GetSubmissionContext().sequenceInfo.sequenceNum;
          // For one specific region code the prefix is the last entry of the application folder
          // joined to the sequence number; otherwise the sequence number alone is used.
          string strRef     = GetSubmissionContext().GetSubmissionFrame().Submission.RegionCode == StringTable.zd(1595444769) ? strHrefExt + StringTable.zd(1595420113) + strSqcNum : strSqcNum;
          // Regional leaves also get the lower-cased region inserted between the prefix and the
          // href, which lengthens the measured path.
          if(bRegionalLeaf)
          {
            strE2B = strRef + StringTable.zd(1595443625) + GetSubmissionContext().sequenceInfo.appRecord.Region.ToLower() + StringTable.zd(1595420113) + strE2B;
          }
          else
          {
            strE2B = strRef + StringTable.zd(1595420113) + strE2B;
          }
          if(strE2B.Length > GetSettingsFrame().MaxLengthHref)
          {
            string s = StringTable.zd(1595475163) + strE2B.Length.ToString() + StringTable.zd(1595443591);
            s = s + StringTable.zd(1595475185) + GetSettingsFrame().MaxLengthHref.ToString() + StringTable.zd(1595443591);
            this.AppendLeafMetadataElement(HREF_LENGTH, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(FOLDER_NAME_INVALID != null)
      {
        if(rawHref != null)
        {
          // The folder part is everything before the last separator, or the whole href when there
          // is none, and it must match the pattern. The Regex is built anew for each leaf.
          Regex re = new Regex(StringTable.zd(1595475181));
          string sFolder = strHref.LastIndexOf(StringTable.zd(1595420113)) == -1 ? strHref : strHref.Substring(0, strHref.LastIndexOf(StringTable.zd(1595420113)));
          if(!re.IsMatch(sFolder))
          {
            string s = StringTable.zd(1595475076);
            this.AppendLeafMetadataElement(FOLDER_NAME_INVALID, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(FILE_NAME_INVALID != null)
      {
        if(rawHref != null)
        {
          // The file name is the text after the last separator, or the whole href when no
          // separator exists. Backslashes are not converted here before splitting.
          string sFileName = strHref;
          if(strHref.Contains(StringTable.zd(1595420113)))
          {
            try
            {
              sFileName = strHref.Substring(strHref.LastIndexOf(StringTable.zd(1595420113)) + 1);
            }
            catch
            {
            }
          }
          Regex re = new Regex(StringTable.zd(1595475033));
          if(!re.IsMatch(sFileName))
          {
            string s = StringTable.zd(1595475059);
            this.AppendLeafMetadataElement(FILE_NAME_INVALID, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      if(FILE_NAME_LENGTH != null)
      {
        if(rawHref != null)
        {
          // Here backslashes are turned into slashes before the split, and only the resulting
          // file-name part is compared with MaxFileNameLength.
          string sFileName = strHref.Replace('\\', '/');
          if(sFileName.Contains(StringTable.zd(1595420113)))
          {
            try
            {
              sFileName = sFileName.Substring(sFileName.LastIndexOf(StringTable.zd(1595420113)) + 1);
            }
            catch
            {
            }
          }
          if(sFileName.Length > GetSettingsFrame().MaxFileNameLength)
          {
            string s = StringTable.zd(1595469782) + sFileName.Length.ToString() + StringTable.zd(1595469814) + GetSettingsFrame().MaxFileNameLength.ToString();
            this.AppendLeafMetadataElement(FILE_NAME_LENGTH, GetSubmissionFrame().Leaves[iLeaf], s);
          }
        }
      }
      // Both a missing content child and empty content text are reported.
      if(CONTENT_EMPTY != null)
      {
        if(TextOption.IsEmpty(sText))
        {
          string s = StringTable.zd(1595469800);
          this.AppendLeafMetadataElement(CONTENT_EMPTY, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
      if(CONTENT_SPECIAL_CHARS != null)
      {
        // Content is flagged when it starts or ends with the same StringTable string that the
        // attribute and title checks use.
        bool b = sText != null && (sText.StartsWith(StringTable.zd(1595469701)) || sText.EndsWith(StringTable.zd(1595469701)));
        if(b)
        {
          string s = StringTable.zd(1595469709) + sText + StringTable.zd(1595474945);
          this.AppendLeafMetadataElement(CONTENT_SPECIAL_CHARS, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
      if(ATTRIBUTE_SPECIAL_CHARS != null)
      {
        bool isSpecial = false;
        string strSpecialAttr = string.Empty;
        // Every attribute of the leaf is tested, and all offending names go into one finding
        // rather than one finding per attribute.
        for(int i = 0; i < leaf.Attributes.Count; i++)
        {
          string key = leaf.Attributes[i].Name;
          string val = leaf.Attributes[i].Value;
          bool i3 = val.StartsWith(StringTable.zd(1595469701)) || val.EndsWith(StringTable.zd(1595469701));
          if(i3)
          {
            // Each name is added after a joiner string, so the list begins with a joiner;
            // TrimStart then removes any leading commas.
            strSpecialAttr = strSpecialAttr + StringTable.zd(1595420121) + key;
            isSpecial = true;
          }
        }
        if(isSpecial)
        {
          strSpecialAttr = strSpecialAttr.TrimStart(new char[]{','});
          string s = StringTable.zd(1595474959) + strSpecialAttr + StringTable.zd(1595474986);
          this.AppendLeafMetadataElement(ATTRIBUTE_SPECIAL_CHARS, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
      if(ATTRIBUTE_EMPTY != null)
      {
        // This attribute must have a value; both an absent attribute and an empty one are
        // reported.
        string s = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
        if(TextOption.IsEmpty(s))
        {
          string ss = StringTable.zd(1595469667);
          this.AppendLeafMetadataElement(ATTRIBUTE_EMPTY, GetSubmissionFrame().Leaves[iLeaf], ss);
        }
      }
      if(DOCUMENT_MISSING != null)
      {
        // Existence is checked only for leaves whose operation differs from the fourth accepted
        // value and that carry an href; Doc.exists supplies the result.
        if(operation != StringTable.zd(1595418969))
        {
          if(!TextOption.IsEmpty(strHref))
          {
            bool b = !GetSubmissionFrame().Leaves[iLeaf].Doc.exists;
            if(b)
            {
              string s = StringTable.zd(1595475407);
              this.AppendLeafMetadataElement(DOCUMENT_MISSING, GetSubmissionFrame().Leaves[iLeaf], s);
            }
          }
        }
      }
      if(LEAF_FILE != null)
      {
        if(operation != StringTable.zd(1595418969))
        {
          if(!TextOption.IsEmpty(strHref))
          {
            // The file-level check runs under the same conditions as DOCUMENT_MISSING, and the
            // node and leaf are passed through for it to report on.
            this.ValidateLeafFile(LEAF_FILE, GetSubmissionFrame().Leaves[iLeaf]);
          }
        }
      }
      if(DELETE_WITH_ATTRIBUTE != null)
      {
        // The opposite of ATTRIBUTE_EMPTY: for this operation the same attribute must be absent or
        // empty.
        if(TextOption.TextEquals(operation, StringTable.zd(1595418969)))
        {
          string s = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));
          bool hasValue = (s != null && s.Length > 0);
          if(hasValue)
          {
            string ss = StringTable.zd(1595475431);
            this.AppendLeafMetadataElement(DELETE_WITH_ATTRIBUTE, GetSubmissionFrame().Leaves[iLeaf], ss);
          }
        }
      }
      if(TEXT_LENGTH != null)
      {
        // Content text and this attribute are measured separately against the same limit, so one
        // leaf can get two TEXT_LENGTH findings.
        string ss = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595416790));
        bool isLongText = sText != null && sText.Length > GetSettingsFrame().MaxTextDataLength;
        if(isLongText)
        {
          string s2 = StringTable.zd(1595468027) + sText.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString() + StringTable.zd(1595475364);
          this.AppendLeafMetadataElement(TEXT_LENGTH, GetSubmissionFrame().Leaves[iLeaf], s2);
        }
        isLongText = ss != null && ss.Length > GetSettingsFrame().MaxTextDataLength;
        if(isLongText)
        {
          string s2 = StringTable.zd(1595467916) + ss.Length.ToString() + StringTable.zd(1595467922) + GetSettingsFrame().MaxTextDataLength.ToString() + StringTable.zd(1595414535);
          this.AppendLeafMetadataElement(TEXT_LENGTH, GetSubmissionFrame().Leaves[iLeaf], s2);
        }
      }
      if(FIRST_CHAR_INVALID != null)
      {
        // The value must begin with a letter or with a given StringTable string; a missing or
        // empty attribute is reported as invalid.
        string whatValue = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595418605));
        bool isValidStart = false;
        bool hasValue = whatValue != null && whatValue.Length > 0;
        if(hasValue)
        {
          char firstChar = whatValue.ToCharArray()[0];
          if(char.IsLetter(firstChar) || whatValue.StartsWith(StringTable.zd(1595467946)))
          {
            isValidStart = true;
          }
        }
        if(!isValidStart)
        {
          string s = StringTable.zd(1595467858);
          this.AppendLeafMetadataElement(FIRST_CHAR_INVALID, GetSubmissionFrame().Leaves[iLeaf], s);
        }
      }
    }
  }

  /// <summary>
  /// Checks each NEList entry of the submission frame. Each message names the entry's module and
  /// the element name of its section's parent, so every section must have a parent node.
  /// </summary>
  public void ValidateStructure(List<XmlNode> nonE2Attrs)
  {
    Dictionary<string, XmlNode> dictNode = BuildNodeLookup(nonE2Attrs);

    XmlNode HEADER_NONE_E2B    = FindNodeByKey(dictNode, StringTable.zd(1595441558));
    XmlNode HEADER_LEAF_ID     = FindNodeByKey(dictNode, StringTable.zd(1595441634));
    XmlNode HEADER_DUPLICATED  = FindNodeByKey(dictNode, StringTable.zd(1595441546));
    // Used only to read each section's original leaf title.
    eCTDQuery eCTDQuery = new eCTDQuery();
    for(int iNE = 0; iNE < GetSubmissionFrame().NEList.Count; iNE++)
    {
      XmlNode sec      = GetSubmissionFrame().NEList[iNE].Secion;
      string  module   = GetSubmissionFrame().NEList[iNE].Module;
      string  title    = eCTDQuery.GetOriginalLeafTitle(sec);
      if(HEADER_LEAF_ID != null)
      {
        // When HEADER_LEAF_ID is configured, every entry is reported as an error, with no further
        // condition.
        string s = StringTable.zd(1595475373) + module + StringTable.zd(1595464379) + sec.ParentNode.Name;
        this.AppendMessageElement(HEADER_LEAF_ID, s, MessageSeverity.Error, null);
      }
      if(HEADER_NONE_E2B != null)
      {
        // A null or empty title is reported.
        if(TextOption.IsEmpty(title))
        {
          string s = StringTable.zd(1595475307) + module + StringTable.zd(1595464379) + sec.ParentNode.Name;
          this.AppendMessageElement(HEADER_NONE_E2B, s, MessageSeverity.Error, null);
        }
      }
      if(HEADER_DUPLICATED != null)
      {
        // Uses the same start-or-end test as the leaf content check; a null title is skipped here
        // because the empty-title check above already covers it.
        bool ski = (title != null && (title.StartsWith(StringTable.zd(1595469701)) || title.EndsWith(StringTable.zd(1595469701))));
        if(ski)
        {
          string s = StringTable.zd(1595475259) + module + StringTable.zd(1595464379) + sec.ParentNode.Name;
          this.AppendMessageElement(HEADER_DUPLICATED, s, MessageSeverity.Error, null);
        }
      }
    }
  }
}
