using System;

namespace Prototype.Business.Model.Validate
{
    /// <summary>
    /// Request items and the element and attribute names of the folder and file XML of the viewer.
    /// </summary>
    public static class _ECTDRequest
    {
        public const string ARGV_CVVIEWER = "ARGV_CVVIEWER";
        public const string AttribCachedURL = "AttribCachedURL";
        public const string AttribID = "AttribID";
        public const string AttribName = "AttribName";
        public const string AttribPath = "AttribPath";
        public const string AttribRecurse = "is_file";
        public const string AttribSize = "AttribSize";
        public const string EntryLeaf = "EntryLeaf";
        public const string NodeCVFile = "NodeCVFile";
        public const string NodeCVFolder = "NodeCVFolder";
        public const string NodeCVSequence = "NodeCVSequence";
        public const string NodeFile = "NodeFile";
        public const string NodePath = "local_path";
    }
}
