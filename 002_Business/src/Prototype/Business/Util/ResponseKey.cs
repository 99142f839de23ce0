using System;

namespace Prototype.Business
{
    /// <summary>
    /// Failure code and text of the submission template reader.
    /// </summary>
    public static class ResponseKey
    {
        public const string StatusXpath = "StatusXpath";
        public const string IchModuleLoadingError = "The ICH template could not be loaded: ";
    }
}
