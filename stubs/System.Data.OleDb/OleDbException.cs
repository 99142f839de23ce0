// Stand-in for System.Data.OleDb.OleDbException: the error the Access provider raises, with Access's message.
using System;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message) : base(message)
        {
        }

        public OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
