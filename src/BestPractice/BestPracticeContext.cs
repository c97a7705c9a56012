/*
 * Reads a clinical practice database through Entity Framework 6 and hands results back either as
 * model objects mapped with AutoMapper or as plain ID lists. Each queried entity is reached
 * through a private no-tracking property, and these types are registered in OnModelCreating.
 * Consultation and prescription polling methods page forward from a caller-supplied last ID. The
 * maximum-ID methods return the highest key per table. The changed-ID and inactive-record methods
 * return rows at or below a caller's last ID. The five-year window in _dateFilter is fixed when
 * the context is created and is shared by most maximum-ID queries and by GetInactiveRecords.
 */
namespace LanraTec.Data.BestPractice
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using global::AutoMapper;

    using LanraTec.Data.Api.Entities;
    using LanraTec.Data.BestPractice.Entities;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models.Data;
    using LanraTec.Models.Enumerations;
    using LanraTec.Models.Reference;

    /// <summary>
    /// Derives from PracticeSoftwareContext and implements IPracticeSoftwareContext. Entity queries
    /// stay private and are reached only through the public methods, while the interface's Database
    /// is supplied by the explicit member below.
    /// </summary>
    public class BestPracticeContext : PracticeSoftwareContext, IPracticeSoftwareContext
    {
        #region Constructors and Destructors

        /// <summary>
        /// The argument is a connection-string name or a full connection string, as DbContext
        /// accepts. Passing null to SetInitializer turns off database initialization for this
        /// context type, so Entity Framework does not try to create the database or check it
        /// against the model.
        /// </summary>
        public BestPracticeContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            System.Data.Entity.Database.SetInitializer<BestPracticeContext>(null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every entity is read through a private property like this one. AsNoTracking keeps
        /// returned entities out of the change tracker, so edits made to them are never saved by
        /// this context. Because these are not public DbSet properties, the types must be
        /// registered in OnModelCreating for Set&lt;T&gt;() to work.
        /// </summary>
        private DbQuery<Patient> Patients
        {
            get
            {
                return this.Set<Patient>().AsNoTracking();
            }
        }
        
        private DbQuery<VisitReason> VisitReasons
        {
            get { return this.Set<VisitReason>().AsNoTracking(); }
        }

        private DbQuery<Medication> Medications
        {
            get { return this.Set<Medication>().AsNoTracking(); }
        }

        private DbQuery<Document> Documents
        {
            get { return this.Set<Document>().AsNoTracking(); }
        }

        private DbQuery<ClinicalHistory> Histories
        {
            get { return this.Set<ClinicalHistory>().AsNoTracking(); }
        }
        private DbQuery<Immunisation> Immunisations
        {
            get { return this.Set<Immunisation>().AsNoTracking(); }
        }

        private DbQuery<Observation> Observations
        {
            get { return this.Set<Observation>().AsNoTracking(); }
        }

        private DbQuery<Consultation> Consultations
        {
            get { return this.Set<Consultation>().AsNoTracking(); }
        }

        private DbQuery<PathologyRequest> PathologyRequests
        {
            get { return this.Set<PathologyRequest>().AsNoTracking(); }
        }

        private DbQuery<PathologyResult> PathologyResults
        {
            get { return this.Set<PathologyResult>().AsNoTracking(); }
        }

        private DbQuery<Prescription> Prescriptions
        {
            get { return this.Set<Prescription>().AsNoTracking(); }
        }
        
        private DbQuery<Pregnancy> Pregnancies
        {
            get { return this.Set<Pregnancy>().AsNoTracking(); }
        }

        private DbQuery<PractitionerDetails> Practitioners
        {
            get { return this.Set<PractitionerDetails>().AsNoTracking(); }
        }

        private DbQuery<SmokingAlcoholRecord> SmokingAlcoholRecords
        {
            get { return this.Set<SmokingAlcoholRecord>().AsNoTracking(); }
        }
        private DbQuery<AllergicReactionRecord> AllergicReactionRecords
        {
            get { return this.Set<AllergicReactionRecord>().AsNoTracking(); }
        }

        private DbQuery<AppointmentDateRecord> AppointmentDates
        {
            get { return this.Set<AppointmentDateRecord>().AsNoTracking(); }
        }

        private DbQuery<MBSBilled> MBSBilledRecords
        {
            get { return this.Set<MBSBilled>().AsNoTracking(); }
        }

        private DbQuery<PatientVisit> PatientVisits
        {
            get { return this.Set<PatientVisit>().AsNoTracking(); }
        }

        private DbQuery<PapSmear> PapSmears
        {
            get { return this.Set<PapSmear>().AsNoTracking(); }
        }

        private DbQuery<Birth> Births
        {
            get { return this.Set<Birth>().AsNoTracking(); }
        }
        /// <summary>
        /// Read only by GetVersionAsync, which takes whatever row the database returns first.
        /// </summary>
        private DbQuery<BPS_DBVersion> Versions
        {
            get { return this.Set<BPS_DBVersion>().AsNoTracking(); }
        }

        /// <summary>
        /// Explicit implementation: it returns the inherited DbContext.Database and is visible only
        /// when the context is used through IPracticeSoftwareContext.
        /// </summary>
        System.Data.Entity.Database IPracticeSoftwareContext.Database
        {
            get { return base.Database; }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Polls for new consultations of one practitioner. A row must belong to that practitioner,
        /// whose USER has GROUPCODE 3 or 4, have a VisitID above lastConsultationId and be created
        /// within the last ten minutes. Results are in ascending VisitID and capped at count, so
        /// passing the largest returned VisitID next time moves forward. For example, with
        /// lastConsultationId 100 and count 5, recent rows 101, 104 and 107 come back in that
        /// order. Patient, its emails and USER are loaded eagerly for the mapping.
        /// </summary>
        public List<ConsultationModel> GetConsultations(int lastConsultationId, int practionerId, int count = 5)
        {
            // Both IDs go through ValidateParameter before any query is built.
            ValidateParameter(lastConsultationId, "lastConsultationId", "last consultation");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // Computed once in local process time and sent as a parameter. A consultation created
            // eleven minutes ago is left out even if its VisitID is new.
            DateTime cutoffTime = DateTime.Now.AddMinutes(-10);

            return
                Mapper.Map<List<ConsultationModel>>(
                    Consultations
                        .Include(consultation => consultation.Patient)
                        .Include(consultation => consultation.Patient.Emails)
                        .Include(consultation => consultation.USER)
                        .Where(
                            consultation =>
                            consultation.USERID == practionerId
                            && (consultation.USER.GROUPCODE == 3 || consultation.USER.GROUPCODE == 4)
                            && consultation.VisitID > lastConsultationId
                            && consultation.Created >= cutoffTime)
                        .OrderBy(consultation => consultation.VisitID)
                        .Take(count)
                        .ToList());
        }

        /// <summary>
        /// Looks up one drug by ProductID. IDs below 1 are rejected with
        /// ArgumentOutOfRangeException, and an ID with no matching row returns null rather than
        /// throwing.
        /// </summary>
        public DrugModel GetDrug(int id)
        {
            if (id < 1)
            {
                throw new ArgumentOutOfRangeException("id");
            }

            Medication medication = Medications.Where(entity => entity.ProductID == id).FirstOrDefault();

            if (medication == null)
            {
                return null;
            }

            return Mapper.Map<DrugModel>(medication);
        }

        /// <summary>
        /// Batch lookup behind the public GetDrugs overload. An empty input returns a new list
        /// without touching the database. Otherwise Contains over ids becomes a single IN query,
        /// with results sorted by ProductID. IDs with no row are simply absent from the result.
        /// </summary>
        private List<DrugModel> GetDrugs(IEnumerable<int> ids)
        {
            if (!ids.Any())
            {
                return new List<DrugModel>();
            }

            return Mapper.Map<List<DrugModel>>(Medications.Where(entity => ids.Contains(entity.ProductID)).OrderBy(entity => entity.ProductID).ToList());
        }

        /// <summary>
        /// Fills the Drug property of each given medication in place and returns nothing. A null or
        /// empty list is left untouched.
        /// </summary>
        public void GetDrugs(List<MedicationModel> medications)
        {
            if (medications == null || !medications.Any())
            {
                return;
            }

            // Duplicates are removed before querying. For example, drug numbers 12, 12 and 30 ask
            // the database for 12 and 30 once each.
            List<int> drugNumber = medications.Select(entity => entity.DrugNumber).Distinct().ToList();

            if (!drugNumber.Any())
            {
                return;
            }

            List<DrugModel> drugs = this.GetDrugs(drugNumber);

            foreach (MedicationModel medication in medications)
            {
                // Matching is done in memory by Id. Medications sharing a DrugNumber receive the
                // same DrugModel instance, and one with no match gets null.
                medication.Drug = drugs.FirstOrDefault(drug => drug.Id == medication.DrugNumber);
            }
        }

        /// <summary>
        /// Same filters as GetConsultations without the lower ID bound. It returns the single
        /// newest consultation (highest VisitID) created in the last ten minutes, or null when
        /// there is none.
        /// </summary>
        public ConsultationModel GetLastConsultation(int practionerId)
        {
            ValidateParameter(practionerId, "practionerId", "practitioner");

            DateTime cutoffTime = DateTime.Now.AddMinutes(-10);

            Consultation consultation =
                Consultations
                        .Include(consult => consult.Patient)
                        .Include(consult => consult.Patient.Emails)
                        .Include(consult => consult.USER)
                        .Where(
                            consult =>
                            consult.USERID == practionerId
                            && (consult.USER.GROUPCODE == 3 || consult.USER.GROUPCODE == 4)
                            && consult.Created >= cutoffTime)
                        .OrderByDescending(consult => consult.VisitID)
                        .FirstOrDefault();

            if (consultation != null)
            {
                return Mapper.Map<ConsultationModel>(consultation);
            }

            return null;
        }

        /// <summary>
        /// Returns the practitioner's newest medication by RecordID, skipping rows with a
        /// DELETIONDATE, with Patient and emails loaded. There is no time cutoff here, so an old
        /// row can be returned.
        /// </summary>
        public MedicationModel GetLastPrescription(int practionerId)
        {
            ValidateParameter(practionerId, "practionerId", "practitioner");

            Medication medication = Medications
                                        .Include(prescription => prescription.Patient)
                                        .Include(prescription => prescription.Patient.Emails)
                                        .Where(x => x.CreatedBy == practionerId && !x.DELETIONDATE.HasValue)
                                        .OrderByDescending(prescription => prescription.RecordID)
                                        .FirstOrDefault();

            if (medication != null)
            {
                return Mapper.Map<MedicationModel>(medication);
            }

            return null;
        }

        /// <summary>
        /// Loads one patient with emails by InternalID, or returns null when no row matches.
        /// </summary>
        public PatientModel GetPatient(int patientId)
        {
            ValidateParameter(patientId, "patientId", "patient");

            Patient patient = Patients
                                .Include(consult => consult.Emails)
                                .Where(patient1 => patient1.InternalID == patientId)
                                .FirstOrDefault();

            if (patient != null)
            {
                return Mapper.Map<PatientModel>(patient);
            }

            return null;
        }

        /// <summary>
        /// Batch patient lookup. patientIds must not be null, since Any is called on it directly,
        /// and an empty list returns an empty result without a query. InternalID &gt; 0 drops zero
        /// and negative IDs even if requested. Results are ordered by surname then first name, not
        /// by the order of patientIds.
        /// </summary>
        public List<PatientModel> GetPatients(List<int> patientIds)
        {
            if (!patientIds.Any())
            {
                return new List<PatientModel>();
            }

            return
                Mapper.Map<List<PatientModel>>(
                    Patients
                        .Include(consult => consult.Emails)
                        .Where(patient => patient.InternalID > 0 && patientIds.Contains(patient.InternalID))
                        .OrderBy(patient => patient.Surname)
                        .ThenBy(patient => patient.FirstName)
                        .ToList());
        }

        /// <summary>
        /// Name search: a null or empty search returns nothing rather than every patient. Contains
        /// becomes a LIKE match anywhere in FirstName or Surname, so 'ann' matches Joanne as well
        /// as Hannan. Only patients with PatientStatus 1 and a positive InternalID are returned.
        /// </summary>
        public List<PatientModel> GetPatients(string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return new List<PatientModel>();
            }

            return
                Mapper.Map<List<PatientModel>>(
                    Patients
                        .Include(consult => consult.Emails)
                        .Where(
                            patient =>
                            patient.InternalID > 0 && patient.PatientStatus == 1
                            && (patient.FirstName.Contains(search) || patient.Surname.Contains(search)))
                        .OrderBy(patient => patient.Surname)
                        .ThenBy(patient => patient.FirstName)
                        .ToList());
        }

        /// <summary>
        /// Returns practitioners whose RecordStatus is 1, 3 or 5, ordered by surname then first
        /// name. The next three methods repeat the same three statuses, so changing the accepted
        /// set means changing each of them.
        /// </summary>
        public List<PractitionerModel> GetPractitioners()
        {
            return
                Mapper.Map<List<PractitionerModel>>(
                    Practitioners.Where(
                        practitionerDetail =>
                        practitionerDetail.RecordStatus == 1 || practitionerDetail.RecordStatus == 3 || practitionerDetail.RecordStatus == 5)
                        .OrderBy(practitionerDetail => practitionerDetail.Surname)
                        .ThenBy(practitionerDetail => practitionerDetail.FirstName)
                        .ToList());
        }

        /// <summary>
        /// Like GetPractitioners() but limited to the given USERIDs. The list must not be null, and
        /// an empty list returns empty without a query.
        /// </summary>
        public List<PractitionerModel> GetPractitioners(List<int> practitionerIds)
        {
            if (!practitionerIds.Any())
            {
                return new List<PractitionerModel>();
            }

            return
                Mapper.Map<List<PractitionerModel>>(
                    Practitioners.Where(
                        practitionerDetail =>
                       (practitionerDetail.RecordStatus == 1 || practitionerDetail.RecordStatus == 3 || practitionerDetail.RecordStatus == 5) &&  practitionerIds.Contains(practitionerDetail.USERID))
                        .OrderBy(practitionerDetail => practitionerDetail.Surname)
                        .ThenBy(practitionerDetail => practitionerDetail.FirstName)
                        .ToList());
        }

        /// <summary>
        /// Single lookup by USERID under the same status filter. An unknown ID, or one whose status
        /// is outside 1, 3 and 5, gives null.
        /// </summary>
        public PractitionerModel GetPractitioner(int practitionerID)
        {
            PractitionerDetails entity = Practitioners.Where(x => (x.RecordStatus == 1 || x.RecordStatus == 3 || x.RecordStatus == 5) && x.USERID == practitionerID).FirstOrDefault();

            if (entity != null)
            {
                return Mapper.Map<PractitionerModel>(entity);
            }

            return null;
        }

        /// <summary>
        /// Matches when the practitioner's surname appears inside practitionerName, the reverse of
        /// a usual search: 'Dr A Smith' matches surname Smith. With no ordering, the database
        /// decides which row comes first when several surnames match. Returns 0 when nothing
        /// matches.
        /// </summary>
        public int GetPractitionerID(string practitionerName)
        {
            PractitionerDetails entity = Practitioners.Where(x => (x.RecordStatus == 1 || x.RecordStatus == 3 || x.RecordStatus == 5) && practitionerName.Contains(x.Surname)).FirstOrDefault();

            if (entity != null)
            {
                return entity.USERID;
            }

            return 0;
        }

        /// <summary>
        /// Pages forward through the practitioner's non-deleted medications: RecordID above
        /// lastPrescriptionId, ascending, at most count. With no time window, a long gap between
        /// calls returns older unseen rows in batches of count.
        /// </summary>
        public List<MedicationModel> GetPrescriptions(int lastPrescriptionId, int practionerId, int count = 5)
        {
            ValidateParameter(lastPrescriptionId, "lastPrescriptionId", "last prescription");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            return
                Mapper.Map<List<MedicationModel>>(
                    Medications.Include(prescription => prescription.Patient)
                        .Include(prescription => prescription.Patient.Emails)
                        .Where(x => x.CreatedBy == practionerId && !x.DELETIONDATE.HasValue)
                        .Where(prescription => prescription.RecordID > lastPrescriptionId)
                        .OrderBy(prescription => prescription.RecordID)
                        .Take(count)
                        .ToList());
        }

        /// <summary>
        /// Finds already-seen medications that changed again: RecordID at or below
        /// lastPrescriptionId, Updated within the polling period, and not deleted. For example,
        /// with lastPrescriptionId 500 and pollingPeriod 60000, record 480 updated 30 seconds ago
        /// is returned and record 501 is not.
        /// </summary>
        public List<MedicationModel> GetRepeatPrescriptions(int lastPrescriptionId, int practionerId, int pollingPeriod, int count = 5)
        {
            ValidateParameter(lastPrescriptionId, "lastPrescriptionId", "last prescription");
            ValidateParameter(practionerId, "practionerId", "practitioner");

            // pollingPeriod is in milliseconds and is used whole. For example, 90500 gives a cutoff
            // 90.5 seconds before now.
            DateTime cutoffTime = DateTime.Now.AddMilliseconds(-pollingPeriod);

            return
                Mapper.Map<List<MedicationModel>>(
                    Medications.Include(prescription => prescription.Patient)
                        .Include(prescription => prescription.Patient.Emails)
                        .Where(x => x.CreatedBy == practionerId && x.RecordID <= lastPrescriptionId && x.Updated > cutoffTime && !x.DELETIONDATE.HasValue)
                        .OrderBy(prescription => prescription.RecordID)
                        .Take(count)
                        .ToList());
        }

        /// <summary>
        /// Returns SettingValue from the first version row with commas turned into dots, so '4,2,1'
        /// becomes '4.2.1'. No row or an empty value gives an empty string, never null.
        /// ConfigureAwait(false) lets the rest run without the caller's synchronization context.
        /// </summary>
        public async Task<string> GetVersionAsync(CancellationToken cancellationToken)
        {
            BPS_DBVersion dbVersion = await Versions.FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

            return dbVersion != null && !string.IsNullOrEmpty(dbVersion.SettingValue) ? dbVersion.SettingValue.Replace(',', '.') : string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs when Entity Framework builds the model for this context type. The base call goes
        /// first so this class adds to the inherited configuration. Each Entity&lt;T&gt; call puts
        /// a type into the model, which Set&lt;T&gt;() in the private query properties needs
        /// because no DbSet property exposes them. MessagingPath and ReportingPath are registered
        /// though this class has no query for them.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            if (modelBuilder == null)
            {
                throw new ArgumentNullException("modelBuilder");
            }

            base.OnModelCreating(modelBuilder);

            modelBuilder.Entity<PractitionerDetails>();
            modelBuilder.Entity<Patient>();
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
            modelBuilder.Entity<AppointmentDateRecord>();
            modelBuilder.Entity<MBSBilled>();
            modelBuilder.Entity<PatientVisit>();
            modelBuilder.Entity<PapSmear>();
            modelBuilder.Entity<Birth>();
            modelBuilder.Entity<MessagingPath>();
            modelBuilder.Entity<ReportingPath>();
            modelBuilder.Entity<BPS_DBVersion>();
        }
        #endregion

        /// <summary>
        /// Lower bound for most maximum-ID queries and for GetInactiveRecords: five years before
        /// this context was created, in local time. It is fixed per instance, so a long-lived
        /// context keeps the cutoff from its construction.
        /// </summary>
        DateTime _dateFilter = DateTime.Now.AddYears(-5);

        /// <summary>
        /// Highest patient InternalID over all patients, with no date window and no empty check.
        /// </summary>
        public int GetMaximumPatientID()
        {
            return Patients.Max(x => x.InternalID);
        }

        /// <summary>
        /// Highest USERID among practitioners with RecordStatus below 999, with no date window.
        /// </summary>
        public int GetMaximumStaffID()
        {
            return Practitioners.Where(x => x.RecordStatus < 999).Max(x => x.USERID);
        }

        /// <summary>
        /// The maximum-ID methods from here on follow one pattern: keep rows created after
        /// _dateFilter, return 0 when none remain, otherwise the largest key. The Any check is
        /// needed because Max over an empty set has no int to return, and it costs a second query.
        /// For example, if no visit reasons were created in the last five years the result is 0,
        /// even when older rows exist.
        /// </summary>
        public int GetMaximumVisitReasonID()
        {
            var visitReasons = VisitReasons.Where(x => x.Created > _dateFilter);

            if (!visitReasons.Any())
                return 0;

            return visitReasons
                .Max(x => x.RecordID);
        }

        public int GetMaximumClinicalHistoryID()
        {
            var clinicalHistories = Histories.Where(x => x.Created > _dateFilter);

            if (!clinicalHistories.Any())
                return 0;

            return clinicalHistories
                .Max(x => x.RecordID);
        }

        public int GetMaximumImmunisationID()
        {
            var immunisations = Immunisations.Where(x => x.Created > _dateFilter);

            if (!immunisations.Any())
                return 0;

            return immunisations
                .Max(x => x.RecordID);
        }

        public int GetMaximumObservationID()
        {
            var observations = Observations.Where(x => x.Created > _dateFilter);

            if (!observations.Any())
                return 0;

            return observations
                .Max(x => x.RecordID);
        }

        /// <summary>
        /// Only consultations whose patient has PatientStatus 1 count, which joins to the patient
        /// table. The maximum is taken over VisitID.
        /// </summary>
        public int GetMaximumConsultationID()
        {
            var consultations = Consultations.Where(x => x.Patient.PatientStatus == 1 && x.Created > _dateFilter);

            if (!consultations.Any())
                return 0;

            return consultations
                .Max(x => x.VisitID);
        }

        /// <summary>
        /// Pathology requests are keyed by ReportID, the same key the changed-ID and
        /// inactive-record queries use for this table.
        /// </summary>
        public int GetMaximumPathologyRequestID()
        {
            var pathologyRequests = PathologyRequests.Where(x => x.Created > _dateFilter);

            if (!pathologyRequests.Any())
                return 0;

            return pathologyRequests
                .Max(x => x.ReportID);
        }

        public int GetMaximumPathologyResultID()
        {
            var pathologyResults = PathologyResults.Where(x => x.Created > _dateFilter);

            if (!pathologyResults.Any())
                return 0;

            return pathologyResults
                .Max(x => x.RecordID);
         }

        #region GetMaximumIDs

        /// <summary>
        /// The maximum is taken over InternalID, the column other tables use for the patient
        /// reference. The extraction and inactive-record queries for this table also use it both as
        /// the record ID and as the patient checked against the lists.
        /// </summary>
        public int GetMaximumSmokingAlcoholRecordID()
        {
            var smokingAlcoholRecords = SmokingAlcoholRecords.Where(x => x.Created > _dateFilter);

            if (!smokingAlcoholRecords.Any())
                return 0;

            return smokingAlcoholRecords
                .Max(x => x.InternalID);
        }
        public int GetMaximumAllergicReactionRecordID()
        {
            var allergicReactionRecords = AllergicReactionRecords.Where(x => x.Created > _dateFilter);

            if (!allergicReactionRecords.Any())
                return 0;

            return allergicReactionRecords
                .Max(x => x.RecordID);
        }
        /// <summary>
        /// Unlike the others, only appointments dated after the current time at query execution
        /// count, and _dateFilter is not used. Past appointments never raise the maximum.
        /// </summary>
        public int GetMaximumAppointmentDateID()
        {
            var appointments = AppointmentDates.Where(x => x.AppointmentDate > DateTime.Now);

            if (!appointments.Any())
                return 0;

            return appointments
                .Max(x => x.RecordID);
        }
        /// <summary>
        /// Patient visits are keyed by InvoiceID.
        /// </summary>
        public int GetMaximumPatientVisitID()
        {
            var patientVisits = PatientVisits.Where(x => x.Created > _dateFilter);

            if (!patientVisits.Any())
                return 0;

            return patientVisits
                .Max(x => x.InvoiceID);
        }
        /// <summary>
        /// MBS billed rows are keyed by ServiceID.
        /// </summary>
        public int GetMaximumMBSBilledRecordID()
        {
            var mbsBilledRecords = MBSBilledRecords.Where(x => x.Created > _dateFilter);

            if (!mbsBilledRecords.Any())
                return 0;

            return mbsBilledRecords
                .Max(x => x.ServiceID);
        }
        public int GetMaximumDocumentID()
        {
            var documents = Documents.Where(x => x.Created > _dateFilter);

            if (!documents.Any())
                return 0;

            return documents
                .Max(x => x.DocumentID);
        }
        public int GetMaximumMedicationID()
        {
            var Medication = Medications.Where(x => x.Created > _dateFilter);

            if (!Medication.Any())
                return 0;

            return Medication
                .Max(x => x.RecordID);
        }
        /// <summary>
        /// Has no date window and no DELETIONDATE filter. It returns the highest RecordID the
        /// practitioner ever created, deleted rows included, or 0 when there are none.
        /// </summary>
        public int GetMaximumMedicationIDForPractitionerID(int practitionerID)
        {
            var Medication = Medications.Where(x => x.CreatedBy == practitionerID);

            if (!Medication.Any())
                return 0;

            return Medication.Max(x => x.RecordID);
        }
        /// <summary>
        /// Pregnancies are keyed by PregnancyID.
        /// </summary>
        public int GetMaximumPregnancyID()
        {
            var pregnancies = Pregnancies.Where(x => x.Created > _dateFilter);

            if (!pregnancies.Any())
                return 0;

            return pregnancies
                .Max(x => x.PregnancyID);
        }
        public int GetMaximumPrescriptionID()
        {
            var prescriptions = Prescriptions.Where(x => x.Created > _dateFilter);

            if (!prescriptions.Any())
                return 0;

            return prescriptions
                .Max(x => x.RecordID);
        }
        public int GetMaximumPapSmearID()
        {
            var smears = PapSmears.Where(x => x.Created > _dateFilter);

            if (!smears.Any())
                return 0;

            return smears
                .Max(x => x.RecordID);
        }
        public int GetMaximumBirthID()
        {
            var births = Births.Where(x => x.Created > _dateFilter);

            if (!births.Any())
                return 0;

            return births
                .Max(x => x.RecordID);
        }

        #endregion
    #region Non-Entity Queries
        #region Extraction methods
        /// <summary>
        /// The changed-ID methods share one shape. They return rows whose key is at or below the
        /// caller's last ID, whose Updated is after lastPollTime and whose patient is not opted
        /// out, projected to ID and Updated. Rows above the last ID are never returned here.
        /// Contains on optedOutPatients becomes NOT IN, so an empty list excludes nothing. For
        /// patients, Updated is nullable, and a patient with no update time is skipped.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedPatientIDs(int lastPatientID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Patients
                .Where(x => x.InternalID <= lastPatientID && (x.Updated.HasValue && x.Updated.Value > lastPollTime) && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.InternalID, Updated = x.Updated.Value })
            .ToList();
        }

        /// <summary>
        /// Takes no opt-out list and has no status filter, so changed practitioners of any
        /// RecordStatus are returned.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedStaffIDs(int lastStaffID, DateTime lastPollTime)
        {
            return Practitioners
                .Where(x => x.USERID <= lastStaffID && (x.Updated.HasValue && x.Updated.Value > lastPollTime))
            .Select(x => new ExtractedRowDetail { ID = x.USERID, Updated = x.Updated.Value })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedPathologyRequestIDs(int lastPathologyRequestID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return PathologyRequests
                .Where(x => x.ReportID <= lastPathologyRequestID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.ReportID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedPatientVisitIDs(int lastPatientVisitID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return PatientVisits
                .Where(x => x.InvoiceID <= lastPatientVisitID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.InvoiceID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedAllergicReactionIDs(int lastAllergicReactionID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return AllergicReactionRecords
                .Where(x => x.RecordID <= lastAllergicReactionID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedAppointmentDateIDs(int lastAppointmentDateID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return AppointmentDates
                .Where(x => x.RecordID <= lastAppointmentDateID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedClinicalHistoryIDs(int lastClinicalHistoryID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Histories
                .Where(x => x.RecordID <= lastClinicalHistoryID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        /// <summary>
        /// Consultation.Updated is nullable, and the projection uses Created when it has no value.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedConsultationIDs(int lastConsultationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Consultations
                .Where(x => x.VisitID <= lastConsultationID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.VisitID, Updated = x.Updated ?? x.Created })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedDocumentIDs(int lastDocumentID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Documents
                .Where(x => x.DocumentID <= lastDocumentID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.DocumentID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedImmunisationIDs(int lastImmunisationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Immunisations
                .Where(x => x.RecordID <= lastImmunisationID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        /// <summary>
        /// Billed rows are tied to a patient through their PatientVisit, so the opt-out check joins
        /// to the visit.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedMBSBilledRecordIDs(int lastMBSBilledRecordID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return MBSBilledRecords
                .Where(x => x.ServiceID <= lastMBSBilledRecordID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.PatientVisit.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.ServiceID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedMedicationIDs(int lastMedicationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Medications
                .Where(x => x.RecordID <= lastMedicationID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedObservationIDs(int lastObservationID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Observations
                .Where(x => x.RecordID <= lastObservationID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        /// <summary>
        /// Results are tied to a patient through their PathologyRequest, so the opt-out check joins
        /// to the request.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedPathologyResultIDs(int lastPathologyResultID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return PathologyResults
                .Where(x => x.RecordID <= lastPathologyResultID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.PathologyRequest.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        /// <summary>
        /// Keyed and filtered on InternalID, so the returned ID is the same value checked against
        /// optedOutPatients.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedPatientLifestyleIDs(int lastPatientLifestyleID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return SmokingAlcoholRecords
                .Where(x => x.InternalID <= lastPatientLifestyleID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.InternalID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedPregnancyIDs(int lastPregnancyID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Pregnancies
                .Where(x => x.PregnancyID <= lastPregnancyID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.PregnancyID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedPrescriptionIDs(int lastPrescriptionID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Prescriptions
                .Where(x => x.RecordID <= lastPrescriptionID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedVisitReasonIDs(int lastVisitReasonID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return VisitReasons
                .Where(x => x.RecordID <= lastVisitReasonID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }

        public List<ExtractedRowDetail> GetChangedPapSmearIDs(int lastPapSmearID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return PapSmears
                .Where(x => x.RecordID <= lastPapSmearID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.InternalID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }
        /// <summary>
        /// The opt-out list is matched against Child_ID.
        /// </summary>
        public List<ExtractedRowDetail> GetChangedBirthIDs(int lastBirthID, List<int> optedOutPatients, DateTime lastPollTime)
        {
            return Births
                .Where(x => x.RecordID <= lastBirthID && x.Updated > lastPollTime && !(optedOutPatients.Contains(x.Child_ID)))
            .Select(x => new ExtractedRowDetail { ID = x.RecordID, Updated = x.Updated })
            .ToList();
        }
        #endregion

        #region Soft-deletes
        /// <summary>
        /// Lists record IDs of one table with key at or below lastID and Created after _dateFilter,
        /// belonging to inactivePatients but not to optedOutPatients. A patient in both lists is
        /// left out. The enum picks the table: MedicalEpisode reads patient visits, Allergen
        /// clinical histories, Encounter consultations, VitalSign observations, BilledService MBS
        /// billed rows and Referral visit reasons.
        /// </summary>
        public List<int> GetInactiveRecords(ExtractionTable extractionTable, int lastID, List<int> optedOutPatients, List<int> inactivePatients)
        {
            // Starts as an empty list, so an enum value with no case returns empty rather than
            // null.
            List<int> Ret = new List<int>();

            switch (extractionTable)
            {
                // Pathology requests are keyed by ReportID.
                case ExtractionTable.PathologyRequest:
                    Ret = PathologyRequests
                        .Where(x => x.ReportID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                        .Select(x => x.ReportID)
                        .ToList();
                    break;
                case ExtractionTable.MedicalEpisode:
                    Ret = PatientVisits
                        .Where(x => x.InvoiceID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.InvoiceID)
                    .ToList();
                    break;
                case ExtractionTable.AllergyReaction:
                    Ret = AllergicReactionRecords
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                // AppointmentDate always yields an empty list, and no query is run.
                case ExtractionTable.AppointmentDate:
                    Ret = new List<int>();
                    break;
                case ExtractionTable.Allergen:
                    Ret = Histories
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                case ExtractionTable.Encounter:
                    Ret = Consultations
                        .Where(x => x.VisitID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.VisitID)
                    .ToList();
                    break;
                case ExtractionTable.Document:
                    Ret = Documents
                        .Where(x => x.DocumentID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.DocumentID)
                    .ToList();
                    break;
                case ExtractionTable.Immunisation:
                    Ret = Immunisations
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                // As in the changed-ID query, both patient lists are checked through
                // PatientVisit.InternalID.
                case ExtractionTable.BilledService:
                    Ret = MBSBilledRecords
                        .Where(x => x.ServiceID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.PatientVisit.InternalID) && !(optedOutPatients.Contains(x.PatientVisit.InternalID)))
                    .Select(x => x.ServiceID)
                    .ToList();
                    break;
                case ExtractionTable.Medication:
                    Ret = Medications
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                case ExtractionTable.VitalSign:
                    Ret = Observations
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                // Both patient lists are checked through the result's PathologyRequest.
                case ExtractionTable.PathologyResult:
                    Ret = PathologyResults
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.PathologyRequest.InternalID) && !(optedOutPatients.Contains(x.PathologyRequest.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                case ExtractionTable.PatientLifestyle:
                    Ret = SmokingAlcoholRecords
                        .Where(x => x.InternalID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.InternalID)
                    .ToList();
                    break;
                case ExtractionTable.Pregnancy:
                    Ret = Pregnancies
                        .Where(x => x.PregnancyID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.PregnancyID)
                    .ToList();
                    break;
                case ExtractionTable.Prescription:
                    Ret = Prescriptions
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                case ExtractionTable.Referral:
                    Ret = VisitReasons
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                case ExtractionTable.PapSmear:
                    Ret = PapSmears
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.InternalID) && !(optedOutPatients.Contains(x.InternalID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
                // Both patient lists are matched against Child_ID.
                case ExtractionTable.Birth:
                    Ret = Births
                        .Where(x => x.RecordID <= lastID && x.Created > _dateFilter && inactivePatients.Contains(x.Child_ID) && !(optedOutPatients.Contains(x.Child_ID)))
                    .Select(x => x.RecordID)
                    .ToList();
                    break;
            }

            return Ret;
        }

        #endregion
        #endregion
    }
}
