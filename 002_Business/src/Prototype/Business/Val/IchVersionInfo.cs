using System;

namespace Prototype.Business.Val
{
    /// <summary>
    /// The ICH version, region code and regional version a submission's backbone declares.
    /// </summary>
    internal class IchVersionInfo
    {
        private String ichVersion;
        private String regionCode;
        private String regVersion;

        public IchVersionInfo(String ichVersion, String regionCode, String regVersion)
        {
            this.ichVersion = ichVersion;
            this.regionCode = regionCode;
            this.regVersion = regVersion;
        }
    }
}
