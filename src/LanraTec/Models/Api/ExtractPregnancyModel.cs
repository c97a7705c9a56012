/*
 * Holds one pregnancy row as settable properties over the shared extract base type. All four
 * clinical dates are nullable, so any of them can be absent independently of the others.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A pregnancy from a practice database, loaded through PS.udtExtractPregnancy.
    /// </summary>
    public class ExtractPregnancyModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        /// <summary>
        /// EDC and EDCUS are separate values, and nothing here requires them to agree.
        /// </summary>
        public DateTime? EDC                         { get; set; }
        public DateTime? EDCUS                       { get; set; }
        public DateTime? LNMPDate                    { get; set; }
        public DateTime? EndDate                     { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
