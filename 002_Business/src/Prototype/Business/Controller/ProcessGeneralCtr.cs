/*
 * Checks the event name of each request handed to this IRequestProcessor. Only EventName.eName019
 * is accepted, and that case leaves the request and its response unchanged.
 */
using System;


using Prototype.Business.Builder;
using Prototype.Business.Config;
using Prototype.Business.Model.Common;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;


namespace Prototype.Business.Controller
{
    public class ProcessGeneralCtr:IRequestProcessor
    {
        public ProcessGeneralCtr()
        {
        }

        public void ProcessRequest(RequestReader request)
        {
            string s1 = null;
            string eventname = request.eventName;

            // Any other event name throws a plain Exception carrying ExceptionMsg.eMsg001.
            if (TextOption.TextEquals(eventname, EventName.eName019))
                s1 = EventName.eName019;
            else
                throw new Exception(ExceptionMsg.eMsg001);
         }
    }
}
