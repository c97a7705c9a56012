/*
 * Integration tests that drive ApiContext against a real database for coding reference data,
 * keywords, health measures and editable tables. Each test builds its own rows, and
 * TestDb.Unique() makes their names unique so that a search by name returns exactly one match. The
 * usual path is to create a row, find it by a search, read it by ID, update it, then flip its
 * delete status and check which reads still return it. Where ApiContext offers no create call, the
 * test helpers insert rows with raw SQL through TestDb.Execute and read the new ID back with
 * TestDb.Scalar.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;

    /// <summary>
    /// Job 18: reference-data admin for coding (LOINC, EDC, ICPC, immunisation classifications, ACG EDC),
    /// keywords and their usage, health measures, editable tables.
    /// </summary>
    public class CodingAdminTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every [Fact], so the maps are registered
        /// before each test runs, ahead of any ApiContext call in that test.
        /// </summary>
        public CodingAdminTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void LoincClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                // The unique suffix keeps this name from matching rows left by earlier runs, which
                // is what lets the name search below pass Assert.Single.
                string name = "Loinc class " + TestDb.Unique();
                api.CreateLoincClassification(new LoincClassificationModel { Classification = name }, "tester");

                // Assert.Single both checks that the search found exactly one row and returns that
                // row; its Id is the key for every later call in this test.
                int id = Assert.Single(api.GetLoincClassifications(name)).Id;
                Assert.Equal(name, api.GetLoincClassification(id).Classification);
                // The parameterless list includes the row only while it is not deleted; the check
                // after the toggle shows it dropping out.
                Assert.Contains(api.GetLoincClassifications(), c => c.Id == id);

                api.UpdateLoincClassification(new LoincClassificationModel { Id = id, Classification = name + " v2" }, "tester");
                Assert.Equal(name + " v2", api.GetLoincClassification(id).Classification);

                // Passing true marks the row deleted; it is a soft delete, because the row can
                // still be read afterwards.
                api.ToggleLoincClassificationDeleteStatus(id, true);
                // The search by name still returns the deleted row, now flagged IsDeleted, while
                // the full list below leaves it out, so the two reads filter differently.
                Assert.True(Assert.Single(api.GetLoincClassifications(name)).IsDeleted);
                Assert.DoesNotContain(api.GetLoincClassifications(), c => c.Id == id);
            }
        }

        [Fact]
        public void LoincCodeIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                // The out parameter hands back the classification's name, so the listed code can
                // be checked for showing that name rather than only the ID.
                int classId = NewLoincClassification(api, out string classification);
                string loinc = "L" + TestDb.Unique() + "-4";
                api.CreateLoincCode(new LoincCodeModel { LOINC = loinc, TestName = "HbA1c", LoincClassificationID = classId }, "tester");

                var listed = Assert.Single(api.GetLoincCodes(loinc));
                // The list row carries the classification's text, resolved from the
                // LoincClassificationID given at create.
                Assert.Equal(classification, listed.LoincClassification);
                Assert.Equal("HbA1c", api.GetLoincCode(listed.Id).TestName);
                Assert.Contains(api.GetLoincCodes(), c => c.Id == listed.Id && c.LoincClassification == classification);

                api.UpdateLoincCode(new LoincCodeModel { Id = listed.Id, LOINC = loinc, TestName = "Glucose", LoincClassificationID = classId }, "tester");
                var read = api.GetLoincCode(listed.Id);
                Assert.Equal("Glucose", read.TestName);
                // The stored UpdatedBy is "PSAPI" rather than the "tester" passed to the update
                // call, so that argument is not what ends up in the audit column.
                Assert.Equal("PSAPI", read.UpdatedBy);

                api.ToggleLoincCodeDeleteStatus(listed.Id, true);
                Assert.True(api.GetLoincCode(listed.Id).IsDeleted);
                Assert.DoesNotContain(api.GetLoincCodes(), c => c.Id == listed.Id);
            }
        }

        [Fact]
        public void EdcClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string name = "EDC class " + TestDb.Unique();
                api.CreateEDCClassification(new EDCClassificationModel { Classification = name }, "tester");

                // EDC models use an ID property in capitals, where the LOINC models above use Id.
                int id = Assert.Single(api.GetEDCClassifications(name)).ID;
                Assert.Equal(name, api.GetEDCClassification(id).Classification);
                // GetEDCClassificationValue is the full list for EDC classifications; like the
                // LOINC list, it drops the row once it is marked deleted.
                Assert.Contains(api.GetEDCClassificationValue(), c => c.ID == id);

                api.UpdateEDCClassification(new EDCClassificationModel { ID = id, Classification = name + " v2" }, "tester");
                Assert.Equal(name + " v2", api.GetEDCClassification(id).Classification);

                api.ToggleEDCClassificationDeleteStatus(id, true);
                Assert.True(api.GetEDCClassification(id).IsDeleted);
                Assert.DoesNotContain(api.GetEDCClassificationValue(), c => c.ID == id);
            }
        }

        [Fact]
        public void EdcCodeIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int classId = NewEdcClassification(api, out string classification);
                string impact = "H" + TestDb.Unique();
                // NewEdcImpact inserts the impact with raw SQL; the check that follows confirms
                // the impact list returns it with its Code.
                int impactId = NewEdcImpact(impact);
                Assert.Contains(api.GetEDCImpactValue(), i => i.ID == impactId && i.Code == impact);
                string code = "EDC" + TestDb.Unique();
                api.CreateEDCCode(new EDCCodeModel { Code = code, EDCClassificationID = classId, EDCImpactID = impactId }, "tester");

                var listed = Assert.Single(api.GetEDCCodes(code));
                Assert.Equal(classification, listed.EDCClassification);
                // The listed code shows the impact's Code text, resolved from EDCImpactID, next to
                // the classification name.
                Assert.Equal(impact, listed.EDCImpact);
                Assert.Equal(code, api.GetEDCCode(listed.ID).Code);

                string otherImpact = "L" + TestDb.Unique();
                // A second impact row gives the update something different to point at.
                int otherImpactId = NewEdcImpact(otherImpact);
                api.UpdateEDCCode(new EDCCodeModel { ID = listed.ID, Code = code + "X", EDCClassificationID = classId, EDCImpactID = otherImpactId }, "tester");
                var read = api.GetEDCCode(listed.ID);
                Assert.Equal(code + "X", read.Code);
                // After the update, the read resolves the new impact's code, so the update
                // rewrites EDCImpactID and not only the Code text.
                Assert.Equal(otherImpact, read.EDCImpact);

                api.ToggleEDCCodeDeleteStatus(listed.ID, true);
                Assert.True(api.GetEDCCode(listed.ID).IsDeleted);
            }
        }

        [Fact]
        public void IcpcClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string name = "ICPC class " + TestDb.Unique();
                api.CreateICPCClassification(new ICPCClassificationModel { Classification = name }, "tester");

                int id = Assert.Single(api.GetICPCClassifications(name)).Id;
                // CreatedBy is read back as "PSAPI" although "tester" was passed to the create
                // call.
                Assert.Equal("PSAPI", api.GetICPCClassification(id).CreatedBy);

                api.UpdateICPCClassification(new ICPCClassificationModel { Id = id, Classification = name + " v2" }, "tester");
                Assert.Equal(name + " v2", api.GetICPCClassification(id).Classification);

                api.ToggleICPCClassificationDeleteStatus(id, true);
                Assert.True(api.GetICPCClassification(id).IsDeleted);
            }
        }

        [Fact]
        public void IcpcCodesAreListedBySearch()
        {
            using (var api = new ApiContext())
            {
                string icpc = "T" + TestDb.Unique();
                // NewIcpcCode returns the ID of the inserted row, which the search by ICPC text
                // must then return.
                int id = NewIcpcCode(icpc, "Diabetes");

                var listed = Assert.Single(api.GetICPCCodes(icpc));
                Assert.Equal(id, listed.ID);
                Assert.Equal("Diabetes", listed.Description);
            }
        }

        [Fact]
        public void ImmunisationClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string name = "Vaccine class " + TestDb.Unique();
                api.CreateImmunisationClassification(new ImmunisationClassificationModel { Classification = name }, "tester");

                int id = Assert.Single(api.GetImmunisationClassifications(name)).Id;
                Assert.Equal(name, api.GetImmunisationClassification(id).Classification);

                api.UpdateImmunisationClassification(new ImmunisationClassificationModel { Id = id, Classification = name + " v2" }, "tester");
                Assert.Equal(name + " v2", api.GetImmunisationClassification(id).Classification);

                api.ToggleImmunisationClassificationDeleteStatus(id, true);
                Assert.True(api.GetImmunisationClassification(id).IsDeleted);
            }
        }

        [Fact]
        public void AcgEdcClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string name = "ACG class " + TestDb.Unique();
                // The ACG EDC create and update calls take no user-name argument, unlike the EDC
                // calls above.
                api.CreateACGEDCClassification(new ACGEDCClassificationModel { Classification = name });

                // GetACGEDCClassification is overloaded: with a string it returns a collection of
                // matches, and with an int it returns one row. The key is read as GCPHNID but
                // passed back as Id on the update model.
                int id = Assert.Single(api.GetACGEDCClassification(name)).GCPHNID;
                Assert.Equal(name, api.GetACGEDCClassification(id).Classification);
                Assert.Contains(api.GetACGEDCClassifications(), c => c.GCPHNID == id);

                api.UpdateACGEDCClassification(new ACGEDCClassificationModel { Id = id, Classification = name + " v2" });
                Assert.Equal(name + " v2", api.GetACGEDCClassification(id).Classification);

                // The status call takes "active": false marks the classification deleted.
                api.ToggleACGEDCClassificationDeleteStatus(id, false);
                // The row is still readable by ID after the toggle, now flagged deleted, while the
                // full list below leaves it out.
                Assert.True(api.GetACGEDCClassification(id).IsDeleted);
                Assert.DoesNotContain(api.GetACGEDCClassifications(), c => c.GCPHNID == id);

                // Passing true restores the row, the reverse of the EDC and LOINC toggles, where
                // true deletes.
                api.ToggleACGEDCClassificationDeleteStatus(id, true);
                Assert.False(api.GetACGEDCClassification(id).IsDeleted);
            }
        }

        [Fact]
        public void AcgEdcCodeIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                // An ACG EDC code is tied to a classification made through the plain EDC create
                // call, so both sets of calls share that classification.
                int classId = NewEdcClassification(api, out string classification);
                string code = "ACG" + TestDb.Unique();
                api.CreateACGEDCCode(new ACGEDCCodeModel { Code = code, EDCClassificationID = classId });

                // The string overload searches by code and returns a collection; the int overload
                // used next returns a single row.
                var listed = Assert.Single(api.GetACGEDCCode(code));
                Assert.Equal(classification, listed.Classification);
                Assert.Equal(code, api.GetACGEDCCode(listed.GCPHNID).Code);
                // The same code shows up in the EDC code search with an empty impact string, so
                // ACG EDC codes and EDC codes are the same rows and GCPHNID matches the EDC ID.
                Assert.Equal("", Assert.Single(api.GetEDCCodes(code)).EDCImpact);
                // An ACG EDC code is created without an impact, so EDCImpactID reads back as null
                // while the list shows "".
                Assert.Null(api.GetEDCCode(listed.GCPHNID).EDCImpactID);

                api.UpdateACGEDCCode(new ACGEDCCodeModel { Id = listed.GCPHNID, Code = code + "X", EDCClassificationID = classId });
                var read = api.GetACGEDCCode(listed.GCPHNID);
                Assert.Equal(code + "X", read.Code);
                // UpdatedBy reads back as "PSAPI", and no user name was passed here at all.
                Assert.Equal("PSAPI", read.UpdatedBy);

                // As with ACG EDC classifications, false marks the code deleted.
                api.ToggleACGEDCCodeDeleteStatus(listed.GCPHNID, false);
                Assert.True(api.GetACGEDCCode(listed.GCPHNID).IsDeleted);
            }
        }

        [Fact]
        public void KeywordIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string name = "Keyword " + TestDb.Unique();
                // The keyword calls take no user-name argument.
                api.CreateKeyword(new KeywordModel { Name = name });

                var listed = Assert.Single(api.GetKeywords(name));
                // GetKeywordByName finds a single keyword by its name; after the rename below, the
                // old name finds nothing and the result is null.
                Assert.Equal(listed.ID, api.GetKeywordByName(name).ID);
                Assert.Equal(name, api.GetKeyword(listed.ID).Name);
                // GetKeywordNames returns ID and name pairs, and this keyword appears with its
                // current name.
                Assert.Contains(api.GetKeywordNames(), k => k.ID == listed.ID && k.Name == name);

                api.UpdateKeyword(new KeywordModel { ID = listed.ID, Name = name + " v2" });
                Assert.Equal(name + " v2", api.GetKeyword(listed.ID).Name);
                Assert.Null(api.GetKeywordByName(name));

                api.ToggleKeywordDeleteStatus(listed.ID, true);
                Assert.True(api.GetKeyword(listed.ID).IsDeleted);
            }
        }

        [Fact]
        public void KeywordUsageNamesTheReportsAndTemplatesThatUseIt()
        {
            using (var api = new ApiContext())
            {
                string name = "Keyword " + TestDb.Unique();
                api.CreateKeyword(new KeywordModel { Name = name });
                int keywordId = api.GetKeywordByName(name).ID;
                // A keyword with no links still returns a usage object, whose report and template
                // lists are empty rather than null.
                var unused = api.GetKeywordUsage(keywordId);
                Assert.Empty(unused.ReportNames);
                Assert.Empty(unused.TemplateNames);

                string title = "Report " + TestDb.Unique();
                string type = "Type " + TestDb.Unique();
                // A report needs a report type, so a uniquely named type is created and its ID is
                // looked up by name inside the report model.
                api.CreateReportType(new ReportTypeModel { Type = type }, "tester");
                api.CreateReport(new ReportModel
                {
                    Title = title,
                    ReportTypeID = api.GetReportTypes(type).Single().ID,
                    ReportPriorityID = 1,
                    ReportGroupID = 1,
                    ReportKeywords = new List<ReportKeywordModel> { new ReportKeywordModel { ID = -1, KeywordID = keywordId } }
                }, "tester");

                string templateTitle = "Template " + TestDb.Unique();
                string templateType = "Type " + TestDb.Unique();
                api.CreateTemplateType(new TemplateTypeModel { Type = templateType }, "tester");
                api.CreateTemplate(new TemplateModel
                {
                    Title = templateTitle,
                    TemplateTypeID = api.GetTemplateTypes(templateType).Single().ID,
                    TemplateKeywords = new List<TemplateKeywordModel> { new TemplateKeywordModel { ID = -1, KeywordID = keywordId } }
                });

                // Linking the keyword from one report and one template is all that should now show
                // up in its usage.
                var usage = api.GetKeywordUsage(keywordId);
                Assert.Equal(name, usage.Name);
                // Assert.Equal on sequences compares item by item, so usage must list exactly this
                // one report title and this one template title.
                Assert.Equal(new[] { title }, usage.ReportNames);
                Assert.Equal(new[] { templateTitle }, usage.TemplateNames);
            }
        }

        [Fact]
        public void HealthMeasureIsCreatedWithItsCodesAndTermsListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string icpc = "T" + TestDb.Unique();
                // The ICPC row is inserted directly, and its ID is what the measure links to.
                int icpcId = NewIcpcCode(icpc, "Asthma");
                string name = "Measure " + TestDb.Unique();
                // The measure and its child lists are saved in one create call; children with ID
                // -1 are inserted.
                api.CreateHealthMeasure(new HealthMeasureModel
                {
                    Name = name,
                    Description = "Asthma care",
                    Colour = "#00ff00",
                    HealthMeasureICPCCodes = new List<HealthMeasureICPCModel> { new HealthMeasureICPCModel { ID = -1, ICPCID = icpcId } },
                    HealthMeasureTermsToIgnore = new List<HealthMeasureTermsToIgnoreModel> { new HealthMeasureTermsToIgnoreModel { ID = -1, Term = "resolved" } }
                });

                var listed = Assert.Single(api.GetHealthMeasures(name));
                Assert.Equal("#00ff00", listed.Colour);
                // The list row carries each ICPC link with the code's ICPC text and description
                // joined in.
                var listedLink = Assert.Single(listed.HealthMeasureICPCCodes);
                Assert.Equal(icpc, listedLink.ICPCCode);
                Assert.Equal("Asthma", listedLink.ICPCDescription);
                Assert.Equal("resolved", Assert.Single(listed.HealthMeasureTermsToIgnore).Term);

                var read = api.GetHealthMeasure(listed.ID);
                var link = Assert.Single(read.HealthMeasureICPCCodes);
                Assert.Equal("Asthma", link.ICPCDescription);
                // GetHealthMeasureName and GetHealthMeasureNames are static and are called on the
                // type, not on the api instance.
                Assert.Equal(name, ApiContext.GetHealthMeasureName(listed.ID));
                Assert.Contains(ApiContext.GetHealthMeasureNames(), n => n.ID == listed.ID);

                // The model read back is edited in place and sent whole to the update call, child
                // lists included.
                read.Description = "Asthma review";
                // Setting IsDeleted on an existing term marks it for soft deletion within the same
                // update.
                read.HealthMeasureTermsToIgnore[0].IsDeleted = true;
                // The new term needs HealthMeasureID set as well as ID -1, because it is added
                // through an update and not through the measure's create.
                read.HealthMeasureTermsToIgnore.Add(new HealthMeasureTermsToIgnoreModel { ID = -1, HealthMeasureID = listed.ID, Term = "history of" });
                api.UpdateHealthMeasure(read);
                var updated = api.GetHealthMeasure(listed.ID);
                Assert.Equal("Asthma review", updated.Description);
                // Only the new term comes back, so reads of a measure leave out deleted child
                // rows.
                Assert.Equal("history of", Assert.Single(updated.HealthMeasureTermsToIgnore).Term);

                // Each link, each term and then the measure itself has its own toggle call;
                // deleting the measure is a separate step.
                api.ToggleHealthMeasureICPCDeleteStatus(link.ID, true);
                api.ToggleHealthMeasureTermsToIgnoreDeleteStatus(updated.HealthMeasureTermsToIgnore[0].ID, true);
                api.ToggleHealthMeasureDeleteStatus(listed.ID, true);
                var deleted = api.GetHealthMeasure(listed.ID);
                // The deleted measure can still be read by ID; its child lists come back empty
                // because each child was deleted first.
                Assert.True(deleted.IsDeleted);
                Assert.Empty(deleted.HealthMeasureICPCCodes);
                Assert.Empty(deleted.HealthMeasureTermsToIgnore);
                // The static names list leaves out deleted measures.
                Assert.DoesNotContain(ApiContext.GetHealthMeasureNames(), n => n.ID == listed.ID);
            }
        }

        [Fact]
        public void CreatingAHealthMeasureSkipsCodeLinksThatAlreadyHaveAnId()
        {
            using (var api = new ApiContext())
            {
                int icpcId = NewIcpcCode("T" + TestDb.Unique(), "Gout");
                string name = "Measure " + TestDb.Unique();
                api.CreateHealthMeasure(new HealthMeasureModel
                {
                    Name = name,
                    HealthMeasureICPCCodes = new List<HealthMeasureICPCModel> { new HealthMeasureICPCModel { ID = 5, ICPCID = icpcId } }
                });

                // A link with a positive ID such as 5 counts as an existing link and is not
                // inserted on create, so the new measure has no links.
                Assert.Empty(Assert.Single(api.GetHealthMeasures(name)).HealthMeasureICPCCodes);
            }
        }

        [Fact]
        public void EditableTablesListThoseNotDeleted()
        {
            using (var api = new ApiContext())
            {
                string title = "Table " + TestDb.Unique();
                // Two rows share one prefix, one live and one inserted already deleted, so one
                // list call can show the filter.
                NewEditableTable(title, false);
                NewEditableTable(title + " gone", true);

                // Filtering on the prefix ignores editable tables from other tests and runs,
                // leaving only this test's rows.
                var listed = api.GetEditableTables().Where(t => t.Title.StartsWith(title)).ToList();
                // Only the live row is listed, and its ActionName is the "Edit" + title value that
                // the helper wrote.
                Assert.Equal("Edit" + title, Assert.Single(listed).ActionName);
            }
        }

        [Fact]
        public void ReadsWithoutAnIdOrNameAreRefused()
        {
            using (var api = new ApiContext())
            {
                // IDs of zero or below are refused before any lookup, with an
                // ArgumentOutOfRangeException whose ParamName is "id"; 0 and -1 are both checked.
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetLoincCode(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetEDCCode(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetICPCClassification(-1)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetACGEDCCode(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetKeywordUsage(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetHealthMeasure(0)).ParamName);
                // An empty keyword name is refused in the same way, with ParamName "name".
                Assert.Equal("name", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetKeywordByName("")).ParamName);
            }
        }

        [Fact]
        public void AMissingRowThrowsFromTheModelReadsButIsNullFromTheProcedureReads()
        {
            using (var api = new ApiContext())
            {
                // int.MaxValue stands for an ID with no row; the model reads throw
                // InvalidOperationException for it.
                Assert.Throws<InvalidOperationException>(() => api.GetKeyword(int.MaxValue));
                Assert.Throws<InvalidOperationException>(() => api.GetEDCClassification(int.MaxValue));
                // GetKeywordByName and the ACG EDC reads by ID return null for a missing row
                // instead of throwing.
                Assert.Null(api.GetKeywordByName("No keyword " + TestDb.Unique()));
                Assert.Null(api.GetACGEDCCode(int.MaxValue));
                Assert.Null(api.GetACGEDCClassification(int.MaxValue));
            }
        }

        [Fact]
        public void UpdatingAnAcgEdcCodeWithoutAnIdIsRefused()
        {
            using (var api = new ApiContext())
            {
                int classId = NewEdcClassification(api, out string unused);
                string code = "ACG" + TestDb.Unique();
                api.CreateACGEDCCode(new ACGEDCCodeModel { Code = code, EDCClassificationID = classId });

                // The model's Id is left at its default of 0, and the update fails in the database
                // with a SqlException instead of a range check.
                Assert.Throws<System.Data.SqlClient.SqlException>(() => api.UpdateACGEDCCode(new ACGEDCCodeModel { Code = code + "X", EDCClassificationID = classId }));
                // The failed update renamed nothing, so searching for the new code finds no rows.
                Assert.Empty(api.GetACGEDCCode(code + "X"));
            }
        }

        [Fact]
        public void UpdatingOrTogglingAKeywordThatDoesNotExistChangesNothing()
        {
            using (var api = new ApiContext())
            {
                string name = "Keyword " + TestDb.Unique();
                // An update or toggle aimed at an ID that does not exist throws nothing.
                api.UpdateKeyword(new KeywordModel { ID = int.MaxValue, Name = name });
                api.ToggleKeywordDeleteStatus(int.MaxValue, true);

                // Nor does it create a row, since a search for the name sent in the update finds
                // nothing.
                Assert.Empty(api.GetKeywords(name));
            }
        }

        /// <summary>
        /// Makes a LOINC classification with a unique name and finds its ID by searching for that
        /// name; the name comes back through the out parameter.
        /// </summary>
        private static int NewLoincClassification(ApiContext api, out string name)
        {
            name = "Loinc class " + TestDb.Unique();
            api.CreateLoincClassification(new LoincClassificationModel { Classification = name }, "tester");
            return api.GetLoincClassifications(name).Single().Id;
        }

        /// <summary>
        /// Works like NewLoincClassification, but for EDC classifications, which are keyed by ID.
        /// </summary>
        private static int NewEdcClassification(ApiContext api, out string name)
        {
            name = "EDC class " + TestDb.Unique();
            api.CreateEDCClassification(new EDCClassificationModel { Classification = name }, "tester");
            return api.GetEDCClassifications(name).Single().ID;
        }

        /// <summary>EDC impacts have no create call: the test puts its own row in.</summary>
        private static int NewEdcImpact(string code)
        {
            // The ID is read back by Code, so the caller must pass a unique code, or Scalar could
            // return another row's ID.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[EDCImpact] ([Code], [IsDeleted]) VALUES (@p0, @p1)", code, false);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[EDCImpact] WHERE [Code] = @p0", code));
        }

        /// <summary>ICPC codes have no create call: the test puts its own row in.</summary>
        private static int NewIcpcCode(string icpc, string description)
        {
            // Only the description and the ICPC text come from the caller; the other columns get
            // fixed values, and DocleCode is the ICPC text with "D" in front.
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [Ref].[ICPCCode] ([Grouper], [DocleCode], [TermID], [Description], [ICPC], [ICPCClassificationID], [CreatedBy], [CreatedDate]) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                "G", "D" + icpc, 1, description, icpc, 1, "tester", DateTime.Now);
            // The ID is looked up by the ICPC text, which callers build with TestDb.Unique() so
            // that it matches one row.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[ICPCCode] WHERE [ICPC] = @p0", icpc));
        }

        /// <summary>The editable-table catalogue has no create call: the test puts its own row in.</summary>
        private static void NewEditableTable(string title, bool deleted)
        {
            // Writes the IsDeleted flag straight into the row, which is how the list test gets a
            // deleted table without any API call; the title is reused inside Description and
            // ActionName.
            TestDb.Execute(TestDb.Api,
                "INSERT INTO [DataManagement].[EditableTable] ([Title], [Description], [ActionName], [CreatedBy], [CreatedDate], [IsDeleted]) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                title, "Rows of " + title, "Edit" + title, "tester", DateTime.Now, deleted);
        }
    }
}
