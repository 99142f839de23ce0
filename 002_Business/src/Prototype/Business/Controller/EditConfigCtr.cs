/*
 * Handles two request events. GetAppXML answers success at once, and "Edit Default" stores one
 * user setting and then lets ReadConfigCtr.loadUserPreference write the reply. Any other event
 * throws.
 */
using System;
using Prototype.Business.Builder;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
    public class EditConfigCtr : IRequestProcessor
    {
        public EditConfigCtr()
        {
        }

        public void ProcessRequest(RequestReader request)
        {
            String strEvt = null;
            string eventName = request.eventName;
            if (TextOption.TextEquals(eventName, "GetAppXML"))
            {
                strEvt = "GetAppXMLResult";
                // The reply carries only the result event name, with no data attached.
                request.Response.SetStatusAsSuccess(strEvt);
                return;
            }
            else if (TextOption.TextEquals(eventName, "Edit Default"))
            {
                // ManageUserPreference sends the selected mode under its name; the reply is the
                // user's settings as the window reads them on load.
                string modeName = StringTable.GetString(-20651164);
                // Stores the value under the session's user ID, with an empty fourth argument and
                // the session user name as the last argument.
                new DSUserSettings(request.DatastoreDB).InsertRecord(request.session.UserID, modeName, request.GetAttributeValue(modeName), string.Empty, request.session.UserName);
                ReadConfigCtr.loadUserPreference(request);
            }
            else
            {
                // An unknown event raises an exception rather than setting a failure status on the
                // response.
                throw new Exception(PRNSeqCaption.Err_Invalid_Event);
            }
        }
    }
}
