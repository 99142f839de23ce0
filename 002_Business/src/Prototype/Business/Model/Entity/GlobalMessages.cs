using System;

namespace Prototype.Business.Model.Entity
{
    /// <summary>
    /// Failure texts shared by the controllers.
    /// </summary>
    public static class GlobalMessages
    {
        public const string PROCESS_NOTFOUND = "PROCESS_NOTFOUND";
    }
}
