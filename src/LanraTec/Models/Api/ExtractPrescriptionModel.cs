/*
 * Holds one prescription row as settable properties over the shared extract base type. It shares
 * the drug fields of the medication model: DrugNumber, Dose, the MD/BP frequency and route pairs,
 * Quantity and Repeats. It adds DrugName, Strength and a single nullable Date.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A prescription from a practice database, loaded through PS.udtExtractPrescription.
    /// </summary>
    public class ExtractPrescriptionModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public int       DrugNumber                  { get; set; }
        public string    DrugName                    { get; set; }
        public string    Strength                    { get; set; }
        public string    Dose                        { get; set; }
        public string    MDFrequency                 { get; set; }
        public int       BPFrequency                 { get; set; }
        public string    MDRoute                     { get; set; }
        public int       BPRoute                     { get; set; }
        public int       Quantity                    { get; set; }
        /// <summary>
        /// This is a short, so it holds at most 32767, whereas Quantity beside it is a full int.
        /// </summary>
        public short     Repeats                     { get; set; }
        /// <summary>
        /// There is one nullable date here rather than the first, last and ceased dates of the
        /// medication model.
        /// </summary>
        public DateTime? Date                        { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
