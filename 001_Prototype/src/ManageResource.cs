namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// Keys of the navigation, repository and folder values in the create and edit application
    /// requests, joined to the server by the stored column; and the property the navigation lists
    /// show.
    /// </summary>
    public static class ManageResource
    {
        public const string ProductFamilyID = "slctIndication";
        public const string ProductID = "slctRepo";
        public const string IndicationID = "slctProdFamily";
        public const string RepositoryID = "slctProd";
        public const string Path = "cboxCreateFolder";

        public const string DisplayMemberName = "Name";
    }
}
