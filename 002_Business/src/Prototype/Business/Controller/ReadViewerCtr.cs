using System;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{

    public class ReadViewerCtr : IRequestProcessor
    {
        #region Constructor

        public ReadViewerCtr()
        {           
        }
        #endregion

        #region Public function

        public void ProcessRequest(RequestReader request)
        {
            String requestXML = null;

            String eventName = request.eventName;

            if (TextOption.TextEquals(eventName, "ViewerList.do"))
            {                
                requestXML = "GetViewerFileList.do";
                request.Response.SetStatusAsSuccess(requestXML);
            }
            else
            {
                throw new Exception("Unknown action");
            }
        }
        #endregion


    }
}
