/*
 * Dispatches a rule node to one named check against the current submission. The constructor stores
 * the sequence runner and the submission frame, locator and settings frame the runner exposes.
 * GetNodeIndex then reads the check name from an attribute of the node, compares it with a fixed
 * list of names, and calls the matching check method with that node. The fields are filled once
 * through Frame setters, each chosen by argument type, and read back through private getters, so
 * every node handled by one instance sees the same runner state. A check's integer result is
 * passed back to the caller, and -1 comes back when no name matches.
 */
using System.Diagnostics;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

/// <summary>
/// Runs the check named by a rule node against the current submission sequence
/// </summary>
internal sealed partial class SubmissionValidator5 : IXmlNodeHandler
{
    /// <summary>
    /// Hidden from debugger variable windows, as are the three fields below. Holds the runner given
    /// to the constructor; the parameterless Frame() returns it so that the checks can ask the
    /// runner for its own frames.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SequenceRunner context;
    /// <summary>
    /// Holds the submission frame the runner returned at construction. If the runner later returns
    /// a different frame object, this field still holds the first one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValSubmissionFrame submissionFrame;
    /// <summary>
    /// Overload resolution sends the runner's submission observer into this field, so that call
    /// must yield a value usable as an EctdDocumentLocator.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EctdDocumentLocator ruleFrame;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValSettingsFrame settingsFrame;

    /// <summary>
    /// The runner must not be null: Frame(runner) stores it, but the next call dereferences it at
    /// once. The four calls may run in any order because each writes a different field.
    /// </summary>
    public SubmissionValidator5(SequenceRunner runner)
    {
        // Each Frame overload is picked by the argument's static type, so the one name fills four
        // different fields.
        Frame(runner);
        Frame(runner.GetSubmissionFrame());
        Frame(runner.GetSubmissionObserver());
        Frame(runner.GetSettingsFrame());
    }

    /// <summary>
    /// Getter for the runner field; the setters and getters here do nothing beyond reading or
    /// writing their one field.
    /// </summary>
    private SequenceRunner Frame()
    {
        return context;
    }

    private void Frame(SequenceRunner runner)
    {
        context = runner;
    }

    private ValSubmissionFrame GetSubmissionFrame()
    {
        return submissionFrame;
    }

    private void Frame(ValSubmissionFrame submission)
    {
        submissionFrame = submission;
    }

    /// <summary>
    /// Returns the locator that the constructor took from the runner's submission observer.
    /// </summary>
    private EctdDocumentLocator GetRuleFrame()
    {
        return ruleFrame;
    }

    private void Frame(EctdDocumentLocator locator)
    {
        ruleFrame = locator;
    }

    private ValSettingsFrame GetSettingsFrame()
    {
        return settingsFrame;
    }

    private void Frame(ValSettingsFrame settings)
    {
        settingsFrame = settings;
    }

    /// <summary>
    /// The result is whatever the selected check returns. Names are compared in the listed order
    /// and the first match wins, so if two listed names compared equal, only the earlier branch
    /// would run. Example: a node whose name attribute matches none of the entries leaves retI at
    /// -1.
    /// </summary>
    public int GetNodeIndex(XmlNode node)
    {
        int retI = -1;
        // The attribute read here is the only input to the branch selection below; the node itself
        // is handed unchanged to the chosen check.
        string strCheckName = XMLQuery.GetAttribute(node, StringTable.zd(1595425052));
        string strSecondary = XMLQuery.GetAttribute(node, StringTable.zd(1595446822));

        // Some routines serve several rule names with different settings.
        // CheckAllowedFileExtensions receives false for one name and true for another.
        // ValidateSectionAttributes is called with six different second strings and once with only
        // the node.
        if (TextOption.TextEquals(strCheckName, StringTable.zd(1595446829)))
            retI = CheckSequenceChecksums(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447233)))
            retI = CheckHiddenFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595442586)))
            retI = CheckSectionLinkAttributes(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447285)))
            retI = CheckChecksumFile(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447273)))
            retI = CheckEmptyFolders(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447197)))
            retI = CheckFilesWithoutExtension(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447217)))
            retI = CheckFolderNameLength(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447205)))
            retI = CheckFileSizeLimits(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464242)))
            retI = CheckFileSizeRanges(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447129)))
            retI = CheckPasswordProtectedFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447117)))
            retI = CheckUnusualFileExtensions(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464230)))
            retI = CheckAllowedFileExtensions(node, false);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464666)))
            retI = CheckAllowedFileExtensions(node, true);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447137)))
            retI = CheckUnreferencedFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447061)))
            retI = CheckSectionsWithoutLeaves(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447049)))
            retI = ValidateIchSpecialSections(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595447101)))
            retI = CheckIchSpecialSectionsFirst(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445457)))
            retI = CheckIchSpecialSectionsSecond(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464654)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595432462));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464674)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595432627));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464598)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595427213));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464586)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595432795));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464638)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595432698));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464530)))
            retI = ValidateSectionAttributes(node, StringTable.zd(1595432666));
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445445)))
            retI = ValidateSectionAttributes(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595442574)))
            retI = ValidateEmptySectionAttributes(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445485)))
            retI = ValidateRegionNodes(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445429)))
            retI = ValidateSingleIchChild(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445417)))
            retI = ValidateIchDocumentVersion(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445341)))
            retI = ValidateIchDocumentSuffix(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445361)))
            retI = ValidateRegionDocumentVersion(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445349)))
            retI = ValidateRegionDocumentExtension(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445273)))
            retI = ValidateRegionFolderPath(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445261)))
            retI = ValidateRegionFilePath(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445281)))
            retI = ValidateLeafOperation(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445717)))
            retI = ValidateLeafHref(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445705)))
            retI = ValidateChecksums(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445757)))
            retI = ValidateRegionFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445649)))
            retI = CheckFilesNotListed(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445934)))
        {
            // The schema check runs against the regional backbone path of the runner's submission.
            // That frame is read through the runner, not through the stored submissionFrame field.
            var basePath = Frame().GetSubmissionFrame().Submission.RegionalBackbonePath;
            retI = ValidateSchemaErrors(basePath, node);
            // The DTD check runs second, against the index XML path taken from the same runner
            // frame, so both checks run for this one rule name.
            var indexXMLPath = Frame().GetSubmissionFrame().indexXMLPath;
            retI = ValidateDtdErrors(indexXMLPath, node);
        }
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464518)))
            retI = CheckSubFolders(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445377)))
            retI = CheckRegionNodeHasEntries(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464570)))
            retI = CheckEntryAttributes(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464558)))
            retI = CheckSequenceFolderExists(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445946)))
            retI = CheckSequenceFileExists(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464450)))
            retI = CheckCommonFolderExists(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464502)))
            retI = CheckWorkFolderExists(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595464490)))
            retI = CheckRequiredFilesExist(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595462878)))
            retI = CheckDocumentNodeExists(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595446014)))
            retI = CheckSubfolderFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595445906)))
            retI = CheckRootFiles(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595462898)))
            retI = CheckSequenceNumberMatches(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595462886)))
            retI = CheckLatestSequenceFolder(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595462810)))
            retI = CheckRegionalBackboneValidity(node);
        else if (TextOption.TextEquals(strCheckName, StringTable.zd(1595462798)))
            retI = CheckPreviousSequenceFolder(node);

        // -1 means that no check name matched; any other value comes from the check that ran.
        return retI;
    }
}
