/*
 * Holds one clinical-history row as settable properties over the shared extract base type. It
 * carries an MDDocle string and a BPTermID integer side by side, together with a free-text Reason,
 * two flags and status codes.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A clinical history from a practice database, loaded through PS.udtExtractClinicalHistory.
    /// </summary>
    public class ExtractClinicalHistoryModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        /// <summary>
        /// This is a plain int, not a date, and it reads 0 when the year was never set.
        /// </summary>
        public int       YearTranspired              { get; set; }
        public string    MDDocle                     { get; set; }
        public int       BPTermID                    { get; set; }
        public string    Reason                      { get; set; }
        /// <summary>
        /// Sent as the ProvisionalDiagnosis column.
        /// </summary>
        public bool      ProvisionDiagnosis          { get; set; }
        /// <summary>
        /// This flag reads false when unset, just like ProvisionDiagnosis above it.
        /// </summary>
        public bool      MDActive                    { get; set; }
        public int       BPStatusCode                { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
