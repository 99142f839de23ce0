/*
 * Dispatches validation-rule XML nodes for one submission to individual checks, as an
 * IXmlNodeHandler. The constructor pulls the runner, its submission frame, its submission observer
 * and its settings frame from the SequenceRunner it is given, and keeps them in private fields.
 * GetNodeIndex reads one attribute from each rule node and compares it against a fixed chain of
 * table strings. On the first match it calls the corresponding check and returns that check's
 * integer result. It returns -1 when no name matches, and 0 for a few names that run no check.
 * SortNodes leaves the list it receives untouched.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
    /// <summary>
    /// The runner given to the constructor. GetNodeIndex goes back through it, via GetContext, to
    /// read paths from the submission frame at dispatch time instead of using the submissionFrame
    /// field.
    /// </summary>
    private SequenceRunner context;

    /// <summary>
    /// Holds whatever runner.GetSubmissionFrame() returned when the validator was built. It is
    /// assigned only in the constructor.
    /// </summary>
    private ValSubmissionFrame submissionFrame;

    /// <summary>
    /// Despite the field's name and type, this is filled from runner.GetSubmissionObserver(), not
    /// from a settings getter.
    /// </summary>
    private EctdDocumentLocator settings;

    /// <summary>
    /// Holds the runner's settings frame as it was read once at construction.
    /// </summary>
    private ValSettingsFrame settingsFrame;

    /// <summary>
    /// The runner must not be null: the constructor calls three members on it, so a null runner
    /// fails here. An instance is tied to that single runner for its lifetime.
    /// </summary>
    public SubmissionValidator2(SequenceRunner runner)
    {
        // The context is stored first. The other three values are all taken from the same runner
        // argument, so the four fields start out consistent with one another.
        SetContext(runner);
        SetSubmissionFrame(runner.GetSubmissionFrame());
        SetSettings(runner.GetSubmissionObserver());
        SetSettingsFrame(runner.GetSettingsFrame());
    }

    /// <summary>
    /// This accessor and the ones below only read or write their backing field. GetNodeIndex uses
    /// GetContext to reach the runner's current submission frame.
    /// </summary>
    private SequenceRunner GetContext()
    {
        return context;
    }

    private void SetContext(SequenceRunner value)
    {
        context = value;
    }

    private ValSubmissionFrame GetSubmissionFrame()
    {
        return submissionFrame;
    }

    private void SetSubmissionFrame(ValSubmissionFrame value)
    {
        submissionFrame = value;
    }

    private EctdDocumentLocator GetSettings()
    {
        return settings;
    }

    private void SetSettings(EctdDocumentLocator value)
    {
        settings = value;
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
    /// Returns the chosen check's integer result unchanged. The default of -1 marks a rule name
    /// that matched none of the branches. For example, a node whose name attribute equals none of
    /// the table strings falls through every test and yields -1.
    /// </summary>
    public int GetNodeIndex(XmlNode node)
    {
        // Dispatches a validation rule to the check it names.

        int result = -1;

        // The rule is chosen solely by this one attribute value. The branches below are tested top
        // to bottom and the first equal one wins, so the order of the else-if chain decides which
        // check runs.
        string nodeName = XMLQuery.GetAttribute(node, StringTable.zd(1595425052));

        if (TextOption.TextEquals(nodeName, StringTable.zd(1595446829)))
        {
            result = CheckSequenceIntegrity(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447233)))
        {
            result = AddHiddenItemReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595442586)))
        {
            result = CheckSectionAttributes(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445790)))
        {
            result = CheckChecksumFile(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486176)))
        {
            result = CheckSequenceFileExists(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486100)))
        {
            result = CheckActualFileName(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447273)))
        {
            result = AddEmptyFolderReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447197)))
        {
            result = AddNoExtensionFileReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447217)))
        {
            result = AddLongFolderNameReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447205)))
        {
            result = AddOversizedFileReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447129)))
        {
            result = AddPasswordProtectedReports(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447117)))
        {
            result = CheckFileExtensions(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595464230)))
        {
            // This name and the next one share AddDisallowedFileReports. Only the boolean passed
            // differs: false here and true for the other name.
            result = AddDisallowedFileReports(node, false);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595464666)))
        {
            result = AddDisallowedFileReports(node, true);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447137)))
        {
            result = CheckUnlistedFiles(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447061)))
        {
            result = ReportSectionsWithoutLeaf(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447049)))
        {
            result = CheckIchSectionsSetC(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595447101)))
        {
            result = CheckIchSectionsSetA(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445457)))
        {
            result = CheckIchSectionsSetB(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445445)))
        {
            result = CheckIchSectionAttributes(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484284)))
        {
            // Both special-section rules go to ValidateSpecialSections. Each pairs a second table
            // string with the enmICHMetadataAttribute value to check: Indication here, Excipient
            // below.
            result = ValidateSpecialSections(node, StringTable.zd(1595432698), enmICHMetadataAttribute.Indication);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484176)))
        {
            result = ValidateSpecialSections(node, StringTable.zd(1595432666), enmICHMetadataAttribute.Excipient);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595442574)))
        {
            result = CheckIchSectionsMissingAttributes(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445377)))
        {
            result = CheckRegionNodesPresent(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445485)))
        {
            result = CheckRegionSectionAttributes(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445429)))
        {
            result = CheckIchDuplicateChildren(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486020)))
        {
            result = CheckIchPrefix(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486072)))
        {
            result = CheckIchSuffix(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486060)))
        {
            result = CheckIchValue(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486088)))
        {
            result = CheckIchLeadingText(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486140)))
        {
            result = CheckIchTrailingText(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486032)))
        {
            result = CheckIchRelatedValue(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445878)))
        {
            // Four rule names map onto the four combinations of ValidateDocumentPath's two boolean
            // arguments: false/true, false/false, true/true and true/false, in that order.
            result = ValidateDocumentPath(node, false, true);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595485732)))
        {
            result = ValidateDocumentPath(node, false, false);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445866)))
        {
            result = ValidateDocumentPath(node, true, true);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486168)))
        {
            result = ValidateDocumentPath(node, true, false);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595476083)))
        {
            result = CheckSequenceFileExists2(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595476071)))
        {
            result = CheckSequenceFileName(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595475995)))
        {
            result = CheckSequenceFileVersion(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595475983)))
        {
            result = CheckSecondaryFileExists(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595476003)))
        {
            result = CheckSecondaryFileName(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595476439)))
        {
            result = CheckSecondaryFileVersion(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484312)))
        {
            result = CheckRegionFolderSuffix(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484300)))
        {
            result = CheckRegionFolderText(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484320)))
        {
            result = CheckRegionFileSuffix(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484244)))
        {
            result = CheckRegionFileText(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445361)))
        {
            result = CheckRegionFolderPresent(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445349)))
        {
            result = CheckRegionFolderValue(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445273)))
        {
            result = CheckRegionFolderPath(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445261)))
        {
            result = CheckRegionFilePath(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445281)))
        {
            result = CheckRegLeafOperation(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445717)))
        {
            result = CheckRegLeafHref(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445705)))
        {
            result = CheckFileChecksums(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445757)))
        {
            result = CheckMissingFiles(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445649)))
        {
            result = CheckExtraFiles(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445934)))
        {
            // The index XML path is read through the runner at dispatch time rather than from the
            // cached submissionFrame field. It is then passed with the rule node to
            // ValidateDtdAndReport.
            string indexPath = GetContext().GetSubmissionFrame().indexXMLPath;
            result = ValidateDtdAndReport(indexPath, node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445826)))
        {
            // Same DTD check as the branch above, but against the regional backbone path taken
            // from the submission held by the runner's frame.
            string regionalPath = GetContext().GetSubmissionFrame().Submission.RegionalBackbonePath;
            result = ValidateDtdAndReport(regionalPath, node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445281)) ||
            TextOption.TextEquals(nodeName, StringTable.zd(1595485724)))
        {
            // These names produce 0 without calling any check, which keeps them apart from the -1
            // returned for an unknown name.
            result = 0;
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595485744)))
        {
            // CheckRegionFileName is reached only after every earlier branch has failed to match.
            result = CheckRegionFileName(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595486156)))
        {
            // Another name that is answered with 0 and runs no check.
            result = 0;
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595464558)))
        {
            // Checks the regional backbone folder. The rule that follows checks the regional
            // backbone path.
            result = CheckRegionalBackboneFolder(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445946)))
        {
            result = CheckRegionalBackbonePath(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595445906)))
        {
            // CheckUnexpectedSequenceFiles is the last branch that calls a check. Only the final 0
            // branch comes after it.
            result = CheckUnexpectedSequenceFiles(node);
        }
        else if (TextOption.TextEquals(nodeName, StringTable.zd(1595484232)))
        {
            // The final recognised name returns 0 with no check, like the other 0 branches above.
            result = 0;
        }

        // Either the matched check's value, 0 for the no-check names, or the initial -1 when
        // nothing matched.
        return result;
    }

    /// <summary>
    /// This region has no checks for this group: the nodes keep the status the runner gave them,
    /// so the runner counts them as not processed.
    /// </summary>
    public void SortNodes(List<XmlNode> nodes)
    {
    }
}
