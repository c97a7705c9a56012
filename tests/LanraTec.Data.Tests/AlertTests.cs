/*
 * Exercises the alert calls of ApiContext against a live API database. Each test seeds its own
 * practice, patient, rule and alert log rows through the private helpers at the bottom, then reads
 * them back through ApiContext or queries tables directly with TestDb.Scalar. The constructor
 * registers the AutoMapper maps first, because several tests map MedicationAlert entities to
 * AlertModel, ChartModel and UserAlertOptOutModel. Rows are told apart between tests by
 * TestDb.Unique() values in names and ids. The helpers depend on each other in order: NewPractice,
 * then NewPatient, then NewRule, then NewAlert, which finds the patient by practice and EID.
 */
namespace LanraTec.Data.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using global::AutoMapper;
    using LanraTec.Data.Api;
    using LanraTec.Models.Api;
    using Xunit;
    using Entities = LanraTec.Data.Api.Entities;

    /// <summary>
    /// Job 12: point-of-care alerts (medication alerts mapped to alert and chart models, responses,
    /// HL7 messages, GP URL, patient contacted, exclusions, user alert status, medication-safety
    /// notifications).
    /// </summary>
    public class AlertTests
    {
        public AlertTests()
        {
            // xUnit builds a new instance for each test, so the maps are registered before any
            // Mapper.Map call in that test.
            TestDb.RegisterMaps();
        }

        [Fact]
        public void AlertForAPatientsDrugComesBackWithItsChart()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out _);
            // The rule message holds an HTML entity, and the Message assertion below expects it
            // decoded to a plain '>' after mapping.
            int ruleId = NewRule("Dose &gt; 2 g a day", "Halve the dose");
            // The parameters are seven pipe-separated fields: type, name, columns, patient id
            // placeholder, x axis, y axis and normal range. The data alternates date and value and
            // is stored newest first.
            int logId = NewAlert(practiceId, eid, 900, ruleId, "line|HbA1c|2|{pid}|Date|Percent|7", "2020-03-01|7.4|2019-11-02|6.9");
            // A second alert on drug 901 lets Assert.Single prove that the lookup for drug 900
            // returns only its own row.
            NewAlert(practiceId, eid, 901, ruleId, null, null);

            using (var api = new ApiContext())
            {
                // The last argument is a fresh user id, so no opt-out of this rule can apply to
                // it.
                Entities.MedicationAlert alert = Assert.Single(api.GetMedicationAlert(eid, practiceId, 900, TestDb.Unique()));
                AlertModel model = Mapper.Map<AlertModel>(alert);

                Assert.Equal(logId, model.Log);
                Assert.Equal("Dose > 2 g a day", model.Message);
                Assert.Equal("Halve the dose", model.Recommendation);
                // Ok is false because the message is not exactly the text OK.
                Assert.False(model.Ok);
                Assert.Equal("line", model.Chart.Type);
                Assert.Equal("HbA1c", model.Chart.Name);
                Assert.Equal(2, model.Chart.Columns);
                Assert.Equal("{pid}", model.Chart.PatientIdPlaceholder);
                Assert.Equal("Date", model.Chart.XAxis);
                Assert.Equal("Percent", model.Chart.YAxis);
                // The seventh parameter field becomes the decimal normal range.
                Assert.Equal(7m, model.Chart.NormalRange);
                // Points come back oldest first, whatever the stored order.
                Assert.Equal(new[] { new DateTime(2019, 11, 2), new DateTime(2020, 3, 1) }, model.Chart.Data.Select(d => d.Date));
                // Each value stays with its date after sorting: 2019-11-02 goes with 6.9 and
                // 2020-03-01 with 7.4.
                Assert.Equal(new[] { 6.9m, 7.4m }, model.Chart.Data.Select(d => d.Value));
            }
        }

        [Fact]
        public void DrugWithoutAlertsGivesTheOkMessageAndAnEmptyChart()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out _);
            // The only alert is on drug 900, so asking about drug 902 below finds no alert.
            NewAlert(practiceId, eid, 900, NewRule("Interaction", null), null, null);

            using (var api = new ApiContext())
            {
                // Even with no alert, the call is expected to return exactly one row, and its
                // message is OK.
                AlertModel model = Mapper.Map<AlertModel>(Assert.Single(api.GetMedicationAlert(eid, practiceId, 902, 1)));

                Assert.True(model.Ok);
                // With no alert log, the model has log 0 and a chart of defaults: empty type, zero
                // columns and range, and no points.
                Assert.Equal(0, model.Log);
                Assert.Equal(0, model.Chart.Columns);
                Assert.Equal(string.Empty, model.Chart.Type);
                Assert.Equal(0m, model.Chart.NormalRange);
                Assert.Empty(model.Chart.Data);
            }
        }

        [Fact]
        public void GpWhoOptedOutOfARuleNoLongerGetsItsAlerts()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out _);
            // The rule name carries an HTML entity and a unique suffix, so the exclusion found
            // later can be matched and its decoding checked.
            string ruleName = "Renal &amp; hepatic " + TestDb.Unique();
            int ruleId = NewRule("Check renal function", null, ruleName);
            NewAlert(practiceId, eid, 900, ruleId, null, null);
            // There are two unrelated user ids: gp opts out, and otherGp shows that the opt-out
            // belongs to one user only.
            int gp = TestDb.Unique(), otherGp = TestDb.Unique();

            using (var api = new ApiContext())
            {
                // Before any status update, this GP has no exclusion rows.
                Assert.Empty(api.GetAlertExclusions(practiceId, gp));
                // Passing true records an opt-out of the rule for this GP at this practice.
                api.UpdateUserAlertStatus(gp, practiceId, ruleId, true);

                // The opted-out GP gets the OK message, as if no alert had been logged.
                Assert.Equal("OK", Assert.Single(api.GetMedicationAlert(eid, practiceId, 900, gp)).AlertMessage);
                Assert.Equal("Check renal function", Assert.Single(api.GetMedicationAlert(eid, practiceId, 900, otherGp)).AlertMessage);
                UserAlertOptOutModel optOut = Mapper.Map<UserAlertOptOutModel>(Assert.Single(api.GetAlertExclusions(practiceId, gp)));
                Assert.Equal(ruleId, optOut.Rule);
                // The name comes back with &amp; decoded to &.
                Assert.Equal(ruleName.Replace("&amp;", "&"), optOut.Name);
                Assert.True(optOut.OptOut);

                // Passing false lifts the opt-out, but the exclusion row stays with AlertStatus
                // false, as the last assertion checks.
                api.UpdateUserAlertStatus(gp, practiceId, ruleId, false);
                Assert.Equal("Check renal function", Assert.Single(api.GetMedicationAlert(eid, practiceId, 900, gp)).AlertMessage);
                Assert.False(Assert.Single(api.GetAlertExclusions(practiceId, gp)).AlertStatus);
            }
        }

        [Fact]
        public void ChartKeepsItsDefaultsUnlessTheParametersHaveSevenFields()
        {
            // Neither entity has a seven-field ParametersString: one has none and the other has
            // six. So ChartData is ignored as well.
            ChartModel none = Mapper.Map<ChartModel>(new Entities.MedicationAlert { AlertMessage = "A", ChartData = "2020-01-05|6.8" });
            ChartModel six = Mapper.Map<ChartModel>(new Entities.MedicationAlert { AlertMessage = "A", ParametersString = "line|HbA1c|2|{pid}|Date|Percent", ChartData = "2020-01-05|6.8" });

            // Both charts keep their defaults, with no points even though ChartData is set.
            foreach (ChartModel chart in new[] { none, six })
            {
                Assert.Equal(string.Empty, chart.Name);
                Assert.Equal(0, chart.Columns);
                Assert.Equal(0m, chart.NormalRange);
                Assert.Empty(chart.Data);
            }
        }

        [Fact]
        public void MalformedChartFieldsFailTheMapping()
        {
            // The columns field 'two' is not a number, so parsing it throws FormatException.
            var badColumns = new Entities.MedicationAlert { AlertMessage = "A", ParametersString = "line|HbA1c|two|{pid}|Date|Percent|7" };
            // Three data fields leave the last date without a value, so reading that pair runs
            // past the end of the split array.
            var oddData = new Entities.MedicationAlert { AlertMessage = "A", ParametersString = "line|HbA1c|2|{pid}|Date|Percent|7", ChartData = "2020-01-05|6.8|2020-02-05" };

            Assert.Throws<FormatException>(() => Mapper.Map<ChartModel>(badColumns));
            Assert.Throws<IndexOutOfRangeException>(() => Mapper.Map<ChartModel>(oddData));
        }

        [Fact]
        public void OkIsOnlyTheExactMessage()
        {
            // The comparison is case-sensitive: only 'OK' sets Ok, and 'ok' does not.
            Assert.True(Mapper.Map<AlertModel>(new Entities.MedicationAlert { AlertMessage = "OK" }).Ok);
            Assert.False(Mapper.Map<AlertModel>(new Entities.MedicationAlert { AlertMessage = "ok" }).Ok);
        }

        [Fact]
        public void ResponseAndSelectedUrlAreRecordedAgainstTheAlert()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out _);
            int logId = NewAlert(practiceId, eid, 900, NewRule("Interaction", null), null, null);

            using (var api = new ApiContext())
            {
                // Two responses are sent to the same log. The second one has a null comment.
                api.UpdateAlertResponse(logId, 3, "Patient informed");
                api.UpdateAlertResponse(logId, 4, null);
                api.SetGpUrlSelected(logId, "https://example.org/guideline");

                // A second response replaces the first.
                Assert.Equal(4, Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ActionID] FROM [Alerts].[AlertResponse] WHERE [AlertLogID] = @p0", logId)));
                // The null comment is stored as NULL and reads back as DBNull.Value.
                Assert.Equal(DBNull.Value, TestDb.Scalar(TestDb.Api, "SELECT [GPComment] FROM [Alerts].[AlertResponse] WHERE [AlertLogID] = @p0", logId));
                Assert.Equal("https://example.org/guideline", TestDb.Scalar(TestDb.Api, "SELECT [URL] FROM [Alerts].[GPURLSelected] WHERE [AlertLogID] = @p0", logId));

                // This id lies far above the log just created, so no log row is expected to have
                // it, and both calls raise a SqlException.
                int unknown = logId + 1000000;
                Assert.Throws<SqlException>(() => api.UpdateAlertResponse(unknown, 3, "x"));
                Assert.Throws<SqlException>(() => api.SetGpUrlSelected(unknown, "https://example.org"));
            }
        }

        [Fact]
        public void Hl7MessageCarriesThePatientAddresseeAndEscapedComment()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out int patientId);

            using (var api = new ApiContext())
            {
                // The comment contains a pipe, which is the HL7 field separator, so it has to be
                // escaped in the payload.
                Entities.Hl7Message message = api.CreateHL7Message(patientId, practiceId, "Dr Smith", "Dose 1|2 daily");

                Assert.Equal("AU", message.Country);
                // HL7 v2 segments are separated by carriage returns. Empty entries are dropped, so
                // segments[0] to segments[2] are MSH, PID and NTE.
                string[] segments = message.HL7Payload.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // The MSH segment begins with the field separator followed by the encoding
                // characters ^~\&.
                Assert.StartsWith("MSH|^~\\&|LanraTec|", segments[0]);
                Assert.Contains("|Dr Smith|", segments[0]);
                Assert.Equal("PID|1||" + eid, segments[1]);
                // The pipe in the comment appears as the \F\ escape inside the NTE segment.
                Assert.Equal("NTE|1||Dose 1\\F\\2 daily", segments[2]);

                // patientId + 1 is not a patient created for this practice, so the database call
                // fails.
                Assert.Throws<SqlException>(() => api.CreateHL7Message(patientId + 1, practiceId, "Dr Smith", "x"));
            }
        }

        [Fact]
        public void PatientIsMarkedAsContacted()
        {
            int practiceId = NewPractice();
            NewPatient(practiceId, out int patientId);
            // Report rows refer to the platform's own patient row id, not the practice software's
            // patient id, so that id is looked up first.
            int platformId = Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [PS].[Patient] WHERE [PracticeID] = @p0 AND [PatientID] = @p1", practiceId, patientId));
            var contact = Guid.NewGuid();
            // The report row carries the contact GUID that MarkPatientAsContacted is given below.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Reports].[ReportPatient] ([PracticeID], [ReportID], [PatientID], [PatientContactedUID]) VALUES (@p0, 1, @p1, @p2)", practiceId, platformId, contact);

            using (var api = new ApiContext())
            {
                api.MarkPatientAsContacted(contact);

                Assert.Equal(true, TestDb.Scalar(TestDb.Api, "SELECT [Contacted] FROM [Reports].[ReportPatient] WHERE [PatientContactedUID] = @p0", contact));
                // A GUID that has no report row makes the call fail.
                Assert.Throws<SqlException>(() => api.MarkPatientAsContacted(Guid.NewGuid()));
            }
        }

        [Fact]
        public void MedicationSafetyNotificationsAreListedUntilMarkedSent()
        {
            int practiceId = NewPractice();
            string eid = NewPatient(practiceId, out int patientId);
            int platformId = Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [PS].[Patient] WHERE [PracticeID] = @p0 AND [PatientID] = @p1", practiceId, patientId));
            // The rule's medication-safety notification text is what each listed message should
            // carry.
            int ruleId = NewRule("Warfarin", null, "Rule " + TestDb.Unique(), "Check the INR");
            int gp = TestDb.Unique();
            // Two identical issue rows are inserted, so two messages are expected, told apart only
            // by their ids.
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[PatientMedicationSafetyIssue] ([PracticeID], [PatientID], [GPID], [AlertRuleID]) VALUES (@p0, @p1, @p2, @p3), (@p0, @p1, @p2, @p3)", practiceId, platformId, gp, ruleId);

            using (var api = new ApiContext())
            {
                List<MedicationSafetyIssuesNotificationMessageModel> messages = api.GetMedicationSafetyIssuesNotificationMessages(practiceId);
                Assert.Equal(2, messages.Count);
                Assert.All(messages, m => Assert.Equal(eid, m.EID));
                Assert.All(messages, m => Assert.Equal(gp, m.GPID));
                Assert.All(messages, m => Assert.Equal("Check the INR", m.NotificationMessage));

                // Marking only the first message as sent drops it from the list and leaves the
                // second.
                api.UpdateMedicationSafetyIssuesNotificationMessages(new List<int> { messages[0].ID });
                Assert.Equal(messages[1].ID, Assert.Single(api.GetMedicationSafetyIssuesNotificationMessages(practiceId)).ID);
            }
        }

        [Fact]
        public void CallsRejectMissingIdsBeforeTheDatabase()
        {
            using (var api = new ApiContext())
            {
                // Each line passes one empty, zero, null or Guid.Empty argument and checks that
                // the exception names exactly that parameter. The other arguments are ordinary
                // values.
                Assert.Equal("EID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetMedicationAlert("", 1, 1, 1)).ParamName);
                Assert.Equal("drugNumber", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetMedicationAlert("E", 1, 0, 1)).ParamName);
                Assert.Equal("actionId", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateAlertResponse(1, 0, "x")).ParamName);
                Assert.Equal("url", Assert.Throws<ArgumentOutOfRangeException>(() => api.SetGpUrlSelected(1, "")).ParamName);
                Assert.Equal("comment", Assert.Throws<ArgumentOutOfRangeException>(() => api.CreateHL7Message(1, 1, "Dr", null)).ParamName);
                Assert.Equal("patientContactId", Assert.Throws<ArgumentOutOfRangeException>(() => api.MarkPatientAsContacted(Guid.Empty)).ParamName);
                Assert.Equal("practitionerID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetAlertExclusions(1, 0)).ParamName);
                Assert.Equal("alertRuleID", Assert.Throws<ArgumentOutOfRangeException>(() => api.UpdateUserAlertStatus(1, 1, 0, true)).ParamName);
                Assert.Equal("practiceID", Assert.Throws<ArgumentOutOfRangeException>(() => api.GetMedicationSafetyIssuesNotificationMessages(0)).ParamName);
            }
        }

        /// <summary>
        /// Creates a PHN, a postcode and a practice keyed by one unique name, because the practice
        /// insert finds its PHN and postcode ids by that name. Returns the new PracticeID.
        /// </summary>
        private static int NewPractice()
        {
            string name = "Alerts " + TestDb.Unique();
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[PHN] ([PHNName], [ADGUID]) VALUES (@p0, @p1)", name, Guid.NewGuid().ToString());
            // The postcode's Suburb holds the unique name only so that the insert below can find
            // this row.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[PostCode] ([Code], [Suburb]) VALUES ('4000', @p0)", name);
            TestDb.Execute(TestDb.Api, "INSERT INTO [dbo].[Practice] ([OrganisationName], [Abbreviation], [PHNID], [PracticeSoftwareID], [PostCodeID]) " +
                "SELECT @p0, 'AL', h.[ID], 1, c.[ID] FROM [dbo].[PHN] h, [Ref].[PostCode] c WHERE h.[PHNName] = @p0 AND c.[Suburb] = @p0", name);
            // The practice is looked up by name, which is unique to this call.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [PracticeID] FROM [dbo].[Practice] WHERE [OrganisationName] = @p0", name));
        }

        /// <summary>A patient of the practice; returns its EID, patientId is the practice software's id.</summary>
        private static string NewPatient(int practiceId, out int patientId)
        {
            // The practice software id comes from TestDb.Unique and the EID is built from it; for
            // example, 123 gives EID123.
            patientId = TestDb.Unique();
            string eid = "EID" + patientId;
            TestDb.Execute(TestDb.Api, "INSERT INTO [PS].[Patient] ([PracticeID], [PatientID], [EID]) VALUES (@p0, @p1, @p2)", practiceId, patientId, eid);
            return eid;
        }

        /// <summary>
        /// Inserts an alert rule and returns its id, found by RuleName. The name is unique whenever
        /// none is passed in.
        /// </summary>
        private static int NewRule(string message, string recommendation, string name = null, string safetyMessage = null)
        {
            name = name ?? "Rule " + TestDb.Unique();
            // RuleFilterID takes the smallest existing filter id found by the subquery.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Ref].[AlertRule] ([RuleName], [AlertMessage], [AlertRecommendation], [MedicationSafetyNotificationMessage], [CreatedBy], [CreatedDate], [RuleFilterID]) " +
                "VALUES (@p0, @p1, @p2, @p3, 'tester', @p4, (SELECT MIN([ID]) FROM [Ref].[AlertRuleFilter]))", name, message, recommendation, safetyMessage, DateTime.Now);
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT [ID] FROM [Ref].[AlertRule] WHERE [RuleName] = @p0", name));
        }

        /// <summary>Logs an alert of the rule for the patient's drug; returns its log id.</summary>
        private static int NewAlert(int practiceId, string eid, int drugNumber, int ruleId, string parameters, string data)
        {
            // Selecting from PS.Patient turns the EID into the platform patient row id. If no
            // patient matches, nothing is inserted.
            TestDb.Execute(TestDb.Api, "INSERT INTO [Alerts].[AlertLog] ([PracticeID], [PatientID], [DrugNumber], [AlertRuleID], [ParametersString], [ChartData]) " +
                "SELECT @p0, p.[ID], @p2, @p3, @p4, @p5 FROM [PS].[Patient] p WHERE p.[PracticeID] = @p0 AND p.[EID] = @p1", practiceId, eid, drugNumber, ruleId, parameters, data);
            // The newest log for this practice and drug is the row just inserted, because each
            // test creates its own practice.
            return Convert.ToInt32(TestDb.Scalar(TestDb.Api, "SELECT MAX([ID]) FROM [Alerts].[AlertLog] WHERE [PracticeID] = @p0 AND [DrugNumber] = @p1", practiceId, drugNumber));
        }
    }
}
