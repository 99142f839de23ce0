/*
 * Routes viewer requests by event name to one of three handlers. One handler lists a folder's
 * contents as XML, one returns the current sequence's backbone, and one builds the whole
 * submission TOC and then stores the sequence in the recent list. The two TOC handlers first build
 * SequenceBasicDbInfo from the request and stop if it reports an error. They then add the
 * submission info to the response and hand the work to CVManager, which writes its result into the
 * response.
 */
using System;
using Prototype.Business.CV;
using Prototype.Business.DocUtil;
using Prototype.Business.GlobalSettings;
using Prototype.Business.Model;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Validate;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// This module handles requests for viewing eCTD documents
    /// </summary>
    public class SpecialViewerCtr : IRequestProcessor
    {
        public SpecialViewerCtr()
        {

        }
    
        /// <summary>
        /// Event names are compared with TextOption.TextEquals, and an unknown name throws a plain
        /// Exception instead of writing a response.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string eventName                = request.eventName;
            if (TextOption.TextEquals(eventName, _eCTDDOCActionType.DoeCTDCVTOC))
            {
                DoSubstitution(request);
            }
            else if (TextOption.TextEquals(eventName, _eCTDDOCActionType.DoCVData))
            {
                DoCVTOC(request);
            }
            else if (TextOption.TextEquals(eventName, _eCTDDOCActionType.DoSubstitution))
            {
                DoCVData(request);
            }
            else
            {
                throw new Exception("Invalid request recieved!");
            }
        }

        /// <summary>
        /// The folder path and the recurse flag come from request attributes, and the recurse text
        /// is turned into a bool by TextOption.GetBoolFromString.
        /// </summary>
        private void DoCVData(RequestReader request)
        {
            string XMLPath = request.GetAttributeValue(_ECTDRequest.NodePath);
            bool recurse = TextOption.GetBoolFromString(request.GetAttributeValue(_ECTDRequest.AttribRecurse));
            string xmlOutPut = CVManager.GetSubFolderXML(XMLPath, recurse);
            request.Response.SetStatusAsSuccess(xmlOutPut);
        }

        /// <summary>
        /// Method to display XML tree of a ectd submission
        /// </summary>
        /// <param name="request"></param>
        private void DoCVTOC(RequestReader request)
        {
            SequenceBasicDbInfo seqInfo         = new SequenceBasicDbInfo(request);
            // When the sequence info reports an error, the method returns without creating a
            // CVManager.
            if (seqInfo.IsError)
            {
                return;
            }
            seqInfo.IncludeSubmissionInfoInResponse(request);

            CVManager CtlCV                     = new CVManager (request, seqInfo);
            CtlCV.GetCVSequenceViewTOC();
        }

        /// <summary>
        /// Method to display XML tree of the whole submission and save it to the recent list
        /// </summary>
        /// <param name="request"></param>
        private void DoSubstitution(RequestReader request)
        {
            SequenceBasicDbInfo seqInfo = new SequenceBasicDbInfo(request);
            if (seqInfo.IsError)
            {
                return;
            }

            seqInfo.IncludeSubmissionInfoInResponse(request);

            CVManager CtlCV = new CVManager(request, seqInfo);
            // Passing false means no publisher templates are fetched, so the null appInfo is not
            // used.
            CtlCV.GetCVTOC(false, null);

            // The recent-list entry is written after GetCVTOC returns and is tagged with the CV
            // viewer argument.
            RecentSeqList recentSeqList     = new RecentSeqList(request);
            recentSeqList.SaveEntryToRecentList(seqInfo, _ECTDRequest.ARGV_CVVIEWER);
        }
    }
}
