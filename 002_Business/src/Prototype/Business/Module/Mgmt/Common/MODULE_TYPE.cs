using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Module names of the module override list of the sign-in response.
    /// </summary>
    public static class MODULE_TYPE
    {
        public const string PUBLISHING = "PUBLISHING";
        public const string VALIDATION = "VALIDATION";
        public const string VIEWING = "VIEWING";
    }
}
