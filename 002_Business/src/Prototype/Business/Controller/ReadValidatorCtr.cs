/*
 * Serves Read requests for the validator module; it accepts only the ReadForUpdate.do event and
 * throws "Unknown action" for any other.
 */
using System;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    public class ReadValidatorCtr : IRequestProcessor
    {
        #region Constructor

        public ReadValidatorCtr()
        {            
        }

        #endregion

        #region Public function

        public void ProcessRequest(RequestReader request)
        {
            String requestXML = null;

            String eventName = request.eventName;
            if (TextOption.TextEquals(eventName, "ReadForUpdate.do"))
            {
                requestXML = "ReadForUpdate.do";
            }
            else
            {
                // The exception travels through the module dispatcher to
                // RequestProcessor.ProcessRequest, whose catch turns it into a 999 failure on
                // desktop editions and rethrows it otherwise.
                throw new Exception("Unknown action");
            }
        }

        #endregion

    }

}
