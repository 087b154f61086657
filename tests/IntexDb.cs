/*
 * Gives each test its own SQLite database file, holding the shared schema plus the given rows, and
 * returns it as an OracleConnection.
 */
using System;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// 测试用的代替数据库: stubs/intex.sql 的表加上给定的记录
    /// </summary>
    public static class IntexDb
    {
        public static OracleConnection Create(params string[] inserts)
        {
            string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (SqliteConnection sqlite = new SqliteConnection(connectionString))
            {
                sqlite.Open();
                SqliteCommand command = sqlite.CreateCommand();
                // Each insert must be a complete statement without a trailing semicolon, because
                // the inserts are joined with ";" after the schema script read from the working
                // directory.
                command.CommandText = File.ReadAllText("intex.sql") + string.Join(";", inserts);
                command.ExecuteNonQuery();
            }
            return new OracleConnection(connectionString);
        }

        //INTEX 的中文: GB2312 字节按 ISO-8859-1 读
        public static string Gb2312(string text)
        {
            // Each GB2312 byte becomes one ISO-8859-1 character, so a two-byte Chinese character
            // becomes two characters.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }
    }
}
