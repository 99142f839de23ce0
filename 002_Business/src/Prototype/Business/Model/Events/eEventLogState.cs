using System;

namespace Prototype.Business.Model.Events
{
    /// <summary>
    /// States written into the module column of an audit event.
    /// </summary>
    public static class eEventLogState
    {
        public const string EL_STATE_DONE = "EL_STATE_DONE";
    }
}
