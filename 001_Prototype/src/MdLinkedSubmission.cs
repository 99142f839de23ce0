using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

/// <summary>
/// The submission a workspace tab shows, read from the response of the request that opened it
/// (the keys SequenceBasicDbInfo.IncludeSubmissionInfoInResponse writes), and the mode it was
/// opened in.
/// </summary>
public sealed class MdLinkedSubmission
{
	public const string ModeViewer = "Viewer";
	public const string ModeValidator = "Validator";
	public const string ModePublisher = "Publisher";
	public const string ModeNotification = "Notification";

	private string remarks;

	public MdLinkedSubmission(string mode, ResponseReader response)
	{
		Mode = mode;
		AppID = response.GetAttributeValue(Constants.QueryResult.ApplicationProduct) ?? string.Empty;
		AppName = response.GetAttributeValue(Constants.QueryResult.ApplicationSubType) ?? string.Empty;
		AppNumber = response.GetAttributeValue(Constants.QueryResult.ApplicationType) ?? string.Empty;
		AppRelativePath = response.GetAttributeValue(Constants.QueryResult.DirectoryPath) ?? string.Empty;
		RegCode = response.GetAttributeValue(Constants.QueryResult.Region) ?? string.Empty;
		RepoID = response.GetAttributeValue(Constants.QueryResult.RepositoryID) ?? string.Empty;
		RepoName = response.GetAttributeValue(Constants.QueryResult.RepositoryName) ?? string.Empty;
		FolderPathRepository = response.GetAttributeValue(Constants.QueryResult.RepositoryDirectory) ?? string.Empty;
		FolderPathApplication = response.GetAttributeValue(Constants.QueryResult.ApplicationDirectory) ?? string.Empty;
		SubNumber = response.GetAttributeValue(Constants.QueryResult.SequenceNumber) ?? string.Empty;
		FolderPathSequence = response.GetAttributeValue(Constants.QueryResult.SequenceDirectory) ?? string.Empty;
		AppFolderName = PathOptions.GetLowestPathEntry(FolderPathApplication);
		// A folder opened from disk has no application record, so no application id.
		IsLocalExternalSubmission = TextOption.IsEmpty(AppID);
		remarks = response.GetAttributeValue(FldHdr.FLD_REMARKS);
	}

	/// <summary>
	/// One key per submission and mode: a tab with the same key is the same tab.
	/// </summary>
	public string Key
	{
		get { return Mode + "|" + FolderPathSequence.ToLower(); }
	}

	public string Mode { get; private set; }
	public string AppID { get; private set; }
	public string AppName { get; private set; }
	public string AppNumber { get; private set; }
	public string AppFolderName { get; private set; }
	public string AppRelativePath { get; private set; }
	public string SubNumber { get; private set; }
	public string RegCode { get; private set; }
	public string RepoID { get; private set; }
	public string RepoName { get; private set; }
	public string FolderPathRepository { get; private set; }
	public string FolderPathApplication { get; private set; }
	public string FolderPathSequence { get; private set; }
	public bool IsLocalExternalSubmission { get; private set; }
	public string TempIchDtdVersion { get; set; }
	public string TempRegDtdVersion { get; set; }
	public string TempStfDtdVersion { get; set; }

	/// <summary>
	/// A copy of this submission, kept apart from the tab's own (as when a node is copied).
	/// </summary>
	public MdLinkedSubmission Clone()
	{
		return (MdLinkedSubmission)MemberwiseClone();
	}

	public bool IsViewer()
	{
		return TextOption.TextEquals(Mode, ModeViewer);
	}

	public bool IsValidator()
	{
		return TextOption.TextEquals(Mode, ModeValidator);
	}

	public bool IsPublisher()
	{
		return TextOption.TextEquals(Mode, ModePublisher);
	}

	public bool IsNotification()
	{
		return TextOption.TextEquals(Mode, ModeNotification);
	}

	/// <summary>
	/// True when the request that opened the tab was the reload after a submission.
	/// </summary>
	public bool IsRefreshTOC()
	{
		return TextOption.TextEquals(remarks, TerminologyCommon.INFO_SUBMITTED);
	}
}
