using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Element names of the navigation tree.
    /// </summary>
    public static class XmlElements
    {
        public const string APP = "APP";
        public const string App = "App";
        public const string Indication = "Indication";
        public const string Prod = "Prod";
        public const string Product = "Product";
        public const string ProductF = "ProductF";
        public const string RappInfo = "RappInfo";
    }
}
