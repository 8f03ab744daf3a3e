// Stand-in for an Entity Framework 6 provider for PostgreSQL (no registry serves one): registers
// in Web.config under the invariant name Npgsql and runs EF's command trees through Npgsql.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using Npgsql;

namespace PostgreSqlEntityFramework
{
    public sealed class PostgreSqlProviderServices : DbProviderServices
    {
        public static readonly PostgreSqlProviderServices Instance = new PostgreSqlProviderServices();

        private static readonly PostgreSqlProviderManifest Manifest = new PostgreSqlProviderManifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            new SqlGenerator(command).Generate(commandTree);
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Manifest;
        }
    }
}
