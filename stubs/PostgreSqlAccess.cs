// Stand-in for the maker's PostgreSqlController library (not served by any registry):
// one Npgsql connection that runs PostgreSqlCommand queries into DataTables.
using System;
using System.Data;
using Npgsql;

namespace PostgreSqlController.Postgresql
{
    public class PostgreSqlAccess : IDisposable
    {
        private readonly NpgsqlConnection connection;

        public PostgreSqlAccess(string connectionString)
        {
            connection = new NpgsqlConnection(connectionString);
            connection.Open();
        }

        public DataTable ExecuteQuery(PostgreSqlCommand command)
        {
            DataTable table = new DataTable();
            Fill(command, table);
            return table;
        }

        public void ExecuteQuery(PostgreSqlCommand command, ref DataSet dataSet, string tableName)
        {
            if (dataSet.Tables.Contains(tableName))
                dataSet.Tables.Remove(tableName);
            Fill(command, dataSet.Tables.Add(tableName));
        }

        private void Fill(PostgreSqlCommand command, DataTable table)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(command.CommandBody, connection))
            {
                foreach (var p in command.Parameters)
                    cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd))
                    adapter.Fill(table);
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
