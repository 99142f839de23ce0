namespace Prototype
{
    /// <summary>
    /// Flag values sent by the role dialog; they are read back with bool.Parse.
    /// </summary>
    public static class Resources
    {
        public const string CONST_YES = "True";
        public const string CONST_NO = "False";
    }
}
