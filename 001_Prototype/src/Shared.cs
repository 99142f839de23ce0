using Prototype.Business.Model.Operation;

/// <summary>
/// Attribute names of the application, sequence, repository and role records the server lists,
/// each the name its writer uses (DSApplication, DSSubmission, the repository list, DSRole), and
/// the texts the lists show for a sequence's state and a role's type.
/// </summary>
internal sealed class Shared
{
	// Applications (DSApplication).
	public const string PropAppID = AppConstants.Application.COL_APPID;
	public const string PropAppName = AppConstants.Application.COL_APPNAME;
	public const string PropAppNumber = AppConstants.Application.COL_APPNUMBER;
	public const string PropRegion = AppConstants.Application.COL_REGION;

	// Sequences (DSSubmission) and their state in the builder.
	public const string PropSubNum = "seq_num";
	public const string PropSubDate = "SubDate";
	public const string PropWritable = "Writable";
	public const string PropLocked = "Locked";
	public const string PropFormStatus = "Status";
	public const string PropPosition = "Position";
	public const string PropErrorState = "Error";

	// Repositories.
	public const string PropRepoName = "name";
	public const string PropPath = "path";
	public const string PropActive = "active";

	// Roles (DSRole).
	public const string PropKey = "RoleID";
	public const string PropName = "RoleName";
	public const string PropRegulatory = "IsAdmin";
	public const string PropCreateDate = "BAGroupID";
	public const string PropPub = "ModulePub";
	public const string PropView = "ModuleView";
	public const string PropVal = "ModuleVal";
	public const string PropTool = "ModuleTools";

	// Shown state of a sequence (SequenceInfo).
	public const string xmlFormItemRequired = "Archived";
	public const string xmlFormItemLockedItem = "Locked";
	public const string xmlFormItemLocked = "Unlocked";
	public const string xmlFormItemWritable = "Read only";
	public const string ErrorState = "Not validated";
	public const string ValidationStatus = "Validated";
	public const string Space = " ";

	// Shown type of a role (RolePermission).
	public const string Regulatory = "Regulatory";
	public const string Applicant = "Applicant";
	public const string RoundedClose = ")";
	public const string TypeObserver = "Observer";

	// Leaf attributes the attribute editor treats apart (AttributeEditor).
	public const string FormType = "operation";
	public const string FormTypeInternalLink = "application-version";
	public const string FormTypeDDMMUnique = "ID";
	public const string FormTypeSEQUnique = "checksum";
	public const string FormTypeNoChangeUnique = "checksum-type";
	public const string FormTypeAutoGenClass = "modified-file";
	public const string FormTypeBulletinBoard = "xlink:href";
	public const string FormTypeSubType = "keywords";
	public const string FormTypeAutoGenTextVisualized = "(set when the sequence is built)";
	public const string FormTypeBulletinBoardDefaultText = "(the leaf's file)";
	public const string SubNoNewText = "md5";
	public const string TypeApplication = "m1";
	public const string TypeModule = "m2";
}
