/*
 * Carries one ICPC code row as settable properties with no logic: the code, its description,
 * Grouper and DocleCode text, the TermID and ICPCClassificationID keys, and the audit columns.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An ICPC code from the reference data.
    /// </summary>
    public class ICPCCodeModel
    {
        public int       ID                          { get; set; }
        public string    ICPC                        { get; set; }
        public string    Description                 { get; set; }
        public string    Grouper                     { get; set; }
        public string    DocleCode                   { get; set; }
        public int       TermID                      { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as 0 rather than null.
        /// </summary>
        public int       ICPCClassificationID        { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
