namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A keyword with the titles of the reports and templates that use it.
    /// </summary>
    public class KeywordUsageModel
    {
        public int          ID                          { get; set; }
        public string       Name                        { get; set; }
        public List<string> ReportNames                 { get; set; }
        public List<string> TemplateNames               { get; set; }
    }
}
