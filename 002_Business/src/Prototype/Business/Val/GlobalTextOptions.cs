using System;

namespace Prototype.Business
{
    /// <summary>
    /// Region codes of a submission: the name of its regional folder, upper case, without hyphens.
    /// </summary>
    public static class GlobalTextOptions
    {
        public const string CodeRegionARGENTINA = "AR";
        public const string CodeRegionAUSTRALIA = "AU";
        public const string CodeRegionBRAZIL = "BR";
        public const string CodeRegionCANADA = "CA";
        public const string CodeRegionEUROPE = "EU";
        public const string CodeRegionJAPAN = "JP";
    }
}
