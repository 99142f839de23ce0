/*
 * Guards access to a document path through a lock table in the database. LockFile normalises the
 * path, then looks up or creates the lock entry for it. It opens a read-uncommitted transaction
 * and writes to that entry, retrying while the write fails with a recognised conflict message. The
 * transaction stays open after LockFile returns and ReleaseLock commits it, so each LockFile has
 * to be followed by ReleaseLock on the same instance, as the try/finally blocks in DocReaderUtils
 * do.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.AccessControl;

using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Data;
using System.Threading;

namespace Prototype.Business.DocUtil
{
    /// <summary>
    /// Class to manage eCTD document read/write opeations for concurrent users
    /// </summary>
    public class DocLockManager
    {
        /// <summary>
        /// Database whose transaction is started in LockFile and committed in ReleaseLock.
        /// </summary>
        private IDatabase mDatabase                         = null;
        /// <summary>
        /// Supplies the user name written with each lock entry.
        /// </summary>
        private UserSessionInfo mUserInfo                   = null;

        public DocLockManager(IDatabase database, UserSessionInfo userInfo)
        {
            mDatabase                                       = database;
            mUserInfo                                       = userInfo;
        }

        /// <summary>
        /// Method to lock a file
        /// </summary>
        /// <param name="filePath"></param>
        public void LockFile(string filePath)
        {
            try
            {
                // Normalising first makes every call for the same file use the same lookup key.
                filePath                                    = NormalziePath(filePath);
                string lockedDirPath                        = GetLockedFolderPath(filePath);
                string lockName                             = GetLockEntryName(filePath, lockedDirPath);

                // An empty lock name means no entry was found or created, and the method returns
                // without locking.
                if (TextOption.IsEmpty(lockName))
                    return;

                LockFile(lockName, lockedDirPath);
            }
            catch (Exception )
            { 
                
            }

        }

        public void ReleaseLock()
        {
            try
            {
                // Commits the transaction that LockFile opened, and any error from the commit is
                // discarded.
                mDatabase.CommitTransaction();
            }
            catch
            { 
                
            }
        }

        /// <summary>
        /// Writes the lock entry, retrying while the row is held by another session
        /// </summary>
        /// <param name="lockName"></param>
        /// <param name="lockedDirPath"></param>
        private void LockFile(string lockName, string lockedDirPath)
        {
            // The time is taken once, so every retry writes the time of the first attempt.
            DateTime currTime                               = System.DateTime.Now.ToUniversalTime();
            // The statement text is built around the table name from GetLockedFolderPath, and the
            // values go in as parameters.
            string sqlCmd                                   = StringTable.zd(1595430049) + lockedDirPath + StringTable.zd(1595429971);
            try
            {
                // The read-uncommitted transaction is started before the loop and left open for
                // ReleaseLock.
                mDatabase.StartTransactionAsReadUnCommitted();
                // The loop has no retry limit: it ends only on a successful write or on an
                // exception whose message lacks the conflict text.
                while (true)
                {
                    bool isLockConflict                     = false;
                    try
                    {
                        List<DatabaseParameter> _Parameters = new List<DatabaseParameter>();
                        _Parameters.Add(new DatabaseParameter(StringTable.zd(1595429926), StringTable.zd(1595419531)));
                        _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430359), currTime, DatabaseParamType.DateTime));
                        _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430344), mUserInfo.UserName));
                        _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430397), lockName));
                        mDatabase.Execute(sqlCmd, _Parameters);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Matching is done on the lowercased exception message, so it depends on
                        // the wording of the database error.
                        isLockConflict                      = ex.Message.ToLower().Contains(StringTable.zd(1595419633));
                        if (!isLockConflict)
                        {
                            throw;
                        }
                        // Waits 2 ms before running the same statement again.
                        Thread.Sleep(2);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the id of the lock entry for the given path, creating the entry if it does not exist
        /// </summary>
        /// <param name="relPath"></param>
        /// <param name="lockedDirPath"></param>
        private string GetLockEntryName(string relPath, string lockedDirPath)
        {
            string lockName                                 = string.Empty;
            try
            {
                string sqlCmd                               = StringTable.zd(1595430381) + lockedDirPath + StringTable.zd(1595430281);
                string lockPath                             = string.Empty;
                string lockPathSize                         = string.Empty;
                // The path serves as both lookup keys.
                GetLockKeys(relPath, out lockPath, out lockPathSize);
                List<DatabaseParameter> _Parameters         = new List<DatabaseParameter>();
                _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430228), lockPath));
                _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430209), lockPathSize));
                DataTable table                             = mDatabase.GetTableData(sqlCmd, _Parameters);
                // An existing row supplies the lock name, and a null column value gives an empty
                // name.
                if (table != null && table.Rows.Count > 0)
                {
                    DataRow row                             = table.Rows[0];
                    lockName                                = row[StringTable.zd(1595430258)]?.ToString() ?? string.Empty;
                }
                else
                {
                    // When no row exists, a new entry is inserted in its own transaction with a
                    // fresh id from TextOption.Get34BitGUID, the fixed status value, the UTC time
                    // and the user name.
                    DateTime currTime                       = System.DateTime.Now.ToUniversalTime();
                    string newLockName                      = TextOption.Get34BitGUID();
                    sqlCmd                                  = StringTable.zd(1595430269) + lockedDirPath + StringTable.zd(1595430160);
                    _Parameters                             = new List<DatabaseParameter>();
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430397), newLockName));
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430228), lockPath));
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430209), lockPathSize));
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595429926), StringTable.zd(1595419227)));
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430359), currTime, DatabaseParamType.DateTime));
                    _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430344), mUserInfo.UserName));
                    mDatabase.ExecuteWithTransaction(sqlCmd, _Parameters);
                    lockName                                = newLockName;
                }
            }
            catch (Exception)
            {
                // If the lookup or the insert throws, a plain read is tried so that an entry
                // present by then is still used; otherwise the result is empty.
                lockName                                    = ReadLockEntryName(relPath, lockedDirPath);
            }
            return lockName;
        }

        /// <summary>
        /// Reads the id of an existing lock entry, empty if none is found
        /// </summary>
        /// <param name="relPath"></param>
        /// <param name="lockedDirPath"></param>
        private string ReadLockEntryName(string relPath, string lockedDirPath)
        {
            // Runs the same lookup as GetLockEntryName without inserting, and any failure leaves
            // the name empty.
            string lockName                                 = string.Empty;
            try
            {
                string sqlCmd                               = StringTable.zd(1595430381) + lockedDirPath + StringTable.zd(1595430281);
                string lockPath                             = string.Empty;
                string lockPathSize                         = string.Empty;
                GetLockKeys(relPath, out lockPath, out lockPathSize);
                List<DatabaseParameter> _Parameters         = new List<DatabaseParameter>();
                _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430228), lockPath));
                _Parameters.Add(new DatabaseParameter(StringTable.zd(1595430209), lockPathSize));
                DataTable table                             = mDatabase.GetTableData(sqlCmd, _Parameters);
                if (table != null && table.Rows.Count > 0)
                {
                    DataRow row                             = table.Rows[0];
                    lockName                                = row[StringTable.zd(1595430258)]?.ToString() ?? string.Empty;
                }
            }
            catch (Exception)
            {
            }
            return lockName;
        }

        #region Misc
        private string GetLockedFolderPath(string filePath)
        {
            return StringTable.zd(1595430556);
        }

        private void GetLockKeys(string filePath, out string lockPath, out string lockPathSize)
        {
            lockPath                            = filePath;
            lockPathSize                        = filePath;
        }

        /// <summary>
        /// Execute invoke is case-insensitive
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string NormalziePath(string filePath)
        {
            // After PathTrim, surrounding spaces are removed and the text is lowercased, so paths
            // that differ only in letter case, such as "C:\Data\A.XML" and "c:\data\a.xml", share
            // one key.
            filePath                            = PathOptions.PathTrim(filePath);
            filePath                            = filePath.Trim().ToLower();
            return filePath;
        }

        #endregion
    }
}
