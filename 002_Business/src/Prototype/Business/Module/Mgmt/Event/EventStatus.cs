using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Status column of the sign-in audit events.
    /// </summary>
    public static class EventStatus
    {
        public const string SUCCESS = "SUCCESS";
    }
}
