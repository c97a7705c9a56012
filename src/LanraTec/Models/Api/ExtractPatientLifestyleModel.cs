/*
 * Holds one lifestyle row as settable properties over the shared extract base type. Allergy,
 * smoking and alcohol status each come as a pair of an MD-prefixed and a BP-prefixed member,
 * alongside an AuditC score and two flags.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A lifestyle record from a practice database, loaded through PS.udtExtractPatientLifestyle.
    /// </summary>
    public class ExtractPatientLifestyleModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public string    MDAllergyStatus             { get; set; }
        public int       BPAllergyStatus             { get; set; }
        public string    MDSmokingStatus             { get; set; }
        public int       BPSmokingStatus             { get; set; }
        /// <summary>
        /// Unlike MDAllergyStatus and MDSmokingStatus, this MD-prefixed member is an int rather
        /// than a string, so it cannot hold text values.
        /// </summary>
        public int       MDAlcoholStatus             { get; set; }
        public int       BPAlcoholStatus             { get; set; }
        public int       AuditC                      { get; set; }
        /// <summary>
        /// Both flags read false when unset, which cannot be told apart from a recorded false.
        /// </summary>
        public bool      LivesAlone                  { get; set; }
        public bool      RACF                        { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
