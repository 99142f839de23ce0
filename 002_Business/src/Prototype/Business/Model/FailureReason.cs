using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Failure codes of the publisher special requests.
    /// </summary>
    public static class FailureReason
    {
        public const string FORBIDDEN = "FORBIDDEN";
        public const string RECORD_NOT_FOUND = "RECORD_NOT_FOUND";
    }
}
