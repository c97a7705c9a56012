namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The outcome of loading one record type: rows loaded and the highest extracted ID among them.
    /// </summary>
    public class ExtractCreateModel
    {
        public int      RecordCount                 { get; set; }
        public int      MaxID                       { get; set; }
    }
}
