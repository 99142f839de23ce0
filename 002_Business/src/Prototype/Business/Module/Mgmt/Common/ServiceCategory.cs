using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Categories of system messages.
    /// </summary>
    public static class ServiceCategory
    {
        public const string SYSTEM_SERVICE = "SYSTEM_SERVICE";
    }
}
