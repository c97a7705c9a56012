namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A template in a list of titles.
    /// </summary>
    public class TemplateTitleModel
    {
        public int    ID                          { get; set; }
        public string Title                       { get; set; }
    }
}
