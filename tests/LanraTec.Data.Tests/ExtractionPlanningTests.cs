/*
 * Tests the ApiContext calls that plan an extraction against the shared test databases: which
 * queries a practice gets, its schedule and stopped flag, the initial-extract details and
 * completion check, and its status, last run and message handling. Each test makes its own
 * practice with NewPractice and finds its rows again by that practice's ID or a TestDb.Unique
 * value, so rows left by other tests do not disturb it. Queries from GetSQLQueries are run on a
 * practice software database through PracticeSoftwareContext to check the column mapping end to
 * end. Messages queued for the web job are checked with TakeMessage, which reads the shared
 * storage queue.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Threading;
    using LanraTec.Data.Api;
    using LanraTec.Data.PracticeSoftware;
    using LanraTec.Models.Api;
    using LanraTec.Models.Enumerations;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Queue;
    using Xunit;

    /// <summary>
    /// Job 7: planning an extraction (the extraction queries, a practice's schedule, stopped flag,
    /// initial-extract check, message handling, last extraction, status, database date).
    /// </summary>
    public class ExtractionPlanningTests
    {
        /// <summary>
        /// Package IDs used as the practice's PracticeSoftwareID; the tests pair 1 with the "best
        /// practice" database and 2 with the "medical director" one.
        /// </summary>
        private const int BestPracticeID = 1;
        private const int MedicalDirectorID = 2;

        public ExtractionPlanningTests()
        {
            // xUnit builds a new instance for each test, so the maps are registered before every
            // test.
            TestDb.RegisterMaps();
        }

        [Fact]
        public void QueryOfARequestedTableRunsOnThePracticeDatabaseAndGivesItsModels()
        {
            int practiceId = NewPractice(BestPracticeID);
            // The record is picked out again by this ID below, so other CurrentRX rows in the
            // shared database do not affect the asserts.
            int recordId = TestDb.Unique();
            var created = new DateTime(2024, 3, 4, 5, 6, 7);
            TestDb.Execute(TestDb.BestPractice,
                "INSERT INTO [dbo].[CurrentRX] ([RecordID], [ProductID], [DrugName], [InternalID], [CreatedBy], [Updated], [Frequency], [Created], [Dose], [Quantity]) " +
                "VALUES (@p0, 321, 'Drug', 77, 5, @p1, 3, @p1, '2 tabs', 60)", recordId, created);

            using (var api = new ApiContext())
            {
                // Only the Medications flag is set, so exactly one query comes back, for the
                // Medication table.
                var query = Assert.Single(api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practiceId, Medications = true }));
                Assert.Equal((int)ExtractionTable.Medication, query.TableID);

                using (var practice = PracticeSoftwareContext.Create("best practice", TestDb.BestPractice))
                {
                    // The query text runs on the practice software database and each row becomes
                    // the model for the table ID; the Cast fails if the rows are not medication
                    // models.
                    var medication = practice.ExecuteQueryToModel((ExtractionTable)query.TableID, query.Query)
                        .Cast<ExtractMedicationModel>().Single(m => m.ID == recordId);
                    // These asserts show the mapping: InternalID 77 becomes PatientID, CreatedBy 5
                    // StaffID, ProductID 321 DrugNumber, and Frequency 3 BPFrequency.
                    Assert.Equal(77, medication.PatientID);
                    Assert.Equal(5, medication.StaffID);
                    Assert.Equal(321, medication.DrugNumber);
                    Assert.Equal("2 tabs", medication.Dose);
                    Assert.Equal(60, medication.Quantity);
                    Assert.Equal(3, medication.BPFrequency);
                    Assert.Equal(created, medication.Created);
                }
            }
        }

        [Fact]
        public void IncludeFlagsAlsoBringTheTablesTheRequestedOnesReferTo()
        {
            int practiceId = NewPractice(BestPracticeID);
            using (var api = new ApiContext())
            {
                // Three flags give six table IDs, in ascending order, so the list holds tables
                // beyond the ones requested.
                var referring = api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practiceId, PathologyResults = true, MBSBilled = true, Births = true });
                Assert.Equal(new[] { 3, 4, 11, 14, 16, 20 }, referring.Select(q => q.TableID));

                // ExtractionRequired alone gives the two tables 1 and 2.
                var people = api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practiceId, ExtractionRequired = true });
                Assert.Equal(new[] { 1, 2 }, people.Select(q => q.TableID));

                // With no flag set, no query is returned.
                Assert.Empty(api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practiceId }));
            }
        }

        [Fact]
        public void MedicalDirectorPracticeGetsTheQueriesOfItsOwnDatabase()
        {
            int practiceId = NewPractice(MedicalDirectorID);
            int patientId = TestDb.Unique();
            TestDb.Execute(TestDb.MedicalDirector,
                "INSERT INTO [dbo].[CM_PATIENT] ([PATIENT_ID], [FIRST_NAME], [MIDDLE_NAME], [SURNAME], [GENDER_CODE], [ATSI], [STATUS_CODE], [Stamp_DateTime]) " +
                "VALUES (@p0, 'Ann', 'B', 'Cole', 'F', 2, 'A', @p1)", patientId, new DateTime(2024, 1, 2));

            using (var api = new ApiContext())
            using (var practice = PracticeSoftwareContext.Create("medical director", TestDb.MedicalDirector))
            {
                // The practice is on package 2, so its patient query has to run against the
                // Medical Director schema.
                var queries = api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = practiceId, ExtractionRequired = true });
                var patientQuery = queries.Single(q => q.TableID == (int)ExtractionTable.Patient);

                var patient = practice.ExecuteQueryToModel(ExtractionTable.Patient, patientQuery.Query)
                    .Cast<ExtractPatientModel>().Single(p => p.ID == patientId);
                // STATUS_CODE comes back as MDStatusCode and Stamp_DateTime as Created; ATSI is
                // read as a short.
                Assert.Equal((short)2, patient.ATSI);
                Assert.Equal("F", patient.GenderCode);
                Assert.Equal("A", patient.MDStatusCode);
                Assert.Equal(new DateTime(2024, 1, 2), patient.Created);
            }
        }

        [Fact]
        public void ScheduleUpdateLeavesStoppedAloneWhichHasItsOwnCall()
        {
            int practiceId = NewPractice(BestPracticeID);
            using (var api = new ApiContext())
            {
                // Stopped is set to true here, but the asserts below show this call does not write
                // it.
                api.UpdatePracticeExtractDetails(new ExtractPracticeDetailModel
                {
                    PracticeID = practiceId, ExtractPollingPeriod = 15, ExtractRecordCount = 500, FirstRunExtractPollingPeriod = 2,
                    FirstRunExtractRecordCount = 5000, ExtractQuietStartHour = 8, ExtractQuietEndHour = 18, Stopped = true
                });
                var schedule = api.GetPracticeExtractionDetails(practiceId);
                Assert.Equal(new[] { 15, 500, 2, 5000, 8, 18 }, new[] { schedule.ExtractPollingPeriod, schedule.ExtractRecordCount,
                    schedule.FirstRunExtractPollingPeriod, schedule.FirstRunExtractRecordCount, schedule.ExtractQuietStartHour, schedule.ExtractQuietEndHour });
                Assert.False(schedule.Stopped);
                Assert.False(api.GetPracticeStoppedStatus(practiceId).Stopped);

                // The flag changes only through this call, and both the stopped-status read and
                // the schedule read see the change.
                api.UpdatePracticeStoppedStatus(new PracticeStoppedRequestDetailModel { PracticeID = practiceId, Stopped = true });
                Assert.True(api.GetPracticeStoppedStatus(practiceId).Stopped);
                Assert.True(api.GetPracticeExtractionDetails(practiceId).Stopped);
            }
        }

        [Fact]
        public void InitialExtractDetailsListOptedOutAndInactivePatientsAndLastIDs()
        {
            int practiceId = NewPractice(BestPracticeID);
            // Rows 10 and 11 each set one of the two opt-out columns, 12 has status 2, and 13 has
            // neither, so 13 lands in no list.
            const string patient = "INSERT INTO [PS].[Patient] ([PracticeID], [PatientID], [PatientStatus], [OptOut], [PracticeSoftwareOptOut]) VALUES (@p0, @p1, @p2, @p3, @p4)";
            TestDb.Execute(TestDb.Api, patient, practiceId, 10, 1, true, false);
            TestDb.Execute(TestDb.Api, patient, practiceId, 11, 1, false, true);
            TestDb.Execute(TestDb.Api, patient, practiceId, 12, 2, false, false);
            TestDb.Execute(TestDb.Api, patient, practiceId, 13, 1, false, false);
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[Staff] ([PracticeID], [StaffID]) VALUES (@p0, 42)", practiceId);

            using (var api = new ApiContext())
            {
                var details = api.GetPracticeInitialExtractDetails(practiceId);
                // Opt-out and inactive patients come back as their IDs in string form.
                Assert.Equal(new[] { "10", "11" }, details.OptedOutPatients);
                Assert.Equal(new[] { "12" }, details.InactivePatients);
                Assert.Equal(42, details.ExtractPayloadModel.LastStaffID);
            }
        }

        [Fact]
        public void CompletedInitialExtractQueuesThePostExtractJobOnce()
        {
            int practiceId = NewPractice(BestPracticeID);
            string message = "ProcessPostInitialExtractTasks " + practiceId;
            // One table with an initial count of 3 and a current count of 2, so the extract is not
            // yet complete.
            TestDb.Execute(TestDb.Api, "INSERT INTO [API].[PracticeRecordCount] ([PracticeID], [ExtractionTableID], [InitialRecordCount], [CurrentRecordCount]) VALUES (@p0, 1, 3, 2)", practiceId);

            using (var api = new ApiContext())
            {
                api.CheckIfinitialExtractHasCompleted(practiceId);
                Assert.False(TakeMessage(message));

                // Making the current count equal the initial count is what lets the next check see
                // completion.
                TestDb.Execute(TestDb.Api, "UPDATE [API].[PracticeRecordCount] SET [CurrentRecordCount] = 3 WHERE [PracticeID] = @p0", practiceId);
                api.CheckIfinitialExtractHasCompleted(practiceId);
                Assert.True(TakeMessage(message));
                Assert.True(api.GetPracticeStatus(practiceId).InitialExtractCompleted);

                // A third check, after completion is recorded, queues no second message.
                api.CheckIfinitialExtractHasCompleted(practiceId);
                Assert.False(TakeMessage(message));
            }
        }

        [Fact]
        public void ManualFirstRunToggleQueuesThePostExtractJob()
        {
            // A bare unique number with no practice row; the toggle queues its message even so.
            int practiceId = TestDb.Unique();
            using (var api = new ApiContext())
            {
                api.ManualToggleFirstRunForPractice(practiceId);
            }
            Assert.True(TakeMessage("ProcessPostInitialExtractTasks " + practiceId));
        }

        [Fact]
        public void StatusLastRunAndMessageHandlingComeFromThePractice()
        {
            int practiceId = NewPractice(MedicalDirectorID);
            var lastRun = new DateTime(2024, 5, 6, 7, 8, 9);
            // @p2 is true, so one statement sets both Stopped and
            // MedicationSafetyNotificationsEnabled.
            TestDb.Execute(TestDb.Api, "UPDATE [dbo].[Practice] SET [LastRun] = @p1, [Stopped] = @p2, [MedicationSafetyNotificationsEnabled] = @p2 WHERE [PracticeID] = @p0", practiceId, lastRun, true);

            using (var api = new ApiContext())
            {
                Assert.Equal(lastRun, api.GetPracticeLastExtractionDate(practiceId).LastRun);
                var status = api.GetPracticeStatus(practiceId);
                Assert.Equal(practiceId, status.PracticeID);
                Assert.True(status.Stopped);
                // The practice has no record-count rows, so InitialExtractCompleted stays false.
                Assert.False(status.InitialExtractCompleted);
                Assert.Equal(lastRun, status.LastRun);
                var handling = api.GetMessageHandlingDetails(practiceId);
                Assert.Equal(practiceId, handling.PracticeID);
                Assert.True(handling.MedicationSafetyNotificationsEnabled);
            }
        }

        [Fact]
        public void PracticeWithoutDetailsGetsNoneOrTheCallsError()
        {
            int newPractice = NewPractice(BestPracticeID);
            // Used as an ID with no practice row; the asserts below show how each call answers it.
            int unknown = int.MaxValue - TestDb.Unique();
            using (var api = new ApiContext())
            {
                Assert.Null(api.GetPracticeLastExtractionDate(newPractice));
                Assert.Null(api.GetPracticeStatus(newPractice).LastRun);
                // The calls differ for an unknown practice: null status, an empty query list,
                // InvalidOperationException for message handling, and a plain Exception naming the
                // practice for the initial-extract details.
                Assert.Null(api.GetPracticeStatus(unknown));
                Assert.Empty(api.GetSQLQueries(new SQLQueryNewDataModel { PracticeID = unknown, ExtractionRequired = true }));
                Assert.Throws<InvalidOperationException>(() => api.GetMessageHandlingDetails(unknown));
                var error = Assert.Throws<Exception>(() => api.GetPracticeInitialExtractDetails(unknown));
                Assert.Contains("Practice not found", error.Message);
            }
        }

        [Fact]
        public void DatabaseDateIsTheServersCurrentTime()
        {
            using (var api = new ApiContext())
            {
                // Compared with the local clock within a minute either way, so the database server
                // and test machine clocks must roughly agree.
                Assert.InRange(api.GetCurrentDatabaseDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        /// <summary>A practice of its own PHN, on the given package; returns its ID.</summary>
        internal static int NewPractice(int packageId, int phnId = 0)
        {
            // The same unique name is the PHN name, its ADGUID, the post code suburb and the
            // organisation name, and each new row's ID is read back by it.
            string name = "Planning " + TestDb.Unique();
            // A phnId of 0 asks for a fresh PHN; any other value reuses that PHN.
            if (phnId == 0)
            {
                TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p0)", name);
                phnId = (int)TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [dbo].[PHN] WHERE [PHNName] = @p0", name);
            }
            // The modulo keeps the post code to at most seven digits, e.g. 123456789 gives
            // "3456789".
            string code = (TestDb.Unique() % 10000000).ToString();
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES (@p0, @p1)", code, name);
            int postCodeId = (int)TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[PostCode] WHERE [Suburb] = @p0", name);
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                name, "P" + (TestDb.Unique() % 100000), phnId, packageId, postCodeId);
            return (int)TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name);
        }

        /// <summary>
        /// Takes the message with this text off the web-job queue; others' messages are shown again
        /// at once. Tries a few times, as another test's scan may hide it for a moment.
        /// </summary>
        private static bool TakeMessage(string text)
        {
            // Queue and connection come from app settings, the same queue the code under test
            // writes to.
            var queue = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["StorageConnectionString"])
                .CreateCloudQueueClient().GetQueueReference(ConfigurationManager.AppSettings["QueueName"]);
            queue.CreateIfNotExists();
            // Five tries 200 ms apart give a queued message roughly a second to show up.
            for (int attempt = 0; attempt < 5; attempt++)
            {
                bool found = false;
                var others = new List<CloudQueueMessage>();
                try
                {
                    List<CloudQueueMessage> batch;
                    // Each call takes up to 32 messages and hides them for 30 seconds; the loop
                    // goes on until none are visible.
                    while ((batch = queue.GetMessages(32, TimeSpan.FromSeconds(30)).ToList()).Count > 0)
                    {
                        foreach (var message in batch)
                        {
                            if (message.AsString == text)
                            {
                                found = true;
                                try { queue.DeleteMessage(message); }
                                catch (StorageException) { } // Azurite at times answers 404 for a message just received
                            }
                            else { others.Add(message); }
                        }
                    }
                }
                finally
                {
                    // Runs in finally so others' messages become visible again even if a call
                    // above throws.
                    foreach (var message in others)
                    {
                        try { queue.UpdateMessage(message, TimeSpan.Zero, MessageUpdateFields.Visibility); }
                        catch (StorageException) { } // taken by its owner meanwhile
                    }
                }
                if (found) { return true; }
                Thread.Sleep(200);
            }
            return false;
        }
    }
}
