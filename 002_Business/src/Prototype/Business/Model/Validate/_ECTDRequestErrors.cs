using System;

namespace Prototype.Business.Model.Validate
{
    /// <summary>
    /// Failure codes of the viewer requests.
    /// </summary>
    public static class _ECTDRequestErrors
    {
        public const string REQUEST_FileSystemError = "REQUEST_FileSystemError";
    }
}
