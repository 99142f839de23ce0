// Stand-in for System.Data.OleDb.OleDbCommand on the Access engine. It runs the given SQL on the
// SQLite file as Access runs it: parameters (? and @name) are bound by position, [bracketed] names
// are kept, SELECT TOP n becomes LIMIT n, and a command text that is only a name runs the saved
// query of that name, which the database file keeps in its MSysQueries table. A table's column whose
// name another output column shares is named table.column, as Access names it. Other SQL is passed
// on as given, so what Access rejects fails here too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        private static readonly Regex NameOnly = new Regex(@"^\[?(\w+)\]?$");
        private static readonly Regex ParametersClause = new Regex(@"^\s*PARAMETERS\s+([^;]*);", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s+(\d+)\s", RegexOptions.IgnoreCase);

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
            CommandTimeout = 30;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public int CommandTimeout { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Prepare("ExecuteNonQuery"))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw Translate(ex, cmd.CommandText);
                }
            }
        }

        /// <summary>Runs the query and loads its rows into the table, typed by the columns' declared types.</summary>
        internal int Fill(DataTable table)
        {
            using (SqliteCommand cmd = Prepare("Fill"))
            {
                try
                {
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        Type[] types = new Type[reader.FieldCount];
                        DataTable schema = reader.GetSchemaTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            types[i] = ColumnType(reader, i);
                            string name = reader.GetName(i);
                            // As Access names a table's column whose name another output column
                            // also has: by its table.
                            string source = schema.Rows[i]["BaseTableName"] as string;
                            for (int j = 0; j < reader.FieldCount && !string.IsNullOrEmpty(source); j++)
                            {
                                if (j != i && string.Equals(reader.GetName(j), name, StringComparison.OrdinalIgnoreCase))
                                {
                                    name = source + "." + name;
                                    break;
                                }
                            }
                            string unique = name;
                            for (int n = 1; table.Columns.Contains(unique); n++)
                            {
                                unique = name + n;
                            }
                            table.Columns.Add(unique, types[i]);
                        }
                        int rows = 0;
                        while (reader.Read())
                        {
                            object[] values = new object[reader.FieldCount];
                            for (int i = 0; i < values.Length; i++)
                            {
                                values[i] = ToColumnValue(reader.GetValue(i), types[i]);
                            }
                            table.Rows.Add(values);
                            rows++;
                        }
                        return rows;
                    }
                }
                catch (SqliteException ex)
                {
                    throw Translate(ex, cmd.CommandText);
                }
            }
        }

        public void Dispose()
        {
        }

        private SqliteCommand Prepare(string method)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException(method + " requires an open and available Connection.");
            }
            OleDbTransaction pending = Connection.Pending;
            if (pending != null && Transaction != pending)
            {
                throw new InvalidOperationException(method + " requires the command to have a transaction when the connection assigned to the command is in a pending local transaction.  The Transaction property of the command has not been initialized.");
            }

            string sql = (CommandText ?? string.Empty).Trim();
            Match name = NameOnly.Match(sql);
            if (name.Success)
            {
                sql = SavedQuery(name.Groups[1].Value);
            }

            List<string> names = new List<string>();
            Match declared = ParametersClause.Match(sql);
            if (declared.Success)
            {
                foreach (string item in declared.Groups[1].Value.Split(','))
                {
                    names.Add(item.Trim().Split(' ')[0].Trim('[', ']').ToLowerInvariant());
                }
                sql = sql.Substring(declared.Length);
            }
            sql = BindNames(sql, names);

            Match top = Top.Match(sql);
            if (top.Success)
            {
                sql = top.Groups[1].Value + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
            }

            SqliteCommand cmd = Connection.Inner.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = CommandTimeout;
            cmd.Transaction = pending == null ? null : pending.Inner;
            for (int i = 0; i < names.Count; i++)
            {
                if (i >= Parameters.Count)
                {
                    throw new OleDbException("No value given for one or more required parameters.");
                }
                cmd.Parameters.AddWithValue("@p" + i, ToStoredValue(Parameters[i].Value));
            }
            return cmd;
        }

        private string SavedQuery(string queryName)
        {
            using (SqliteCommand cmd = Connection.Inner.CreateCommand())
            {
                cmd.CommandText = "SELECT SQL FROM MSysQueries WHERE Name = @name COLLATE NOCASE";
                cmd.Parameters.AddWithValue("@name", queryName);
                object sql = null;
                try
                {
                    sql = cmd.ExecuteScalar();
                }
                catch (SqliteException)
                {
                }
                if (sql == null || sql is DBNull)
                {
                    throw new OleDbException("The Microsoft Access database engine cannot find the input table or query '" + queryName + "'.");
                }
                return (string)sql;
            }
        }

        /// <summary>
        /// Replaces each ? and @name outside quotes with the SQLite parameter of its position: every
        /// ? is a new position, a repeated @name keeps the position of its first use.
        /// </summary>
        private static string BindNames(string sql, List<string> names)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    int end = sql.IndexOf(close, i + 1);
                    while (end > 0 && close != ']' && end + 1 < sql.Length && sql[end + 1] == close)
                    {
                        end = sql.IndexOf(close, end + 2);
                    }
                    end = end < 0 ? sql.Length - 1 : end;
                    string quoted = sql.Substring(i, end - i + 1);
                    string inner = quoted.Trim('[', ']').ToLowerInvariant();
                    if (c == '[' && (inner.StartsWith("@") || names.Contains(inner)))
                    {
                        sb.Append(Position(names, inner));
                    }
                    else
                    {
                        sb.Append(quoted);
                    }
                    i = end + 1;
                }
                else if (c == '?')
                {
                    names.Add("?" + i);
                    sb.Append("@p" + (names.Count - 1));
                    i++;
                }
                else if (c == '@' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    int end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_'))
                    {
                        end++;
                    }
                    sb.Append(Position(names, sql.Substring(i, end - i).ToLowerInvariant()));
                    i = end;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        private static string Position(List<string> names, string name)
        {
            int index = names.IndexOf(name);
            if (index < 0)
            {
                names.Add(name);
                index = names.Count - 1;
            }
            return "@p" + index;
        }

        /// <summary>Values as the file stores them: dates to the second, Yes as -1.</summary>
        private static object ToStoredValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? -1 : 0;
            }
            return value;
        }

        private static Type ColumnType(SqliteDataReader reader, int ordinal)
        {
            string declared = string.Empty;
            try
            {
                declared = (reader.GetDataTypeName(ordinal) ?? string.Empty).ToUpperInvariant();
            }
            catch (InvalidOperationException)
            {
            }
            if (declared.Contains("DATE") || declared.Contains("TIME")) return typeof(DateTime);
            if (declared.Contains("BIT") || declared.Contains("YESNO") || declared.Contains("BOOL")) return typeof(bool);
            if (declared.Contains("SMALLINT") || declared.Contains("SHORT")) return typeof(short);
            if (declared.Contains("INT") || declared.Contains("LONG") || declared.Contains("COUNTER")) return typeof(int);
            if (declared.Contains("REAL") || declared.Contains("DOUBLE") || declared.Contains("FLOAT")) return typeof(double);
            if (declared.Contains("CURRENCY") || declared.Contains("DECIMAL") || declared.Contains("NUMERIC")) return typeof(decimal);
            if (declared.Contains("CHAR") || declared.Contains("TEXT") || declared.Contains("MEMO")) return typeof(string);
            return typeof(object);
        }

        private static object ToColumnValue(object value, Type type)
        {
            if (value is DBNull)
            {
                return value;
            }
            if (type == typeof(object))
            {
                return (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue) ? (object)(int)(long)value : value;
            }
            if (type == typeof(DateTime))
            {
                return value is string ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The engine's error, under the message Access gives for it.</summary>
        private static OleDbException Translate(SqliteException ex, string sql)
        {
            string message = ex.Message;
            if (ex.SqliteExtendedErrorCode == 787)
            {
                message = sql.TrimStart().StartsWith("DELETE", StringComparison.OrdinalIgnoreCase)
                    ? "The record cannot be deleted or changed because table includes related records."
                    : "You cannot add or change a record because a related record is required.";
            }
            else if (ex.SqliteExtendedErrorCode == 1555 || ex.SqliteExtendedErrorCode == 2067)
            {
                message = "The changes you requested to the table were not successful because they would create duplicate values in the index, primary key, or relationship.";
            }
            return new OleDbException(message, ex);
        }
    }
}
