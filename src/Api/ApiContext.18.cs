using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanraTec.Data.Api.Entities;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {

        private void UpdateAlertAtRiskPatients(int practiceID, ExtractModel model)
        {
            // Gathers every patient referenced by any clinical list in the extract, so alerts are
            // recalculated for exactly those patients.
            var lstPatients = new List<int>();

            lstPatients.AddRange(model.Medications.Select(x => x.PatientID).ToList());
            lstPatients.AddRange(model.VisitReasons.Select(x => x.PatientID).ToList());
            lstPatients.AddRange(model.ClinicalHistories.Select(x => x.PatientID).ToList());
            lstPatients.AddRange(model.PathologyRequests.Select(x => x.PatientID).ToList());
            lstPatients.AddRange(model.Observations.Select(x => x.PatientID).ToList());

            // A patient who appears in more than one extract list is queued only once.
            lstPatients = lstPatients.Distinct().ToList();

            // When the extract touches no patients, no web job request is sent at all.
            if (lstPatients.Any())
            {
                // Patient IDs are joined with underscores so the comma stays the only separator
                // between practice and patients. For example, practice 12 with patients 5 and 9
                // sends "UpdateAlerts 12,5_9".
                var sIDs = string.Join("_", lstPatients.Select(x => x).ToList());
                SendWebJobRequest(string.Format("UpdateAlerts {0},{1}", practiceID, sIDs));
            }
        }

        #region Sets the opted-in/out status for a particular patient

        /// <summary>
        /// Gets the patient opt-out status for web client & rdts.
        /// </summary>
        /// <param name="practiceId">The practice unique identifier.</param>
        /// <param name="eid">The external identifier.</param>
        /// <returns></returns>
        public bool GetPatientOptOutStatus(int practiceId, string eid)
        {
            ValidateParameter(practiceId, "practiceId", "PracticeID");
            ValidateParameter(eid, "eid", "EID");

            var status = Database.SqlQuery<OptOutStatus>("EXEC [API].[GetPatientOptOutStatus] @EID, @PracticeID",
                new SqlParameter("EID", eid), new SqlParameter("PracticeID", practiceId)).FirstOrDefault();

            // If the procedure returns no row, status is null and the comparison yields false, so
            // an unknown patient reads as not opted out. Any positive value counts as opted out.
            return status?.PatientOptOutStatus > 0;
        }

        /// <summary>
        /// Sets the patient secondary usage opted out status.
        /// </summary>
        /// <param name="practiceId">The practice unique identifier.</param>
        /// <param name="eid">The external identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        public void SetPatientSecondaryUsageOptedOutStatus(int practiceId, string eid, bool status)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(eid, "eid", "Patient");

            // Secondary usage opt-out is stored separately from the general opt-out that
            // SetPatientOptOutStatus sets.
            Database.ExecuteSqlCommand(
                "EXEC [API].[SetPatientSecondaryUsageOptedOutStatus] @EID, @PracticeID, @Status",
                new SqlParameter("EID", eid), new SqlParameter("PracticeID", practiceId), new SqlParameter("Status", status));
        }

        /// <summary>
        /// Sets the patient opted out status.
        /// </summary>
        /// <param name="practiceId">The practice unique identifier.</param>
        /// <param name="eid">The external identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="practiceSoftware"></param>
        public void SetPatientOptOutStatus(int practiceId, string eid, bool status, bool practiceSoftware = false)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(eid, "eid", "Patient");

            // The practiceSoftware flag defaults to false and is passed to the procedure together
            // with the status.
            Database.ExecuteSqlCommand("EXEC [API].[SetPatientOptOutStatus] @EID, @PracticeID, @Status, @PracticeSoftware", new SqlParameter("EID", eid),
                new SqlParameter("PracticeID", practiceId), new SqlParameter("Status", status), new SqlParameter("PracticeSoftware", practiceSoftware));
        }

        /// <summary>
        ///  Sets the patients link my data opted out status.
        /// </summary>
        /// <param name="practiceId">The practice unique identifier.</param>
        /// <param name="eid">The external identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        public void SetPatientLinkMyDataOptOutStatus(int practiceId, string eid, bool status)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(eid, "eid", "Patient");

            // Link my data opt-out uses its own procedure and is kept apart from the other opt-out
            // flags.
            Database.ExecuteSqlCommand(
                "EXEC [API].[SetPatientLinkMyDataOptOutStatus] @EID, @PracticeID, @Status",
                new SqlParameter("EID", eid), new SqlParameter("PracticeID", practiceId), new SqlParameter("Status", status));
        }

        #endregion

        #region Updates a patient's statuses

        /// <inheritdoc />
        /// <summary>
        /// Updates the patient statuses.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <exception cref="T:System.Exception">UpdatePatientStatuses - Error occurred: + ex.Message</exception>
        public void UpdatePatientStatuses(UpdatePatientStatusModel model)
        {
            ValidateParameter(model.PracticeID, "PracticeID", "Practice");

            SqlConnection conn = null;
            var connString = Database.Connection.ConnectionString;
            try
            {
                // A separate ADO.NET connection is opened from the context's connection string so
                // the command can use a stored procedure command type and a structured parameter.
                conn = new SqlConnection(connString);
                conn.Open();

                using (var cmd = new SqlCommand("API.UpdatePatientStatuses", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Allows up to 300 seconds, since the whole patient set is processed in one
                    // procedure call.
                    cmd.CommandTimeout = 300;
                
                    cmd.Parameters.Add(new SqlParameter("PracticeID", model.PracticeID));
                    // The patients travel as one structured parameter, so the procedure receives
                    // the whole set in a single call.
                    cmd.Parameters.Add(new FullStreamingPatientStatusDetailRecord(model.Patients).GetSQLParameter());
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name in front of the message, so callers
                // can tell which update failed.
                throw new Exception("UpdatePatientStatuses - Error occurred:" + ex.Message);
            }
            finally
            {
                conn?.Close();
            }
        }

        #endregion

        #region Report Exclusions

        /// <inheritdoc />
        /// <summary>
        /// Removes the patient ids to exclude from report regular cohort.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="reportID">The report identifier.</param>
        /// <param name="patients">The patient eids.</param>
        /// <exception cref="T:System.Exception">RemovePatientsFromReportPatient - Error occurred: + ex.Message</exception>
        public void RemovePatientsFromReportPatient(int practiceID, int reportID, List<string> patients)
        {
            ValidateParameter(practiceID, "practiceID", "Practice");
            ValidateParameter(reportID, "reportID", "Report");

            SqlConnection conn = null;
            var connString = Database.Connection.ConnectionString;
            try
            {
                conn = new SqlConnection(connString);
                conn.Open();

                using (var cmd = new SqlCommand("API.RemovePatientsFromReportPatient", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Allows up to 300 seconds, since all the patient EIDs are handled in one
                    // procedure call.
                    cmd.CommandTimeout = 300;
                
                    cmd.Parameters.Add(new SqlParameter("PracticeID", practiceID));
                    cmd.Parameters.Add(new SqlParameter("ReportID", reportID));
                    // All EIDs are sent as one structured parameter, so the removals happen in a
                    // single procedure call.
                    cmd.Parameters.Add(new FullStreamingPatientEIDRecord(patients).GetSQLParameter());
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name in front of the message.
                throw new Exception("RemovePatientsFromReportPatient - Error occurred:" + ex.Message);
            }
            finally
            {
                conn?.Close();
            }
         
        }

        /// <summary>
        /// Gets the report exclusions.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <returns></returns>
        public List<ReportExclusion> GetReportExclusions(Guid userID)
        {
            ValidateParameter(userID, "userID", "User");
            // Exclusions are looked up by user rather than by practice. An empty result gives an
            // empty list, not null.
            return Database.SqlQuery<ReportExclusion>("EXEC [API].[GetReportExclusions] @GUID",
                new SqlParameter("GUID", userID)).ToList();
        }

        #endregion

        #region Generate Reports

        /// <inheritdoc />
        /// <summary>
        /// Gets the practice support report content.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="reportID">The report identifier.</param>
        /// <returns></returns>
        public ReportData GetPracticeSupportReportContent(int practiceID, int reportID)
        {
            ValidateParameter(practiceID, "practiceID", "Practice");
            ValidateParameter(reportID, "reportID", "Report");

            // The procedure name is sent without EXEC. SQL Server accepts that only while the call
            // is the first statement in the batch, so nothing may be placed before it in this
            // string.
            return Database.SqlQuery<ReportData>("[Reports].[GetPracticeSupportReportContent] @PracticeID, @ReportID",
                new SqlParameter("PracticeID", practiceID),
                new SqlParameter("ReportID", reportID)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the report content.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <param name="reportId">The report identifier.</param>
        /// <param name="practitionerID"></param>
        /// <param name="phnUser"></param>
        /// <returns></returns>
        public ReportData GetReportContent(int practiceId, int reportId, int? practitionerID, bool phnUser)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            ValidateParameter(reportId, "reportId", "Report");

            // Without a practitioner the parameter is set to DBNull, so SQL NULL is sent. A plain
            // null Value would leave the parameter out of the call entirely.
            var GPID = new SqlParameter("@GPID", System.Data.SqlDbType.Int);
            GPID.IsNullable = true;
            GPID.Value = practitionerID.HasValue ? (object)practitionerID.Value : DBNull.Value;

            // This timeout is in seconds and stays set on this context, so later queries on the
            // same instance also use 240 seconds.
            Database.CommandTimeout = 240;
            // Returns null when the procedure yields no row. Only the first row is read.
            return Database.SqlQuery<ReportData>("[Reports].[GetReportContent] @PracticeID, @ReportID, @GPID, @PHNUser",
                new SqlParameter("PracticeID", practiceId), new SqlParameter("ReportID", reportId), GPID, new SqlParameter("PHNUser", phnUser)).FirstOrDefault();

        }

        /// <summary>
        /// Gets the report definitionss.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <returns></returns>
        public List<Report> GetReportsAvailableForPractice(int practiceId)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");
            // Returns an empty list when the practice has no reports.
            return Database.SqlQuery<Report>("[Reports].[GetReportsAvailableForPractice] @PracticeID",
                new SqlParameter("PracticeID", practiceId)).ToList();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the reports available for practice support.
        /// </summary>
        /// <param name="phnId">The PHN unique identifier.</param>
        /// <returns></returns>
        public List<Report> GetReportsAvailableForPracticeSupport(Guid phnId)
        {
            ValidateParameter(phnId, "phnId", "Primary Health Network");

            // Reports for practice support are keyed by the network's GUID, not by a practice ID.
            return Database.SqlQuery<Report>("[Reports].[GetReportsAvailableForPracticeSupport] @PHNUID",
                new SqlParameter("PHNUID", phnId)).ToList();
        }

        /// <summary>
        /// Gets the reports configuration.
        /// </summary>
        /// <param name="practiceId">The practice identifier.</param>
        /// <returns></returns>
        public List<ReportModel> GetReportsConfiguration(int practiceId)
        {
            ValidateParameter(practiceId, "practiceId", "Practice");

            return Database.SqlQuery<ReportModel>("[Reports].[GetReportsConfiguration] @PracticeID",
                new SqlParameter("PracticeID", practiceId)).ToList();
        }

        #endregion

        #region Generate Templates

        /// <summary>
        /// Gets the templates available for practice.
        /// </summary>
        /// <param name="practiceID">The practice unique identifier.</param>
        /// <returns></returns>
        /// <inheritdoc />
        public List<Template> GetTemplatesAvailableForPractice(int practiceID)
        {
            ValidateParameter(practiceID, "practiceID", "Practice");
            // Returns an empty list when the practice has no templates.
            return Database.SqlQuery<Template>("[API].[GetTemplatesAvailableForPractice] @PracticeID",
                new SqlParameter("PracticeID", practiceID)).ToList();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the template content.
        /// </summary>
        /// <param name="practiceID">The practice identifier.</param>
        /// <param name="templateID">The template identifier.</param>
        /// <param name="practitionerID"></param>
        /// <param name="phnUser"></param>
        /// <returns></returns>
        public TemplateData GetTemplateContent(int practiceID, int templateID, int practitionerID, bool phnUser)
        {
            ValidateParameter(practiceID, "practiceID", "Practice");
            ValidateParameter(templateID, "templateID", "Template");
            // This timeout is in seconds and stays set on this context for later queries, as in
            // GetReportContent.
            Database.CommandTimeout = 240;

            // Unlike GetReportContent, the practitioner is required here and is always sent as a
            // value, never as NULL.
            return Database.SqlQuery<TemplateData>("[API].[GetTemplateContent] @PracticeID, @TemplateID, @GPID, @PHNUser",
                new SqlParameter("PracticeID", practiceID), new SqlParameter("TemplateID", templateID), new SqlParameter("GPID", practitionerID), 
                new SqlParameter("PHNUser", phnUser))
                .FirstOrDefault();
        }
        #endregion
    }
}
