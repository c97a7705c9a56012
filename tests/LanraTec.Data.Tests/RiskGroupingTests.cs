/*
 * Tests for the risk grouping (ACG) export and import through ApiContext. Each test either ingests
 * data or inserts it straight into the database. A list of trigger rows then names the practice
 * and patient to export, GetACGLatestFileData builds four input files from that list, and
 * InsertACGPatientTempData stores results coming back. Helpers build a fresh practice, patient,
 * pathology request and result keyed by TestDb.Unique values, so each test reads only its own rows
 * in the shared database. Only the first test goes through ingestion; the others hand
 * GetACGLatestFileData a trigger list made by Trigger.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Data.Api.Entities;
    using LanraTec.Models.Api;
    using Xunit;

    /// <summary>
    /// Job 19: risk grouping (ACG) — the trigger ingestion sets, the four input files, the import
    /// of the results.
    /// </summary>
    public class RiskGroupingTests
    {
        /// <summary>
        /// Full cycle: ingesting the batch sets the trigger, each file holds one row from this
        /// patient, building the files consumes the trigger rows, and a stored result is read back
        /// by SQL.
        /// </summary>
        [Fact]
        public void PatientsIngestedForAPracticeComeOutInTheInputFilesAndTheirResultsAreStored()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                // The prefix plus a number no other test of this run has taken keeps the UID
                // distinct, so the single-row assertions below can only match this patient.
                string uid = "U" + TestDb.Unique();
                var now = DateTime.Now;
                var batch = Batch();
                // IDs 11, 21, 31 and so on are the batch's own numbers, and child rows point at
                // patient 11 and staff 21 by them. The pathology result points at request 61, and
                // the file assertions need ingestion to join the rows on these numbers.
                batch.Patients.Add(new ExtractPatientModel { ID = 11, EID = "E" + uid, UID = uid, GenderCode = "F", StatusCode = "A", Created = now });
                batch.Staff.Add(new ExtractStaffModel { ID = 21, IsDoctor = true, Created = now });
                // This single visit is what the outpatient_visit_count of 1 checked below counts.
                batch.PatientVisits.Add(new ExtractPatientVisitModel { ID = 31, PatientID = 11, StaffID = 21, VisitDate = new DateTime(2024, 3, 4), Created = now });
                batch.VisitReasons.Add(new ExtractVisitReasonModel { ID = 41, PatientID = 11, StaffID = 21, VisitDate = new DateTime(2024, 3, 4), BPTermID = "2345", Created = now });
                batch.Medications.Add(new ExtractMedicationModel { ID = 51, PatientID = 11, StaffID = 21, DrugNumber = 777, LastDate = new DateTime(2024, 3, 5), Created = now });
                batch.PathologyRequests.Add(new ExtractPathologyRequestModel { ID = 61, PatientID = 11, StaffID = 21, Created = now });
                batch.PathologyResults.Add(new ExtractPathologyResultModel { ID = 71, PathologyRequestID = 61, LOINC = "4548-4", Result = "7.5", Date = new DateTime(2024, 3, 6), Created = now });
                // Ingesting under practiceId is what the next assertions expect to raise the ACG
                // trigger and add a trigger detail row for this practice.
                api.InsertExtractedData(batch, practiceId, 11, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, now);

                // UpdateRequired covers the whole database, so it only shows some practice needs
                // an update; the filtered detail query checks this one.
                Assert.True(api.GetACGTrigger().UpdateRequired);
                var trigger = api.GetACGTriggerDetail().Where(d => d.PracticeID == practiceId).ToList();
                Assert.Single(trigger);

                // Only this practice's trigger rows are passed, so rows left by other tests cannot
                // enter the files.
                var files = api.GetACGLatestFileData(trigger);

                var patient = Assert.Single(files.File1Data);
                Assert.Equal(uid, patient.patient_id);
                // line_of_business carries the practice ID, compared as an int here; the result
                // model going back in takes it as a string.
                Assert.Equal(practiceId, patient.line_of_business);
                Assert.Equal(1, patient.outpatient_visit_count);
                Assert.Equal("F", patient.sex);
                // The visit reason's BPTermID comes out as the first diagnosis code, and drug
                // number 777 comes out as the text "777" in rx_cd.
                Assert.Equal("2345", Assert.Single(files.File2Data).dx_cd_1);
                Assert.Equal("777", Assert.Single(files.File3Data).rx_cd);
                var lab = Assert.Single(files.File4Data);
                Assert.Equal("4548-4", lab.lab_code);
                // The result text "7.5" is expected to come out parsed as the decimal 7.5.
                Assert.Equal(7.5m, lab.lab_result_value);
                // Building the files is expected to remove the trigger rows it was handed.
                Assert.DoesNotContain(api.GetACGTriggerDetail(), d => d.PracticeID == practiceId);

                var result = new ACGPatientTempDataModel { patient_id = uid, line_of_business = practiceId.ToString(), resource_utilization_band = "3" };
                // A return of 0 marks a successful import; the failed import test expects 7.
                Assert.Equal(0, api.InsertACGPatientTempData(new List<ACGPatientTempDataModel> { result }));
                Assert.Equal("3", TestDb.Scalar(TestDb.Api,
                    "SELECT [resource_utilization_band] FROM [PS].[ACGPatientTempData] WHERE [patient_id] = @p0 AND [line_of_business] = @p1",
                    uid, practiceId.ToString()));
            }
        }

        /// <summary>
        /// Rows are inserted by SQL with NULLs. The medication's NULL staff should come out as
        /// provider_id 0, and the result texts "&lt;5" and "positive" should be left out of file 4.
        /// </summary>
        [Fact]
        public void MissingNumbersComeOutAsZeroAndResultsThatAreNoNumberAreLeftOut()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int patientId = NewPatient(practiceId, out string uid);
                // PatientID takes the platform row ID from NewPatient, while MedicationID 1 is the
                // row's own number; StaffID and Quantity are NULL.
                TestDb.Execute(TestDb.Api,
                    "INSERT INTO [PS].[Medication] ([PracticeID], [MedicationID], [PatientID], [StaffID], [DrugNumber], [Quantity]) VALUES (@p0, 1, @p1, NULL, 12, NULL)",
                    practiceId, patientId);
                // A null staffId gives the request no staff, which is the source of the
                // provider_id checked below.
                int requestId = NewPathologyRequest(practiceId, patientId, null);
                NewPathologyResult(practiceId, requestId, "<5");
                NewPathologyResult(practiceId, requestId, "positive");

                // Trigger inserts the detail row itself, since these rows never went through
                // ingestion.
                var files = api.GetACGLatestFileData(Trigger(practiceId, patientId));

                Assert.Equal(0, Assert.Single(files.File3Data).provider_id);
                // Neither result text parses as a number, so file 4 is empty although two result
                // rows exist.
                Assert.Empty(files.File4Data);
            }
        }

        /// <summary>
        /// Covers a patient with no visits, reasons or medications but one lab result: files 2 and
        /// 3 come back empty and file 4 still holds that lab row.
        /// </summary>
        [Fact]
        public void AnEmptyResultSetKeepsTheLaterSetsInTheirOwnFiles()
        {
            using (var api = new ApiContext())
            {
                int practiceId = NewPractice();
                int patientId = NewPatient(practiceId, out string uid);
                // The request's staff 5 is what lab.provider_id should show; "6.1" parses, so the
                // row is kept.
                NewPathologyResult(practiceId, NewPathologyRequest(practiceId, patientId, 5), "6.1");

                var files = api.GetACGLatestFileData(Trigger(practiceId, patientId));

                // The patient is still listed in file 1 with a visit count of 0.
                Assert.Equal(0, Assert.Single(files.File1Data).outpatient_visit_count);
                Assert.Empty(files.File2Data);
                Assert.Empty(files.File3Data);
                var lab = Assert.Single(files.File4Data);
                Assert.Equal(uid, lab.patient_id);
                Assert.Equal(5, lab.provider_id);
            }
        }

        /// <summary>
        /// An empty trigger list must still give four file lists; Assert.Empty throws on null, so
        /// each must exist and be empty.
        /// </summary>
        [Fact]
        public void AnEmptyTriggerListGivesFourEmptyFiles()
        {
            using (var api = new ApiContext())
            {
                var files = api.GetACGLatestFileData(new List<ACGTriggerDetail>());

                Assert.Empty(files.File1Data);
                Assert.Empty(files.File2Data);
                Assert.Empty(files.File3Data);
                Assert.Empty(files.File4Data);
            }
        }

        /// <summary>
        /// One row has a null patient_id: the whole import returns 7 and the valid row is not kept
        /// either.
        /// </summary>
        [Fact]
        public void AFailedImportReturnsStatus7AndStoresNothing()
        {
            using (var api = new ApiContext())
            {
                string uid = "U" + TestDb.Unique();
                var rows = new List<ACGPatientTempDataModel>
                {
                    new ACGPatientTempDataModel { patient_id = uid, line_of_business = "1" },
                    new ACGPatientTempDataModel { patient_id = null, line_of_business = "1" }
                };

                Assert.Equal(7, api.InsertACGPatientTempData(rows));
                // Counting rows for the valid row's uid proves nothing from the failed call was
                // stored.
                Assert.Equal(0, Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT COUNT(*) FROM [PS].[ACGPatientTempData] WHERE [patient_id] = @p0", uid)));
                // An empty list also returns 7.
                Assert.Equal(7, api.InsertACGPatientTempData(new List<ACGPatientTempDataModel>()));
            }
        }

        /// <summary>
        /// Every set on the batch starts as an empty list, so the sets a test leaves unfilled are
        /// empty rather than null.
        /// </summary>
        private static ExtractModel Batch()
        {
            return new ExtractModel
            {
                Patients = new List<ExtractPatientModel>(),
                Staff = new List<ExtractStaffModel>(),
                AllergicReactions = new List<ExtractAllergicReactionModel>(),
                AppointmentDates = new List<ExtractAppointmentDateModel>(),
                ClinicalHistories = new List<ExtractClinicalHistoryModel>(),
                Consultations = new List<ExtractConsultationModel>(),
                Documents = new List<ExtractDocumentModel>(),
                Immunisations = new List<ExtractImmunisationModel>(),
                PatientVisits = new List<ExtractPatientVisitModel>(),
                MBSBilledRecords = new List<ExtractMBSBilledRecordModel>(),
                Medications = new List<ExtractMedicationModel>(),
                Observations = new List<ExtractObservationModel>(),
                PathologyRequests = new List<ExtractPathologyRequestModel>(),
                PathologyResults = new List<ExtractPathologyResultModel>(),
                PatientLifestyleRecords = new List<ExtractPatientLifestyleModel>(),
                Pregnancy = new List<ExtractPregnancyModel>(),
                Prescription = new List<ExtractPrescriptionModel>(),
                VisitReasons = new List<ExtractVisitReasonModel>(),
                PapSmears = new List<ExtractPapSmearModel>(),
                Births = new List<ExtractBirthModel>(),
                Errors = new List<string>()
            };
        }

        /// <summary>The patient's trigger row, made as ingestion makes it, as GetACGTriggerDetail reads it.</summary>
        private static List<ACGTriggerDetail> Trigger(int practiceId, int patientId)
        {
            // The row is inserted as ingestion would leave it, giving GetACGLatestFileData
            // something to consume.
            TestDb.Execute(TestDb.Api, "INSERT INTO [API].[ACGTriggerDetail] ([PracticeID], [PatientID]) VALUES (@p0, @p1)", practiceId, patientId);
            // The pair of fresh practice and patient IDs matches only this row, so its generated
            // ID is read back by them.
            int id = Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [API].[ACGTriggerDetail] WHERE [PracticeID] = @p0 AND [PatientID] = @p1", practiceId, patientId));
            return new List<ACGTriggerDetail> { new ACGTriggerDetail { ID = id, PracticeID = practiceId, PatientID = patientId } };
        }

        /// <summary>
        /// Builds a PHN, a postcode and a practice that all share one unique name. The
        /// INSERT…SELECT finds the PHN and postcode just made by that name, and PracticeSoftwareID
        /// is fixed at 1.
        /// </summary>
        private static int NewPractice()
        {
            string name = "ACG " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, Guid.NewGuid().ToString());
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES ('2000', @p0)", name);
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'A', [ID], 1, (SELECT [ID] FROM [Ref].[PostCode] WHERE [Suburb] = @p0) FROM [dbo].[PHN] WHERE [PHNName] = @p0", name);
            // The generated PracticeID is found by the unique organisation name.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }

        /// <summary>A patient as ingestion stores it (no sex recorded); returns its platform ID.</summary>
        private static int NewPatient(int practiceId, out string uid)
        {
            // The UID and the patient's own number both come from Unique. The returned value is
            // the platform row ID, which Trigger and the other helpers take as patientId.
            uid = "U" + TestDb.Unique();
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [PS].[Patient] ([PracticeID], [PatientID], [UID], [StatusCode]) VALUES (@p0, @p1, @p2, 'A')",
                practiceId, TestDb.Unique(), uid);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [PS].[Patient] WHERE [PracticeID] = @p0 AND [UID] = @p1", practiceId, uid));
        }

        private static int NewPathologyRequest(int practiceId, int patientId, int? staffId)
        {
            // A unique request number lets the lookup below find only this row.
            int original = TestDb.Unique();
            // With a null staffId the parameter carries DBNull; the CAST makes the inserted value
            // an int in either case.
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [PS].[PathologyRequest] ([PracticeID], [PatientID], [PathologyRequestID], [StaffID]) VALUES (@p0, @p1, @p2, CAST(@p3 AS int))",
                practiceId, patientId, original, staffId);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [PS].[PathologyRequest] WHERE [PracticeID] = @p0 AND [PathologyRequestID] = @p1", practiceId, original));
        }

        private static void NewPathologyResult(int practiceId, int requestId, string result)
        {
            // LOINC and date are fixed; only the result text varies, since that is what the tests
            // check.
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [PS].[PathologyResult] ([PracticeID], [PathologyResultID], [PathologyRequestID], [LOINC], [Result], [Date]) VALUES (@p0, @p1, @p2, '2345-7', @p3, '2024-05-06')",
                practiceId, TestDb.Unique(), requestId, result);
        }
    }
}
