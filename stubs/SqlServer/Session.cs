// Stand-in for SQL Server: one client connection. PRELOGIN (no encryption), LOGIN7 (user, password and
// database go on to PostgreSQL), SQL batches, RPC calls, transaction manager requests and attention.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

public sealed class Session(TcpClient client, Settings settings) : IResultSink
{
    private readonly TdsStream tds = new(client.GetStream());
    private NpgsqlConnection? pg;
    private TokenWriter output = new();
    private bool inProcedure;
    private bool inTransaction;
    private string transactionName = "";
    private long transactionId;
    private static long transactionCounter;

    public void Run()
    {
        using (client)
        {
            try
            {
                while (tds.ReadMessage() is { } message)
                {
                    output = new TokenWriter();
                    switch (message.type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(message.payload); break;
                        case 0x01: Request(() => Batch(message.payload)); break;
                        case 0x03: Request(() => Rpc(message.payload)); break;
                        case 0x0E: Request(() => Transaction(message.payload)); break;
                        // Only the DONE reply is sent, because each request runs to completion
                        // before the next message is read; nothing is cancelled, whereas SQL
                        // Server stops the running request.
                        case 0x06: output.Done(0xFD, TokenWriter.DoneAttn, 0); break;
                        default: return;
                    }
                    if (!output.IsEmpty) tds.WriteMessage(0x04, output.ToArray());
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                pg?.Dispose();
            }
        }
    }

    private void PreLogin()
    {
        byte[][] options = [[16, 0, 0, 0, 0, 0], [0x02], [0x00], [0, 0, 0, 0], [0x00]];
        var header = options.Length * 5 + 1;
        var data = new MemoryStream();
        var offset = header;
        for (var i = 0; i < options.Length; i++)
        {
            data.WriteByte((byte)i);
            data.WriteByte((byte)(offset >> 8)); data.WriteByte((byte)offset);
            data.WriteByte(0); data.WriteByte((byte)options[i].Length);
            offset += options[i].Length;
        }
        data.WriteByte(0xFF);
        foreach (var option in options) data.Write(option);
        tds.WriteMessage(0x04, data.ToArray());
    }

    private void Login(byte[] payload)
    {
        string Field(int at, bool password = false)
        {
            var offset = BinaryPrimitives.ReadUInt16LittleEndian(payload.AsSpan(at));
            var length = BinaryPrimitives.ReadUInt16LittleEndian(payload.AsSpan(at + 2));
            var bytes = payload.AsSpan(offset, length * 2).ToArray();
            if (password)
                for (var i = 0; i < bytes.Length; i++) { var b = bytes[i] ^ 0xA5; bytes[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
            return Encoding.Unicode.GetString(bytes);
        }
        var packetSize = BinaryPrimitives.ReadInt32LittleEndian(payload.AsSpan(8));
        var user = Field(40);
        var password = Field(44, password: true);
        var database = Field(68);
        // An empty database name falls back to master here, while SQL Server uses the login's
        // default database.
        if (database.Length == 0) database = "master";
        try
        {
            pg = Bootstrap.Open(settings, user, password, database);
        }
        catch (Exception e)
        {
            output.Error(18456, 14, $"Login failed for user '{user}'. {e.Message}");
            output.Done(0xFD, TokenWriter.DoneError, 0);
            return;
        }
        tds.PacketSize = Math.Clamp(packetSize, 512, 32767);
        output.EnvChange(1, database, "master");
        output.EnvChangeBytes(7, TokenWriter.Collation, []);
        output.EnvChange(4, tds.PacketSize.ToString(), "4096");
        output.Sized(0xAD, t =>
        {
            // The LOGINACK carries fixed version bytes rather than a real server build's.
            t.Byte(1); t.Bytes([0x74, 0x00, 0x00, 0x04]);
            t.BVarChar("Microsoft SQL Server"); t.Bytes([16, 0, 0, 0]);
        });
        output.Done(0xFD, TokenWriter.DoneFinal, 0);
    }

    /// <summary>Runs a request; inside a transaction an error undoes only that request, as SQL Server does.</summary>
    private void Request(Action action)
    {
        var savepoint = inTransaction;
        try
        {
            if (pg == null) throw new TSqlException("Not logged in.");
            if (savepoint) Plain("SAVEPOINT tds_request");
            action();
            if (savepoint && inTransaction) Plain("RELEASE SAVEPOINT tds_request");
        }
        catch (Exception e) when (e is PostgresException or TSqlException or NpgsqlException or FormatException or InvalidCastException or NotSupportedException)
        {
            if (savepoint && inTransaction) Plain("ROLLBACK TO SAVEPOINT tds_request");
            var (number, severity) = e is TSqlException t ? (t.Number, t.Severity) : (50000, (byte)16);
            output.Error(number, severity, e is PostgresException p ? p.MessageText : e.Message);
            output.Done(inProcedure ? (byte)0xFE : (byte)0xFD, TokenWriter.DoneError, 0);
        }
        finally
        {
            inProcedure = false;
        }
    }

    private void Plain(string sql)
    {
        using var command = new NpgsqlCommand(sql, pg);
        command.ExecuteNonQuery();
    }

    private void Batch(byte[] payload)
    {
        var reader = new PayloadReader(payload);
        reader.SkipAllHeaders();
        var sql = Encoding.Unicode.GetString(payload, reader.Position, payload.Length - reader.Position);
        new Interpreter(pg!, this).Run(sql, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
        output.Done(0xFD, TokenWriter.DoneFinal, 0);
    }

    private void Rpc(byte[] payload)
    {
        var reader = new PayloadReader(payload);
        reader.SkipAllHeaders();
        var nameLength = reader.UShort();
        // Of the numbered system procedures, only id 10 (sp_executesql) is understood; SQL Server
        // also accepts the others, such as sp_prepare and sp_execute.
        var name = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : throw new TSqlException("Unknown procedure id."))
            : reader.Unicode(nameLength);
        reader.UShort();
        var args = new List<Interpreter.Argument>();
        var types = new List<(string name, TypeInfo info)>();
        while (!reader.AtEnd)
        {
            var paramName = reader.BVarChar();
            var status = reader.Byte();
            var info = reader.TypeInfo();
            var value = reader.Value(info);
            args.Add(new Interpreter.Argument(paramName.Length == 0 ? null : paramName, value, (status & 0x01) != 0));
            types.Add((paramName, info));
        }
        inProcedure = true;
        var outputs = new Interpreter(pg!, this).Call(name.Split('.').Last().Trim('[', ']'), args);
        // The return status is always sent as 0, so a procedure's RETURN value is not passed on as
        // SQL Server would pass it.
        output.Byte(0x79); output.Int(0);
        for (var i = 0; i < args.Count; i++)
        {
            if (!args[i].Output || args[i].Name == null) continue;
            outputs.TryGetValue(args[i].Name!, out var value);
            var info = types[i].info;
            output.Byte(0xAC);
            output.UShort(i);
            output.BVarChar(args[i].Name!);
            output.Byte(0x01);
            output.Int(0);
            output.UShort(0x0001);
            output.TypeInfo(info);
            output.Value(info, value);
        }
        output.Done(0xFE, TokenWriter.DoneFinal, 0);
    }

    private void Transaction(byte[] payload)
    {
        var reader = new PayloadReader(payload);
        reader.SkipAllHeaders();
        var request = reader.UShort();
        var descriptor = new byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(descriptor, transactionId);
        switch (request)
        {
            case 5: // begin
                reader.Byte();
                transactionName = TransactionName(reader);
                Plain("BEGIN");
                inTransaction = true;
                transactionId = Interlocked.Increment(ref transactionCounter);
                BinaryPrimitives.WriteInt64LittleEndian(descriptor, transactionId);
                output.EnvChangeBytes(8, descriptor, []);
                break;
            case 7: // commit
                Plain("COMMIT");
                inTransaction = false;
                output.EnvChangeBytes(9, [], descriptor);
                break;
            case 8: // rollback, whole or to a save point
                var name = TransactionName(reader);
                if (name.Length > 0 && name != transactionName)
                    Plain("ROLLBACK TO SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"");
                else
                {
                    Plain("ROLLBACK");
                    inTransaction = false;
                    output.EnvChangeBytes(10, [], descriptor);
                }
                break;
            case 9: // save point
                Plain("SAVEPOINT \"" + TransactionName(reader).Replace("\"", "\"\"") + "\"");
                break;
            default:
                throw new TSqlException($"Transaction request {request} is not handled by this stand-in.");
        }
        output.Done(0xFD, TokenWriter.DoneFinal, 0);
    }

    // SqlClient sends the length of a transaction's name in bytes
    private static string TransactionName(PayloadReader reader) => reader.Unicode(reader.Byte() / 2);

    // ---- results ----

    private static TypeInfo ColumnType(Type type) => type switch
    {
        _ when type == typeof(int) => new TypeInfo { Type = TdsType.IntN, Length = 4 },
        _ when type == typeof(long) || type == typeof(uint) => new TypeInfo { Type = TdsType.IntN, Length = 8 },
        _ when type == typeof(short) => new TypeInfo { Type = TdsType.IntN, Length = 2 },
        _ when type == typeof(bool) => new TypeInfo { Type = TdsType.BitN, Length = 1 },
        _ when type == typeof(float) => new TypeInfo { Type = TdsType.FltN, Length = 4 },
        _ when type == typeof(double) || type == typeof(decimal) => new TypeInfo { Type = TdsType.FltN, Length = 8 },
        _ when type == typeof(DateTime) || type == typeof(DateOnly) => new TypeInfo { Type = TdsType.DateTimN, Length = 8 },
        _ when type == typeof(TimeSpan) || type == typeof(TimeOnly) => new TypeInfo { Type = TdsType.TimeN, Scale = 7 },
        _ when type == typeof(byte[]) => new TypeInfo { Type = TdsType.BigVarBinary, Length = 0xFFFF },
        _ => new TypeInfo { Type = TdsType.NVarChar, Length = 0xFFFF },
    };

    public void ResultSet(NpgsqlDataReader reader)
    {
        // Types are narrowed to a few TDS types: decimal goes out as an 8-byte float, so exact
        // values may lose digits, unlike SQL Server's decimal columns, and every column is flagged
        // nullable.
        var columns = Enumerable.Range(0, reader.FieldCount).Select(i => ColumnType(reader.GetFieldType(i))).ToArray();
        output.Byte(0x81);
        output.UShort(columns.Length);
        for (var i = 0; i < columns.Length; i++)
        {
            output.Int(0);
            output.UShort(0x0001);
            output.TypeInfo(columns[i]);
            output.BVarChar(reader.GetName(i));
        }
        long rows = 0;
        while (reader.Read())
        {
            output.Byte(0xD1);
            for (var i = 0; i < columns.Length; i++)
            {
                var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                if (value is TimeOnly time) value = time.ToTimeSpan();
                if (value is DateOnly day) value = day.ToDateTime(TimeOnly.MinValue);
                // Values before 1753 are raised to 1753-01-01 to fit datetime; SQL Server's own
                // date and datetime2 columns would return them unchanged.
                if (value is DateTime d && columns[i].Type == TdsType.DateTimN && d < new DateTime(1753, 1, 1)) value = new DateTime(1753, 1, 1);
                output.Value(columns[i], value);
            }
            rows++;
        }
        Done(StatementType.Select, rows);
    }

    // The statement's kind goes in the DONE token: SqlClient adds the row counts of all but a SELECT's to
    // RecordsAffected, and a statement that changes no rows by nature (DDL) carries no count
    public void Done(StatementType kind, long rowCount)
    {
        var command = kind switch
        {
            StatementType.Select => 0xC1, StatementType.CreateTableAs => 0xC2, StatementType.Insert => 0xC3,
            StatementType.Delete => 0xC4, StatementType.Update => 0xC5, _ => 0,
        };
        output.Done(inProcedure ? (byte)0xFF : (byte)0xFD,
            command == 0 ? TokenWriter.DoneMore : (ushort)(TokenWriter.DoneMore | TokenWriter.DoneCount), rowCount, (ushort)command);
    }
}
