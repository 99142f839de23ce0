/*
 * Dispatches table-of-contents editing events to Builder.ManageSeqTocProcess. For each event it
 * recognises, a new ManageSeqTocProcess is built from the request, one of its operations is
 * called, and the response is marked successful. After the chain, if an operation ran and the
 * response reports success, InlcudeSequenceView is called on that same instance. The "success"
 * event does no work and creates no instance, and any unknown event throws.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using System;

namespace Prototype.Business.Controller
{
    public class AddPublisherCtr : IRequestProcessor
    {
        public AddPublisherCtr()
        {

        }

        /// <summary>
        /// Most event names come from StringTable.aip lookups; the four literal names are btnADD,
        /// btnPASTELINK, btnPASTELEAFONNODE and success. Only the first matching branch runs.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            // Initialize Variables
            string procStatus = null;
            string eventName = request.eventName;

            // Builder Process
            Builder.ManageSeqTocProcess msToc = null;

            if (TextOption.TextEquals(eventName, "btnADD"))
            {
                // Each branch builds the instance with the request and then passes the request
                // again to the operation it calls.
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.IncludeSectionOrLeafFromTemplate(request);
                procStatus = "success";
                // The status is set only after the operation returns; an exception from the
                // operation skips both this status and the sequence view, and goes to the caller.
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705102)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.EditLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20701427)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.AddLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20701374)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.AddMultipleLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20704896)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.DeleteLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20704791)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.DeleteSection(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705241)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.EditNodeExtension(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705230)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.AddNodeExtension(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705164)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.UpdateIndex(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, "btnPASTELINK"))
            {
                // btnPASTELINK pastes onto a leaf, and btnPASTELEAFONNODE below pastes onto a
                // section; the leaf-on-leaf paste uses a StringTable name.
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.PasteHrefOnLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705150)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.PasteLeafOnLeaf(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, "btnPASTELEAFONNODE"))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.PasteLeafOnSection(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, StringTable.aip(-20705029)))
            {
                msToc = new Builder.ManageSeqTocProcess(request);
                msToc.SetToDeleteOperation(request);
                procStatus = "success";
                request.Response.SetStatusAsSuccess(procStatus);
            }
            else if (TextOption.TextEquals(eventName, "success"))
            {
                // Here msToc stays null, so the sequence view step below is skipped.
                procStatus = "success";
            }
            else
            {
                // To prompt to user that the requested operation cannot be completed
                throw new Exception("Event not supported");
            }

            // msToc is null only for "success", since unknown events have already thrown, so the
            // view is built only after an operation has run.
            if (msToc != null)
            {
                if (request.Response.IsSuccess())
                {
                    // The view is built by the same instance that made the change.
                    msToc.InlcudeSequenceView(request);
                }
            }
        }
    }
}
