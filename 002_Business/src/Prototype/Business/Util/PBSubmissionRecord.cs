/*
 * Holds the application, repository and derived folder paths for one submission request.
 * LoadApplication must succeed before SetActiveSequenceNumber is called, because the sequence
 * paths are built from ApplicationFolderPath and Application.Region. NewSubmissionTemplate reads
 * Application.Region, ApplicationFolderPath and SequenceFolderPath from it.
 */
using System;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;

namespace Prototype.Business.Util
{
    public class PBSubmissionRecord
    {
        private DSApplication _Application;
        private DSSubmission _Submission;
        private DSRepository _Repository;               
        private string _ApplicationFolderPath;
        private string _SequenceFolderPath;
        private string _RegionalFolderPath;
        private string _SequenceNum;
        
        public PBSubmissionRecord()
        {
        }

        public DSApplication Application
        {
            get { return _Application; }
            set { _Application = value; }
        }

        public DSSubmission Submission
        {
            get { return _Submission; }
            set { _Submission = value; }
        }

        public DSRepository Repository
        {
            get { return _Repository; }
            set {_Repository = value; }          
        }

        public string ApplicationFolderPath
        {
            get { return _ApplicationFolderPath; }
            set { _ApplicationFolderPath = value; }
        }

        public string SequenceFolderPath
        {
            get { return _SequenceFolderPath; }
            set { _SequenceFolderPath = value; }
        }

        public string RegionalFolderPath
        {
            get { return _RegionalFolderPath; }
            set { _RegionalFolderPath = value; }
        }

        public string SequenceNum
        {
            get { return _SequenceNum; }
            set { _SequenceNum = value; }
        }

        /// <summary>
        /// Checks run in order: application exists, is active, its region is supported, its
        /// repository exists, the repository folder exists, and the application folder exists. Each
        /// failure sets its own status and returns false. Properties are assigned only after all
        /// checks pass, so a failed load leaves the record unchanged.
        /// </summary>
        public bool LoadApplication(RequestReader request, string appID)
        {
            DSApplication AppRecord = new DSApplication(request.DatastoreDB);
            AppRecord = AppRecord.LoadRecord(appID);

            if (AppRecord == null)
            {
                request.Response.SetStatusAsFailure("EAVL2", "The specified application ID does not exist.", string.Empty);
                return false;
            }

            if (!AppRecord.IsActive)
            {
                request.Response.SetStatusAsFailure("EAPP2", "The specified application is no longer active and cannot be used.", string.Empty);
                return false;
            }
            
            string AppRegionCode = AppRecord.Region;

            eCTDQuery queryObj = new eCTDQuery();
            bool supported = queryObj.IsRegionSupportedInPublisher(AppRegionCode);

            if (!supported)
            {
                request.Response.SetStatusAsFailure("EAPP1", "The region " + AppRegionCode + " is not supported by the publisher.", string.Empty);
                return false;
            }
            
            DSRepository RepoRecord = new DSRepository(request.DatastoreDB);
            RepoRecord = RepoRecord.LoadRecord(AppRecord.RepoID);

            if (RepoRecord == null)
            {
                // A missing repository record is reported with the same code and message as a
                // missing application.
                request.Response.SetStatusAsFailure("EAVL2", "The specified application ID does not exist.", string.Empty);

                return false;
            }

            string RepoPath = RepoRecord.RepoPath;

            if (!FileSystemOptions.VerifyFolderExists(RepoPath))
            {
                request.Response.SetStatusAsFailure("EREP2", "The specified repository inaccessible.", string.Empty);
                return false;
            }

            // The application folder is the repository path combined with the application's
            // relative path.
            string FinalPath = PathOptions.Combine(RepoPath, AppRecord.RelPath);

            if (!FileSystemOptions.VerifyFolderExists(FinalPath))
            {
                request.Response.SetStatusAsFailure("EAVL1", "The folder associated with this application is inaccessible.", string.Empty);
                return false;
            }

            Application = AppRecord;
            Repository = RepoRecord;
            ApplicationFolderPath = FinalPath;
            return true;
        }

        /// <summary>
        /// Example: with application folder A and sequence "0001", SequenceFolderPath is A/0001.
        /// RegionalFolderPath is A/0001, then a fixed subfolder, then the lower-cased region code.
        /// Application must already be loaded, or the region lookup throws.
        /// </summary>
        public void SetActiveSequenceNumber(string seqNUM)
        {
            SequenceNum = seqNUM;
            SequenceFolderPath = PathOptions.Combine(ApplicationFolderPath, seqNUM);
            RegionalFolderPath = PathOptions.Combine(SequenceFolderPath, StringTable.zd(1595418566), Application.Region.ToLower());
        }
    }
}
