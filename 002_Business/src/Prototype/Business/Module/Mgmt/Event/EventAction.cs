using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Event column of the sign-in audit events.
    /// </summary>
    public static class EventAction
    {
        public const string SIGN_IN = "SIGN_IN";
        public const string SIGN_OUT = "SIGN_OUT";
        public const string SIGN_PASSWORD = "SIGN_PASSWORD";
    }
}
