namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A term a health measure ignores; a negative ID marks a new term.
    /// </summary>
    public class HealthMeasureTermsToIgnoreModel
    {
        public int    ID                          { get; set; }
        public int    HealthMeasureID             { get; set; }
        public string Term                        { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
