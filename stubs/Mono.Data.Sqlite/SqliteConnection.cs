// Stand-in for Mono.Data.Sqlite, the SQLite provider of Unity's Mono: the members the project
// calls, handed on to Microsoft.Data.Sqlite. Mono's "URI=file:<path>" connection string names the
// database file.
namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        private const string cUriPrefix = "URI=file:";

        public SqliteConnection(string connectionString)
            : base(connectionString.StartsWith(cUriPrefix)
                ? "Data Source=" + connectionString.Substring(cUriPrefix.Length)
                : connectionString)
        {
        }
    }
}
