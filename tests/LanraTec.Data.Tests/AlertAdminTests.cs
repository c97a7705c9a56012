/*
 * xUnit tests that run ApiContext against the test database through full create, list, read,
 * update and delete-toggle sequences for each kind of alert reference data. Each test builds the
 * rows it needs, named with TestDb.Unique, so a search by that name can be asserted to return
 * exactly one row even when the database already holds other data. Prerequisite rows come from
 * private helpers, which either go through ApiContext or insert with raw SQL via TestDb.Execute
 * and read the new ID back. Other tests pin down specific behaviour: HTML-encoded storage,
 * case-insensitive substring search, id validation, and how missing rows and bad codes are
 * handled.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;
    using Entities = LanraTec.Data.Api.Entities;

    /// <summary>
    /// Job 17: reference-data admin for alerts (rules and their filters, classes, data types and
    /// names; alert diagnoses, pathology and its classifications, GP actions, medications and
    /// medication rule filters).
    /// </summary>
    public class AlertAdminTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test method, so RegisterMaps runs
        /// before each test, not once per class.
        /// </summary>
        public AlertAdminTests()
        {
            TestDb.RegisterMaps();
        }

        [Fact]
        public void AlertRuleIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                // The filter row is inserted with raw SQL, and its generated ID is what the rule
                // points at.
                int filterId = NewRuleFilter(out string filter);
                string name = "Rule " + TestDb.Unique();
                api.CreateAlertRule(new AlertRuleModel { RuleName = name, RuleFilterID = filterId, AlertMessage = "Check kidney function", AlertRecommendation = "Order a test" });

                // Assert.Single holds only because the unique rule name makes the search match
                // this rule alone.
                var listed = Assert.Single(api.GetAlertRules(name));
                Assert.Equal("Check kidney function", listed.AlertMessage);
                // The listed Description is the filter's text, which NewRuleFilter also stores as
                // Description, so the listing carries the joined filter row.
                Assert.Equal(filter, listed.Description);
                Assert.Contains(api.GetAlertRuleFilters(), f => f.ID == filterId && f.Description == filter);

                var read = api.GetAlertRule(listed.ID);
                Assert.Equal(name, read.RuleName);
                Assert.Equal("Order a test", read.AlertRecommendation);
                Assert.Equal(filterId, read.RuleFilterID);
                Assert.Equal("PSAPI", read.CreatedBy);
                // The names list exposes the rule's ID under GCPHNID, not under ID.
                Assert.Contains(api.GetAlertRuleNames(), n => n.GCPHNID == listed.ID && n.RuleName == name);

                api.UpdateAlertRule(new AlertRuleModel { Id = listed.ID, RuleName = name + " v2", RuleFilterID = filterId, AlertMessage = "Recheck", AlertRecommendation = "Refer" });
                var updated = api.GetAlertRule(listed.ID);
                Assert.Equal(name + " v2", updated.RuleName);
                Assert.Equal("Recheck", updated.AlertMessage);
                Assert.Equal("Refer", updated.AlertRecommendation);
                Assert.NotNull(updated.UpdatedDate);

                // Deleting is a flag: GetAlertRule still returns the row with IsDeleted set, while
                // the names list leaves it out.
                api.ToggleAlertRuleDeleteStatus(listed.ID, true);
                Assert.True(api.GetAlertRule(listed.ID).IsDeleted);
                Assert.DoesNotContain(api.GetAlertRuleNames(), n => n.GCPHNID == listed.ID);
                // Passing false clears the flag again, so the same call both deletes and restores.
                api.ToggleAlertRuleDeleteStatus(listed.ID, false);
                Assert.False(api.GetAlertRule(listed.ID).IsDeleted);
            }
        }

        [Fact]
        public void AlertRuleClassesAndDataTypesListTheirRows()
        {
            string className = "Class " + TestDb.Unique();
            string dataType = "Type " + TestDb.Unique();
            // These rows go in through raw SQL, so the test checks only that the list methods
            // return them with a positive id.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[AlertRuleClass] ([ClassName]) VALUES (@p0)", className);
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[AlertRuleDataType] ([DataType]) VALUES (@p0)", dataType);

            using (var api = new ApiContext())
            {
                Assert.Single(api.GetAlertRuleClasses(), c => c.ClassName == className && c.GCPHNID > 0);
                Assert.Single(api.GetAlertRuleDataTypes(), d => d.DataType == dataType && d.GCPHNID > 0);
            }
        }

        [Fact]
        public void AlertMedicationRuleFilterIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string description = "Medication filter " + TestDb.Unique();
                api.CreateAlertMedicationRuleFilter(new AlertMedicationRuleFilterModel { FilterRuleDescription = description });

                // GetAlertMedicationRuleFilter is overloaded: a string searches and returns a
                // list, and an int reads one entity.
                var listed = Assert.Single(api.GetAlertMedicationRuleFilter(description));
                Entities.AlertMedicationRuleFilter read = api.GetAlertMedicationRuleFilter(listed.GCPHNID);
                Assert.Equal(description, read.FilterRuleDescription);
                Assert.Contains(api.GetAlertMedicationRuleFilterNames(), f => f.GCPHNID == listed.GCPHNID);

                api.UpdateAlertMedicationRuleFilter(new AlertMedicationRuleFilterModel { Id = listed.GCPHNID, FilterRuleDescription = description + " v2" });
                Entities.AlertMedicationRuleFilter updated = api.GetAlertMedicationRuleFilter(listed.GCPHNID);
                Assert.Equal(description + " v2", updated.FilterRuleDescription);

                // After deletion the row can still be read with IsDeleted set, but the names list
                // no longer includes it.
                api.ToggleAlertMedicationRuleFilterDeleteStatus(listed.GCPHNID, true);
                Entities.AlertMedicationRuleFilter toggled = api.GetAlertMedicationRuleFilter(listed.GCPHNID);
                Assert.True(toggled.IsDeleted);
                Assert.DoesNotContain(api.GetAlertMedicationRuleFilterNames(), f => f.GCPHNID == listed.GCPHNID);
            }
        }

        [Fact]
        public void AlertMedicationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int ruleId = NewRule(api, out string ruleName);
                int otherRuleId = NewRule(api, out string otherRuleName);
                // The ATC code must exist in the reference table before an alert medication can
                // name it, so NewATCCode inserts it first.
                int filterId = NewMedicationRuleFilter(api, out string filter);
                string code = NewATCCode();

                // The code is looked up ignoring case and read back as stored.
                api.CreateAlertMedication(new AlertMedicationModel { ATCCode = code.ToLowerInvariant(), RuleID = ruleId, MedicationRuleFilter = filterId });

                // Searching with the code's original case finds the row created from its
                // lower-case form.
                var listed = Assert.Single(api.GetAlertMedications(code));
                Assert.Equal(code, listed.ATCCode);
                Assert.Equal(ruleName, listed.RuleName);
                // The listing resolves the rule ID to its name and the filter ID to its
                // description.
                Assert.Equal(filter, listed.MedicationRuleFilterAsString);

                var read = api.GetAlertMedication(listed.GCPHNID);
                Assert.Equal(ruleId, read.RuleID);
                Assert.Equal(filterId, read.MedicationRuleFilter);

                // Only RuleID changes; re-reading shows that RuleName follows the new rule.
                api.UpdateAlertMedication(new AlertMedicationModel { Id = listed.GCPHNID, ATCCode = code, RuleID = otherRuleId, MedicationRuleFilter = filterId });
                Assert.Equal(otherRuleName, api.GetAlertMedication(listed.GCPHNID).RuleName);

                api.ToggleAlertMedicationDeleteStatus(listed.GCPHNID, true);
                Assert.True(api.GetAlertMedication(listed.GCPHNID).IsDeleted);
            }
        }

        [Fact]
        public void AlertDiagnosisIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int ruleId = NewRule(api, out string ruleName);
                int otherRuleId = NewRule(api, out string otherRuleName);
                // The ICPC code is inserted into the reference table first, so creating the
                // diagnosis can find it.
                string icpc = NewICPCCode();

                api.CreateAlertDiagnoses(new AlertDiagnosesModel { RuleID = ruleId, ICPC2 = icpc });

                var listed = Assert.Single(api.GetAlertDiagnoses(icpc));
                // A null search term lists every diagnosis, and the new one must be among them.
                Assert.Contains(api.GetAlertDiagnoses(null), d => d.GCPHNID == listed.GCPHNID);
                Assert.Equal(ruleName, listed.RuleName);
                // The int overload reads a single diagnosis by its id.
                var read = api.GetAlertDiagnoses(listed.GCPHNID);
                Assert.Equal(icpc, read.ICPC2);
                Assert.Equal(ruleId, read.RuleID);

                api.UpdateAlertDiagnoses(new AlertDiagnosesModel { Id = listed.GCPHNID, RuleID = otherRuleId, ICPC2 = icpc });
                Assert.Equal(otherRuleName, api.GetAlertDiagnoses(listed.GCPHNID).RuleName);

                api.ToggleAlertDiagnosesDeleteStatus(listed.GCPHNID, true);
                Assert.True(api.GetAlertDiagnoses(listed.GCPHNID).IsDeleted);
            }
        }

        [Fact]
        public void AlertPathologyClassificationIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string classification = "Pathology class " + TestDb.Unique();
                api.CreateAlertPathologyClassification(new AlertPathologyClassificationModel { Classification = classification });

                var listed = Assert.Single(api.GetAlertPathologyClassification(classification));
                Entities.AlertPathologyClassification read = api.GetAlertPathologyClassification(listed.GCPHNID);
                Assert.Equal(classification, read.Classification);

                api.UpdateAlertPathologyClassification(new AlertPathologyClassificationModel { Id = listed.GCPHNID, Classification = classification + " v2" });
                Entities.AlertPathologyClassification updated = api.GetAlertPathologyClassification(listed.GCPHNID);
                Assert.Equal(classification + " v2", updated.Classification);

                api.ToggleAlertPathologyClassificationDeleteStatus(listed.GCPHNID, true);
                Entities.AlertPathologyClassification toggled = api.GetAlertPathologyClassification(listed.GCPHNID);
                Assert.True(toggled.IsDeleted);
            }
        }

        [Fact]
        public void AlertPathologyIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                int ruleId = NewRule(api, out string ruleName);
                string testName = "Test " + TestDb.Unique();
                // The search below goes by the pathology code's test name, so the LOINC row is
                // created with that name.
                int codeId = NewLOINCCode(testName, out string loinc);
                int firstClass = NewPathologyClassification(api, out string firstClassName);
                int secondClass = NewPathologyClassification(api, out string secondClassName);

                api.CreateAlertPathology(new AlertPathologyModel { RuleID = ruleId, PathologyCodeID = codeId, PathologyClassificationID = firstClass });

                // The listing joins three rows: the LOINC code, the rule name and the
                // classification name.
                var listed = Assert.Single(api.GetAlertPathology(testName));
                Assert.Contains(api.GetAlertPathology(null), a => a.GCPHNID == listed.GCPHNID);
                Assert.Equal(loinc, listed.LOINC);
                Assert.Equal(ruleName, listed.RuleName);
                Assert.Equal(firstClassName, listed.Classification);
                var read = api.GetAlertPathology(listed.GCPHNID);
                Assert.Equal(codeId, read.PathologyCodeID);
                Assert.Equal(testName, read.TestName);

                // Only the classification changes; the re-read must show the new ID and the name
                // joined from it.
                api.UpdateAlertPathology(new AlertPathologyModel { Id = listed.GCPHNID, RuleID = ruleId, PathologyCodeID = codeId, PathologyClassificationID = secondClass });
                var updated = api.GetAlertPathology(listed.GCPHNID);
                Assert.Equal(secondClass, updated.PathologyClassificationID);
                Assert.Equal(secondClassName, updated.Classification);

                api.ToggleAlertPathologyDeleteStatus(listed.GCPHNID, true);
                Assert.True(api.GetAlertPathology(listed.GCPHNID).IsDeleted);
            }
        }

        [Fact]
        public void AlertGPActionIsCreatedListedReadUpdatedAndToggled()
        {
            using (var api = new ApiContext())
            {
                string action = "Action " + TestDb.Unique();
                // The user argument is "tester", yet the test expects the fixed CreatedBy value
                // "PSAPI", so that argument does not reach the audit fields checked here.
                api.CreateAlertGPAction(new AlertGPActionModel { Action = action, IsDefault = true, IncorrectRecipient = false }, "tester");

                var listed = Assert.Single(api.GetAlertGPActions(action));
                Assert.True(listed.IsDefault);
                Assert.Equal("PSAPI", listed.CreatedBy);
                var read = api.GetAlertGPAction(listed.ID);
                Assert.Equal(action, read.Action);
                Assert.False(read.IncorrectRecipient);
                // ToList enumerates GPActions, the set offered for choosing, and the new action
                // must appear in it while not deleted.
                Assert.Contains(api.GPActions.ToList(), a => a.ID == listed.ID && a.Action == action);

                api.UpdateAlertGPAction(new AlertGPActionModel { ID = listed.ID, Action = action + " v2", IsDefault = false, IncorrectRecipient = true }, "tester");
                var updated = api.GetAlertGPAction(listed.ID);
                Assert.Equal(action + " v2", updated.Action);
                Assert.True(updated.IncorrectRecipient);
                // UpdatedBy likewise holds "PSAPI" rather than the "tester" passed to the update.
                Assert.Equal("PSAPI", updated.UpdatedBy);

                api.ToggleAlertGPActionDeleteStatus(listed.ID, true);
                Assert.True(api.GetAlertGPAction(listed.ID).IsDeleted);
                // The GP's choice of actions leaves out a deleted one.
                Assert.DoesNotContain(api.GPActions.ToList(), a => a.ID == listed.ID);
            }
        }

        [Fact]
        public void AlertRuleTextIsStoredHtmlEncodedAndAnEmptyRecommendationAsNull()
        {
            using (var api = new ApiContext())
            {
                // The angle brackets make the name change under HTML encoding, so a search with
                // the encoded form shows the stored text is encoded.
                string name = "Rule <" + TestDb.Unique() + ">";
                api.CreateAlertRule(new AlertRuleModel { RuleName = name, RuleFilterID = NewRuleFilter(out _), AlertMessage = "eGFR < 30 & rising", AlertRecommendation = "" });

                var rule = Assert.Single(api.GetAlertRules(System.Net.WebUtility.HtmlEncode(name)));
                // Both characters are encoded: "eGFR < 30 & rising" is read back as "eGFR &lt; 30
                // &amp; rising".
                Assert.Equal("eGFR &lt; 30 &amp; rising", rule.AlertMessage);
                // An empty recommendation is stored as null, not as an empty string.
                Assert.Null(rule.AlertRecommendation);
                Assert.Contains(api.GetAlertRuleNames(), n => n.RuleName == System.Net.WebUtility.HtmlEncode(name));
            }
        }

        [Fact]
        public void AlertRuleSearchMatchesAsLikeIgnoringCaseAndNullListsAll()
        {
            using (var api = new ApiContext())
            {
                string unique = TestDb.Unique().ToString();
                string name = "Rule Qx" + unique + "Name";
                api.CreateAlertRule(new AlertRuleModel { RuleName = name, RuleFilterID = NewRuleFilter(out _), AlertMessage = "Message" });

                // The search matches any part of the name, ignoring case: if Unique gave 42,
                // "qx42n" is found inside "Rule Qx42Name".
                Assert.Single(api.GetAlertRules("qx" + unique + "n"));
                // "Qx42X" fails because the character after the digits is N, so a near match must
                // not be found.
                Assert.Empty(api.GetAlertRules("Qx" + unique + "X"));
                Assert.Contains(api.GetAlertRules(null), r => r.RuleName == name);
            }
        }

        [Fact]
        public void ReadsWithoutAnIdAreRefused()
        {
            using (var api = new ApiContext())
            {
                // Id 0 is refused before any query, with an ArgumentOutOfRangeException whose
                // ParamName is "id".
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertRule(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertMedication(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertDiagnoses(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertPathology(0)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertGPAction(0)).ParamName);
                // Negative ids are refused the same way by the classification and filter reads.
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => (object)api.GetAlertPathologyClassification(-1)).ParamName);
                Assert.Equal("id", Assert.Throws<ArgumentOutOfRangeException>(() => (object)api.GetAlertMedicationRuleFilter(-1)).ParamName);
            }
        }

        [Fact]
        public void AMissingAlertRuleReadsAsNullButAMissingGPActionThrows()
        {
            using (var api = new ApiContext())
            {
                // int.MaxValue serves as an id no row is expected to have; the two reads react to
                // it differently.
                Assert.Null(api.GetAlertRule(int.MaxValue));
                Assert.Throws<InvalidOperationException>(() => api.GetAlertGPAction(int.MaxValue));
            }
        }

        [Fact]
        public void UpdatingAnAlertRuleWithoutAnIdIsRefused()
        {
            using (var api = new ApiContext())
            {
                string name = "Rule " + TestDb.Unique();
                int filterId = NewRuleFilter(out _);
                api.CreateAlertRule(new AlertRuleModel { RuleName = name, RuleFilterID = filterId, AlertMessage = "Message" });

                // The model's Id is left at its default, so the update must fail with a
                // SqlException from the database layer.
                Assert.Throws<SqlException>(() => api.UpdateAlertRule(new AlertRuleModel { RuleName = name + " v2", RuleFilterID = filterId, AlertMessage = "Message" }));
                // The original rule is still found under its first name, so the failed update
                // changed nothing.
                Assert.Single(api.GetAlertRules(name));
            }
        }

        [Fact]
        public void CodesThatDoNotExistAreRefused()
        {
            using (var api = new ApiContext())
            {
                int ruleId = NewRule(api, out string ruleName);
                string missing = "NOPE" + TestDb.Unique();

                // NewMedicationRuleFilter runs inside the lambda, so a valid filter exists and the
                // unknown ATC code alone is what makes the create fail.
                Assert.Throws<SqlException>(() => api.CreateAlertMedication(new AlertMedicationModel { ATCCode = missing, RuleID = ruleId, MedicationRuleFilter = NewMedicationRuleFilter(api, out _) }));
                Assert.Throws<SqlException>(() => api.CreateAlertDiagnoses(new AlertDiagnosesModel { RuleID = ruleId, ICPC2 = missing }));
                // The tests expect no alert to be listed under the rule's name, so neither failed
                // create left a row.
                Assert.Empty(api.GetAlertMedications(ruleName));
                Assert.Empty(api.GetAlertDiagnoses(ruleName));
            }
        }

        [Fact]
        public void UpdatingOrTogglingAGPActionThatDoesNotExistChangesNothing()
        {
            using (var api = new ApiContext())
            {
                string action = "Ghost " + TestDb.Unique();
                // Neither call may throw for an unknown id.
                api.UpdateAlertGPAction(new AlertGPActionModel { ID = int.MaxValue, Action = action }, "tester");
                api.ToggleAlertGPActionDeleteStatus(int.MaxValue, true);

                // No action with the text used in the update exists afterwards, so the update did
                // not insert a row.
                Assert.Empty(api.GetAlertGPActions(action));
            }
        }

        /// <summary>
        /// Inserts a rule filter with the same text in Filter and Description, then reads its ID
        /// back by that description, which the unique suffix keeps to one row.
        /// </summary>
        private static int NewRuleFilter(out string description)
        {
            description = "Rule filter " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[AlertRuleFilter] ([Filter], [Description], [CreatedBy], [CreatedDate]) VALUES (@p0, @p0, 'tester', @p1)", description, DateTime.Now);
            // Scalar returns an object, so Convert.ToInt32 turns it into the ID.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[AlertRuleFilter] WHERE [Description] = @p0", description));
        }

        /// <summary>
        /// Creates a rule through ApiContext, with its own new filter, and finds its ID by
        /// searching the unique name; Single throws if the search ever matched more than one rule.
        /// </summary>
        private static int NewRule(ApiContext api, out string name)
        {
            name = "Rule " + TestDb.Unique();
            api.CreateAlertRule(new AlertRuleModel { RuleName = name, RuleFilterID = NewRuleFilter(out _), AlertMessage = "Message" });
            return api.GetAlertRules(name).Single().ID;
        }

        /// <summary>
        /// Creates a medication rule filter through ApiContext and returns its GCPHNID, found
        /// through the string search overload.
        /// </summary>
        private static int NewMedicationRuleFilter(ApiContext api, out string description)
        {
            description = "Medication filter " + TestDb.Unique();
            api.CreateAlertMedicationRuleFilter(new AlertMedicationRuleFilterModel { FilterRuleDescription = description });
            return api.GetAlertMedicationRuleFilter(description).Single().GCPHNID;
        }

        /// <summary>
        /// Creates a pathology classification and returns its GCPHNID, found by searching its
        /// unique text.
        /// </summary>
        private static int NewPathologyClassification(ApiContext api, out string classification)
        {
            classification = "Pathology class " + TestDb.Unique();
            api.CreateAlertPathologyClassification(new AlertPathologyClassificationModel { Classification = classification });
            return api.GetAlertPathologyClassification(classification).Single().GCPHNID;
        }

        /// <summary>
        /// Inserts an ATC code of the form "A", the unique value, then "X", directly into the
        /// reference table, since alert medications must refer to an existing code.
        /// </summary>
        private static string NewATCCode()
        {
            string code = "A" + TestDb.Unique() + "X";
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[ATCCode] ([Code], [DrugName]) VALUES (@p0, 'test drug')", code);
            return code;
        }

        /// <summary>
        /// Inserts an ICPC code with a fixed TermID and ICPCClassificationID of 1, so that
        /// diagnoses can refer to it.
        /// </summary>
        private static string NewICPCCode()
        {
            string code = "I" + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[ICPCCode] ([ICPC], [TermID], [ICPCClassificationID], [CreatedBy], [CreatedDate]) VALUES (@p0, 1, 1, 'tester', @p1)", code, DateTime.Now);
            return code;
        }

        /// <summary>
        /// Inserts a LOINC code, the unique value followed by "-1", under the given test name, and
        /// returns the generated ID that alert pathology rows point at.
        /// </summary>
        private static int NewLOINCCode(string testName, out string loinc)
        {
            loinc = TestDb.Unique() + "-1";
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[LOINCCode] ([LOINC], [TestName], [CreatedBy], [CreatedDate]) VALUES (@p0, @p1, 'tester', @p2)", loinc, testName, DateTime.Today);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[LOINCCode] WHERE [LOINC] = @p0", loinc));
        }
    }
}
