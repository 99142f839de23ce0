using System;
using Prototype.Business.Builder;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;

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
                request.Response.SetStatusAsSuccess(strEvt);
                return;
            }
            else
            {
                throw new Exception(PRNSeqCaption.Err_Invalid_Event);
            }
        }
    }
}
