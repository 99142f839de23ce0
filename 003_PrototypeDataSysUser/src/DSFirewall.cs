using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// Data-access record for the data store's IP firewall (sys_firewall): whether every address
    /// may connect, the approved addresses and the restricted addresses, one row per entry.
    /// </summary>
    public class DSFirewall
    {
        public const string TYPE_ALL = "ALL";
        public const string TYPE_ALLOWED = "ALLOWED";
        public const string TYPE_RESTRICTED = "RESTRICTED";

        private IDatabase m_databaseImpl = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_allipallowed = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<string> m_allowedip = new List<string>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<string> m_restrictedip = new List<string>();

        public DSFirewall(IDatabase databaseImpl)
        {
            m_databaseImpl = databaseImpl;
        }

        public bool IsAllIPAllowed { get { return m_allipallowed; } set { m_allipallowed = value; } }
        public List<string> ListAllowedIP { get { return m_allowedip; } }
        public List<string> ListRestrictedIP { get { return m_restrictedip; } }

        /// <summary>
        /// Loads the firewall entries. With no ALL row stored, every address is allowed.
        /// </summary>
        public void ReadRecord()
        {
            m_allipallowed = true;
            m_allowedip.Clear();
            m_restrictedip.Clear();

            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            string queryString = "select * from sys_firewall order by fw_index";
            DataTable dataTable = m_databaseImpl.GetTableData(queryString, parameterList);
            if (dataTable != null)
            {
                for (int index = 0; index < dataTable.Rows.Count; index++)
                {
                    DataRow row = dataTable.Rows[index];
                    string type = row["fw_type"] != null ? row["fw_type"].ToString() : string.Empty;
                    string value = row["fw_value"] != null ? row["fw_value"].ToString() : string.Empty;
                    if (TextOption.TextEquals(type, TYPE_ALL))
                        m_allipallowed = TextOption.GetBoolFromString(value);
                    else if (TextOption.TextEquals(type, TYPE_ALLOWED))
                        m_allowedip.Add(value);
                    else if (TextOption.TextEquals(type, TYPE_RESTRICTED))
                        m_restrictedip.Add(value);
                }
            }
        }

        /// <summary>
        /// Replaces every stored entry with the given setting and lists, in one transaction.
        /// </summary>
        public int InsertRecord(bool allIPAllowed, List<string> allowedIP, List<string> restrictedIP, string createdUser)
        {
            DateTime createdTS = DateTime.Now.ToUniversalTime();
            int val = 0;
            try
            {
                m_databaseImpl.StartTransaction();
                m_databaseImpl.Execute("delete from sys_firewall", new List<DatabaseParameter>());
                int fwIndex = 0;
                val += InsertEntry(fwIndex++, TYPE_ALL, TextOption.GetStringFromBool(allIPAllowed), createdTS, createdUser);
                for (int i = 0; i < allowedIP.Count; i++)
                    val += InsertEntry(fwIndex++, TYPE_ALLOWED, allowedIP[i], createdTS, createdUser);
                for (int i = 0; i < restrictedIP.Count; i++)
                    val += InsertEntry(fwIndex++, TYPE_RESTRICTED, restrictedIP[i], createdTS, createdUser);
                m_databaseImpl.CommitTransaction();
            }
            catch (Exception)
            {
                m_databaseImpl.RollbackTransaction();
                throw;
            }
            return val;
        }

        private int InsertEntry(int fwIndex, string type, string value, DateTime createdTS, string createdUser)
        {
            string query = "insert into sys_firewall (fw_index, fw_type, fw_value, created_ts, created_by) values (?, ?, ?, ?, ?) ";
            List<DatabaseParameter> parameterList = new List<DatabaseParameter>();
            parameterList.Add(new DatabaseParameter("fw_index", fwIndex.ToString()));
            parameterList.Add(new DatabaseParameter("fw_type", type));
            parameterList.Add(new DatabaseParameter("fw_value", value));
            parameterList.Add(new DatabaseParameter("created_ts", createdTS, DatabaseParamType.DateTime));
            parameterList.Add(new DatabaseParameter("created_by", createdUser));
            return m_databaseImpl.Execute(query, parameterList);
        }

        /// <summary>
        /// A restricted address is refused; otherwise an address passes when every address is
        /// allowed or when it is an approved one.
        /// </summary>
        public bool IsIPAddressCanBeAllowed(string ipAddress)
        {
            for (int i = 0; i < m_restrictedip.Count; i++)
            {
                if (TextOption.TextEquals(m_restrictedip[i], ipAddress))
                    return false;
            }
            if (m_allipallowed)
                return true;
            for (int i = 0; i < m_allowedip.Count; i++)
            {
                if (TextOption.TextEquals(m_allowedip[i], ipAddress))
                    return true;
            }
            return false;
        }
    }
}
