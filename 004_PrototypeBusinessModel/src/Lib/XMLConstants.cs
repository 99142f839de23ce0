namespace Prototype.Business.Model.Lib
{
    /// <summary>Names of the property elements that XMLPropertyReader and XMLPropertyWriter read and write.</summary>
    public static class XMLTag
    {
        public const string PROPERTY = "property";
        public const string ATT_NAME = "name";
        public const string VALUE = "value";
    }

    /// <summary>The XLink namespace the eCTD backbone uses for leaf links.</summary>
    public static class XMLConstants
    {
        public const string XLINK_PRE = "xlink";
        public const string XLINK_URI = "http://www.w3.org/1999/xlink";
    }

    /// <summary>XLink attribute names: the local name, and the prefixed name as it is read.</summary>
    public static class Xlink
    {
        public const string HREF = "href";
        public const string HREF_SIMP = "xlink:href";
    }

    /// <summary>eCTD backbone element names.</summary>
    public static class XMLNode
    {
        public const string TITLE = "title";
        public const string OPERATION = "operation";
        public const string CONDITION = "condition";
    }
}
