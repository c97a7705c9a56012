namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A keyword linked to a template; a negative ID marks a new link.
    /// </summary>
    public class TemplateKeywordModel
    {
        public int    ID                          { get; set; }
        public int    TemplateID                  { get; set; }
        public string Template                    { get; set; }
        public int    KeywordID                   { get; set; }
        public string Keyword                     { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
