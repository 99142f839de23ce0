/*
 * Wraps one OLE DB connection and at most one current transaction per instance, and runs queries
 * and commands on it for a user session. The caller first opens the connection with OpenConnection
 * or OpenConnectionIfNotYetOpened, may then start a transaction, and then runs reads or writes.
 * Every command is built on the shared connection field and joins the current transaction if there
 * is one. The read methods build on one another: GetTableDataColumn calls GetTableDataRecord,
 * which calls GetTableData. Failures while opening, reading or executing are logged and then
 * rethrown.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace Prototype.Data
{
    public class ImplementMSAccess : IDatabase
    {
        /// <summary>
        /// OLE DB connection string given at construction; it is reused for each new connection and
        /// by GetDuplicateConnectionObject.
        /// </summary>
        private string connectionURL;
        private OleDbConnection connection = null;
        /// <summary>
        /// Current transaction, or null when none is active; commands built in this class attach it
        /// so they run inside it.
        /// </summary>
        private OleDbTransaction transaction = null;
        private AuditLogger logger = null;
        /// <summary>
        /// May be null; error logging then records an empty user name.
        /// </summary>
        private UserSessionInfo userInfo = null;

        public ImplementMSAccess(UserSessionInfo userInfo, string connectionURL)
        {
            this.connectionURL = connectionURL;
            this.userInfo = userInfo;

            logger = new AuditLogger(this.GetType().ToString());
        }

        /// <summary>
        /// Returns an independent object with the same session and connection string but no
        /// connection or transaction, so the caller must open it separately.
        /// </summary>
        public IDatabase GetDuplicateConnectionObject()
        {
            IDatabase db = new ImplementMSAccess(this.userInfo, this.connectionURL);

            return db;
        }

        public void OpenConnectionIfNotYetOpened()
        {
            try
            {
                // A missing connection, or one that was closed or failed to open, is replaced by a
                // newly opened one.
                if (connection == null || connection.State != ConnectionState.Open)
                {
                    connection = new OleDbConnection(this.connectionURL);
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Empty, string.Empty, ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Unlike OpenConnectionIfNotYetOpened, this opens a new connection even when one is
        /// already open and replaces the field.
        /// </summary>
        public void OpenConnection()
        {
            try
            {
                connection = new OleDbConnection(this.connectionURL);
                connection.Open();
            }
            catch (Exception ex)
            {
                logger.Error(string.Empty, string.Empty, ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Closes the connection only if it is open. Any exception is swallowed, including the one
        /// raised when no connection was ever opened, so this call never throws.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            catch
            {
            }
        }

        public void StartTransaction()
        {
            // Requires an open connection; the transaction field is cleared after commit or
            // rollback.
            transaction = connection.BeginTransaction();
        }

        /// <summary>
        /// Same as StartTransaction, but reads inside the transaction can see changes that other
        /// transactions have not yet committed.
        /// </summary>
        public void StartTransactionAsReadUnCommitted()
        {
            transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Clearing the field lets later commands run outside any transaction; calling this with no
        /// active transaction throws.
        /// </summary>
        public void CommitTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void RollbackTransaction()
        {
            transaction.Rollback();
            transaction = null;
        }

        public DataTable GetTableData(string query, List<DatabaseParameter> parameter)
        {
            DataTable dt = null;

            try
            {
                OleDbDataAdapter dataSource = new OleDbDataAdapter(query, this.connection);
                // 600 seconds, so long-running selects get up to ten minutes.
                dataSource.SelectCommand.CommandTimeout = 600;
                // Assigned even when null, so the select joins the current transaction only if one
                // is active.
                dataSource.SelectCommand.Transaction = this.transaction;

                this.AddParametersTo(dataSource.SelectCommand, parameter);

                DataTable dataTable = new DataTable();
                // Fill opens a closed connection itself and closes it again afterwards, but it
                // runs on an already open connection as is.
                dataSource.Fill(dataTable);

                dt = dataTable;
            }
            catch (Exception ex)
            {
                // The log entry carries the session's user name, or empty text when there is no
                // session or no name.
                string userName = string.Empty;
                if (userInfo != null)
                {
                    userName = userInfo.UserName ?? string.Empty;
                }

                logger.Error("GetTableData", userName, ex.ToString());
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Returns the first row, or null when the query yields no rows.
        /// </summary>
        public DataRow GetTableDataRecord(string query, List<DatabaseParameter> parameter)
        {
            DataRow dr = null;

            try
            {
                DataTable dt = this.GetTableData(query, parameter);

                if (dt != null && dt.Rows.Count > 0)
                {
                    dr = dt.Rows[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dr;
        }

        /// <summary>
        /// Returns the first column of the first row as text, or null when there are no rows; a
        /// database NULL comes back as an empty string, because DBNull converts to empty text.
        /// </summary>
        public string GetTableDataColumn(string query, List<DatabaseParameter> parameter)
        {
            string columnValue = null;

            try
            {
                DataRow dr = this.GetTableDataRecord(query, parameter);
                if (dr != null)
                {
                    columnValue = dr[0].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return columnValue;
        }

        /// <summary>
        /// Runs one Execute inside its own transaction on the current connection. On success it
        /// commits; on failure it rolls back and rethrows, so the caller sees either all or none of
        /// the statement's changes.
        /// </summary>
        public int ExecuteWithTransaction(string query, List<DatabaseParameter> parameter)
        {
            int rowsAffected = -100;

            try
            {
                this.StartTransaction();
                rowsAffected = this.Execute(query, parameter);
                this.CommitTransaction();
            }
            catch (Exception ex)
            {
                this.RollbackTransaction();
                throw ex;
            }

            return rowsAffected;
        }

        public int Execute(string query, List<DatabaseParameter> parameter)
        {
            int rowsAffected = -100;

            try
            {
                OleDbCommand cmd = new OleDbCommand(query, this.connection);

                this.AddParametersTo(cmd, parameter);

                if (this.transaction != null)
                {
                    cmd.Transaction = this.transaction;
                }

                // For INSERT, UPDATE and DELETE this returns the number of rows affected.
                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string userName = string.Empty;
                if (userInfo != null)
                {
                    userName = userInfo.UserName ?? string.Empty;
                }

                logger.Error("Execute", userName, ex.ToString());
                throw ex;
            }

            return rowsAffected;
        }

        /// <summary>
        /// The single-argument overloads below pass a null parameter list, which AddParametersTo
        /// treats as having no parameters.
        /// </summary>
        public DataTable GetTableData(string query)
        {
            DataTable dt = this.GetTableData(query, null);
            return dt;
        }

        public DataRow GetTableDataRecord(string query)
        {
            DataRow dr = this.GetTableDataRecord(query, null);
            return dr;
        }

        public string GetTableDataColumn(string query)
        {
            string columnValue = this.GetTableDataColumn(query, null);
            return columnValue;
        }

        public int Execute(string query)
        {
            int rowsAffected = this.Execute(query, null);
            return rowsAffected;
        }

        /// <summary>
        /// Returns null when TextOption.IsEmpty reports the text empty. Otherwise it parses with
        /// the current culture and throws FormatException on unparsable text.
        /// </summary>
        public DateTime? ToDateTimeObject(string dataColumnValue)
        {
            DateTime? timeValue = null;

            if (TextOption.IsEmpty(dataColumnValue) == false)
            {
                timeValue = DateTime.Parse(dataColumnValue);
            }

            return timeValue;
        }


        /// <summary>
        /// Parses exactly like ToDateTimeObject, so any time part in the text is kept.
        /// </summary>
        public DateTime? ToDateObject(string dataColumnValue)
        {
            DateTime? dateValue = null;

            if (TextOption.IsEmpty(dataColumnValue) == false)
            {
                dateValue = DateTime.Parse(dataColumnValue);
            }

            return dateValue;
        }

        /// <summary>
        /// Classifies an exception by its text alone. The lowercased full text of ex.ToString(),
        /// which includes inner exceptions and the stack trace, matches if it contains
        /// "referential" or "related records".
        /// </summary>
        public bool IsRelatedRecordsException(Exception ex)
        {
            bool isError = false;
            string errorMessage = ex.ToString().Trim().ToLower();

            if (errorMessage.Contains("referential") || errorMessage.Contains("related records"))
            {
                isError = true;
            }

            return isError;
        }

        /// <summary>
        /// Converts each DatabaseParameter into an OleDbParameter in list order. OLE DB binds
        /// parameters by position, not by name, so the list order must match the order of the
        /// placeholders in the query.
        /// </summary>
        private void AddParametersTo(OleDbCommand cmd, List<DatabaseParameter> parameter)
        {
            if (parameter == null)
            {
                return;
            }

            for (int cnt = 0; cnt < parameter.Count; cnt++)
            {
                DatabaseParameter param = parameter[cnt];
                // A null value is sent to the database as DBNull.
                if (param.Value == null)
                {
                    param.Value = DBNull.Value;
                }

                //INFO; Check the type and then convert any other type value into the type
                OleDbParameter oprm;
                // Boolean and Short take the same path as the final else branch, so the provider
                // infers the type from the value.
                if (param.DbType == DatabaseParamType.Boolean)
                {
                    oprm = new OleDbParameter(param.Name, param.Value);
                }
                else if (param.DbType == DatabaseParamType.Short)
                {
                    oprm = new OleDbParameter(param.Name, param.Value);
                }
                else if (param.DbType == DatabaseParamType.DateTime)
                {
                    // Throws InvalidCastException if the value is not a DateTime; a null or
                    // DBNull value is passed as DBNull.
                    // An explicit Date type avoids the default DBTimeStamp mapping, whose
                    // fractional seconds Access can reject as a data type mismatch.
                    oprm = new OleDbParameter(param.Name, OleDbType.Date);
                    if (param.Value is DBNull)
                    {
                        oprm.Value = DBNull.Value;
                    }
                    else
                    {
                        oprm.Value = (DateTime)param.Value;
                    }
                }
                else
                { 
                    oprm = new OleDbParameter(param.Name, param.Value);
                }

                cmd.Parameters.Add(oprm);
            }
        }
    }
}
