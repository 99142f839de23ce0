using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Subjects of system messages.
    /// </summary>
    public static class ServiceSubject
    {
        public const string LOGIN_FAILED_ATTEMPTS_EXCEEDED = "Failed sign-in attempts exceeded";
    }
}
