/*
 * Checks whether the shared common Access database and the first active datastore folder are
 * usable, and offers static helpers that open datastore databases or seed a datastore folder with
 * copies of the common files. Validate runs the checks in a fixed sequence, and each check runs
 * only when the ones before it passed. Each outcome is stored in a numbered Val_ flag.
 * SetErrorMessage then reports the first failed flag, and the flags are combined into a common-DB
 * result, which is returned, and a datastore result, which is stored in IsDataStoreValid. Most of
 * the static helpers return an open connection that this class never closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;
using Prototype.Data;
using Prototype.Data.SysAdmin;

namespace Prototype.Business.Config
{
    public class BasicConfig
    {
        /// <summary>
        /// All flags start false, and Validate only ever assigns true to Val_1, Val_2, Val_4 and
        /// Val_5, so these defaults are what mark those checks as failed or never reached.
        /// </summary>
        public BasicConfig()
        {
            Val_1_DBConnected = false;
            Val_2_ValidCommonDB = false;
            Val_3_CommonDBWriteEnabled = false;
            Val_4_DSConfigured = false;
            Val_5_DSValidDatastore = false;
            Val_6_DSContainAllFiles = false;
            Val_7_DSHasPermission = false;
            ErrorMessage = string.Empty;
            IsDataStoreValid = false;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_1_DBConnected;
        /// <summary>
        /// The seven Val_ flags are numbered in the order Validate evaluates them: flags 1 to 3
        /// describe the common database, and flags 4 to 7 describe the datastore.
        /// </summary>
        public bool Val_1_DBConnected
        {
            get { return val_1_DBConnected; }
            set { val_1_DBConnected = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_2_ValidCommonDB;
        public bool Val_2_ValidCommonDB
        {
            get { return val_2_ValidCommonDB; }
            set { val_2_ValidCommonDB = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_3_CommonDBWriteEnabled;
        public bool Val_3_CommonDBWriteEnabled
        {
            get { return val_3_CommonDBWriteEnabled; }
            set { val_3_CommonDBWriteEnabled = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_4_DSConfigured;
        public bool Val_4_DSConfigured
        {
            get { return val_4_DSConfigured; }
            set { val_4_DSConfigured = value; }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_5_DSValidDatastore;
        public bool Val_5_DSValidDatastore
        {
            get { return val_5_DSValidDatastore; }
            set { val_5_DSValidDatastore = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_6_DSContainAllFiles;
        public bool Val_6_DSContainAllFiles
        {
            get { return val_6_DSContainAllFiles; }
            set { val_6_DSContainAllFiles = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool val_7_DSHasPermission;
        public bool Val_7_DSHasPermission
        {
            get { return val_7_DSHasPermission; }
            set { val_7_DSHasPermission = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string errorMessage;
        /// <summary>
        /// Holds a message key from SetErrorMessage, with ": grpCommonDB" appended for
        /// common-database failures; it is empty when every flag passed.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isDataStoreValid;
        /// <summary>
        /// Set by Validate to the AND of flags 4 to 7; Validate itself returns only the
        /// common-database result.
        /// </summary>
        public bool IsDataStoreValid
        {
            get { return isDataStoreValid; }
            set { isDataStoreValid = value; }
        }


        /// <summary>
        /// When the desktop validator flag is set, this returns true at once, leaving every flag
        /// false and ErrorMessage untouched. Any exception inside the try block is swallowed, so
        /// the chain stops at the failing step and every later flag keeps its current value.
        /// </summary>
        public bool Validate()
        {
            bool isCommonDBValid;
            bool isDataStoreValid;

            if (GlobalConstants.IsDesktopValidator == true)
            {
                return true;
            }

            IDatabase objDB = null;

            try
            {
                string dbCommon = ConfigUtil.GetDBCommonDatabase();
                string connURL = DatabaseFactory.GetMSAccessConnectionURL(dbCommon);

                // No session is passed here, because the common database is opened before any user
                // context exists.
                objDB = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, connURL);
                objDB.OpenConnection();
                Val_1_DBConnected = true; // common db is connected

                SysDatastore objSysDatastore = new SysDatastore(objDB);
                List<SysDatastore> lstDatastore = objSysDatastore.LoadActiveDatastoreList();
                // This flag means only that loading the active list did not throw; an empty list
                // still counts as a valid common database.
                Val_2_ValidCommonDB = true;

                // The common database counts as writable when its file is not marked read-only.
                Val_3_CommonDBWriteEnabled = (FileSystemOptions.VerifyReadOnlyFile(dbCommon) == false);

                // Set read/write access
                if (Val_3_CommonDBWriteEnabled == false)
                {
                    // One attempt is made to clear the read-only attribute, and the check is then
                    // repeated, so a file whose attribute cannot be cleared leaves flag 3 false.
                    FileSystemOptions.ResetReadonlyFlag(dbCommon);
                    Val_3_CommonDBWriteEnabled = (FileSystemOptions.VerifyReadOnlyFile(dbCommon) == false);
                }

                // The datastore checks run only when the common database is writable; otherwise
                // flags 4 to 7 stay false.
                if (Val_3_CommonDBWriteEnabled == true){
                    if (lstDatastore.Count > 0)
                    {
                        Val_4_DSConfigured = true;

                        // Only the first active datastore in the loaded list is checked.
                        string datastoreFolder = lstDatastore[0].DatasorePath;
                        if (FileSystemOptions.VerifyFolderExists(datastoreFolder) == true)
                        {
                            Val_5_DSValidDatastore = true;

                            Val_6_DSContainAllFiles = this.VerifyNecessaryFilesInDatastore(datastoreFolder);
                            if (Val_6_DSContainAllFiles == true)
                            {
                                // The write test runs only after the required files are confirmed
                                // to exist.
                                Val_7_DSHasPermission = this.VerifyWriteAccessOfDatastore(datastoreFolder);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
            finally
            {
                // The connection is closed even after a swallowed exception; objDB is still null
                // when building or creating the database instance threw.
                if (objDB != null)
                {
                    objDB.CloseConnection();
                }
            }

            
            // Check both common db and data store are valid.
            this.SetErrorMessage(); // set error message either common db or datastore are not valid
            // Example: with flags 1 and 2 true and flag 3 false, this returns false, ErrorMessage
            // becomes "errMsgCommonStoreIsReadOnly: grpCommonDB" and IsDataStoreValid is false.
            isCommonDBValid = Val_1_DBConnected && Val_2_ValidCommonDB && Val_3_CommonDBWriteEnabled;
            isDataStoreValid = Val_4_DSConfigured && Val_5_DSValidDatastore && Val_6_DSContainAllFiles;
            isDataStoreValid = isDataStoreValid && Val_7_DSHasPermission;
            this.IsDataStoreValid = isDataStoreValid;

            return isCommonDBValid;
        }

        #region Common DB & Datastore Connection verifier

        /// <summary>
        /// The checks run in flag order, so only the first false flag is reported. If all seven
        /// flags are true, the message stays empty.
        /// </summary>
        private void SetErrorMessage()
        {
            this.ErrorMessage = string.Empty;

            if (!(this.Val_1_DBConnected))
            {
                this.ErrorMessage = "errMsgCommonStoreNotConneced";
                this.ErrorMessage += ": grpCommonDB";
            }
            else if (!(this.Val_2_ValidCommonDB))
            {
                this.ErrorMessage = "errMsgNoOrgExistsInCommonStore";
                this.ErrorMessage += ": grpCommonDB";
            }
            else if (!(this.Val_3_CommonDBWriteEnabled))
            {
                this.ErrorMessage = "errMsgCommonStoreIsReadOnly";
                this.ErrorMessage += ": grpCommonDB";
            }
            else if (!(this.Val_4_DSConfigured))
            {
                this.ErrorMessage = "errMsgDataStoreNotConfigured";
            }
            else if (!(this.Val_5_DSValidDatastore))
            {
                this.ErrorMessage = "errMsgDataStoreRegisterationMismatch";
            }
            else if (!(this.Val_6_DSContainAllFiles))
            {
                this.ErrorMessage = "errMsgDataStoreIsNotSetupCorrectly";
            }
            else if (!(this.Val_7_DSHasPermission))
            {
                this.ErrorMessage = "errMsgNoPermissionToOpenDataStore";
            }
        }

        /// <summary>
        /// Writes a file with a freshly generated name into the folder, then deletes it. The result
        /// is true only if the file appeared after the write and was gone after the delete; any
        /// exception yields false.
        /// </summary>
        private bool VerifyWriteAccessOfDatastore(string datastoreFolder)
        {
            bool flag = false;
            string filePath;

            try
            {
                filePath = PathOptions.Combine(datastoreFolder, TextOption.Get34BitGUID() + ".txt");
                FileSystemOptions.SaveFileContents(filePath, "Datastore write test");

                if (FileSystemOptions.VerifyFileExists(filePath))
                {
                    FileSystemOptions.DeleteFile(filePath);
                    if (FileSystemOptions.VerifyFileExists(filePath) == false)
                    {
                        flag = true;
                    }
                }
            }
            catch
            {
            }
            return flag;
        }

        /// <summary>
        /// Each name is looked up under the datastore folder's DOCSDATASTORE_FOLDER subfolder. The
        /// first missing file throws, and the catch turns that into false, so true means both files
        /// exist.
        /// </summary>
        public bool VerifyNecessaryFilesInDatastore(string datastoreFolder)
        {
            bool flag = false;
            try
            {
                List<string> lstFilenames = new List<string>();
                lstFilenames.Add("CommonData");
                lstFilenames.Add("CommonDoc");

                for (int i = 0; i < lstFilenames.Count; i++)
                {
                    string filename = lstFilenames[i];
                    string filePath = PathOptions.Combine(datastoreFolder, GlobalConstants.DOCSDATASTORE_FOLDER, filename);
                    if (!FileSystemOptions.VerifyFileExists(filePath))
                    {
                        string msg = "Cannot find file";
                        throw new Exception(msg);
                    }
                }
                flag = true;
            }
            catch
            {
            }
            return flag;
        }

        #endregion


        /// <summary>
        /// Returns the datastore data database with its connection already open, and closing it is
        /// left to the caller.
        /// </summary>
        public static IDatabase GetDatastoreDB(RequestReader request, string datastoreFolder)
        {
            string datastoreFile = ConfigUtil.GetDatastoreData(datastoreFolder);
            string connURL = DatabaseFactory.GetMSAccessConnectionURL(datastoreFile);
            IDatabase db = DatabaseFactory.GetDatabaseInstance(request.session, DatabaseProvider.MicrosoftAccess, connURL);
            db.OpenConnection();
            return db;
        }

        /// <summary>
        /// Unlike the other helpers, this returns the document database without opening its
        /// connection.
        /// </summary>
        public static IDatabase GetLockDocsDB(RequestReader request, string datastoreFolder)
        {
            string datastoreFile = ConfigUtil.GetDatastoreDOC(datastoreFolder);
            string connURL = DatabaseFactory.GetMSAccessConnectionURL(datastoreFile);
            IDatabase db = DatabaseFactory.GetDatabaseInstance(request.session, DatabaseProvider.MicrosoftAccess, connURL);
            return db;
        }

        /// <summary>
        /// Returns null when the session has no datastore ID. Otherwise it looks up the datastore's
        /// folder in the common database, records that folder in request.DatastoreLocation, and
        /// opens the data database there.
        /// </summary>
        public static IDatabase GetDatastoreDB(RequestReader request)
        {
            IDatabase db = null;

            string datastoreID = request.session.DatastoreID;
            if (!(TextOption.IsEmpty(datastoreID)))
            {
                SysDatastore objDatastore = new SysDatastore(request.CommonDB);
                SysDatastore objSysDatastore = objDatastore.Load(datastoreID);
                string datastoreFolder = objSysDatastore.DatasorePath;
                request.DatastoreLocation = datastoreFolder;
                db = BasicConfig.GetDatastoreDB(request, datastoreFolder);
            }
            return db;
        }

        /// <summary>
        /// Same lookup as the request-based overload, but it takes the common database and session
        /// explicitly and records no location; it returns null for an empty ID.
        /// </summary>
        public static IDatabase GetDatastoreDBDirect(string datastoreID, IDatabase dbCommon, UserSessionInfo session)
        {
            IDatabase datastoreDB = null;

            if (!(TextOption.IsEmpty(datastoreID)))
            {
                SysDatastore objDatastore = new SysDatastore(dbCommon);
                SysDatastore objSysDatastore = objDatastore.Load(datastoreID);
                string datastoreFolder = objSysDatastore.DatasorePath;
                string datastoreFile = ConfigUtil.GetDatastoreData(datastoreFolder);

                string connURL =  DatabaseFactory.GetMSAccessConnectionURL(datastoreFile);
                datastoreDB = DatabaseFactory.GetDatabaseInstance(session, DatabaseProvider.MicrosoftAccess, connURL);
                datastoreDB.OpenConnection();
            }
            return datastoreDB;
        }

        /// <summary>
        /// Copies the common data and document files into the datastore folder's data and document
        /// paths, then clears the read-only attribute on both copies so the new datastore is
        /// writable.
        /// </summary>
        public static void CopyNecessaryFilesToDatatstore(string datastoreFolder)
        {
            ConfigUtil objUni = new ConfigUtil();

            string datastoreDataFile = ConfigUtil.GetDatastoreData(datastoreFolder);
            string datastoreDocFile = ConfigUtil.GetDatastoreDOC(datastoreFolder);

            string commonDataFile = ConfigUtil.GetCommonData();
            string commonDocFile = ConfigUtil.GetCommonDOC();

            FileSystemOptions.CopyFile(commonDataFile, datastoreDataFile);
            FileSystemOptions.CopyFile(commonDocFile, datastoreDocFile);

            FileSystemOptions.ApplyReadonlyFlag(datastoreDataFile, false);
            FileSystemOptions.ApplyReadonlyFlag(datastoreDocFile, false);
        }        
    }
}
