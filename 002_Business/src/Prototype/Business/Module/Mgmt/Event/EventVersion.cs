using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Remarks column of the sign-in audit events.
    /// </summary>
    public static class EventVersion
    {
        public const string ACTIVITY_VERSION = "ACTIVITY_VERSION";
    }
}
