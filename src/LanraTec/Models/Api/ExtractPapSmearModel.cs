/*
 * Holds one pap smear row as settable properties over the shared extract base type. Unlike the
 * other row models here, it has no MDStatusCode or BPRecordStatus, and it carries its own OptOut
 * flag, which reads false when unset.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A pap smear record from a practice database, loaded through PS.udtExtractPapSmear.
    /// </summary>
    public class ExtractPapSmearModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public DateTime? PapDate                     { get; set; }
        /// <summary>
        /// The MDPapCode text and the BPPapCode int sit side by side, and nothing here keeps them
        /// consistent.
        /// </summary>
        public string    MDPapCode                   { get; set; }
        public int       BPPapCode                   { get; set; }
        public bool      HPV                         { get; set; }
        public bool      EndOcx                      { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
        public bool      OptOut                      { get; set; }
    }
}
