/*
 * Integration tests that seed rows straight into the database through TestDb and then check what
 * ApiContext returns for dashboards, population health, document and outbreak graphs and maps, and
 * the reference name lists. Each test builds its own PHN, practices, post codes and reference rows
 * through the private helpers. Each helper inserts a row and reads its ID back by a name made
 * unique with TestDb.Unique(), so the assertions can pick out exactly the rows that test made.
 * Case dates are set relative to DateTime.Today or DateTime.Now so they line up with the expected
 * day buckets and hour windows. Soft deletion is applied afterwards with UPDATE statements on
 * IsDeleted.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Linq;
    using LanraTec.Data.Api;
    using Xunit;

    /// <summary>
    /// Job 14: dashboards and population health (dashboard HTML, dashboards for a PHN, graph and map
    /// details, names).
    /// </summary>
    public class DashboardTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the mappings are registered before each
        /// test touches ApiContext.
        /// </summary>
        public DashboardTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void PhnGetsItsDashboardHtmlAndHealthMeasureGraph()
        {
            // The dashboard list is looked up by the PHN's Guid, while the graph calls take its
            // integer ID, so both are kept.
            int phnId = NewPhn(out Guid phnGuid);
            int practiceId = NewPractice(phnId, "4101", -27.48m, 153.02m);
            string dashboardName = "Chronic disease " + TestDb.Unique();
            int dashboardId = NewDashboard(phnId, dashboardName, "<div>chronic</div>");
            string measureName = "Asthma " + TestDb.Unique();
            int measureId = NewHealthMeasure(measureName, "#00FF00");
            // Worked example: one case yesterday and two today. A graph started two days ago has
            // three day buckets holding 0, 1 and 2, and TotalCases is their sum, 3.
            AddCase("PopulationHealthCase", "HealthMeasureID", practiceId, measureId, DateTime.Today.AddDays(-1));
            AddCase("PopulationHealthCase", "HealthMeasureID", practiceId, measureId, DateTime.Today);
            AddCase("PopulationHealthCase", "HealthMeasureID", practiceId, measureId, DateTime.Today);

            using (var api = new ApiContext())
            {
                // The PHN is new and linked to one dashboard, so exactly one comes back.
                var dashboard = Assert.Single(api.GetDashboardsAvailableForPHN(phnGuid));
                Assert.Equal(dashboardId, dashboard.DashboardID);
                Assert.Equal(dashboardName, dashboard.DashboardName);
                Assert.Equal("<div>chronic</div>", api.GetDashboardHtml(dashboardId).DashboardHTML);

                // Headings and Data are comma-separated strings with one entry per day, from the
                // start date through today in date order. Colour comes from the health measure
                // row.
                var chart = api.GetPopulationHealthGraphDetails(phnId, measureId, DateTime.Today.AddDays(-2));
                Assert.Equal(Days(-2, -1, 0), chart.Headings);
                Assert.Equal("0,1,2", chart.Data);
                Assert.Equal("#00FF00", chart.Colour);
                Assert.Equal(3, chart.TotalCases);
                // GetHealthMeasureName is static and is called without the open context.
                Assert.Equal(measureName, ApiContext.GetHealthMeasureName(measureId));
            }
        }

        [Fact]
        public void DeletedDashboardsAndOtherPhnsDashboardsAreNotShown()
        {
            int phnId = NewPhn(out Guid phnGuid);
            int otherPhnId = NewPhn(out Guid otherGuid);
            int kept = NewDashboard(phnId, "Kept " + TestDb.Unique(), "<p>kept</p>");
            int deleted = NewDashboard(phnId, "Deleted " + TestDb.Unique(), "<p>deleted</p>");
            int other = NewDashboard(otherPhnId, "Other " + TestDb.Unique(), "<p>other</p>");
            // Soft-deletes one of the PHN's two dashboards; @p0 is the ID and @p1 the flag.
            TestDb.Execute(TestDb.Api, "UPDATE [Dashboard].[Dashboard] SET [IsDeleted] = @p1 WHERE [ID] = @p0", deleted, true);

            using (var api = new ApiContext())
            {
                // Only the undeleted dashboard is listed, and the other PHN's dashboard is not.
                Assert.Equal(new[] { kept }, api.GetDashboardsAvailableForPHN(phnGuid).Select(d => d.DashboardID));
                // Reading a soft-deleted dashboard's HTML yields null rather than an exception.
                Assert.Null(api.GetDashboardHtml(deleted));
                Assert.Equal(other, Assert.Single(api.GetDashboardsAvailableForPHN(otherGuid)).DashboardID);
                // An unknown Guid gives an empty list, whereas Guid.Empty is refused in
                // MissingIdsAreRefused.
                Assert.Empty(api.GetDashboardsAvailableForPHN(Guid.NewGuid()));
            }
        }

        [Fact]
        public void GraphCountsOnlyThePhnsActivePracticesSinceTheStartDate()
        {
            // The Guid is discarded because the graph calls take the integer PHN ID.
            int phnId = NewPhn(out _);
            int practiceId = NewPractice(phnId, "4102", -27.5m, 153.1m);
            // Same PHN and post code text as the first practice; it is soft-deleted below, so its
            // case must not be counted.
            int deletedPractice = NewPractice(phnId, "4102", -27.5m, 153.1m);
            // Belongs to a separate new PHN, so its case must not appear in this PHN's graph.
            int otherPractice = NewPractice(NewPhn(out _), "4102", -27.5m, 153.1m);
            TestDb.Execute(TestDb.Api, "UPDATE [dbo].[Practice] SET [IsDeleted] = @p1 WHERE [PracticeID] = @p0", deletedPractice, true);
            int documentId = NewNamed("PopulationDocument", "Care plan " + TestDb.Unique());
            // Today's midnight minus 30 hours is 18:00 two days ago. That falls outside a graph
            // starting yesterday and inside one starting two days ago. The case five days back is
            // outside both.
            AddCase("PopulationDocumentCase", "PopulationDocumentID", practiceId, documentId, DateTime.Today.AddHours(-30));
            AddCase("PopulationDocumentCase", "PopulationDocumentID", practiceId, documentId, DateTime.Today.AddDays(-5));
            AddCase("PopulationDocumentCase", "PopulationDocumentID", deletedPractice, documentId, DateTime.Today);
            AddCase("PopulationDocumentCase", "PopulationDocumentID", otherPractice, documentId, DateTime.Today);

            using (var api = new ApiContext())
            {
                // Starting yesterday gives two buckets. Today's cases belong only to the deleted
                // or foreign practice, so the data is 0,0.
                var chart = api.GetPopulationDocumentsGraphDetails(phnId, documentId, DateTime.Today.AddDays(-1));
                Assert.Equal(Days(-1, 0), chart.Headings);
                Assert.Equal("0,0", chart.Data);
                Assert.Equal(0, chart.TotalCases);

                // Moving the start one day earlier adds a leading bucket that picks up the
                // 30-hour-old case.
                chart = api.GetPopulationDocumentsGraphDetails(phnId, documentId, DateTime.Today.AddDays(-2));
                Assert.Equal("1,0,0", chart.Data);
                Assert.Equal(1, chart.TotalCases);

                // A start date after today yields no buckets, so Headings is the empty string and
                // no cases are counted.
                var future = api.GetPopulationDocumentsGraphDetails(phnId, documentId, DateTime.Today.AddDays(3));
                Assert.Equal("", future.Headings);
                Assert.Equal(0, future.TotalCases);
            }
        }

        [Fact]
        public void MapGroupsRecentCasesByPostCodeWithAPosition()
        {
            int phnId = NewPhn(out _);
            // A numeric post code between 5000 and 8999 derived from TestDb.Unique(), so int.Parse
            // can compare it with the integer Code on each map point.
            string code = (5000 + TestDb.Unique() % 4000).ToString();
            int first = NewPractice(phnId, code, -34.92m, 138.6m);
            int second = NewPractice(phnId, code, -34.92m, 138.6m);
            // This practice has no latitude or longitude, so its post code row has no position and
            // its cases are expected to be left off the map.
            int unplaced = NewPractice(phnId, "5999", null, null);
            int measureId = NewHealthMeasure("Diabetes " + TestDb.Unique(), "#0000FF");
            // Relative to now, the cases at 2 and 5 hours ago fall inside a 24-hour window and the
            // one at 30 hours only inside 48. The unplaced practice's case is recent but has no
            // position.
            AddCase("PopulationHealthCase", "HealthMeasureID", first, measureId, DateTime.Now.AddHours(-2));
            AddCase("PopulationHealthCase", "HealthMeasureID", second, measureId, DateTime.Now.AddHours(-5));
            AddCase("PopulationHealthCase", "HealthMeasureID", second, measureId, DateTime.Now.AddHours(-30));
            AddCase("PopulationHealthCase", "HealthMeasureID", unplaced, measureId, DateTime.Now.AddHours(-1));

            using (var api = new ApiContext())
            {
                // Both practices share the post code text but each has its own Ref.PostCode row.
                var points = api.GetPopulationHealthMapDetails(phnId, measureId, 24);
                // There are two points, not one, because points are grouped per post code row and
                // each practice has its own row even though the code text matches.
                Assert.Equal(2, points.Count);
                Assert.All(points, p => Assert.Equal(int.Parse(code), p.Code));
                Assert.All(points, p => Assert.Equal(138.6m, p.Longitude));
                Assert.All(points, p => Assert.Equal(-34.92m, p.Latitude));
                Assert.Equal(new[] { 1, 1 }, points.Select(p => p.Cases));

                // With 48 hours the 30-hour-old case joins, giving 1 + 2 = 3; the unplaced
                // practice's case still does not count.
                Assert.Equal(3, api.GetPopulationHealthMapDetails(phnId, measureId, 48).Sum(p => p.Cases));

                int documentId = NewNamed("PopulationDocument", "Care plan " + TestDb.Unique());
                AddCase("PopulationDocumentCase", "PopulationDocumentID", second, documentId, DateTime.Now.AddHours(-1));
                AddCase("PopulationDocumentCase", "PopulationDocumentID", unplaced, documentId, DateTime.Now.AddHours(-1));
                // The document map behaves the same way: only the case at the positioned practice
                // produces a point.
                var point = Assert.Single(api.GetPopulationDocumentsMapDetails(phnId, documentId, 24));
                Assert.Equal(int.Parse(code), point.Code);
                Assert.Equal(1, point.Cases);
            }
        }

        [Fact]
        public void OutbreakCountsHighRiskPatientsOnceAndGraphsSymptomaticCases()
        {
            int phnId = NewPhn(out _);
            int practiceId = NewPractice(phnId, "2000", -33.87m, 151.21m);
            // Outbreak cases carry HighRisk and Symptomatic flags and an explicit patient ID,
            // which AddCase does not allow.
            int outbreakId = NewNamed("PopulationOutbreak", "Influenza A " + TestDb.Unique());
            // This patient gets two high-risk cases, one symptomatic and one not.
            int patient = TestDb.Unique();
            AddOutbreakCase(practiceId, outbreakId, patient, true, true);
            AddOutbreakCase(practiceId, outbreakId, patient, true, false);
            // Two further patients, neither high risk; one is symptomatic.
            AddOutbreakCase(practiceId, outbreakId, TestDb.Unique(), false, true);
            AddOutbreakCase(practiceId, outbreakId, TestDb.Unique(), false, false);

            using (var api = new ApiContext())
            {
                var point = Assert.Single(api.GetPopulationOutbreakMapDetails(phnId, outbreakId, 24));
                Assert.Equal(2000, point.Code);
                // High-risk patients are counted by distinct patient, so two high-risk cases for
                // one patient give 1. Symptomatic cases are counted per case, giving 2 (the first
                // and third).
                Assert.Equal(1, point.HighRiskPatients);
                Assert.Equal(2, point.SymptomaticCases);

                // The outbreak graph counts only symptomatic cases, so today's single bucket holds
                // 2 of the 4 cases.
                var chart = api.GetPopulationOutbreakGraphDetails(phnId, outbreakId, DateTime.Today);
                Assert.Equal(Days(0), chart.Headings);
                Assert.Equal("2", chart.Data);
                Assert.Equal(2, chart.TotalCases);
            }
        }

        [Fact]
        public void NamesListsLeaveOutDeletedRows()
        {
            // Pairs of rows per reference table; the second of each pair is soft-deleted below.
            int outbreakId = NewNamed("PopulationOutbreak", "Measles " + TestDb.Unique());
            int deletedOutbreak = NewNamed("PopulationOutbreak", "Mumps " + TestDb.Unique());
            int documentId = NewNamed("PopulationDocument", "Discharge " + TestDb.Unique());
            int deletedDocument = NewNamed("PopulationDocument", "Referral " + TestDb.Unique());
            int measureId = NewHealthMeasure("COPD " + TestDb.Unique(), "#FF0000");
            int deletedMeasure = NewHealthMeasure("CKD " + TestDb.Unique(), "#FF0000");
            TestDb.Execute(TestDb.Api, "UPDATE [Ref].[PopulationOutbreak] SET [IsDeleted] = @p1 WHERE [ID] = @p0", deletedOutbreak, true);
            TestDb.Execute(TestDb.Api, "UPDATE [Ref].[PopulationDocument] SET [IsDeleted] = @p1 WHERE [ID] = @p0", deletedDocument, true);
            TestDb.Execute(TestDb.Api, "UPDATE [Ref].[HealthMeasure] SET [IsDeleted] = @p1 WHERE [ID] = @p0", deletedMeasure, true);

            // These lists read every row in the table, so the checks use Contains and
            // DoesNotContain rather than exact contents.
            var outbreaks = ApiContext.GetOutbreakNames();
            Assert.Contains(outbreaks, n => n.ID == outbreakId && n.Name.StartsWith("Measles "));
            Assert.DoesNotContain(outbreaks, n => n.ID == deletedOutbreak);
            var documents = ApiContext.GetPopulationDocumentNames();
            Assert.Contains(documents, n => n.ID == documentId && n.Name.StartsWith("Discharge "));
            Assert.DoesNotContain(documents, n => n.ID == deletedDocument);
            var measures = ApiContext.GetHealthMeasureNames();
            Assert.Contains(measures, n => n.ID == measureId && n.Name.StartsWith("COPD "));
            Assert.DoesNotContain(measures, n => n.ID == deletedMeasure);

            // The single-name reads do not look at IsDeleted.
            Assert.StartsWith("Mumps ", ApiContext.GetPopulationOutbreakName(deletedOutbreak));
            Assert.StartsWith("Referral ", ApiContext.GetPopulationDocumentName(deletedDocument));
        }

        [Fact]
        public void MissingIdsAreRefused()
        {
            using (var api = new ApiContext())
            {
                // Each refused call is checked by its ParamName, and the expected names differ in
                // letter case between methods, so renaming a parameter in ApiContext changes what
                // these assertions expect.
                Assert.Equal("dashboardId", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetDashboardHtml(0)).ParamName);
                Assert.Equal("phnid", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetDashboardsAvailableForPHN(Guid.Empty)).ParamName);
                Assert.Equal("phnID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPopulationHealthGraphDetails(0, 1, DateTime.Today)).ParamName);
                Assert.Equal("phnID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPopulationDocumentsGraphDetails(0, 1, DateTime.Today)).ParamName);
                Assert.Equal("phnID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPopulationHealthMapDetails(0, 1, 24)).ParamName);
                Assert.Equal("phnID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPopulationDocumentsMapDetails(0, 1, 24)).ParamName);
                Assert.Equal("phnID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetPopulationOutbreakMapDetails(0, 1, 24)).ParamName);

                // The outbreak graph does not check the PHN: no practice has PHN 0, so no cases.
                Assert.Equal(0, api.GetPopulationOutbreakGraphDetails(0, 1, DateTime.Today).TotalCases);
            }

            // The names of rows that do not exist are not read as null.
            Assert.Throws<InvalidOperationException>(() => ApiContext.GetHealthMeasureName(int.MaxValue));
            Assert.Throws<InvalidOperationException>(() => ApiContext.GetPopulationOutbreakName(int.MaxValue));
            Assert.Throws<InvalidOperationException>(() => ApiContext.GetPopulationDocumentName(int.MaxValue));
        }

        /// <summary>
        /// Builds the expected Headings string from each offset from today, formatted yyyy-MM-dd
        /// and joined with commas. For example, Days(-1, 0) gives yesterday's date, a comma and
        /// today's date.
        /// </summary>
        private static string Days(params int[] offsets)
        {
            return string.Join(",", offsets.Select(o => DateTime.Today.AddDays(o).ToString("yyyy-MM-dd")));
        }

        /// <summary>
        /// Inserts a PHN with a unique name and a fresh Guid stored as text in ADGUID, then reads
        /// its ID back by that name.
        /// </summary>
        private static int NewPhn(out Guid adGuid)
        {
            string name = "Dashboards " + TestDb.Unique();
            adGuid = Guid.NewGuid();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, adGuid.ToString());
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [dbo].[PHN] WHERE [PHNName] = @p0", name));
        }

        /// <summary>A practice of the PHN at its own post code row (no position when latitude is null).</summary>
        private static int NewPractice(int phnId, string postCode, decimal? latitude, decimal? longitude)
        {
            string name = "Dashboards " + TestDb.Unique();
            // The practice's unique name doubles as the post code row's Suburb. That lets the row
            // be found again even when several rows share the same code text.
            if (latitude.HasValue)
            {
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb], [Latitude], [Longitude]) VALUES (@p0, @p1, @p2, @p3)", postCode, name, latitude, longitude);
            }
            else
            {
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES (@p0, @p1)", postCode, name);
            }
            // INSERT ... SELECT links the practice to the post code row just written by matching
            // on Suburb. Abbreviation and PracticeSoftwareID are fixed values.
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'DB', @p1, 1, c.[ID] FROM [Ref].[PostCode] c WHERE c.[Suburb] = @p0", name, phnId);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }

        /// <summary>A dashboard the PHN may open; names are unique.</summary>
        private static int NewDashboard(int phnId, string name, string html)
        {
            // Inserts the dashboard, reads its ID back by name, and then links it to the PHN
            // through Dashboard.PHNDashboard. That link is what ties the dashboard to one PHN's
            // list.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Dashboard].[Dashboard] ([Name], [DashboardHTML]) VALUES (@p0, @p1)", name, html);
            int id = Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Dashboard].[Dashboard] WHERE [Name] = @p0", name));
            TestDb.Execute(TestDb.Api, "INSERT INTO [Dashboard].[PHNDashboard] ([PHNID], [DashboardID]) VALUES (@p0, @p1)", phnId, id);
            return id;
        }

        /// <summary>A Ref.HealthMeasure row; names are unique.</summary>
        private static int NewHealthMeasure(string name, string colour)
        {
            // CreatedBy and CreatedDate are filled with fixed test values.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[HealthMeasure] ([Name], [Colour], [CreatedBy], [CreatedDate]) VALUES (@p0, @p1, 'tester', @p2)", name, colour, DateTime.Now);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[HealthMeasure] WHERE [Name] = @p0", name));
        }

        /// <summary>A Ref.PopulationDocument or Ref.PopulationOutbreak row; names are unique.</summary>
        private static int NewNamed(string table, string name)
        {
            // The table name goes into the SQL text because identifiers cannot be parameters.
            // Callers pass PopulationDocument or PopulationOutbreak, and both are inserted with
            // just a Name.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[" + table + "] ([Name]) VALUES (@p0)", name);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[" + table + "] WHERE [Name] = @p0", name));
        }

        private static void AddCase(string table, string keyColumn, int practiceId, int keyId, DateTime date)
        {
            // Each case gets a fresh PatientID from TestDb.Unique(), so no two cases added here
            // share a patient. The table and keyColumn arguments pick the Dashboard case table and
            // its reference column.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Dashboard].[" + table + "] ([PracticeID], [PatientID], [" + keyColumn + "], [CaseDate]) VALUES (@p0, @p1, @p2, @p3)",
                practiceId, TestDb.Unique(), keyId, date);
        }

        private static void AddOutbreakCase(int practiceId, int outbreakId, int patientId, bool highRisk, bool symptomatic)
        {
            // CaseDate is the current time, which places the case inside the 24-hour map window
            // and in today's graph bucket.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Dashboard].[PopulationOutbreakCase] ([PracticeID], [PatientID], [OutbreakID], [HighRisk], [Symptomatic], [CaseDate]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                practiceId, patientId, outbreakId, highRisk, symptomatic, DateTime.Now);
        }
    }
}
