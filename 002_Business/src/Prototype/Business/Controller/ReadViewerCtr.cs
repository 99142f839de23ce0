/*
 * Serves Read requests for the viewer module by event name. ViewerList.do answers with a fixed
 * success string, a blank event name answers with an application's sequence folders found by
 * eCTDQuery, and anything else throws.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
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
            else if (TextOption.TextEquals(eventName, GlobalConstants.Blank))
            {
                // The application's sequence folders, joined by pipes, as the client's
                // ExecuteLocalCopyList lists a local application's.
                SequenceBasicDbInfo seqInfo = new SequenceBasicDbInfo(request, request.GetAttributeValue(Constants.Attributes.ApplicationId), string.Empty);
                // When the application lookup reports an error, the method returns without writing
                // a status of its own, so the response is left as SequenceBasicDbInfo left it.
                if (seqInfo.IsError)
                {
                    return;
                }
                List<string> folders = new eCTDQuery().Get4DigitSequenceFolders(seqInfo.applicationFolder);
                request.Response.SetRecordsAffected(folders.Count);
                // Example: folders 0001 and 0002 give a records-affected count of 2 and the
                // payload "0001|0002"; no folders give 0 and an empty string.
                request.Response.SetStatusAsSuccess(string.Join(GlobalConstants.DELIMITER_PIPE, folders));
            }
            else
            {
                throw new Exception("Unknown action");
            }
        }
        #endregion


    }
}
