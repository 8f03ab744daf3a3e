// Stand-in for the maker's PostgreSqlController library (not served by any registry):
// SQL text with named parameters, run by PostgreSqlAccess through Npgsql.
using System.Collections.Generic;

namespace PostgreSqlController.Postgresql
{
    public class PostgreSqlCommand
    {
        public PostgreSqlCommand(string commandBody)
        {
            CommandBody = commandBody;
        }

        public string CommandBody { get; }

        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void AddParameter(string name, object value)
        {
            Parameters[name] = value;
        }
    }
}
