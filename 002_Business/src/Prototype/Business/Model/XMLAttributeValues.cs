using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Flag values written into navigation attributes.
    /// </summary>
    public static class XMLAttributeValues
    {
        public const string False = "False";
        public const string True = "True";
    }
}
