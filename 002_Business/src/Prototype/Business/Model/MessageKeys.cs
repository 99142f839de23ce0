using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Failure codes of the general read requests.
    /// </summary>
    public static class MessageKeys
    {
        public const string APP_DEACTIVATED = "APP_DEACTIVATED";
        public const string APP_DEACTIVATED_HELP = "APP_DEACTIVATED_HELP";
        public const string INVALID_APP_PATH = "INVALID_APP_PATH";
        public const string INVALID_APP_PATH_HELP = "INVALID_APP_PATH_HELP";
        public const string INVALID_APP_PATH_M = "INVALID_APP_PATH_M";
        public const string INVALID_OPENMNG_APPID = "INVALID_OPENMNG_APPID";
        public const string INVALID_REGION_FOR_OPENMNG = "INVALID_REGION_FOR_OPENMNG";
        public const string INVALID_REGION_FOR_OPENMNG_HELP2 = "INVALID_REGION_FOR_OPENMNG_HELP2";
        public const string INVALID_REPO_ID = "INVALID_REPO_ID";
        public const string INVALID_SEQUENCE_NO = "INVALID_SEQUENCE_NO";
        public const string INVALID_SEQUENCE_NO_HELP = "INVALID_SEQUENCE_NO_HELP";
        public const string INVALID_SEQUENCE_NO_HELP2 = "INVALID_SEQUENCE_NO_HELP2";
        public const string PATH_INVALID = "PATH_INVALID";
        public const string PATH_INVALID_HELP = "PATH_INVALID_HELP";
        public const string PATH_INVALID_IN = "PATH_INVALID_IN";
        public const string PATH_INVALID_IN_APP = "PATH_INVALID_IN_APP";
        public const string PATH_INVALID_IN_HELP = "PATH_INVALID_IN_HELP";
        public const string PATH_INVALID_IN_HELP_APP = "PATH_INVALID_IN_HELP_APP";
        public const string VALUE_INVALID = "VALUE_INVALID";
        public const string VALUE_INVALID_HELP = "VALUE_INVALID_HELP";
    }
}
