namespace Prototype
{
    /// <summary>
    /// Error codes of failed requests that a window tells apart; codes are compared in upper case.
    /// </summary>
    public static class TransportMessages
    {
        public const string INVALID_ACCESS_USER_DATA = "INVALID_ACCESS_USER_DATA";
    }
}
