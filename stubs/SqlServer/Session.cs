// One client session of the SQL Server stand-in: login, SQL batches, RPCs (procedures and sp_executesql),
// transaction-manager requests and attentions, run on one Npgsql connection.
using System.Collections.Concurrent;
using System.Data;
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStub;

/// <summary>An error reported to the client as an ERROR token (SqlException) with a SQL Server error number.</summary>
sealed class StubError(int number, string message) : Exception(message)
{
    public int Number => number;
}

/// <summary>An RPC parameter: name with @, OUTPUT flag (status 0x01), not-supplied flag (0x02), type and value.</summary>
sealed record RpcParam(string Name, bool Out, bool Default, TdsType Type, object? Value);

/// <summary>A PostgreSQL function standing in for a procedure: arguments (name, mode, type) and return type.</summary>
sealed record Proc(string Schema, string Name, string Returns, bool ReturnsSet, List<(string Name, char Mode, string Type)> Args);

sealed class Session(TcpClient client)
{
    public static readonly string PgPort = Environment.GetEnvironmentVariable("PGSTUB_PORT") ?? "55432";
    static readonly bool Log = Environment.GetEnvironmentVariable("SQLSTUB_LOG") == "1";
    static readonly StringComparer CI = StringComparer.OrdinalIgnoreCase;

    readonly TdsPipe pipe = new(client.GetStream());
    TdsWriter w = null!;
    NpgsqlConnection pg = null!;
    NpgsqlTransaction? tx;
    byte[] txId = [];
    long txCount;
    readonly BlockingCollection<(byte Type, byte Status, byte[] Data)> inbox = [];
    volatile NpgsqlCommand? running;

    /// <summary>Reads requests on its own thread, so that an attention can cancel the running PostgreSQL command.</summary>
    void ReadLoop()
    {
        try
        {
            while (pipe.Read() is { } msg)
            {
                if (msg.Type == 6) running?.Cancel();
                inbox.Add(msg);
            }
        }
        catch (Exception) { }
        finally
        {
            inbox.CompleteAdding();
            running?.Cancel(); // the client went away
        }
    }

