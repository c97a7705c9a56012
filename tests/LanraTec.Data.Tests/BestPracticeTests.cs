/*
 * Drives the practice software context returned by Open against a test practice database. Rows are
 * seeded with the helpers at the bottom and read back through IPracticeSoftwareContext. The Tables
 * array describes each record table once: how to insert a row from an id, patient, created and
 * updated time, which changed-ID call reads it, whether opt-out applies, and which maximum-ID call
 * counts it. The extraction bookkeeping tests loop over that array so every table meets the same
 * cases. Ids come from TestDb.Unique(), or from NextHighId where a row must sit above all others.
 * The last group runs raw SQL through the CSV, model and scalar extraction calls.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanraTec.Data.Api.Entities;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models.Api;
    using LanraTec.Models.Data;
    using LanraTec.Models.Enumerations;
    using Xunit;

    /// <summary>
    /// Jobs 2, 4 and 6 on Best Practice: point-of-care lookups, extraction bookkeeping and extraction SQL.
    /// </summary>
    public class BestPracticeTests
    {
        /// <summary>
        /// This is the shared shape of the changed-ID calls, so each table entry can hold its own
        /// call. The staff entry ignores the opt-out list.
        /// </summary>
        private delegate List<ExtractedRowDetail> ChangedIDs(IPracticeSoftwareContext bp, int lastID, List<int> optedOut, DateTime lastPollTime);

        /// <summary>A record table: how a row goes in (id, patient, created, updated) and the calls that read it.</summary>
        private sealed class RecordTable
        {
            /// <summary>
            /// These are the table and key column names, also used by NextHighId and as the label
            /// on failed assertions.
            /// </summary>
            public string Name, Key;
            /// <summary>
            /// This is the table that GetInactiveRecords is asked about.
            /// </summary>
            public ExtractionTable Extraction;
            /// <summary>
            /// Inserts one row from id, patient, created and updated, in that order.
            /// </summary>
            public Action<int, int, DateTime, DateTime> Add;
            public ChangedIDs Changed;
            /// <summary>
            /// This is false where the changed-ID call takes no opt-out list, so the opted-out row
            /// is still expected back.
            /// </summary>
            public bool OptOut = true;
            public Func<IPracticeSoftwareContext, int> Maximum;   // null where the maximum has filters of its own
        }

        /// <summary>
        /// Most entries come from Simple, which writes the key, a patient column, Created and
        /// Updated. Births uses Child_ID as its patient column and Clinical has none. CurrentRX and
        /// Visits fill extra required columns with zeros, and Visits has no plain maximum call. The
        /// two Through entries insert a parent invoice or investigation first. The last three
        /// entries write their own inserts, none of which sets Created, and none has a maximum
        /// call.
        /// </summary>
        private static readonly RecordTable[] Tables =
        {
            Simple("Reactions", "RecordID", ExtractionTable.AllergicReaction, (bp, l, o, t) => bp.GetChangedAllergicReactionIDs(l, o, t), bp => bp.GetMaximumAllergicReactionRecordID()),
            Simple("PastHistory", "RecordID", ExtractionTable.ClinicalHistory, (bp, l, o, t) => bp.GetChangedClinicalHistoryIDs(l, o, t), bp => bp.GetMaximumClinicalHistoryID()),
            Simple("CORRESPONDENCEIN", "DocumentID", ExtractionTable.Document, (bp, l, o, t) => bp.GetChangedDocumentIDs(l, o, t), bp => bp.GetMaximumDocumentID()),
            Simple("Immunisations", "RecordID", ExtractionTable.Immunisation, (bp, l, o, t) => bp.GetChangedImmunisationIDs(l, o, t), bp => bp.GetMaximumImmunisationID()),
            Simple("Observations", "RecordID", ExtractionTable.Observation, (bp, l, o, t) => bp.GetChangedObservationIDs(l, o, t), bp => bp.GetMaximumObservationID()),
            Simple("Investigations", "ReportID", ExtractionTable.PathologyRequest, (bp, l, o, t) => bp.GetChangedPathologyRequestIDs(l, o, t), bp => bp.GetMaximumPathologyRequestID()),
            Simple("Pregnancies", "PregnancyID", ExtractionTable.Pregnancy, (bp, l, o, t) => bp.GetChangedPregnancyIDs(l, o, t), bp => bp.GetMaximumPregnancyID()),
            Simple("ScriptItems", "RecordID", ExtractionTable.Prescription, (bp, l, o, t) => bp.GetChangedPrescriptionIDs(l, o, t), bp => bp.GetMaximumPrescriptionID()),
            Simple("VisitReason", "RecordID", ExtractionTable.VisitReason, (bp, l, o, t) => bp.GetChangedVisitReasonIDs(l, o, t), bp => bp.GetMaximumVisitReasonID()),
            Simple("PapSmears", "RecordID", ExtractionTable.PapSmear, (bp, l, o, t) => bp.GetChangedPapSmearIDs(l, o, t), bp => bp.GetMaximumPapSmearID()),
            Simple("Invoices", "InvoiceID", ExtractionTable.PatientVisit, (bp, l, o, t) => bp.GetChangedPatientVisitIDs(l, o, t), bp => bp.GetMaximumPatientVisitID()),
            Simple("Births", "RecordID", ExtractionTable.Birth, (bp, l, o, t) => bp.GetChangedBirthIDs(l, o, t), bp => bp.GetMaximumBirthID(), "Child_ID"),
            Simple("CurrentRX", "RecordID", ExtractionTable.Medication, (bp, l, o, t) => bp.GetChangedMedicationIDs(l, o, t), bp => bp.GetMaximumMedicationID(), more: "[ProductID], [CreatedBy], [Frequency], [Quantity]", values: "0, 0, 0, 0"),
            Simple("Clinical", "InternalID", ExtractionTable.PatientLifestyle, (bp, l, o, t) => bp.GetChangedPatientLifestyleIDs(l, o, t), bp => bp.GetMaximumSmokingAlcoholRecordID(), null),
            Through("Services", "ServiceID", "InvoiceID", "Invoices", ExtractionTable.MBSBilledRecord, (bp, l, o, t) => bp.GetChangedMBSBilledRecordIDs(l, o, t), bp => bp.GetMaximumMBSBilledRecordID()),
            Through("ReportValues", "RecordID", "ReportID", "Investigations", ExtractionTable.PathologyResult, (bp, l, o, t) => bp.GetChangedPathologyResultIDs(l, o, t), bp => bp.GetMaximumPathologyResultID()),
            Simple("Visits", "VisitID", ExtractionTable.Consultation, (bp, l, o, t) => bp.GetChangedConsultationIDs(l, o, t), null, more: "[USERID]", values: "0"),
            new RecordTable
            {
                Name = "Appointments", Key = "RecordID", Extraction = ExtractionTable.AppointmentDate, Changed = (bp, l, o, t) => bp.GetChangedAppointmentDateIDs(l, o, t),
                Add = Row("INSERT INTO [dbo].[Appointments] ([RecordID], [InternalID], [AppointmentDate], [Updated], [AppointmentTime]) VALUES (@p0, @p1, @p2, @p3, 0)"),
            },
            new RecordTable
            {
                Name = "Patients", Key = "InternalID", Extraction = ExtractionTable.Patient, Changed = (bp, l, o, t) => bp.GetChangedPatientIDs(l, o, t),
                Add = (id, patient, created, updated) => Run("INSERT INTO [dbo].[Patients] ([InternalID], [Updated], [PatientStatus], [SexCode]) VALUES (@p0, @p1, 1, 0)", id, updated),
            },
            new RecordTable
            {
                Name = "USERS", Key = "USERID", Extraction = ExtractionTable.Staff, Changed = (bp, l, o, t) => bp.GetChangedStaffIDs(l, t), OptOut = false,
                Add = (id, patient, created, updated) => Run("INSERT INTO [dbo].[USERS] ([USERID], [GROUPCODE], [RecordStatus], [Updated]) VALUES (@p0, 3, 1, @p1)", id, updated),
            },
        };

        public BestPracticeTests()
        {
            // The context maps rows to models, so the maps must exist before any test calls it.
            TestDb.RegisterMaps();
        }

        // ---- Job 2: point-of-care lookups ----

        [Fact]
        public async Task LookupsOfAConsultationAndItsPrescriptionComeFromThePracticesRows()
        {
            // Unique ids keep this test's rows apart from other tests sharing the database.
            int userId = TestDb.Unique(), patientId = TestDb.Unique(), visitId = TestDb.Unique(), rxId = TestDb.Unique(), productId = TestDb.Unique();
            string surname = "Lee" + userId;
            // The names are padded with spaces so the assertions can show that lookups trim them.
            NewUser(userId, " Ann ", surname + " ");
            NewPatient(patientId, " Joan ", " Citizen ", 1, 2);
            Run("INSERT INTO [dbo].[Email] ([RecordID], [Email], [InternalID], [Created]) VALUES (@p0, 'joan@example.org', @p1, @p2)", TestDb.Unique(), patientId, DateTime.Now);
            NewVisit(visitId, patientId, userId, DateTime.Now);
            NewMedication(rxId, userId, patientId, DateTime.Now, productId: productId);
            // A version row is added only when the table is empty, so reruns don't add a second
            // one. The comma-separated value is expected back with dots.
            Run("INSERT INTO [dbo].[BPS_DBVersion] ([SettingValue]) SELECT '6,1,0' WHERE NOT EXISTS (SELECT 1 FROM [dbo].[BPS_DBVersion])");

            using (var bp = Open())
            {
                PatientModel patient = bp.GetPatient(patientId);
                // First names and surnames are expected to come back trimmed.
                Assert.Equal("Joan Citizen", patient.FirstNames + " " + patient.Surnames);
                Assert.Equal("Male", patient.Gender);
                Assert.Equal("joan@example.org", patient.Email);
                Assert.Equal(new DateTime(1970, 5, 6), patient.DateOfBirth);

                ConsultationModel consultation = bp.GetLastConsultation(userId);
                Assert.Equal(visitId, consultation.Id);
                Assert.Equal(patientId, consultation.Patient.Id);
                // The practitioner name is the trimmed first name and surname joined by a space.
                Assert.Equal("Ann " + surname, consultation.Practitioner.Name);

                MedicationModel medication = bp.GetLastPrescription(userId);
                Assert.Equal(rxId, medication.Id);
                // The drug name comes from the prescription row, and GetDrug finds the same name
                // by product id.
                Assert.Equal("Amoxil 500mg", medication.Drug.Name);
                Assert.Equal("1 cap", medication.Dose);
                Assert.Equal("20", medication.Quantity);
                Assert.Equal("Amoxil 500mg", bp.GetDrug(productId).TradeName);
                Assert.Equal("6.1.0", await bp.GetVersionAsync(CancellationToken.None));
            }
        }

        [Fact]
        public void PatientSearchFindsActivePatientsByEitherNameAndEmptyInputsFindNone()
        {
            int byFirstName = TestDb.Unique(), bySurname = TestDb.Unique(), inactive = TestDb.Unique();
            // This token is unique to the test. It goes into one patient's surname and into the
            // first names of two others.
            string token = "Qz" + byFirstName;
            NewPatient(bySurname, "Bea", token + "x", 1, 1);
            NewPatient(byFirstName, token + "y", "Ash", 1, 1);
            // Status 2 keeps this patient out of the name search, although the id lookup below
            // still returns it.
            NewPatient(inactive, token + "z", "Ash", 2, 1);

            using (var bp = Open())
            {
                Assert.Equal(new[] { byFirstName, bySurname }, bp.GetPatients(token).Select(p => p.Id));
                // A lookup by id ignores patient status.
                Assert.Equal(new[] { inactive, bySurname }, bp.GetPatients(new List<int> { bySurname, inactive }).Select(p => p.Id));
                // Empty search text and an empty id list both give no patients.
                Assert.Empty(bp.GetPatients(string.Empty));
                Assert.Empty(bp.GetPatients(new List<int>()));
            }
        }

        [Fact]
        public void PractitionerLookupsAcceptOnlyRecordStatusesOneThreeAndFive()
        {
            // All three surnames share a prefix built from the first id, so they differ only in
            // the final a, b or c.
            int first = TestDb.Unique(), fifth = TestDb.Unique(), second = TestDb.Unique();
            NewUser(first, "Al", "Bp" + first + "a", recordStatus: 1);
            NewUser(fifth, "Di", "Bp" + first + "b", recordStatus: 5);
            NewUser(second, "Cy", "Bp" + first + "c", recordStatus: 2);

            using (var bp = Open())
            {
                // The user with record status 2 is left out, whether asked for by id or in the
                // full list.
                Assert.Equal(new[] { first, fifth }, bp.GetPractitioners(new List<int> { second, fifth, first }).Select(p => p.Id));
                // The full list is narrowed to this test's three users before comparing, because
                // other tests add users too.
                Assert.Equal(new[] { first, fifth }, bp.GetPractitioners().Select(p => p.Id).Where(id => id == first || id == fifth || id == second));
                Assert.Equal("Di Bp" + first + "b", bp.GetPractitioner(fifth).Name);
                Assert.Null(bp.GetPractitioner(second));
                // A name made of 'Dr ' and the surname finds the user. For the status-2 user the
                // same lookup gives 0.
                Assert.Equal(first, bp.GetPractitionerID("Dr Bp" + first + "a"));
                Assert.Equal(0, bp.GetPractitionerID("Dr Bp" + first + "c"));
                Assert.Empty(bp.GetPractitioners(new List<int>()));
            }
        }

        [Fact]
        public void ConsultationsAreThoseOfGroupThreeOrFourAfterTheCursorFromTheLastTenMinutes()
        {
            // The doctor is in group 4 and the clerk in group 1, so only the doctor's visits count
            // as consultations.
            int doctor = TestDb.Unique(), clerk = TestDb.Unique(), patient = TestDb.Unique();
            NewUser(doctor, "Al", "Doc", groupCode: 4);
            NewUser(clerk, "Bo", "Clerk", groupCode: 1);
            NewPatient(patient, "Joan", "Citizen", 1, 1);
            int cursor = TestDb.Unique(), old = TestDb.Unique(), next = TestDb.Unique(), later = TestDb.Unique();
            NewVisit(cursor, patient, doctor, DateTime.Now);
            // Eleven minutes ago falls outside the ten-minute window.
            NewVisit(old, patient, doctor, DateTime.Now.AddMinutes(-11));
            NewVisit(next, patient, doctor, DateTime.Now);
            NewVisit(later, patient, doctor, DateTime.Now);
            NewVisit(TestDb.Unique(), patient, clerk, DateTime.Now);

            using (var bp = Open())
            {
                // With a third argument of 1, only next comes back, although later also follows
                // the cursor.
                Assert.Equal(new[] { next }, bp.GetConsultations(cursor, doctor, 1).Select(c => c.Id));
                // The clerk's group keeps its visit out of both calls.
                Assert.Null(bp.GetLastConsultation(clerk));
                Assert.Empty(bp.GetConsultations(cursor, clerk));
            }
        }

        [Fact]
        public void PrescriptionsAreNewOnesAfterTheCursorOrRepeatsUpdatedWithinThePollingPeriodNeverDeletedOnes()
        {
            int doctor = TestDb.Unique(), patient = TestDb.Unique();
            NewPatient(patient, "Joan", "Citizen", 1, 1);
            // repeat serves as the cursor, stale was updated an hour ago, and deleted and
            // deletedLast carry a deletion date.
            int repeat = TestDb.Unique(), stale = TestDb.Unique(), deleted = TestDb.Unique(), fresh = TestDb.Unique(), deletedLast = TestDb.Unique();
            NewMedication(repeat, doctor, patient, DateTime.Now);
            NewMedication(stale, doctor, patient, DateTime.Now.AddHours(-1));
            NewMedication(deleted, doctor, patient, DateTime.Now, DateTime.Now);
            NewMedication(fresh, doctor, patient, DateTime.Now);
            NewMedication(deletedLast, doctor, patient, DateTime.Now, DateTime.Now);

            using (var bp = Open())
            {
                // After the cursor, prescriptions come back whatever their update time, but
                // deleted rows are dropped, which leaves stale and fresh.
                Assert.Equal(new[] { stale, fresh }, bp.GetPrescriptions(repeat, doctor).Select(m => m.Id));
                // With deleted as the cursor, only repeat qualifies: it sits below the cursor and
                // was updated just now, while stale's hour-old update is outside the period passed
                // here.
                Assert.Equal(new[] { repeat }, bp.GetRepeatPrescriptions(deleted, doctor, 60000).Select(m => m.Id));
                // The newest prescription that is not deleted is fresh, even though deletedLast is
                // newer.
                Assert.Equal(fresh, bp.GetLastPrescription(doctor).Id);
            }
        }

        [Fact]
        public void DrugsAreFilledInForKnownProductsOnlyAndAnEmptyListIsLeftAlone()
        {
            int productId = TestDb.Unique(), patient = TestDb.Unique();
            NewPatient(patient, "Joan", "Citizen", 1, 1);
            NewMedication(TestDb.Unique(), TestDb.Unique(), patient, DateTime.Now, productId: productId);
            var known = new MedicationModel { DrugNumber = productId };
            // Negating the product id gives an id that no prescription carries.
            var unknown = new MedicationModel { DrugNumber = -productId };

            using (var bp = Open())
            {
                // The list holds the same product id twice, alongside the unknown one.
                bp.GetDrugs(new List<MedicationModel> { known, unknown, new MedicationModel { DrugNumber = productId } });
                // An empty list is passed and is expected to change nothing.
                bp.GetDrugs(new List<MedicationModel>());

                Assert.Equal("Amoxil 500mg", known.Drug.Name);
                // An unknown product leaves Drug null rather than failing.
                Assert.Null(unknown.Drug);
                // GetDrug refuses product id 0 before any query runs.
                Assert.Throws<ArgumentOutOfRangeException>(() => bp.GetDrug(0));
            }
        }

        // ---- Job 4: extraction bookkeeping ----

        [Fact]
        public void BookkeepingFindsTheNewestChangedAndInactiveMedication()
        {
            // NextHighId puts this prescription above every existing row, so the maximum must
            // equal it.
            int patient = TestDb.Unique(), rxId = NextHighId("CurrentRX", "RecordID");
            NewMedication(rxId, TestDb.Unique(), patient, DateTime.Now);

            using (var bp = Open())
            {
                Assert.Equal(rxId, bp.GetMaximumMedicationID());
                // Passing rxId itself as the last id still includes the row, so the bound on ids
                // is inclusive.
                Assert.Contains(rxId, bp.GetChangedMedicationIDs(rxId, new List<int>(), DateTime.Now.AddMinutes(-5)).Select(r => r.ID));
                // The medication of the listed inactive patient is reported when nobody has opted
                // out.
                Assert.Equal(new[] { rxId }, bp.GetInactiveRecords(ExtractionTable.Medication, rxId, new List<int>(), new List<int> { patient }));
            }
        }

        [Fact]
        public void ChangedIDsAreThoseUpToTheLastIDUpdatedSinceThePollOfPatientsNotOptedOut()
        {
            // Rows updated before this poll time count as unchanged.
            DateTime poll = DateTime.Now.AddMinutes(-30);
            using (var bp = Open())
            {
                foreach (RecordTable table in Tables)
                {
                    // Each table gets a changed row, a row updated before the poll, a row of an
                    // opted-out patient, and a row above the last id.
                    int changed = TestDb.Unique(), stale = TestDb.Unique(), optedOut = TestDb.Unique(), above = TestDb.Unique();
                    // Each row's patient id equals its own id, so the optedOut id also names the
                    // opted-out patient.
                    table.Add(changed, changed, DateTime.Now, DateTime.Now);
                    table.Add(stale, stale, DateTime.Now, poll.AddMinutes(-1));
                    table.Add(optedOut, optedOut, DateTime.Now, DateTime.Now);
                    table.Add(above, above, DateTime.Now, DateTime.Now);

                    // The last id is optedOut, which leaves above outside the range. Results are
                    // narrowed to this pass's ids because the tables hold rows from other tests.
                    var found = table.Changed(bp, optedOut, new List<int> { optedOut }, poll).Select(r => r.ID).Where(id => id >= changed && id <= above);
                    // Tables without opt-out also return the optedOut row. The table name labels a
                    // failure.
                    Assert.True((table.OptOut ? new[] { changed } : new[] { changed, optedOut }).SequenceEqual(found.OrderBy(id => id)), table.Name);
                }
            }
        }

        [Fact]
        public void InactiveRecordsAreThoseOfInactivePatientsNotOptedOutFromTheLastFiveYears()
        {
            using (var bp = Open())
            {
                foreach (RecordTable table in Tables)
                {
                    // active serves as the last id, so above falls outside it, and active itself
                    // is not in the inactive patient list.
                    int recent = TestDb.Unique(), old = TestDb.Unique(), optedOut = TestDb.Unique(), active = TestDb.Unique(), above = TestDb.Unique();
                    table.Add(recent, recent, DateTime.Now.AddDays(-1), DateTime.Now);
                    // Six years old is outside the five-year window.
                    table.Add(old, old, DateTime.Now.AddYears(-6), DateTime.Now);
                    table.Add(optedOut, optedOut, DateTime.Now, DateTime.Now);
                    table.Add(active, active, DateTime.Now, DateTime.Now);
                    table.Add(above, above, DateTime.Now, DateTime.Now);

                    // Only recent is expected back: old is too old, optedOut has opted out, active
                    // is not listed as inactive, and above is past the last id.
                    var found = bp.GetInactiveRecords(table.Extraction, active, new List<int> { optedOut }, new List<int> { recent, old, optedOut, above });
                    // Appointments, patients and staff are expected to give no inactive records at
                    // all.
                    bool none = table.Extraction == ExtractionTable.AppointmentDate || table.Extraction == ExtractionTable.Patient || table.Extraction == ExtractionTable.Staff;
                    Assert.True((none ? new int[0] : new[] { recent }).SequenceEqual(found), table.Name);
                }
            }
        }

        [Fact]
        public void MaximumIDsCountOnlyRowsCreatedInTheLastFiveYears()
        {
            // Only tables with a plain maximum call are looped over here. The others, each with
            // its own filter, are checked in the next test.
            foreach (RecordTable table in Tables.Where(t => t.Maximum != null))
            {
                // recent sits above every row so far. recent + 1 is higher but six years old, so
                // the maximum should stay at recent.
                int recent = NextHighId(table.Name, table.Key);
                table.Add(recent, recent, DateTime.Now.AddDays(-1), DateTime.Now);
                table.Add(recent + 1, recent + 1, DateTime.Now.AddYears(-6), DateTime.Now);

                using (var bp = Open())
                {
                    // A new context is opened for each table, and the table name labels a failure.
                    Assert.True(recent == table.Maximum(bp), table.Name);
                }
            }
        }

        [Fact]
        public void MaximumIDsOfPatientsStaffConsultationsAndAppointmentsKeepTheirOwnFilters()
        {
            // Each id sits above every row of its table, so each can be that table's maximum.
            int patient = NextHighId("Patients", "InternalID"), user = NextHighId("USERS", "USERID"), visit = NextHighId("Visits", "VisitID"), appointment = NextHighId("Appointments", "RecordID");
            // This patient has status 3, and it is still expected as the maximum patient id.
            NewPatient(patient, "Joan", "Citizen", 3, 1);
            NewUser(user, "Al", "Doc");
            // user + 1 is higher, but its record status keeps it out of the maximum.
            NewUser(user + 1, "Bo", "Gone", recordStatus: 999);
            int active = TestDb.Unique();
            NewPatient(active, "Bea", "Citizen", 1, 1);
            // visit + 1 belongs to the status-3 patient and visit + 2 is six years old. Since
            // visit is expected as the maximum, both are left out.
            NewVisit(visit, active, user, DateTime.Now.AddDays(-1));
            NewVisit(visit + 1, patient, user, DateTime.Now);
            NewVisit(visit + 2, active, user, DateTime.Now.AddYears(-6));
            // appointment + 1 is higher but dated now rather than tomorrow, and the expected
            // maximum is appointment.
            Run("INSERT INTO [dbo].[Appointments] ([RecordID], [InternalID], [AppointmentDate], [Updated], [AppointmentTime]) VALUES (@p0, @p1, @p2, @p3, 0), (@p4, @p1, @p3, @p3, 0)",
                appointment, active, DateTime.Now.AddDays(1), DateTime.Now, appointment + 1);
            int prescriber = TestDb.Unique(), rxId = TestDb.Unique();
            // This prescription is six years old, yet the per-prescriber maximum still returns it.
            NewMedication(rxId, prescriber, active, DateTime.Now.AddYears(-6));

            using (var bp = Open())
            {
                Assert.Equal(patient, bp.GetMaximumPatientID());
                Assert.Equal(user, bp.GetMaximumStaffID());
                Assert.Equal(visit, bp.GetMaximumConsultationID());
                Assert.Equal(appointment, bp.GetMaximumAppointmentDateID());
                Assert.Equal(rxId, bp.GetMaximumMedicationIDForPractitionerID(prescriber));
                // An unknown prescriber gives 0.
                Assert.Equal(0, bp.GetMaximumMedicationIDForPractitionerID(-prescriber));
            }
        }

        // ---- Job 6: extraction SQL ----

        [Fact]
        public void ExtractionSqlGivesCsvModelsAndAScalar()
        {
            int patient = TestDb.Unique(), rxId = TestDb.Unique(), visit = TestDb.Unique();
            // The drug name holds quotes and a line break, and the dose is null, to exercise CSV
            // quoting.
            NewMedication(rxId, TestDb.Unique(), patient, DateTime.Now, drugName: "say \"hi\"" + Environment.NewLine + "there", dose: null);
            var created = new DateTime(2024, 3, 4, 5, 6, 7);
            // Two invoices are added for the patient, so the count below is 2.
            Tables.Single(t => t.Name == "Invoices").Add(visit, patient, created, created);
            Tables.Single(t => t.Name == "Invoices").Add(TestDb.Unique(), patient, created, created);

            using (var bp = Open())
            {
                MemoryStream csv = bp.ExecuteQueryToCsv("SELECT [RecordID], [DrugName], [Dose] FROM [dbo].[CurrentRX] WHERE [RecordID] = " + rxId, ",");
                // The bytes are decoded as UTF-8, a leading byte-order mark is stripped, and the
                // text is split on the platform newline.
                string[] lines = System.Text.Encoding.UTF8.GetString(csv.ToArray()).TrimStart('\uFEFF').Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // Every field is quoted and inner quotes are doubled. The line break inside the
                // value is dropped, and null becomes an empty quoted field. The output ends with a
                // newline, which gives the final empty string.
                Assert.Equal(new[] { "RecordID,DrugName,Dose", "\"" + rxId + "\",\"say \"\"hi\"\"there\",\"\"", "" }, lines);

                // The columns are aliased to the model's property names so the rows map onto
                // ExtractPatientVisitModel.
                var model = (ExtractPatientVisitModel)Assert.Single(bp.ExecuteQueryToModel(ExtractionTable.PatientVisit,
                    "SELECT [InvoiceID] AS [ID], [InternalID] AS [PatientID], [Created] AS [VisitDate], [Created], [Updated] FROM [dbo].[Invoices] WHERE [InvoiceID] = " + visit));
                Assert.Equal(patient, model.PatientID);
                Assert.Equal(created, model.VisitDate);

                // The last argument is the timeout, which the next test shows being enforced.
                Assert.Equal(2, bp.ExecuteScalarQuery(ExtractionTable.PatientVisit, "SELECT COUNT(*) FROM [dbo].[Invoices] WHERE [InternalID] = " + patient, 30));
            }
        }

        [Fact]
        public void ExtractionSqlStopsAtTheTimeoutItIsGiven()
        {
            // The practice database stand-in runs on PostgreSQL, whose pg_sleep makes the query slow.
            const string slow = "SELECT [InvoiceID] AS [ID] FROM [dbo].[Invoices] CROSS JOIN (SELECT pg_sleep(3) AS [Slept]) AS [s]";
            using (var bp = Open())
            {
                // A one-second timeout against a three-second sleep must make both calls throw a
                // DbException.
                Assert.ThrowsAny<System.Data.Common.DbException>(() => bp.ExecuteQueryToModel(ExtractionTable.PatientVisit, slow, 1));
                Assert.ThrowsAny<System.Data.Common.DbException>(() => bp.ExecuteScalarQuery(ExtractionTable.PatientVisit, "SELECT COUNT(*) FROM (" + slow + ") AS [q]", 1));
            }
        }

        [Fact]
        public void ExtractionSqlRefusesAnEmptyQueryOrSeparator()
        {
            using (var bp = Open())
            {
                // Empty or null SQL and an empty separator are each refused, with the parameter
                // named.
                Assert.Equal("sql", Assert.Throws<ArgumentOutOfRangeException>(() => bp.ExecuteQueryToCsv(string.Empty)).ParamName);
                Assert.Equal("separator", Assert.Throws<ArgumentOutOfRangeException>(() => bp.ExecuteQueryToCsv("SELECT 1", string.Empty)).ParamName);
                Assert.Equal("sql", Assert.Throws<ArgumentOutOfRangeException>(() => bp.ExecuteQueryToModel(ExtractionTable.PatientVisit, null)).ParamName);
                Assert.Equal("sql", Assert.Throws<ArgumentOutOfRangeException>(() => bp.ExecuteScalarQuery(ExtractionTable.PatientVisit, string.Empty, 30)).ParamName);
            }
        }

        // ---- rows ----

        private static IPracticeSoftwareContext Open()
        {
            // Every test opens its own context on the practice database connection string.
            return PracticeSoftwareContext.Create("best practice", TestDb.BestPractice);
        }

        private static void Run(string sql, params object[] values)
        {
            TestDb.Execute(TestDb.BestPractice, sql, values);
        }

        /// <summary>An id above every row of the table and above any id TestDb.Unique() gives.</summary>
        private static int NextHighId(string table, string key)
        {
            // COALESCE turns an empty table into 0. For example, a maximum of 42 gives 10000001,
            // and a maximum of 10000005 gives 10000006.
            return Math.Max(Convert.ToInt32(TestDb.Scalar(TestDb.BestPractice, "SELECT COALESCE(MAX([" + key + "]), 0) FROM [dbo].[" + table + "]")), 10000000) + 1;
        }

        private static Action<int, int, DateTime, DateTime> Row(string sql)
        {
            // The four values bind to @p0 to @p3 in order, so every insert must use them as id,
            // patient, created and updated.
            return (id, patient, created, updated) => Run(sql, id, patient, created, updated);
        }

        private static RecordTable Simple(string name, string key, ExtractionTable extraction, ChangedIDs changed, Func<IPracticeSoftwareContext, int> maximum, string patient = "InternalID", string more = null, string values = null)
        {
            // With a null patient column only the key is written, and the patient value bound to
            // @p1 is unused.
            string columns = patient == null ? "[" + key + "]" : "[" + key + "], [" + patient + "]";
            string parameters = patient == null ? "@p0" : "@p0, @p1";
            // For example, Visits with more "[USERID]" and values "0" gives INSERT INTO
            // [dbo].[Visits] ([VisitID], [InternalID], [Created], [Updated], [USERID]) VALUES
            // (@p0, @p1, @p2, @p3, 0).
            string insert = string.Format("INSERT INTO [dbo].[{0}] ({1}, [Created], [Updated]{2}) VALUES ({3}, @p2, @p3{4})",
                name, columns, more == null ? "" : ", " + more, parameters, values == null ? "" : ", " + values);
            return new RecordTable { Name = name, Key = key, Extraction = extraction, Changed = changed, Maximum = maximum, Add = Row(insert) };
        }

        /// <summary>A table whose rows reach their patient through a parent row (a service through its invoice).</summary>
        private static RecordTable Through(string name, string key, string parentKey, string parent, ExtractionTable extraction, ChangedIDs changed, Func<IPracticeSoftwareContext, int> maximum)
        {
            // The parent row holds the patient, and the child is linked to it through parentKey.
            var addParent = Row(string.Format("INSERT INTO [dbo].[{0}] ([{1}], [InternalID], [Created], [Updated]) VALUES (@p0, @p1, @p2, @p3)", parent, parentKey));
            var add = Row(string.Format("INSERT INTO [dbo].[{0}] ([{1}], [{2}], [Created], [Updated]) VALUES (@p0, @p1, @p2, @p3)", name, key, parentKey));
            return new RecordTable
            {
                Name = name, Key = key, Extraction = extraction, Changed = changed, Maximum = maximum,
                Add = (id, patient, created, updated) =>
                {
                    // Every child row gets its own new parent, carrying the same times.
                    int parentId = TestDb.Unique();
                    addParent(parentId, patient, created, updated);
                    // The child's second value is the parent id, not the patient id.
                    add(id, parentId, created, updated);
                },
            };
        }

        /// <summary>
        /// The defaults of group 3 and record status 1 make a practitioner that the lookup tests
        /// expect to find.
        /// </summary>
        private static void NewUser(int id, string firstName, string surname, int groupCode = 3, int recordStatus = 1)
        {
            Run("INSERT INTO [dbo].[USERS] ([USERID], [FirstName], [GROUPCODE], [Surname], [RecordStatus], [Updated]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                id, firstName, groupCode, surname, recordStatus, DateTime.Now);
        }

        private static void NewPatient(int id, string firstName, string surname, int status, int sexCode)
        {
            Run("INSERT INTO [dbo].[Patients] ([InternalID], [Updated], [PatientStatus], [SexCode], [Surname], [MobilePhone], [HomePhone], [FirstName], [DOB]) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, '0400 000 000', '02 9999 9999', @p5, @p6)", id, DateTime.Now, status, sexCode, surname, firstName, new DateTime(1970, 5, 6));
        }

        private static void NewVisit(int id, int patient, int user, DateTime created)
        {
            Run("INSERT INTO [dbo].[Visits] ([VisitID], [InternalID], [USERID], [Created]) VALUES (@p0, @p1, @p2, @p3)", id, patient, user, created);
        }

        /// <summary>
        /// updated is written to both Updated and Created. The CAST gives a null deletion date a
        /// datetime type. Frequency and quantity are fixed, and the quantity of 20 is what the
        /// lookup test expects.
        /// </summary>
        private static void NewMedication(int id, int prescriber, int patient, DateTime updated, DateTime? deleted = null, int productId = 0, string drugName = "Amoxil 500mg", string dose = "1 cap")
        {
            Run("INSERT INTO [dbo].[CurrentRX] ([RecordID], [ProductID], [DrugName], [InternalID], [CreatedBy], [DELETIONDATE], [Updated], [Frequency], [Created], [Dose], [Quantity]) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, CAST(@p5 AS datetime), @p6, 3, @p6, @p7, 20)", id, productId, drugName, patient, prescriber, deleted, updated, dose);
        }
    }
}
