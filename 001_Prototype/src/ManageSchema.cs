namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Event names of the application requests.
    /// </summary>
    public static class ManageSchema
    {
        public const string Application = "btnADD";
    }
}
