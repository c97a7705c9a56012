/*
 * Integration tests for the audit side of ApiContext: payload audit rows and their error lines,
 * per-practice and per-PHN record counts, web-job run history, and the desktop, service and debug
 * details that clients write. Practices come from ExtractionPlanningTests.NewPractice, and audit
 * rows are inserted with raw SQL through TestDb so each test knows exactly what the API should
 * read back. Write methods are checked the other way round, by querying the AUDIT tables after the
 * call.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;

    /// <summary>
    /// Job 9: extraction audit (payloads and their errors, practice extraction details, web-job
    /// runs) and client diagnostics (desktop, service and debug details).
    /// </summary>
    public class ExtractionAuditTests
    {
        /// <summary>
        /// Shared insert for AUDIT.PracticeExtractionPayload. The parameters in order are practice,
        /// extraction date, payload JSON, comma-separated errors, record count and transfer time.
        /// </summary>
        private const string Payload =
            "INSERT INTO [AUDIT].[PracticeExtractionPayload] ([PracticeID], [ExtractionDate], [PayloadJson], [Errors], [NumberOfRecordsExtracted], [TransferTime]) " +
            "VALUES (@p0, @p1, @p2, @p3, @p4, @p5)";

        public ExtractionAuditTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void PayloadAuditIsListedFromTheStartDateWithItsPayloadAndErrors()
        {
            int practiceId = ExtractionPlanningTests.NewPractice(1);
            // Nine o'clock today, so the exact timestamp can be compared after the round trip.
            var today = DateTime.Today.AddHours(9);
            TestDb.Execute(TestDb.Api, Payload, practiceId, today, "{\"Patients\":[]}", "Patient 4 failed,Staff 2 failed", 12, TimeSpan.FromSeconds(3));
            // Ten days back, before the start date used below, so only today's payload is listed.
            TestDb.Execute(TestDb.Api, Payload, practiceId, today.AddDays(-10), "{}", "", 5, TimeSpan.Zero);

            using (var api = new ApiContext())
            {
                var audit = Assert.Single(api.GetAuditExtractDetails(practiceId, today.AddDays(-1)));
                Assert.Equal(today, audit.ExtractionDate);
                Assert.StartsWith("Planning ", audit.PracticeName);
                // DataAvailable reflects a non-empty PayloadJson and ErrorsExist a non-empty
                // Errors string, as the next test shows with empty strings.
                Assert.True(audit.DataAvailable);
                Assert.True(audit.ErrorsExist);
                Assert.Equal(12, audit.NumberOfRecordsExtracted);
                Assert.Equal(TimeSpan.FromSeconds(3), audit.TransferTime);

                Assert.Equal("{\"Patients\":[]}", api.GetAuditExtractPayloadDetail(audit.ID).PayloadJson);
                // The Errors text is split on commas into one detail per message, each carrying
                // its payload's ExtractionDate.
                var errors = api.GetAuditExtractPayloadErrorDetail(audit.ID);
                Assert.Equal(new[] { "Patient 4 failed", "Staff 2 failed" }, errors.Select(e => e.Detail));
                Assert.All(errors, e => Assert.Equal(today, e.ExtractionDate));
            }
        }

        [Fact]
        public void PayloadWithoutJsonOrErrorsShowsNoDataAndNoErrors()
        {
            int practiceId = ExtractionPlanningTests.NewPractice(1);
            TestDb.Execute(TestDb.Api, Payload, practiceId, DateTime.Today, "", "", 0, TimeSpan.Zero);

            using (var api = new ApiContext())
            {
                var audit = Assert.Single(api.GetAuditExtractDetails(practiceId, DateTime.Today));
                Assert.False(audit.DataAvailable);
                Assert.False(audit.ErrorsExist);
                Assert.Empty(api.GetAuditExtractPayloadErrorDetail(audit.ID));
                // A negated ID matches no payload, so the detail read returns null.
                Assert.Null(api.GetAuditExtractPayloadDetail(-audit.ID));
            }
        }

        [Fact]
        public void PracticeExtractionDetailsSumTheRecordCountsPerPracticeAndPHN()
        {
            int practiceId = ExtractionPlanningTests.NewPractice(1);
            // Reads back the PHN the planning helper assigned, so a second practice can join the
            // same PHN.
            int phnId = (int)TestDb.Scalar(TestDb.Api, "SELECT [PHNID] FROM [dbo].[Practice] WHERE [PracticeID] = @p0", practiceId);
            int otherId = ExtractionPlanningTests.NewPractice(2, phnId);
            const string counts = "INSERT INTO [API].[PracticeRecordCount] ([PracticeID], [ExtractionTableID], [InitialRecordCount], [CurrentRecordCount]) VALUES (@p0, @p1, @p2, @p3)";
            // Two extraction tables for the first practice. The detail sums them: initial counts
            // 10 + 3 = 13 and current counts 4 + 3 = 7.
            TestDb.Execute(TestDb.Api, counts, practiceId, 1, 10, 4);
            TestDb.Execute(TestDb.Api, counts, practiceId, 2, 3, 3);

            using (var api = new ApiContext())
            {
                var detail = api.GetPracticeExtractionDetail(practiceId);
                Assert.Equal(practiceId, detail.PracticeID);
                Assert.Equal(13, detail.InitialRecordCount);
                Assert.Equal(7, detail.CurrentRecordCount);
                // No web-job run was recorded for this new practice, and LastRun is expected to be
                // null.
                Assert.Null(detail.LastRun);

                var byPhn = api.GetPracticeExtractionDetailsByPHN(phnId);
                Assert.Equal(new[] { practiceId, otherId }.OrderBy(id => id), byPhn.Select(d => d.PracticeID).OrderBy(id => id));
                // A practice with no record-count rows still appears in the PHN list, with a zero
                // total.
                Assert.Equal(0, byPhn.Single(d => d.PracticeID == otherId).InitialRecordCount);
                // An ID near int.MaxValue matches no practice and gives null rather than an empty
                // detail.
                Assert.Null(api.GetPracticeExtractionDetail(int.MaxValue - TestDb.Unique()));
            }
        }

        [Fact]
        public void WebJobRunsAreListedByPracticeAndByPHN()
        {
            int practiceId = ExtractionPlanningTests.NewPractice(1);
            int phnId = (int)TestDb.Scalar(TestDb.Api, "SELECT [PHNID] FROM [dbo].[Practice] WHERE [PracticeID] = @p0", practiceId);
            int otherId = ExtractionPlanningTests.NewPractice(1, phnId);
            const string run = "INSERT INTO [AUDIT].[PracticeWebJob] ([PracticeID], [FunctionName], [StartDate], [EndDate]) VALUES (@p0, @p1, @p2, @p3)";
            var start = new DateTime(2024, 2, 3, 4, 5, 6);
            TestDb.Execute(TestDb.Api, run, practiceId, "ProcessPostInitialExtractTasks", start, start.AddMinutes(2));
            // This run omits EndDate, leaving it NULL, and starts one hour after the first.
            TestDb.Execute(TestDb.Api, "INSERT INTO [AUDIT].[PracticeWebJob] ([PracticeID], [FunctionName], [StartDate]) VALUES (@p0, @p1, @p2)",
                otherId, "UpdateAlerts", start.AddHours(1));

            using (var api = new ApiContext())
            {
                var own = Assert.Single(api.GetAuditFunctionDetails(practiceId));
                Assert.Equal("ProcessPostInitialExtractTasks", own.FunctionName);
                Assert.Equal(start, own.StartDate);
                Assert.Equal(start.AddMinutes(2), own.EndDate);
                Assert.StartsWith("Planning ", own.PracticeName);

                var byPhn = api.GetAuditFunctionDetailsbyPHNID(phnId);
                // The PHN list is ordered newest start first, so the later UpdateAlerts run comes
                // before the earlier one.
                Assert.Equal(new[] { "UpdateAlerts", "ProcessPostInitialExtractTasks" }, byPhn.Select(r => r.FunctionName));
                Assert.Null(byPhn[0].EndDate);
            }
        }

        [Fact]
        public void DesktopAndServiceClientsRecordWhatTheyRunOn()
        {
            // Any integer serves as the practice ID here, and no practice row is created for these
            // details.
            int practiceId = TestDb.Unique();
            using (var api = new ApiContext())
            {
                api.CreateDesktopDetail(practiceId, new DesktopDetailModel
                {
                    MachineName = "PC-1", GPID = 7, Version = new Version(1, 2, 3, 4), Session = "s1", PracticeSoftwareVersion = "1.9",
                    SqlServer = "srv", SqlDatabase = "BPSPatients", SqlUser = "bp", WindowsUser = "gp", WindowsVersion = new Version(10, 0),
                    DotNetCoreVersion = "8.0", DotNetFrameworkVersion = "4.8"
                });
                api.CreateServiceDetail(practiceId, new ServiceDetailModel
                {
                    Service = "Extractor", Version = new Version(2, 0), MachineName = "SRV-1", Session = "s2", PracticeSoftwareVersion = "1.9",
                    SqlServer = "srv", SqlDatabase = "BPSPatients", SqlUser = "bp", WindowsUser = "svc", WindowsVersion = new Version(10, 0),
                    DotNetCoreVersion = "8.0", DotNetFrameworkVersion = "4.8"
                });
                Assert.Throws<ArgumentNullException>(() => api.CreateDesktopDetail(practiceId, null));
                Assert.Throws<ArgumentNullException>(() => api.CreateServiceDetail(practiceId, null));
            }

            Assert.Equal("PC-1 7 1.2.3.4 10.0", TestDb.Scalar(TestDb.Api,
                "SELECT [PCName] + ' ' + CAST([GPID] AS varchar(10)) + ' ' + [Version] + ' ' + [WindowsVersion] FROM [AUDIT].[DesktopDetail] WHERE [PracticeID] = @p0", practiceId));
            Assert.Equal("Extractor SRV-1 2.0 srv", TestDb.Scalar(TestDb.Api,
                "SELECT [Service] + ' ' + [MachineName] + ' ' + [Version] + ' ' + [SqlServer] FROM [AUDIT].[ServiceDetail] WHERE [PracticeID] = @p0", practiceId));
        }

        [Fact]
        public void DebugMessageIsRecorded()
        {
            string message = "Debug " + TestDb.Unique();
            using (var api = new ApiContext())
            {
                api.WriteDebugMessage(message);
            }
            // The message is unique to this run, so a count of exactly 1 shows that the call wrote
            // one row.
            Assert.Equal(1, TestDb.Scalar(TestDb.Api, "SELECT COUNT(*) FROM [AUDIT].[DebugDetail] WHERE [Message] = @p0", message));
        }
    }
}
