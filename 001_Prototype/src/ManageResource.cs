namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Keys of the navigation, repository and folder values in the create and edit application
    /// requests, joined to the server by the stored column; and the property the navigation lists
    /// show.
    /// </summary>
    public static class ManageResource
    {
        public const string Type = "slctIndication";
        public const string CreatedBy = "slctRepo";
        public const string Image = "slctProdFamily";
        public const string AG__ImageRepoPath = "slctProd";
        public const string Path = "cboxCreateFolder";

        public const string DisplayMemberName = "Name";
    }
}
