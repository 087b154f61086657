// Stand-in for the framework's System.Data.OracleClient (the INTEX Oracle database can't be had here):
// same names and signatures; the connection string is SQLite's ("Data Source=intex.db"), and each
// fill opens a SQLite connection with the Oracle functions the queries call.
using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.OracleClient
{
    public sealed class OracleConnection
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand { Connection = this };
        }

        internal SqliteConnection OpenSqlite()
        {
            SqliteConnection sqlite = new SqliteConnection(ConnectionString);
            sqlite.Open();
            sqlite.CreateFunction("NVL", (object value, object other) => value ?? other);
            sqlite.CreateFunction("DECODE", (object expr, object search, object result, object other) =>
                Convert.ToString(expr, CultureInfo.InvariantCulture) == Convert.ToString(search, CultureInfo.InvariantCulture) ? result : other);
            sqlite.CreateFunction("TO_NUMBER", (string text) => ToNumber(text));
            return sqlite;
        }

        private static object ToNumber(string text)
        {
            if (text == null)
            {
                return null;
            }
            decimal number = decimal.Parse(text, CultureInfo.InvariantCulture);
            return decimal.Truncate(number) == number ? (object)(long)number : (double)number;
        }
    }
}
