using System;

namespace Prototype.Business.Model.Validate
{
    /// <summary>
    /// Request items and the element and attribute names of the folder and file XML of the viewer,
    /// as the client's TreeNode reads them: a folder is a "File" element (folder icon, a "Blank"
    /// placeholder child until drilled), a file a "Folder" element (its Size, an icon by extension).
    /// </summary>
    public static class _ECTDRequest
    {
        public const string ARGV_CVVIEWER = "ARGV_CVVIEWER";
        public const string AttribCachedURL = "AttribCachedURL";
        public const string AttribID = "AttribID";
        public const string AttribName = "Name";
        public const string AttribPath = "Key";
        public const string AttribRecurse = "is_file";
        public const string AttribSize = "Size";
        public const string EntryLeaf = "Blank";
        public const string NodeCVFile = "Folder";
        public const string NodeCVFolder = "File";
        public const string NodeCVSequence = "NodeCVSequence";
        public const string NodeFile = "NodeFile";
        public const string NodePath = "local_path";
    }
}
