namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Keys of the record id and the active flag in the application requests.
    /// </summary>
    public static class ModelAttribute
    {
        public const string RecordID = "pk";
        public const string IsActive = "slctActive";
    }
}
