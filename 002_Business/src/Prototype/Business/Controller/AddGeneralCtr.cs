using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using System;
using System.Collections.Generic;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Announcement Controller
    /// </summary>
    public class AddGeneralCtr : IRequestProcessor
    {
        public AddGeneralCtr()
        {

        }

        public void ProcessRequest(RequestReader request)
        {
            // Initialize Variables
            string procStatus = null;
            string eventName = request.eventName;

            if (TextOption.TextEquals(eventName, "UDMessage"))
            {
                this.SendNotificationAnnouncement(request);
            }
            else
            {
                // To prompt to user that the requested operation cannot be completed
                throw new Exception("Event not supported");
            }
        }

        /// <summary>
        /// Stores one announcement from "Admin" to the users listed in the UDTarget_0 .. UDTarget_(n-1)
        /// fields.
        /// </summary>
        private void SendNotificationAnnouncement(RequestReader request)
        {
            // Get Message Details
            string messageSubject = request.GetAttributeValue("UDMessageTitle");
            string messageBody = request.GetAttributeValue("UDMessage");
            int toocunt = TextOption.GetIntFromText(request.GetAttributeValue("UDTargetCount"));

            // Instantiate Holder
            List<string> toUsers = new List<string>();
            // Fields that are absent are still added as-is, so the recipient list always holds
            // UDTargetCount entries, including empty or duplicate IDs.
            for (int i = 0; i < toocunt; i++)
            {
                // Get Attribute Value
                string toUserID = request.GetAttributeValue("UDTarget_" + i.ToString());

                // Add to holder
                toUsers.Add(toUserID);
            }

            // Instantiate DS
            DSMessage dsMessage = new DSMessage(request.DatastoreDB);
            int instRecords = dsMessage.InsertRecord("Admin", messageSubject, 
                messageBody, toUsers, request.session.UserName, string.Empty,
                string.Empty, string.Empty);
            // Success is set no matter how many records the insert reports.
            request.Response.SetStatusAsSuccess(string.Empty);
        }
    }
}
