/*
 * Validates the request's event name: a text match with the DELETE constant passes, and every
 * other name leads to an exception holding the process-not-found message.
 */
using System;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    public class DeleteViewerCtr : IRequestProcessor
    {
        public void ProcessRequest(RequestReader request)
        {
            String eventCommand = null;
            String eventName = request.eventName;
            if (TextOption.TextEquals(eventName, ConstantString.DELETE))
                eventCommand = ConstantString.DELETE;
            else
                throw new Exception(GlobalMessages.PROCESS_NOTFOUND);

        }
    }
}
