/*
 * Runs PracticeSoftwareContext, created for "medical director", against the database named by
 * TestDb.MedicalDirector. Each test first writes its own rows through TestDb.Execute with ids from
 * TestDb.Unique, then checks only results that involve those ids, because other rows may already
 * be in the tables. The Rows region describes each extraction table as a Table value that holds
 * its column names and the context calls that read it. Insert turns a Table into a parameterised
 * INSERT, and for child tables it first creates a parent row through Via. The extraction tests
 * loop over these descriptors, so one assertion covers many tables.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models.Api;
    using LanraTec.Models.Data;
    using LanraTec.Models.Enumerations;
    using Xunit;
    using ExtractedRowDetail = LanraTec.Data.Api.Entities.ExtractedRowDetail;

    /// <summary>
    /// Jobs 3, 5 and 6 on a Medical Director database: point-of-care lookups, extraction
    /// bookkeeping (maximum, changed and inactive ids) and extraction queries.
    /// </summary>
    public class MedicalDirectorTests
    {
        /// <summary>
        /// This one name feeds both the raw inserts and PracticeSoftwareContext.Create, so the
        /// tests read back the same database they write.
        /// </summary>
        private static readonly string MD = TestDb.MedicalDirector;

        public MedicalDirectorTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public async Task LookupsMapThePatientsPractitionersConsultationsAndPrescriptionsOfThePractice()
        {
            int patient = TestDb.Unique(), doctor = TestDb.Unique(), consultation = TestDb.Unique(), drug = TestDb.Unique(), rx = TestDb.Unique();
            // Names are padded with spaces to check that the lookup trims them. The surname holds
            // the patient id, so searching for it matches only this row. Status "V" and lower-case
            // "f" are expected to give an enabled female patient.
            InsertPatient(patient, " Ann ", " Beth ", " Cole" + patient + "x ", "V", "f");
            foreach (var email in new[] { Tuple.Create("old@md.test", 1), Tuple.Create("new@md.test", 2), Tuple.Create("  ", 3) })
            {
                TestDb.Execute(MD, "INSERT INTO [dbo].[CM_PATIENT_EMAIL] ([PATIENT_EMAIL_ID], [EMAIL_ADDRESS], [PATIENT_ID], [STAMP_CREATED_DATETIME]) VALUES (@p0, @p1, @p2, @p3)",
                    TestDb.Unique(), email.Item1, patient, new DateTime(2024, email.Item2, 1));
            }
            // The id between '#' marks keeps the name unique, so that GetPractitionerID can pick
            // this practitioner out of a longer string.
            InsertPractitioner(doctor, "Dr Jones #" + doctor + "#", "A");
            InsertStaff(doctor, "DOCTOR");
            InsertConsultation(consultation, patient, doctor, DateTime.Now);
            TestDb.Execute(MD, "INSERT INTO [dbo].[uvw_SA_Azdex] ([DRUG_NO], [GENINT], [TRADE_NAME]) VALUES (@p0, 'paracetamol', 'Panadol')", drug);
            InsertRx(rx, patient, doctor, drug, DateTime.Now, null);
            // NOT EXISTS adds the suite-wide option only when no row with a null RESOURCE_ID
            // already has this section and name, so repeated runs keep a single one.
            TestDb.Execute(MD, "INSERT INTO [dbo].[CM_OPTION] ([OPTION_ID], [OPTION_NAME], [OPTION_VALUE], [SECTION_NAME], [STAMP_CREATED_DATETIME], [STAMP_DATETIME]) " +
                "SELECT @p0, 'MinCompatSuiteVersion', '3.16.0', 'PS', @p1, @p1 WHERE NOT EXISTS (SELECT 1 FROM [dbo].[CM_OPTION] " +
                "WHERE [RESOURCE_ID] IS NULL AND [SECTION_NAME] = 'PS' AND [OPTION_NAME] = 'MinCompatSuiteVersion')", TestDb.Unique(), DateTime.Now);
            // A practitioner's own setting of the same name is not the suite's version.
            TestDb.Execute(MD, "INSERT INTO [dbo].[CM_OPTION] ([OPTION_ID], [OPTION_NAME], [OPTION_VALUE], [RESOURCE_ID], [SECTION_NAME], [STAMP_CREATED_DATETIME], [STAMP_DATETIME]) " +
                "VALUES (@p0, 'MinCompatSuiteVersion', '9.9.9', @p1, 'PS', @p2, @p2)", TestDb.Unique(), doctor, DateTime.Now);

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                var found = context.GetPatient(patient);
                Assert.Equal(Tuple.Create("Ann", "Beth", "Cole" + patient + "x", "Female", "new@md.test", true, "V"),
                    Tuple.Create(found.FirstNames, found.MiddleNames, found.Surnames, found.Gender, found.Email, found.Enabled, found.MDStatusCode));
                Assert.Equal(patient, Assert.Single(context.GetPatients(new List<int> { patient })).Id);
                Assert.Equal(patient, Assert.Single(context.GetPatients("Cole" + patient + "x")).Id);

                Assert.Equal("Dr Jones #" + doctor + "#", context.GetPractitioner(doctor).Name);
                Assert.Contains(context.GetPractitioners(), p => p.Id == doctor);
                Assert.Equal(doctor, Assert.Single(context.GetPractitioners(new List<int> { doctor })).Id);
                // The name is followed by a " (GP)" suffix, and the id is still expected to be
                // found.
                Assert.Equal(doctor, context.GetPractitionerID("Dr Jones #" + doctor + "# (GP)"));

                // The last id is exclusive, so passing one below the consultation's id returns
                // that consultation.
                var consult = Assert.Single(context.GetConsultations(consultation - 1, doctor));
                Assert.Equal(Tuple.Create(consultation, patient, doctor), Tuple.Create(consult.Id, consult.Patient.Id, consult.Practitioner.Id));
                Assert.Equal(consultation, context.GetLastConsultation(doctor).Id);

                var medication = Assert.Single(context.GetPrescriptions(rx - 1, doctor));
                Assert.Equal(Tuple.Create(rx, drug, "1 tab", "bd", "20"), Tuple.Create(medication.Id, medication.DrugNumber, medication.Dose, medication.Frequency, medication.Quantity));
                Assert.Equal(rx, context.GetLastPrescription(doctor).Id);
                // The given id is itself included: rx is both the argument and the only result.
                Assert.Equal(rx, Assert.Single(context.GetRepeatPrescriptions(rx, doctor, 60000)).Id);
                // GetDrugs returns nothing to check. It fills each model's Drug in place, which
                // the next assertion reads.
                context.GetDrugs(new List<MedicationModel> { medication });
                Assert.Equal("paracetamol", medication.Drug.Name);
                Assert.Equal("Panadol", context.GetDrug(drug).TradeName);

                // The version must come from the suite-wide option, not from the practitioner's
                // own row valued "9.9.9".
                Assert.Equal("3.16.0", await context.GetVersionAsync(CancellationToken.None));
            }
        }

        [Fact]
        public void SearchFindsActiveAndVisitingPatientsByAnyNameInSurnameOrder()
        {
            // The search text is put into a different name field of each patient: the middle name
            // of the active one, the first name of the visitor and the surname of the inactive
            // one.
            string name = "Srch" + TestDb.Unique() + "x";
            int active = TestDb.Unique(), visitor = TestDb.Unique(), inactive = TestDb.Unique();
            InsertPatient(active, "Ann", name, "Young", "A", "F");
            InsertPatient(visitor, name, "B", "Adams", "V", "M");
            InsertPatient(inactive, "Cy", "D", name, "I", "X");

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                var found = context.GetPatients(name);
                // The inactive patient (status "I") is left out. The other two come in surname
                // order: Adams (the visitor) before Young (the active patient).
                Assert.Equal(new[] { visitor, active }, found.Select(p => p.Id));
                Assert.All(found, p => Assert.Equal(string.Empty, p.Email));
                Assert.Empty(context.GetPatients(string.Empty));

                // By id the status does not matter, but it disables the patient.
                var byId = context.GetPatients(new List<int> { active, inactive, visitor });
                // The order is again by surname. Adams, then the "Srch…" surname, then Young puts
                // the inactive patient in the middle, at index 1.
                Assert.Equal(new[] { visitor, inactive, active }, byId.Select(p => p.Id));
                // The inactive patient's gender code "X" is expected to map to "Unknown".
                Assert.Equal(Tuple.Create(false, "Unknown"), Tuple.Create(byId[1].Enabled, byId[1].Gender));
            }
        }

        [Fact]
        public void OnlyActivePractitionersAreFound()
        {
            int active = TestDb.Unique(), inactive = TestDb.Unique();
            InsertPractitioner(active, "Dr Able #" + active + "#", "A");
            InsertPractitioner(inactive, "Dr Gone #" + inactive + "#", "I");

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                Assert.Null(context.GetPractitioner(inactive));
                Assert.DoesNotContain(context.GetPractitioners(), p => p.Id == inactive);
                Assert.Equal(active, Assert.Single(context.GetPractitioners(new List<int> { active, inactive })).Id);
                // From a comma-separated list of names, the active practitioner's id is returned
                // even though an inactive name comes first.
                Assert.Equal(active, context.GetPractitionerID("Dr Gone #" + inactive + "#, Dr Able #" + active + "#"));
                // A string that names only inactive practitioners gives 0 rather than null or an
                // exception.
                Assert.Equal(0, context.GetPractitionerID("Dr Gone #" + inactive + "#"));
            }
        }

        [Fact]
        public void ConsultationsAreADoctorsRecentOnesAfterTheLastIdInIdOrder()
        {
            int patient = TestDb.Unique(), doctor = TestDb.Unique(), nurse = TestDb.Unique();
            // Only `old` (eleven minutes back) and `nursing` (by a NURSE resource) differ from the
            // three fresh doctor consultations, so they test the age cut-off and the staff-type
            // rule.
            int first = TestDb.Unique(), second = TestDb.Unique(), third = TestDb.Unique(), old = TestDb.Unique(), nursing = TestDb.Unique();
            InsertPatient(patient, "Ann", "B", "Cole", "A", "F");
            InsertStaff(doctor, "DOCTOR");
            InsertStaff(nurse, "NURSE");
            foreach (int id in new[] { first, second, third })
            {
                InsertConsultation(id, patient, doctor, DateTime.Now);
            }
            InsertConsultation(old, patient, doctor, DateTime.Now.AddMinutes(-11));
            InsertConsultation(nursing, patient, nurse, DateTime.Now);

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                // The third argument limits the count. After `first` only `second` is returned,
                // even though `third` also qualifies.
                Assert.Equal(new[] { second }, context.GetConsultations(first, doctor, 1).Select(c => c.Id));
                Assert.Equal(new[] { second, third }, context.GetConsultations(first, doctor).Select(c => c.Id));
                Assert.Equal(third, context.GetLastConsultation(doctor).Id);
                // The nurse has a fresh consultation, yet the result is null. The only difference
                // from the doctor is the RESOURCE_TYPE written by InsertStaff.
                Assert.Null(context.GetLastConsultation(nurse));
                // A last id of 0 is rejected, and the exception names the parameter.
                Assert.Equal("lastConsultationId", Assert.Throws<ArgumentOutOfRangeException>(() => context.GetConsultations(0, doctor)).ParamName);
            }
        }

        [Fact]
        public void PrescriptionsSkipCeasedOnesAndRepeatsAreEarlierOnesRestampedWithinThePollingPeriod()
        {
            int patient = TestDb.Unique(), doctor = TestDb.Unique();
            int first = TestDb.Unique(), second = TestDb.Unique(), third = TestDb.Unique(), ceased = TestDb.Unique();
            InsertPatient(patient, "Ann", "B", "Cole", "A", "F");
            // All four rows belong to one patient and drug. They differ only in stamp time (one or
            // twenty minutes ago) and in whether a ceased date is set.
            InsertRx(first, patient, doctor, 1, DateTime.Now.AddMinutes(-1), null);
            InsertRx(second, patient, doctor, 1, DateTime.Now.AddMinutes(-20), null);
            InsertRx(third, patient, doctor, 1, DateTime.Now.AddMinutes(-1), null);
            InsertRx(ceased, patient, doctor, 1, DateTime.Now.AddMinutes(-1), DateTime.Today);

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                Assert.Equal(new[] { second }, context.GetPrescriptions(first, doctor, 1).Select(m => m.Id));
                // `second` is twenty minutes old but still listed, so this query has no
                // recent-time cut-off. `ceased` is dropped because it has a ceased date.
                Assert.Equal(new[] { second, third }, context.GetPrescriptions(first, doctor).Select(m => m.Id));
                Assert.Equal(third, context.GetLastPrescription(doctor).Id);
                // Repeats are ids up to `second` whose stamp falls within the period given.
                // `first`, one minute old, qualifies. `second` itself, twenty minutes old, does
                // not. `third` lies above the last id.
                Assert.Equal(new[] { first }, context.GetRepeatPrescriptions(second, doctor, 600000).Select(m => m.Id));
            }
        }

        [Fact]
        public void DrugsAreSetByNumberAndMissingOnesAreNull()
        {
            int drug = TestDb.Unique(), missing = TestDb.Unique();
            TestDb.Execute(MD, "INSERT INTO [dbo].[uvw_SA_Azdex] ([DRUG_NO], [GENINT], [TRADE_NAME]) VALUES (@p0, 'ibuprofen', 'Nurofen')", drug);
            // The same drug number appears twice and one number has no row, so both the shared
            // result and the null case are covered.
            var medications = new List<MedicationModel> { new MedicationModel { DrugNumber = drug }, new MedicationModel { DrugNumber = missing }, new MedicationModel { DrugNumber = drug } };

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                context.GetDrugs(medications);
                // Both duplicates get the drug, and the model with no match gets a null Drug.
                Assert.Equal(new[] { "ibuprofen", null, "ibuprofen" }, medications.Select(m => m.Drug?.Name));
                Assert.Null(context.GetDrug(missing));
                // Drug number 0 is rejected outright rather than returning null.
                Assert.Throws<ArgumentOutOfRangeException>(() => context.GetDrug(0));
            }
        }

        [Fact]
        public void EmptyInputsAndNoRowsGiveEmptyResults()
        {
            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                Assert.Empty(context.GetPatients(new List<int>()));
                Assert.Empty(context.GetPractitioners(new List<int>()));
                context.GetDrugs(new List<MedicationModel>());
                // With an empty list of inactive patients no ids come back, even with the highest
                // possible last id.
                Assert.Empty(context.GetInactiveRecords(ExtractionTable.VisitReasons, int.MaxValue, new List<int>(), new List<int>()));
                // A practitioner with no medication rows gives a maximum of 0.
                Assert.Equal(0, context.GetMaximumMedicationIDForPractitionerID(TestDb.Unique()));
            }
        }

        [Fact]
        public void MaximumIdsCountRowsCreatedWithinFiveYearsAndFutureAppointments()
        {
            // `inside` is one day short of five years ago and `outside` one day past it, so each
            // row falls just on one side of the cut-off.
            DateTime inside = DateTime.Now.AddYears(-5).AddDays(1), outside = DateTime.Now.AddYears(-5).AddDays(-1);
            var cases = new List<Tuple<Table, DateTime, DateTime?>>
            {
                // No cut-off for patients and staff: an old row counts.
                Tuple.Create(Patients, outside, (DateTime?)null),
                Tuple.Create(Staff, outside, (DateTime?)null),
                Tuple.Create(Appointments, DateTime.Now.AddDays(1), (DateTime?)DateTime.Now.AddMinutes(-1)),
            };
            // Each of these tables gets a row at `id` created inside the window and a higher row
            // at `id`+1 created outside it. The maximum must still be `id`, so the higher old row
            // must not count.
            foreach (var table in new[] { VisitReasons, Histories, Immunisations, Observations, Consultations, PathologyRequests, PathologyResults, Lifestyles,
                Reactions, Visits, Services, Documents, Medications, Pregnancies, Prescriptions, PapSmears, Births })
            {
                cases.Add(Tuple.Create(table, inside, (DateTime?)outside));
            }

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                foreach (var item in cases)
                {
                    // AboveAll makes this row the highest in the table, so the maximum can only be
                    // the row itself or the extra row above it.
                    int id = AboveAll(item.Item1);
                    Insert(item.Item1, id, TestDb.Unique(), item.Item2);
                    if (item.Item3.HasValue)
                    {
                        // For appointments the extra row is dated a minute ago, while `id` is
                        // dated tomorrow. Only future appointments count, so the maximum stays
                        // `id`.
                        Insert(item.Item1, id + 1, TestDb.Unique(), item.Item3.Value, DateTime.Now);
                    }
                    // The table name is the failure message, so a failing run names the table.
                    Assert.True(id == item.Item1.Maximum(context), item.Item1.Name);
                }
            }
        }

        [Fact]
        public void ChangedIdsAreExtractedRowsStampedAfterThePollOfPatientsStillIn()
        {
            // A fixed poll time keeps "after the poll" exact: rows stamped a day later count, and
            // a row stamped at the poll itself must not.
            var poll = new DateTime(2024, 6, 1, 8, 0, 0);
            int patient = TestDb.Unique(), optedOut = TestDb.Unique();
            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                foreach (var table in new[] { Patients, Staff, PathologyRequests, Reactions, Histories, Consultations, Documents, Immunisations, Medications,
                    Observations, PathologyResults, Lifestyles, Pregnancies, Prescriptions, VisitReasons, PapSmears, Births })
                {
                    int changed = TestDb.Unique(), atPoll = TestDb.Unique(), ofOptedOut = TestDb.Unique(), unextracted = TestDb.Unique();
                    // Of the four rows, only `changed` should be reported. `atPoll` is not after
                    // the poll, `ofOptedOut` belongs to the opted-out patient, and `unextracted`
                    // is expected to fall above the last extracted id.
                    Insert(table, changed, patient, poll, poll.AddDays(1));
                    Insert(table, atPoll, patient, poll, poll);
                    Insert(table, ofOptedOut, optedOut, poll, poll.AddDays(1));
                    Insert(table, unextracted, patient, poll, poll.AddDays(1));
                    // A patient row's id is the patient id, so for Patients the opt-out list holds
                    // that row's own id. Other tables hold the id of the opted-out patient.
                    var outList = new List<int> { table == Patients ? ofOptedOut : optedOut };

                    // `ofOptedOut` is passed as the last extracted id, so `unextracted`, taken
                    // after it, should fall beyond it. The Where clause drops rows that other
                    // tests wrote.
                    var mine = table.Changed(context, ofOptedOut, outList, poll)
                        .Where(r => new[] { changed, atPoll, ofOptedOut, unextracted }.Contains(r.ID)).ToList();
                    // The staff call is made without the opt-out list, so the opted-out row is
                    // expected to appear for Staff.
                    var expected = table == Staff ? new[] { changed, ofOptedOut } : new[] { changed };
                    Assert.True(expected.SequenceEqual(mine.Select(r => r.ID).OrderBy(id => id)), table.Name);
                    // Every expected row was stamped one day after the poll, so the first one must
                    // carry that Updated value.
                    Assert.Equal(poll.AddDays(1), mine[0].Updated);
                }
            }
        }

        [Fact]
        public void InactiveRecordsAreRecentExtractedRowsOfInactivePatientsNotOptedOut()
        {
            DateTime inside = DateTime.Now.AddYears(-5).AddDays(1), outside = DateTime.Now.AddYears(-5).AddDays(-1);
            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                foreach (var table in new[] { PathologyRequests, Visits, Reactions, Histories, Consultations, Documents, Immunisations, Services,
                    Medications, Observations, PathologyResults, Lifestyles, Pregnancies, Prescriptions, VisitReasons, PapSmears, Births })
                {
                    int inactive = TestDb.Unique(), active = TestDb.Unique(), optedOut = TestDb.Unique();
                    // Only `row` qualifies. `ofActive`'s patient is not in the inactive list,
                    // `ofOptedOut`'s patient is in both lists, `old` was created outside five
                    // years, and `unextracted` is expected above the last id.
                    int row = TestDb.Unique(), ofActive = TestDb.Unique(), ofOptedOut = TestDb.Unique(), old = TestDb.Unique(), unextracted = TestDb.Unique();
                    Insert(table, row, inactive, inside);
                    Insert(table, ofActive, active, inside);
                    Insert(table, ofOptedOut, optedOut, inside);
                    Insert(table, old, inactive, outside, DateTime.Now);
                    Insert(table, unextracted, inactive, inside);

                    // `old` serves as the last extracted id, so the rows inserted before it fall
                    // within range and only the filters decide which are returned.
                    var ids = context.GetInactiveRecords(table.Kind, old, new List<int> { optedOut }, new List<int> { inactive, optedOut });
                    Assert.True(new[] { row }.SequenceEqual(ids), table.Name + ": " + string.Join(",", ids));
                }
                // Appointments yield nothing even with a non-empty inactive list.
                Assert.Empty(context.GetInactiveRecords(ExtractionTable.Appointments, int.MaxValue, new List<int>(), new List<int> { 1 }));
            }
        }

        [Fact]
        public void PathologyWithoutAPatientIsLeftOut()
        {
            // The result's id is placed above every existing row, so a maximum that counted it
            // would have to equal it.
            int request = TestDb.Unique(), result = AboveAll(PathologyResults);
            var poll = new DateTime(2024, 6, 1);
            // The patient is null, so Insert leaves the Patient_ID column out entirely.
            Insert(PathologyRequests, request, null, DateTime.Now, poll.AddDays(1));
            TestDb.Execute(MD, "INSERT INTO [dbo].[MD_Pathology_Atom] ([Pathology_Atom_ID], [Pathology_ID], [Stamp_Created_DateTime], [Stamp_DateTime]) VALUES (@p0, @p1, @p2, @p3)",
                result, request, DateTime.Now, poll.AddDays(1));

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                Assert.DoesNotContain(context.GetChangedPathologyRequestIDs(request, new List<int>(), poll), r => r.ID == request);
                Assert.DoesNotContain(context.GetChangedPathologyResultIDs(result, new List<int>(), poll), r => r.ID == result);
                // The result is linked only to a request that has no patient, so the maximum must
                // stay below its id.
                Assert.True(context.GetMaximumPathologyResultID() < result);
            }
        }

        [Fact]
        public void ExtractionQueryGivesTheModelsOfItsTable()
        {
            int id = TestDb.Unique(), patient = TestDb.Unique();
            var created = new DateTime(2023, 4, 5, 6, 7, 8);
            Insert(VisitReasons, id, patient, created, created.AddDays(1));
            // The columns are aliased to the property names of the visit-reason extract model.
            // Constants fill the fields these rows lack, and the NULL casts give those columns a
            // type.
            string sql = "SELECT [Diagnosis_ID] AS [ID], [Patient_ID] AS [PatientID], 0 AS [StaffID], [Stamp_Created_DateTime] AS [VisitDate], 'D1' AS [MDDocle], " +
                "CAST(NULL AS varchar(12)) AS [BPTermID], 'Cough' AS [Reason], 'A' AS [MDStatusCode], CAST(NULL AS int) AS [BPRecordStatus], " +
                "[Stamp_Created_DateTime] AS [Created], [Stamp_DateTime] AS [Updated] FROM [dbo].[MD_Diagnosis] WHERE [Diagnosis_ID] = " + id;

            using (var context = PracticeSoftwareContext.Create("medical director", MD))
            {
                // The singular ExtractionTable.VisitReason chooses the model type, unlike the
                // plural Kind used by the bookkeeping calls.
                var reason = Assert.IsType<ExtractVisitReasonModel>(Assert.Single(context.ExecuteQueryToModel(ExtractionTable.VisitReason, sql)));
                Assert.Equal(Tuple.Create(id, patient, "Cough", created, (DateTime?)created.AddDays(1)),
                    Tuple.Create(reason.ID, reason.PatientID, reason.Reason, reason.Created, reason.Updated));
            }
        }

        #region Rows

        private static void InsertPatient(int id, string first, string middle, string surname, string status, string gender)
        {
            // Values bind by position, so gender goes to @p4 and status to @p5, the reverse of the
            // argument order.
            TestDb.Execute(MD, "INSERT INTO [dbo].[CM_PATIENT] ([PATIENT_ID], [FIRST_NAME], [MIDDLE_NAME], [SURNAME], [GENDER_CODE], [ATSI], [STATUS_CODE], [Stamp_DateTime]) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, 0, @p5, @p6)", id, first, middle, surname, gender, status, DateTime.Now);
        }

        private static void InsertPractitioner(int id, string name, string status)
        {
            TestDb.Execute(MD, "INSERT INTO [dbo].[uvw_AR_PractitionerDetails] ([RESOURCE_ID], [NAME], [status]) VALUES (@p0, @p1, @p2)", id, name, status);
        }

        private static void InsertStaff(int id, string type)
        {
            // Every staff row is active ('A'). The type argument is what separates doctors from
            // nurses.
            TestDb.Execute(MD, "INSERT INTO [dbo].[CM_RESOURCE] ([RESOURCE_ID], [MD_STATUS], [NAME], [RESOURCE_CODE], [RESOURCE_TYPE], [Stamp_DateTime]) VALUES (@p0, 'A', @p1, 'U', @p2, @p3)",
                id, "Staff " + id, type, DateTime.Now);
        }

        private static void InsertConsultation(int id, int patient, int staff, DateTime created)
        {
            // @p3 fills both stamp columns, so created and last-changed times are equal.
            TestDb.Execute(MD, "INSERT INTO [dbo].[MD_Progress] ([PROGRESS_ID], [PATIENT_ID], [RESOURCE_ID], [STAMP_DATETIME], [STAMP_CREATED_DATETIME]) VALUES (@p0, @p1, @p2, @p3, @p3)",
                id, patient, staff, created);
        }

        private static void InsertRx(int id, int patient, int staff, int drug, DateTime stamp, DateTime? ceased)
        {
            // The practitioner is recorded only as STAMP_USER_ID. With no ceased date the SQL
            // writes a literal NULL, and the stamp passed as the sixth value goes unused.
            TestDb.Execute(MD, "INSERT INTO [dbo].[MD_RX] ([RX_ID], [DRUG_NO], [DOSE], [FREQUENCY], [PATIENT_ID], [QUANTITY], [STAMP_USER_ID], [Stamp_Created_DateTime], [Stamp_DateTime], [Ceased_Date]) " +
                "VALUES (@p0, @p1, '1 tab', 'bd', @p2, '20', @p3, @p4, @p4, " + (ceased.HasValue ? "@p5" : "NULL") + ")", id, drug, patient, staff, stamp, ceased ?? stamp);
        }

        /// <summary>An id above every row of the table and every id of <see cref="TestDb.Unique"/>.</summary>
        private static int AboveAll(Table table)
        {
            // The table and column names come from the Table constants and are joined into the
            // text. Only the values are parameters.
            var top = TestDb.Scalar(MD, "SELECT MAX([" + table.Id + "]) FROM [dbo].[" + table.Name + "]");
            // A non-int result, such as from an empty table, counts as 0. The floor is 1 << 24, so
            // a maximum of 500 gives 16777217 and a maximum of 20000000 gives 20000001.
            return Math.Max(top is int ? (int)top : 0, 1 << 24) + 1;
        }

        /// <summary>A bookkeeping row: created (or dated) <paramref name="created"/>, last changed <paramref name="updated"/> (default the same).</summary>
        private static void Insert(Table table, int id, int? patient, DateTime created, DateTime? updated = null)
        {
            object owner = patient;
            // A child row points at a parent row, not at the patient. So the parent is inserted
            // first with a new id and the same patient and times, and its id fills this row's
            // Patient column.
            if (table.Via != null)
            {
                owner = TestDb.Unique();
                Insert(table.Via, (int)owner, patient, created, updated);
            }
            var columns = new List<string> { table.Id };
            var values = new List<object> { id };
            // A column is skipped when the descriptor names none or the value is null. This is how
            // Patients and Staff omit patient and created columns, tables without an Updated
            // column drop the update time, and a null patient leaves Patient_ID unset.
            foreach (var column in new[] { Tuple.Create(table.Patient, owner), Tuple.Create(table.Created, (object)created), Tuple.Create(table.Updated, (object)(updated ?? created)) })
            {
                if (column.Item1 != null && column.Item2 != null)
                {
                    columns.Add(column.Item1);
                    values.Add(column.Item2);
                }
            }
            // The descriptor's fixed Columns and Values are appended after the parameters, @p0
            // upward, which follow the order of `values`.
            TestDb.Execute(MD, "INSERT INTO [dbo].[" + table.Name + "] ([" + string.Join("], [", columns) + "]" + table.Columns + ") VALUES (" +
                string.Join(", ", values.Select((v, i) => "@p" + i)) + table.Values + ")", values.ToArray());
        }

        /// <summary>
        /// This matches the changed-id calls: last extracted id, opted-out patient ids, and the
        /// last poll time.
        /// </summary>
        private delegate List<ExtractedRowDetail> ChangedIDs(IPracticeSoftwareContext context, int lastID, List<int> optedOut, DateTime lastPollTime);

        /// <summary>An extracted table: its columns and the calls that read it.</summary>
        private sealed class Table
        {
            /// <summary>
            /// Kind is the value passed to GetInactiveRecords for this table.
            /// </summary>
            public ExtractionTable Kind;
            /// <summary>
            /// The defaults follow the common column names, and each table overrides them. A null
            /// value means the table has no such column, and Insert leaves it out.
            /// </summary>
            public string Name, Id, Patient = "Patient_ID", Created = "Stamp_Created_DateTime", Updated = "Stamp_DateTime", Columns = "", Values = "";
            /// <summary>
            /// This is the parent table whose row must exist first. Its id goes into this table's
            /// Patient column.
            /// </summary>
            public Table Via;
            public Func<IPracticeSoftwareContext, int> Maximum;
            /// <summary>
            /// Appointments, Visits and Services leave this null, so they are absent from the
            /// changed-id loop.
            /// </summary>
            public ChangedIDs Changed;
        }

        /// <summary>
        /// A patient row has no patient or created column, so only its id and Stamp_DateTime vary.
        /// The fixed gender, ATSI and status values fill the remaining columns.
        /// </summary>
        private static readonly Table Patients = new Table { Kind = ExtractionTable.Patient, Name = "CM_PATIENT", Id = "PATIENT_ID", Patient = null, Created = null,
            Columns = ", [GENDER_CODE], [ATSI], [STATUS_CODE]", Values = ", 'F', 0, 'A'", Maximum = c => c.GetMaximumPatientID(), Changed = (c, l, o, p) => c.GetChangedPatientIDs(l, o, p) };
        /// <summary>
        /// The opt-out list `o` is dropped here, because the staff call takes only the last id and
        /// the poll time.
        /// </summary>
        private static readonly Table Staff = new Table { Kind = ExtractionTable.Staff, Name = "CM_RESOURCE", Id = "RESOURCE_ID", Patient = null, Created = null,
            Columns = ", [MD_STATUS], [NAME], [RESOURCE_CODE]", Values = ", 'A', 'Staff', 'U'", Maximum = c => c.GetMaximumStaffID(), Changed = (c, l, o, p) => c.GetChangedStaffIDs(l, p) };
        /// <summary>
        /// The appointment date is written to `When`, and there is no update column.
        /// </summary>
        private static readonly Table Appointments = new Table { Kind = ExtractionTable.AppointmentDate, Name = "APPT", Id = "APPTID", Patient = "PatientID", Created = "When", Updated = null,
            Maximum = c => c.GetMaximumAppointmentDateID() };
        private static readonly Table VisitReasons = new Table { Kind = ExtractionTable.VisitReasons, Name = "MD_Diagnosis", Id = "Diagnosis_ID",
            Maximum = c => c.GetMaximumVisitReasonID(), Changed = (c, l, o, p) => c.GetChangedVisitReasonIDs(l, o, p) };
        private static readonly Table Histories = new Table { Kind = ExtractionTable.SocialHistory, Name = "MD_History", Id = "History_ID",
            Maximum = c => c.GetMaximumClinicalHistoryID(), Changed = (c, l, o, p) => c.GetChangedClinicalHistoryIDs(l, o, p) };
        private static readonly Table Immunisations = new Table { Kind = ExtractionTable.Immunisations, Name = "MD_Immunisation", Id = "Immunisation_ID",
            Maximum = c => c.GetMaximumImmunisationID(), Changed = (c, l, o, p) => c.GetChangedImmunisationIDs(l, o, p) };
        private static readonly Table Observations = new Table { Kind = ExtractionTable.Observations, Name = "MD_MEASURE", Id = "Measure_ID",
            Maximum = c => c.GetMaximumObservationID(), Changed = (c, l, o, p) => c.GetChangedObservationIDs(l, o, p) };
        private static readonly Table Consultations = new Table { Kind = ExtractionTable.Consultations, Name = "MD_Progress", Id = "PROGRESS_ID", Patient = "PATIENT_ID",
            Created = "STAMP_CREATED_DATETIME", Updated = "STAMP_DATETIME", Maximum = c => c.GetMaximumConsultationID(), Changed = (c, l, o, p) => c.GetChangedConsultationIDs(l, o, p) };
        private static readonly Table PathologyRequests = new Table { Kind = ExtractionTable.PathologyRequests, Name = "MD_Pathology", Id = "Pathology_ID",
            Maximum = c => c.GetMaximumPathologyRequestID(), Changed = (c, l, o, p) => c.GetChangedPathologyRequestIDs(l, o, p) };
        /// <summary>
        /// A result's owner column is Pathology_ID, the id of its request, so Via creates that
        /// request first.
        /// </summary>
        private static readonly Table PathologyResults = new Table { Kind = ExtractionTable.PathologyResults, Name = "MD_Pathology_Atom", Id = "Pathology_Atom_ID", Patient = "Pathology_ID",
            Via = PathologyRequests, Maximum = c => c.GetMaximumPathologyResultID(), Changed = (c, l, o, p) => c.GetChangedPathologyResultIDs(l, o, p) };
        private static readonly Table Lifestyles = new Table { Kind = ExtractionTable.PatientLifestyles, Name = "MD_Patient_Clinical", Id = "Patient_Clinical_ID",
            Maximum = c => c.GetMaximumSmokingAlcoholRecordID(), Changed = (c, l, o, p) => c.GetChangedPatientLifestyleIDs(l, o, p) };
        private static readonly Table Reactions = new Table { Kind = ExtractionTable.Allergies, Name = "MD_Reaction", Id = "Reaction_ID",
            Maximum = c => c.GetMaximumAllergicReactionRecordID(), Changed = (c, l, o, p) => c.GetChangedAllergicReactionIDs(l, o, p) };
        private static readonly Table Visits = new Table { Kind = ExtractionTable.PatientVisits, Name = "Visit", Id = "VisitRecordID", Patient = "PatientNo", Created = "VisitDate", Updated = null,
            Maximum = c => c.GetMaximumPatientVisitID() };
        /// <summary>
        /// Each service row points at a visit through VisitRecordID, so Insert writes a Visit row
        /// first.
        /// </summary>
        private static readonly Table Services = new Table { Kind = ExtractionTable.MBSBilled, Name = "Service", Id = "ServRecID", Patient = "VisitRecordID", Created = "DTS", Updated = null,
            Via = Visits, Maximum = c => c.GetMaximumMBSBilledRecordID() };
        /// <summary>
        /// Documents use Stamp_Created_Date, not the default Stamp_Created_DateTime.
        /// </summary>
        private static readonly Table Documents = new Table { Kind = ExtractionTable.Documents, Name = "MD_Document", Id = "Document_ID", Created = "Stamp_Created_Date",
            Maximum = c => c.GetMaximumDocumentID(), Changed = (c, l, o, p) => c.GetChangedDocumentIDs(l, o, p) };
        /// <summary>
        /// DRUG_NO and STAMP_USER_ID get the fixed value 1.
        /// </summary>
        private static readonly Table Medications = new Table { Kind = ExtractionTable.Medications, Name = "MD_RX", Id = "RX_ID", Patient = "PATIENT_ID",
            Columns = ", [DRUG_NO], [STAMP_USER_ID]", Values = ", 1, 1", Maximum = c => c.GetMaximumMedicationID(), Changed = (c, l, o, p) => c.GetChangedMedicationIDs(l, o, p) };
        private static readonly Table Pregnancies = new Table { Kind = ExtractionTable.Pregnancies, Name = "MD_Pregnancy", Id = "Pregnancy_ID",
            Maximum = c => c.GetMaximumPregnancyID(), Changed = (c, l, o, p) => c.GetChangedPregnancyIDs(l, o, p) };
        private static readonly Table Prescriptions = new Table { Kind = ExtractionTable.Prescriptions, Name = "MD_Prescription", Id = "Prescription_ID",
            Maximum = c => c.GetMaximumPrescriptionID(), Changed = (c, l, o, p) => c.GetChangedPrescriptionIDs(l, o, p) };
        private static readonly Table PapSmears = new Table { Kind = ExtractionTable.PapSmears, Name = "MD_Pap_Smear", Id = "Pap_Smear_ID",
            Maximum = c => c.GetMaximumPapSmearID(), Changed = (c, l, o, p) => c.GetChangedPapSmearIDs(l, o, p) };
        /// <summary>
        /// Births are owned through Child_ID instead of Patient_ID.
        /// </summary>
        private static readonly Table Births = new Table { Kind = ExtractionTable.Births, Name = "MD_Pregnancy_Outcome", Id = "Pregnancy_Outcome_ID", Patient = "Child_ID",
            Maximum = c => c.GetMaximumBirthID(), Changed = (c, l, o, p) => c.GetChangedBirthIDs(l, o, p) };

        #endregion
    }
}
