/*
 * Holds one static string setting, DB_CONNECTION_URL_DOC, shared process-wide and empty at start.
 */
using Prototype.Business.Model.Lib;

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
