/*
 * Holds one patient visit row as settable properties over the shared extract base type, with a
 * location, a cancelled flag and the usual status and timestamps.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A patient visit from a practice database, loaded through PS.udtExtractPatientVisit.
    /// </summary>
    public class ExtractPatientVisitModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        /// <summary>
        /// This is not nullable, unlike the appointment and consultation dates, so a visit whose
        /// date was never set reads DateTime.MinValue.
        /// </summary>
        public DateTime  VisitDate                   { get; set; }
        public bool      Cancelled                   { get; set; }
        public string    Location                    { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
