// Token-level rewrite of the T-SQL that EF6's SQL Server generator (and the library's own SQL) sends, into
// PostgreSQL; also recognises procedure calls (`EXEC [S].[P] @a, @b OUT`).
using System.Globalization;
using System.Text;

namespace SqlServerStub;

enum K { Word, Quoted, Str, Num, Param, Var, Sym }

readonly record struct Tok(K Kind, string Text)
{
    public bool Is(string word) => Kind == K.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsSym(string s) => Kind == K.Sym && Text == s;
    public bool IsName => Kind == K.Quoted || Kind == K.Word;
}

/// <summary>An argument of a procedure call: `@name = @var OUT`, `@var` or a literal.</summary>
sealed record ProcArg(string? Name, string? Var, object? Literal, bool Out);

sealed record ProcCall(string? Schema, string Name, List<ProcArg> Args);

sealed class Rewriter
{
    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "SET", "DECLARE", "BEGIN", "COMMIT", "ROLLBACK", "IF", "CREATE",
        "DROP", "ALTER", "TRUNCATE", "MERGE", "USE", "PRINT", "RAISERROR", "THROW", "WHILE", "RETURN", "VALUES", "TABLE",
        "CALL", "SHOW", "EXPLAIN", "DO", "GRANT", "FETCH", "CLOSE", "OPEN", "COPY", "ANALYZE", "VACUUM", "LISTEN", "NOTIFY",
    };
    static readonly HashSet<string> StringFunctions = new(StringComparer.OrdinalIgnoreCase)
        { "LTRIM", "RTRIM", "LOWER", "UPPER", "SUBSTRING", "REPLACE", "LEFT", "RIGHT", "REVERSE", "CONCAT" };

    readonly List<Tok> t;
    readonly Func<string, string> param;
    readonly HashSet<int> concat;

    Rewriter(List<Tok> tokens, Func<string, string> param)
    {
        t = tokens;
        this.param = param;
        IdentityReadBack();
        concat = Concatenations();
    }

    /// <summary>T-SQL to PostgreSQL; <paramref name="param"/> turns a parameter name (without @) into `$n`.</summary>
    public static string ToPostgres(string sql, Func<string, string> param)
    {
        var toks = Tokenize(sql);
        // `IF <condition> SELECT … ELSE SELECT …` (EF's database-existence check) becomes one CASE.
        int select = toks.FindIndex(x => x.Is("SELECT")), otherwise = toks.FindIndex(x => x.Is("ELSE"));
        if (toks.Count > 0 && toks[0].Is("IF") && select > 0 && otherwise > select)
        {
            string Part(int from, int to) => new Rewriter(toks.GetRange(from, to - from), param).Emit(0, int.MaxValue);
            return $"SELECT CASE WHEN {Part(1, select)} THEN ({Part(select, otherwise)}) ELSE ({Part(otherwise + 1, toks.Count)}) END";
        }
        return new Rewriter(toks, param).Emit(0, int.MaxValue);
    }

    public static List<Tok> Tokenize(string s)
    {
        var list = new List<Tok>();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            int start = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(s, i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(s, i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; continue; }
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                for (i++; i < s.Length; i++)
                {
                    if (s[i] == close) { if (At(s, i + 1) == close) { sb.Append(close); i++; continue; } i++; break; }
                    sb.Append(s[i]);
                }
                list.Add(new Tok(K.Quoted, sb.ToString()));
                continue;
            }
            if (c == '\'' || ((c == 'N' || c == 'n') && At(s, i + 1) == '\''))
            {
                var sb = new StringBuilder();
                for (i += c == '\'' ? 1 : 2; i < s.Length; i++)
                {
                    if (s[i] == '\'') { if (At(s, i + 1) == '\'') { sb.Append('\''); i++; continue; } i++; break; }
                    sb.Append(s[i]);
                }
                list.Add(new Tok(K.Str, sb.ToString()));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
            {
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(At(s, i + 1)) || "+-".Contains(At(s, i + 1)))) for (i += 2; i < s.Length && char.IsDigit(s[i]); i++) { }
                list.Add(new Tok(K.Num, s[start..i]));
                continue;
            }
            if (c == '@')
            {
                bool global = At(s, i + 1) == '@';
                for (i += global ? 2 : 1; i < s.Length && IsWordChar(s[i]); i++) { }
                list.Add(global ? new Tok(K.Var, s[start..i]) : new Tok(K.Param, s[(start + 1)..i]));
                continue;
            }
            if (IsWordChar(c) && !char.IsDigit(c))
            {
                while (i < s.Length && IsWordChar(s[i])) i++;
                list.Add(new Tok(K.Word, s[start..i]));
                continue;
            }
            string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<>" or "<=" or ">=" or "!=" or "::" or "||" or "!<" or "!>") { list.Add(new Tok(K.Sym, two)); i += 2; continue; }
            list.Add(new Tok(K.Sym, c.ToString()));
            i++;
        }
        return list;
    }

    static char At(string s, int i) => i < s.Length ? s[i] : '\0';
    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

    /// <summary>`EXEC [S].[P] @a, @b OUT`, `EXEC P`, or a batch that is just `[S].[P] @a`; null for anything else.</summary>
    public static ProcCall? ParseProc(string sql)
    {
        var t = Tokenize(sql);
        while (t.Count > 0 && t[^1].IsSym(";")) t.RemoveAt(t.Count - 1);
        int n = t.Count, i = 0;
        if (n == 0) return null;
        bool exec = t[0].Is("EXEC") || t[0].Is("EXECUTE");
        if (exec) i = 1;
        else if (!t[0].IsName || (t[0].Kind == K.Word && Keywords.Contains(t[0].Text))) return null;
        var parts = new List<string>();
        while (true)
        {
            if (i >= n || !t[i].IsName) return null;
            parts.Add(t[i++].Text);
            if (i < n && t[i].IsSym(".")) i++; else break;
        }
        var args = new List<ProcArg>();
        while (i < n)
        {
            if (args.Count > 0 && !t[i++].IsSym(",")) return null;
            string? name = null;
            if (i + 1 < n && t[i].Kind == K.Param && t[i + 1].IsSym("=")) { name = t[i].Text; i += 2; }
            if (i >= n) return null;
            var v = t[i++];
            bool negative = v.IsSym("-") && i < n && t[i].Kind == K.Num;
            if (negative) v = t[i++];
            object? literal = null;
            string? var = null;
            if (v.Kind == K.Param) var = v.Text;
            else if (v.Kind == K.Num) literal = Number(v.Text, negative);
            else if (v.Kind == K.Str) literal = v.Text;
            else if (!v.Is("NULL")) return null;
            bool output = i < n && (t[i].Is("OUT") || t[i].Is("OUTPUT"));
            if (output) i++;
            args.Add(new ProcArg(name, var, literal, output));
        }
        if (!exec && parts.Count == 1 && t[0].Kind == K.Word && args.Count == 0) return null;
        return new ProcCall(parts.Count > 1 ? parts[^2] : null, parts[^1], args);
    }

    static object Number(string text, bool negative)
    {
        if (long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var l))
        {
            l = negative ? -l : l;
            return l is >= int.MinValue and <= int.MaxValue ? (int)l : l;
        }
        var d = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        return negative ? -d : d;
    }

    // ---- rewrite ----

    int Match(int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
            if (t[i].IsSym("(")) depth++;
            else if (t[i].IsSym(")") && --depth == 0) return i;
        throw new InvalidOperationException("unbalanced parentheses");
    }

    int MatchBack(int close)
    {
        int depth = 0;
        for (int i = close; i >= 0; i--)
            if (t[i].IsSym(")")) depth++;
            else if (t[i].IsSym("(") && --depth == 0) return i;
        return 0;
    }

    int MatchEnd(int caseAt)
    {
        int depth = 0;
        for (int i = caseAt; i < t.Count; i++)
            if (t[i].Is("CASE")) depth++;
            else if (t[i].Is("END") && --depth == 0) return i;
        return t.Count - 1;
    }

    int MatchCase(int endAt)
    {
        int depth = 0;
        for (int i = endAt; i >= 0; i--)
            if (t[i].Is("END")) depth++;
            else if (t[i].Is("CASE") && --depth == 0) return i;
        return 0;
    }

    int[] Depths()
    {
        var d = new int[t.Count];
        for (int i = 0, depth = 0; i < t.Count; i++)
        {
            if (t[i].IsSym(")")) depth--;
            d[i] = depth;
            if (t[i].IsSym("(")) depth++;
        }
        return d;
    }

    /// <summary>`INSERT … SELECT [ID] FROM [t] WHERE @@ROWCOUNT > 0 AND [ID] = scope_identity()` -> `INSERT … RETURNING "ID"`.</summary>
    void IdentityReadBack()
    {
        int rowcount = t.FindIndex(x => x.Kind == K.Var && x.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase));
        if (rowcount < 0 || !t.Take(rowcount).Any(x => x.Is("INSERT"))) return;
        var depth = Depths();
        int select = Enumerable.Range(0, rowcount).LastOrDefault(i => depth[i] == 0 && t[i].Is("SELECT"), -1);
        if (select < 0) return;
        int from = Enumerable.Range(select, rowcount - select).First(i => depth[i] == 0 && t[i].Is("FROM"));
        var columns = new List<Tok>();
        for (int i = select + 1; i < from; i++)
            if (t[i].IsName && i + 1 < from && t[i + 1].IsSym(".")) i++; // drop the alias qualifier
            else columns.Add(t[i]);
        t.RemoveRange(select, t.Count - select);
        t.Add(new Tok(K.Word, "RETURNING"));
        t.AddRange(columns);
    }

    /// <summary>Indexes of `+` that join strings (a chain of operands where one is a string literal or string function).</summary>
    HashSet<int> Concatenations()
    {
        var result = new HashSet<int>();
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].IsSym("+") || i == 0) continue;
            var chain = new List<int>();
            bool text = Stringy(OperandStart(i - 1), i);
            int p = i;
            while (true)
            {
                chain.Add(p);
                int end = OperandEnd(p + 1);
                text |= Stringy(p + 1, end);
                if (end < t.Count && t[end].IsSym("+")) p = end; else break;
            }
            if (text) result.UnionWith(chain);
            i = p;
        }
        return result;
    }

    int OperandStart(int j)
    {
        if (t[j].IsSym(")")) { j = MatchBack(j); return j > 0 && t[j - 1].Kind == K.Word && !Keywords.Contains(t[j - 1].Text) ? j - 1 : j; }
        if (t[j].Is("END")) return MatchCase(j);
        while (t[j].IsName && j >= 2 && t[j - 1].IsSym(".") && t[j - 2].IsName) j -= 2;
        return j;
    }

    int OperandEnd(int j)
    {
        if (j >= t.Count) return j;
        if (t[j].IsSym("(")) return Match(j) + 1;
        if (t[j].Is("CASE")) return MatchEnd(j) + 1;
        if (!t[j].IsName) return j + 1;
        int k = j + 1;
        while (k + 1 < t.Count && t[k].IsSym(".") && t[k + 1].IsName) k += 2;
        return k < t.Count && t[k].IsSym("(") ? Match(k) + 1 : k;
    }

    bool Stringy(int from, int to)
    {
        if (from >= to || from >= t.Count) return false;
        if (t[from].Kind == K.Word && StringFunctions.Contains(t[from].Text)) return true;
        if (t[from].Is("CAST") && t.Skip(from).Take(to - from).Any(x => x.Is("nvarchar") || x.Is("varchar") || x.Is("nchar") || x.Is("char"))) return true;
        for (int k = from; k < to; k++)
            if (t[k].Kind == K.Str && (k == from || t[k - 1].IsSym("(") || t[k - 1].IsSym("+") || t[k - 1].Is("THEN") || t[k - 1].Is("ELSE")))
                return true;
        return false;
    }

    /// <summary>Top-level comma-separated argument ranges of the call whose `(` is at <paramref name="open"/>.</summary>
    List<(int From, int To)> Args(int open, out int close)
    {
        close = Match(open);
        var list = new List<(int, int)>();
        int start = open + 1, depth = 0;
        for (int i = open + 1; i < close; i++)
        {
            if (t[i].IsSym("(")) depth++;
            else if (t[i].IsSym(")")) depth--;
            else if (depth == 0 && t[i].IsSym(",")) { list.Add((start, i)); start = i + 1; }
        }
        list.Add((start, close));
        return list;
    }

    bool Next(int i, string sym) => i + 1 < t.Count && t[i + 1].IsSym(sym);

    /// <summary>Emits tokens [from, to) (one bracket level); `TOP (n)` of this level becomes a trailing `LIMIT n`.</summary>
    string Emit(int from, int to)
    {
        to = Math.Min(to, t.Count);
        var o = new Out();
        string? limit = null;
        for (int i = from; i < to; i++)
        {
            var x = t[i];
            string word = x.Kind == K.Word ? x.Text.ToUpperInvariant() : "";
            if (x.IsSym("("))
            {
                int close = Match(i);
                o.Add("(" + Emit(i + 1, close) + ")");
                i = close;
            }
            else if (x.IsSym(";"))
            {
                if (limit != null) { o.Add("LIMIT " + limit); limit = null; }
                o.Add(";");
            }
            else if (x.IsSym("+") && concat.Contains(i)) o.Add("||");
            else if (x.Kind == K.Quoted) o.Add("\"" + x.Text.Replace("\"", "\"\"") + "\"");
            else if (x.Kind == K.Str) o.Add("'" + x.Text.Replace("'", "''") + "'");
            else if (x.Kind == K.Param) o.Add(param(x.Text));
            else if (x.Is("sys") && Next(i, ".") && i + 2 < to && t[i + 2].Is("databases"))
            {
                // Only a name column is offered, filled from PostgreSQL's database list. SQL
                // Server's sys.databases has many more columns, so a query that reads any other
                // column fails here.
                o.Add("(SELECT datname AS \"name\" FROM pg_catalog.pg_database) AS \"databases\"");
                i += 2;
            }
            else if (word == "TOP")
            {
                if (Next(i, "(")) { int close = Match(i + 1); limit = Emit(i + 2, close); i = close; }
                else { limit = Emit(i + 1, i + 2); i++; }
            }
            else if (word == "LIKE") o.Add("ILIKE");
            else if (word == "INSERT" && !(i + 1 < t.Count && t[i + 1].Is("INTO"))) o.Add("INSERT INTO");
            else if (word is "CROSS" or "OUTER" && i + 1 < t.Count && t[i + 1].Is("APPLY") && Next(i + 1, "("))
            {
                int close = Match(i + 2);
                o.Add((word == "CROSS" ? "CROSS JOIN LATERAL (" : "LEFT JOIN LATERAL (") + Emit(i + 3, close) + ")");
                int k = close + 1;
                if (k < to && t[k].Is("AS")) { o.Add("AS"); k++; }
                if (k < to && t[k].IsName) { o.Add(Emit(k, k + 1)); k++; }
                if (word == "OUTER") o.Add("ON true");
                i = k - 1;
            }
            else if (Next(i, "(") && x.Kind == K.Word && Function(word, i, o, out int end)) i = end;
            else o.Add(x.Text);
        }
        if (limit != null) o.Add("LIMIT " + limit);
        return o.ToString();
    }

    /// <summary>Function-call rewrites; true when handled (<paramref name="end"/> = index of the closing parenthesis).</summary>
    bool Function(string name, int i, Out o, out int end)
    {
        var args = Args(i + 1, out end);
        string A(int k) => Emit(args[k].From, args[k].To);
        string Part(int k) => Emit(args[k].From, args[k].To).ToLowerInvariant() switch
        {
            "yy" or "yyyy" => "year", "mm" or "m" => "month", "dd" or "d" or "dayofyear" or "dy" or "y" or "weekday" or "dw" => "day",
            "hh" => "hour", "mi" or "n" => "minute", "ss" or "s" => "second", "ms" => "millisecond", "wk" or "ww" => "week",
            var p => p,
        };
        switch (name)
        {
            case "LEN": o.Add("length(" + A(0) + ")"); return true;
            case "ISNULL": o.Add("coalesce(" + A(0) + ", " + A(1) + ")"); return true;
            case "COUNT": o.Add("CAST(count(" + Emit(i + 2, end) + ") AS int)"); return true;
            case "COUNT_BIG": o.Add("count(" + Emit(i + 2, end) + ")"); return true;
            // PostgreSQL's LOCALTIMESTAMP is fixed at the start of the current transaction, so two
            // statements in one transaction see the same time, unlike GETDATE in SQL Server.
            case "GETDATE" or "SYSDATETIME": o.Add("LOCALTIMESTAMP"); return true;
            case "GETUTCDATE" or "SYSUTCDATETIME": o.Add("(now() AT TIME ZONE 'UTC')"); return true;
            case "NEWID": o.Add("gen_random_uuid()"); return true;
            // The name is matched with ILIKE, so case is ignored and `_` and `%` in it act as
            // wildcards. The number returned is PostgreSQL's oid, not SQL Server's database_id.
            case "DB_ID": o.Add($"(SELECT CAST(oid AS int) FROM pg_catalog.pg_database WHERE datname ILIKE {A(0)})"); return true;
            // lastval() gives the last sequence value drawn anywhere in the session and raises an
            // error if none has been drawn. SQL Server's SCOPE_IDENTITY is limited to the current
            // scope and returns NULL in that case.
            case "SCOPE_IDENTITY": o.Add("lastval()"); return true;
            // A third, start-position argument is ignored here, unlike in SQL Server, where it
            // sets where the search begins; matching is case-insensitive through lower().
            case "CHARINDEX": o.Add($"strpos(lower({A(1)}), lower({A(0)}))"); return true;
            // Three properties get fixed values and every other property gives NULL, whereas SQL
            // Server reports the running server's actual values.
            case "SERVERPROPERTY":
                o.Add(A(0).Trim('\'').ToUpperInvariant() switch
                {
                    "ENGINEEDITION" => "3", "PRODUCTVERSION" => "'13.0.5000.0'", "EDITION" => "'Developer Edition'", _ => "NULL",
                });
                return true;
            case "CAST":
            {
                var depth = Depths();
                int asAt = Enumerable.Range(i + 2, end - i - 2).Last(k => depth[k] == depth[i + 2] && t[k].Is("AS"));
                o.Add("CAST(" + Emit(i + 2, asAt) + " AS " + SqlType(asAt + 1, end) + ")");
                return true;
            }
            case "CONVERT": o.Add("CAST(" + A(1) + " AS " + SqlType(args[0].From, args[0].To) + ")"); return true;
            case "DATEADD":
                string unit = Part(0) == "quarter" ? "3 month" : "1 " + Part(0);
                o.Add($"(({A(2)}) + ({A(1)}) * interval '{unit}')");
                return true;
            case "DATEPART":
                // Sunday is always 1 here, because extract(dow) counts Sunday as 0; in SQL Server
                // the weekday number follows the SET DATEFIRST setting.
                o.Add(Part(0) switch
                {
                    "day" when A(0).ToLowerInvariant() is "weekday" or "dw" => $"(CAST(extract(dow from {A(1)}) AS int) + 1)",
                    "day" when A(0).ToLowerInvariant() is "dayofyear" or "dy" or "y" => $"CAST(extract(doy from {A(1)}) AS int)",
                    var p => $"CAST(extract({p} from {A(1)}) AS int)",
                });
                return true;
            // For week, date_trunc starts weeks on Monday, whereas SQL Server's DATEDIFF counts
            // Sunday boundaries. A span from Saturday to Sunday therefore gives 0 here but 1 in
            // SQL Server.
            case "DATEDIFF":
            {
                string p = Part(0), a = A(1), b = A(2);
                o.Add(p switch
                {
                    "year" => $"CAST(extract(year from {b}) - extract(year from {a}) AS int)",
                    "month" => $"CAST((extract(year from {b}) - extract(year from {a})) * 12 + extract(month from {b}) - extract(month from {a}) AS int)",
                    "day" => $"(CAST({b} AS date) - CAST({a} AS date))",
                    _ => $"CAST(floor(extract(epoch from (date_trunc('{p}', CAST({b} AS timestamp)) - date_trunc('{p}', CAST({a} AS timestamp))))"
                         + $" / extract(epoch from interval '1 {p}')) AS int)",
                });
                return true;
            }
        }
        return false;
    }

    /// <summary>A T-SQL type name in CAST(… AS type) as PostgreSQL spells it.</summary>
    string SqlType(int from, int to)
    {
        string name = t[from].Text.ToLowerInvariant();
        string args = to > from + 1 ? Emit(from + 1, to) : "";
        bool max = args.Contains("max", StringComparison.OrdinalIgnoreCase);
        // nvarchar or varchar with no length becomes unbounded text, whereas SQL Server's CAST
        // without a length cuts the value to 30 characters.
        return name switch
        {
            "bit" => "boolean",
            "nvarchar" or "varchar" => max || args == "" ? "text" : "varchar" + args,
            "nchar" or "char" => max ? "text" : "char" + args,
            "ntext" or "text" or "xml" or "sysname" => "text",
            "datetime" or "datetime2" or "smalldatetime" => "timestamp",
            "datetimeoffset" => "timestamptz",
            "uniqueidentifier" => "uuid",
            "tinyint" => "smallint",
            "float" => "double precision",
            "money" or "smallmoney" => "numeric(19,4)",
            "varbinary" or "binary" or "image" => "bytea",
            _ => Emit(from, to),
        };
    }

    /// <summary>Joins output pieces with single spaces, none before `.`/`,`/`)` or after `.`.</summary>
    sealed class Out
    {
        readonly StringBuilder sb = new();
        bool glue = true;
        public void Add(string s)
        {
            if (s.Length == 0) return;
            if (!glue && s is not ("." or "," or "::")) sb.Append(' ');
            sb.Append(s);
            glue = s is "." or "::";
        }
        public override string ToString() => sb.ToString();
    }
}
