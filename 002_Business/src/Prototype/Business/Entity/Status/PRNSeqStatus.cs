using System;

namespace Prototype.Business.Entity.Status
{
    /// <summary>
    /// Row states of the sequence list saved by the sequence manager.
    /// </summary>
    public static class PRNSeqStatus
    {
        public const string PRN_SEQ_DELETE = "PRN_SEQ_DELETE";
        public const string PRN_SEQ_MODIFIED = "PRN_SEQ_MODIFIED";
        public const string PRN_SEQ_NEW = "PRN_SEQ_NEW";
    }
}
