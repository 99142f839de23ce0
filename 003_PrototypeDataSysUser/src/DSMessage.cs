using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access record for one message (DSMessage) as one user receives it (DSMessageUser: one
    /// row per receiving user, with the user's read flag). The same type loads the list.
    /// </summary>
    public class DSMessage
    {
        private IDatabase m_databaseImpl = null;

        public DSMessage(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public string MessageID { get; set; }
        public int MessageCounter { get; set; }
        public string MessageType { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string UserName { get; set; }
        public DateTime? ActivityTime { get; set; }
        public string EntityType { get; set; }
        public string EntityID { get; set; }
        public string EntityInfo { get; set; }
        public bool Read { get; set; }

        /// <summary>
        /// The messages the user received and has not deleted, newest first.
        /// </summary>
        public List<DSMessage> LoadRecords(string userID)
        {
            List<DSMessage> list = new List<DSMessage>();
            string query = "select m.*, u.IsRead from DSMessage m inner join DSMessageUser u on m.MessageID = u.MessageID " +
                           "where u.UserID = ? order by m.MessageCounter desc";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("UserID", userID));
            DataTable dataTable = m_databaseImpl.GetTableData(query, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    DSMessage record = new DSMessage(m_databaseImpl);
                    record.MessageID = (row["MessageID"] ?? string.Empty).ToString();
                    record.MessageCounter = TextOption.GetIntFromText((row["MessageCounter"] ?? string.Empty).ToString());
                    record.MessageType = (row["MessageType"] ?? string.Empty).ToString();
                    record.Subject = (row["Subject"] ?? string.Empty).ToString();
                    record.MessageBody = (row["MessageBody"] ?? string.Empty).ToString();
                    record.UserName = (row["UserName"] ?? string.Empty).ToString();
                    record.ActivityTime = m_databaseImpl.ToDateTimeObject((row["ActivityTime"] ?? string.Empty).ToString());
                    record.EntityType = (row["EntityType"] ?? string.Empty).ToString();
                    record.EntityID = (row["EntityID"] ?? string.Empty).ToString();
                    record.EntityInfo = (row["EntityInfo"] ?? string.Empty).ToString();
                    record.Read = TextOption.GetBoolFromString((row["IsRead"] ?? string.Empty).ToString());
                    list.Add(record);
                }
            }
            return list;
        }

        /// <summary>
        /// Stores one message, numbered one above the highest message so far, for every user in
        /// toUsers, unread. Returns the rows written.
        /// </summary>
        public int InsertRecord(string messageType, string subject, string messageBody, List<string> toUsers, string createdUser,
                                string entityType, string entityID, string entityInfo)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();
            string messageID = TextOption.Get34BitGUID();
            int counter = TextOption.GetIntFromText(m_databaseImpl.GetTableDataColumn("select max(MessageCounter) from DSMessage", new List<DatabaseParameter>())) + 1;

            string query = "insert into DSMessage (MessageID, MessageCounter, MessageType, Subject, MessageBody, UserName, ActivityTime, EntityType, EntityID, EntityInfo) " +
                           "values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("MessageID", messageID));
            parameterList.Add(new DatabaseParameter("MessageCounter", counter.ToString()));
            parameterList.Add(new DatabaseParameter("MessageType", messageType));
            parameterList.Add(new DatabaseParameter("Subject", subject));
            parameterList.Add(new DatabaseParameter("MessageBody", messageBody));
            parameterList.Add(new DatabaseParameter("UserName", createdUser));
            parameterList.Add(new DatabaseParameter("ActivityTime", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("EntityType", entityType));
            parameterList.Add(new DatabaseParameter("EntityID", entityID));
            parameterList.Add(new DatabaseParameter("EntityInfo", entityInfo));
            int val = m_databaseImpl.Execute(query, parameterList);

            for (int i = 0; i < toUsers.Count; i++)
            {
                List<DatabaseParameter> userParameterList = new List<DatabaseParameter>();
                userParameterList.Add(new DatabaseParameter("MessageID", messageID));
                userParameterList.Add(new DatabaseParameter("UserID", toUsers[i]));
                userParameterList.Add(new DatabaseParameter("IsRead", TextOption.GetStringFromBool(false)));
                val += m_databaseImpl.Execute("insert into DSMessageUser (MessageID, UserID, IsRead) values (?, ?, ?) ", userParameterList);
            }
            return val;
        }
    }
}
