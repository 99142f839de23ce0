using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Names of the system administrator and of the alert mail service.
    /// </summary>
    public static class InfoString
    {
        public const string ADMIN = "ADMIN";
        public const string CHECK_ALERT_MGMT = "CHECK_ALERT_MGMT";
    }
}
