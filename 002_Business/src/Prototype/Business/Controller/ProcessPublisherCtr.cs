/*
 * Dispatches publisher requests by event name to submission clean-up work and records success on
 * the response under EventName.eName019. eName018 reviews exceptions. eName017 updates the
 * submission and then adds the sequence view. Any other name throws ExceptionMsg.eMsg001 without
 * touching the response.
 */
using System;

using Prototype.Business.Builder;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Common;


namespace Prototype.Business.Controller
{
    public class ProcessPublisherCtr : IRequestProcessor
    {
        public ProcessPublisherCtr()
        {
        }

        public void ProcessRequest(RequestReader request)
        {
            string s1 = null;
            string eventname = request.eventName;

            // Both accepted event names report success under EventName.eName019, not under their
            // own name.
            if (TextOption.TextEquals(eventname, EventName.eName018))
            {

                CleanUpSubmissionUtil cleanupobj = new CleanUpSubmissionUtil(request);
                cleanupobj.ReviewExceptions(request);
                s1 = EventName.eName019;
                request.Response.SetStatusAsSuccess(s1);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName017))
            {

                CleanUpSubmissionUtil cleanupobj = new CleanUpSubmissionUtil(request);
                cleanupobj.UpdateSubmission(request);
                s1 = EventName.eName019;
                request.Response.SetStatusAsSuccess(s1);

                ManageSeqTocProcess seqtocobj = new ManageSeqTocProcess(request);
                // The status is checked after ManageSeqTocProcess has been constructed, and the
                // sequence view is added only while the response still reports success.
                if (request.Response.IsSuccess())
                    seqtocobj.InlcudeSequenceView(request);
            }
            else
                throw new Exception(ExceptionMsg.eMsg001);
        }
    }
}
