using Prototype.Business.Model.Data;
using Prototype.Data.SysUser;

namespace Prototype.Data.SysAdmin
{
    /// <summary>
    /// The session settings of the common database (the SysAdmins sign-in), read from its
    /// settings table the same way as a data store's.
    /// </summary>
    public class CommonSessionSettings : DatastoreSessionSettings
    {
        public CommonSessionSettings(IDatabase databaseImpl)
            : base(databaseImpl)
        {
        }
    }
}
