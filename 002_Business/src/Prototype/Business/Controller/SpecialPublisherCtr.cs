/*
 * Serves a single event that opens a published sequence for a publisher. It loads the sequence
 * details, adds submission info to the response, then loads the application and the submission
 * record for that sequence. It checks in a fixed order: folder exists, record found, record
 * writable, sequence not locked. The first check that fails sets a failure status and stops. Only
 * when all checks pass does it build the CV table of contents and save the sequence to the user's
 * recent list.
 */
using System;

using Prototype.Business;
using Prototype.Business.Model;
using Prototype.Data;
using Prototype.Data.SysUser;
using Prototype.Business.Util;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    public class SpecialPublisherCtr: IRequestProcessor 
    {
        public SpecialPublisherCtr()
        {
        }

        #region IRequestProcessor Members

        public void ProcessRequest(RequestReader request)
        {
            string eventName = request.eventName;

            if (TextOption.TextEquals(eventName, "open_publisher_published_sequence"))
            {
                Open_Publisher_Published_Sequence(request); 
            }
            else
            {
                throw (new Exception("Unrecognized event for special general document event."));
            }
        }

        #endregion

        private void Open_Publisher_Published_Sequence(RequestReader request)
        {
            SequenceBasicDbInfo seqRecordSet = new SequenceBasicDbInfo(request);

            if (seqRecordSet.IsError == true)
            {
            }
            else
            {
               // Submission info goes into the response before any check, so it is there even when
               // a later check fails.
               seqRecordSet.IncludeSubmissionInfoInResponse(request);

               PBSubmissionRecord sbms = new PBSubmissionRecord();
               if (sbms.LoadApplication(request, seqRecordSet.appRecord.AppID) == false)
               {
                   // When LoadApplication returns false, this method returns without setting a
                   // status itself.
                   return;
               }

               sbms.SetActiveSequenceNumber(seqRecordSet.sequenceNum);

               DSSubmission subDL = new DSSubmission(request.DatastoreDB);
               sbms.Submission = subDL.LoadAllRecord(seqRecordSet.appRecord.AppID, seqRecordSet.sequenceNum);

               // The folder check runs before the null check on Submission, so a missing folder is
               // reported even when no record was loaded.
               if (FileSystemOptions.VerifyFolderExists(sbms.SequenceFolderPath) == false)
               {
                   request.Response.SetStatusAsFailure(FailureReason.RECORD_NOT_FOUND,
                       "Sequence folder does not exist.",
                       String.Empty);
                   return;
               }

               if (sbms.Submission == null)
               {
                   request.Response.SetStatusAsFailure(FailureReason.RECORD_NOT_FOUND,
                      "No submission record found for the sequence.",
                      String.Empty);
                   return;
               }

               // A record that is not writable and one that is locked both fail with FORBIDDEN,
               // and writability is tested first.
               if (sbms.Submission.IsWritable == false)
               {
                   request.Response.SetStatusAsFailure(FailureReason.FORBIDDEN,
                      "The Submission record found for the sequence is NOT writable.",
                      String.Empty);
                   return;
               }
               if (sbms.Submission.IsLocked == true)
               {
                   request.Response.SetStatusAsFailure(FailureReason.FORBIDDEN,
                       "This sequence has been locked. You must unlock the sequence to proceed.",
                       String.Empty);
                   return;
               }

               CV.CVManager cvmgr = new CV.CVManager(request, seqRecordSet);
               // The table of contents is built only after all four checks have passed.
               cvmgr.GetCVTOC(true, sbms);

               RecentSeqList recentSeqList = new RecentSeqList(request);
               // The entry is saved with the first value of RecentSeqList.actionValues.
               recentSeqList.SaveEntryToRecentList(seqRecordSet, RecentSeqList.actionValues[0]);
            }
        }
    }
}
