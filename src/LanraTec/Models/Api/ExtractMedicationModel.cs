/*
 * Holds one medication row as settable properties over the shared extract base type. Drug status,
 * frequency and route each come as a pair of an MD-prefixed string and a BP-prefixed int, and
 * MDDocle sits beside BPTermID. The type keeps both sides of each pair without relating them. The
 * first, last and ceased dates are all nullable.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A medication from a practice database, loaded through PS.udtExtractMedication.
    /// </summary>
    public class ExtractMedicationModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public int       DrugNumber                  { get; set; }
        public string    Dose                        { get; set; }
        public int       Quantity                    { get; set; }
        /// <summary>
        /// This is a short, not an int, so it cannot hold values above 32767; the prescription
        /// model uses the same type for Repeats.
        /// </summary>
        public short     Repeats                     { get; set; }
        public DateTime? FirstDate                   { get; set; }
        public DateTime? LastDate                    { get; set; }
        /// <summary>
        /// This is null when no cease date was set, and being nullable it never falls back to
        /// DateTime.MinValue the way Created does.
        /// </summary>
        public DateTime? CeasedDate                  { get; set; }
        public string    MDDrugStatus                { get; set; }
        public int       BPDrugStatus                { get; set; }
        public string    MDFrequency                 { get; set; }
        public int       BPFrequency                 { get; set; }
        public string    MDRoute                     { get; set; }
        public int       BPRoute                     { get; set; }
        public string    MDDocle                     { get; set; }
        public int       BPTermID                    { get; set; }
        public string    Reason                      { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
