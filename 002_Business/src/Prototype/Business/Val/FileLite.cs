using System;

namespace Prototype.Business.Val
{
    /// <summary>
    /// A leaf's file: its resolved path, whether it exists and its length in bytes.
    /// </summary>
    public class FileLite
    {
        public bool exists = false;

        public String FilePath = string.Empty;

        public long FileLength = 0;
    }
}
