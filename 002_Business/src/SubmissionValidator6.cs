/*
 * Runs one validation check of a submission sequence, chosen by an attribute of an XML node. The
 * constructor takes four frames from a SequenceRunner and stores them in private fields.
 * GetNodeIndex reads one attribute of the node and compares it against a fixed chain of
 * string-table names. On a match it runs that check with the same node and returns the check's
 * result. A few recognised names return 0 without running anything, and an unrecognised name
 * returns -1.
 */
#region Using Directives

using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

#endregion

/// <summary>
/// Runs the validation checks of a submission sequence, selected by the check named on an XML node.
/// </summary>
/// <remarks>The class implements the XML node handler.</remarks>
internal sealed partial class SubmissionValidator6 : IXmlNodeHandler {
	#region Constructor

	/// <summary>
	/// Takes all four frames once, when the object is built; later calls on the runner are not
	/// repeated, so this instance keeps the frames it got here for its whole life.
	/// </summary>
	public SubmissionValidator6(SequenceRunner runner) {
		SetMainFrame(runner);
		// The runner must not be null, because it is dereferenced here right after being stored; a
		// null runner throws a NullReferenceException before any frame is set.
		SetSubmissionFrame(runner.GetSubmissionFrame());
		// The context frame is filled from the runner's submission observer, not from a getter
		// named after the context frame, and is kept as an EctdDocumentLocator.
		SetContextFrame(runner.GetSubmissionObserver());
		// After this line all four fields are set, and because GetNodeIndex is an instance method,
		// no check can be dispatched before this point.
		SetSettingsFrame(runner.GetSettingsFrame());
	} // SubmissionValidator6

	#endregion

