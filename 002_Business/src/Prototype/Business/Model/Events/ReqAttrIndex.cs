using System;

namespace Prototype.Business.Model.Events
{
    /// <summary>
    /// Request items of the administration delete requests.
    /// </summary>
    public static class ReqAttrIndex
    {
        public const string GENERIC_GID = "ID";
    }
}
