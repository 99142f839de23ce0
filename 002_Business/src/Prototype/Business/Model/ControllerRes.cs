using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Failure texts of the validator controller.
    /// </summary>
    public static class ControllerRes
    {
        public const string InvalidNodeContent = "The request names an event or content the validator does not handle.";
    }
}
