/*
 * Bundles one extraction batch: twenty lists, one per record type, each holding the row models
 * defined alongside it. It also carries the optional starting counts, the schedule values, the
 * extractor's timings and its errors. Each list is a settable property with no initialiser, so a
 * list that was never set is null rather than empty, and a reader has to check before iterating.
 * The type has no logic of its own.
 */
namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One extraction batch from a practice: the records of each type, the starting record counts
    /// and the extractor's own timings and errors.
    /// </summary>
    public class ExtractModel
    {
        public List<ExtractPatientModel>            Patients                    { get; set; }
        public List<ExtractStaffModel>              Staff                       { get; set; }
        public List<ExtractAllergicReactionModel>   AllergicReactions           { get; set; }
        public List<ExtractAppointmentDateModel>    AppointmentDates            { get; set; }
        public List<ExtractClinicalHistoryModel>    ClinicalHistories           { get; set; }
        public List<ExtractConsultationModel>       Consultations               { get; set; }
        public List<ExtractDocumentModel>           Documents                   { get; set; }
        public List<ExtractImmunisationModel>       Immunisations               { get; set; }
        public List<ExtractPatientVisitModel>       PatientVisits               { get; set; }
        public List<ExtractMBSBilledRecordModel>    MBSBilledRecords            { get; set; }
        public List<ExtractMedicationModel>         Medications                 { get; set; }
        public List<ExtractObservationModel>        Observations                { get; set; }
        public List<ExtractPathologyRequestModel>   PathologyRequests           { get; set; }
        public List<ExtractPathologyResultModel>    PathologyResults            { get; set; }
        public List<ExtractPatientLifestyleModel>   PatientLifestyleRecords     { get; set; }
        /// <summary>
        /// This and Prescription below have singular names, yet each holds a list of rows just like
        /// its plural neighbours.
        /// </summary>
        public List<ExtractPregnancyModel>          Pregnancy                   { get; set; }
        public List<ExtractPrescriptionModel>       Prescription                { get; set; }
        public List<ExtractVisitReasonModel>        VisitReasons                { get; set; }
        public List<ExtractPapSmearModel>           PapSmears                   { get; set; }
        public List<ExtractBirthModel>              Births                      { get; set; }
        /// <summary>
        /// Optional: when null, no starting record counts are stored.
        /// </summary>
        public ExtractInitialRecordCountModel       InitialRecordCounts         { get; set; }
        public List<string>                         Errors                      { get; set; }
        public int                                  ExtractPollingPeriod        { get; set; }
        public int                                  ExtractRecordCount          { get; set; }
        /// <summary>
        /// This int is set separately from the lists, and nothing here ties it to their combined
        /// counts, so it need not equal their sum.
        /// </summary>
        public int                                  NumberOfRecords             { get; set; }
        /// <summary>
        /// Both TimeSpan values default to TimeSpan.Zero when unset, so a zero duration may mean
        /// the timing was never filled in.
        /// </summary>
        public TimeSpan                             LocalDatabaseProcessingTime { get; set; }
        public TimeSpan                             ExtractProcessingTime       { get; set; }
    }
}
