using System;

namespace Prototype.Business.Model.Common
{
    /// <summary>
    /// Datastore type and failure code of the config process controller.
    /// </summary>
    public static class SysConstants
    {
        public const string eSave = "eSave";
        public const string eWorkspace = "Yes";
    }
}
