/*
 * Carries one immunisation classification row with its audit columns as settable properties and no
 * logic; it has the same members as the ICPC classification model, with Id in mixed case.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An immunisation classification from the reference data.
    /// </summary>
    public class ImmunisationClassificationModel
    {
        public int       Id                          { get; set; }
        public string    Classification              { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
