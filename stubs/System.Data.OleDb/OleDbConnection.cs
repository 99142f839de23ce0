// Stand-in for System.Data.OleDb.OleDbConnection on the Access engine (Microsoft.ACE.OLEDB.12.0):
// "Data Source" names the database file, which is opened as a SQLite file.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        private SqliteConnection inner;
        internal OleDbTransaction transaction;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : inner.State; }
        }

        internal SqliteConnection Inner
        {
            get
            {
                if (inner == null)
                {
                    throw new InvalidOperationException("The connection is not open.");
                }
                return inner;
            }
        }

        public void Open()
        {
            if (inner != null)
            {
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            }
            string file = null;
            foreach (string part in (ConnectionString ?? string.Empty).Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && string.Equals(part.Substring(0, eq).Trim(), "Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    file = part.Substring(eq + 1).Trim();
                }
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                throw new OleDbException("Could not find file '" + file + "'.");
            }
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = file;
            builder.Mode = SqliteOpenMode.ReadWrite;
            builder.ForeignKeys = true;
            builder.Pooling = false;
            SqliteConnection conn = new SqliteConnection(builder.ToString());
            conn.Open();
            // Access's Format(date, pattern), for the day, month, year, hour (h), minute (n) and
            // second tokens; a stored date is text, as ToStoredValue writes it.
            conn.CreateFunction("Format", (string value, string pattern) => value == null ? null
                : DateTime.Parse(value, CultureInfo.InvariantCulture).ToString(pattern.Replace('m', 'M').Replace('n', 'm').Replace('h', 'H'), CultureInfo.InvariantCulture));
            inner = conn;
        }

        public void Close()
        {
            if (inner == null)
            {
                return;
            }
            if (transaction != null && !transaction.IsCompleted)
            {
                transaction.Rollback();
            }
            transaction = null;
            inner.Dispose();
            inner = null;
        }

        public void Dispose()
        {
            Close();
        }

        public OleDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            if (transaction != null && !transaction.IsCompleted)
            {
                throw new InvalidOperationException("OleDbConnection does not support parallel transactions.");
            }
            transaction = new OleDbTransaction(this, Inner.BeginTransaction(isolationLevel));
            return transaction;
        }

        /// <summary>The connection's pending transaction, or null.</summary>
        internal OleDbTransaction Pending
        {
            get { return (transaction != null && !transaction.IsCompleted) ? transaction : null; }
        }
    }
}
