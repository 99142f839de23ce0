using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Texts of system messages.
    /// </summary>
    public static class ServiceMessage
    {
        public const string LOGIN_FAILED_ATTEMPTS_EXCEEDED_DET = "The number of failed sign-in attempts for a user exceeded the allowed count.";
    }
}
