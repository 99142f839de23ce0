using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Failure texts of the general read controller.
    /// </summary>
    public static class ErrorMessages
    {
        public const string INVALID_REGION_FOR_OPENMNG_HELP = "INVALID_REGION_FOR_OPENMNG_HELP";
        public const string UNKNOWN_REQUEST_TYPE = "UNKNOWN_REQUEST_TYPE";
    }
}
