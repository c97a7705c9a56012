namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An ICPC code linked to a health measure; a negative ID marks a new link.
    /// </summary>
    public class HealthMeasureICPCModel
    {
        public int       ID                          { get; set; }
        public int       HealthMeasureID             { get; set; }
        public int       ICPCID                      { get; set; }
        public string    ICPCCode                    { get; set; }
        public string    ICPCDescription             { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
