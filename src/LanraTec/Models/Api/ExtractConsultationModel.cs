/*
 * Holds one consultation row as settable properties over the shared extract base type: the patient
 * and staff IDs, the consultation Date, and the record's status and timestamps.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A consultation from a practice database, loaded through PS.udtExtractConsultation.
    /// </summary>
    public class ExtractConsultationModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        /// <summary>
        /// This is nullable, so a consultation without a date is kept as null rather than as a
        /// default value.
        /// </summary>
        public DateTime? Date                        { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
