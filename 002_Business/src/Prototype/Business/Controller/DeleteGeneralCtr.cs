/*
 * Handles three delete events for the session user against the datastore carried by the request.
 * The event name picks the branch: delete every stored message one by one, run a bulk purge keyed
 * by user ID and user name, or delete the message IDs listed in numbered request attributes. Each
 * branch then exports the user's messages as XML and sends that as the success response. An
 * unknown event name throws.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
    public class DeleteGeneralCtr : IRequestProcessor
    {
        public void ProcessRequest(RequestReader request)
        {
            String eventName = request.eventName;
            if (TextOption.TextEquals(eventName, IntentConstant.INTENT_DEL_WORD_DOMAIN))
            {
                MessageRepository DB = new MessageRepository(request.DatastoreDB);
                // Records are loaded through a separate DSMessage reader for the user, and each
                // one is then deleted through the repository by its MessageID.
                foreach (DSMessage msg in new DSMessage(request.DatastoreDB).LoadRecords(request.session.UserID)) DB.DeleteMessage(request.session.UserID, msg.MessageID);
                String xml = DB.ExportMessagesAsXml(request.session.UserID);
                request.Response.SetStatusAsSuccess(xml);
            }
            else if (TextOption.TextEquals(eventName, IntentConstant.INTENT_DEL_POS))
            {
                MessageRepository DB = new MessageRepository(request.DatastoreDB);
                int status = DB.PurgeMessages(request.session.UserID, request.session.UserName);
                String xml = DB.ExportMessagesAsXml(request.session.UserID);
                request.Response.SetStatusAsSuccess(xml);
            }
            else if (TextOption.TextEquals(eventName, IntentConstant.INTENT_DEL_POS_TYPE))
            {
                MessageRepository DB = new MessageRepository(request.DatastoreDB);
                List<String> POSTypes = new List<string>();
                // Attribute names are REC followed by an index running from 0 up to one less than
                // this count, so a count of 3 reads REC0, REC1 and REC2.
                int recordCount = TextOption.GetIntFromText(request.GetAttributeValue(IntentConstant.REC_COUNT));
                for (int i = 0; i < recordCount; i++)
                {
                    String rec = request.GetAttributeValue(IntentConstant.REC + i.ToString());
                    POSTypes.Add(rec);
                }
                // With no records no delete runs, but the refreshed XML is still sent
                // as success.
                if (POSTypes.Count > 0)
                {
                    // Each attribute value is passed straight to the repository as the message ID
                    // to delete.
                    foreach (String rec in POSTypes) DB.DeleteMessage(request.session.UserID, rec);
                }
                String xml = DB.ExportMessagesAsXml(request.session.UserID);
                request.Response.SetStatusAsSuccess(xml);

            }
            else
                throw new Exception(GlobalMessages.PROCESS_NOTFOUND);
        }
    }
}
