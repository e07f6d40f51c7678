// Stand-in for an Entity Framework 6 provider for MariaDB, which no served package offers. EF's own
// SqlProviderServices writes the SQL (manifest "2012"); this turns it into MariaDB's dialect and runs it
// through MySqlConnector. Only what the jobs' queries, inserts, updates and lazy loads need is turned.
namespace Stubs
{
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.SqlServer;
    using System.Text.RegularExpressions;
    using MySqlConnector;

    public class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2012";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            string text = Regex.Replace(sqlCommand.CommandText, @"\[([^\]]*)\]", "`$1`");
            Match top = Regex.Match(text, @"TOP \((\d+)\) ");
            if (top.Success)
            {
                text = text.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            if (commandTree is DbModificationCommandTree)
            {
                // An insert or update that reads back generated values is two statements.
                text = Regex.Replace(text, @"\s+(?=SELECT )", ";\n").Replace("@@ROWCOUNT", "ROW_COUNT()").Replace("scope_identity()", "LAST_INSERT_ID()");
            }
            var command = new MySqlCommand(text);
            foreach (DbParameter parameter in sqlCommand.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.ParameterName, DbType = parameter.DbType, Direction = parameter.Direction, Value = parameter.Value });
            }
            return this.CreateCommandDefinition(command);
        }
    }
}
