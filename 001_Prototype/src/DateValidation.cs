namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Key of the publishing note sent with an application record.
    /// </summary>
    public static class DateValidation
    {
        public const string PublishNote = "publishkey";
    }
}
