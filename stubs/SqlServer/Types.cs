// Type mapping for the SQL Server stand-in: PostgreSQL result columns -> TDS column types, RPC parameters ->
// Npgsql parameters, table-valued parameter rows -> jsonb.
using System.Globalization;
using System.Text;
using System.Text.Json;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStub;

/// <summary>
/// Translates between PostgreSQL values read through Npgsql and what a TDS client expects:
/// result-column types sized from the rows they describe, output-parameter types taken from the
/// declared type, Npgsql parameters built from the client's TDS types, and table-valued rows
/// written as jsonb array text.
/// </summary>
static class Values
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Reads a column value as the client should see it (null for NULL).</summary>
    public static object? Read(NpgsqlDataReader rd, int i) => rd.IsDBNull(i) ? null : rd.GetValue(i) switch
    {
        DateTime { Kind: DateTimeKind.Utc } d => d.ToLocalTime(), // timestamptz
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        TimeOnly t => t.ToTimeSpan(),
        var v => v,
    };

    /// <summary>TDS type of a result column, sized from the data (PostgreSQL results carry no lengths).</summary>
    public static TdsType ForColumn(Type clr, string pgType, IEnumerable<object?> values)
    {
        var data = values.Where(v => v != null);
        if (clr == typeof(bool)) return new TdsType { Id = 0x68, Len = 1 };
        if (clr == typeof(byte)) return new TdsType { Id = 0x26, Len = 1 };
        if (clr == typeof(short)) return new TdsType { Id = 0x26, Len = 2 };
        if (clr == typeof(int)) return new TdsType { Id = 0x26, Len = 4 };
        if (clr == typeof(long)) return new TdsType { Id = 0x26, Len = 8 };
        if (clr == typeof(float)) return new TdsType { Id = 0x6D, Len = 4 };
        if (clr == typeof(double)) return new TdsType { Id = 0x6D, Len = 8 };
        // Precision is always 38 here, and scale is the largest scale among the non-null values (0
        // when there are none), whereas SQL Server reports a decimal column's declared precision
        // and scale.
        if (clr == typeof(decimal))
            return Decimal(data.Select(v => (decimal.GetBits((decimal)v!)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max());
        if (clr == typeof(DateTime) || clr == typeof(DateOnly))
            return pgType == "date" ? new TdsType { Id = 0x28 } : new TdsType { Id = 0x2A, Scale = 7 };
        if (clr == typeof(TimeSpan) || clr == typeof(TimeOnly)) return new TdsType { Id = 0x29, Scale = 7 };
        if (clr == typeof(Guid)) return new TdsType { Id = 0x24, Len = 16 };
        if (clr == typeof(byte[])) return Binary(data.Select(v => ((byte[])v!).Length).DefaultIfEmpty(0).Max());
        return Text(data.Select(v => ToText(v!).Length).DefaultIfEmpty(0).Max());
    }

    static TdsType Decimal(int scale) => new() { Id = 0x6A, Len = 17, Prec = 38, Scale = (byte)scale };
    static TdsType Text(int chars) => new() { Id = 0xE7, Len = chars > 4000 ? 0xFFFF : Math.Max(1, chars) * 2 };
    static TdsType Binary(int bytes) => new() { Id = 0xA5, Len = bytes > 8000 ? 0xFFFF : Math.Max(1, bytes) };

    /// <summary>TDS type of an output parameter's RETURNVALUE, from the type the client declared.</summary>
    public static TdsType ForReturn(TdsType declared, object? v) => declared.Id switch
    {
        0x30 => new TdsType { Id = 0x26, Len = 1 },
        0x34 => new TdsType { Id = 0x26, Len = 2 },
        0x38 => new TdsType { Id = 0x26, Len = 4 },
        0x7F => new TdsType { Id = 0x26, Len = 8 },
        0x26 => new TdsType { Id = 0x26, Len = declared.Len },
        0x32 or 0x68 => new TdsType { Id = 0x68, Len = 1 },
        0x3B or 0x3E or 0x6D => new TdsType { Id = 0x6D, Len = declared.Id == 0x3B ? 4 : declared.Id == 0x3E ? 8 : declared.Len },
        0x3C or 0x7A or 0x6E => Decimal(4),
        0x6A or 0x6C => Decimal(declared.Scale),
        0x3A or 0x3D or 0x6F => new TdsType { Id = 0x6F, Len = 8 },
        0x2A or 0x2B => new TdsType { Id = 0x2A, Scale = 7 },
        0x28 => new TdsType { Id = 0x28 },
        0x29 => new TdsType { Id = 0x29, Scale = 7 },
        0x24 => new TdsType { Id = 0x24, Len = 16 },
        0xA5 or 0xAD or 0x22 => Binary(v is byte[] b ? b.Length : 0),
        _ => Text(v == null ? 0 : ToText(v).Length),
    };

    /// <summary>An Npgsql parameter typed after the TDS type the client sent.</summary>
    public static NpgsqlParameter ToParameter(TdsType t, object? v)
    {
        NpgsqlDbType type = t.Id switch
        {
            0x30 or 0x34 => NpgsqlDbType.Smallint,
            0x26 => t.Len <= 2 ? NpgsqlDbType.Smallint : t.Len == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Bigint,
            0x38 => NpgsqlDbType.Integer,
            0x7F => NpgsqlDbType.Bigint,
            0x32 or 0x68 => NpgsqlDbType.Boolean,
            0x3B => NpgsqlDbType.Real,
            0x6D => t.Len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double,
            0x3E => NpgsqlDbType.Double,
            0x3C or 0x7A or 0x6E or 0x6A or 0x6C => NpgsqlDbType.Numeric,
            0x3A or 0x3D or 0x6F or 0x2A => NpgsqlDbType.Timestamp,
            0x28 => NpgsqlDbType.Date,
            0x29 => NpgsqlDbType.Time,
            0x2B => NpgsqlDbType.TimestampTz,
            0x24 => NpgsqlDbType.Uuid,
            0xA5 or 0xAD or 0x22 => NpgsqlDbType.Bytea,
            0xF3 => NpgsqlDbType.Jsonb,
            _ => NpgsqlDbType.Text,
        };
        object value = v switch
        {
            null => DBNull.Value,
            byte b => (short)b,
            DateTimeOffset o => o.UtcDateTime,
            _ => v,
        };
        return new NpgsqlParameter { NpgsqlDbType = type, Value = value };
    }

    /// <summary>An Npgsql parameter for a literal argument written in EXEC text.</summary>
    public static NpgsqlParameter ToParameter(object? literal) => new() { Value = literal ?? DBNull.Value };

    /// <summary>TVP rows as a jsonb array of objects named after the PostgreSQL composite type's attributes.</summary>
    public static string TvpJson(List<object?[]> rows, IReadOnlyList<string> names)
    {
        var ms = new MemoryStream();
        using (var j = new Utf8JsonWriter(ms))
        {
            j.WriteStartArray();
            foreach (var row in rows)
            {
                j.WriteStartObject();
                for (int i = 0; i < row.Length && i < names.Count; i++)
                {
                    j.WritePropertyName(names[i]);
                    switch (row[i])
                    {
                        case null: j.WriteNullValue(); break;
                        case bool b: j.WriteBooleanValue(b); break;
                        case byte or short or int or long: j.WriteNumberValue(Convert.ToInt64(row[i])); break;
                        case float or double: j.WriteNumberValue(Convert.ToDouble(row[i])); break;
                        case decimal d: j.WriteNumberValue(d); break;
                        case byte[] bytes: j.WriteStringValue("\\x" + Convert.ToHexString(bytes)); break;
                        case var v: j.WriteStringValue(ToText(v)); break;
                    }
                }
                j.WriteEndObject();
            }
            j.WriteEndArray();
        }
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static DateTime ToDateTime(object v) => v switch
    {
        DateTime d => d,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        DateTimeOffset o => o.DateTime,
        _ => DateTime.Parse(ToText(v), Inv),
    };

    public static TimeSpan ToTime(object v) => v switch
    {
        TimeSpan t => t,
        TimeOnly t => t.ToTimeSpan(),
        DateTime d => d.TimeOfDay,
        _ => TimeSpan.Parse(ToText(v), Inv),
    };

    public static string ToText(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", Inv),
        DateTimeOffset o => o.ToString("o", Inv),
        TimeSpan t => t.ToString("c", Inv),
        bool b => b ? "1" : "0",
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString() ?? "",
    };
}
