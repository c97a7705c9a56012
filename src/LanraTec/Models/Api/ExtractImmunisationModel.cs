/*
 * Holds one immunisation row as settable properties over the shared extract base type. The vaccine
 * is named by free text rather than by a code.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// An immunisation from a practice database, loaded through PS.udtExtractImmunisation.
    /// </summary>
    public class ExtractImmunisationModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        /// <summary>
        /// This is nullable like the other clinical dates, whereas Created below must hold a value
        /// and reads DateTime.MinValue when it is unset.
        /// </summary>
        public DateTime? ImmunisationDate            { get; set; }
        public string    VaccineName                 { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
