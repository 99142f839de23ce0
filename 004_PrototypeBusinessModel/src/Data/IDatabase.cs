using System;
using System.Collections.Generic;
using System.Data;

namespace Prototype.Business.Model.Data
{
    /// <summary>
    /// A database the data layer works through: one connection and at most one current
    /// transaction (ImplementMSAccess is the Access implementation).
    /// </summary>
    public interface IDatabase
    {
        IDatabase GetDuplicateConnectionObject();
        void OpenConnectionIfNotYetOpened();
        void OpenConnection();
        void CloseConnection();
        void StartTransaction();
        void StartTransactionAsReadUnCommitted();
        void CommitTransaction();
        void RollbackTransaction();
        DataTable GetTableData(string query, List<DatabaseParameter> parameter);
        DataRow GetTableDataRecord(string query, List<DatabaseParameter> parameter);
        string GetTableDataColumn(string query, List<DatabaseParameter> parameter);
        int ExecuteWithTransaction(string query, List<DatabaseParameter> parameter);
        int Execute(string query, List<DatabaseParameter> parameter);
        DataTable GetTableData(string query);
        DataRow GetTableDataRecord(string query);
        string GetTableDataColumn(string query);
        int Execute(string query);
        DateTime? ToDateTimeObject(string dataColumnValue);
        DateTime? ToDateObject(string dataColumnValue);
        bool IsRelatedRecordsException(Exception ex);
    }
}
