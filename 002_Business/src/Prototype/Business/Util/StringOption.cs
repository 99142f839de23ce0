using System;

namespace Prototype.Business
{
    /// <summary>
    /// Event of the request the submission template reader makes for itself.
    /// </summary>
    public static class StringOption
    {
        public const string SESSION_ID = "SESSION_ID";
    }
}
