// Stand-in for System.Data.OleDb.OleDbTransaction on the Access engine: a transaction of the SQLite file.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbTransaction : IDisposable
    {
        private OleDbConnection connection;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; private set; }

        internal bool IsCompleted
        {
            get { return connection == null; }
        }

        /// <summary>The connection, or null once the transaction has been committed or rolled back.</summary>
        public OleDbConnection Connection
        {
            get { return connection; }
        }

        public void Commit()
        {
            Complete().Commit();
        }

        public void Rollback()
        {
            Complete().Rollback();
        }

        public void Dispose()
        {
            if (!IsCompleted)
            {
                Rollback();
            }
        }

        private SqliteTransaction Complete()
        {
            if (IsCompleted)
            {
                throw new InvalidOperationException("This OleDbTransaction has completed; it is no longer usable.");
            }
            connection = null;
            SqliteTransaction t = Inner;
            Inner = null;
            return t;
        }
    }
}
