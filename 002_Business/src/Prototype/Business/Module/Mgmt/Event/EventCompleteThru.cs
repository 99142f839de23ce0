using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Object column of the password audit event.
    /// </summary>
    public static class EventCompleteThru
    {
        public const string SIGN_PW = "SIGN_PW";
    }
}
