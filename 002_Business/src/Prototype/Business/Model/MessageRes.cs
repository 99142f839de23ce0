using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Failure code and hint when the validation criteria template cannot be loaded.
    /// </summary>
    public static class MessageRes
    {
        public const string Err_LoadValidationCriteriaFile = "Err_LoadValidationCriteriaFile";
        public const string Err_LoadValidationCriteriaFile_Hint = "The validation criteria file could not be loaded.";
    }
}
