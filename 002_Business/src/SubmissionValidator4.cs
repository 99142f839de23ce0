/*
 * Dispatches one validation rule, given as an XML node, to one of many check methods of this
 * partial class, picking the method by matching the node's function attribute against a fixed
 * series of names. The constructor takes a sequence runner and stores the runner together with the
 * submission frame, document locator and settings frame it hands out. These are kept in private
 * fields behind private properties, so the check methods in other parts of the class can share
 * them. GetNodeIndex returns the chosen check's integer result to the caller, or -1 when no name
 * matches.
 */
using System.Diagnostics;
using System.Xml;
using Prototype.Business.Val;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler {
    #region Vars
    /// <summary>
    /// Each backing field is hidden from debugger variable views, so inspecting an instance shows
    /// only the wrapping properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SequenceRunner rule;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValSubmissionFrame submissionFrame;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EctdDocumentLocator documentLocator;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValSettingsFrame settingsFrame;
    #endregion

    /// <summary>
    /// The constructor asks the runner for each frame once and keeps the returned references for
    /// the life of the validator; a null runner throws on the second assignment, after _Rule is
    /// already set.
    /// </summary>
    public SubmissionValidator4(SequenceRunner rule)
    {
      // The runner is stored first; the three calls below use the parameter directly, so their
      // order does not depend on this assignment.
      _Rule = rule;
      _ValidationFrame = rule.GetSubmissionFrame();
      _DocumentLocator = rule.GetSubmissionObserver();
      _ValidationSettingsFrame = rule.GetSettingsFrame();
    }

    #region Properties
    /// <summary>
    /// These private properties only read and write the matching fields and add no checks, so
    /// setting one replaces the shared state for every later check.
    /// </summary>
    private SequenceRunner _Rule {
      get { return rule; }
      set { rule = value; }
    }

    private ValSubmissionFrame _ValidationFrame {
      get { return submissionFrame; }
      set { submissionFrame = value; }
    }

    private EctdDocumentLocator _DocumentLocator {
      get { return documentLocator; }
      set { documentLocator = value; }
    }

    private ValSettingsFrame _ValidationSettingsFrame {
      get { return settingsFrame; }
      set { settingsFrame = value; } 
    }
    #endregion

    /// <summary>
    /// Gets its result from a single if/else-if chain: names are compared in order and only the
    /// first match runs, so a name listed twice would reach only its earlier branch. Two distinct
    /// names both lead to CheckChecksumFile.
    /// </summary>
    public int GetNodeIndex(XmlNode rule)
    {
      // Starts at -1 so that a node whose function attribute matches no branch returns -1 without
      // running any check.
      int result = -1;
      // The function attribute chooses the check; the id attribute is read from the same rule node
      // alongside it.
      var function = XMLQuery.GetAttribute(rule, StringTable.zd(1595425052));
      var id = XMLQuery.GetAttribute(rule, StringTable.zd(1595446822));

      // Comparisons go through TextOption.TextEquals rather than ==, so its matching rules decide
      // which attribute values select a branch.
      if (TextOption.TextEquals(function, StringTable.zd(1595446829)))
        result = ReportChecksumErrors(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447233)))
        result = ReportHiddenEntries(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595442586)))
        result = ReportSectionsWithSpecialAttributes(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447285)))
        result = CheckChecksumFile(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447273)))
        result = ReportEmptyFolders(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447197)))
        result = ReportFilesWithoutExtension(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447217)))
        result = ReportLongFolderNames(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447205)))
        result = ReportOversizedFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447129)))
        result = ReportPasswordProtectedOffice(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447117)))
        result = ReportDisallowedExtensions(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447137)))
        result = ReportUnreferencedFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447061)))
        result = ReportSectionsWithNoLeaf(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447049)))
        result = CheckSecondarySpecialSections(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595447101)))
        result = CheckSpecialSectionsPresence(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445457)))
        result = CheckAlternateSpecialSections(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445445)))
        result = CheckSectionAttributesPresent(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445497)))
      {
        // Six attributes are checked in turn against the same rule node. Each call overwrites
        // result, so only the return of the last call reaches the caller, while all six still run.
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595432462));
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595432627));
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595427213));
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595432795));
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595432698));
        result = CheckSectionsWithAttribute(rule, StringTable.zd(1595432666));
      }
      else if (TextOption.TextEquals(function, StringTable.zd(1595442574)))
        result = ReportEmptySpecialSections(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445485)))
        result = ValidateHrefAttributes(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445377)))
        result = ValidateRegionPresence(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445429)))
        result = ValidateSingleIchChild(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445417)))
        result = ValidateIchVersion(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445341)))
        result = ValidateIchVersionFormat(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445361)))
        result = ValidateRegionVersion(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445349)))
        result = ValidateRegionVersionFormat(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445273)))
        result = ValidateRegionFolderPrefix(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445261)))
        result = ValidateBackboneFolderPrefix(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445281)))
        result = CheckOperationLeaf(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445717)))
        result = CheckHrefLeaf(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445705)))
        result = CheckFileChecksums(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445757)))
        result = CheckUnlistedFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445649)))
        result = CheckFolderFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445637)))
        result = ValidateLeafHrefs(rule, StringTable.zd(1595445689), StringTable.zd(1595445586));
      else if (TextOption.TextEquals(function, StringTable.zd(1595445578)))
        result = ValidateLeafHrefs(rule, StringTable.zd(1595445630), string.Empty);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445612)))
        result = ValidateLeafHrefs(rule, StringTable.zd(1595445504), StringTable.zd(1595445564));
      else if (TextOption.TextEquals(function, StringTable.zd(1595445974)))
        result = ValidateSectionLeafHrefs(rule, StringTable.zd(1595445962), string.Empty);
      else if (TextOption.TextEquals(function, StringTable.zd(1595446014)))
        result = ReportSubfolderFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445906)))
        result = ReportSequenceFolderFiles(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445894)) || TextOption.TextEquals(function, StringTable.zd(1595445946)))
        result = 0;
      else if (TextOption.TextEquals(function, StringTable.zd(1595445934)))
      {
        // The index path is fetched from the runner's submission frame at this point rather than
        // from the _ValidationFrame cached at construction, then validated against the DTD check
        // with the rule node.
        string indexPath = _Rule.GetSubmissionFrame().indexXMLPath;
        result = ValidateAgainstDtd(indexPath, rule);
      }
      else if (TextOption.TextEquals(function, StringTable.zd(1595445826)))
      {
        // The regional backbone path comes from the submission held by the runner's current frame
        // and is passed to schema validation.
        string backbonePath = _Rule.GetSubmissionFrame().Submission.RegionalBackbonePath;
        result = ValidateAgainstSchema(backbonePath, rule);
      }
      else if (TextOption.TextEquals(function, StringTable.zd(1595445878)))
        result = ValidateSequenceFilePath(rule, false, true);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445866)))
        result = ValidateSequenceFilePath(rule, true, true);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445790)))
        result = CheckChecksumFile(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445810)))
        result = ReportLeafAttributes(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595445798)))
        result = CheckRegionChildAttributes(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595446234)))
        result = CheckDuplicateLeafIds(rule);
      else if (TextOption.TextEquals(function, StringTable.zd(1595446222)))
        result = CheckSequenceFileEntries(rule);
      
      // The value returned is whatever the selected branch produced. That is -1 when nothing
      // matched, 0 for the two names handled with no check, and otherwise the check method's own
      // return.
      return result;
    }
  }
