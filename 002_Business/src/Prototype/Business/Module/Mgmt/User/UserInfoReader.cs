using System;
using System.Collections.Generic;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Data.SysUser;

namespace Prototype.Business.Module.Mgmt.User
{
    /// <summary>
    /// Reads what the administration and sign-in requests report about users of a data store.
    /// </summary>
    public class UserInfoReader
    {
        public const string PROP_LAST_ACCESSED_PAGE = "LastAccessedPage";

        private IDatabase database = null;
        private string userID = null;

        public UserInfoReader(IDatabase databaseImpl, string userID)
        {
            this.database = databaseImpl;
            this.userID = userID;
        }

        /// <summary>
        /// The number of sessions that are active now.
        /// </summary>
        public string GetUserCount()
        {
            DSUserActivity activity = new DSUserActivity(database);
            List<DSUserActivity> sessions = activity.LoadAllActiveSessions();
            return sessions.Count.ToString();
        }

        /// <summary>
        /// The page the user last worked in, kept in the user's settings; empty when none is kept.
        /// </summary>
        public string GetLastAccessPageURL()
        {
            DSUserSettings settings = new DSUserSettings(database);
            List<DSUserSettings> list = settings.LoadAllSettingsByUser(userID);
            for (int i = 0; i < list.Count; i++)
            {
                if (TextOption.TextEquals(list[i].PropName, PROP_LAST_ACCESSED_PAGE))
                    return list[i].PropValue;
            }
            return string.Empty;
        }
    }
}
