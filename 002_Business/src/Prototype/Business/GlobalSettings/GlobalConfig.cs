using Prototype.Business.Model.Lib;
//REMOVED using Prototype.Business.Model.Lib.RegionHandler;
//REMOVED using Prototype.Business.Model.Logging;

namespace Prototype.Business.GlobalSettings
{
    public class GlobalConfig
    {
        public GlobalConfig()
        {

        }

        public static string DB_CONNECTION_URL_DOC = string.Empty;
    }
}
