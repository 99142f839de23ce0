using System;
using Prototype.Business.Model.Lib;

namespace Prototype.Business
{
    /// <summary>
    /// Element and attribute names and values of the eCTD backbone that the clean-up reads and writes.
    /// </summary>
    public static class ICTD_R31
    {
        public static class e_NodeNames
        {
            public const string CTD = "ectd:ectd";
            public const string extended_element_folder = "util";
            public const string leaf = "leaf";
        }
        public static class e_AttrNames
        {
            public const string Operation = "operation";
            public const string Path = "processName";
            public const string Title = "triggererFormTitle";
            public const string checksum = "checksum";
            public static readonly string href = Xlink.HREF_SIMP;
            public const string relPath = "applicationType";
        }
        public static class e_AttrValues
        {
            public const string delete = "delete";
            public const string relPath = "file";
        }
    }
}
