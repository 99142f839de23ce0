using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace MakeDatabases
{
    /// <summary>
    /// Makes the database files from the schema SQL: each "name.sql" in the first folder becomes the
    /// database file "name" in the second, made afresh.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            foreach (string sqlFile in Directory.GetFiles(args[0], "*.sql"))
            {
                string dbFile = Path.Combine(args[1], Path.GetFileNameWithoutExtension(sqlFile));
                File.Delete(dbFile);
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + dbFile + ";Pooling=False"))
                {
                    connection.Open();
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = File.ReadAllText(sqlFile);
                        command.ExecuteNonQuery();
                    }
                }
                Console.WriteLine(dbFile);
            }
            return 0;
        }
    }
}
