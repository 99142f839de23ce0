using System.Collections.Generic;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// The receivers of messages (table DSMessageUser).
    /// </summary>
    public class DSMessageUser
    {
        public DSMessageUser(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        /// <summary>
        /// Marks one message read for one of its receivers.
        /// </summary>
        public int UpdateReadStatus(string messageID, string userID)
        {
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("IsRead", TextOption.GetStringFromBool(true)));
            parameterList.Add(new DatabaseParameter("MessageID", messageID));
            parameterList.Add(new DatabaseParameter("UserID", userID));
            return m_databaseImpl.Execute("update DSMessageUser set IsRead = ? where MessageID = ? and UserID = ?", parameterList);
        }

        IDatabase m_databaseImpl = null;
    }

    /// <summary>
    /// Reads the highest number given so far to a counted record.
    /// </summary>
    public class DSIdGenerator
    {
        public DSIdGenerator(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public int GetMaxCounter(enmDSIdCounterField field)
        {
            string value = m_databaseImpl.GetTableDataColumn("select max(MessageCounter) from DSMessage", new List<DatabaseParameter>());
            return TextOption.GetIntFromText(value);
        }

        IDatabase m_databaseImpl = null;
    }
}