    public void Run()
    {
        w = new TdsWriter(pipe);
        new Thread(ReadLoop) { IsBackground = true }.Start();
        try
        {
            foreach (var msg in inbox.GetConsumingEnumerable())
            {
                // On a reset-connection request only the open transaction is rolled back. SQL
                // Server's reset also clears the rest of the session state, such as temporary
                // tables and SET options.
                if ((msg.Status & 0x08) != 0 && msg.Type != 6 && tx != null) { tx.Rollback(); tx = null; } // reset connection
                switch (msg.Type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(msg.Data)) return; break;
                    case 0x01: Batch(msg.Data); break;
                    case 0x03: Rpc(msg.Data); break;
                    case 0x0E: Transaction(msg.Data); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); w.EndMessage(); break; // attention: request dropped, acknowledged
                    default: throw new NotSupportedException($"TDS message type 0x{msg.Type:X2}");
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine($"stand-in session ended: {e}"); }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    void PreLogin()
    {
        // VERSION 13.0, ENCRYPTION NOT_SUP, INSTOPT, THREADID, MARS off.
        byte[][] options = [[13, 0, 0x13, 0x88, 0, 0], [2], [0], [0, 0, 0, 0], [0]];
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            ms.Write([(byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length]);
            offset += options[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (var o in options) ms.Write(o);
        pipe.Send(ms.ToArray(), last: true);
    }

    bool Login(byte[] d)
    {
        var r = new TdsReader(d, 8);
        // Only the requested packet size and the database name are taken from the login record.
        // The user name and password are ignored, whereas SQL Server checks the credentials before
        // it accepts a login.
        int packetSize = r.I32();
        r.Pos = 68;
        int at = r.U16(), chars = r.U16();
        string db = Encoding.Unicode.GetString(d, at, chars * 2);
        try
        {
            pg = Connect(db);
        }
        catch (Exception e)
        {
            w.Error(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed. ({e.Message})");
            w.Done(0xFD, 0x02, 0, 0);
            w.EndMessage();
            return false;
        }
        w.EnvChange(1, db, "master");
        w.EnvChange(7, TdsType.Collation, []);
        w.EnvChange(2, "us_english", "");
        if (packetSize > 0) w.EnvChange(4, packetSize.ToString(), pipe.PacketSize.ToString());
        w.LoginAck();
        w.Done(0xFD, 0, 0, 0);
        w.EndMessage();
        if (packetSize > 0) pipe.PacketSize = packetSize;
        return true;
    }

    /// <summary>Opens the PostgreSQL database named like the catalog (any case); "master" or none is "postgres".</summary>
    static NpgsqlConnection Connect(string db)
    {
        static NpgsqlConnection Open(string name)
        {
            var c = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = "127.0.0.1", Port = int.Parse(PgPort), Username = "postgres", Database = name,
                IncludeErrorDetail = true, Enlist = false, CommandTimeout = 0,
            }.ConnectionString);
            c.Open();
            return c;
        }
        if (db == "" || db.Equals("master", StringComparison.OrdinalIgnoreCase)) return Open("postgres");
        try { return Open(db); }
        catch (PostgresException e) when (e.SqlState == "3D000") { } // no such database: look for it in any case
        using (var admin = Open("postgres"))
        {
            using var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE lower(datname) = lower($1) LIMIT 1", admin);
            cmd.Parameters.Add(new NpgsqlParameter { Value = db });
            db = cmd.ExecuteScalar() as string ?? throw new StubError(4060, $"database \"{db}\" does not exist");
        }
        return Open(db);
    }

    void Batch(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(d, r.Pos, d.Length - r.Pos);
        bool failed = Guarded(() => Execute(sql, new Dictionary<string, RpcParam>(CI), null, inProc: false));
        if (failed || !w.DonePending) w.Done(0xFD, (ushort)(failed ? 0x02 : 0), 0, 0);
        w.EndMessage();
    }

    void Rpc(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        int nameLength = r.U16();
        // Of the system procedures sent by number, only sp_executesql is recognized. SQL Server
        // also runs the others sent this way, such as sp_prepare and sp_execute, which here only
        // get a placeholder name.
        string proc = nameLength == 0xFFFF ? (r.U16() is var id && id == 10 ? "sp_executesql" : $"(procedure id {id})") : r.Chars(nameLength);
        r.U16(); // option flags
        var ps = new List<RpcParam>();
        while (!r.End && r.Buffer[r.Pos] is not (0x80 or 0xFF or 0xFE))
        {
            string name = r.BVarchar();
            byte status = r.U8();
            var type = TdsType.Read(r);
            ps.Add(new RpcParam(name, (status & 1) != 0, (status & 2) != 0, type, type.ReadValue(r)));
        }
        var outputs = new Dictionary<string, object?>(CI);
        bool failed = Guarded(() =>
        {
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var vars = ps.Skip(2).ToDictionary(p => p.Name.TrimStart('@'), CI);
                // SqlClient sends a parameter whose value is null (not DBNull) as "default", which sp_executesql refuses.
                if (ps.Skip(2).FirstOrDefault(p => p.Default) is { } missing)
                    throw new StubError(8178, $"The parameterized query '({ps[1].Value}){ps[0].Value}' expects the parameter '{missing.Name}', which was not supplied.");
                Execute(ps[0].Value as string ?? "", vars, outputs, inProc: true);
            }
            else
            {
                var name = Rewriter.ParseProc("EXEC " + proc) ?? throw new StubError(2812, $"Could not find stored procedure '{proc}'.");
                var args = ps.Select(p => new ProcArg(p.Name.TrimStart('@'), p.Name.TrimStart('@'), null, p.Out)).ToList();
                ExecProc(name with { Args = args }, ps.ToDictionary(p => p.Name.TrimStart('@'), CI), outputs, inProc: true);
            }
        });
        if (!failed)
        {
            // The return status is always 0, while SQL Server sends the value the procedure
            // actually returned.
            w.ReturnStatus(0);
            for (int i = 0; i < ps.Count; i++)
                if (ps[i].Out)
                {
                    var value = outputs.TryGetValue(ps[i].Name.TrimStart('@'), out var v) ? v : ps[i].Value;
                    w.ReturnValue(i, ps[i].Name, Values.ForReturn(ps[i].Type, value), value);
                }
        }
        w.Done(0xFE, (ushort)(failed ? 0x02 : 0), 0, 0);
        w.EndMessage();
    }

    void Transaction(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        int request = r.U16();
        bool failed = Guarded(() =>
        {
            switch (request)
            {
                case 5: Begin(r.U8()); break;                                    // TM_BEGIN_XACT
                case 7: case 8:                                                  // TM_COMMIT_XACT, TM_ROLLBACK_XACT
                {
                    string name = r.BVarchar();
                    byte flags = r.End ? (byte)0 : r.U8();
                    if (tx == null) throw new StubError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    if (request == 8 && name != "") tx.Rollback(name);
                    else
                    {
                        if (request == 7) tx.Commit(); else tx.Rollback();
                        tx.Dispose();
                        tx = null;
                        w.EnvChange((byte)(request == 7 ? 9 : 10), [], txId);
                    }
                    if ((flags & 1) != 0) { Begin(r.U8()); }
                    break;
                }
                case 9: tx?.Save(r.BVarchar()); break;                           // TM_SAVE_XACT
                // Only begin, commit, rollback and save are handled. Other requests end in error
                // 50000, including the distributed-transaction ones that SQL Server accepts.
                default: throw new StubError(50000, $"transaction request {request} is not supported by the stand-in");
            }
        }, savepoint: false);
        w.Done(0xFD, (ushort)(failed ? 0x02 : 0), 0, 0);
        w.EndMessage();
    }

    void Begin(byte isolation)
    {
        // TDS level 0 asks to keep the session's current level, but here it starts a
        // read-committed transaction. PostgreSQL runs a read-uncommitted request as read
        // committed, so the dirty reads that SQL Server allows at level 1 do not happen.
        tx = pg.BeginTransaction(isolation switch
        {
            1 => IsolationLevel.ReadUncommitted, 3 => IsolationLevel.RepeatableRead, 4 => IsolationLevel.Serializable,
            5 => IsolationLevel.Snapshot, _ => IsolationLevel.ReadCommitted,
        });
        txId = BitConverter.GetBytes(++txCount);
        w.EnvChange(8, txId, []);
    }

    /// <summary>Runs a request; a failure becomes an ERROR token (inside a transaction only the request is undone).</summary>
    bool Guarded(Action action, bool savepoint = true)
    {
        var sp = savepoint ? tx : null;
        try
        {
            sp?.Save("stub_request");
            action();
            sp?.Release("stub_request");
            return false;
        }
        catch (Exception e) when (e is PostgresException || e is not (NpgsqlException or IOException))
        {
            if (Log) Console.Error.WriteLine($"  error: {e.Message}");
            string message = e is PostgresException pe ? pe.MessageText + (pe.Detail != null ? " " + pe.Detail : "") : e.Message;
            // Every error goes out with severity 16. Unless it is a StubError, it also gets number
            // 50000, so a PostgreSQL failure does not carry the number and severity SQL Server
            // would give the same fault.
            w.Error(e is StubError se ? se.Number : 50000, 16, message);
            if (sp != null && pg.State == ConnectionState.Open) sp.Rollback("stub_request");
            return true;
        }
    }

    /// <summary>A statement (batch text or sp_executesql): a procedure call, or T-SQL rewritten for PostgreSQL.</summary>
    void Execute(string sql, Dictionary<string, RpcParam> vars, Dictionary<string, object?>? outputs, bool inProc)
    {
        if (Log) Console.Error.WriteLine($"[{pg.Database}] {sql.Trim()}");
        if (Rewriter.ParseProc(sql) is { } call) { ExecProc(call, vars, outputs, inProc); return; }
        var used = new List<NpgsqlParameter>();
        var index = new Dictionary<string, string>(CI);
        string text = Rewriter.ToPostgres(sql, name =>
        {
            if (index.TryGetValue(name, out var n)) return n;
            var p = vars.GetValueOrDefault(name) ?? throw new StubError(137, $"Must declare the scalar variable \"@{name}\".");
            used.Add(Parameter(p));
            return index[name] = "$" + used.Count;
        });
        if (Log) Console.Error.WriteLine($"  -> {text}");
        using var cmd = Command(text);
        cmd.Parameters.AddRange(used.ToArray());
        using var rd = cmd.ExecuteReader();
        string first = Rewriter.Tokenize(sql).FirstOrDefault().Text?.ToUpperInvariant() ?? "";
        SendResults(rd, inProc, first switch { "INSERT" => 0xC3, "DELETE" => 0xC4, _ => 0xC5 });
    }

    NpgsqlParameter Parameter(RpcParam p) => p.Type.Id == 0xF3
        ? Values.ToParameter(p.Type, p.Value is List<object?[]> rows ? Values.TvpJson(rows, TvpColumns(p.Type)) : null)
        : Values.ToParameter(p.Type, p.Value);

    /// <summary>Attribute names of the PostgreSQL composite type named like the TVP type (e.g. "PS"."udtExtractPatient").</summary>
    List<string> TvpColumns(TdsType t)
    {
        using var cmd = new NpgsqlCommand(
            "SELECT a.attname FROM pg_type ty JOIN pg_namespace n ON n.oid = ty.typnamespace JOIN pg_attribute a ON a.attrelid = ty.typrelid " +
            "WHERE lower(n.nspname) = lower($1) AND lower(ty.typname) = lower($2) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = t.TvpSchema == "" ? "dbo" : t.TvpSchema });
        cmd.Parameters.Add(new NpgsqlParameter { Value = t.TvpName });
        var names = new List<string>();
        using (var rd = cmd.ExecuteReader()) while (rd.Read()) names.Add(rd.GetString(0));
        return names.Count > 0 ? names : throw new StubError(2715, $"Column, parameter, or variable: cannot find data type {t.TvpSchema}.{t.TvpName}.");
    }

    Proc? FindProc(string schema, string name)
    {
        using var cmd = new NpgsqlCommand(
            "SELECT n.nspname, p.proname, format_type(p.prorettype, NULL), p.proretset, coalesce(p.proargnames, '{}'), " +
            "coalesce(p.proargmodes::text[], '{}'), ARRAY(SELECT format_type(x.t, NULL) FROM unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) " +
            "WITH ORDINALITY x(t, i) ORDER BY x.i) FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace " +
            "WHERE lower(n.nspname) = lower($1) AND lower(p.proname) = lower($2) ORDER BY p.oid LIMIT 1", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = schema });
        cmd.Parameters.Add(new NpgsqlParameter { Value = name });
        using var rd = cmd.ExecuteReader();
        if (!rd.Read()) return null;
        var names = rd.GetFieldValue<string[]>(4);
        var modes = rd.GetFieldValue<string[]>(5);
        var types = rd.GetFieldValue<string[]>(6);
        var args = types.Select((type, i) => (i < names.Length ? names[i] : "", i < modes.Length ? modes[i][0] : 'i', type)).ToList();
        return new Proc(rd.GetString(0), rd.GetString(1), rd.GetString(2), rd.GetBoolean(3), args);
    }

    /// <summary>Calls the function standing in for a procedure: input arguments by position (EXEC text) or by name
    /// (RPC), output arguments filled from the returned row; refcursors come back as one result set each.</summary>
    void ExecProc(ProcCall call, Dictionary<string, RpcParam> vars, Dictionary<string, object?>? outputs, bool inProc)
    {
        string display = call.Schema == null ? call.Name : $"{call.Schema}.{call.Name}";
        var fn = FindProc(call.Schema ?? "dbo", call.Name) ?? throw new StubError(2812, $"Could not find stored procedure '{display}'.");
        var inputs = fn.Args.Where(a => a.Mode is 'i' or 'b' or 'v').ToList();
        var parameters = new List<NpgsqlParameter>();
        var sqlArgs = new List<string>();
        int position = 0;
        foreach (var a in call.Args.Where(a => !a.Out))
        {
            NpgsqlParameter p;
            if (a.Var != null)
            {
                var v = vars.GetValueOrDefault(a.Var) ?? throw new StubError(137, $"Must declare the scalar variable \"@{a.Var}\".");
                if (v.Default && a.Name != null) continue; // not supplied: the function's DEFAULT applies
                p = Parameter(v);
            }
            else p = Values.ToParameter(a.Literal);
            int at = a.Name != null ? inputs.FindIndex(x => CI.Equals(x.Name, a.Name)) : position++;
            if (at < 0) throw new StubError(8145, $"@{a.Name} is not a parameter for procedure {display}.");
            if (at >= inputs.Count) throw new StubError(8144, $"Procedure or function {display} has too many arguments specified.");
            var target = inputs[at];
            parameters.Add(p);
            sqlArgs.Add((a.Name != null ? Quote(target.Name) + " => " : "") + $"CAST(${parameters.Count} AS {target.Type})");
        }
        string text = $"SELECT * FROM {Quote(fn.Schema)}.{Quote(fn.Name)}({string.Join(", ", sqlArgs)})";
        if (Log) Console.Error.WriteLine($"  -> {text}");
        var outs = call.Args.Where(a => a.Out && a.Var != null).ToList();
        bool cursors = fn.Returns == "refcursor" && fn.ReturnsSet;
        using var own = cursors && tx == null ? pg.BeginTransaction() : null; // cursors live until the transaction ends
        using (var cmd = Command(text))
        {
            cmd.Parameters.AddRange(parameters.ToArray());
            if (fn.Returns == "void") { cmd.ExecuteNonQuery(); }
            else if (cursors)
            {
                var names = new List<string>();
                using (var rd = cmd.ExecuteReader()) while (rd.Read()) names.Add(rd.GetString(0));
                foreach (var name in names)
                {
                    using var fetch = Command($"FETCH ALL FROM {Quote(name)}; CLOSE {Quote(name)}");
                    using var rd = fetch.ExecuteReader();
                    SendResults(rd, inProc, 0);
                }
            }
            else if (outs.Count > 0)
            {
                using var rd = cmd.ExecuteReader();
                bool row = rd.Read();
                for (int i = 0; i < outs.Count; i++)
                {
                    int column = Enumerable.Range(0, rd.FieldCount).FirstOrDefault(c => CI.Equals(rd.GetName(c), outs[i].Var), i);
                    outputs![outs[i].Var!] = row && column < rd.FieldCount ? Values.Read(rd, column) : null;
                }
            }
            else
            {
                using var rd = cmd.ExecuteReader();
                SendResults(rd, inProc, 0);
            }
        }
        own?.Commit();
    }

    /// <summary>A command on the session's connection that an attention may cancel.</summary>
    NpgsqlCommand Command(string text) => running = new NpgsqlCommand(text, pg);

    static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>Each result set as COLMETADATA + ROWs + DONE(count); then the rows changed by other statements.</summary>
    void SendResults(NpgsqlDataReader rd, bool inProc, ushort nonQueryCmd)
    {
        byte done = (byte)(inProc ? 0xFF : 0xFD);
        do
        {
            if (rd.FieldCount == 0) continue;
            var rows = new List<object?[]>();
            while (rd.Read())
            {
                var row = new object?[rd.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = Values.Read(rd, i);
                rows.Add(row);
            }
            var cols = Enumerable.Range(0, rd.FieldCount)
                .Select(i => (rd.GetName(i), Values.ForColumn(rd.GetFieldType(i), rd.GetDataTypeName(i), rows.Select(r => r[i]))))
                .ToList();
            w.ColMetadata(cols);
            foreach (var row in rows)
            {
                w.U8(0xD1);
                for (int i = 0; i < row.Length; i++) cols[i].Item2.WriteValue(w, row[i]);
            }
            w.Done(done, 0x10, 0xC1, rows.Count);
        } while (rd.NextResult());
        // One count DONE follows all the result sets. It holds the rows PostgreSQL reports for the
        // whole text and a command code picked from the first word of the text. SQL Server sends
        // one DONE per statement, with that statement's own count and command.
        if (rd.RecordsAffected >= 0 && nonQueryCmd != 0) w.Done(done, 0x10, nonQueryCmd, rd.RecordsAffected);
    }
}
