using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Module column of the sign-in audit events.
    /// </summary>
    public static class EventType
    {
        public const string SIGN_IN_OUT = "SIGN_IN_OUT";
    }
}
