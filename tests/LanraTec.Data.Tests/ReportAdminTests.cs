/*
 * Integration tests for the reference-data admin calls of ApiContext: reports and their keyword
 * links, report types, priorities, groups, criteria and classifications. Most tests follow a
 * create, search, read by id, update, toggle deleted cycle and check each step through the API.
 * The tests show that searches match case-insensitively as SQL LIKE patterns, that deleting is a
 * flag (rows stay readable by id but leave the name lists) and that audit columns read "PSAPI"
 * whatever user string is passed. Names come from Name(), so a search for one test's row cannot
 * also hit another's.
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
    /// Job 16: reference-data admin for reports (definitions and keywords, types, priorities, groups,
    /// criteria and their classifications).
    /// </summary>
    public class ReportAdminTests
    {
        /// <summary>
        /// The maps are registered before each test, because xUnit builds a new instance per test.
        /// </summary>
        public ReportAdminTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void ReportIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int typeId = NewReportType(api);
                string title = Name("Report");
                // The ampersand in Description is asserted below to come back unchanged.
                api.CreateReport(new ReportModel
                {
                    Title = title,
                    Description = "Checks & balances",
                    ReportText = "<p>Text</p>",
                    Colour = "#112233",
                    ReportTypeID = typeId,
                    ReportPriorityID = 1,
                    ReportGroupID = 1,
                    ReportKeywords = new List<ReportKeywordModel>()
                }, "tester");

                // The search is given the lowercased title and still finds the report, so title
                // search ignores case.
                var listed = Assert.Single(api.GetReports(title.ToLowerInvariant()));
                Assert.Equal("Checks & balances", listed.Description);
                Assert.Equal("High", listed.Priority);
                Assert.Equal("Clinical", listed.Group);
                // The priority and group are picked from these lists.
                Assert.Contains(api.GetReportPriorityNames(), p => p.ID == listed.ReportPriorityID && p.Priority == listed.Priority);
                Assert.Contains(api.GetReportGroupNames(), g => g.ID == listed.ReportGroupID && g.Name == listed.Group);

                var read = api.GetReport(listed.ID);
                Assert.Equal(title, read.Title);
                Assert.Equal("<p>Text</p>", read.ReportText);
                Assert.Equal(typeId, read.ReportTypeID);
                // GetReportNames gives the report id in GCPHNID, not ID.
                Assert.Contains(api.GetReportNames(), n => n.GCPHNID == listed.ID);

                read.Title = title + " v2";
                // Changing the priority id to 2 is read back below as "Medium".
                read.ReportPriorityID = 2;
                api.UpdateReport(read, "tester");
                var updated = api.GetReport(listed.ID);
                Assert.Equal(title + " v2", updated.Title);
                Assert.Equal("Medium", updated.Priority);
                // The stored editor is "PSAPI" although "tester" was passed, so the user argument
                // does not reach UpdatedBy.
                Assert.Equal("PSAPI", updated.UpdatedBy);

                // The toggle only flags the row: GetReport still returns it with IsDeleted set,
                // while GetReportNames drops it.
                api.ToggleReportDeleteStatus(listed.ID, true);
                Assert.True(api.GetReport(listed.ID).IsDeleted);
                Assert.DoesNotContain(api.GetReportNames(), n => n.GCPHNID == listed.ID);
            }
        }

        [Fact]
        public void ReportTypeIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string type = Name("Type");
                api.CreateReportType(new ReportTypeModel { Type = type }, "tester");

                var listed = Assert.Single(api.GetReportTypes(type));
                var read = api.GetReportType(listed.ID);
                Assert.Equal(type, read.Type);
                // CreatedBy also reads "PSAPI" rather than the "tester" passed to
                // CreateReportType.
                Assert.Equal("PSAPI", read.CreatedBy);

                // Update finds the row by ID and rewrites its Type.
                api.UpdateReportType(new ReportTypeModel { ID = listed.ID, Type = type + " v2" }, "tester");
                Assert.Equal(type + " v2", api.GetReportType(listed.ID).Type);
                Assert.Contains(api.GetReportTypeNames(), n => n.ID == listed.ID && n.Type == type + " v2");

                api.ToggleReportTypeDeleteStatus(listed.ID, true);
                Assert.True(api.GetReportType(listed.ID).IsDeleted);
                Assert.DoesNotContain(api.GetReportTypeNames(), n => n.ID == listed.ID);

                // Toggling back to false returns the type to the names list, so the flag works
                // both ways.
                api.ToggleReportTypeDeleteStatus(listed.ID, false);
                Assert.Contains(api.GetReportTypeNames(), n => n.ID == listed.ID);
            }
        }

        [Fact]
        public void ReportCriterionIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int reportId = NewReport(api);
                string classification = Name("Immunisation class");
                api.CreateReportImmunisationClassification(new ReportImmunisationClassificationModel { Classification = classification });
                // The classification id is taken from GCPHNID, the id field these entities expose.
                int classId = Assert.Single(api.GetReportImmunisationClassification(classification)).GCPHNID;
                string typeName = Name("Vaccine");

                api.CreateReportImmunisation(new ReportImmunisationModel { ReportID = reportId, ImmunisationClassificationID = classId, TypeName = typeName });

                // The search by type name returns the joined classification name along with the
                // ids.
                var listed = Assert.Single(api.GetReportImmunisation(typeName));
                Assert.Equal(reportId, listed.ReportID);
                Assert.Equal(classification, listed.Classification);
                // The int overload reads one criterion by id, while the string overload searches.
                var read = api.GetReportImmunisation(listed.GCPHNID);
                Assert.Equal(typeName, read.TypeName);

                // These models name their key Id, not ID.
                api.UpdateReportImmunisation(new ReportImmunisationModel { Id = listed.GCPHNID, ReportID = reportId, ImmunisationClassificationID = classId, TypeName = typeName + " v2" });
                Assert.Equal(typeName + " v2", api.GetReportImmunisation(listed.GCPHNID).TypeName);

                api.ToggleReportImmunisationDeleteStatus(listed.GCPHNID, true);
                Assert.True(api.GetReportImmunisation(listed.GCPHNID).IsDeleted);
            }
        }

        [Fact]
        public void ReportClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string classification = Name("Drug class");
                api.CreateReportDrugClassification(new ReportDrugClassificationModel { Classification = classification });

                var listed = Assert.Single(api.GetReportDrugClassification(classification));
                Entities.ReportDrugClassification read = api.GetReportDrugClassification(listed.GCPHNID);
                Assert.Equal(classification, read.Classification);
                // The classification also appears in the full list that
                // GetReportDrugClassifications returns.
                Assert.Contains(api.GetReportDrugClassifications(), c => c.GCPHNID == listed.GCPHNID);

                api.UpdateReportDrugClassification(new ReportDrugClassificationModel { Id = listed.GCPHNID, Classification = classification + " v2" });
                Assert.Equal(classification + " v2", ((Entities.ReportDrugClassification)api.GetReportDrugClassification(listed.GCPHNID)).Classification);

                api.ToggleReportDrugClassificationDeleteStatus(listed.GCPHNID, true);
                Assert.True(((Entities.ReportDrugClassification)api.GetReportDrugClassification(listed.GCPHNID)).IsDeleted);
                // Both names of the dropdown list leave out a deleted classification.
                Assert.DoesNotContain(api.GetReportDrugClassifications(), c => c.GCPHNID == listed.GCPHNID);
                // GetReportMedicationClassifications is the second name mentioned above.
                Assert.DoesNotContain(api.GetReportMedicationClassifications(), c => c.GCPHNID == listed.GCPHNID);
            }
        }

        [Fact]
        public void UpdateReportAddsNewKeywordsAndDropsThoseMarkedDeleted()
        {
            using (var api = new ApiContext())
            {
                string firstName = Name("Keyword");
                int first = NewKeyword(api, firstName);
                // Each keyword gets its own Name(), so GetKeywordByName resolves to this test's
                // keyword.
                int second = NewKeyword(api, Name("Keyword"));
                string title = Name("Keyword report");
                api.CreateReport(new ReportModel
                {
                    Title = title,
                    ReportTypeID = NewReportType(api),
                    ReportPriorityID = 1,
                    ReportGroupID = 1,
                    ReportKeywords = new List<ReportKeywordModel> { new ReportKeywordModel { ID = -1, KeywordID = first } }
                }, "tester");
                // GetReports returns the keyword links together with each keyword's name.
                var report = Assert.Single(api.GetReports(title));
                var kept = Assert.Single(report.ReportKeywords);
                Assert.Equal(first, kept.KeywordID);
                Assert.Equal(firstName, kept.Keyword);

                // Setting IsDeleted on an existing link tells UpdateReport to drop it, and a link
                // with ID -1 is added as new.
                kept.IsDeleted = true;
                report.ReportKeywords.Add(new ReportKeywordModel { ID = -1, KeywordID = second });
                api.UpdateReport(report, "tester");

                // After the update only the second keyword remains linked.
                Assert.Equal(new[] { second }, api.GetReport(report.ID).ReportKeywords.Select(k => k.KeywordID));
            }
        }

        [Fact]
        public void DiagnosisCriterionTakesAKnownIcpcCodeAndRefusesAnUnknownOne()
        {
            using (var api = new ApiContext())
            {
                int reportId = NewReport(api);
                // The code is closed with "#" and made unique, so this test's search cannot match
                // codes from other rows; the fixed TermID and classification id of 1 just satisfy
                // the insert.
                string icpc = "Q" + TestDb.Unique() + "#";
                TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[ICPCCode] ([TermID], [ICPC], [ICPCClassificationID], [CreatedBy], [CreatedDate]) VALUES (1, @p0, 1, 'test', @p1)", icpc, DateTime.Now);
                api.CreateReportDiagnosisClassification(new ReportDiagnosisClassificationModel { Classification = "Diagnosis class " + icpc });
                int classId = Assert.Single(api.GetReportDiagnosisClassification("Diagnosis class " + icpc)).GCPHNID;

                // The lowercased code is accepted, and the listing below returns it in the
                // reference row's case.
                api.CreateReportDiagnosis(new ReportDiagnosisModel { ReportID = reportId, ICPC2 = icpc.ToLowerInvariant(), DiagnosisClassificationID = classId });

                var listed = Assert.Single(api.GetReportDiagnosis(icpc));
                Assert.Equal(icpc, listed.ICPC2);
                Assert.Equal(reportId, listed.ReportID);
                // A code that is not in the reference table makes the database refuse the insert,
                // and the next line shows that no criterion row was added.
                Assert.Throws<SqlException>(() => api.CreateReportDiagnosis(new ReportDiagnosisModel { ReportID = reportId, ICPC2 = icpc + "X", DiagnosisClassificationID = classId }));
                Assert.Single(api.GetReportDiagnosis(icpc));
            }
        }

        [Fact]
        public void ReadsWithoutAnIdAreRefused()
        {
            using (var api = new ApiContext())
            {
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReport(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportType(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportImmunisation(0)).ParamName);
                // -1 is refused like 0, so an id must be positive.
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetReportDiagnosisClassification(-1)).ParamName);
            }
        }

        [Fact]
        public void ReadingAReportThatDoesNotExistThrows()
        {
            using (var api = new ApiContext())
            {
                // int.MaxValue stands for an id with no row; a missing report throws instead of
                // returning null.
                Assert.Throws<InvalidOperationException>(() => api.GetReport(int.MaxValue));
            }
        }

        [Fact]
        public void UpdatingAClassificationWithoutAnIdIsRefused()
        {
            using (var api = new ApiContext())
            {
                string classification = Name("Diagnosis class");
                api.CreateReportDiagnosisClassification(new ReportDiagnosisClassificationModel { Classification = classification });

                // With Id left at 0, the update is refused by the database, not by an argument
                // check, and the error names @ID.
                var refused = Assert.Throws<SqlException>(() => api.UpdateReportDiagnosisClassification(new ReportDiagnosisClassificationModel { Classification = classification + " v2" }));
                Assert.Contains("@ID", refused.Message);
                // The refused update leaves the original name in place.
                Assert.Single(api.GetReportDiagnosisClassification(classification));
            }
        }

        [Fact]
        public void ClassificationSearchMatchesAsLikeIgnoringCaseAndNullListsAll()
        {
            using (var api = new ApiContext())
            {
                string unique = TestDb.Unique().ToString();
                string classification = "Drug Zq" + unique + "Class";
                api.CreateReportDrugClassification(new ReportDrugClassificationModel { Classification = classification });

                // A lowercase fragment from the middle of the name matches, so the search is a
                // case-insensitive substring match.
                Assert.Single(api.GetReportDrugClassification("zq" + unique + "c"));
                // The "_" acts as a LIKE wildcard standing for the single letter "C".
                Assert.Single(api.GetReportDrugClassification("Zq" + unique + "_lass"));
                // A fragment that is not in the name returns nothing.
                Assert.Empty(api.GetReportDrugClassification("Zq" + unique + "X"));
                // A null pattern lists every classification.
                Assert.Contains(api.GetReportDrugClassification(null), c => c.Classification == classification);
            }
        }

        /// <summary>A name no other row holds, closed so that it is no prefix of another.</summary>
        private static string Name(string prefix)
        {
            // For example, "Type #12#" cannot match "Type #123#" in a LIKE search, because the
            // closing # differs.
            return prefix + " #" + TestDb.Unique() + "#";
        }

        private static int NewReportType(ApiContext api)
        {
            string type = Name("Type");
            api.CreateReportType(new ReportTypeModel { Type = type }, "tester");
            // Single holds because the name from Name() matches only this type.
            return api.GetReportTypes(type).Single().ID;
        }

        private static int NewReport(ApiContext api)
        {
            string title = Name("Report");
            api.CreateReport(new ReportModel { Title = title, ReportTypeID = NewReportType(api), ReportPriorityID = 1, ReportGroupID = 1, ReportKeywords = new List<ReportKeywordModel>() }, "tester");
            // The report's id is found again by its unique title.
            return api.GetReports(title).Single().ID;
        }

        private static int NewKeyword(ApiContext api, string name)
        {
            api.CreateKeyword(new KeywordModel { Name = name });
            // The keyword's id is looked up by the name it was created under.
            return api.GetKeywordByName(name).ID;
        }
    }
}
