namespace LanraTec.Data.MedicalDirector
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanraTec.Data.Api.Entities;
    using LanraTec.Data.MedicalDirector.Entities;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models;
    using LanraTec.Models.Data;
    using LanraTec.Models.Enumerations;
    using LanraTec.Models.Reference;
    using global::AutoMapper;
    using ExtractedRowDetail = LanraTec.Data.Api.Entities.ExtractedRowDetail;

    /// <summary>
    /// The Medical Director Context class.
    /// </summary>
    public class MedicalDirectorContext : PracticeSoftwareContext, IPracticeSoftwareContext
    {
        /// <summary>
        /// The data filter.
        /// </summary>
        private readonly DateTime _dateFilter;

        /// <summary>
        /// Initialises a new instance of the <see cref="MedicalDirectorContext"/> class.
        /// </summary>
        /// <param name="nameOrConnectionString">The name or connection string.</param>
        public MedicalDirectorContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // A null initializer stops Entity Framework from creating, checking or migrating the
            // schema, so this context only ever reads an existing practice database.
            Database.SetInitializer<MedicalDirectorContext>(null);
            // The cut-off is fixed once, at construction, at five years before that moment. An
            // instance created at noon uses noon of the same day five years earlier for its whole
            // life, so a long-lived context keeps that boundary and does not slide it forward.
            this._dateFilter = DateTime.Now.AddYears(-5);
        }

        #region Entities

        /// <summary>
        /// Gets the Drugs.
        /// </summary>
        private DbQuery<Azdex> Drugs
        {
            // Every set below is read with AsNoTracking, so returned entities are not
            // change-tracked and nothing loaded here can be saved back through this context.
            get { return base.Set<Azdex>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Patients.
        /// </summary>
        private DbQuery<Patient> Patients
        {
            get { return base.Set<Patient>().AsNoTracking(); }
        }
        
        /// <summary>
        /// Gets the VisitReasons.
        /// </summary>
        private DbQuery<VisitReason> VisitReasons
        {
            get { return base.Set<VisitReason>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Medications.
        /// </summary>
        private DbQuery<Medication> Medications
        {
            get { return base.Set<Medication>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Documents.
        /// </summary>
        private DbQuery<Document> Documents
        {
            get { return base.Set<Document>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Histories.
        /// </summary>
        private DbQuery<ClinicalHistory> Histories
        {
            get { return base.Set<ClinicalHistory>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Immunisations.
        /// </summary>
        private DbQuery<Immunisation> Immunisations
        {
            get { return base.Set<Immunisation>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Observations.
        /// </summary>
        private DbQuery<Observation> Observations
        {
            get { return base.Set<Observation>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Consultations.
        /// </summary>
        private DbQuery<Consultation> Consultations
        {
            get { return base.Set<Consultation>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the PathologyRequests.
        /// </summary>
        private DbQuery<PathologyRequest> PathologyRequests
        {
            get { return base.Set<PathologyRequest>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the PathologyResults.
        /// </summary>
        private DbQuery<PathologyResult> PathologyResults
        {
            get { return base.Set<PathologyResult>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Prescriptions.
        /// </summary>
        private DbQuery<Prescription> Prescriptions
        {
            get { return base.Set<Prescription>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Pregnancies.
        /// </summary>
        private DbQuery<Pregnancy> Pregnancies
        {
            get { return base.Set<Pregnancy>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the PractitionerDetails.
        /// </summary>
        private DbQuery<PractitionerDetails> Practitioners
        {
            get { return base.Set<PractitionerDetails>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the SmokingAlcoholRecords.
        /// </summary>
        private DbQuery<SmokingAlcoholRecord> SmokingAlcoholRecords
        {
            get { return base.Set<SmokingAlcoholRecord>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the AllergicReactionRecords.
        /// </summary>
        private DbQuery<AllergicReactionRecord> AllergicReactionRecords
        {
            get { return base.Set<AllergicReactionRecord>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the AppointmentDates.
        /// </summary>
        private DbQuery<AppointmentDate> AppointmentDates
        {
            get { return base.Set<AppointmentDate>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the MBSBillings.
        /// </summary>
        private DbQuery<MBSBilled> MBSBillingRecords
        {
            get { return base.Set<MBSBilled>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the PatientVisits.
        /// </summary>
        private DbQuery<PatientVisit> PatientVisits
        {
            get { return base.Set<PatientVisit>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Staff.
        /// </summary>
        private DbQuery<Staff> Resources
        {
            get { return base.Set<Staff>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the PapSmears.
        /// </summary>
        private DbQuery<PapSmear> PapSmears
        {
            get { return base.Set<PapSmear>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Births.
        /// </summary>
        private DbQuery<Birth> Births
        {
            get { return base.Set<Birth>().AsNoTracking(); }
        }

        /// <summary>
        /// Gets the Options.
        /// </summary>
        private DbQuery<CM_OPTION> Options
        {
            get { return base.Set<CM_OPTION>().AsNoTracking(); }
        }

        #endregion

        #region Implementation of IPracticeSoftwareContext

        /// <summary>
        /// Retrieves the a series of Consultations.
        /// </summary>
        /// <param name="lastConsultationId">
        /// The last progress id.
        /// </param>
        /// <param name="practionerId">
        /// The practioner id.
        /// </param>
        /// <param name="count">
        /// The record limit set to 5 by default.
        /// </param>
        /// <returns>
        /// Consultations received.
        /// </returns>
        public List<ConsultationModel> GetConsultations(int lastConsultationId, int practionerId, int count = 5)
        {
            ValidateParameter(lastConsultationId, "lastConsultationId", "last consultation");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // Less than ten minutes old
            var result = DateTime.Now.AddMinutes(-10);

            // This is keyset paging. Only PROGRESS_ID values above the caller's last id are
            // returned, in ascending order, capped at count, so the caller passes the highest id
            // it received to get the next page. Rows also have to be stamped within the last ten
            // minutes of local time, so an unseen row older than that is never returned here. The
            // Includes load patient, emails and staff up front so the mapper does not need them
            // later.
            return Mapper.Map<List<ConsultationModel>>(
                this.Consultations
                    .Include(consultation => consultation.Patient)
                    .Include(consultation => consultation.Patient.Emails)
                    .Include(consultation => consultation.Staff)
                    .Where(
                        consultation =>
                        consultation.RESOURCE_ID == practionerId
                        && consultation.Staff.RESOURCE_TYPE == "DOCTOR"
                        && consultation.PROGRESS_ID > lastConsultationId 
                        && consultation.STAMP_CREATED_DATETIME >= result)
                    .OrderBy(consultation => consultation.PROGRESS_ID)
                    .Take(count)
                    .ToList());
        }

        /// <summary>
        /// Retrieves a single drug by Id.
        /// </summary>
        /// <param name="id">
        /// The Id of the drug.
        /// </param>
        /// <returns>
        /// The <see cref="DrugModel"/>.
        /// </returns>
        public DrugModel GetDrug(int id)
        {
            // Validate the id.
            if (id < 1)
            {
                throw new ArgumentOutOfRangeException("id");
            }

            // The id has already been checked to be at least 1. A missing drug returns null rather
            // than throwing.
            Azdex record = this.Drugs.FirstOrDefault(entity => entity.DRUG_NO == id);

            if (record == null)
            {
                return null;
            }

            return Mapper.Map<DrugModel>(record);
        }

        /// <summary>
        /// Retrieves a list of drugs.
        /// </summary>
        /// <param name="ids">
        /// A list of identifiers.
        /// </param>
        /// <returns>
        /// A list of drugs.
        /// </returns>
        private List<DrugModel> GetDrugs(IEnumerable<int> ids)
        {
            // The ids are enumerated twice, once by Any and once inside the query, where Contains
            // becomes a SQL IN list.
            if (!ids.Any())
            {
                return new List<DrugModel>();
            }

            return Mapper.Map<List<DrugModel>>(
                this.Drugs.Where(entity => ids.Contains(entity.DRUG_NO)).OrderBy(entity => entity.DRUG_NO).ToList());
        }

        /// <summary>
        /// Sets the drugs on each medication from a list of medications.
        /// </summary>
        /// <param name="medications">
        /// The medications.
        /// </param>
        public void GetDrugs(List<MedicationModel> medications)
        {
            // A null or empty list returns without touching the database or the items.
            if (medications == null || !medications.Any())
            {
                return;
            }

            // Distinct keeps duplicate drug numbers out of the IN list.
            var drugNumbers =
                medications.Select(entity => entity.DrugNumber)
                    .Distinct()
                    .ToList();

            if (!drugNumbers.Any())
            {
                return;
            }

            var drugs = this.GetDrugs(drugNumbers);

            foreach (var medication in medications)
            {
                // A medication whose drug number has no matching drug ends up with a null Drug.
                // Each medication scans the whole drug list.
                medication.Drug = drugs.FirstOrDefault(drug => drug.Id == medication.DrugNumber);
            }
        }

        /// <summary>
        /// Retrieves the last Consultation.
        /// </summary>
        /// <param name="practionerId">
        /// The practionerId for which to retrieve the consultation for.
        /// </param>
        /// <returns>
        /// The last consult.
        /// </returns>
        public ConsultationModel GetLastConsultation(int practionerId)
        {
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // Less than ten minutes old
            var result = DateTime.Now.AddMinutes(-10);

            // Within the same ten-minute, doctor-only window, the descending order makes this the
            // highest PROGRESS_ID. It returns null rather than throwing when nothing matches.
            var entity =
                this.Consultations
                    .Include(consultation => consultation.Patient)
                    .Include(consultation => consultation.Patient.Emails)
                    .Include(consultation => consultation.Staff)
                    .Where(
                        consultation =>
                        consultation.RESOURCE_ID == practionerId
                        && consultation.Staff.RESOURCE_TYPE == "DOCTOR"
                        && consultation.STAMP_CREATED_DATETIME >= result)
                    .OrderByDescending(consultation => consultation.PROGRESS_ID)
                    .FirstOrDefault();

            return entity == null ? null : Mapper.Map<ConsultationModel>(entity);
        }

        /// <summary>
        /// Retrieves the last Prescription.
        /// </summary>
        /// <param name="practionerId">
        /// The id of the practioner for whom to receive the prescription.
        /// </param>
        /// <returns>
        /// The Prescription received.
        /// </returns>
        public MedicationModel GetLastPrescription(int practionerId)
        {
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // Prescriptions are tied to the practitioner through STAMP_USER_ID, and ceased ones
            // are skipped. The highest RX_ID wins, and there is no time window, unlike the
            // consultation lookup.
            var entity =
                this.Medications
                    .Include(prescription => prescription.Patient)
                    .Include(prescription => prescription.Patient.Emails)
                    .Where(x => x.STAMP_USER_ID == practionerId && !x.Ceased_Date.HasValue)
                    .OrderByDescending(prescription => prescription.RX_ID).FirstOrDefault();
            
            return entity == null ? null : Mapper.Map<MedicationModel>(entity);
        }

        /// <summary>
        /// Gets a patient.
        /// </summary>
        /// <param name="patientId">
        /// The patient id.
        /// </param>
        /// <returns>
        /// The patient.
        /// </returns>
        public PatientModel GetPatient(int patientId)
        {
            ValidateParameter(patientId, "patientId", "patient");

            Patient entity =
                this.Patients
                    .Include(patient => patient.Emails)
                    .FirstOrDefault(patient => patient.PATIENT_ID == patientId);

            if (entity != null)
            {
                return Mapper.Map<PatientModel>(entity);
            }

            return null;
        }

        /// <summary>
        /// Gets a list of patients based on a list of patient ids.
        /// </summary>
        /// <param name="patientIds">
        /// The patient ids.
        /// </param>
        /// <returns>
        /// The list of patients.
        /// </returns>
        public List<PatientModel> GetPatients(List<int> patientIds)
        {
            // Enumerable.Any throws ArgumentNullException on a null list. An empty list returns an
            // empty result without a query.
            if (!patientIds.Any())
            {
                return new List<PatientModel>();
            }

            return Mapper.Map<List<PatientModel>>(
                this.Patients.Include(patient => patient.Emails)
                .Where(patient => patient.PATIENT_ID > 0 && patientIds.Contains(patient.PATIENT_ID))
                .OrderBy(patient => patient.SURNAME)
                .ThenBy(patient => patient.FIRST_NAME)
                .ThenBy(patient => patient.MIDDLE_NAME)
                .ToList());
        }

        /// <summary>
        /// Gets a list of patients based on a search term.
        /// </summary>
        /// <param name="search">
        /// The search term.
        /// </param>
        /// <returns>
        /// The list of patients.
        /// </returns>
        public List<PatientModel> GetPatients(string search)
        {
            // An empty or null search returns nothing rather than every patient.
            if (string.IsNullOrEmpty(search))
            {
                return new List<PatientModel>();
            }

            return Mapper.Map<List<PatientModel>>(
                this.Patients.Include(patient => patient.Emails)
                .Where(
                    patient =>
                    patient.PATIENT_ID > 0 && (patient.STATUS_CODE == "A" || patient.STATUS_CODE == "V")
                    && (patient.FIRST_NAME.Contains(search) || patient.MIDDLE_NAME.Contains(search) || patient.SURNAME.Contains(search)))
                .OrderBy(patient => patient.SURNAME)
                .ThenBy(patient => patient.FIRST_NAME)
                .ThenBy(patient => patient.MIDDLE_NAME)
                .ToList());
        }

        /// <summary>
        /// Retrieves all the Practitioners.
        /// </summary>
        /// <returns>
        /// A list of all practitioners.
        /// </returns>
        public List<PractitionerModel> GetPractitioners()
        {
            // Only practitioners with status "A" are listed.
            return Mapper.Map<List<PractitionerModel>>(
                Practitioners
                    .Where(practitioner => practitioner.status == "A")
                    .OrderBy(practitioner => practitioner.NAME)
                .ToList());
        }

        /// <summary>
        /// Retrieves all the Practitioners for a list of identifiers.
        /// </summary>
        /// <param name="practitionerIds">
        /// The identifiers.
        /// </param>
        /// <returns>
        /// The list of practitioners.
        /// </returns>
        public List<PractitionerModel> GetPractitioners(List<int> practitionerIds)
        {
            // An empty list returns without a query. A null list throws from Any.
            if (!practitionerIds.Any())
            {
                return new List<PractitionerModel>();
            }

            return Mapper.Map<List<PractitionerModel>>(
                this.Practitioners
                    .Where(x => x.status == "A" && practitionerIds.Contains(x.RESOURCE_ID))
                    .OrderBy(x => x.NAME)
                    .ToList());
        }

        /// <summary>
        /// Retrieves a Practitioner.
        /// </summary>
        /// <param name="practitionerID">
        /// The practitioner ID.
        /// </param>
        /// <returns>
        /// The single Practitioner.
        /// </returns>
        public PractitionerModel GetPractitioner(int practitionerID)
        {
            // Inactive practitioners come back as null, the same as unknown ids.
            PractitionerDetails result =
                Practitioners
                    .FirstOrDefault(x => x.status == "A" && x.RESOURCE_ID == practitionerID);

            if (result != null)
            {
                return Mapper.Map<PractitionerModel>(result);
            }

            return null;
        }

        /// <summary>
        /// Retrieves a practitioner's ID.
        /// </summary>
        /// <param name="practitionerName">
        /// The practitioner Name.
        /// </param>
        /// <returns>
        /// The integer value of the practitioner's ID.
        /// </returns>
        public int GetPractitionerID(string practitionerName)
        {
            // The match runs from the stored NAME into the supplied name, so any active
            // practitioner whose whole NAME appears inside practitionerName matches. With no
            // ordering, which of several matches is returned is not fixed. 0 means no match.
            PractitionerDetails record =
                this.Practitioners.FirstOrDefault(x => x.status == "A" && practitionerName.Contains(x.NAME));

            return record != null ? record.RESOURCE_ID : 0;
        }

        /// <summary>
        /// Gets a list of Prescriptions.
        /// </summary>
        /// <param name="lastPrescriptionId">
        /// The last prescription id.
        /// </param>
        /// <param name="practionerId">
        /// The practioner's id.
        /// </param>
        /// <param name="count">
        /// The count of list items to return - by default set to 5.
        /// </param>
        /// <returns>
        /// The list of <see cref="MedicationModel"/> records.
        /// </returns>
        public List<MedicationModel> GetPrescriptions(int lastPrescriptionId, int practionerId, int count = 5)
        {
            // Validate parameters
            ValidateParameter(lastPrescriptionId, "lastPrescriptionId", "last prescription");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // This uses the same keyset paging as GetConsultations, keyed on RX_ID, with no time
            // window and ceased medications excluded.
            return Mapper.Map<List<MedicationModel>>(
                this.Medications
                    .Include(prescription => prescription.Patient)
                    .Include(prescription => prescription.Patient.Emails)
                    .Where(x => x.STAMP_USER_ID == practionerId && !x.Ceased_Date.HasValue)
                    .Where(x => x.RX_ID > lastPrescriptionId)
                    .OrderBy(x => x.RX_ID)
                    .Take(count)
                    .ToList());
        }

        /// <summary>
        /// Retrieves the a series of Repeat Prescriptions.
        /// </summary>
        /// <param name="lastPrescriptionId">
        /// The last progress id.
        /// </param>
        /// <param name="practionerId">
        /// The practioner id.
        /// </param>
        /// <param name="pollingPeriod">
        /// The polling period in milliseconds.
        /// </param>
        /// <param name="count">
        /// The record limit set to 5 by default.
        /// </param>
        /// <returns>
        /// Repeat Prescriptions received.
        /// </returns>
        public List<MedicationModel> GetRepeatPrescriptions(int lastPrescriptionId, int practionerId, int pollingPeriod, int count = 5)
        {
            // Validate parameters
            ValidateParameter(lastPrescriptionId, "lastPrescriptionId", "last prescription");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // The polling period arrives in milliseconds and is used whole. For example, 2500 ms
            // gives a window of 2.5 seconds.
            DateTime cutoffTime = DateTime.Now.AddMilliseconds(-pollingPeriod);

            // This is the opposite of GetPrescriptions. It looks at RX_ID values at or below the
            // last id already handed out, and picks those re-stamped within the polling window, so
            // rows that were already seen but changed recently come back here.
            return Mapper.Map<List<MedicationModel>>(
                this.Medications
                    .Include(prescription => prescription.Patient)
                    .Include(prescription => prescription.Patient.Emails)
                    .Where(x => x.STAMP_USER_ID == practionerId)
                    .Where(x => x.RX_ID <= lastPrescriptionId)
                    .Where(x => x.Stamp_DateTime > cutoffTime)
                    .Where(x => !x.Ceased_Date.HasValue)
                    .OrderBy(x => x.RX_ID)
                    .Take(count)
                    .ToList());
        }

        /// <summary>
        /// Retrieves the version of the Practice Software.
        /// </summary>
        /// <returns>
        /// The practice software version.
        /// </returns>
        public async Task<string> GetVersionAsync(CancellationToken cancellationToken)
        {
            // Only the row with a null RESOURCE_ID in section "PS" is read. A missing row or a
            // blank value both yield an empty string, never null.
            CM_OPTION optionData =
                await this.Options
                    .Where(option => option.RESOURCE_ID == null
                                     && option.SECTION_NAME == "PS"
                                     && option.OPTION_NAME == "MinCompatSuiteVersion")
                    .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

            return optionData != null && !string.IsNullOrEmpty(optionData.OPTION_VALUE)
                ? optionData.OPTION_VALUE
                : string.Empty;
        }

        #endregion

        #region Extraction

        #region MaxIDs

        /// <summary>
        /// Returns the maximum Patient ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum patient Id.
        /// </returns>
        public int GetMaximumPatientID()
        {
            // Max over a non-nullable int column throws InvalidOperationException when the table
            // is empty. Unlike the methods below, there is no Any guard and no date filter here.
            return this.Patients.Max(x => x.PATIENT_ID);
        }

        /// <summary>
        /// Returns the maximum Staff ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Staff Id.
        /// </returns>
        public int GetMaximumStaffID()
        {
            // The same empty-table behaviour as GetMaximumPatientID applies, and every staff row
            // is counted regardless of date.
            return this.Resources.Max(x => x.RESOURCE_ID);
        }

        /// <summary>
        /// Returns the maximum Visit Reason ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Visit Reason Id.
        /// </returns>
        public int GetMaximumVisitReasonID()
        {
            // Only rows created after the five-year cut-off count. The Any check turns "no rows"
            // into 0 instead of the exception Max would throw, at the cost of a second query.
            IQueryable<VisitReason> result = this.VisitReasons.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Diagnosis_ID);
        }


        /// <summary>
        /// Returns the maximum Clinical History ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Clinical History Id.
        /// </returns>
        public int GetMaximumClinicalHistoryID()
        {
            IQueryable<ClinicalHistory> result = this.Histories.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.History_ID);
        }

        /// <summary>
        /// Returns the maximum Immunisation ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Immunisation Id.
        /// </returns>
        public int GetMaximumImmunisationID()
        {
            IQueryable<Immunisation> result = this.Immunisations.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Immunisation_ID);
        }

        /// <summary>
        /// Returns the maximum Observation ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Observation Id.
        /// </returns>
        public int GetMaximumObservationID()
        {
            IQueryable<Observation> result = this.Observations.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Measure_ID);
        }

        /// <summary>
        /// Returns the maximum Consultation ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Consultation Id.
        /// </returns>
        public int GetMaximumConsultationID()
        {
            IQueryable<Consultation> result = this.Consultations.Where(x => x.STAMP_CREATED_DATETIME > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.PROGRESS_ID);
        }

        /// <summary>
        /// Returns the maximum PathologyRequest ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum PathologyRequest Id.
        /// </returns>
        public int GetMaximumPathologyRequestID()
        {
            IQueryable<PathologyRequest> result = this.PathologyRequests.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Pathology_ID);
        }

        /// <summary>
        /// Returns the maximum PathologyResult ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum PathologyResult Id.
        /// </returns>
        public int GetMaximumPathologyResultID()
        {
            // Results whose request has no patient are left out, so this maximum can be lower than
            // the highest result id in the table.
            IQueryable<PathologyResult> result =
                this.PathologyResults
                    .Where(x => x.PathologyRequest.Patient_ID.HasValue && x.Stamp_Created_DateTime > this._dateFilter)
                    .Select(x => x);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Pathology_Atom_ID);
        }

        /// <summary>
        /// Returns the maximum SmokingAlcoholRecord ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum SmokingAlcoholRecord Id.
        /// </returns>
        public int GetMaximumSmokingAlcoholRecordID()
        {
            IQueryable<SmokingAlcoholRecord> result = this.SmokingAlcoholRecords.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Patient_Clinical_ID);
        }

        /// <summary>
        /// Returns the maximum AllergicReactionRecord ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum AllergicReactionRecord Id.
        /// </returns>
        public int GetMaximumAllergicReactionRecordID()
        {
            IQueryable<AllergicReactionRecord> result = this.AllergicReactionRecords.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Reaction_ID);
        }

        /// <summary>
        /// Returns the maximum AppointmentDate ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum AppointmentDate Id.
        /// </returns>
        public int GetMaximumAppointmentDateID()
        {
            // Appointments are bounded by the current time rather than the five-year cut-off, so
            // only future appointments count.
            IQueryable<AppointmentDate> result = this.AppointmentDates.Where(x => x.When > DateTime.Now);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.APPTID);
        }

        /// <summary>
        /// Returns the maximum PatientVisit ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum PatientVisit Id.
        /// </returns>
        public int GetMaximumPatientVisitID()
        {
            // Visits are filtered on VisitDate, not on a creation stamp.
            IQueryable<PatientVisit> result = this.PatientVisits.Where(x => x.VisitDate > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.VisitRecordID);
        }

        /// <summary>
        /// Returns the maximum MBSBilledRecord ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum MBSBilledRecord Id.
        /// </returns>
        public int GetMaximumMBSBilledRecordID()
        {
            // Billing rows are filtered on DTS.
            IQueryable<MBSBilled> result = this.MBSBillingRecords.Where(x => x.DTS > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.ServRecID);
        }

        /// <summary>
        /// Returns the maximum Document ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Document Id.
        /// </returns>
        public int GetMaximumDocumentID()
        {
            // Documents use Stamp_Created_Date rather than the Stamp_Created_DateTime column the
            // other tables use.
            IQueryable<Document> result = this.Documents.Where(x => x.Stamp_Created_Date > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Document_ID);
        }

        /// <summary>
        /// Returns the maximum Medication ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Medication Id.
        /// </returns>
        public int GetMaximumMedicationID()
        {
            IQueryable<Medication> result = this.Medications.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.RX_ID);
        }

        /// <summary>
        /// Returns the maximum Medication ID in the Database for a specific practitioner ID.
        /// </summary>
        /// <param name="practitionerID">
        /// The practitioner ID on which to filter the Medications.
        /// </param>
        /// <returns>
        /// The maximum Medication Id for the specfied practitioner.
        /// </returns>
        public int GetMaximumMedicationIDForPractitionerID(int practitionerID)
        {
            // There is no date cut-off here, so this counts every medication the practitioner
            // stamped. It returns 0 when they have none.
            IQueryable<Medication> result = this.Medications.Where(x => x.STAMP_USER_ID == practitionerID);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.RX_ID);
        }

        /// <summary>
        /// Returns the maximum Pregnancy ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Pregnancy Id.
        /// </returns>
        public int GetMaximumPregnancyID()
        {
            IQueryable<Pregnancy> result = this.Pregnancies.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Pregnancy_ID);
        }

        /// <summary>
        /// Returns the maximum Prescription ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum Prescription Id.
        /// </returns>
        public int GetMaximumPrescriptionID()
        {
            IQueryable<Prescription> result = this.Prescriptions.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Prescription_ID);
        }

        /// <summary>
        /// Returns the maximum PapSmear ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum PapSmear Id.
        /// </returns>
        public int GetMaximumPapSmearID()
        {
            IQueryable<PapSmear> result = this.PapSmears.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Pap_Smear_ID);
        }

        /// <summary>
        /// Returns the maximum BirthRecord ID in the Database.
        /// </summary>
        /// <returns>
        /// The maximum BirthRecord Id.
        /// </returns>
        public int GetMaximumBirthID()
        {
            IQueryable<Birth> result = this.Births.Where(x => x.Stamp_Created_DateTime > this._dateFilter);

            if (!result.Any())
            {
                return 0;
            }

            return result.Max(x => x.Pregnancy_Outcome_ID);
        }
        #endregion

        /// <summary>
        /// This method is called when the model for a derived context has been initialized, but
        ///             before the model has been locked down and used to initialize the context.  The default
        ///             implementation of this method does nothing, but it can be overridden in a derived class
        ///             such that the model can be further configured before it is locked down.
        /// </summary>
        /// <param name="modelBuilder">The builder that defines the model for the context being created.</param>
        /// <exception cref="System.ArgumentNullException"> if <paramref name="modelBuilder"/> is null.</exception>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The null guard runs before the base call so a missing builder fails with this
            // parameter's name.
            if (ReferenceEquals(modelBuilder, null))
            {
                throw new ArgumentNullException("modelBuilder");
            }

            base.OnModelCreating(modelBuilder);

            // Each entity is registered explicitly so the model includes it even where no
            // navigation reaches it. UpdownConfig is registered here although this class exposes
            // no query over it.
            modelBuilder.Entity<PractitionerDetails>();
            modelBuilder.Entity<Patient>();
            modelBuilder.Entity<Staff>();
            modelBuilder.Entity<Medication>();
            modelBuilder.Entity<VisitReason>();
            modelBuilder.Entity<Document>();
            modelBuilder.Entity<ClinicalHistory>();
            modelBuilder.Entity<Immunisation>();
            modelBuilder.Entity<Observation>();
            modelBuilder.Entity<Consultation>();
            modelBuilder.Entity<PathologyRequest>();
            modelBuilder.Entity<PathologyResult>();
            modelBuilder.Entity<SmokingAlcoholRecord>();
            modelBuilder.Entity<Pregnancy>();
            modelBuilder.Entity<Prescription>();
            modelBuilder.Entity<AllergicReactionRecord>();
            modelBuilder.Entity<AppointmentDate>();
            modelBuilder.Entity<MBSBilled>();
            modelBuilder.Entity<PatientVisit>();
            modelBuilder.Entity<PapSmear>();
            modelBuilder.Entity<Birth>();
            modelBuilder.Entity<UpdownConfig>();
            modelBuilder.Entity<CM_OPTION>();
        }

        /// <summary>
        /// Returns the Patient IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Patient IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPatientIDs(int lastPatientID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            // Only ids at or below the last extracted id are considered, because higher ids are
            // new rows picked up through the maximum-id path. The stamp must be strictly later
            // than lastPollTime. The opted-out list becomes a SQL IN list and must not be null.
            return
                this.Patients
                    .Where(x => x.PATIENT_ID <= lastPatientID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.PATIENT_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.PATIENT_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Staff IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Staff IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedStaffIDs(int lastStaffID, DateTime lastPollTime)
        {
            return
                this.Resources
                    .Where(x => x.RESOURCE_ID <= lastStaffID && x.Stamp_DateTime > lastPollTime)
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.RESOURCE_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the PathologyRequest IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed PathologyRequest IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPathologyRequestIDs(int lastPathologyRequestID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            // Requests without a patient are skipped, because opt-out can only be checked against
            // a patient id.
            return
                this.PathologyRequests
                    .Where(x => x.Pathology_ID <= lastPathologyRequestID && x.Patient_ID.HasValue && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID.Value))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Pathology_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the PatientVisit IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed PatientVisit IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPatientVisitIDs(int lastPatientVisitID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return new List<Data.Api.Entities.ExtractedRowDetail>();
        }

        /// <summary>
        /// Returns the AllergicReaction IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed AllergicReaction IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedAllergicReactionIDs(int lastAllergicReactionID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.AllergicReactionRecords
                    .Where(x => x.Reaction_ID <= lastAllergicReactionID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Reaction_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the AppointmentDate IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed AppointmentDate IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedAppointmentDateIDs(int lastAppointmentDateID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return new List<Data.Api.Entities.ExtractedRowDetail>();
        }

        /// <summary>
        /// Returns the ClinicalHistory IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed ClinicalHistory IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedClinicalHistoryIDs(int lastClinicalHistoryID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Histories
                    .Where(x => x.History_ID <= lastClinicalHistoryID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.History_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Consultation IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Consultation IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedConsultationIDs(int lastConsultationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            // Consultations compare STAMP_DATETIME, the last-change stamp, not the creation stamp
            // used for the maximum id.
            return
                this.Consultations
                    .Where(x => x.PROGRESS_ID <= lastConsultationID && x.STAMP_DATETIME > lastPollTime && !optedOutPatients.Contains(x.PATIENT_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.PROGRESS_ID, Updated = x.STAMP_DATETIME })
                    .ToList();
        }

        /// <summary>
        /// Returns the document IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed document IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedDocumentIDs(int lastDocumentID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Documents
                    .Where(x => x.Document_ID <= lastDocumentID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Document_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the immunisation IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed immunisation IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedImmunisationIDs(int lastImmunisationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Immunisations
                    .Where(x => x.Immunisation_ID <= lastImmunisationID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Immunisation_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the MBSBilled IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed MBSBilled IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedMBSBilledRecordIDs(int lastMBSBilledRecordID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return new List<Data.Api.Entities.ExtractedRowDetail>();
        }

        /// <summary>
        /// Returns the Medication IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Medication IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedMedicationIDs(int lastMedicationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Medications
                    .Where(x => x.RX_ID <= lastMedicationID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.PATIENT_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.RX_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Observation IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Observation IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedObservationIDs(int lastObservationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Observations
                    .Where(x => x.Measure_ID <= lastObservationID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Measure_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the PathologyResult IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed PathologyResult IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPathologyResultIDs(int lastPathologyResultID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.PathologyResults
                    .Where(x => x.Pathology_Atom_ID <= lastPathologyResultID && x.PathologyRequest.Patient_ID.HasValue && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.PathologyRequest.Patient_ID.Value))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Pathology_Atom_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the SmokingAlcoholRecord IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed SmokingAlcoholRecord IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPatientLifestyleIDs(int lastPatientLifestyleID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.SmokingAlcoholRecords
                    .Where(x => x.Patient_Clinical_ID <= lastPatientLifestyleID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Patient_Clinical_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Pregnancy IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Pregnancy IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPregnancyIDs(int lastPregnancyID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Pregnancies
                    .Where(x => x.Pregnancy_ID <= lastPregnancyID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Pregnancy_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Prescription IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Prescription IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPrescriptionIDs(int lastPrescriptionID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Prescriptions
                    .Where(x => x.Prescription_ID <= lastPrescriptionID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Prescription_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the VisitReason IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed VisitReason IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedVisitReasonIDs(int lastVisitReasonID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.VisitReasons
                    .Where(x => x.Diagnosis_ID <= lastVisitReasonID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Diagnosis_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the PapSmear IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed PapSmear IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedPapSmearIDs(int lastPapSmearID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.PapSmears
                    .Where(x => x.Pap_Smear_ID <= lastPapSmearID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Patient_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Pap_Smear_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Returns the Birth IDs of any extracted rows that have been updated since the last poll time.
        /// </summary>
        /// <returns>
        /// The changed Birth IDs.
        /// </returns>
        public List<Data.Api.Entities.ExtractedRowDetail> GetChangedBirthIDs(int lastBirthID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return
                this.Births
                    .Where(x => x.Pregnancy_Outcome_ID <= lastBirthID && x.Stamp_DateTime > lastPollTime && !optedOutPatients.Contains(x.Child_ID))
                    .Select(x => new Data.Api.Entities.ExtractedRowDetail { ID = x.Pregnancy_Outcome_ID, Updated = x.Stamp_DateTime })
                    .ToList();
        }

        /// <summary>
        /// Gets the IDs of Inactive records.
        /// </summary>
        /// <param name="extractionTable">
        /// The extraction table.
        /// </param>
        /// <param name="lastID">
        /// The last ID for a particular extraction table.
        /// </param>
        /// <param name="optedOutPatients">
        /// A list of opted out patients.
        /// </param>
        /// <param name="inactivePatients">
        /// A list of inactive patients.
        /// </param>
        /// <returns>
        /// The list of IDs.
        /// </returns>
        public List<int> GetInactiveRecords(ExtractionTable extractionTable, int lastID, List<int> optedOutPatients, List<int> inactivePatients)
        {
            // An extraction table with no case below returns this empty list.
            List<int> ids = new List<int>();

            switch (extractionTable)
            {
                case ExtractionTable.PathologyRequests:   // Pathology Request
                    // Every case applies the same rule: ids at or below lastID, created after the
                    // five-year cut-off, belonging to an inactive patient who has not opted out.
                    // Both patient lists go into SQL IN clauses.
                    ids = this.PathologyRequests
                            .Where(x => x.Pathology_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && x.Patient_ID.HasValue && inactivePatients.Contains(x.Patient_ID.Value) && !optedOutPatients.Contains(x.Patient_ID.Value))
                            .Select(x => x.Pathology_ID).ToList();
                    break;

                case ExtractionTable.PatientVisits:  // Patient Visits
                    // Visits use VisitDate as their cut-off column and PatientNo as the patient.
                    ids =
                      this.PatientVisits
                          .Where(x => x.VisitRecordID <= lastID && x.VisitDate > this._dateFilter && inactivePatients.Contains(x.PatientNo) && !optedOutPatients.Contains(x.PatientNo))
                          .Select(x => x.VisitRecordID)
                          .ToList();
                    break;

                case ExtractionTable.Allergies:   // Allergic Reactions
                    ids = this.AllergicReactionRecords
                            .Where(x => x.Reaction_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Reaction_ID)
                            .ToList();
                    break;

                case ExtractionTable.Appointments:    // Appointment dates
                    ids = new List<int>();
                    break;

                case ExtractionTable.SocialHistory:    // Clinical Histories
                    ids = this.Histories
                            .Where(x => x.History_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.History_ID).ToList();
                    break;

                case ExtractionTable.Consultations:   // Consultations progress notes
                    ids = this.Consultations
                            .Where(x => x.PROGRESS_ID <= lastID && x.STAMP_CREATED_DATETIME > this._dateFilter && inactivePatients.Contains(x.PATIENT_ID) && !optedOutPatients.Contains(x.PATIENT_ID))
                            .Select(x => x.PROGRESS_ID)
                            .ToList();
                    break;

                case ExtractionTable.Documents: // Documents
                    ids = this.Documents
                            .Where(x => x.Document_ID <= lastID && x.Stamp_Created_Date > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Document_ID).ToList();
                    break;

                case ExtractionTable.Immunisations: // Immunisations
                    ids = this.Immunisations
                            .Where(x => x.Immunisation_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Immunisation_ID).ToList();
                    break;

                case ExtractionTable.MBSBilled: // MBS billed records
                    // Billing rows reach their patient through the linked PatientVisit, and are
                    // bounded by DTS.
                    ids = this.MBSBillingRecords
                            .Where(x => x.ServRecID <= lastID && x.DTS > this._dateFilter && inactivePatients.Contains(x.PatientVisit.PatientNo) && !optedOutPatients.Contains(x.PatientVisit.PatientNo))
                            .Select(x => x.ServRecID).ToList();
                    break;

                case ExtractionTable.Medications: // Medications
                    ids = this.Medications
                            .Where(x => x.RX_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.PATIENT_ID) && !optedOutPatients.Contains(x.PATIENT_ID))
                            .Select(x => x.RX_ID).ToList();
                    break;

                case ExtractionTable.Observations: // Observations
                    ids = this.Observations
                            .Where(x => x.Measure_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Measure_ID).ToList();
                    break;

                case ExtractionTable.PathologyResults: // Pathology Results
                    ids = this.PathologyResults
                            .Where(x => x.Pathology_Atom_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && x.Stamp_Created_DateTime > this._dateFilter && x.PathologyRequest.Patient_ID.HasValue && inactivePatients.Contains(x.PathologyRequest.Patient_ID.Value) && !optedOutPatients.Contains(x.PathologyRequest.Patient_ID.Value))
                            .Select(x => x.Pathology_Atom_ID).ToList();
                    break;

                case ExtractionTable.PatientLifestyles: // Patient lifestyles
                    ids = this.SmokingAlcoholRecords
                            .Where(x => x.Patient_Clinical_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Patient_Clinical_ID).ToList();
                    break;

                case ExtractionTable.Pregnancies: // Pregnancy
                    ids = this.Pregnancies
                            .Where(x => x.Pregnancy_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Pregnancy_ID)
                            .ToList();
                    break;

                case ExtractionTable.Prescriptions: // Prescriptions
                    ids = this.Prescriptions
                            .Where(x => x.Prescription_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Prescription_ID).ToList();
                    break;

                case ExtractionTable.VisitReasons: // Visit Reasons
                    ids = this.VisitReasons
                            .Where(x => x.Diagnosis_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Diagnosis_ID).ToList();
                    break;

                case ExtractionTable.PapSmears: // PapSmears
                    ids = this.PapSmears
                            .Where(x => x.Pap_Smear_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Patient_ID) && !optedOutPatients.Contains(x.Patient_ID))
                            .Select(x => x.Pap_Smear_ID).ToList();
                    break;

                case ExtractionTable.Births: // Births
                    // Births are matched to inactive and opted-out patients through Child_ID.
                    ids = this.Births
                            .Where(x => x.Pregnancy_Outcome_ID <= lastID && x.Stamp_Created_DateTime > this._dateFilter && inactivePatients.Contains(x.Child_ID) && !optedOutPatients.Contains(x.Child_ID))
                            .Select(x => x.Pregnancy_Outcome_ID).ToList();
                    break;
            }

            return ids;
        }

        #endregion
    }
}
