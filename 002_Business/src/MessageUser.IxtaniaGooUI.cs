using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;

using Prototype.Data.SysUser;

internal sealed class MessageRepository
{
    IDatabase dbClient = null;

    public MessageRepository (IDatabase siteDB)
    {
        this.dbClient = siteDB;
    }   // end constructor ()

    public int InsertMessage (string messageText, string clientName, string subject)
    {
        DSIdGenerator idGenerator = new DSIdGenerator (this.dbClient);
        DateTime currTime = DateTime.Now.ToUniversalTime();

        string exec = RallaNorSQLFetcher.SELECT (enmRallaNorSQL.MessageDSMessage);
        // The new identifier is one more than the current maximum counter.
        int persistentID = idGenerator.GetMaxCounter (enmDSIdCounterField.DS_MESSAGE_COUNTER) + 1;

        List<DatabaseParameter> queryParams = new List<DatabaseParameter> ();
        queryParams.Add (new DatabaseParameter ("MessageID", persistentID.ToString()));
        queryParams.Add (new DatabaseParameter ("MessageCounter", persistentID.ToString()));
        queryParams.Add (new DatabaseParameter ("ActivityTime", currTime, DatabaseParamType.TimeStamp));
        queryParams.Add (new DatabaseParameter ("Subject", subject));
        queryParams.Add (new DatabaseParameter ("MessageBody", messageText));
        queryParams.Add (new DatabaseParameter ("UserName", clientName));
        DSMessageUser msgUser = new DSMessageUser (this.dbClient);
        int rowCount = 0;
        try
        {
            this.dbClient.StartTransaction ();
            rowCount = this.dbClient.Execute (exec, queryParams);
            this.dbClient.CommitTransaction ();
        }
        catch (Exception ex)
        {
            this.dbClient.RollbackTransaction ();
        }   // end try
        return rowCount;
    }   // end function: InsertMessage ()

    #region Data Model Setters
    public int InsertMessages (List<string> messageTexts, string clientName, string subject)
    {
        DSMessageUser messenger = new DSMessageUser (this.dbClient);
        int counter=0;
        try
        {
            this.dbClient.StartTransaction ();
            for (int ix1=0; ix1 < messageTexts.Count; ix1++)
            {
                string messageText = messageTexts[ix1];
                string adminRole = RallaNorSQLFetcher.SELECT (enmRallaNorSQL.MessageDSMessageSendToUsers);
                List<DatabaseParameter> queryParamsMsgUser = new List<DatabaseParameter> ();
                queryParamsMsgUser.Add (new DatabaseParameter ("MessageBody", messageText));
                queryParamsMsgUser.Add (new DatabaseParameter ("UserName", clientName));
                // Each pass overwrites counter, so the method returns the row count of the last
                // statement only, or 0 when the list is empty or the batch fails.
                counter = this.dbClient.Execute (adminRole, queryParamsMsgUser);
            }   // for ()
            // The counter update runs inside the same transaction, so it commits or rolls back
            // together with the inserts.
            this.UpdateSequenceCounter ();
            this.dbClient.CommitTransaction ();
        }
        catch (Exception ex)
        {
            this.dbClient.RollbackTransaction ();
        }   // end try
        return counter;
    }   // end function ()
    #endregion

    int UpdateSequenceCounter()
    {
        string adminRole = RallaNorSQLFetcher.SELECT(enmRallaNorSQL.MessageDSMessageQueueCounter);

        List<DatabaseParameter> queryParams = new List<DatabaseParameter>();

        int rowCount = this.dbClient.Execute(adminRole, queryParams);
        return rowCount;
    }   // end function ()

