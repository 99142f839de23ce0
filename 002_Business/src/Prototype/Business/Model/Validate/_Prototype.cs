using System;

namespace Prototype.Business.Model.Validate
{
    /// <summary>
    /// Texts of the viewer when a sequence cannot be shown, and of the console progress queue.
    /// </summary>
    public static class _Prototype
    {
        public const string PDFlCalculateMD5 = "Calculating MD5: ";
        public const string PDFlValidate = "Validating: ";
        public const string RefreshToErrorSuggestion = "Refresh the sequence after correcting the error.";
        public const string eCTD_ErrorNoValidBackbone = "No valid backbone was found.";
        public const string eCTD_ErrorNoValidBackboneM1 = "No valid regional backbone was found in sequence ";
        public const string eCTD_ErrorValidateICHNoM1Leaf = "The ICH backbone has no leaf for the regional backbone in sequence ";
        public const string eCTD_ErrorValidateICHNotMatch = "The ICH backbone does not match in sequence ";
        public const string eCTD_ErrorValidateICHValidate_NotVal = "The ICH backbone is not valid in sequence ";
        public const string eCTD_ErrorValidateRegionalFileCount = "The number of regional backbones is wrong in sequence ";
        public const string eCTD_ErrorValidateRegionalNotMatch = "The regional backbone does not match in sequence ";
        public const string eCTD_ErrorValidateRegionalValidate_NotVal = "The regional backbone is not valid in sequence ";
        public const string eCTD_InvalidFileStructure = "The file structure of the submission is not valid. ";
        public const string eCTD_MissingRequestedFile = "A requested file is missing.";
        public const string eCTD_ProcessBackBoneException = "An error occurred while processing the backbone of sequence ";
    }
}
