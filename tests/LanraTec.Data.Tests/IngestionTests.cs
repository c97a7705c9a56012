/*
 * Tests InsertExtractedData, which stores one extraction batch for a practice, and the
 * per-practice delete calls. A batch carries lists of records per type that name patients, staff,
 * visits, requests and pregnancies by their extracted IDs; the asserts show these IDs replaced by
 * the stored rows' IDs, plus the returned checkpoint IDs, per-table timings and counts, the
 * payload audit row, trigger rows and queued web-job messages. EmptyBatch and FullBatch build the
 * input, Stored and Pairs read the results straight from the database, and TakeMessages pulls this
 * practice's messages off the shared queue. Each test uses a new practice so rows and messages of
 * other tests can be told apart.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Threading;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Queue;
    using Xunit;

    /// <summary>
    /// Job 8: ingesting an extraction (every record type through its table-valued parameter, id
    /// remapping, counts, timings, payload audit, follow-ups and web-job messages) and the
    /// per-practice deletes.
    /// </summary>
    public class IngestionTests
    {
        private const int BestPracticeID = 1;
        private const int MedicalDirectorID = 2;
        /// <summary>
        /// One fixed timestamp for every record, which stays within the SQL DateTime range.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2024, 2, 3, 4, 5, 6);

        public IngestionTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void BatchOfEveryTypeIsStoredRemappedCountedAndQueued()
        {
            int practiceId = NewPractice(MedicalDirectorID);
            // An audited practice gets its payload body stored; the unaudited test below shows
            // only the sizes are kept otherwise.
            TestDb.Execute(TestDb.Api, "UPDATE [dbo].[Practice] SET [AuditExtract] = 1 WHERE [PracticeID] = @p0", practiceId);
            var model = FullBatch();
            model.Errors.Add("Extractor warning");
            model.ExtractPollingPeriod = 15;
            model.ExtractRecordCount = 500;
            // Stored as NumberOfRecordsExtracted; the batch actually holds 28 records, which is
            // the processed count asserted below.
            model.NumberOfRecords = 30;
            model.LocalDatabaseProcessingTime = TimeSpan.FromSeconds(4);
            model.ExtractProcessingTime = TimeSpan.FromSeconds(5);
            // MedicationCount 9 shows up as InitialRecordCount of table 12 in the assert further
            // down.
            model.InitialRecordCounts = new ExtractInitialRecordCountModel { PatientCount = 2, MedicationCount = 9 };

            ExtractPayloadModel result;
            using (var api = new ApiContext())
            {
                // The 2 is the last patient ID, "zipped" (6 characters) and the 10-character JSON
                // give the compressed and uncompressed sizes, and the three timespans become the
                // compression, transfer and decompression times.
                result = api.InsertExtractedData(model, practiceId, 2, "zipped", "{\"json\":1}", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(3), DateTime.Now);
            }

            // Every record is stored, so the message is a single line; the batch's own error goes
            // to the payload audit row, not here.
            Assert.StartsWith("Inserted 28 records in ", result.Message);
            Assert.DoesNotContain("\n", result.Message);
            // Each checkpoint is the highest extracted ID of its type in the batch, e.g.
            // consultations 61 and 62 give 62, MBS records 101 and 103 give 103, and births 201
            // and 202 give 202.
            Assert.Equal(new[] { 2, 8, 31, 41, 51, 62, 71, 81, 92, 103, 115, 121, 131, 142, 151, 161, 171, 181, 191, 202 }, Checkpoints(result));

            // Stored rows keep the extracted ID in their own column and get a new ID; these are
            // the new IDs of patients 1 and 2 and staff 7 and 8.
            int p1 = Stored(practiceId, "Patient", "PatientID", 1, "ID"), p2 = Stored(practiceId, "Patient", "PatientID", 2, "ID");
            int s7 = Stored(practiceId, "Staff", "StaffID", 7, "ID"), s8 = Stored(practiceId, "Staff", "StaffID", 8, "ID");
            // Patient 1 was sent with OptOut set, which is stored as PracticeSoftwareOptOut.
            Assert.True((bool)TestDb.Scalar(TestDb.Api, "SELECT [PracticeSoftwareOptOut] FROM [PS].[Patient] WHERE [ID] = @p0", p1));
            // Matches the 2 passed to the call; the next test shows this value comes from the
            // argument even when the batch has no patients.
            Assert.Equal(2, (int)TestDb.Scalar(TestDb.Api, "SELECT [MaxPatientID] FROM [dbo].[Practice] WHERE [PracticeID] = @p0", practiceId));

            // Each entry: table, extracted-ID column, extracted ID, and the stored patient and
            // staff IDs that the batch's patient and staff IDs must map to.
            var patientAndStaff = new[]
            {
                Tuple.Create("AllergicReaction", "AllergicReactionID", 31, p1, s7), Tuple.Create("AppointmentDate", "AppointmentDateID", 41, p2, s8),
                Tuple.Create("ClinicalHistory", "ClinicalHistoryID", 51, p2, s7), Tuple.Create("Consultation", "ConsultationID", 62, p1, s8),
                Tuple.Create("Immunisation", "ImmunisationID", 81, p2, s7), Tuple.Create("PatientVisit", "PatientVisitID", 92, p2, s8),
                Tuple.Create("Medication", "MedicationID", 115, p2, s7), Tuple.Create("Observation", "ObservationID", 121, p1, s8),
                Tuple.Create("PathologyRequest", "PathologyRequestID", 131, p1, s7), Tuple.Create("Prescription", "PrescriptionID", 171, p2, s8),
                Tuple.Create("VisitReason", "VisitReasonID", 181, p1, s7), Tuple.Create("PapSmear", "PapSmearID", 191, p2, s8),
            };
            // The extracted patient and staff IDs in every row must be replaced by the stored
            // rows' IDs.
            foreach (var row in patientAndStaff)
            {
                Assert.Equal(row.Item4, Stored(practiceId, row.Item1, row.Item2, row.Item3, "PatientID"));
                Assert.Equal(row.Item5, Stored(practiceId, row.Item1, row.Item2, row.Item3, "StaffID"));
            }
            // A document's CheckedByID is remapped to stored staff like a StaffID.
            Assert.Equal(p1, Stored(practiceId, "Document", "DocumentID", 71, "PatientID"));
            Assert.Equal(s8, Stored(practiceId, "Document", "DocumentID", 71, "CheckedByID"));
            Assert.Equal(p2, Stored(practiceId, "PatientLifestyle", "PatientLifestyleID", 151, "PatientID"));
            Assert.Equal(p2, Stored(practiceId, "Pregnancy", "PregnancyID", 161, "PatientID"));
            // MBS records point at the stored visit through the extracted visit ID, e.g. record
            // 101 sent with visit 91 ends up with visit 91's new row ID.
            Assert.Equal(Stored(practiceId, "PatientVisit", "PatientVisitID", 91, "ID"), Stored(practiceId, "MBSBilledRecord", "MBSBilledRecordID", 101, "PatientVisitID"));
            Assert.Equal(Stored(practiceId, "PatientVisit", "PatientVisitID", 92, "ID"), Stored(practiceId, "MBSBilledRecord", "MBSBilledRecordID", 103, "PatientVisitID"));
            Assert.Equal(Stored(practiceId, "PathologyRequest", "PathologyRequestID", 131, "ID"), Stored(practiceId, "PathologyResult", "PathologyResultID", 142, "PathologyRequestID"));
            Assert.Equal(Stored(practiceId, "Pregnancy", "PregnancyID", 161, "ID"), Stored(practiceId, "Birth", "BirthID", 202, "PregnancyID"));
            Assert.Equal(p2, Stored(practiceId, "Birth", "BirthID", 202, "PatientID"));
            // The stored column is spelled Resultname; result 141 keeps the name sent.
            Assert.Equal("HbA1c", TestDb.Scalar(TestDb.Api, "SELECT [Resultname] FROM [PS].[PathologyResult] WHERE [PracticeID] = @p0 AND [PathologyResultID] = 141", practiceId));
            // The model's ProvisionDiagnosis is stored as ProvisionalDiagnosis.
            Assert.True((bool)TestDb.Scalar(TestDb.Api, "SELECT [ProvisionalDiagnosis] FROM [PS].[ClinicalHistory] WHERE [PracticeID] = @p0", practiceId));

            // One timing row per type with its record count; counts for every type but appointment dates.
            Assert.Equal("1|2,2|2,3|1,4|2,5|1,6|1,7|1,8|2,9|1,10|1,11|2,12|2,13|1,14|2,15|1,16|1,17|1,18|1,19|1,20|2",
                Pairs("SELECT [ExtractionTableID], [NumberOfRecords] FROM [AUDIT].[PracticeExtractionTiming] WHERE [PracticeID] = @p0 ORDER BY [ExtractionTableID]", practiceId));
            Assert.Equal("1|2,2|2,3|1,4|2,5|1,7|1,8|2,9|1,10|1,11|2,12|2,13|1,14|2,15|1,16|1,17|1,18|1,19|1,20|2",
                Pairs("SELECT [ExtractionTableID], [CurrentRecordCount] FROM [API].[PracticeRecordCount] WHERE [PracticeID] = @p0 ORDER BY [ExtractionTableID]", practiceId));
            // Only the medication count was given, and it lands on table 12.
            Assert.Equal(9, (int)TestDb.Scalar(TestDb.Api, "SELECT [InitialRecordCount] FROM [API].[PracticeRecordCount] WHERE [PracticeID] = @p0 AND [ExtractionTableID] = 12", practiceId));
            // 6 and 10 are the lengths of the compressed and JSON strings; 30 was reported by the
            // extractor and 28 processed; TimeSpan columns read back as hh:mm:ss.
            Assert.Equal("zipped|Extractor warning|15|500|00:00:04|00:00:05|00:00:01|00:00:02|00:00:03|30|28|6|10", Pairs(
                "SELECT [PayloadJson], [Errors], [ExtractPollingPeriod], [ExtractRecordCount], [LocalDatabaseProcessingTime], [ExtractionProcessingTime], [CompressionTime], " +
                "[TransferTime], [DecompressionTime], [NumberOfRecordsExtracted], [NumberOfRecordsProcessed], [CompressedSize], [UnCompressedSize] " +
                "FROM [AUDIT].[PracticeExtractionPayload] WHERE [PracticeID] = @p0", practiceId));
            // Both stored patients get a trigger row.
            Assert.Equal(p1 + "," + p2, Pairs("SELECT [PatientID] FROM [API].[ACGTriggerDetail] WHERE [PracticeID] = @p0 ORDER BY [PatientID]", practiceId));

            // UpdateAlerts names the practice then its patients joined by "_"; p1's two
            // consultations give one message, while the visits give one per patient.
            var expected = new[]
            {
                "UpdateAlerts " + practiceId + "," + p1 + "_" + p2,
                "UpdatePatientFromAllergicReaction " + p1,
                "UpdatePatientFromConsultation " + p1,
                "UpdatePatientFromPatientVisit " + p1,
                "UpdatePatientFromPatientVisit " + p2,
            };
            // Both sides are sorted ordinally because some messages are queued on background tasks
            // and arrive in no fixed order.
            Assert.Equal(expected.OrderBy(m => m, StringComparer.Ordinal), TakeMessages(practiceId, new[] { p1, p2 }, expected.Length).OrderBy(m => m, StringComparer.Ordinal));
        }

        [Fact]
        public void TypesAbsentFromTheBatchKeepTheirCheckpointFromTheDatabase()
        {
            int practiceId = NewPractice(BestPracticeID);
            // The first batch stores immunisation 83; the second holds only staff, so every other
            // type is absent from it.
            var first = EmptyBatch();
            first.Patients.Add(new ExtractPatientModel { ID = 1, EID = "E1", Created = Created });
            first.Staff.Add(new ExtractStaffModel { ID = 7, Created = Created });
            first.Staff.Add(new ExtractStaffModel { ID = 8, Created = Created });
            first.Immunisations.Add(new ExtractImmunisationModel { ID = 83, PatientID = 1, StaffID = 7, Created = Created });
            var second = EmptyBatch();
            second.Staff.Add(new ExtractStaffModel { ID = 9, Created = Created });

            using (var api = new ApiContext())
            {
                api.InsertExtractedData(first, practiceId, 0, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);
                var result = api.InsertExtractedData(second, practiceId, 40, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);

                // 40 comes from the last patient ID argument, 9 from the batch, 83 from what the
                // first call stored, and medications stay 0 because none was ever stored.
                Assert.Equal(40, result.LastPatientID);
                Assert.Equal(9, result.LastStaffID);
                Assert.Equal(83, result.LastImmunisationID);
                Assert.Equal(0, result.LastMedicationID);
                Assert.Equal(40, (int)TestDb.Scalar(TestDb.Api, "SELECT [MaxPatientID] FROM [dbo].[Practice] WHERE [PracticeID] = @p0", practiceId));
            }
        }

        [Fact]
        public void PayloadBodyIsStoredOnlyForAuditedPracticesButItsSizesAlways()
        {
            int practiceId = NewPractice(BestPracticeID);
            using (var api = new ApiContext())
            {
                api.InsertExtractedData(EmptyBatch(), practiceId, 0, "zipped", "{\"json\":1}", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);
            }
            // Not audited, so PayloadJson and Errors read back empty (Pairs turns NULL into ""),
            // but the sizes 6 and 10 are still stored.
            Assert.Equal("||6|10", Pairs("SELECT [PayloadJson], [Errors], [CompressedSize], [UnCompressedSize] FROM [AUDIT].[PracticeExtractionPayload] WHERE [PracticeID] = @p0", practiceId));
        }

        [Fact]
        public void UnknownOrDeletedPracticeIsRefusedBeforeAnythingIsStored()
        {
            int deleted = NewPractice(BestPracticeID);
            // A practice flagged IsDeleted is refused in the same way as one with no row.
            TestDb.Execute(TestDb.Api, "UPDATE [dbo].[Practice] SET [IsDeleted] = 1 WHERE [PracticeID] = @p0", deleted);
            int unknown = int.MaxValue - TestDb.Unique();

            using (var api = new ApiContext())
            {
                foreach (int practiceId in new[] { unknown, deleted })
                {
                    var batch = EmptyBatch();
                    batch.Patients.Add(new ExtractPatientModel { ID = 1, EID = "E1", Created = Created });
                    var error = Assert.Throws<Exception>(() => api.InsertExtractedData(batch, practiceId, 1, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now));
                    Assert.Contains("Practice not found or not active for ID " + practiceId, error.Message);
                    // Nothing is stored for the refused practice, not even the patient in the
                    // batch.
                    Assert.Equal(0, (int)TestDb.Scalar(TestDb.Api, "SELECT COUNT(*) FROM [PS].[Patient] WHERE [PracticeID] = @p0", practiceId));
                }
            }
        }

        [Fact]
        public void ErrorsAreCollectedPerTypeWhileTheOtherTypesAreStored()
        {
            int practiceId = NewPractice(BestPracticeID);
            var batch = EmptyBatch();
            batch.Patients.Add(new ExtractPatientModel { ID = 1, EID = "E1", Created = Created });
            batch.Staff.Add(new ExtractStaffModel { ID = 7, Created = Created });
            batch.Medications.Add(new ExtractMedicationModel { ID = 111, PatientID = 1, StaffID = 7, Created = Created });
            batch.Medications.Add(new ExtractMedicationModel { ID = 112, PatientID = 99, StaffID = 7, Created = Created });
            // No document finds its patient, so the documents' call gets no rows.
            batch.Documents.Add(new ExtractDocumentModel { ID = 71, PatientID = 98, Created = Created });
            // A date before 1753 does not fit SqlDbType.DateTime: the observations' call fails.
            batch.Observations.Add(new ExtractObservationModel { ID = 121, PatientID = 1, StaffID = 7, Type = "BP", Created = DateTime.MinValue });

            ExtractPayloadModel result;
            using (var api = new ApiContext())
            {
                result = api.InsertExtractedData(batch, practiceId, 1, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);
            }

            var lines = result.Message.Split('\n');
            // Three records are stored: patient 1, staff 7 and medication 111.
            Assert.StartsWith("Inserted 3 records in ", lines[0]);
            // Error lines come after the count line, one per failing type, in the order asserted
            // here.
            Assert.Equal("ProcessExtractedDocumentsViaBulkInsert - could not find a patient with id 98", lines[1]);
            Assert.Equal("ProcessExtractedMedicationsViaBulkInsert - could not find a patient with id 99", lines[2]);
            Assert.StartsWith("ProcessExtractedObservationsViaBulkInsert: Error occurred - ", lines[3]);
            Assert.Equal(5, lines.Length);
            // The document and medication checkpoints still reach 71 and 112 though those rows
            // were not stored; the failed observations' call leaves its checkpoint at 0.
            Assert.Equal(71, result.LastDocumentID);
            Assert.Equal(112, result.LastMedicationID);
            Assert.Equal(0, result.LastObservationID);
            // Records whose patient is not in the batch are not stored, and trigger nothing; the observation is not stored at all.
            int p1 = Stored(practiceId, "Patient", "PatientID", 1, "ID");
            // Only medication 111 is stored, with its patient and staff remapped.
            Assert.Equal(p1 + "|" + Stored(practiceId, "Staff", "StaffID", 7, "ID"), Pairs("SELECT [PatientID], [StaffID] FROM [PS].[Medication] WHERE [PracticeID] = @p0", practiceId));
            // Only the stored medication's patient gets a trigger row.
            Assert.Equal(p1.ToString(), Pairs("SELECT [PatientID] FROM [API].[ACGTriggerDetail] WHERE [PracticeID] = @p0", practiceId));
            Assert.Equal(0, (int)TestDb.Scalar(TestDb.Api, "SELECT (SELECT COUNT(*) FROM [PS].[Observation] WHERE [PracticeID] = @p0) + (SELECT COUNT(*) FROM [PS].[Document] WHERE [PracticeID] = @p0)", practiceId));
        }

        [Fact]
        public void FollowUpsDependOnTheTypesStoredAndTheAllergyMessagesOnThePackage()
        {
            int practiceId = NewPractice(BestPracticeID);
            var batch = EmptyBatch();
            batch.Patients.Add(new ExtractPatientModel { ID = 1, EID = "E1", Created = Created });
            batch.Staff.Add(new ExtractStaffModel { ID = 7, Created = Created });
            batch.AllergicReactions.Add(new ExtractAllergicReactionModel { ID = 31, PatientID = 1, StaffID = 7, Created = Created });
            batch.Consultations.Add(new ExtractConsultationModel { ID = 61, PatientID = 1, StaffID = 7, Created = Created });
            batch.Observations.Add(new ExtractObservationModel { ID = 121, PatientID = 1, StaffID = 7, Created = Created });

            using (var api = new ApiContext())
            {
                api.InsertExtractedData(batch, practiceId, 1, "", "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, DateTime.Now);
            }

            // Observations recalculate alerts but do not trigger risk grouping; a Best Practice
            // practice queues no allergy messages.
            int p1 = Stored(practiceId, "Patient", "PatientID", 1, "ID");
            // Listed in ordinal order already, so only the taken messages need sorting; no
            // AllergicReaction message appears for this package.
            var expected = new[] { "UpdateAlerts " + practiceId + "," + p1, "UpdatePatientFromConsultation " + p1 };
            Assert.Equal(expected, TakeMessages(practiceId, new[] { p1 }, expected.Length).OrderBy(m => m, StringComparer.Ordinal));
            // Allergic reaction, consultation and observation add no trigger row here, whereas a
            // stored medication did in the previous test.
            Assert.Equal(0, (int)TestDb.Scalar(TestDb.Api, "SELECT COUNT(*) FROM [API].[ACGTriggerDetail] WHERE [PracticeID] = @p0", practiceId));
        }

        [Fact]
        public void PerPracticeDeletesLeaveOtherPracticesRows()
        {
            int practiceId = NewPractice(BestPracticeID), other = NewPractice(BestPracticeID);
            // Practice IDs differ, so the same extracted IDs can exist under both practices.
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[AppointmentDate] ([PracticeID], [AppointmentDateID]) VALUES (@p0, 41), (@p0, 42), (@p1, 41)", practiceId, other);
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[MBSBilledRecord] ([PracticeID], [MBSBilledRecordID]) VALUES (@p0, 101), (@p0, 102), (@p1, 101)", practiceId, other);

            using (var api = new ApiContext())
            {
                // With a pool of one connection, a second call waits for the first call's connection.
                api.Database.Connection.ConnectionString = TestDb.Api + ";Max Pool Size=1;Connect Timeout=3;Application Name=Delete " + practiceId;
                // The second call gets a connection only if the first gave its connection back
                // within the three-second timeout.
                api.DeleteAppointmentDatesForPractice(practiceId);
                api.DeleteAppointmentDatesForPractice(practiceId);
                // Returns the number of rows removed: both of this practice's rows first, then
                // none.
                Assert.Equal(2, api.DeleteMBSBilledForPractice(practiceId));
                Assert.Equal(0, api.DeleteMBSBilledForPractice(practiceId));
            }

            // Both tables are empty for this practice and the other practice's single rows remain.
            Assert.Equal("0|0|1|1", Pairs("SELECT (SELECT COUNT(*) FROM [PS].[AppointmentDate] WHERE [PracticeID] = @p0), (SELECT COUNT(*) FROM [PS].[MBSBilledRecord] WHERE [PracticeID] = @p0), " +
                "(SELECT COUNT(*) FROM [PS].[AppointmentDate] WHERE [PracticeID] = @p1), (SELECT COUNT(*) FROM [PS].[MBSBilledRecord] WHERE [PracticeID] = @p1)", practiceId, other));
        }

        private static ExtractModel EmptyBatch()
        {
            // Every list is set and empty, so tests add only the types they need and the rest are
            // sent as empty.
            return new ExtractModel
            {
                Patients = new List<ExtractPatientModel>(), Staff = new List<ExtractStaffModel>(), AllergicReactions = new List<ExtractAllergicReactionModel>(),
                AppointmentDates = new List<ExtractAppointmentDateModel>(), ClinicalHistories = new List<ExtractClinicalHistoryModel>(),
                Consultations = new List<ExtractConsultationModel>(), Documents = new List<ExtractDocumentModel>(), Immunisations = new List<ExtractImmunisationModel>(),
                PatientVisits = new List<ExtractPatientVisitModel>(), MBSBilledRecords = new List<ExtractMBSBilledRecordModel>(), Medications = new List<ExtractMedicationModel>(),
                Observations = new List<ExtractObservationModel>(), PathologyRequests = new List<ExtractPathologyRequestModel>(), PathologyResults = new List<ExtractPathologyResultModel>(),
                PatientLifestyleRecords = new List<ExtractPatientLifestyleModel>(), Pregnancy = new List<ExtractPregnancyModel>(), Prescription = new List<ExtractPrescriptionModel>(),
                VisitReasons = new List<ExtractVisitReasonModel>(), PapSmears = new List<ExtractPapSmearModel>(), Births = new List<ExtractBirthModel>(), Errors = new List<string>(),
            };
        }

        /// <summary>Two patients (1, 2), two staff (7, 8) and rows of every other type referring to them.</summary>
        private static ExtractModel FullBatch()
        {
            // Extracted IDs are grouped by type in tens, so each checkpoint in the first test can
            // be traced to its type.
            return new ExtractModel
            {
                Patients = new List<ExtractPatientModel>
                {
                    new ExtractPatientModel { ID = 1, EID = "E1", UID = "U1", GenderCode = "F", StatusCode = "A", Created = Created, OptOut = true },
                    new ExtractPatientModel { ID = 2, EID = "E2", UID = "U2", GenderCode = "M", StatusCode = "A", Created = Created },
                },
                Staff = new List<ExtractStaffModel>
                {
                    new ExtractStaffModel { ID = 7, StatusCode = "A", IsDoctor = true, Created = Created },
                    new ExtractStaffModel { ID = 8, StatusCode = "A", Created = Created },
                },
                AllergicReactions = new List<ExtractAllergicReactionModel> { new ExtractAllergicReactionModel { ID = 31, PatientID = 1, StaffID = 7, AllergicTo = "Penicillin", Reaction = "Rash", Created = Created } },
                AppointmentDates = new List<ExtractAppointmentDateModel> { new ExtractAppointmentDateModel { ID = 41, PatientID = 2, StaffID = 8, AppointmentDate = Created, Location = "Room 1", Created = Created } },
                ClinicalHistories = new List<ExtractClinicalHistoryModel> { new ExtractClinicalHistoryModel { ID = 51, PatientID = 2, StaffID = 7, Reason = "Asthma", ProvisionDiagnosis = true, Created = Created } },
                Consultations = new List<ExtractConsultationModel>
                {
                    new ExtractConsultationModel { ID = 61, PatientID = 1, StaffID = 7, Date = Created, Created = Created },
                    new ExtractConsultationModel { ID = 62, PatientID = 1, StaffID = 8, Date = Created, Created = Created },
                },
                Documents = new List<ExtractDocumentModel> { new ExtractDocumentModel { ID = 71, PatientID = 1, Category = "Letter", CheckedByID = 8, Created = Created } },
                Immunisations = new List<ExtractImmunisationModel> { new ExtractImmunisationModel { ID = 81, PatientID = 2, StaffID = 7, VaccineName = "Flu", Created = Created } },
                PatientVisits = new List<ExtractPatientVisitModel>
                {
                    new ExtractPatientVisitModel { ID = 91, PatientID = 1, StaffID = 7, VisitDate = Created, Location = "Room 1", Created = Created },
                    new ExtractPatientVisitModel { ID = 92, PatientID = 2, StaffID = 8, VisitDate = Created, Location = "Room 2", Created = Created },
                },
                MBSBilledRecords = new List<ExtractMBSBilledRecordModel>
                {
                    new ExtractMBSBilledRecordModel { ID = 101, PatientVisitID = 91, MBSItem = 23, Created = Created },
                    new ExtractMBSBilledRecordModel { ID = 103, PatientVisitID = 92, MBSItem = 36, Created = Created },
                },
                Medications = new List<ExtractMedicationModel>
                {
                    new ExtractMedicationModel { ID = 111, PatientID = 1, StaffID = 7, Dose = "1 tab", Created = Created },
                    new ExtractMedicationModel { ID = 115, PatientID = 2, StaffID = 7, Dose = "2 tabs", Created = Created },
                },
                Observations = new List<ExtractObservationModel> { new ExtractObservationModel { ID = 121, PatientID = 1, StaffID = 8, Type = "BP", Measurement = "120/80", Created = Created } },
                PathologyRequests = new List<ExtractPathologyRequestModel> { new ExtractPathologyRequestModel { ID = 131, PatientID = 1, StaffID = 7, TestName = "HbA1c", Created = Created } },
                PathologyResults = new List<ExtractPathologyResultModel>
                {
                    new ExtractPathologyResultModel { ID = 141, PathologyRequestID = 131, ResultName = "HbA1c", Result = "6.1", Created = Created },
                    new ExtractPathologyResultModel { ID = 142, PathologyRequestID = 131, ResultName = "Glucose", Result = "5.2", Created = Created },
                },
                PatientLifestyleRecords = new List<ExtractPatientLifestyleModel> { new ExtractPatientLifestyleModel { ID = 151, PatientID = 2, LivesAlone = true, Created = Created } },
                Pregnancy = new List<ExtractPregnancyModel> { new ExtractPregnancyModel { ID = 161, PatientID = 2, EDC = Created, Created = Created } },
                Prescription = new List<ExtractPrescriptionModel> { new ExtractPrescriptionModel { ID = 171, PatientID = 2, StaffID = 8, DrugName = "Drug", Created = Created } },
                VisitReasons = new List<ExtractVisitReasonModel> { new ExtractVisitReasonModel { ID = 181, PatientID = 1, StaffID = 7, BPTermID = "T1", Reason = "Cough", Created = Created } },
                PapSmears = new List<ExtractPapSmearModel> { new ExtractPapSmearModel { ID = 191, PatientID = 2, StaffID = 8, HPV = true, Created = Created } },
                Births = new List<ExtractBirthModel>
                {
                    new ExtractBirthModel { ID = 201, PatientID = 2, PregnancyID = 161, Weight = 3200, Created = Created },
                    new ExtractBirthModel { ID = 202, PatientID = 2, PregnancyID = 161, Weight = 3100, Created = Created },
                },
                Errors = new List<string>(),
            };
        }

        private static int[] Checkpoints(ExtractPayloadModel r)
        {
            // The order matches the expected array in the first test.
            return new[]
            {
                r.LastPatientID, r.LastStaffID, r.LastAllergicReactionRecordID, r.LastAppointmentDateID, r.LastClinicalHistoryID,
                r.LastConsultationID, r.LastDocumentID, r.LastImmunisationID, r.LastPatientVisitID, r.LastMBSBilledRecordID,
                r.LastMedicationID, r.LastObservationID, r.LastPathologyRequestID, r.LastPathologyResultID, r.LastPatientLifestyleID,
                r.LastPregnancyID, r.LastPrescriptionID, r.LastVisitReasonID, r.LastPapSmearID, r.LastBirthID,
            };
        }

        /// <summary>One integer column of the practice's stored row with the given extracted ID.</summary>
        private static int Stored(int practiceId, string table, string idColumn, int extractedId, string column)
        {
            // Table and column names are built into the SQL text; only the practice and extracted
            // IDs are parameters.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api,
                "SELECT [" + column + "] FROM [PS].[" + table + "] WHERE [PracticeID] = @p0 AND [" + idColumn + "] = @p1", practiceId, extractedId));
        }

        /// <summary>The rows of a query as "a|b,c|d".</summary>
        private static string Pairs(string sql, params object[] values)
        {
            var rows = new List<string>();
            using (var con = new System.Data.SqlClient.SqlConnection(TestDb.Api))
            using (var command = new System.Data.SqlClient.SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind in order as @p0, @p1 and so on, as the queries in this file
                    // expect.
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                con.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each column is turned into text with Convert.ToString, so NULL becomes
                        // an empty string.
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(c => Convert.ToString(reader.GetValue(c)))));
                    }
                }
            }
            return string.Join(",", rows);
        }

        /// <summary>
        /// Takes this practice's messages off the web-job queue ("UpdateAlerts {practice},…", or a
        /// patient message naming one of its stored patients), waiting for the ones queued on
        /// background tasks; others' messages are shown again at once. Other runs scan the same
        /// queue, so a message may be gone or held by them for a moment.
        /// </summary>
        private static List<string> TakeMessages(int practiceId, int[] patientIds, int expected)
        {
            // A patient message matches on the whole text after its first space, e.g.
            // "UpdatePatientFromConsultation 57" gives " 57", which " 5" does not match.
            var ours = new HashSet<string>(patientIds.Select(id => " " + id));
            var queue = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["StorageConnectionString"])
                .CreateCloudQueueClient().GetQueueReference(ConfigurationManager.AppSettings["QueueName"]);
            queue.CreateIfNotExists();
            var taken = new List<string>();
            // Up to 50 scans 200 ms apart give background messages about ten seconds; it returns
            // early once the expected count is taken and returns whatever it has otherwise.
            for (int attempt = 0; attempt < 50 && taken.Count < expected; attempt++)
            {
                var others = new List<CloudQueueMessage>();
                try
                {
                    List<CloudQueueMessage> batch;
                    while ((batch = queue.GetMessages(32, TimeSpan.FromSeconds(30)).ToList()).Count > 0)
                    {
                        foreach (var message in batch)
                        {
                            string text = message.AsString;
                            // The trailing comma keeps practice 12 from matching messages of
                            // practice 123.
                            bool mine = text.StartsWith("UpdateAlerts " + practiceId + ",")
                                || (text.StartsWith("UpdatePatientFrom") && ours.Contains(text.Substring(text.IndexOf(' '))));
                            if (!mine) { others.Add(message); continue; }
                            taken.Add(text);
                            try { queue.DeleteMessage(message); }
                            catch (StorageException) { } // Azurite at times answers 404 for a message just received
                        }
                    }
                }
                finally
                {
                    // Runs in finally so others' messages become visible again even if a queue
                    // call throws.
                    foreach (var message in others)
                    {
                        try { queue.UpdateMessage(message, TimeSpan.Zero, MessageUpdateFields.Visibility); }
                        catch (StorageException) { } // taken by its owner meanwhile
                    }
                }
                if (taken.Count < expected) { Thread.Sleep(200); }
            }
            return taken;
        }

        /// <summary>A practice of its own PHN and post code on the given package; returns its ID.</summary>
        private static int NewPractice(int packageId)
        {
            string name = "Ingestion " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p0)", name);
            int phnId = (int)TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [dbo].[PHN] WHERE [PHNName] = @p0", name);
            // The modulo keeps the post code to at most four digits, e.g. 123456 gives "3456".
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES (@p0, @p1)", (TestDb.Unique() % 10000).ToString(), name);
            int postCodeId = (int)TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[PostCode] WHERE [Suburb] = @p0", name);
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                name, "I" + (TestDb.Unique() % 100000), phnId, packageId, postCodeId);
            return (int)TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name);
        }
    }
}
