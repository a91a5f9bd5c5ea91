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

// Binds only the loopback address, and by default port 14330, where SQL Server's default instance
// listens on 1433 and can accept connections from other hosts.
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

        // What T-SQL has built in and PostgreSQL has not, for the statements this stand-in passes on: the
        // built-in functions (schema tsql), and the catalog views as SQL Server names them (schemas sys,
        // tsql_information_schema, and tsql for dbo.sysobjects and master.dbo.sysdatabases).
        private const string Prelude = """
            CREATE EXTENSION IF NOT EXISTS pgcrypto;
            CREATE EXTENSION IF NOT EXISTS citext;
            CREATE SCHEMA dbo;
            CREATE SCHEMA tsql;
            CREATE TABLE tsql.procedures (name text PRIMARY KEY, definition text NOT NULL, id serial);
            CREATE FUNCTION tsql.getdate() RETURNS timestamp(3) LANGUAGE sql AS 'SELECT localtimestamp::timestamp(3)';
            CREATE FUNCTION tsql.scope_identity() RETURNS numeric LANGUAGE sql AS 'SELECT lastval()::numeric';
            CREATE FUNCTION tsql.encryptbypassphrase(text, text) RETURNS bytea LANGUAGE sql AS 'SELECT public.pgp_sym_encrypt($2, $1)';
            CREATE FUNCTION tsql.decryptbypassphrase(text, bytea) RETURNS text LANGUAGE sql AS 'SELECT public.pgp_sym_decrypt($2, $1)';
            CREATE FUNCTION tsql.quotename(text) RETURNS text LANGUAGE sql AS $$SELECT '[' || replace($1, ']', ']]') || ']'$$;
            CREATE FUNCTION tsql.parsename(text, int) RETURNS text LANGUAGE sql AS $$
                SELECT CASE WHEN array_length(p, 1) > 4 OR array_length(p, 1) - $2 < 0 THEN NULL
                            ELSE nullif(btrim(p[array_length(p, 1) - $2 + 1], '[]'), '') END
                FROM (SELECT string_to_array($1, '.') AS p) s$$;
            CREATE FUNCTION tsql.schema_name(int) RETURNS text LANGUAGE sql AS $$SELECT CASE WHEN $1 = 1 THEN 'dbo' END$$;
            CREATE OPERATOR tsql.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
            CREATE SCHEMA sys;
            CREATE VIEW sys.objects AS
                SELECT c.relname::citext AS name, c.oid::int AS object_id, 1 AS schema_id, 0 AS parent_object_id,
                       (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::citext AS type,
                       (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END)::citext AS type_desc
                FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = 'dbo' AND c.relkind IN ('r', 'v')
                UNION ALL
                SELECT p.proname::citext, p.oid::int, 1, 0, 'FN', 'SQL_SCALAR_FUNCTION'
                FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'dbo'
                UNION ALL
                SELECT name::citext, -id, 1, 0, 'P', 'SQL_STORED_PROCEDURE' FROM tsql.procedures
                UNION ALL
                SELECT t.tgname::citext, t.oid::int, 1, t.tgrelid::int, 'TR', 'SQL_TRIGGER'
                FROM pg_trigger t JOIN pg_class c ON c.oid = t.tgrelid JOIN pg_namespace n ON n.oid = c.relnamespace
                WHERE n.nspname = 'dbo' AND NOT t.tgisinternal;
            CREATE FUNCTION tsql.object_id(text) RETURNS int LANGUAGE sql AS
                $$SELECT object_id FROM sys.objects WHERE name = tsql.parsename($1, 1)::citext AND parent_object_id = 0 LIMIT 1$$;
            CREATE VIEW sys.tables AS SELECT name, object_id, schema_id, type, type_desc FROM sys.objects WHERE type = 'U';
            CREATE VIEW sys.views AS SELECT name, object_id, schema_id, type, type_desc FROM sys.objects WHERE type = 'V';
            CREATE VIEW sys.triggers AS
                SELECT t.tgname::citext AS name, t.oid::int AS object_id, t.tgrelid::int AS parent_id, t.tgenabled = 'D' AS is_disabled
                FROM pg_trigger t JOIN pg_class c ON c.oid = t.tgrelid JOIN pg_namespace n ON n.oid = c.relnamespace
                WHERE n.nspname = 'dbo' AND NOT t.tgisinternal;
            CREATE VIEW sys.types AS
                SELECT * FROM (VALUES ('int'::citext, 56, 56, 4, 10, 0), ('bigint', 127, 127, 8, 19, 0), ('smallint', 52, 52, 2, 5, 0), ('bit', 104, 104, 1, 1, 0),
                    ('real', 59, 59, 4, 24, 0), ('float', 62, 62, 8, 53, 0), ('datetime', 61, 61, 8, 23, 3), ('time', 41, 41, 5, 16, 7), ('date', 40, 40, 3, 10, 0),
                    ('varbinary', 165, 165, 8000, 0, 0), ('numeric', 108, 108, 17, 38, 38), ('uniqueidentifier', 36, 36, 16, 0, 0), ('nvarchar', 231, 231, 8000, 0, 0),
                    ('sysname', 231, 256, 256, 0, 0))
                    AS t (name, system_type_id, user_type_id, max_length, precision, scale);
            -- A column's own length (bytes; -1 for MAX), precision and scale, else its type's
            CREATE VIEW sys.columns AS
                SELECT c.object_id, c.name, c.column_id, c.is_nullable, c.system_type_id, c.system_type_id AS user_type_id,
                       CASE WHEN c.system_type_id = 231 AND c.typmod > 4 THEN (c.typmod - 4) * 2 WHEN c.system_type_id IN (231, 165) THEN -1
                           ELSE t.max_length END AS max_length,
                       CASE WHEN c.system_type_id = 108 AND c.typmod > 4 THEN (c.typmod - 4) >> 16 ELSE t.precision END AS precision,
                       CASE WHEN c.system_type_id = 108 AND c.typmod > 4 THEN (c.typmod - 4) & 65535 ELSE t.scale END AS scale
                FROM (SELECT a.attrelid::int AS object_id, a.attname::citext AS name, a.attnum::int AS column_id, NOT a.attnotnull AS is_nullable,
                       CASE a.atttypid WHEN 'integer'::regtype THEN 56 WHEN 'bigint'::regtype THEN 127 WHEN 'smallint'::regtype THEN 52
                           WHEN 'boolean'::regtype THEN 104 WHEN 'real'::regtype THEN 59 WHEN 'double precision'::regtype THEN 62
                           WHEN 'timestamp'::regtype THEN 61 WHEN 'time'::regtype THEN 41 WHEN 'date'::regtype THEN 40
                           WHEN 'bytea'::regtype THEN 165 WHEN 'numeric'::regtype THEN 108 WHEN 'uuid'::regtype THEN 36 ELSE 231 END AS system_type_id,
                       a.atttypmod AS typmod
                FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
                WHERE n.nspname = 'dbo' AND c.relkind IN ('r', 'v') AND a.attnum > 0 AND NOT a.attisdropped) c
                JOIN sys.types t ON t.user_type_id = c.system_type_id;
            CREATE VIEW sys.server_principals AS
                SELECT rolname::citext AS name, oid::int AS principal_id, (CASE WHEN rolcanlogin THEN 'S' ELSE 'R' END)::citext AS type,
                       (CASE WHEN rolcanlogin THEN 'SQL_LOGIN' ELSE 'SERVER_ROLE' END)::citext AS type_desc
                FROM pg_roles WHERE rolname NOT LIKE 'pg\_%';
            CREATE VIEW sys.server_permissions AS
                SELECT oid::int AS grantee_principal_id, 'CONNECT SQL'::citext AS permission_name, 'GRANT'::citext AS state_desc FROM pg_roles WHERE rolcanlogin;
            CREATE VIEW sys.server_role_members AS SELECT roleid::int AS role_principal_id, member::int AS member_principal_id FROM pg_auth_members;
            CREATE VIEW tsql.sysobjects AS SELECT name, object_id AS id, type, type AS xtype FROM sys.objects;
            CREATE VIEW tsql.sysdatabases AS SELECT datname::citext AS name, oid::int AS dbid FROM pg_database WHERE NOT datistemplate;
            CREATE SCHEMA tsql_information_schema;
            CREATE VIEW tsql_information_schema.tables AS SELECT * FROM information_schema.tables WHERE table_schema = 'dbo';
            CREATE VIEW tsql_information_schema.table_constraints AS SELECT * FROM information_schema.table_constraints WHERE table_schema = 'dbo';
            CREATE VIEW tsql_information_schema.key_column_usage AS SELECT * FROM information_schema.key_column_usage WHERE table_schema = 'dbo';
            CREATE VIEW tsql_information_schema.constraint_column_usage AS SELECT * FROM information_schema.constraint_column_usage WHERE table_schema = 'dbo';
            CREATE VIEW tsql_information_schema.referential_constraints AS SELECT * FROM information_schema.referential_constraints WHERE constraint_schema = 'dbo';
            """;

        public static NpgsqlConnection Open(Settings settings, string user, string password, string database)
        {
            database = database.ToLowerInvariant();
            var server = new NpgsqlConnectionStringBuilder
            {
                Host = settings.PgHost, Port = settings.PgPort, Username = user, Password = password, SearchPath = "dbo,tsql,public",
            };
            lock (Gate)
            {
                // A login naming a database that does not exist creates that database and runs the
                // schema script in it, whereas SQL Server rejects such a login.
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
            using var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = database, ApplicationName = "prepare" }.ConnectionString);
            connection.Open();
            using var check = new NpgsqlCommand("SELECT count(*) FROM pg_namespace WHERE nspname = 'dbo'", connection);
            if (Convert.ToInt32(check.ExecuteScalar()) > 0) return;
            using var transaction = connection.BeginTransaction();
            new NpgsqlCommand(Prelude, connection).ExecuteNonQuery();
            var interpreter = new Interpreter(connection, new Discard());
            // Each batch gets a fresh variable table, matching T-SQL, where variables live only
            // for their batch.
            foreach (var batch in TSql.SplitBatches(File.ReadAllText(settings.SchemaScript)))
                interpreter.Run(batch, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
            transaction.Commit();
        }

        private sealed class Discard : IResultSink
        {
            public void ResultSet(NpgsqlDataReader reader) { while (reader.Read()) { } }
            public void Done(StatementType kind, long rowCount) { }
        }
    }
}
