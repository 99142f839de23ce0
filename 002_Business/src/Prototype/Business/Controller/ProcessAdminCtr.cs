/*
 * Accepts only the DatabaseBackup event, matched through TextOption.TextEquals. Any other event
 * name throws an exception.
 */
using System;

namespace Prototype.Business.Controller
{
    public class ProcessAdminCtr : IRequestProcessor
    {

        public ProcessAdminCtr()
        {
        }

        public void ProcessRequest(Model.Transport.RequestReader request)
        {
            String strEvt = null;
            string eventName = request.eventName;
            if (Model.Lib.TextOption.TextEquals(eventName, "DatabaseBackup"))
            {
                strEvt = "DatabaseBackup";
            }
            else
            {
                // The message here is a literal string, not PRNSeqCaption.Err_Invalid_Event.
                throw new Exception("Invalid event");
            }
        }
    }
}
