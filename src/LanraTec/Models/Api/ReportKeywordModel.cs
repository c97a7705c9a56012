namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A keyword linked to a report; a negative ID marks a new link.
    /// </summary>
    public class ReportKeywordModel
    {
        public int    ID                          { get; set; }
        public int    ReportID                    { get; set; }
        public string Title                       { get; set; }
        public int    KeywordID                   { get; set; }
        public string Keyword                     { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
