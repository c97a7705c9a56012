namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Enumerations;

    /// <summary>
    /// An extraction query for one practice table.
    /// </summary>
    public class SQLQueryModel
    {
        public ExtractionTable TableID                     { get; set; }
        public QueryType       QueryType                   { get; set; }
        public string          Query                       { get; set; }
    }
}
