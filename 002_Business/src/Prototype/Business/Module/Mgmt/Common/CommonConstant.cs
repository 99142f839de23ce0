using System;

namespace Prototype.Business.Module.Mgmt.Common
{
    /// <summary>
    /// Flag values written into the sign-in response.
    /// </summary>
    public static class CommonConstant
    {
        public const string NO = "NO";
        public const string NULL = "<NULL>";
        public const string YES = "YES";
    }
}
