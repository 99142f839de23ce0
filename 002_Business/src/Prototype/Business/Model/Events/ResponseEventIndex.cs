using System;

namespace Prototype.Business.Model.Events
{
    /// <summary>
    /// Failure codes of the administration delete requests.
    /// </summary>
    public static class ResponseEventIndex
    {
        public const string RES_RECORD_NOT_FOUND = "RES_RECORD_NOT_FOUND";
        public const string RES_RELATED_RECORDS = "RES_RELATED_RECORDS";
    }
}
