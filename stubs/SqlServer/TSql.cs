// Stand-in for SQL Server: the T-SQL that this project sends, and that its schema script holds,
// translated for PostgreSQL. Plain statements become one PostgreSQL statement each; batches and
// procedures (DECLARE, SET, IF/ELSE, BEGIN/END, EXEC, RAISERROR, RETURN) are run statement by
// statement here, with their variables handed to PostgreSQL as parameters.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

public enum TokenKind { Word, Bracketed, Quoted, Variable, String, Binary, Number, Symbol }

public sealed record Token(TokenKind Kind, string Text)
{
    public bool Is(string word) => (Kind == TokenKind.Word || Kind == TokenKind.Symbol) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsName => Kind is TokenKind.Word or TokenKind.Bracketed or TokenKind.Quoted;
    /// <summary>The name without brackets or quotes.</summary>
    public string Name => Kind is TokenKind.Bracketed or TokenKind.Quoted ? Text[1..^1] : Text;
}

/// <summary>An error that reaches the client as a SqlException.</summary>
public sealed class TSqlException(string message, int number = 50000, byte severity = 16) : Exception(message)
{
    public int Number { get; } = number;
    public byte Severity { get; } = severity;
}

public sealed class Variable(string tsqlType, object? value)
{
    public string TSqlType = tsqlType;
    public object? Value = value;
}

/// <summary>Where the results of the statements go (the TDS session).</summary>
public interface IResultSink
{
    void ResultSet(NpgsqlDataReader reader);
    void Done(StatementType kind, long rowCount);
}

