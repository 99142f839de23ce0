using System.Xml;

using Prototype.Business.GlobalSettings;
using Prototype.Business.Model;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.DocUtil
{
    /// <summary>
    /// Class to read eCTD document (.xml document)
    /// </summary>
    public class DocReaderUtils
    {
        private IDatabase mDatabase             = null;
        private UserSessionInfo mUserInfo       = null;
        private bool isPublisherAssemblyDoc     = false;

        /// <summary>
        /// The connection is opened up front because every read or write below goes through a
        /// database lock.
        /// </summary>
        public DocReaderUtils(IDatabase database, UserSessionInfo userInfo, bool isSpecial)
        {
            mDatabase                           = database;
            mUserInfo                           = userInfo;

            isPublisherAssemblyDoc              = false;
            mDatabase.OpenConnectionIfNotYetOpened();
        }

        /// <summary>
        /// Read the entire content of the xml document using a file path
        /// Method takes in the path of a file, and creates an XML document using the path.
        /// Aim 
        /// LockManager class locks down the path of the xml document
        /// Loads the doc 
        /// Releases the access to the doc (in the finally clause)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public XmlDocument ReadXMLFile(string filePath)
        {
            // Each operation takes the lock, does the file work, and releases the lock in finally.
            // If Load throws, the lock is still released and the exception reaches the caller.
            XmlDocument doc                     = new XmlDocument();
            DocLockManager lockMgr              = new DocLockManager(this.mDatabase, this.mUserInfo);
            try
            {
                lockMgr.LockFile(filePath);
                doc.Load(filePath);
            }
            finally
            {
                lockMgr.ReleaseLock();
            }
            return doc;
        }

        /// <summary>
        /// Save the entire content of the xml document with a given file path
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="filePath"></param>
        public void SaveXMLFile(XmlDocument doc, string filePath)
        {
            // Same lock, save, release order as ReadXMLFile.
            DocLockManager lockMgr              = new DocLockManager(this.mDatabase, this.mUserInfo);
            try
            {
                lockMgr.LockFile(filePath);
                doc.Save(filePath);
            }
            finally
            {
                lockMgr.ReleaseLock();
            }
        }

        /// <summary>
        /// Read the entire content of a file contents given file path using a Doc Reader
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string GetFileContents(string filePath)
        {
            string data                         = null;
            DocLockManager lockMgr              = new DocLockManager(this.mDatabase, this.mUserInfo);
            try
            {
                // The lock is held only for the file read itself.
                lockMgr.LockFile(filePath);
                data                            = FileSystemOptions.GetFileContents(filePath);
            }
            finally
            {
                lockMgr.ReleaseLock();
            }
            return data;
        }

        /// <summary>
        /// Save the entire content of a file
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="DataContents"></param>
        public void SaveFileContents(string filePath, string DataContents)
        {
            DocLockManager lockMgr              = new DocLockManager(this.mDatabase, this.mUserInfo);
            try
            {
                // A failed save still commits the lock transaction in finally.
                lockMgr.LockFile(filePath);
                FileSystemOptions.SaveFileContents(filePath, DataContents);
            }
            finally
            {
                lockMgr.ReleaseLock();
            }
        }
    }
}
