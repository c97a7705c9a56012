namespace LanraTec.Models.Enumerations
{
    using System;

    /// <summary>
    /// The kind of an extraction query, cast from the stored SQLQuery.QueryType integer; the code
    /// names no member.
    /// </summary>
    public enum QueryType
    {
    }
}
