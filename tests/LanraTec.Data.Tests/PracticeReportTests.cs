/*
 * Integration tests for the practice-facing report calls of ApiContext, run against a live
 * database through TestDb. Each test builds its own practice, frequency, report definition,
 * content or patient rows, then checks what the API returns or what it writes to the Reports
 * tables. The helpers at the end mix two routes. NewReport goes through ApiContext itself (report
 * type, keywords, report), while the others insert rows with SQL and read the new id back by a
 * name made from TestDb.Unique. Because each test reads back only rows it created, the tests do
 * not depend on an empty database.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;
    using Entities = LanraTec.Data.Api.Entities;

    /// <summary>
    /// Job 13: reports for practices (available reports, content, configuration, practice reports,
    /// user status and exclusions, responses, removing patients).
    /// </summary>
    public class PracticeReportTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the maps are registered before each test,
        /// not once per class.
        /// </summary>
        public PracticeReportTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void ReportMadeAvailableToAPracticeComesBackWithItsContent()
        {
            // Only the practice id matters here; the PHN's AD group guid is thrown away.
            int practiceId = NewPractice(out _);
            int frequencyId = NewFrequency();

            using (var api = new ApiContext())
            {
                // Each keyword carries a TestDb.Unique suffix so that CreateKeyword and
                // GetKeywordByName find this test's keyword and no other.
                string kidney = "Kidney " + TestDb.Unique(), diabetes = "Diabetes " + TestDb.Unique();
                int reportId = NewReport(api, out string title, kidney, diabetes);
                NewContent(practiceId, reportId, null, "<p>12 patients</p>");

                api.CreatePracticeReport(practiceId, reportId, frequencyId);

                // Assert.Single also proves that the report is listed once, even though it has two
                // keywords.
                Entities.Report report = Assert.Single(api.GetReportsAvailableForPractice(practiceId));
                Assert.Equal(reportId, report.ReportID);
                Assert.Equal(title, report.ReportTitle);
                // NewReport passes priority id 1 and group id 1, which come back as these names.
                Assert.Equal("High", report.Priority);
                Assert.Equal("Clinical", report.Group);
                // The keywords come back as one string joined with ", ", and Diabetes comes first
                // although kidney was linked first.
                Assert.Equal(diabetes + ", " + kidney, report.Keywords);
                // A null gp with false asks for the practice-wide row written by NewContent as a
                // non-PHN user.
                Assert.Equal("<p>12 patients</p>", api.GetReportContent(practiceId, reportId, null, false).ReportContent);
                ReportModel configured = Assert.Single(api.GetReportsConfiguration(practiceId));
                Assert.Equal(reportId, configured.ID);
                Assert.Equal(title, configured.Title);
            }
        }

        [Fact]
        public void DeletedPracticeReportIsNoLongerAvailableToPracticeUsers()
        {
            int practiceId = NewPractice(out _);

            using (var api = new ApiContext())
            {
                int reportId = NewReport(api, out _);
                NewContent(practiceId, reportId, null, "content");
                api.CreatePracticeReport(practiceId, reportId, NewFrequency());

                // Only the practice's link to the report goes; the ReportData row stays, as the
                // PHN read below shows.
                api.DeletePracticeReport(practiceId, reportId);

                Assert.Empty(api.GetReportsAvailableForPractice(practiceId));
                Assert.Empty(api.GetReportsConfiguration(practiceId));
                // Once the link is gone, a non-PHN read gives null rather than throwing.
                Assert.Null(api.GetReportContent(practiceId, reportId, null, false));
                // PHN users still read the content.
                Assert.Equal("content", api.GetReportContent(practiceId, reportId, null, true).ReportContent);
            }
        }

        [Fact]
        public void MakingAReportAvailableAgainChangesItsFrequency()
        {
            int practiceId = NewPractice(out _);
            int weekly = NewFrequency(), monthly = NewFrequency();

            using (var api = new ApiContext())
            {
                int reportId = NewReport(api, out _);
                // Calling CreatePracticeReport a second time for the same practice and report
                // keeps one link, so the availability list still holds a single report.
                api.CreatePracticeReport(practiceId, reportId, weekly);
                api.CreatePracticeReport(practiceId, reportId, monthly);

                Assert.Single(api.GetReportsAvailableForPractice(practiceId));
                // The frequency is read straight from the table, because no API call in this
                // document returns it.
                Assert.Equal(monthly, Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ReportFrequencyID] FROM [Reports].[PracticeReport] WHERE [PracticeID] = @p0 AND [ReportID] = @p1", practiceId, reportId)));
            }
        }

        [Fact]
        public void GpReadsTheirOwnContentBeforeThePracticeWideOne()
        {
            int practiceId = NewPractice(out _);
            int gp = TestDb.Unique(), otherGp = TestDb.Unique();

            using (var api = new ApiContext())
            {
                int reportId = NewReport(api, out _);
                api.CreatePracticeReport(practiceId, reportId, NewFrequency());
                NewContent(practiceId, reportId, null, "practice");
                // One content row has a null GPID and one belongs to gp, so the lookup has to
                // choose between them.
                NewContent(practiceId, reportId, gp, "mine");

                Assert.Equal("mine", api.GetReportContent(practiceId, reportId, gp, false).ReportContent);
                // A GP with no row of their own falls back to the practice-wide content.
                Assert.Equal("practice", api.GetReportContent(practiceId, reportId, otherGp, false).ReportContent);
                Assert.Equal("practice", api.GetReportContent(practiceId, reportId, null, false).ReportContent);
                // Practice support reads the practice-wide content only.
                Assert.Equal("practice", api.GetPracticeSupportReportContent(practiceId, reportId).ReportContent);
                // Adding 1000000 gives a report id that this test has not created content for, and
                // the call answers null rather than throwing.
                Assert.Null(api.GetPracticeSupportReportContent(practiceId, reportId + 1000000));
            }
        }

        [Fact]
        public void PracticeSupportSeesTheReportsOfItsPhnsPractices()
        {
            // Each NewPractice call makes its own PHN, so otherPhn owns no practice that has this
            // report.
            int practiceId = NewPractice(out Guid phn);
            NewPractice(out Guid otherPhn);

            using (var api = new ApiContext())
            {
                int reportId = NewReport(api, out string title);
                api.CreatePracticeReport(practiceId, reportId, NewFrequency());

                // The guid handed in is the PHN's ADGUID, not its row id.
                Assert.Equal(title, Assert.Single(api.GetReportsAvailableForPracticeSupport(phn)).ReportTitle);
                Assert.Empty(api.GetReportsAvailableForPracticeSupport(otherPhn));
            }
        }

        [Fact]
        public void UserReportStatusShowsAsAnExclusion()
        {
            // The user guid is never inserted anywhere, so statuses are kept against any guid the
            // caller gives.
            var user = Guid.NewGuid();

            using (var api = new ApiContext())
            {
                int reportId = NewReport(api, out string title);
                Assert.Empty(api.GetReportExclusions(user));

                // true is stored as ReportStatus on the exclusion row for this user and report.
                api.UpdateUserReportStatus(user, reportId, true);
                Entities.ReportExclusion exclusion = Assert.Single(api.GetReportExclusions(user));
                Assert.Equal(reportId, exclusion.ReportID);
                Assert.Equal(title, exclusion.ReportTitle);
                Assert.True(exclusion.ReportStatus);

                // Setting false keeps the row with its status cleared, so GetReportExclusions
                // still returns one row.
                api.UpdateUserReportStatus(user, reportId, false);
                Assert.False(Assert.Single(api.GetReportExclusions(user)).ReportStatus);
            }
        }

        [Fact]
        public void ResponseIsRecordedAgainstTheReportContent()
        {
            int practiceId = NewPractice(out _);
            int gp = TestDb.Unique();

            using (var api = new ApiContext())
            {
                // NewContent returns the ReportData id, and that id is what a response is recorded
                // against.
                int dataId = NewContent(practiceId, NewReport(api, out _), null, "content");

                // A null Comment is accepted.
                api.CreateReportResponse(new ReportActionModel { ReportDataID = dataId, GPID = gp, ActionID = 2, Comment = null });

                Assert.Equal(2, Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ActionID] FROM [Reports].[ReportResponse] WHERE [ReportDataID] = @p0 AND [GPID] = @p1", dataId, gp)));
                // A ReportDataID with no row is refused by the database, and the SqlException
                // reaches the caller unwrapped.
                Assert.Throws<SqlException>(() => api.CreateReportResponse(new ReportActionModel { ReportDataID = dataId + 1000000, GPID = gp, ActionID = 2, Comment = "x" }));
            }
        }

        [Fact]
        public void RemovedPatientsLeaveTheReportsPatientList()
        {
            int practiceId = NewPractice(out _);
            // The report id is just a number from TestDb.Unique, and no report definition is
            // created for it.
            int reportId = TestDb.Unique();
            string removed = NewReportPatient(practiceId, reportId), kept = NewReportPatient(practiceId, reportId);

            using (var api = new ApiContext())
            {
                // Patients are removed by EID within the given practice and report.
                api.RemovePatientsFromReportPatient(practiceId, reportId, new List<string> { removed });

                Assert.Equal(kept, TestDb.Scalar(TestDb.Api, "SELECT p.[EID] FROM [Reports].[ReportPatient] r JOIN [PS].[Patient] p ON p.[ID] = r.[PatientID] WHERE r.[PracticeID] = @p0 AND r.[ReportID] = @p1", practiceId, reportId));
                // An empty list cannot be sent as a table-valued parameter; the error names the method.
                Assert.StartsWith("RemovePatientsFromReportPatient - Error occurred:", Assert.Throws<Exception>(() => api.RemovePatientsFromReportPatient(practiceId, reportId, new List<string>())).Message);
            }
        }

        [Fact]
        public void CallsRejectMissingIdsBeforeTheDatabase()
        {
            using (var api = new ApiContext())
            {
                // The expected parameter names differ in case (reportId, reportID, userID,
                // ActionID, practiceID), so each assert has to match the casing used in
                // ApiContext.
                Assert.Equal("practiceId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportsAvailableForPractice(0)).ParamName);
                Assert.Equal("phnId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportsAvailableForPracticeSupport(Guid.Empty)).ParamName);
                Assert.Equal("reportId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportContent(1, 0, null, false)).ParamName);
                Assert.Equal("reportID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPracticeSupportReportContent(1, 0)).ParamName);
                Assert.Equal("frequencyId", Assert.Throws<ArgumentOutOfRangeException>(() => api.CreatePracticeReport(1, 1, 0)).ParamName);
                Assert.Equal("reportId", Assert.Throws<ArgumentOutOfRangeException>(() => api.DeletePracticeReport(1, 0)).ParamName);
                Assert.Equal("userID", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateUserReportStatus(Guid.Empty, 1, true)).ParamName);
                Assert.Equal("userID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportExclusions(Guid.Empty)).ParamName);
                // ActionID is left at its default of 0, which is refused like the zero ids above.
                Assert.Equal("ActionID", Assert.Throws<ArgumentOutOfRangeException>(() => api.CreateReportResponse(new ReportActionModel { ReportDataID = 1, GPID = 1 })).ParamName);
                Assert.Equal("practiceID", Assert.Throws<ArgumentOutOfRangeException>(() => api.RemovePatientsFromReportPatient(0, 1, new List<string> { "E" })).ParamName);
            }
        }

        /// <summary>A practice in a PHN of its own; phn is the PHN's AD group.</summary>
        private static int NewPractice(out Guid phn)
        {
            // The same name is used for the PHN, the postcode suburb and the practice, so the
            // later statements can find each row by it.
            string name = "Reports " + TestDb.Unique();
            phn = Guid.NewGuid();
            // The guid is stored as a string in ADGUID; it is what
            // GetReportsAvailableForPracticeSupport is later given.
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, phn.ToString());
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES ('4000', @p0)", name);
            // The cross join, filtered by the shared name on both sides, yields exactly the new
            // PHN and postcode, so one practice row is inserted. PracticeSoftwareID is fixed at 1.
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'RP', h.[ID], 1, c.[ID] FROM [dbo].[PHN] h, [Ref].[PostCode] c WHERE h.[PHNName] = @p0 AND c.[Suburb] = @p0", name);
            // The id is read back by the organisation name; Scalar returns an object, so it is
            // converted.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }

        private static int NewFrequency()
        {
            // A TestDb.Unique number inside the text keeps each frequency name distinct, so the
            // SELECT below finds this row.
            string frequency = "Every " + TestDb.Unique() + " days";
            TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[ReportFrequency] ([Frequency]) VALUES (@p0)", frequency);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Reports].[ReportFrequency] WHERE [Frequency] = @p0", frequency));
        }

        /// <summary>A report definition (priority High, group Clinical) with the given keywords.</summary>
        private static int NewReport(ApiContext api, out string title, params string[] keywords)
        {
            string type = "Type " + TestDb.Unique();
            // The report type is created under a unique name and its id is found again by that
            // name below.
            api.CreateReportType(new ReportTypeModel { Type = type }, "tester");
            var links = new List<ReportKeywordModel>();
            foreach (string keyword in keywords)
            {
                api.CreateKeyword(new KeywordModel { Name = keyword });
                // An ID of -1 marks the keyword link as new; the keyword id is looked up by the
                // name just created.
                links.Add(new ReportKeywordModel { ID = -1, KeywordID = api.GetKeywordByName(keyword).ID });
            }
            title = "Report " + TestDb.Unique();
            // Priority and group ids are fixed at 1; the tests above expect them to read back as
            // High and Clinical.
            api.CreateReport(new ReportModel { Title = title, Description = "About " + title, ReportTypeID = api.GetReportTypes(type).Single().ID, ReportPriorityID = 1, ReportGroupID = 1, ReportKeywords = links }, "tester");
            return api.GetReports(title).Single().ID;
        }

        /// <summary>Content of the report for the practice (practice-wide when gp is null); returns its id.</summary>
        private static int NewContent(int practiceId, int reportId, int? gp, string content)
        {
            // CAST gives the third parameter an int type, so the same statement writes either a
            // GP's row or, with a null gp, a practice-wide row with a NULL GPID.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[ReportData] ([PracticeID], [ReportID], [GPID], [ReportContent]) VALUES (@p0, @p1, CAST(@p2 AS int), @p3)", practiceId, reportId, gp, content);
            // MAX(ID) returns the newest row for this practice and report, which is the one just
            // inserted as long as ids grow.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT MAX([ID]) FROM [Reports].[ReportData] WHERE [PracticeID] = @p0 AND [ReportID] = @p1", practiceId, reportId));
        }

        /// <summary>A new patient of the practice listed by the report; returns its EID.</summary>
        private static string NewReportPatient(int practiceId, int reportId)
        {
            int patientId = TestDb.Unique();
            // The same number serves as PatientID and, with an "EID" prefix, as the EID, so each
            // patient's EID is distinct.
            string eid = "EID" + patientId;
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[Patient] ([PracticeID], [PatientID], [EID]) VALUES (@p0, @p1, @p2)", practiceId, patientId, eid);
            // ReportPatient refers to the patient's internal ID, so that ID is looked up by
            // practice and EID instead of reusing patientId.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[ReportPatient] ([PracticeID], [ReportID], [PatientID]) SELECT @p0, @p1, [ID] FROM [PS].[Patient] WHERE [PracticeID] = @p0 AND [EID] = @p2", practiceId, reportId, eid);
            return eid;
        }
    }
}
