/*
 * Holds one flag per practice table, set when that table has new data, beside the practice's ID
 * and an overall ExtractionRequired flag. It has no logic, so the flags are not checked against
 * each other, and each plain bool reads as false when unset.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// Which tables a practice has new data for; selects the extraction queries to send.
    /// </summary>
    public class SQLQueryNewDataModel
    {
        public int  PracticeID                  { get; set; }
        /// <summary>
        /// Separate from the per-table flags below, and nothing in this class sets it from them.
        /// </summary>
        public bool ExtractionRequired          { get; set; }
        public bool AllergicReactions           { get; set; }
        public bool AppointmentDates            { get; set; }
        public bool ClinicalHistories           { get; set; }
        public bool Consultations               { get; set; }
        public bool Documents                   { get; set; }
        public bool Immunisations               { get; set; }
        public bool MBSBilled                   { get; set; }
        public bool Medications                 { get; set; }
        public bool Observations                { get; set; }
        public bool PathologyRequests           { get; set; }
        public bool PathologyResults            { get; set; }
        public bool PatientLifestyles           { get; set; }
        public bool PatientVisits               { get; set; }
        public bool Pregnancies                 { get; set; }
        public bool Prescriptions               { get; set; }
        public bool VisitReasons                { get; set; }
        public bool PapSmears                   { get; set; }
        public bool Births                      { get; set; }
    }
}
