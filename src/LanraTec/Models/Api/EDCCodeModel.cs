/*
 * Carries one reference-data code as a flat row. Its classification and its impact each appear
 * twice, once as an ID and once as text.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An EDC code from the reference data, with its classification and impact as text.
    /// </summary>
    public class EDCCodeModel
    {
        public int       ID                          { get; set; }
        public string    Code                        { get; set; }
        public int       EDCClassificationID         { get; set; }
        public string    EDCClassification           { get; set; }
        /// <summary>
        /// This is nullable, unlike EDCClassificationID, so a code can have no impact at all, while
        /// the classification ID reads 0 when it is unset.
        /// </summary>
        public int?      EDCImpactID                 { get; set; }
        public string    EDCImpact                   { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        /// <summary>
        /// This is nullable, so a code with no update keeps null here, whereas CreatedDate is not
        /// nullable.
        /// </summary>
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
