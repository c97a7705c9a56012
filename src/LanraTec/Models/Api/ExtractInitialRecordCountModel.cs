/*
 * Carries nineteen counts, one per record type, as plain settable ints with no logic. An
 * ExtractModel batch holds one of these in its InitialRecordCounts. Every member reads 0 when it
 * is not set, so a count of zero and a count that was never reported look the same.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The number of records of each type in the practice database when extraction starts.
    /// </summary>
    public class ExtractInitialRecordCountModel
    {
        public int      PatientCount                { get; set; }
        public int      StaffCount                  { get; set; }
        public int      PathologyRequestCount       { get; set; }
        public int      PatientVisitCount           { get; set; }
        /// <summary>
        /// This one is named with a RecordCount suffix rather than the plain Count suffix of its
        /// neighbours, matching LastAllergicReactionRecordID in the payload.
        /// </summary>
        public int      AllergicReactionRecordCount { get; set; }
        public int      ClinicalHistoryCount        { get; set; }
        public int      ConsultationCount           { get; set; }
        public int      DocumentCount               { get; set; }
        public int      ImmunisationCount           { get; set; }
        /// <summary>
        /// This also uses the RecordCount suffix, in line with LastMBSBilledRecordID in the payload
        /// and the MBSBilledRecords list of the batch.
        /// </summary>
        public int      MBSBilledRecordCount        { get; set; }
        public int      MedicationCount             { get; set; }
        public int      ObservationCount            { get; set; }
        public int      PathologyResultCount        { get; set; }
        public int      PatientLifestyleCount       { get; set; }
        public int      PregnancyCount              { get; set; }
        public int      PrescriptionCount           { get; set; }
        public int      VisitReasonCount            { get; set; }
        public int      PapSmearCount               { get; set; }
        public int      BirthCount                  { get; set; }
    }
}
