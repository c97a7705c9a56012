/*
 * Declares what an open practice database offers, in four groups. Lookups return the Models.Data
 * and Models.Reference types. A maximum-ID query per table returns an int. Changed-row queries per
 * table take a last ID, the opted-out patient IDs and a last poll time, and return
 * ExtractedRowDetail rows. Raw SQL execution returns CSV, models or a single integer. The using
 * alias binds ExtractedRowDetail to the LanraTec.Data.Api.Entities type without importing the rest
 * of that namespace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanraTec.Models.Data;
using LanraTec.Models.Enumerations;
using LanraTec.Models.Extraction;
using LanraTec.Models.Reference;
using ExtractedRowDetail = LanraTec.Data.Api.Entities.ExtractedRowDetail;

namespace LanraTec.Data.PracticeSoftware
{
    /// <summary>
    /// A practice software database opened by <see cref="PracticeSoftwareContext.Create"/>:
    /// point-of-care lookups, incremental extraction bookkeeping and extraction queries.
    /// Disposing it releases the underlying connection.
    /// </summary>
    public interface IPracticeSoftwareContext : IDisposable
    {
        /// <summary>
        /// Exposes Entity Framework 6's Database object, which gives callers raw SQL, connection
        /// and transaction access beside the typed members below.
        /// </summary>
        System.Data.Entity.Database Database { get; }

        #region Lookups

        /// <summary>
        /// count defaults to 5 when it is omitted; lastConsultationId and practionerId must always
        /// be passed.
        /// </summary>
        List<ConsultationModel> GetConsultations(int lastConsultationId, int practionerId, int count = 5);

        ConsultationModel GetLastConsultation(int practionerId);

        DrugModel GetDrug(int id);

        /// <summary>
        /// Returns void, so any output reaches the caller through the list passed in or the
        /// MedicationModel objects it holds.
        /// </summary>
        void GetDrugs(List<MedicationModel> medications);

        PatientModel GetPatient(int patientId);

        List<PatientModel> GetPatients(List<int> patientIds);

        /// <summary>
        /// Overloads GetPatients(List&lt;int&gt;). A bare null argument matches both overloads and
        /// fails to compile, so cast it to pick one.
        /// </summary>
        List<PatientModel> GetPatients(string search);

        PractitionerModel GetPractitioner(int practitionerID);

        int GetPractitionerID(string practitionerName);

        List<PractitionerModel> GetPractitioners();

        List<PractitionerModel> GetPractitioners(List<int> practitionerIds);

        List<MedicationModel> GetPrescriptions(int lastPrescriptionId, int practionerId, int count = 5);

        MedicationModel GetLastPrescription(int practionerId);

        /// <summary>
        /// Unlike GetPrescriptions, this method requires pollingPeriod; only count has a default
        /// (5).
        /// </summary>
        List<MedicationModel> GetRepeatPrescriptions(int lastPrescriptionId, int practionerId, int pollingPeriod, int count = 5);

        /// <summary>
        /// The only asynchronous member; the token lets a caller abandon the version query.
        /// </summary>
        Task<string> GetVersionAsync(CancellationToken cancellationToken);

        #endregion Lookups

        #region Maximum IDs

        int GetMaximumAllergicReactionRecordID();

        int GetMaximumAppointmentDateID();

        int GetMaximumBirthID();

        int GetMaximumClinicalHistoryID();

        int GetMaximumConsultationID();

        int GetMaximumDocumentID();

        int GetMaximumImmunisationID();

        int GetMaximumMBSBilledRecordID();

        int GetMaximumMedicationID();

        /// <summary>
        /// The only maximum-ID query narrowed by a parameter; every other one takes none.
        /// </summary>
        int GetMaximumMedicationIDForPractitionerID(int practitionerID);

        int GetMaximumObservationID();

        int GetMaximumPapSmearID();

        int GetMaximumPathologyRequestID();

        int GetMaximumPathologyResultID();

        int GetMaximumPatientID();

        int GetMaximumPatientVisitID();

        int GetMaximumPregnancyID();

        int GetMaximumPrescriptionID();

        int GetMaximumSmokingAlcoholRecordID();

        int GetMaximumStaffID();

        int GetMaximumVisitReasonID();

        #endregion Maximum IDs

        #region Changed IDs

        /// <summary>
        /// Each changed-IDs method takes a last ID for its table, the opted-out patient list and
        /// the last poll time. GetChangedStaffIDs is the only one without an opted-out list.
        /// </summary>
        List<ExtractedRowDetail> GetChangedAllergicReactionIDs(int lastAllergicReactionID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedAppointmentDateIDs(int lastAppointmentDateID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedBirthIDs(int lastBirthID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedClinicalHistoryIDs(int lastClinicalHistoryID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedConsultationIDs(int lastConsultationID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedDocumentIDs(int lastDocumentID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedImmunisationIDs(int lastImmunisationID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedMBSBilledRecordIDs(int lastMBSBilledRecordID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedMedicationIDs(int lastMedicationID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedObservationIDs(int lastObservationID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPapSmearIDs(int lastPapSmearID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPathologyRequestIDs(int lastPathologyRequestID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPathologyResultIDs(int lastPathologyResultID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPatientIDs(int lastPatientID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPatientLifestyleIDs(int lastPatientLifestyleID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPatientVisitIDs(int lastPatientVisitID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPregnancyIDs(int lastPregnancyID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedPrescriptionIDs(int lastPrescriptionID, List<int> optedOutPatients, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedStaffIDs(int lastStaffID, DateTime lastPollTime);

        List<ExtractedRowDetail> GetChangedVisitReasonIDs(int lastVisitReasonID, List<int> optedOutPatients, DateTime lastPollTime);

        /// <summary>
        /// One method serves every table, chosen by the ExtractionTable argument. It returns bare
        /// IDs rather than ExtractedRowDetail, and it takes inactive patients as well as opted-out
        /// ones.
        /// </summary>
        List<int> GetInactiveRecords(ExtractionTable extractionTable, int lastID, List<int> optedOutPatients, List<int> inactivePatients);

        #endregion Changed IDs

        #region Extraction queries (BaseDbContext)

        /// <summary>
        /// separator defaults to a tab and timeout to 30. The result is a MemoryStream, so the
        /// whole output is held in memory at once.
        /// </summary>
        MemoryStream ExecuteQueryToCsv(string sql, string separator = "\t", int timeout = 30);

        /// <summary>
        /// The elements are instances of classes derived from the abstract ExtractEntityBaseModel,
        /// so callers cast them to the concrete type they expect.
        /// </summary>
        List<ExtractEntityBaseModel> ExecuteQueryToModel(ExtractionTable extractionTable, string sql, int timeout = 30);

        /// <summary>
        /// _commandtimeout has no default, unlike the timeout of the two methods above, so every
        /// caller must pass it.
        /// </summary>
        int ExecuteScalarQuery(ExtractionTable extractionTable, string sql, int _commandtimeout);

        #endregion Extraction queries (BaseDbContext)
    }
}
