/*
 * Serves Read requests for the publisher module. The only accepted event is GetFileFolder.do: it
 * takes the ID attribute and returns the sub-folder XML from CVManager as a success response. Any
 * other event throws.
 */
using System;
using Prototype.Business.CV;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{

    public class ReadPublisherCtr : IRequestProcessor
    {
        #region Constructor

        public ReadPublisherCtr()
        {           
        }

        #endregion


        #region Public function

        public void ProcessRequest(RequestReader request)
        {
            String requestXML = null;
            String eventName = request.eventName;
            if (TextOption.TextEquals(eventName, "GetFileFolder.do"))
            {
                String id = request.GetAttributeValue("ID");
                requestXML = CVManager.GetSubFolderXML(id, false);
                // The result travels on request.Response, not as a return value. RequestProcessor
                // reads it back with GetResponseXML after this method returns.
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
