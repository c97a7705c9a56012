/*
 * Holds one birth row, tied to a patient and to a pregnancy by their IDs, as plain settable
 * properties over the shared extract base type.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A birth record from a practice database, loaded through PS.udtExtractBirth.
    /// </summary>
    public class ExtractBirthModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       PregnancyID                 { get; set; }
        /// <summary>
        /// This is a whole number only, and an unset weight reads 0, the same as a recorded zero.
        /// </summary>
        public int       Weight                      { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