    #region Data Model Updaters and Deleters
    public int DeleteMessage (string userName, string messageID)
    {
        string adminRole = RallaNorSQLFetcher.SELECT (enmRallaNorSQL.MessageDSMessageUserDelete);

        List<DatabaseParameter> queryParams = new List<DatabaseParameter> ();
        queryParams.Add (new DatabaseParameter ("MessageID", messageID));
        queryParams.Add (new DatabaseParameter ("UserName", userName));

        DSMessageUser msgUser = new DSMessageUser (this.dbClient);
        int rowCount = 0;
        try
        {
            this.dbClient.StartTransaction ();

            rowCount = this.dbClient.Execute (adminRole, queryParams);

            this.UpdateSequenceCounter ();

            this.dbClient.CommitTransaction ();
        }
        catch (Exception ex)
        {
            this.dbClient.RollbackTransaction ();
        }   // end try

        return rowCount;
    }   // end function ()

    public int PurgeMessages (string userName, string messageType)
    {
        string adminRole = RallaNorSQLFetcher.SELECT (enmRallaNorSQL.MessageDSMessageStatusUpdate);
        List<DatabaseParameter> queryParams = new List<DatabaseParameter> ();
        queryParams.Add (new DatabaseParameter ("UserName", userName));

        DSMessageUser msgUser = new DSMessageUser (this.dbClient);
        int rowCount = 0;
        try
        {
            this.dbClient.StartTransaction ();
            // messageType is never added as a parameter; the statement receives only UserName.
            rowCount = this.dbClient.Execute(adminRole, queryParams);
            this.UpdateSequenceCounter ();
            this.dbClient.CommitTransaction ();
        }
        catch (Exception ex)
        {
            this.dbClient.RollbackTransaction ();
        }   // end try

        return rowCount;
    }   // end function ()
    #endregion

    /// <summary>
    /// Counts the unread messages of the user and returns the highest
    /// message counter found.
    /// </summary>
    /// <param name="userName">Username of the target user.</param>
    /// <param name="lastTransactionID">Highest message counter of the user's messages.</param>
    /// <returns>Number of unread messages.</returns>
    public int CountUnreadMessages (string userName, out int lastTransactionID)
    {
        lastTransactionID = 0;
        int msgCount = 0;

        DSMessage msg = new DSMessage (this.dbClient);
        List<DSMessage> messages = msg.LoadRecords (userName);
        for (int ix = 0; ix < messages.Count; ix++)
        {
            DSMessage tempMessage = messages[ix];

            if (tempMessage.MessageCounter > lastTransactionID)
            {
                lastTransactionID = tempMessage.MessageCounter;
            }

            if (tempMessage.Read == false)
            {
                msgCount++;
            }
        }   // end for ()
        return msgCount;
    }

    /// <summary>
    /// Converts the user message properties into an XML format.
    /// </summary>
    public string ExportMessagesAsXml (string userName)
    {
        DSMessage msg = new DSMessage (this.dbClient);

        List<DSMessage> messages = msg.LoadRecords (userName);

        XmlDocument newMsgXml = XMLQuery.GetInitXmlDoc ();
        for (int ix = 0; ix < messages.Count; ix++)
        {
            // At most the first 5000 messages are exported.
            if (ix >= 5000)
            {
                break;
            }

            DSMessage tempMessage = messages[ix];

            XmlNode newMsgNode = newMsgXml.CreateElement (RallaNorElement.Message);

            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.MessageDescriptor, "DSMessage");
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.MessageID, tempMessage.MessageID);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Type, tempMessage.MessageType);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Read, tempMessage.Read.ToString());
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Subject, tempMessage.Subject);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Body, tempMessage.MessageBody);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.User, tempMessage.UserName);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Date, TextOption.ParseTimeStampIntoString (tempMessage.ActivityTime));
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.Entity, tempMessage.EntityID);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.EntityType, tempMessage.EntityType);
            XMLQuery.SetAttribute (newMsgNode, RallaNorDescriptor.EntityInfo, tempMessage.EntityInfo);

            // Every Message element is appended under the root element that GetInitXmlDoc creates.
            newMsgXml.DocumentElement.AppendChild (newMsgNode);
        }   // end for ()

        string userMessagesXml = newMsgXml.OuterXml;
        return userMessagesXml;
    }
}   // end class: MessageRepository ()
