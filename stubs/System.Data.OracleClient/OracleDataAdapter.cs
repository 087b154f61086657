// Stand-in for the framework's System.Data.OracleClient (the INTEX Oracle database can't be had here):
// runs the command on SQLite and fills a table as Oracle's client does: numbers as decimal,
// text as string, every row accepted.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.OracleClient
{
    public sealed class OracleDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            using (SqliteConnection sqlite = SelectCommand.Connection.OpenSqlite())
            using (SqliteCommand command = sqlite.CreateCommand())
            {
                command.CommandText = SelectCommand.CommandText;
                foreach (OracleParameter parameter in SelectCommand.Parameters)
                {
                    command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    // The framework adapter fills an existing table named Table. This stub always
                    // adds a new one, so a second Fill into the same DataSet throws.
                    DataTable table = dataSet.Tables.Add("Table");
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns declared DATE come out as string here, unlike OracleClient,
                        // which returns DateTime.
                        table.Columns.Add(reader.GetName(i), IsNumber(reader, rows, i) ? typeof(decimal) : typeof(string));
                    }
                    foreach (object[] values in rows)
                    {
                        table.Rows.Add(values);
                    }
                    table.AcceptChanges();
                    return rows.Count;
                }
            }
        }

        private static bool IsNumber(SqliteDataReader reader, List<object[]> rows, int ordinal)
        {
            foreach (object[] values in rows)
            {
                if (values[ordinal] is string)
                {
                    return false;
                }
                if (values[ordinal] is long || values[ordinal] is double)
                {
                    return true;
                }
            }
            string declared = reader.GetDataTypeName(ordinal).ToUpperInvariant();
            return declared.Contains("NUM") || declared.Contains("INT") || declared.Contains("REAL");
        }
    }
}