	#region GetNodeIndex(XmlNode xmlNode)
	/// <summary>
	/// Runs the validation check named by the XML node.
	/// </summary>
	/// <param name="xmlNode">The XML node that names the check to run.</param>
	/// <returns>The result of the check when the check is known, otherwise -1</returns>
	public int GetNodeIndex(System.Xml.XmlNode xmlNode) {
		// Stays -1 when no branch below matches, so callers can tell an unknown check name from a
		// recognised one.
		int return_value = -1;

		// The attribute value is the key for the whole chain; every branch below compares this one
		// string and nothing else on the node is read here.
		string current_xpath = XMLQuery.GetAttribute(xmlNode, StringTable.zd(1595425052));

		// Branches are tested from top to bottom and only the first match runs; the order
		// therefore decides which check a name reaches when more than one branch could match.
		if (TextOption.TextEquals(current_xpath, StringTable.zd(1595446829))) {
			return_value = ValidateFilesAndChecksums(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447233))) {
			return_value = AddHiddenItemMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595442586))) {
			return_value = CheckSectionAttributes(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447285))) {
			// The same check is also reached from a second, different name further down, so two
			// names lead to one check.
			return_value = CheckSequenceChecksum(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447273))) {
			return_value = AddEmptyFolderMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447197))) {
			return_value = AddNoExtensionMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447217))) {
			return_value = AddLongFolderNameMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447205))) {
			return_value = AddOversizedFileMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447129))) {
			return_value = AddPasswordProtectedMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447117))) {
			return_value = AddDisallowedExtensionMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595464230))) {
			// This name and the next both run AddSequenceFileExtensionErrors and differ only in
			// the boolean passed: false here, true in the next branch.
			return_value = AddSequenceFileExtensionErrors(xmlNode, false);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595464666))) {
			return_value = AddSequenceFileExtensionErrors(xmlNode, true);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445377))) {
			return_value = AddMissingRegionMessages(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447137))) {
			return_value = CheckUnreferencedFiles(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447061))) {
			return_value = CheckSectionsWithoutLeaves(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447049))) {
			return_value = CheckIchSectionReferences(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595447101))) {
			return_value = CheckIchSectionIdentifiers(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445457))) {
			return_value = CheckIchSectionIdentifiersAlt(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445445))) {
			return_value = CheckIchSectionAttributes(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595442574))) {
			return_value = CheckSpecialSectionAttributes(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445485))) {
			return_value = CheckLeafNodeValues(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445429))) {
			return_value = CheckDuplicateIchChildren(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445417))) {
			return_value = CheckIchDocumentLocation(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445341))) {
			return_value = CheckIchDocumentLocationSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445361))) {
			return_value = CheckRegionDocumentLocation(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445349))) {
			return_value = CheckRegionDocumentSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445273))) {
			return_value = CheckRegionPathPrefix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445261))) {
			return_value = CheckRegionPathPrefixAlt(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445281))) {
			return_value = CheckLeafOperation(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445717))) {
			return_value = CheckLeafHrefContainsRegion(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445705))) {
			return_value = CheckChecksumEntries(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445757))) {
			return_value = ValidateSequenceFilesExist(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445649))) {
			return_value = ValidateUnlistedSequenceFiles(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445281))
				|| TextOption.TextEquals(current_xpath, StringTable.zd(1595485724))
				|| TextOption.TextEquals(current_xpath, StringTable.zd(1595445934))) {
			// These recognised names run no check and return 0. The 0 separates them from an
			// unknown name, which keeps the -1.
			return_value = 0;
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595485744))) {
			return_value = ValidateSequenceFolderEntries(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445878))) {
			// The next four branches cover all four combinations of the two booleans passed to
			// ValidateDocumentPath: false and true, false and false, true and true, true and
			// false.
			return_value = ValidateDocumentPath(xmlNode, false, true);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595485732))) {
			return_value = ValidateDocumentPath(xmlNode, false, false);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445866))) {
			return_value = ValidateDocumentPath(xmlNode, true, true);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486168))) {
			return_value = ValidateDocumentPath(xmlNode, true, false);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486156))
				|| TextOption.TextEquals(current_xpath, StringTable.zd(1595445826))) {
			// Two more names that are accepted and return 0 without running any check.
			return_value = 0;
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595464558))) {
			return_value = ValidateBackboneFolder(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445946))) {
			return_value = ValidateBackboneContents(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445790))) {
			// The second name for CheckSequenceChecksum; it returns the same check's result as the
			// first branch that calls it.
			return_value = CheckSequenceChecksum(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486176))) {
			return_value = CheckSequenceFileExists(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486100))) {
			return_value = CheckSequenceFileCase(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486088))) {
			return_value = CheckIchDocumentStart(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486140))) {
			return_value = CheckIchDocumentEnd(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486032))) {
			return_value = CheckIchRootAttribute(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486020))) {
			return_value = CheckIchLeadingValue(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486072))) {
			return_value = CheckIchTrailingValue(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486060))) {
			return_value = CheckIchSchemaVersion(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595485952))) {
			return_value = CheckRequiredSequenceFile(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595486004))) {
			return_value = CheckRequiredFileCase(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595485992))) {
			return_value = ReportRequiredFileVersion(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484380))) {
			return_value = CheckOptionalSequenceFile(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484400))) {
			return_value = CheckOptionalFileCase(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484388))) {
			return_value = ReportOptionalFileVersion(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484312))) {
			return_value = CheckRegionHrefSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484300))) {
			return_value = ReportRegionHrefSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484320))) {
			return_value = CheckRegionFileSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484244))) {
			return_value = ReportRegionFileSuffix(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595445906))) {
			return_value = CheckUnexpectedSequenceFiles(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484232))) {
			// A single name that is recognised but does nothing, returning 0.
			return_value = 0;
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595462798))) {
			// The two branches from here run folder-level checks that take only the node, like
			// most others in the chain.
			return_value = CheckPreviousSequenceFolder(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595462898))) {
			return_value = CheckSingleSequenceFolder(xmlNode);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484284))) {
			// The same special-section method serves two names. Each passes its own string-table
			// value and a different metadata attribute: Excipient here and Indication in the next
			// branch.
			return_value = ValidateSpecialSectionAttributes(xmlNode, StringTable.zd(1595432698), enmICHMetadataAttribute.Excipient);
		} else if (TextOption.TextEquals(current_xpath, StringTable.zd(1595484176))) {
			return_value = ValidateSpecialSectionAttributes(xmlNode, StringTable.zd(1595432666), enmICHMetadataAttribute.Indication);
		}

		// The caller receives the check's own result, 0 for the no-op names, or -1 when the name
		// matched nothing.
		return return_value;
	} // GetNodeIndex
	#endregion

	#region Attributes

	#region Private

	/// <summary>
	/// The frame fields are hidden from debugger variable windows by DebuggerBrowsableState.Never;
	/// they are set only through the setters below.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private SequenceRunner MainFrame;

	/// <summary>
	/// Holds the submission frame returned by the runner at construction.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ValSubmissionFrame SubmissionFrame;

	/// <summary>
	/// Holds the runner's submission observer, typed as a document locator.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private EctdDocumentLocator ContextFrame;

	/// <summary>
	/// Holds the settings frame returned by the runner at construction.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ValSettingsFrame SettingsFrame;

	#endregion

	#region Accessors

	/// <summary>
	/// The getters return the stored references as they are and do no null check; the constructor
	/// sets every field before they can be used.
	/// </summary>
	private SequenceRunner GetMainFrame() {
		return MainFrame;
	}

	/// <summary>
	/// The setters replace the field with no validation, so a null passed in is stored as null.
	/// </summary>
	private void SetMainFrame(SequenceRunner value) {
		MainFrame = value;
	}

	private ValSubmissionFrame GetSubmissionFrame() {
		return SubmissionFrame;
	}

	/// <summary>
	/// Assigned from the runner's GetSubmissionFrame result in the constructor.
	/// </summary>
	private void SetSubmissionFrame(ValSubmissionFrame value) {
		SubmissionFrame = value;
	}

	private EctdDocumentLocator GetContextFrame() {
		return ContextFrame;
	}

	/// <summary>
	/// Assigned from the runner's GetSubmissionObserver result in the constructor.
	/// </summary>
	private void SetContextFrame(EctdDocumentLocator value) {
		ContextFrame = value;
	}

	private ValSettingsFrame GetSettingsFrame() {
		return SettingsFrame;
	}

	/// <summary>
	/// Assigned from the runner's GetSettingsFrame result in the constructor, the last of the four
	/// fields to be filled.
	/// </summary>
	private void SetSettingsFrame(ValSettingsFrame value) {
		SettingsFrame = value;
	}
	#endregion
	#endregion
}
