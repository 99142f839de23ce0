/*
 * Builds the objects and connection strings used to reach the database. GetMSAccessConnectionURL
 * turns a file path into an OLE DB connection string. GetDatabaseInstance combines that string
 * with the user session to create an ImplementMSAccess object.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Transport;

namespace Prototype.Data
{
    public class DatabaseFactory
    {
        public DatabaseFactory()
        {
        }

        public static IDatabase GetDatabaseInstance(UserSessionInfo info, DatabaseProvider provider, string connectionURL)
        {
            // For any provider other than MicrosoftAccess the method returns null, so callers must
            // check the result.
            IDatabase obj = null;

            if (provider == DatabaseProvider.MicrosoftAccess)
            {
                obj = new ImplementMSAccess(info, connectionURL);
            }

            return obj;
        }

        public static string GetMSAccessConnectionURL(string databasePath)
        {
            string accessConnectionURL = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + databasePath + ";Persist Security Info=True;Jet OLEDB:Database Password=";
            accessConnectionURL += ";";  //INFO; As it is a dynamic string it needs to be terminated with semicolon
            return accessConnectionURL;
        }
    }
}
