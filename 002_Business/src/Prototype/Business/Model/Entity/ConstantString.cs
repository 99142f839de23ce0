using System;

namespace Prototype.Business.Model.Entity
{
    /// <summary>
    /// Generic event of the delete controllers.
    /// </summary>
    public static class ConstantString
    {
        public const string DELETE = "DELETE";
    }
}
