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
        public const string version = "version";
        public const string path = "path";

        // folder entry attributes
        public const string name = "name";
        public const string type = "type";
        public const string sub = "sub";
    }
}
