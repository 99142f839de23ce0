namespace Prototype.Business.Model.State
{
    /// <summary>
    /// Event and keys of the repository folder browse request, and the attributes of the folder
    /// entries it returns.
    /// </summary>
    public static class ServiceConsts
    {
        public const string browseapp = "browseapp";

        // request keys
        public const string repo = "repo";
        public const string version = "PATH";
        public const string path = "PREFIX";

        // folder entry attributes
        public const string name = "favName";
        public const string type = "ECTD_APP_FOLDER";
        public const string sub = "RECORDCOUNT";
    }
}
