/*
 * Carries one report type, its Type text and Description, with audit columns as settable
 * properties and no logic. UpdatedDate and IsDeleted are nullable, so they can be absent where
 * CreatedDate cannot.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report type from the reference data.
    /// </summary>
    public class ReportTypeModel
    {
        public int       ID                          { get; set; }
        public string    Type                        { get; set; }
        public string    Description                 { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
