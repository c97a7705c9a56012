/*
 * Holds one appointment row as settable properties over the shared extract base type. There is no
 * logic, so every value is whatever the loader assigned.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// An appointment from a practice database, loaded through PS.udtExtractAppointmentDate.
    /// </summary>
    public class ExtractAppointmentDateModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        /// <summary>
        /// This is nullable, so an appointment with no date stays null, whereas Created is not
        /// nullable and reads DateTime.MinValue if it is never assigned.
        /// </summary>
        public DateTime? AppointmentDate             { get; set; }
        public int       MDFlag                      { get; set; }
        public int       BPAppointmentCode           { get; set; }
        public string    Location                    { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
