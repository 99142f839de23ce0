/*
 * Reads a configuration XML node, takes its type attribute and runs the check that the type
 * selects, returning that check's integer result. The constructor takes one SequenceRunner and
 * caches it along with three objects fetched from it: the submission frame, the submission
 * observer (held as a document locator) and the settings frame. GetNodeIndex compares the type
 * text against strings looked up in StringTable, in a fixed order, and calls the matching method.
 * Several types map to the same method, some with different boolean flags. A few types return 0
 * without running any check, and an unmatched type yields -1.
 */
using System;
using System.Xml;

using Prototype.Business.Val;
using Prototype.Business.Model.Lib;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler
{
    /// <summary>
    /// The runner passed to the constructor. GetNodeIndex reads it again to fetch the index and
    /// regional backbone paths for the two DTD checks, rather than using the cached submission
    /// frame field.
    /// </summary>
    private SequenceRunner submissionContext;
    /// <summary>
    /// Submission frame taken from the runner once, at construction time.
    /// </summary>
    private ValSubmissionFrame submissionFrame;
    /// <summary>
    /// Holds what the runner returns from GetSubmissionObserver. It is stored under the
    /// EctdDocumentLocator type.
    /// </summary>
    private EctdDocumentLocator frameState;
    /// <summary>
    /// Settings frame taken from the runner once, at construction time.
    /// </summary>
    private ValSettingsFrame settingsFrame;

    /// <summary>
    /// Sets the context first, then fills the three frame fields from the same runner. The fields
    /// therefore reflect whatever the runner returns at construction. A null runner throws a
    /// NullReferenceException at the first runner call, after the context field has already been
    /// set to null.
    /// </summary>
    public SubmissionValidator7(SequenceRunner runner)
    {
        SetContext(runner);
        SetSubmissionFrame(runner.GetSubmissionFrame());
        SetFrameState(runner.GetSubmissionObserver());
        SetSettingsFrame(runner.GetSettingsFrame());
    }

    /// <summary>
    /// These private accessors are plain reads and writes of the backing fields. Nothing outside
    /// the constructor changes them in this code.
    /// </summary>
    private SequenceRunner GetContext()
    {
        return submissionContext;
    }

    private void SetContext(SequenceRunner runner)
    {
        submissionContext = runner;
    }

    private ValSubmissionFrame GetSubmissionFrame()
    {
        return submissionFrame;
    }

    private void SetSubmissionFrame(ValSubmissionFrame frame)
    {
        submissionFrame = frame;
    }

    private EctdDocumentLocator GetFrameState()
    {
        return frameState;
    }

    private void SetFrameState(EctdDocumentLocator locator)
    {
        frameState = locator;
    }

    private ValSettingsFrame GetSettingsFrame()
    {
        return settingsFrame;
    }

    private void SetSettingsFrame(ValSettingsFrame frame)
    {
        settingsFrame = frame;
    }

    /// <summary>
    /// Processes a node.  
    /// </summary>
    /// <param name="xNode"></param>
    /// <returns>Returns the result of the check selected by the node type, or -1 when the type is not recognised.</returns>
    public Int32 GetNodeIndex(XmlNode xNode)
    {
        // Starts at -1, which is the value returned when no branch matches the type.
        Int32 nIR = -1;

        // Find the type of node and act accordingly
        string sType = XMLQuery.GetAttribute(xNode, StringTable.zd(1595425052));
        // Read from the node alongside the type. The dispatch below chooses a branch from the type
        // alone.
        string strId = XMLQuery.GetAttribute(xNode, StringTable.zd(1595446822));
        // Branches are tested top to bottom and the first match wins. Any type string listed in
        // more than one condition is therefore handled by its earliest branch. Matching is done by
        // TextOption.TextEquals, not by plain string equality.
        if (TextOption.TextEquals(sType, StringTable.zd(1595446829)))
        {
            nIR = GetErrors_Seq_14(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447233)))
        {
            nIR = GetErrors_Seq_1(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595442586)))
        {
            nIR = CheckSectionAttributes(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447285)))
        {
            // CheckMd5Checksum is also reached from a second type string further down. Both types
            // run the same check on the node.
            nIR = CheckMd5Checksum(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447273)))
        {
            nIR = GetErrors_Seq_3(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447197)))
        {
            nIR = GetErrors_FileNoExtension(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447217)))
        {
            nIR = GetErrors_FolderNameLength(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447205)))
        {
            nIR = GetErrors_FileSize(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447129)))
        {
            nIR = GetErrors_Seq_5(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447117)))
        {
            nIR = ValidateFileExtensions(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595464230)))
        {
            // Same method as the next branch, with the flag set to false. The two type strings
            // differ only in that flag value.
            nIR = CheckSequenceFileExtensions(xNode, false);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595464666)))
        {
            // Flag set to true. Otherwise identical to the call above.
            nIR = CheckSequenceFileExtensions(xNode, true);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445377)))
        {
            nIR = GetErrors_Seq_19(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447137)))
        {
            nIR = CheckLeafPathKeys(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447061)))
        {
            nIR = ValidateSectionsWithNoLeaf(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447049)))
        {
            nIR = ValidateSpecialSectionAttributesThird(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595447101)))
        {
            nIR = ValidateSpecialSectionAttributesFirst(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445457)))
        {
            nIR = ValidateSpecialSectionAttributesSecond(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445445)))
        {
            nIR = ValidateSectionAttributePresence(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595442574)))
        {
            nIR = ValidateMissingSpecialAttributes(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445485)))
        {
            nIR = ValidateRequiredNodeAttributes(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445429)))
        {
            nIR = ValidateSingleIchChild(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445417)))
        {
            nIR = ValidateIchRootAttribute(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445341)))
        {
            nIR = ValidateIchRootValue(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445361)))
        {
            nIR = ValidateRegionRootAttribute(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445349)))
        {
            nIR = ValidateRegionRootValue(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445273)))
        {
            nIR = ValidateRegionPath(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445261)))
        {
            nIR = ValidateIchPath(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445281)))
        {
            nIR = ValidateRegLeafOperation(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445717)))
        {
            nIR = ValidateRegLeafHref(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445705)))
        {
            nIR = CheckModuleChecksums(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445757)))
        {
            nIR = CheckListedFileChecksums(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445649)))
        {
            nIR = CheckUnlistedFiles(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445934)))
        {
            // Fetched fresh from the runner's current submission frame at call time. The index XML
            // path is passed to the DTD check together with the node.
            String stringindexXMlPath = GetContext().GetSubmissionFrame().indexXMLPath;
            // The DTD check gets a file path plus the node. Only the path differs between this
            // branch and the regional one below.
            nIR = ValidateXmlAgainstDtd(stringindexXMlPath, xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445826)))
        {
            // Uses the regional backbone path held on the submission frame's Submission object
            // instead of the index path. This is then validated by the same DTD routine.
            String stringindexXMlPath = GetContext().GetSubmissionFrame().Submission.RegionalBackbonePath;
            nIR = ValidateXmlAgainstDtd(stringindexXMlPath, xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445281)) || TextOption.TextEquals(sType, StringTable.zd(1595485724)) || TextOption.TextEquals(sType, StringTable.zd(1595445934)))
        {
            // Matching types return 0 without calling any check. A type that already matched an
            // earlier condition never reaches here, because of the first-match order.
            nIR = 0;
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595485744)))
        {
            nIR = CheckSingleFileName(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445878)))
        {
            // First boolean is false and second is true. The four CheckDocumentReferences branches
            // cover all four combinations of the two flags, one type string each.
            nIR = CheckDocumentReferences(xNode, false, true);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595485732)))
        {
            // Both flags false.
            nIR = CheckDocumentReferences(xNode, false, false);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445866)))
        {
            // Both flags true.
            nIR = CheckDocumentReferences(xNode, true, true);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486168)))
        {
            // First flag true, second false.
            nIR = CheckDocumentReferences(xNode, true, false);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486156)))
        {
            // This type also returns 0 with no check run.
            nIR = 0;
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595464558)))
        {
            nIR = CheckBackbonePath(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445946)))
        {
            nIR = CheckBackboneFolder(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445790)))
        {
            // A second type string routed to CheckMd5Checksum. The node alone determines what the
            // check examines.
            nIR = CheckMd5Checksum(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486176)))
        {
            nIR = CheckRequiredFilePresence(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486100)))
        {
            nIR = CheckSequenceFolderContents(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486088)))
        {
            nIR = CheckIchPrefix(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486140)))
        {
            nIR = CheckIchSuffix(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486032)))
        {
            nIR = CheckIchVersionAttribute(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486020)))
        {
            nIR = CheckIchStartText(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486072)))
        {
            nIR = CheckIchEndText(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595486060)))
        {
            nIR = CheckIchDocumentLink(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595489658)))
        {
            nIR = CheckSequenceFileExistence(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595489646)))
        {
            nIR = CheckSequenceFileNameCase(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595489538)))
        {
            nIR = CheckSequenceRegionVersion(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595489590)))
        {
            nIR = CheckRegionFileExistence(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595489578)))
        {
            nIR = CheckRegionFileNameCase(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595490014)))
        {
            nIR = CheckRegionVersionValue(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484312)))
        {
            nIR = CheckRegionDocumentEnd(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484300)))
        {
            nIR = CheckRegionDocumentLink(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484320)))
        {
            nIR = CheckRegionPrefix(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484244)))
        {
            nIR = CheckRegionSuffix(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595445906)))
        {
            nIR = CheckExtraSequenceFiles(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484232)))
        {
            // Another type answered with 0 without running a check.
            nIR = 0;
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595462798)))
        {
            nIR = ValidateSequenceFolder(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595462898)))
        {
            nIR = CheckSequenceFolderCount(xNode);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484284)))
        {
            // Counts section children using a table-looked-up string and the Manufacturer metadata
            // attribute. The next branch runs the same routine with a different string and
            // DosageForm.
            nIR = CountSectionChildren(xNode, StringTable.zd(1595432698), enmICHMetadataAttribute.Manufacturer);
        }
        else if (TextOption.TextEquals(sType, StringTable.zd(1595484176)))
        {
            // Same counting routine as above, with a different looked-up string and the DosageForm
            // metadata attribute.
            nIR = CountSectionChildren(xNode, StringTable.zd(1595432666), enmICHMetadataAttribute.DosageForm);
        }
        else
        {

            // Reached only when no condition matched. It keeps the result at -1, the value the
            // returns documentation gives for an unrecognised type.
            nIR = -1;

            
        }

        // Returns the selected check's result unchanged, or 0 for the pass-through types, or -1.
        // No interpretation or mapping of the check's value happens here.
        return nIR;
    }
}
