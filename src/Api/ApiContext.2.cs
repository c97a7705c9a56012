/*
 * Exposes SQL Server stored procedures and a few entity queries as methods on the partial
 * ApiContext, covering dashboards, SFTP status, practice settings and records, feedback, desktop
 * and service audit entries, extract audit payloads and population health charts. Most instance
 * methods first pass their ids through the class's ValidateParameter. They then read rows with
 * Database.SqlQuery, run by ToList, FirstOrDefault or First, or write with
 * Database.ExecuteSqlCommand, binding each value through a named SqlParameter. Several methods
 * catch any failure and rethrow a plain Exception whose message holds the procedure name and the
 * inner message. The static lookups open their own short-lived Model context and map entities with
 * AutoMapper's static Mapper. Some reads raise Database.CommandTimeout to 240 seconds, and that
 * value stays on this context for every later command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using AutoMapper;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Data.Api.Entities;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Enumerations;
using LanraTec.Models.Api;
using Config = LanraTec.Data.Api.Entities.Config;

namespace LanraTec.Data.Api
{
    /// <summary>
    /// This is the data access context for Api.
    /// Only add Api operation stored procedures here.
    /// </summary>
    public sealed partial class ApiContext : BaseDbContext
    {
        /// <summary>
        /// Gets the dashboard HTML
        /// </summary>
        /// <param name="dashboardId">A dashboard identifier.</param>
        public DashboardData GetDashboardHtml(int dashboardId)
        {
            // The id is checked before any round trip to the database, so an id ValidateParameter
            // does not accept never reaches the procedure.
            ValidateParameter(dashboardId, "dashboardId", "Dashboard");
            // The text has no EXEC, and SQL Server runs a procedure name given as the first
            // statement of a batch. FirstOrDefault returns null when the procedure yields no row.
            return Database.SqlQuery<DashboardData>("[Dashboard].[GetDashboardHTML] @DashboardID",
                 new SqlParameter("DashboardID", dashboardId)).FirstOrDefault();
        }

        /// <summary>
        /// Gets a list of dashboards
        /// </summary>
        /// <param name="phnid">A phn identifier</param>
        public List<Dashboard> GetDashboardsAvailableForPHN(Guid phnid)
        {
            ValidateParameter(phnid, "phnid", "Primary Health Network");
            // ToList runs the query immediately, so the caller gets a materialised list, and an
            // empty list when no dashboards match.
            return Database.SqlQuery<Dashboard>("[Dashboard].[GetDashboardsAvailableForPHN] @UID",
                 new SqlParameter("UID", phnid)).ToList();
        }

        /// <summary>
        /// Gets a practice sftp status
        /// </summary>
        /// <param name="practiceId">A practice identifier.</param>
        [Obsolete("SFTP password reset is not implemented yet.")]
        public SftpPasswordOptions GetPracticeSftpStatus(int practiceId)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            // SqlQuery runs lazily, and FirstOrDefault is what actually executes the procedure.
            var sql = "EXEC [API].[GetPracticeSFTPStatus] @PracticeID";
            var sftpStatus = Database.SqlQuery<SftpStatus>(sql,
                new SqlParameter("PracticeID", practiceId)).FirstOrDefault();
            // An empty result from the procedure is reported as SftpPasswordOptions.None rather
            // than null.
            if (sftpStatus == null)
            {
                return SftpPasswordOptions.None;
            }
            // The stored integer is cast directly to the enum. A number with no named member still
            // casts, so callers can receive an unnamed value.
            return (SftpPasswordOptions)sftpStatus.PasswordStatus;
        }

        /// <summary>
        /// Sets a practice sftp status
        /// </summary>
        /// <param name="practiceId">A practice identifier.</param>
        [Obsolete("SFTP password reset is not implemented yet.")]
        public void SetPracticeSftpStatus(int practiceId)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            // Only the practice id is sent, so the procedure decides which status to write. The
            // affected-row count returned by ExecuteSqlCommand is discarded.
            Database.ExecuteSqlCommand(@"EXEC [Alerts].[SetPracticeSFTPStatus] @PracticeID",
                new SqlParameter("PracticeID", practiceId));
        }

        /// <summary>
        /// Updates the practice token.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="practiceToken">The practice token.</param>
        public void UpdatePracticeToken(int practiceID, string practiceToken)
        {
            ValidateParameter(practiceID, "practiceID", "Practice");
            ValidateParameter(practiceToken, "practiceToken", "practiceToken");

            // The placeholders in the EXEC text are positional, while the SqlParameter objects are
            // matched to them by name.
            Database.ExecuteSqlCommand(
                "EXEC [dbo].[UpdatePracticeToken] @PracticeID, @PracticeToken",
                new SqlParameter("PracticeID", practiceID),
                new SqlParameter("PracticeToken", practiceToken)
                );
        }

        /// <summary>
        /// Updates the practice AD group identifier.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <param name="groupId">The group identifier.</param>
        public void UpdatePracticeAdGuid(int practiceId, Guid groupId)
        {
            // Both the practice id and the group Guid are checked before the update runs.
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(groupId, "groupId", "Group");

            Database.ExecuteSqlCommand(
                "EXEC [dbo].[UpdatePracticeADGUID] @PracticeID, @GUID",
                new SqlParameter("PracticeID", practiceId),
                new SqlParameter("GUID", groupId)
                );
        }

        /// <summary>
        /// Updates the report frequency.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <param name="reportId">The report identifier.</param>
        /// <param name="frequencyId">The frequency identifier.</param>
        public void UpdateReportFrequency(int practiceId, int reportId, int frequencyId)
        {
            // All three ids are validated in turn, and the first one ValidateParameter rejects
            // stops the update before any SQL runs.
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(reportId, "reportId", "Report");
            ValidateParameter(frequencyId, "frequencyId", "Report Frequency");

            Database.ExecuteSqlCommand(
                "EXEC [Reports].[UpdateReportFrequency] @PracticeID, @ReportID, @ReportFrequencyID",
                new SqlParameter("PracticeID", practiceId),
                new SqlParameter("ReportID", reportId),
                new SqlParameter("ReportFrequencyID", frequencyId)
                );
        }

        /// <summary>
        /// Updates the user alert status.
        /// </summary>
        /// <param name="gpID">The gp identifier.</param>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="alertRuleID">The alert rule identifier.</param>
        /// <param name="status">The alert rule status.</param>
        public void UpdateUserAlertStatus(int gpID, int practiceID, int alertRuleID, bool status)
        {
            // The bool status is not validated. It is sent as a plain parameter alongside the
            // three checked ids.
            ValidateParameter(gpID, "gpID", "Staff");
            ValidateParameter(practiceID, "practiceID", "Practice");
            ValidateParameter(alertRuleID, "alertRuleID", "Rule");

            // The procedure is addressed by staff (GPID) even though the method name says user.
            // The placeholder order GPID, PracticeID, AlertRuleID, Status must match the
            // procedure's parameter order.
            Database.ExecuteSqlCommand(
                "EXEC [API].[UpdateStaffAlertStatus] @GPID, @PracticeID, @AlertRuleID, @Status",
                new SqlParameter("GPID", gpID),
                new SqlParameter("PracticeID", practiceID),
                new SqlParameter("AlertRuleID", alertRuleID),
                new SqlParameter("Status", status)
                );
        }

        /// <summary>
        /// Updates the user report status.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <param name="reportId">The report identifier.</param>
        /// <param name="status">The status.</param>
        public void UpdateUserReportStatus(Guid userID, int reportId, bool status)
        {
            // The user is identified by a Guid here, unlike the int GPID used for alert status.
            ValidateParameter(userID, "userID", "User");
            ValidateParameter(reportId, "reportId", "Report");

            Database.ExecuteSqlCommand(
                "EXEC [API].[UpdateUserReportStatus] @GUID, @ReportID, @Status",
                new SqlParameter("GUID", userID),
                new SqlParameter("ReportID", reportId),
                new SqlParameter("Status", status)
                );
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        public Config GetConfig()
        {
            // The configuration is always read for ID 1. First, unlike the FirstOrDefault used
            // elsewhere, throws InvalidOperationException when the procedure returns no row.
            return Database.SqlQuery<Config>(
                "[dbo].[GetConfig] @ID",
                new SqlParameter("ID", 1)
                ).First();
        }

        /// <summary>
        /// Creates a feedback entry
        /// </summary>
        public void CreateFeedback(FeedbackModel model)
        {
            // There is no null check, so a null model throws NullReferenceException before any SQL
            // runs. The Details parameter is filled from model.Feedback. A property left null is
            // not converted to DBNull, and ADO.NET then treats that parameter as not supplied.
            Database.ExecuteSqlCommand(
                "EXEC [dbo].[CreateFeedback] @URL, @UserName, @UserRole, @Details",
                new SqlParameter("URL", model.URL),
                new SqlParameter("UserName", model.UserName),
                new SqlParameter("UserRole", model.UserRole),
                new SqlParameter("Details", model.Feedback)
                );
        }

        /// <summary>
        /// Gets a list of feedback entries
        /// </summary>
        public List<Feedback> GetFeedbackList()
        {
            // No parameters are passed, and every row the procedure returns is loaded into the
            // list.
            return Database.SqlQuery<Feedback>("EXEC [dbo].[GetFeedback]").ToList();
        }

        /// <summary>
        /// Gets the Practice object.
        /// </summary>
        public PracticeModel GetPracticeByName(string practiceName)
        {
            // The procedure name is kept in a variable so that the exception message below can
            // quote it.
            var sp = "[dbo].[GetPracticeByName]";

            try
            {
                // FirstOrDefault executes the query inside the try block, so execution errors are
                // caught. It returns null when no practice has that name.
                return Database
                    .SqlQuery<PracticeModel>($"EXEC {sp} @PracticeName", new SqlParameter("PracticeName", practiceName))
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                // The wrapping exception keeps only the original message text, and the message
                // prefix reads GetPractice for this method as well.
                throw new Exception($"GetPractice: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Gets a practice object by it's abbreviation
        /// </summary>
        public PracticeModel GetPracticeByAbbreviation(string abbreviation)
        {
            // The lookup follows the same pattern as GetPracticeByName, but matches on the
            // abbreviation.
            var sp = "[dbo].[GetPracticeByAbbreviation]";

            try
            {
                // The result is null when no practice has the abbreviation, and the first row is
                // returned if several match.
                return Database
                    .SqlQuery<PracticeModel>($"EXEC {sp} @Abbreviation", new SqlParameter("Abbreviation", abbreviation))
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception($"GetPractice: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Creates the practice.
        /// </summary>
        /// <returns>The new practice identifier.</returns>
        public int? CreatePractice(CreatePracticeModel model)
        {
            // The new practice id comes back through an output parameter rather than a result set.
            var sp = "[dbo].[CreatePractice]";

            // The optional group is sent explicitly as DBNull so that it reaches the procedure as
            // SQL NULL instead of being left unsupplied. For example, PracticeGroupID null becomes
            // DBNull.Value, and PracticeGroupID 5 becomes a boxed 5.
            var parameterGroup =
                new SqlParameter("PracticeGroupID", System.Data.SqlDbType.Int)
                    {
                        IsNullable = true,
                        Value = model.PracticeGroupID ?? (object)DBNull.Value
                    };
            // The output parameter needs its Direction set, and it must match the out marker on
            // @NewID in the EXEC text, for the procedure's value to be copied back.
            var outputParameter = new SqlParameter("NewID", System.Data.SqlDbType.Int)
                                      {Direction = System.Data.ParameterDirection.Output};
            try
            {
                // All the other values are taken straight from the model, and a null among them is
                // sent as not supplied rather than as NULL.
                Database.ExecuteSqlCommand(
                    $"EXEC {sp} @PracticeName, @Abbreviation, @PHNID, @PracticeSoftwareID, @PracticeGroupID, @PostCodeID, @NewID out",
                    new SqlParameter("PracticeName", model.PracticeName),
                    new SqlParameter("Abbreviation", model.Abbreviation),
                    new SqlParameter("PHNID", model.PHNID),
                    new SqlParameter("PracticeSoftwareID", model.PracticeSoftwareID),
                    parameterGroup,
                    new SqlParameter("PostCodeID", model.PostCodeID),
                    outputParameter);
                // Value is filled only after the command completes. If the procedure leaves @NewID
                // NULL, it holds DBNull and the int cast throws, which the catch below wraps, so a
                // successful call never returns null.
                return (int)outputParameter.Value;
            }
            catch(Exception e)
            {
                throw new Exception($"GetPractice: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// A separate Model context is used rather than this one. ToList loads the rows before the
        /// context is disposed, and AutoMapper then maps the in-memory list. Rows whose IsDeleted
        /// is null or false count as live.
        /// </summary>
        public List<PostCodeNameModel> GetPostCodeNames()
        {
            using (var db = new Model())
            {
                return Mapper.Map<List<PostCodeNameModel>>(db.PostCodes.Where(x => x.IsDeleted == null || x.IsDeleted == false).Select(x => x).ToList());
            }
        }

        /// <summary>
        /// Gets the practice.
        /// </summary>
        public PracticeModel GetPractice(int practiceID)
        {
            // The procedure's row is read as PracticeInformation and then converted into the
            // PracticeModel shape the callers use.
            var sp = "[dbo].[GetPractice]";

            try
            {
                // FirstOrDefault gives null when no practice has this id, and that null is then
                // handed to Mapper.Map.
                var ret = Database
                    .SqlQuery<PracticeInformation>($"EXEC {sp} @PracticeID", new SqlParameter("PracticeID", practiceID))
                    .FirstOrDefault();
                return Mapper.Map<PracticeModel>(ret);
            }
            catch (Exception e)
            {
                throw new Exception($"GetPractice: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Updates the practice.
        /// </summary>
        public void UpdatePractice(PracticeModel model)
        {
            // The update uses the same parameter layout as CreatePractice, plus the practice id,
            // and has no output parameter.
            var sp = "[dbo].[UpdatePractice]";
            // The model is dereferenced here, outside the try block, so a null model throws
            // NullReferenceException unwrapped. A null group becomes SQL NULL, as in
            // CreatePractice.
            var parameterGroup =
                new SqlParameter("PracticeGroupID", System.Data.SqlDbType.Int)
                {
                    IsNullable = true,
                    Value = model.PracticeGroupID ?? (object)DBNull.Value
                };
         
            try
            {
                // Model.Id supplies PracticeID and model.PHNId supplies PHNID. Any failure is
                // rewrapped with the GetPractice prefix.
                Database.ExecuteSqlCommand(
                    $"EXEC {sp} @PracticeID, @PracticeName, @Abbreviation, @PHNID, @PracticeSoftwareID, @PracticeGroupID, @PostCodeID",
                        new SqlParameter("PracticeID", model.Id),
                        new SqlParameter("PracticeName", model.Name),
                        new SqlParameter("Abbreviation", model.Abbreviation),
                        new SqlParameter("PHNID", model.PHNId),
                        new SqlParameter("PracticeSoftwareID", model.PracticeSoftwareID),
                        parameterGroup,
                        new SqlParameter("PostCodeID", model.PostCodeID));
            }
            catch (Exception e)
            {
                throw new Exception($"GetPractice: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Gets the name of the job titles.
        /// </summary>
        public List<JobTitleName> GetJobTitleNames()
        {
            // Every job title row the procedure returns is loaded into memory.
            return Database.SqlQuery<JobTitleName>("EXEC [dbo].[GetJobTitleNames]").ToList();
        }

        /// <summary>
        /// Writes the debug message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WriteDebugMessage(string message)
        {
            // Debug logging is best effort.
            var sp = "[AUDIT].[CreateDebugDetail]";
            try
            {
                // Any exception from the insert is discarded by the empty catch, so a logging
                // failure never reaches the caller.
                Database.ExecuteSqlCommand(
                    $"EXEC {sp} @Message",
                     new SqlParameter("Message", message)
                    );
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the desktop detail.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="model">The model.</param>
        public void CreateDesktopDetail(int practiceID, DesktopDetailModel model)
        {
            // The explicit check gives callers an ArgumentNullException naming the model instead
            // of a NullReferenceException from the property reads below.
            if (model == null) { throw new ArgumentNullException("model"); }

            // Version and WindowsVersion are turned into strings with ?. when present. When they
            // are absent, the null value leaves those parameters unsupplied rather than NULL.
            Database.ExecuteSqlCommand(
                "EXEC [AUDIT].[CreateDesktopDetail] @PracticeID, @PCName, @GPID, @Version, @Session, @PracticeSoftwareVersion, @SqlServer, @SqlDatabase, @SqlUser, @WindowsUser, @WindowsVersion, @DotNetCoreVersion, @DotNetFrameworkVersion",
                   new SqlParameter("PracticeID", practiceID),
                   new SqlParameter("PCName", model.MachineName),
                   new SqlParameter("GPID", model.GPID),
                   new SqlParameter("Version", model.Version?.ToString()),
                   new SqlParameter("Session", model.Session),
                   new SqlParameter("PracticeSoftwareVersion", model.PracticeSoftwareVersion),
                   new SqlParameter("SqlServer", model.SqlServer),
                   new SqlParameter("SqlDatabase", model.SqlDatabase),
                   new SqlParameter("SqlUser", model.SqlUser),
                   new SqlParameter("WindowsUser", model.WindowsUser),
                   new SqlParameter("WindowsVersion", model.WindowsVersion?.ToString()),
                   new SqlParameter("DotNetCoreVersion", model.DotNetCoreVersion),
                   new SqlParameter("DotNetFrameworkVersion", model.DotNetFrameworkVersion)
                );
        }

        /// <summary>
        /// Creates the service detail.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <param name="model">The model.</param>
        /// <exception cref="ArgumentNullException">model</exception>
        public void CreateServiceDetail(int practiceId, ServiceDetailModel model)
        {
            // The null check matches CreateDesktopDetail, so a null model fails before any
            // database call.
            if (model == null) { throw new ArgumentNullException("model"); }

            // The parameter list is in a different order from the placeholders, for example
            // SqlServer comes before PracticeSoftwareVersion. This is harmless because the
            // parameters are bound by name.
            Database.ExecuteSqlCommand(
                "EXEC [AUDIT].[CreateServiceDetail] @PracticeID, @Service, @Version, @MachineName, @Session, @PracticeSoftwareVersion, @SqlServer, @SqlDatabase, @SqlUser, @WindowsUser, @WindowsVersion, @DotNetCoreVersion, @DotNetFrameworkVersion",
                    new SqlParameter("PracticeID", practiceId),
                    new SqlParameter("Service", model.Service),
                    new SqlParameter("Version", model.Version?.ToString()),
                    new SqlParameter("MachineName", model.MachineName),
                    new SqlParameter("Session", model.Session),
                    new SqlParameter("SqlServer", model.SqlServer),
                    new SqlParameter("SqlDatabase", model.SqlDatabase),
                    new SqlParameter("SqlUser", model.SqlUser),
                    new SqlParameter("PracticeSoftwareVersion", model.PracticeSoftwareVersion),
                    new SqlParameter("WindowsUser", model.WindowsUser),
                    new SqlParameter("WindowsVersion", model.WindowsVersion?.ToString()),
                    new SqlParameter("DotNetCoreVersion", model.DotNetCoreVersion),
                    new SqlParameter("DotNetFrameworkVersion", model.DotNetFrameworkVersion)
                );
        }

        /// <summary>
        /// Gets the audit extract details.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="startDate">The start date.</param>
        public List<AuditPracticeExtractionPayload> GetAuditExtractDetails(int practiceID, DateTime startDate)
        {

            // The procedure name is kept for the error message built in the catch below.
            var sp = "[AUDIT].[GetPracticeExtractedDetails]";

            try
            {
                // The timeout is 240 seconds, and it stays set on this context for every later
                // command, including calls that never set it themselves.
                Database.CommandTimeout = 240;

                // ToList forces execution inside the try block, so timeouts and SQL errors are
                // caught and rewrapped. An empty period yields an empty list.
                return Database
                    .SqlQuery<AuditPracticeExtractionPayload>($"EXEC {sp} @PracticeID, @StartDate", new SqlParameter("PracticeID", practiceID),
                    new SqlParameter("StartDate", startDate)).ToList();
            }
            catch (Exception e)
            {
                throw new Exception($"GetAuditExtractDetails: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <exception cref="System.Exception"></exception>
        public ExtractAuditPayloadDetail GetAuditExtractPayloadDetail(int id)
        {

            // The lookup is by a single payload id.
            var sp = "[AUDIT].[GetPracticeExtractedPayloadDetail]";

            try
            {
                // The same 240-second timeout is applied as for the extract list, and it also
                // persists on the context afterwards.
                Database.CommandTimeout = 240;

                // FirstOrDefault returns null when no payload has this id.
                return Database
                    .SqlQuery<ExtractAuditPayloadDetail>($"EXEC {sp} @ID", new SqlParameter("ID", id))
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception($"GetAuditExtractPayloadDetail: Error executing {sp}. Error was {e.Message}");
            }
        }

        public DateTime GetCurrentDatabaseDate()
        {
            // The current date is read from the database server rather than taken from the local
            // clock.
            var sp = "[API].[GetCurrentDatabaseDate]";
            try
            {
                // SqlQuery<DateTime> maps the first column of the result. Because DateTime is a
                // value type, an empty result gives DateTime.MinValue rather than null.
                return Database
                    .SqlQuery<DateTime>($"EXEC {sp}")
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception($"GetCurrentDatabaseDate: Error executing {sp}. Error was {e.Message}");
            }
        }

        /// <summary>
        /// Gets the population health graph details.
        /// </summary>
        /// <param name="phnID">The phn identifier.</param>
        /// <param name="healthMeasureID">The health measure unique identifier.</param>
        /// <param name="startDate">The start date.</param>
        public ChartData GetPopulationHealthGraphDetails(int phnID, int healthMeasureID, DateTime startDate)
        {
            // Only the PHN id is validated, and the measure id and start date pass through
            // unchecked.
            ValidateParameter(phnID, "phnID", "PHN");

            // The timeout is raised before the query. Like the audit reads, this leaves 240
            // seconds on the context.
            Database.CommandTimeout = 240;
            return Database.SqlQuery<ChartData>(
                "[API].[GetPopulationHealthGraphDetailsByPHN] @PHNID, @HealthMeasureID, @StartDate",
                new SqlParameter("PHNID", phnID),
                new SqlParameter("HealthMeasureID", healthMeasureID),
                new SqlParameter("StartDate", startDate)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the population document graph details.
        /// </summary>
        /// <param name="phnID">The phn identifier.</param>
        /// <param name="populationDocumentID">The population document unique identifier.</param>
        /// <param name="startDate">The start date.</param>
        public ChartData GetPopulationDocumentsGraphDetails(int phnID, int populationDocumentID, DateTime startDate)
        {
            // This follows the same sequence as the health measure chart, but for a population
            // document.
            ValidateParameter(phnID, "phnID", "PHN");

            // The 240-second timeout is raised before the chart query runs.
            Database.CommandTimeout = 240;
            return Database.SqlQuery<ChartData>(
                "[API].[GetPopulationDocumentGraphDetailsByPHN] @PHNID, @PopulationDocumentID, @StartDate",
                new SqlParameter("PHNID", phnID),
                new SqlParameter("PopulationDocumentID", populationDocumentID),
                new SqlParameter("StartDate", startDate)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the population outbreak graph details.
        /// </summary>
        /// <param name="phnID">The phn identifier.</param>
        /// <param name="outbreakID">The outbreak unique identifier.</param>
        /// <param name="startDate">The start date.</param>
        public ChartData GetPopulationOutbreakGraphDetails(int phnID, int outbreakID, DateTime startDate)
        {
            // There is no validation and no timeout change here. The query runs with whatever
            // timeout the context currently has, which is 240 seconds if one of the other chart or
            // audit methods ran first.
            return Database.SqlQuery<ChartData>(
                "[API].[GetPopulationOutbreakGraphDetailsByPHN] @PHNID, @OutbreakID, @StartDate",
                new SqlParameter("PHNID", phnID),
                new SqlParameter("OutbreakID", outbreakID),
                new SqlParameter("StartDate", startDate)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the name of the health measure.
        /// </summary>
        /// <param name="healthMeasureID">The health measure ID.</param>
        public static string GetHealthMeasureName(int healthMeasureID)
        {
            // The method is static, so it opens its own Model context instead of using an
            // ApiContext instance.
            using (var db = new Model())
            {
                // First throws InvalidOperationException when no measure has the id. IsDeleted is
                // not filtered, so names of deleted measures still resolve.
                return db.HealthMeasures.First(x => x.ID == healthMeasureID).Name;
            }
        }

        /// <summary>
        /// Gets the name of the population outbreak.
        /// </summary>
        /// <param name="outbreakID">The outbreak ID.</param>
        public static string GetPopulationOutbreakName(int outbreakID)
        {
            // This is the same lookup as GetHealthMeasureName, run against the outbreak table.
            using (var db = new Model())
            {
                // An unknown outbreak id throws from First, and deleted outbreaks are still found.
                return db.PopulationOutbreaks.First(x => x.ID == outbreakID).Name;
            }
        }

        /// <summary>
        /// Gets the name of the population document.
        /// </summary>
        /// <param name="populationDocumentID">The population document ID.</param>
        public static string GetPopulationDocumentName(int populationDocumentID)
        {
            // This is the same lookup again, run against population documents.
            using (var db = new Model())
            {
                // An unknown document id throws from First, and no IsDeleted filter is applied.
                return db.PopulationDocuments.First(x => x.ID == populationDocumentID).Name;
            }
        }

        /// <summary>
        /// Measures marked deleted are excluded here, unlike in the single-name lookup above.
        /// </summary>
        public static List<HealthMeasureNameModel> GetHealthMeasureNames()
        {
            using (var db = new Model())
            {
                // The identity Select does not change the query. ToList loads the rows before the
                // context is disposed, and the list is then mapped.
                return Mapper.Map<List<HealthMeasureNameModel>>(db.HealthMeasures.Select(x => x).Where(x => x.IsDeleted == null || x.IsDeleted == false).ToList());
            }
        }

        /// <summary>
        /// Outbreaks are mapped into HealthMeasureNameModel as well, so the three name lists share
        /// one model type.
        /// </summary>
        public static List<HealthMeasureNameModel> GetOutbreakNames()
        {
            using (var db = new Model())
            {
                // Deleted outbreaks are filtered out on the same null-or-false IsDeleted rule.
                return Mapper.Map<List<HealthMeasureNameModel>>(db.PopulationOutbreaks.Select(x => x).Where(x => x.IsDeleted == null || x.IsDeleted == false).ToList());
            }
        }

        /// <summary>
        /// Population documents are returned through the shared HealthMeasureNameModel too.
        /// </summary>
        public static List<HealthMeasureNameModel> GetPopulationDocumentNames()
        {
            using (var db = new Model())
            {
                // The rows are loaded with ToList inside the using block before mapping, and
                // IsDeleted null or false counts as live.
                return Mapper.Map<List<HealthMeasureNameModel>>(db.PopulationDocuments.Select(x => x).Where(x => x.IsDeleted == null || x.IsDeleted == false).ToList());
            }
        }
    }
}
