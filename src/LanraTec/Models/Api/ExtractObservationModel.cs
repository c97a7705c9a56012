/*
 * Holds one observation row as settable properties over the shared extract base type. Type and
 * Measurement are both strings, so a measured value travels as text and is not parsed here.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// An observation from a practice database, loaded through PS.udtExtractObservation.
    /// </summary>
    public class ExtractObservationModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public string    Type                        { get; set; }
        public string    Measurement                 { get; set; }
        /// <summary>
        /// This is the date of the observation, and it is nullable, separately from the
        /// non-nullable Created timestamp.
        /// </summary>
        public DateTime? Date                        { get; set; }
        public string    MDAction                    { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
