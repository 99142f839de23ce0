/*
 * Resolves a submission sequence to folders on disk. When an application ID is given, it gets them
 * from application and repository records loaded from the datastore. When the ID is empty, it uses
 * an application folder named in the request instead. Both public constructors run ReadInfo, which
 * walks a chain of checks; on the first failure it sets IsError, writes a failure status to the
 * request's response and stops, so later fields stay unset. Callers should test IsError before
 * IncludeSubmissionInfoInResponse, which copies the resolved values into the response and picks
 * the local or database layout by whether appRecord.AppID is empty.
 */
using System;
using System.IO;

using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    public class SequenceBasicDbInfo
    {
        public bool IsError { get; set; }
        /// <summary>
        /// True only when ReadInfo took the local path because the application ID was empty;
        /// ReadInfo sets it back to false at the start of each call.
        /// </summary>
        public bool IsLocalSubmission = false;
        public Prototype.Data.SysUser.DSApplication appRecord { get; set; }        
        public Prototype.Data.SysUser.DSRepository repoRecord { get; set; }
        public string sequenceFolder { get; set; }
        public string applicationFolder { get; set; }
        public string sequenceNum { get; set; }         // sequence number current object works with

        /// <summary>
        /// Takes the application ID and sequence number from the request's attributes, so an absent
        /// or empty application ID attribute leads to the local-folder path.
        /// </summary>
        public SequenceBasicDbInfo( RequestReader request )
        {
            IsError = false;
            string appID = request.GetAttributeValue( Constants.Attributes.ApplicationId );
            string seqNum = request.GetAttributeValue( Constants.Attributes.SequenceNumber );
            ReadInfo( request, appID, seqNum );
        }

        public SequenceBasicDbInfo( RequestReader request, string appID, string seqNum )
        {
            IsError = false;
            ReadInfo( request, appID, seqNum );
        }

        /// <summary>
        /// Used only by Clone, so no lookup is done and no response status is written.
        /// </summary>
        private SequenceBasicDbInfo()
        { 
        }

        /// <summary>
        /// Read db info as per the appID, seqNum provided. If appID is empty - read the local info
        /// </summary>
        public void ReadInfo( RequestReader request, string appID, string seqNum )
        {
            IsLocalSubmission = false;

            // An empty application ID means the folder comes from the request's ApplicationFolder
            // attribute and no datastore records are read.
            if( TextOption.IsEmpty( appID ) )
            {
                IsLocalSubmission = true;
                string localFolder = request.GetAttributeValue( Constants.Attributes.ApplicationFolder );
                ReadInfoLocal( request, localFolder, seqNum );
                return;
            }
            // IsError is reset only on this branch here; ReadInfoLocal resets it itself.
            IsError = false;
            Prototype.Data.SysUser.DSApplication appRec = new Prototype.Data.SysUser.DSApplication( request.DatastoreDB );
            appRec = appRec.LoadRecord( appID );
            appRecord = appRec;
            // A failed load leaves appRecord null, while repoRecord and the folder fields keep
            // whatever they held before this call.
            if( appRecord == null )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.BadApplication, string.Empty );
                return;
            }
            if( appRecord.IsActive == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.InactiveApplication, string.Empty );
                return;
            }

            // The repository is found through the application's RepoID, so the application record
            // must load first.
            Prototype.Data.SysUser.DSRepository repo = new Prototype.Data.SysUser.DSRepository( request.DatastoreDB );
            repo = repo.LoadRecord( appRecord.RepoID );
            repoRecord = repo;
            if( repo == null )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.BadRepository, string.Empty );
                return;
            }
            string repoPath = repo.RepoPath;
            if( FileSystemOptions.VerifyFolderExists( repoPath ) == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.RepositoryDirectoryMissing, string.Empty );
                return;
            }

            // RelPath is taken relative to the repository path; for example, repository path R and
            // RelPath A give R joined with A.
            string appFolder = appRec.RelPath;
            string appDir = PathOptions.Combine( repoPath, appFolder );
            // Assigned before the existence check, so it still holds the combined path when that
            // check fails.
            applicationFolder = appDir;
            if( FileSystemOptions.VerifyFolderExists( appDir ) == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.ApplicationDirectoryNotFound, string.Empty );
                return;
            }

            sequenceNum = seqNum;
            sequenceFolder = PathOptions.Combine( applicationFolder, seqNum );
            // The containment test rejects a sequence number that resolves outside the application
            // folder, such as one starting with a parent-directory step, before the disk is
            // checked.
            if( IsWithinFolder( applicationFolder, sequenceFolder ) == false || FileSystemOptions.VerifyFolderExists( sequenceFolder ) == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.SequenceDirectoryNotFound, string.Empty );
                return;
            }
        }

        /// <summary>
        /// Compares the absolute forms of both paths, with trailing separators trimmed, ignoring
        /// case; returns true when path equals baseFolder or lies below it. Appending a separator
        /// before StartsWith keeps a sibling such as C:\app2 from matching the base C:\app. A null
        /// path, or any exception from GetFullPath, gives false; an empty base or path resolves
        /// against the current directory.
        /// </summary>
        private static bool IsWithinFolder( string baseFolder, string path )
        {
            if( path == null )
                return false;
            try
            {
                char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                string baseFull = Path.GetFullPath( string.IsNullOrEmpty( baseFolder ) ? "." : baseFolder ).TrimEnd( separators );
                string full = Path.GetFullPath( path.Length == 0 ? "." : path ).TrimEnd( separators );
                if( string.Equals( full, baseFull, StringComparison.OrdinalIgnoreCase ) )
                    return true;
                return full.StartsWith( baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase );
            }
            catch( Exception )
            {
                return false;
            }
        }


        /// <summary>
        /// Read db info as per the localFolder provided. 
        /// </summary>
        public void ReadInfoLocal( RequestReader request, string appFolder, string seqNum )
        {
            // The local path checks only the folders, with no active flag or repository lookup.
            IsError = false;
            applicationFolder = appFolder;
            if( FileSystemOptions.VerifyFolderExists( appFolder ) == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.ApplicationDirectoryNotFound, string.Empty );
                return;
            }

            sequenceNum = seqNum;
            sequenceFolder = PathOptions.Combine( applicationFolder, seqNum );
            if( IsWithinFolder( applicationFolder, sequenceFolder ) == false || FileSystemOptions.VerifyFolderExists( sequenceFolder ) == false )
            {
                IsError = true;
                request.Response.SetStatusAsFailure( Constants.Status.Code.General, Constants.Status.Text.SequenceDirectoryNotFound, string.Empty );
                return;
            }

            // Region and country code are derived from the sequence folder by eCTDQuery; only the
            // region is kept, with null turned into an empty string before upper-casing.
            eCTDQuery eCTd = new eCTDQuery();
            string region;
            string countryCode;
            eCTd.GetRegionFromFolder( sequenceFolder, out region, out countryCode );
            region = region ?? string.Empty;

            appRecord = new Data.SysUser.DSApplication( null );         // special case - it has no request.DatastoreDB parameter but requires specific dataset instance
            // The empty AppID marks this record as local, which IncludeSubmissionInfoInResponse
            // uses to choose its branch; repoRecord is not set on this path.
            appRecord.AppID = string.Empty;
            appRecord.Region = region.ToUpper() ;
            return;
        }



        /// <summary>
        /// Needs a successful ReadInfo: appRecord must be non-null, and in the database branch
        /// repoRecord must be non-null too.
        /// </summary>
        public void IncludeSubmissionInfoInResponse( RequestReader request )
        {
            if( TextOption.IsEmpty( appRecord.AppID ) )
            {
                // The last folder name of the application path is reported as both the application
                // type and subtype.
                string appName = PathOptions.GetLowestPathEntry( applicationFolder );

                request.Response.SetProperty( Constants.QueryResult.ApplicationProduct, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.ApplicationSubType, appName );
                request.Response.SetProperty( Constants.QueryResult.ApplicationType, appName );
                // Local submissions are always reported as active, and their repository, product,
                // indication and providing-file fields are sent empty.
                request.Response.SetProperty( Constants.QueryResult.IsActive, Constants.General.IndicatorTrue );
                request.Response.SetProperty( Constants.QueryResult.DirectoryPath, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.Region, appRecord.Region ?? string.Empty );
                request.Response.SetProperty( Constants.QueryResult.RepositoryName, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.RepositoryDirectory, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.ApplicationDirectory, applicationFolder );
                request.Response.SetProperty( Constants.QueryResult.SequenceNumber, sequenceNum );
                request.Response.SetProperty( Constants.QueryResult.SequenceDirectory, sequenceFolder );

                request.Response.SetProperty( Constants.QueryResult.ProvidingFile, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.ProductID, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.IndicationID, string.Empty );
                request.Response.SetProperty( Constants.QueryResult.RepositoryID, string.Empty );
            }
            else
            {
                request.Response.SetProperty( Constants.QueryResult.ApplicationProduct, appRecord.AppID );
                request.Response.SetProperty( Constants.QueryResult.ApplicationSubType, appRecord.AppName );
                request.Response.SetProperty( Constants.QueryResult.ApplicationType, appRecord.AppNumber );
                // The flag goes out as the bool's text, True or False, rather than the indicator
                // constant used in the local branch.
                request.Response.SetProperty( Constants.QueryResult.IsActive, appRecord.IsActive.ToString() );
                request.Response.SetProperty( Constants.QueryResult.DirectoryPath, appRecord.RelPath );
                request.Response.SetProperty( Constants.QueryResult.Region, appRecord.Region );
                request.Response.SetProperty( Constants.QueryResult.RepositoryName, repoRecord.RepoName );
                request.Response.SetProperty( Constants.QueryResult.RepositoryDirectory, repoRecord.RepoPath );
                request.Response.SetProperty( Constants.QueryResult.ApplicationDirectory, applicationFolder );
                request.Response.SetProperty( Constants.QueryResult.SequenceNumber, sequenceNum );
                request.Response.SetProperty( Constants.QueryResult.SequenceDirectory, sequenceFolder );

                request.Response.SetProperty( Constants.QueryResult.ProvidingFile, appRecord.PfID );
                request.Response.SetProperty( Constants.QueryResult.ProductID, appRecord.ProdID );
                request.Response.SetProperty( Constants.QueryResult.IndicationID, appRecord.IndID );
                request.Response.SetProperty( Constants.QueryResult.RepositoryID, appRecord.RepoID );
            }
        }

        /// <summary>
        /// Shallow copy: the clone refers to the same appRecord and repoRecord objects. IsError and
        /// IsLocalSubmission are not copied, so the clone has both false.
        /// </summary>
        public SequenceBasicDbInfo Clone()
        {
            SequenceBasicDbInfo clone = new SequenceBasicDbInfo();
            clone.appRecord = appRecord;
            clone.repoRecord = repoRecord;
            clone.sequenceFolder = sequenceFolder;
            clone.applicationFolder = applicationFolder;
            clone.sequenceNum = sequenceNum;
            return clone;
        }
    }
}
