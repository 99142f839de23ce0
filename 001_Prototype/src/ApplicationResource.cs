namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Keys of an application record in the create and edit application requests. The server
    /// stores the request values by position, so each key is the one whose stored column holds
    /// that value.
    /// </summary>
    public static class ApplicationResource
    {
        public const string RegionCode = "txtAppName";
        public const string AppName = "txtAppNumber";
        public const string AppNumber = "txtPGPath";
        public const string AppID = "pk";

        // the property a repository entry shows
        public const string Name = "Text";
    }
}
