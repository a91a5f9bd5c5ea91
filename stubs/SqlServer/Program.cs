// Stand-in for SQL Server: listens on 127.0.0.1 for SqlClient (TDS) and hands every statement to
// PostgreSQL. Settings come from the environment (start.sh reads them from settings.env):
// SQL_PORT, the port to listen on; SQL_SCHEMA, the T-SQL schema script that a database gets when it
// does not have it yet; PG_HOST and PG_PORT, the PostgreSQL server.
using System.Net;
using System.Net.Sockets;
using Npgsql;
using SqlServerStandIn;

var settings = new Settings(
    int.Parse(Environment.GetEnvironmentVariable("SQL_PORT") ?? "14330"),
    Environment.GetEnvironmentVariable("SQL_SCHEMA") ?? throw new InvalidOperationException("SQL_SCHEMA names the schema script"),
    Environment.GetEnvironmentVariable("PG_HOST") ?? "127.0.0.1",
    int.Parse(Environment.GetEnvironmentVariable("PG_PORT") ?? "5432"));

var listener = new TcpListener(IPAddress.Loopback, settings.Port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{settings.Port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, settings).Run()) { IsBackground = true }.Start();
}

namespace SqlServerStandIn
{
    public sealed record Settings(int Port, string SchemaScript, string PgHost, int PgPort);

    /// <summary>Opens the PostgreSQL database that a login names, creating it and its schema when missing.</summary>
    public static class Bootstrap
    {
        private static readonly object Gate = new();
        private static readonly HashSet<string> Ready = new();

        // What T-SQL has built in and PostgreSQL has not, for the statements this stand-in passes on.
        private const string Prelude = """
            CREATE EXTENSION IF NOT EXISTS pgcrypto;
            CREATE SCHEMA dbo;
            CREATE TABLE dbo.sys_procedures (name text PRIMARY KEY, definition text NOT NULL);
            CREATE FUNCTION dbo.getdate() RETURNS timestamp(3) LANGUAGE sql AS 'SELECT localtimestamp::timestamp(3)';
            CREATE FUNCTION dbo.scope_identity() RETURNS numeric LANGUAGE sql AS 'SELECT lastval()::numeric';
            CREATE FUNCTION dbo.encryptbypassphrase(text, text) RETURNS bytea LANGUAGE sql AS 'SELECT public.pgp_sym_encrypt($2, $1)';
            CREATE FUNCTION dbo.decryptbypassphrase(text, bytea) RETURNS text LANGUAGE sql AS 'SELECT public.pgp_sym_decrypt($2, $1)';
            CREATE FUNCTION dbo.quotename(text) RETURNS text LANGUAGE sql AS $$SELECT '[' || replace($1, ']', ']]') || ']'$$;
            CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
            """;

        public static NpgsqlConnection Open(Settings settings, string user, string password, string database)
        {
            database = database.ToLowerInvariant();
            var server = new NpgsqlConnectionStringBuilder
            {
                Host = settings.PgHost, Port = settings.PgPort, Username = user, Password = password, SearchPath = "dbo,public",
            };
            lock (Gate)
            {
                if (!Ready.Contains(database)) Prepare(settings, server, database);
                Ready.Add(database);
            }
            var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = database }.ConnectionString);
            connection.Open();
            return connection;
        }

        private static void Prepare(Settings settings, NpgsqlConnectionStringBuilder server, string database)
        {
            using (var admin = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = "postgres" }.ConnectionString))
            {
                admin.Open();
                using var exists = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = $1", admin) { Parameters = { new() { Value = database } } };
                if (Convert.ToInt32(exists.ExecuteScalar()) == 0)
                    new NpgsqlCommand($"CREATE DATABASE \"{database.Replace("\"", "\"\"")}\"", admin).ExecuteNonQuery();
            }
            using var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = database }.ConnectionString);
            connection.Open();
            using var check = new NpgsqlCommand("SELECT count(*) FROM pg_namespace WHERE nspname = 'dbo'", connection);
            if (Convert.ToInt32(check.ExecuteScalar()) > 0) return;
            using var transaction = connection.BeginTransaction();
            new NpgsqlCommand(Prelude, connection).ExecuteNonQuery();
            var interpreter = new Interpreter(connection, new Discard());
            foreach (var batch in TSql.SplitBatches(File.ReadAllText(settings.SchemaScript)))
                interpreter.Run(batch, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
            transaction.Commit();
        }

        private sealed class Discard : IResultSink
        {
            public void ResultSet(NpgsqlDataReader reader) { while (reader.Read()) { } }
            public void Done(long rowCount) { }
        }
    }
}
