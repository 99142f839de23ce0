using System;

namespace Prototype.Business.Module.Mgmt.Event
{
    /// <summary>
    /// Message types of system messages.
    /// </summary>
    public static class MessageEvent
    {
        public const string SYSTEM_MESSAGE = "SYSTEM_MESSAGE";
    }
}