public static class TSql
{
    private static readonly Regex Lexer = new(
        @"\G(?:(?<ws>\s+)|(?<c>--[^\n]*|/\*.*?\*/)|(?<s>[Nn]?'(?:[^']|'')*')|(?<b>\[(?:[^\]]|\]\])*\])|(?<q>""(?:[^""]|"""")*"")" +
        @"|(?<v>@@?[A-Za-z0-9_#$@]+)|(?<x>0[xX][0-9A-Fa-f]*)|(?<n>\d+(?:\.\d+)?(?:[eE][+-]?\d+)?)|(?<w>[A-Za-z_#][A-Za-z0-9_#$]*)|(?<o><>|<=|>=|!=|::|\|\||.))",
        RegexOptions.Singleline | RegexOptions.Compiled);

    public static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        var position = 0;
        while (position < sql.Length)
        {
            var m = Lexer.Match(sql, position);
            position += m.Length;
            if (m.Groups["ws"].Success || m.Groups["c"].Success) continue;
            var kind = m.Groups["s"].Success ? TokenKind.String : m.Groups["b"].Success ? TokenKind.Bracketed
                : m.Groups["q"].Success ? TokenKind.Quoted : m.Groups["v"].Success ? TokenKind.Variable
                : m.Groups["x"].Success ? TokenKind.Binary : m.Groups["n"].Success ? TokenKind.Number : m.Groups["w"].Success ? TokenKind.Word : TokenKind.Symbol;
            tokens.Add(new Token(kind, m.Value));
        }
        return tokens;
    }

    /// <summary>The batches of a script, split at GO lines.</summary>
    public static IEnumerable<string> SplitBatches(string script) =>
        Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0);

    public static string StringValue(Token t) => t.Text[(t.Text[0] is 'N' or 'n' ? 2 : 1)..^1].Replace("''", "'");

    // ---- types ----

    private static readonly Dictionary<string, string> TypeNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["NVARCHAR"] = "varchar", ["VARCHAR"] = "varchar", ["NCHAR"] = "char", ["CHAR"] = "char", ["SYSNAME"] = "varchar(128)",
        ["NTEXT"] = "text", ["VARBINARY"] = "bytea", ["BINARY"] = "bytea", ["IMAGE"] = "bytea", ["DATETIME"] = "timestamp(3)",
        ["DATETIME2"] = "timestamp", ["SMALLDATETIME"] = "timestamp(0)", ["BIT"] = "boolean", ["TINYINT"] = "smallint",
        ["FLOAT"] = "double precision", ["MONEY"] = "numeric(19,4)", ["UNIQUEIDENTIFIER"] = "uuid",
    };

    /// <summary>The PostgreSQL type that holds a variable of this T-SQL type.</summary>
    public static (string pgType, NpgsqlDbType dbType) VariableType(string tsqlType)
    {
        var name = Regex.Match(tsqlType, @"^\s*\[?(\w+)").Groups[1].Value.ToUpperInvariant();
        // Length, precision and scale are dropped: a DECIMAL(10,2) variable keeps 1.234 whole
        // where SQL Server rounds it to 1.23, and an NVARCHAR(5) one is not cut to five
        // characters.
        return name switch
        {
            "INT" or "INTEGER" => ("integer", NpgsqlDbType.Integer),
            "BIGINT" => ("bigint", NpgsqlDbType.Bigint),
            "SMALLINT" or "TINYINT" => ("smallint", NpgsqlDbType.Smallint),
            "BIT" => ("boolean", NpgsqlDbType.Boolean),
            "REAL" => ("real", NpgsqlDbType.Real),
            "FLOAT" => ("double precision", NpgsqlDbType.Double),
            "DECIMAL" or "NUMERIC" or "MONEY" => ("numeric", NpgsqlDbType.Numeric),
            "DATETIME" or "DATETIME2" or "SMALLDATETIME" => ("timestamp", NpgsqlDbType.Timestamp),
            "DATE" => ("date", NpgsqlDbType.Date),
            "TIME" => ("time", NpgsqlDbType.Time),
            "VARBINARY" or "BINARY" or "IMAGE" => ("bytea", NpgsqlDbType.Bytea),
            "UNIQUEIDENTIFIER" => ("uuid", NpgsqlDbType.Uuid),
            _ => ("text", NpgsqlDbType.Text),
        };
    }

    public static object? Coerce(object? value, string tsqlType)
    {
        if (value == null || value is DBNull) return DBNull.Value;
        var inv = CultureInfo.InvariantCulture;
        // A string is a true bit only if it is "1" or "true", so "2" or "yes" gives false, while
        // SQL Server turns "2" into 1 and rejects "yes".
        return VariableType(tsqlType).dbType switch
        {
            NpgsqlDbType.Integer => Convert.ToInt32(value, inv),
            NpgsqlDbType.Bigint => Convert.ToInt64(value, inv),
            NpgsqlDbType.Smallint => Convert.ToInt16(value, inv),
            NpgsqlDbType.Boolean => value is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value, inv),
            NpgsqlDbType.Real => Convert.ToSingle(value, inv),
            NpgsqlDbType.Double => Convert.ToDouble(value, inv),
            NpgsqlDbType.Numeric => Convert.ToDecimal(value, inv),
            NpgsqlDbType.Timestamp or NpgsqlDbType.Date => Convert.ToDateTime(value, inv),
            NpgsqlDbType.Time => value is TimeSpan t ? t : value is DateTime d ? d.TimeOfDay : TimeSpan.Parse(value.ToString()!, inv),
            NpgsqlDbType.Bytea => value as byte[] ?? Encoding.Unicode.GetBytes(value.ToString()!),
            NpgsqlDbType.Uuid => value is Guid g ? g : Guid.Parse(value.ToString()!),
            _ => value is byte[] b ? Encoding.Unicode.GetString(b) : Convert.ToString(value, inv),
        };
    }

    // ---- translation of one statement ----

    private static readonly HashSet<string> SelectListEnd = new(StringComparer.OrdinalIgnoreCase)
        { "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "INTO", ";" };

    /// <summary>
    /// Translates one T-SQL statement to PostgreSQL. Variables become $n parameters, added to parameters.
    /// </summary>
    public static string Translate(List<Token> tokens, Func<string, Variable?> lookup, List<NpgsqlParameter> parameters)
    {
        tokens = RewriteSelectLists(tokens);
        if (tokens.Count > 2 && tokens[0].Is("ALTER") && tokens[1].Is("TABLE")) tokens = RepeatAdd(tokens);
        var output = new StringBuilder();
        for (var i = 0; i < tokens.Count; i++)
        {
            var t = tokens[i];
            string text;
            switch (t.Kind)
            {
                case TokenKind.String:
                    text = "'" + StringValue(t).Replace("'", "''") + "'";
                    break;
                case TokenKind.Binary:
                    text = "'\\x" + t.Text[2..] + "'::bytea";
                    break;
                case TokenKind.Bracketed:
                case TokenKind.Quoted:
                    text = Regex.IsMatch(t.Name, @"^[A-Za-z_][A-Za-z0-9_]*$") ? t.Name : "\"" + t.Name.Replace("\"", "\"\"") + "\"";
                    break;
                case TokenKind.Variable:
                    var v = lookup(t.Text) ?? throw new TSqlException($"Must declare the scalar variable \"{t.Text}\".", 137, 15);
                    var (_, dbType) = VariableType(v.TSqlType);
                    parameters.Add(new NpgsqlParameter { NpgsqlDbType = dbType, Value = v.Value ?? DBNull.Value });
                    text = "$" + parameters.Count;
                    break;
                // The COLLATE clause and its collation name are dropped, so comparisons use the
                // PostgreSQL database's collation, not the named one.
                case TokenKind.Word when t.Is("COLLATE"):
                    i++;
                    continue;
                case TokenKind.Word when t.Is("master") && i + 1 < tokens.Count && tokens[i + 1].Is("."):
                    i++;
                    continue;
                case TokenKind.Word when t.Is("dbo") && i + 2 < tokens.Count && tokens[i + 1].Is(".") && (tokens[i + 2].Is("sysobjects") || tokens[i + 2].Is("sysdatabases")):
                    text = "tsql";
                    break;
                case TokenKind.Word when t.Is("INFORMATION_SCHEMA") && i + 1 < tokens.Count && tokens[i + 1].Is("."):
                    text = "tsql_information_schema";
                    break;
                case TokenKind.Word:
                    text = TranslateWord(tokens, ref i);
                    break;
                default:
                    text = t.Text;
                    break;
            }
            if (output.Length > 0) output.Append(' ');
            output.Append(text);
        }
        return output.ToString();
    }

    private static string TranslateWord(List<Token> tokens, ref int i)
    {
        var t = tokens[i];
        var at = i;
        bool Next(int k, string s) => at + k < tokens.Count && tokens[at + k].Is(s);
        var previousIsDot = i > 0 && tokens[i - 1].Is(".");
        if (previousIsDot) return t.Text;
        if (t.Is("DELETE") && i + 1 < tokens.Count && tokens[i + 1].IsName && !tokens[i + 1].Is("FROM")) return "DELETE FROM";
        if (t.Is("IDENTITY"))
        {
            // Seed and increment are dropped, so each identity starts at 1 and steps by 1, and BY
            // DEFAULT lets an INSERT give the column a value without SET IDENTITY_INSERT, which
            // SQL Server requires.
            if (Next(1, "(")) { var close = tokens.FindIndex(i, x => x.Is(")")); i = close; }
            return "GENERATED BY DEFAULT AS IDENTITY";
        }
        if (t.Is("ISNULL") && Next(1, "(")) return "coalesce";
        // PostgreSQL's length counts trailing spaces where LEN leaves them out, so LEN('ab  ') is
        // 2 in SQL Server and 4 here.
        if (t.Is("LEN") && Next(1, "(")) return "length";
        if (TypeNames.TryGetValue(t.Text, out var pgType))
        {
            if (Next(1, "(") && i + 3 < tokens.Count && tokens[i + 3].Is(")"))
            {
                var size = tokens[i + 2];
                i += 3;
                // MAX becomes text and binary types lose their size, so a value longer than a
                // declared VARBINARY(n) is stored whole instead of raising SQL Server's truncation
                // error.
                if (size.Is("MAX") || pgType == "bytea") return pgType == "bytea" ? "bytea" : "text";
                return pgType + "(" + size.Text + ")";
            }
            return pgType;
        }
        return t.Text;
    }

    /// <summary>"ALTER TABLE t ADD a INT, b INT" adds each column with its own ADD in PostgreSQL.</summary>
    private static List<Token> RepeatAdd(List<Token> tokens)
    {
        var result = new List<Token>();
        var depth = 0;
        var adding = false;
        for (var i = 0; i < tokens.Count; i++)
        {
            var t = tokens[i];
            result.Add(t);
            if (t.Is("(")) depth++;
            else if (t.Is(")")) depth--;
            else if (t.Is("ADD") && depth == 0) adding = true;
            else if (adding && depth == 0 && t.Is(",") && i + 1 < tokens.Count && !tokens[i + 1].Is("ADD") && !tokens[i + 1].Is("CONSTRAINT"))
                result.Add(new Token(TokenKind.Word, "ADD"));
        }
        return result;
    }

    /// <summary>Rewrites "name = expr" items of every select list to "expr AS name".</summary>
    private static List<Token> RewriteSelectLists(List<Token> tokens)
    {
        var result = new List<Token>(tokens);
        for (var s = result.Count - 1; s >= 0; s--)
        {
            if (!result[s].Is("SELECT")) continue;
            var depth = 0;
            var itemStart = s + 1;
            var items = new List<(int start, int end)>();
            int j;
            for (j = s + 1; j < result.Count; j++)
            {
                var t = result[j];
                if (t.Is("(") || t.Is("CASE")) depth++;
                else if (t.Is(")") || (t.Is("END") && depth > 0)) { if (depth == 0) break; depth--; }
                else if (depth == 0 && (SelectListEnd.Contains(t.Text) && t.Kind != TokenKind.String)) break;
                else if (depth == 0 && t.Is(",")) { items.Add((itemStart, j)); itemStart = j + 1; }
            }
            items.Add((itemStart, j));
            for (var k = items.Count - 1; k >= 0; k--)
            {
                var (start, end) = items[k];
                if (end - start >= 3 && result[start].IsName && result[start + 1].Is("=") && result[start].Kind != TokenKind.String)
                {
                    var name = result[start];
                    var expr = result.GetRange(start + 2, end - start - 2);
                    result.RemoveRange(start, end - start);
                    result.InsertRange(start, expr.Append(new Token(TokenKind.Word, "AS")).Append(name));
                }
            }
        }
        return result;
    }
}

/// <summary>Runs T-SQL batches and procedures on one PostgreSQL connection.</summary>
public sealed class Interpreter(NpgsqlConnection pg, IResultSink sink)
{
    private static readonly HashSet<string> StatementStarts = new(StringComparer.OrdinalIgnoreCase)
        { "DECLARE", "SET", "IF", "ELSE", "BEGIN", "END", "EXEC", "EXECUTE", "RAISERROR", "RETURN", "PRINT" };
    private sealed class ReturnSignal : Exception;

    /// <summary>Runs a batch with the given variables (the parameters of sp_executesql or of a procedure).</summary>
    public void Run(string sql, Dictionary<string, Variable> variables)
    {
        var tokens = TSql.Tokenize(sql);
        if (tokens.Count == 0) return;
        if (tokens[0].Is("CREATE") && tokens.Count > 1 && (tokens[1].Is("PROCEDURE") || tokens[1].Is("PROC")))
        {
            CreateProcedure(sql, tokens);
            return;
        }
        if (tokens[0].Is("CREATE") && tokens.Count > 1 && tokens[1].Is("FUNCTION"))
        {
            CreateFunction(tokens);
            return;
        }
        try
        {
            var position = 0;
            while (position < tokens.Count) Statement(tokens, ref position, variables);
        }
        catch (ReturnSignal)
        {
        }
    }

    private Variable? Lookup(Dictionary<string, Variable> variables, string name) =>
        variables.TryGetValue(name, out var v) ? v : null;

    private void Statement(List<Token> tokens, ref int p, Dictionary<string, Variable> vars)
    {
        var t = tokens[p];
        if (t.Is(";")) { p++; return; }
        if (t.Is("BEGIN") && !(p + 1 < tokens.Count && (tokens[p + 1].Is("TRAN") || tokens[p + 1].Is("TRANSACTION"))))
        {
            p++;
            while (p < tokens.Count && !tokens[p].Is("END")) Statement(tokens, ref p, vars);
            p++;
            return;
        }
        if (t.Is("IF"))
        {
            p++;
            var condition = Until(tokens, ref p, stopAtStatement: true);
            var holds = Convert.ToInt32(Scalar("SELECT CASE WHEN " + Translate(condition, vars, out var ps) + " THEN 1 ELSE 0 END", ps)) == 1;
            var skip = p;
            if (holds) Statement(tokens, ref p, vars); else Skip(tokens, ref p);
            while (p < tokens.Count && tokens[p].Is(";")) p++;
            if (p < tokens.Count && tokens[p].Is("ELSE"))
            {
                p++;
                if (!holds) Statement(tokens, ref p, vars); else Skip(tokens, ref p);
            }
            return;
        }
        if (t.Is("DECLARE"))
        {
            p++;
            while (true)
            {
                var name = tokens[p++].Text;
                if (p < tokens.Count && tokens[p].Is("AS")) p++;
                var typeStart = p;
                p++;
                if (p < tokens.Count && tokens[p].Is("("))
                    while (!tokens[p++].Is(")")) { }
                var type = string.Join("", tokens.GetRange(typeStart, p - typeStart).Select(x => x.Text));
                var variable = new Variable(type, DBNull.Value);
                if (p < tokens.Count && tokens[p].Is("="))
                {
                    p++;
                    variable.Value = Evaluate(Until(tokens, ref p, stopAtStatement: true, stopAtComma: true), type, vars);
                }
                vars[name] = variable;
                if (p < tokens.Count && tokens[p].Is(",")) { p++; continue; }
                break;
            }
            return;
        }
        if (t.Is("SET") && p + 1 < tokens.Count && tokens[p + 1].Kind == TokenKind.Variable)
        {
            var variable = Lookup(vars, tokens[p + 1].Text) ?? throw new TSqlException($"Must declare the scalar variable \"{tokens[p + 1].Text}\".", 137, 15);
            p += 3;
            variable.Value = Evaluate(Until(tokens, ref p, stopAtStatement: true), variable.TSqlType, vars);
            return;
        }
        if (t.Is("RAISERROR"))
        {
            p++;
            var args = Until(tokens, ref p, stopAtStatement: true);
            // Only the message is used: severity and state are ignored and %-placeholders are not
            // filled, so each RAISERROR ends the request as error 50000 at severity 16, even one
            // that SQL Server would treat as a message.
            var message = Scalar("SELECT (" + Translate(args.Skip(1).TakeWhile(x => !x.Is(",")).ToList(), vars, out var ps) + ")::text", ps);
            throw new TSqlException(message?.ToString() ?? "");
        }
        // Any value after RETURN is neither evaluated nor returned; SQL Server hands it back as
        // the return status.
        if (t.Is("RETURN")) throw new ReturnSignal();
        // PRINT is skipped without evaluating its text; SQL Server sends that text to the client
        // as an informational message.
        if (t.Is("PRINT")) { p++; Until(tokens, ref p, stopAtStatement: true); return; }
        if (t.Is("EXEC") || t.Is("EXECUTE"))
        {
            p++;
            Exec(Until(tokens, ref p, stopAtStatement: true), vars);
            return;
        }
        // Anything not handled above, WHILE and TRY/CATCH included, is translated and sent to
        // PostgreSQL as one statement rather than run as SQL Server would run it.
        var statement = Until(tokens, ref p, stopAtStatement: false);
        Execute(Translate(statement, vars, out var parameters), parameters);
    }

    /// <summary>Tokens of one statement: up to ';', or (stopAtStatement) the next statement at depth 0, or (stopAtComma) a ','.</summary>
    private static List<Token> Until(List<Token> tokens, ref int p, bool stopAtStatement, bool stopAtComma = false)
    {
        var start = p;
        var depth = 0;
        for (; p < tokens.Count; p++)
        {
            var t = tokens[p];
            if (t.Is("(") || t.Is("CASE")) depth++;
            else if (t.Is(")") || (t.Is("END") && depth > 0)) depth--;
            else if (depth == 0 && (t.Is(";") || t.Is("ELSE") || t.Is("END") || stopAtComma && t.Is(","))) break;
            else if (depth == 0 && stopAtStatement && p > start && (StatementStarts.Contains(t.Text) && t.Kind == TokenKind.Word
                     || t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE") || t.Is("SELECT") && !tokens[p - 1].Is("(")))
                break;
        }
        return tokens.GetRange(start, p - start);
    }

    private static void Skip(List<Token> tokens, ref int p)
    {
        if (tokens[p].Is("BEGIN"))
        {
            var depth = 0;
            for (; p < tokens.Count; p++)
            {
                if (tokens[p].Is("BEGIN") || tokens[p].Is("CASE")) depth++;
                else if (tokens[p].Is("END") && --depth == 0) { p++; return; }
            }
            return;
        }
        if (tokens[p].Is("IF"))
        {
            p++;
            Until(tokens, ref p, stopAtStatement: true);
            Skip(tokens, ref p);
            while (p < tokens.Count && tokens[p].Is(";")) p++;
            if (p < tokens.Count && tokens[p].Is("ELSE")) { p++; Skip(tokens, ref p); }
            return;
        }
        p++;
        Until(tokens, ref p, stopAtStatement: true);
    }

    private string Translate(List<Token> tokens, Dictionary<string, Variable> vars, out List<NpgsqlParameter> parameters)
    {
        parameters = new List<NpgsqlParameter>();
        return TSql.Translate(tokens, name => Lookup(vars, name), parameters);
    }

    private object? Evaluate(List<Token> expression, string tsqlType, Dictionary<string, Variable> vars)
    {
        var sql = "SELECT CAST((" + Translate(expression, vars, out var parameters) + ") AS " + TSql.VariableType(tsqlType).pgType + ")";
        return Scalar(sql, parameters);
    }

    private object? Scalar(string sql, List<NpgsqlParameter> parameters)
    {
        using var command = new NpgsqlCommand(sql, pg);
        command.Parameters.AddRange(parameters.ToArray());
        return command.ExecuteScalar();
    }

    /// <summary>Runs one translated statement and hands its results to the sink.</summary>
    public void Execute(string sql, List<NpgsqlParameter> parameters)
    {
        using var command = new NpgsqlCommand(sql, pg);
        command.Parameters.AddRange(parameters.ToArray());
        using var reader = command.ExecuteReader();
        var sent = false;
        do
        {
            if (reader.FieldCount > 0) { sink.ResultSet(reader); sent = true; }
        } while (reader.NextResult());
#pragma warning disable CS0618 // Statements: each statement's kind (the command tag) for a plain NpgsqlCommand
        if (!sent) sink.Done(reader.Statements[^1].StatementType, Math.Max(reader.RecordsAffected, 0));
#pragma warning restore CS0618
    }

    // ---- EXEC ----

    private void Exec(List<Token> tokens, Dictionary<string, Variable> vars)
    {
        if (tokens[0].Is("("))
        {
            var text = Evaluate(tokens.GetRange(1, tokens.Count - 2), "NVARCHAR(MAX)", vars);
            Run(text?.ToString() ?? "", new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
            return;
        }
        var nameEnd = 1;
        while (nameEnd + 1 < tokens.Count && tokens[nameEnd].Is(".")) nameEnd += 2;
        var name = tokens[nameEnd - 1].Name;
        var args = new List<(string? name, object? value)>();
        var p = nameEnd;
        while (p < tokens.Count)
        {
            string? argName = null;
            if (tokens[p].Kind == TokenKind.Variable && p + 1 < tokens.Count && tokens[p + 1].Is("="))
            {
                argName = tokens[p].Text;
                p += 2;
            }
            var value = Until(tokens, ref p, stopAtStatement: true, stopAtComma: true);
            // OUTPUT on an EXEC argument is dropped, so the procedure's output values are not
            // written back to the caller's variables as SQL Server does.
            if (value.Count > 0 && value[^1].Is("OUTPUT")) value.RemoveAt(value.Count - 1);
            args.Add((argName, Evaluate(value, "SQL_VARIANT", vars)));
            if (p < tokens.Count && tokens[p].Is(",")) p++; else break;
        }
        Call(name, args.Select(a => new Argument(a.name, a.value, false)).ToList());
    }

    public sealed record Argument(string? Name, object? Value, bool Output);

    /// <summary>Runs a procedure (sp_executesql, or one of the schema's); returns the output parameters' values.</summary>
    public Dictionary<string, object?> Call(string name, List<Argument> args)
    {
        var variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var statement = args[0].Value?.ToString() ?? "";
            var declared = args.Count > 1 ? ParseParameters(TSql.Tokenize(args[1].Value?.ToString() ?? ""), 0, out _) : new();
            foreach (var (paramName, type, _, _) in declared) variables[paramName] = new Variable(type, DBNull.Value);
            foreach (var arg in args.Skip(2).Where(a => a.Name != null))
                variables[arg.Name!] = new Variable(variables.TryGetValue(arg.Name!, out var d) ? d.TSqlType : "SQL_VARIANT",
                    TSql.Coerce(arg.Value, variables.TryGetValue(arg.Name!, out var d2) ? d2.TSqlType : "NVARCHAR"));
            Run(statement, variables);
            return args.Where(a => a.Output && a.Name != null).ToDictionary(a => a.Name!, a => variables[a.Name!].Value);
        }

        // Procedures are found by the last part of their name, lower-cased, so the schema in a
        // call is ignored, where SQL Server resolves it.
        var key = name.ToLowerInvariant();
        var definition = Scalar("SELECT definition FROM tsql.procedures WHERE name = $1",
            [new NpgsqlParameter { Value = key }]) as string
            ?? throw new TSqlException($"Could not find stored procedure '{name}'.", 2812);
        var tokens = TSql.Tokenize(definition);
        var nameEnd = 3;
        while (nameEnd + 1 < tokens.Count && tokens[nameEnd].Is(".")) nameEnd += 2;
        var parameters = ParseParameters(tokens, nameEnd, out var bodyStart);
        for (var i = 0; i < parameters.Count; i++)
        {
            var (paramName, type, defaultValue, _) = parameters[i];
            var arg = args.FirstOrDefault(a => string.Equals(a.Name, paramName, StringComparison.OrdinalIgnoreCase))
                      ?? (i < args.Count && args[i].Name == null ? args[i] : null);
            var value = arg != null ? arg.Value : defaultValue;
            // A parameter with no argument and no default gets NULL, where SQL Server fails the
            // call; named arguments that match no parameter are ignored here rather than rejected.
            variables[paramName] = new Variable(type, TSql.Coerce(value, type));
        }
        var body = tokens.GetRange(bodyStart, tokens.Count - bodyStart);
        try
        {
            var p = 0;
            while (p < body.Count) Statement(body, ref p, variables);
        }
        catch (ReturnSignal)
        {
        }
        return parameters.Where(x => x.output).ToDictionary(x => x.name, x => variables[x.name].Value, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>"@a INT = 1, @b NVARCHAR(10) OUTPUT ..." up to AS (or the end).</summary>
    private List<(string name, string type, object? defaultValue, bool output)> ParseParameters(List<Token> tokens, int p, out int bodyStart)
    {
        var result = new List<(string, string, object?, bool)>();
        if (p < tokens.Count && tokens[p].Is("(")) p++;
        while (p < tokens.Count && tokens[p].Kind == TokenKind.Variable)
        {
            var name = tokens[p++].Text;
            var typeStart = p++;
            if (p < tokens.Count && tokens[p].Is("(")) while (!tokens[p++].Is(")")) { }
            var type = string.Join("", tokens.GetRange(typeStart, p - typeStart).Select(x => x.Text));
            object? defaultValue = DBNull.Value;
            if (p < tokens.Count && tokens[p].Is("="))
            {
                p++;
                var d = tokens[p++];
                defaultValue = d.Kind == TokenKind.String ? TSql.StringValue(d) : d.Is("NULL") ? DBNull.Value : d.Text;
            }
            var output = false;
            while (p < tokens.Count && (tokens[p].Is("OUTPUT") || tokens[p].Is("OUT") || tokens[p].Is("READONLY"))) { output |= !tokens[p].Is("READONLY"); p++; }
            result.Add((name, type, defaultValue, output));
            if (p < tokens.Count && tokens[p].Is(",")) p++;
        }
        if (p < tokens.Count && tokens[p].Is(")")) p++;
        if (p < tokens.Count && tokens[p].Is("AS")) p++;
        bodyStart = p;
        return result;
    }

    // ---- CREATE PROCEDURE / FUNCTION ----

    private void CreateProcedure(string sql, List<Token> tokens)
    {
        var nameEnd = 3;
        while (nameEnd + 1 < tokens.Count && tokens[nameEnd].Is(".")) nameEnd += 2;
        var name = tokens[nameEnd - 1].Name.ToLowerInvariant();
        // The definition is stored as text and parsed only when called, so a body that SQL Server
        // would reject at CREATE fails only on first use.
        Scalar("INSERT INTO tsql.procedures (name, definition) VALUES ($1, $2)",
            [new NpgsqlParameter { Value = name }, new NpgsqlParameter { Value = sql.Trim() }]);
    }

    /// <summary>A scalar function "RETURNS type AS BEGIN RETURN expr END" becomes a PostgreSQL SQL function.</summary>
    private void CreateFunction(List<Token> tokens)
    {
        var nameEnd = 3;
        while (nameEnd + 1 < tokens.Count && tokens[nameEnd].Is(".")) nameEnd += 2;
        var name = string.Join("", tokens.GetRange(2, nameEnd - 2).Select(t => t.Name));
        var parameters = ParseParameters(tokens, nameEnd, out var p);
        if (!tokens[p - 1].Is("RETURNS")) p = tokens.FindIndex(p, t => t.Is("RETURNS"));
        p++;
        var typeStart = p++;
        if (tokens[p].Is("(")) while (!tokens[p++].Is(")")) { }
        var returns = tokens.GetRange(typeStart, p - typeStart);
        // Only the expression from the first RETURN up to the last END is kept and any statements
        // before it are dropped, unlike SQL Server, which runs multi-statement function bodies.
        var returnAt = tokens.FindIndex(p, t => t.Is("RETURN"));
        var end = tokens.FindLastIndex(t => t.Is("END"));
        var expression = tokens.GetRange(returnAt + 1, end - returnAt - 1).Where(t => !t.Is(";")).ToList();
        var positions = parameters.Select((x, i) => (x.name, i)).ToDictionary(x => x.name, x => x.i + 1, StringComparer.OrdinalIgnoreCase);
        var translated = TSql.Translate(expression.Select(t => t.Kind == TokenKind.Variable ? new Token(TokenKind.Symbol, "$" + positions[t.Text]) : t).ToList(),
            _ => null, new List<NpgsqlParameter>());
        var signature = string.Join(", ", parameters.Select(x => TSql.Translate(TSql.Tokenize(x.type), _ => null, new())));
        var returnType = TSql.Translate(returns, _ => null, new());
        Execute($"CREATE FUNCTION {name}({signature}) RETURNS {returnType} LANGUAGE sql AS $fn$ SELECT {translated} $fn$", new());
    }
}
