// Stand-in for System.Data.OleDb.OleDbDataAdapter: fills a table from its select command, opening and
// closing the connection itself only when it was closed.
using System;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : IDisposable
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            OleDbConnection connection = SelectCommand.Connection;
            bool opened = false;
            if (connection != null && connection.State == ConnectionState.Closed)
            {
                connection.Open();
                opened = true;
            }
            try
            {
                return SelectCommand.Fill(dataTable);
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
