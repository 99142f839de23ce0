/*
 * Routes one XML node to a single validation routine, chosen by the text of one of the node's
 * attributes, and returns that routine's integer result. The constructor takes a SequenceRunner
 * and caches it along with three objects fetched from it: the submission frame, whatever
 * GetSubmissionObserver returns, and the settings frame. These are held for the class's other
 * members through private getters. GetNodeIndex reads the attribute and tests it against a fixed
 * sequence of keys from StringTable. It hands the node to the first handler that matches, and
 * several keys share a handler, differing only in the arguments passed. Some recognized keys
 * return 0 without calling anything, and a value that matches no key yields -1.
 */
using System.Diagnostics;
using System.Xml;
using Prototype.Business.Val;


internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
  // Fields
  
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private SequenceRunner frameSource;
  /// <summary>
  /// Like frameSource above, each cached field is marked DebuggerBrowsable Never, which hides it
  /// from the debugger's variable windows. The values can still be reached through the private
  /// getters below.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ValSubmissionFrame submissionFrame;
  /// <summary>
  /// Holds the object the runner returns from GetSubmissionObserver, typed as EctdDocumentLocator.
  /// The field and its accessors call it the data frame.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EctdDocumentLocator dataFrame;
  /// <summary>
  /// Settings frame taken from the runner when the instance is constructed.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ValSettingsFrame settingsFrame;
  // Methods
  public SubmissionValidator3(SequenceRunner runner)
  {
    // The runner is stored first and then asked for each of the three frames, so all four fields
    // are set before the constructor returns. A null runner throws NullReferenceException on the
    // first GetSubmissionFrame call, after frameSource has already been set to null.
    this.SetFrameSource(runner);
    // Each frame is fetched once and its reference cached. If the runner later hands out different
    // objects, this instance keeps the ones it got here unless a setter is called again.
    this.SetSubmissionFrame(runner.GetSubmissionFrame());
    // The observer object goes into the dataFrame field, so GetDataFrame hands back this same
    // reference.
    this.SetDataFrame(runner.GetSubmissionObserver());
    this.SetSettingsFrame(runner.GetSettingsFrame());
  }
  
  /// <summary>
  /// These getters and setters are private, so only this class reads or replaces the fields.
  /// Because the class is partial, that includes its other parts.
  /// </summary>
  private SequenceRunner GetFrameSource()
  {
    return frameSource;
  }
  
  private void SetFrameSource(SequenceRunner value)
  {
    frameSource = value;
  }

  private ValSubmissionFrame GetSubmissionFrame()
  {
    return submissionFrame;
  }
  
  private void SetSubmissionFrame(ValSubmissionFrame value)
  {
    submissionFrame = value;
  }
  
  private EctdDocumentLocator GetDataFrame()
  {
    return dataFrame;
  }
  
  private void SetDataFrame(EctdDocumentLocator value)
  {
    dataFrame = value;
  }
  
  private ValSettingsFrame GetSettingsFrame()
  {
    return settingsFrame;
  }
  
  private void SetSettingsFrame(ValSettingsFrame value)
  {
    settingsFrame = value;
  }
  
  
  /// <summary>
  /// Returns the result of the check selected by the node's attribute. That is the handler's own
  /// integer when a key matches, 0 for keys that are accepted but skipped, and -1 when no key
  /// matches.
  /// </summary>
  public int GetNodeIndex(XmlNode node)
  {
    // Fallback result, returned only by the final lines after every comparison has failed.
    int by = -1;
    // The attribute value is the dispatch key. Its attribute name comes from StringTable, and
    // every branch below compares only this one string with TextEquals.
    string checkType = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, StringTable.zd(1595425052));
    string nodeId = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, StringTable.zd(1595446822));
    // Comparisons run strictly top to bottom, and the first match returns at once. If two branches
    // test the same key, only the earlier one ever runs, so moving a branch can change which
    // handler a key reaches.
    bool isChecksums = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595446829));
    if(isChecksums)
    {
      // The handler's integer goes straight back to the caller. For example, if VerifyChecksums
      // returns 3, GetNodeIndex returns 3, with nothing added or counted here.
      return this.VerifyChecksums(node);
    }
    
    bool isHiddenItems = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447233));
    if(isHiddenItems)
    {
      return this.AddHiddenFilesErrorToTemplate(node);
    }
    
    bool isPlaceholderAttributes = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595442586));
    if(isPlaceholderAttributes)
    {
      return this.CheckSectionPlaceholderAttributes(node);
    }
    
    bool isChecksumFile = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447285));
    if(isChecksumFile)
    {
      // CheckChecksumFile is also reached from a second key further down, so any change to it
      // affects both keys.
      return this.CheckChecksumFile(node);
    }
    
    bool isEmptyFolders = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447273));
    if(isEmptyFolders)
    {
      return this.AddEmptyFolderErrorToTemplate(node);
    }
    
    bool isNoExtension = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447197));
    if(isNoExtension)
    {
      return this.AddFileNoExtensionsErrorToTemplate(node);
    }
    
    bool isLongFolderNames = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447217));
    if(isLongFolderNames)
    {
      return this.AddFolderNameLengthExceedsErrorToTemplate(node);
    }
    
    bool isOversizedFiles = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447205));
    if(isOversizedFiles)
    {
      return this.AddFilesExceedsCustomSizeToTemplate(node);
    }
    
    bool isPasswordProtected = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447129));
    if(isPasswordProtected)
    {
      return this.AddEncryptedWordDocumentsToTemplate(node);
    }
    
    bool isDisallowedExtensions = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447117));
    if(isDisallowedExtensions)
    {
      return this.AddNonAllowedFilesInSequenceToTemplate(node);
    }
    
    bool isFileExtensions = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595464230));
    if(isFileExtensions)
    {
      // Two keys share IsLegacyCheck and differ only in its bool argument: this one passes false
      // and the next passes true.
      return this.IsLegacyCheck(node, false);
    }
    
    bool isFileExtensionsStrict = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595464666));
    if(isFileExtensionsStrict)
    {
      return this.IsLegacyCheck(node, true);
    }
    
    bool isUnreferencedFiles = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447137));
    if(isUnreferencedFiles)
    {
      return this.CheckUnreferencedFiles(node);
    }
    
    bool isEmptySections = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447061));
    if(isEmptySections)
    {
      return this.CheckEmptySections(node);
    }
    
    bool isIchConditional = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447049));
    if(isIchConditional)
    {
      return this.CheckIchConditionalAttributes(node);
    }
    
    bool isIchRequired = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595447101));
    if(isIchRequired)
    {
      return this.CheckIchRequiredAttributes(node);
    }
    
    bool isIchOptional = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445457));
    if(isIchOptional)
    {
      return this.CheckIchOptionalAttributes(node);
    }
    
    bool isIchSection = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445445));
    if(isIchSection)
    {
      return this.CheckIchSectionAttributes(node);
    }
    
    bool isIchMissing = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595442574));
    if(isIchMissing)
    {
      return this.CheckIchMissingAttributes(node);
    }
    
    bool isRegionEntries = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445485));
    if(isRegionEntries)
    {
      return this.CheckRegionEntries(node);
    }
    
    bool isMultipleIch = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445429));
    if(isMultipleIch)
    {
      return this.CheckMultipleIchNodes(node);
    }
    
    bool isIchOriginalAttribute = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445417));
    if(isIchOriginalAttribute)
    {
      return this.CheckIchOriginalAttribute(node);
    }
    
    bool isIchOriginalValue = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445341));
    if(isIchOriginalValue)
    {
      return this.CheckIchOriginalValue(node);
    }
    
    bool isRegionOriginalAttribute = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445361));
    if(isRegionOriginalAttribute)
    {
      return this.CheckRegionOriginalAttribute(node);
    }
    
    bool isRegionOriginalValue = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445349));
    if(isRegionOriginalValue)
    {
      return this.CheckRegionOriginalValue(node);
    }
    
    bool isRegionPathPrefix = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445273));
    if(isRegionPathPrefix)
    {
      return this.CheckRegionPathPrefix(node);
    }
    
    bool isBackbonePathPrefix = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445261));
    if(isBackbonePathPrefix)
    {
      return this.CheckBackbonePathPrefix(node);
    }
    
    bool isRegLeafOperation = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445281));
    if(isRegLeafOperation)
    {
      return this.CheckRegLeafOperation(node);
    }
    
    bool isRegLeafHref = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445717));
    if(isRegLeafHref)
    {
      return this.CheckRegLeafHref(node);
    }
    
    bool isChecksumSequenceFiles = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445705));
    if(isChecksumSequenceFiles)
    {
      return this.CheckChecksumSequenceFiles(node);
    }
    
    bool isStfChecksumEntries = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445757));
    if(isStfChecksumEntries)
    {
      return this.CheckStfChecksumEntries(node);
    }
    
    bool isSequenceFolderFiles = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445649));
    if(isSequenceFolderFiles)
    {
      return this.CheckSequenceFolderFiles(node);
    }
    
    bool isIchFileNameStart = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486020));
    if(isIchFileNameStart)
    {
      return this.CheckIchFileNameStart(node);
    }
    
    bool isIchFileNameEnd = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486072));
    if(isIchFileNameEnd)
    {
      return this.CheckIchFileNameEnd(node);
    }
    
    bool isIchOriginalFileNames = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486060));
    if(isIchOriginalFileNames)
    {
      return this.CheckIchOriginalFileNames(node);
    }
    
    bool isIchFolderStart = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486088));
    if(isIchFolderStart)
    {
      return this.CheckIchFolderStart(node);
    }
    
    bool isIchFolderEnd = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486140));
    if(isIchFolderEnd)
    {
      return this.CheckIchFolderEnd(node);
    }
    
    bool isIchAttribute = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486032));
    if(isIchAttribute)
    {
      return this.CheckIchAttribute(node);
    }
    
    bool isMissingSequenceFile = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500620));
    if(isMissingSequenceFile)
    {
      return this.ReportMissingSequenceFile(node);
    }
    
    bool isSequenceFileName = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500640));
    if(isSequenceFileName)
    {
      return this.ReportSequenceFileName(node);
    }
    
    bool isSequenceRegVersion = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500564));
    if(isSequenceRegVersion)
    {
      return this.AddSequenceRegVersionError(node);
    }
    
    bool isMissingBackupFile = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500552));
    if(isMissingBackupFile)
    {
      return this.ReportMissingBackupFile(node);
    }
    
    bool isBackupFileName = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500604));
    if(isBackupFileName)
    {
      return this.ReportBackupFileName(node);
    }
    
    bool isBackupRegVersion = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501008));
    if(isBackupRegVersion)
    {
      return this.AddBackupRegVersionError(node);
    }
    
    // Keys grouped here are recognized but do no work. Returning 0 instead of falling through to
    // -1 lets a caller tell an accepted but skipped check from an unknown one.
    bool isSkippedCheck = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445281)) || Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595485724)) || Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445934));
    if(isSkippedCheck)
    {
      return 0;
    }
    
    bool isFileCaseMismatch = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595485744));
    if(isFileCaseMismatch)
    {
      // ReportFileCaseMismatch sits between the two skipped groups. Its key is compared after the
      // first group and before the second.
      return this.ReportFileCaseMismatch(node);
    }
    
    // A second group of recognized keys that return 0 without calling any handler.
    bool isOtherSkippedCheck = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486156)) || Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445826));
    if(isOtherSkippedCheck)
    {
      return 0;
    }
    
    bool isChecksumFileAlias = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445790));
    if(isChecksumFileAlias)
    {
      // A second key routes to CheckChecksumFile, the handler used earlier. Both keys give the
      // same result for the same node.
      return this.CheckChecksumFile(node);
    }
    
    bool isMissingIndexFile = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486176));
    if(isMissingIndexFile)
    {
      return this.ReportMissingIndexFile(node);
    }
    
    bool isIndexFileName = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486100));
    if(isIndexFileName)
    {
      return this.ReportIndexFileName(node);
    }
    
    bool isUnexpectedFiles = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445906));
    if(isUnexpectedFiles)
    {
      return this.ReportUnexpectedFiles(node);
    }
    
    bool isLeafPathFalseTrue = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445878));
    if(isLeafPathFalseTrue)
    {
      // Four keys cover the four combinations of ValidateLeafPath's two bool arguments, in the
      // order (false, true), (false, false), (true, true), (true, false). The handler itself
      // decides what each flag changes.
      return this.ValidateLeafPath(node, false, true);
    }
    
    bool isLeafPathFalseFalse = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595485732));
    if(isLeafPathFalseFalse)
    {
      return this.ValidateLeafPath(node, false, false);
    }
    
    bool isLeafPathTrueTrue = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445866));
    if(isLeafPathTrueTrue)
    {
      return this.ValidateLeafPath(node, true, true);
    }
    
    bool isLeafPathTrueFalse = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595486168));
    if(isLeafPathTrueFalse)
    {
      return this.ValidateLeafPath(node, true, false);
    }
    
    bool isMissingRegionalEnding = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595484320));
    if(isMissingRegionalEnding)
    {
      return this.ReportMissingRegionalEnding(node);
    }
    
    bool isRegionalBackboneNotEmpty = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595484244));
    if(isRegionalBackboneNotEmpty)
    {
      return this.ReportRegionalBackboneNotEmpty(node);
    }
    
    bool isBackbonePathMismatch = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595464558));
    if(isBackbonePathMismatch)
    {
      return this.ReportBackbonePathMismatch(node);
    }
    
    bool isBackboneFolderErrors = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595445946));
    if(isBackboneFolderErrors)
    {
      return this.ReportBackboneFolderErrors(node);
    }
    
    bool isRegionalFileName = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595484312));
    if(isRegionalFileName)
    {
      return this.ReportRegionalFileName(node);
    }
    
    bool isRegionalCodeMismatch = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595484300));
    if(isRegionalCodeMismatch)
    {
      return this.ReportRegionalCodeMismatch(node);
    }
    
    bool isRegionPresence = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500996));
    if(isRegionPresence)
    {
      // From here the region and envelope keys each map one to one onto their own handler, with
      // the node as the only argument.
      return this.CheckRegionPresence(node);
    }
    
    bool isRegionAttributes = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501048));
    if(isRegionAttributes)
    {
      return this.CheckRegionAttributes(node);
    }
    
    bool isCoreEnvelope = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501036));
    if(isCoreEnvelope)
    {
      return this.CheckCoreEnvelopeNode(node);
    }
    
    bool isAttachmentEnvelope = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500928));
    if(isAttachmentEnvelope)
    {
      return this.CheckAttachmentEnvelopeNode(node);
    }
    
    bool isSubmissionEnvelope = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500980));
    if(isSubmissionEnvelope)
    {
      return this.CheckSubmissionEnvelopeNode(node);
    }

    bool isMismatchedNodes1 = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500968));
    if(isMismatchedNodes1)
    {
      // The four mismatch keys share ReportMismatchedNodes. Each passes its own pair of
      // StringTable strings as the second and third arguments, so the variants differ only in
      // those two strings.
      return this.ReportMismatchedNodes(node, StringTable.zd(1595500892), StringTable.zd(1595500926));
    }

    bool isMismatchedNodes2 = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595500817));
    if(isMismatchedNodes2)
    {
      return this.ReportMismatchedNodes(node, StringTable.zd(1595500805), StringTable.zd(1595500837));
    }

    bool isMismatchedNodes3 = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501276));
    if(isMismatchedNodes3)
    {
      return this.ReportMismatchedNodes(node, StringTable.zd(1595501296), StringTable.zd(1595501215));
    }

    bool isMismatchedNodes4 = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501245));
    if(isMismatchedNodes4)
    {
      return this.ReportMismatchedNodes(node, StringTable.zd(1595501137), StringTable.zd(1595501175));
    }

    bool isEnvelopeTypeRequired = Prototype.Business.Model.Lib.TextOption.TextEquals(checkType, StringTable.zd(1595501086));
    if(isEnvelopeTypeRequired)
    {
      // Last key tested; any value that gets past this branch is unrecognized.
      return this.CheckEnvelopeTypeRequired(node);
    }
    
    // Reached only when the attribute value matched none of the keys. It returns the -1 set at the
    // top of the method, which callers can tell apart from the 0 of a skipped key.
    int awb = by;
    return awb;
  }
}
