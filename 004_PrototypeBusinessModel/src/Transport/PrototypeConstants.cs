namespace Prototype.Business.Model.Transport
{
    /// <summary>Values the transport writes and compares.</summary>
    public static class PrototypeConstants
    {
        // bool.ToString() of true, as RequestGenerator sends the override flag.
        public const string TRUE = "True";
        public const string SUCCESS = "SUCCESS";
        public const string FAILURE = "FAILURE";
        // The client type the sign-in records for the server and desktop editions.
        public const string APPID_FULLUSER = "FULLUSER";
        public const string APPID_OPENSOURCE = "OPENSOURCE";
    }
}
