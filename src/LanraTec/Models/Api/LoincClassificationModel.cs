namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A LOINC (pathology) classification; an Id of 0 means a new row.
    /// </summary>
    public class LoincClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
        public bool?  IsDeleted                   { get; set; }
    }
}
