using Prototype.Business.Model;
using Prototype.Business.Model.Common;
using Prototype.Business.Module.Mgmt.Common;

/// <summary>
/// Events and fields of the re-sign-in and statistics requests, each the name the server reads
/// or writes for it.
/// </summary>
internal sealed class OperationRequest
{
	public static readonly string LOGIN = StringTable.zd(1595436633);
	public const string GET_STATISTICS = EventName.LOAD_STATISTICAL_DATA;

	public sealed class LoginInfo
	{
		public const string PASSWORD = RequestVars.U_USER_AUTH_PASSWORD;
		public const string SESSION_ID = ResponseVars.P_ACTIVITY_ID;
		public const string USER_NAME = RequestVars.U_USER_AUTH_USERNAME;
		public const string ORIGINAL_ACTION = "ORIGINAL_ACTION";
		public const string ORIGINAL_ACTION_RELOGIN = "RELOGIN";
	}

	/// <summary>
	/// The summary row's caption, and the root attributes of eCTDSeqStatisticalData's result.
	/// </summary>
	public sealed class STATISTICS
	{
		public const string SUM_TOTAL = "Total";
		public const string SUM_OF_FILE = "fileCnt";
		public const string SUM_OF_TIME_STAMP = "folderCnt";
		public const string SUM_TOTAL_FILE_SIZE = "fileSize";
	}
}
