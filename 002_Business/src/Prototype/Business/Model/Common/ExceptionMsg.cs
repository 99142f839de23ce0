using System;

namespace Prototype.Business.Model.Common
{
    /// <summary>
    /// Failure texts of the process controllers.
    /// </summary>
    public static class ExceptionMsg
    {
        public const string eMsg001 = "eMsg001";
        public const string eMsg021 = "eMsg021";
        public const string eMsg033 = "eMsg033";
        public const string eMsg037 = "eMsg037";
        public const string eMsg045 = "eMsg045";
        public const string eMsg110 = "eMsg110";
        public const string eMsg111 = "eMsg111";
        public const string eMsg112 = "eMsg112";
        public const string eMsg249 = "eMsg249";
        public const string eName005 = "eName005";
        public const string eName006 = "eName006";
        public const string eName009 = "eName009";
        public const string eName010 = "eName010";
        public const string eName011 = "eName011";
        public const string eName012 = "eName012";
        public const string eName013 = "eName013";
        public const string eName014 = "eName014";
    }
}
