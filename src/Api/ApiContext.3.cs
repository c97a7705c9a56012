/*
 * Partial data-access layer on the API database context: almost every method runs one stored
 * procedure or LINQ query and returns its rows, shaped into entity or model classes. The map,
 * audit and data-management methods pass integer or string keys as named SqlParameter values and
 * materialise results at once with ToList or FirstOrDefault. Audit calls wrap any failure in a new
 * Exception whose message names the procedure. Alert rules and alert medications share one
 * create/update path: a private builder makes the parameter array, and the update variant differs
 * only by an extra ID parameter when the model's Id is positive.
 */
namespace LanraTec.Data.Api
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Net;
    using System.Web;
    using System.Data.SqlClient;
    using Microsoft.WindowsAzure;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Queue;
    using Microsoft.WindowsAzure.Storage.Blob;
    using Microsoft.WindowsAzure.Storage.File;
    using LanraTec.Data.Api.Entities;
    using LanraTec.Models.Api;
    using LanraTec.Data.PracticeSoftware;

    public sealed partial class ApiContext : BaseDbContext
	{
        /// <summary>
        /// Gets list of MapData details
        /// </summary>
        public List<MapData> GetPopulationHealthMapDetails(int phnID, int healthMeasureID, int startHours)
        {
            ValidateParameter(phnID, "phnID", "PHN");

            // EF6 takes this timeout in seconds and keeps it on the context, so 240 also applies
            // to any later command run through this same context instance.
            this.Database.CommandTimeout = 240;
            // The procedure name is the first statement of the batch, so SQL Server runs it
            // without an EXEC keyword; the three parameters are bound by name, not by position.
            return this.Database.SqlQuery<LanraTec.Data.Api.Entities.MapData>("[API].[GetPopulationHealthMapDetailsByPHN] @PHNID, @HealthMeasureID, @StartHours", new SqlParameter("PHNID", phnID), new SqlParameter("HealthMeasureID", healthMeasureID), new SqlParameter("StartHours", startHours)).ToList();
        }

        /// <summary>
        /// Same shape as the health-measure map query, but keyed by a population document ID and
        /// running a different procedure.
        /// </summary>
        public List<MapData> GetPopulationDocumentsMapDetails(int phnID, int populationDocumentID, int startHours)
        {
            ValidateParameter(phnID, "phnID", "PHN");

            this.Database.CommandTimeout = 240;
            return this.Database.SqlQuery<LanraTec.Data.Api.Entities.MapData>("[API].[GetPopulationDocumentMapDetailsByPHN] @PHNID, @PopulationDocumentID, @StartHours", new SqlParameter("PHNID", phnID), new SqlParameter("PopulationDocumentID", populationDocumentID), new SqlParameter("StartHours", startHours)).ToList();
        }

        /// <summary>
        /// Returns OutbreakMapData rows instead of MapData; the timeout and PHN validation steps
        /// match the other map queries.
        /// </summary>
        public List<OutbreakMapData> GetPopulationOutbreakMapDetails(int phnID, int outbreakID, int startHours)
        {
            ValidateParameter(phnID, "phnID", "PHN");

            this.Database.CommandTimeout = 240;
            return this.Database.SqlQuery<LanraTec.Data.Api.Entities.OutbreakMapData>("[API].[GetPopulationOutbreakMapDetailsByPHN] @PHNID, @OutbreakID, @StartHours", new SqlParameter("PHNID", phnID), new SqlParameter("OutbreakID", outbreakID), new SqlParameter("StartHours", startHours)).ToList();
        }

        public ExtractPracticeExtractionDetailModel GetPracticeExtractionDetail(int practiceID)
        {
            string result = "[AUDIT].[GetPracticeExtractionDetails]";

            try
            {
                // SqlQuery is deferred, so FirstOrDefault runs the procedure inside the try and
                // any SQL error is caught below; with no rows the result is null.
                return this.Database.SqlQuery<ExtractPracticeExtractionDetailModel>("EXEC " + result + " @PracticeID", new SqlParameter("PracticeID", practiceID)).FirstOrDefault();
            }
            catch (Exception e)
            {
                // The caller gets a plain Exception carrying only the procedure name and the
                // original message text, with no inner exception attached.
                throw new Exception("GetPracticeExtractionDetail: Error executing " + result + ". Error was " + e.Message);
            }
        }

        public int DeleteMBSBilledForPractice(int practiceID)
        {
            string result = "[AUDIT].[DeleteMBSBilledForPractice]";

            try
            {
                // Reads the first integer of the procedure's result set; if no row comes back,
                // FirstOrDefault yields 0.
                return this.Database.SqlQuery<int>("EXEC " + result + " @PracticeID", new SqlParameter("PracticeID", practiceID)).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception("DeleteMBSBilled: Error executing " + result + ". Error was " + e.Message);
            }
        }

        public void ManualToggleFirstRunForPractice(int practiceID)
        {
            try
            {
                // For practiceID 42 the request text is "ProcessPostInitialExtractTasks 42": the
                // command name, then the ID, separated by one space.
                SendWebJobRequest(String.Format("ProcessPostInitialExtractTasks {0}", practiceID));
            }
            catch (Exception e)
            {
                throw new Exception("ManualToggleFirstRunForPractice: Error executing ManualToggleFirstRunForPractice. Error was " + e.Message);
            }
        }

        public List<ExtractAuditPayloadErrorDetail> GetAuditExtractPayloadErrorDetail(int id)
        {
            string result = "[AUDIT].[GetPracticeExtractedPayloadErrorDetail]";

            try
            {
                // The ID is passed as @ID and every returned row is kept; an ID with no rows gives
                // an empty list, not null.
                return this.Database.SqlQuery<ExtractAuditPayloadErrorDetail>("EXEC " + result + " @ID", new SqlParameter("ID", id)).ToList();
            }
            catch (Exception e)
            {
                throw new Exception("GetAuditExtractPayloadDetail: Error executing " + result + ". Error was " + e.Message);
            }
        }

        public List<Entities.PracticeInformation> GetPracticeList(int phnID)
        {
            // LINQ to Entities query: only practices whose PHNID matches, sorted by organisation
            // name; an unknown PHN gives an empty list.
            return Practices.Where(x => x.PHNID == phnID).OrderBy(x => x.OrganisationName).ToList();
        }

        public List<Phn> GetPHNList()
        {
            return Phns.OrderBy(x => x.ID).ToList();
        }

        public List<PracticeFunctionDetailModel> GetAuditFunctionDetailsbyPHNID(int phnID)
        {
            string result = "[AUDIT].[GetPracticeWebJobsDetailsByPHN]";

            try
            {
                // This is the longest timeout in the class, and it stays set on the context for
                // later calls too.
                this.Database.CommandTimeout = 600;//10minutes
                return this.Database.SqlQuery<PracticeFunctionDetailModel>("EXEC " + result + " @phnID", new SqlParameter("phnID", phnID)).ToList();
            }
            catch (Exception e)
            {
                throw new Exception("GetAuditFunctionDetailsbyPHNID: Error executing " + result + ". Error was " + e.Message);
            }
        }


        public List<PracticeFunctionDetailModel> GetAuditFunctionDetails(int practiceID)
        {
            string result = "[AUDIT].[GetPracticeWebJobsDetails]";

            try
            {
                // Unlike the by-PHN variant, this sets no timeout of its own, so it uses whatever
                // value the context already holds.
                return this.Database.SqlQuery<PracticeFunctionDetailModel>("EXEC " + result + " @PracticeID", new SqlParameter("PracticeID", practiceID)).ToList();
            }
            catch (Exception e)
            {
                throw new Exception("GetAuditFunctionDetails: Error executing " + result + ". Error was " + e.Message);
            }
        }


        public List<ExtractPracticeExtractionDetailModel> GetPracticeExtractionDetailsByPHN(int phnID)
        {
            string result = "[AUDIT].[GetPracticeExtractionDetailsByPHN]";

            try
            {
                // Same 240-second limit as the map queries; the value persists for later commands
                // on this context.
                this.Database.CommandTimeout = 240; // 4 minutes
                return this.Database.SqlQuery<ExtractPracticeExtractionDetailModel>("EXEC " + result + " @PHNID", new SqlParameter("PHNID", phnID)).ToList();
            }
            catch (Exception e)
            {
                throw new Exception("GetPracticeExtractionDetailsByPHN: Error executing " + result + ". Error was " + e.Message);
            }
        }

        public PHNDetailModel GetPHNDetails(int phnID)
        {
            string result = "[AUDIT].[GetPHNDetails]";

            try
            {
                // Returns null when the procedure yields no row for the PHN.
                return this.Database.SqlQuery<PHNDetailModel>("EXEC " + result + " @PHNID", new SqlParameter("PHNID", phnID)).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw new Exception("GetPHNDetails: Error executing " + result + ". Error was " + e.Message);
            }
        }

        public string GetPHNName(int phnID)
        {
            // First throws InvalidOperationException when no PHN has this ID, unlike the
            // FirstOrDefault lookups, which return null.
            return Phns.First(x => x.ID == phnID).PHNName;
        }

        public List<EditableTable> GetEditableTables()
        {
            return this.Database.SqlQuery<EditableTable>("EXEC [DataManagement].[GetEditableTables]").ToList();
        }

        public  List<AlertRule> GetAlertRules(string search)
	    {
		    // A null search is sent as DBNull.Value, because an SqlParameter whose Value is null
		    // is not sent at all; an empty string is passed unchanged.
		    return this.Database.SqlQuery<AlertRule>("EXEC [DataManagement].[ListAlertRules] @Search",
		        new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
	    }

	    public AlertRule GetAlertRule(int id)
	    {
	        ValidateParameter(id, "id", "AlertRule");

	        // Returns null when no rule has this ID.
	        return this.Database.SqlQuery<AlertRule>("EXEC [DataManagement].[GetAlertRule] @ID", new SqlParameter("ID", id)).FirstOrDefault();
	    }

        /// <summary>
        /// Builds the named parameters shared by CreateAlertRule and UpdateAlertRule; the same
        /// model therefore yields the same encoded values for both.
        /// </summary>
        private SqlParameter[] GetAlertRuleParameters(AlertRuleModel model)
        {
            // Size -1 on a VarChar parameter declares varchar(max), so long recommendations are
            // not truncated by a default parameter size.
            var ar = new SqlParameter("AlertRecommendation", SqlDbType.VarChar, -1);
            ar.IsNullable = true;

            if (!string.IsNullOrEmpty(model.AlertRecommendation))
            {
                // Text values are HTML-encoded before storage, so "a<b" is stored as "a&lt;b" and
                // readers get the encoded form back.
                ar.Value = WebUtility.HtmlEncode(model.AlertRecommendation);
            }
            else
            {
                // Both null and empty recommendations are stored as SQL NULL, never as an empty
                // string.
                ar.Value = DBNull.Value;
            }

            // RuleName and AlertMessage are HTML-encoded in the same way as the recommendation;
            // RuleFilterID is passed as is.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("RuleName", WebUtility.HtmlEncode(model.RuleName)),
                new SqlParameter("RuleFilterID", model.RuleFilterID), 
                new SqlParameter("AlertMessage", WebUtility.HtmlEncode(model.AlertMessage)),
                ar
            };

            // A positive Id adds @ID, which the update command needs; for a new model (Id 0 or
            // less) the array holds four parameters and matches the create command.
            if (model.Id > 0)
            {
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        public void CreateAlertRule(AlertRuleModel model)
        {
            SqlParameter[] param = GetAlertRuleParameters(model);

            // Parameters bind by name, so the order in the array matters less than each name
            // matching a placeholder in this command text.
            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertRule] @RuleName, @RuleFilterID, @AlertMessage, @AlertRecommendation", param);
        }

        public void UpdateAlertRule(AlertRuleModel model)
        {
            SqlParameter[] param = GetAlertRuleParameters(model);

            // Depends on model.Id being positive, because only then does the builder supply the
            // @ID this command names.
            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertRule] @ID, @RuleName, @RuleFilterID, @AlertMessage, @AlertRecommendation", param);
        }

        public void ToggleAlertRuleDeleteStatus(int id, bool active)
        {
            // The bool is sent as a bit value; whether true restores or deletes the rule is
            // decided by the procedure.
            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertRuleStatus] @ID, @Active", new SqlParameter("ID", id), new SqlParameter("Active", active));
        }

        public List<RuleClass> GetAlertRuleClasses()
        {
            return this.Database.SqlQuery<RuleClass>("EXEC [DataManagement].[GetRuleClasses]").ToList();
        }
        public List<RuleDataType> GetAlertRuleDataTypes()
        {
            return this.Database.SqlQuery<RuleDataType>("EXEC [DataManagement].[GetRuleDataTypes]").ToList();
        }
        public List<RuleFilter> GetAlertRuleFilters()
        {
            return this.Database.SqlQuery<RuleFilter>("EXEC [DataManagement].[GetRuleFilters]").ToList();
        }
        public List<Entities.PracticeSoftware> GetPracticeSoftwarePackageNames()
        {
            return this.Database.SqlQuery<Entities.PracticeSoftware>("EXEC [DataManagement].[GetPracticeSoftwarePackageNames]").ToList();
        }
        public List<PracticeGroup> GetPracticeGroups()
        {
            return this.Database.SqlQuery<PracticeGroup>("EXEC [dbo].[GetPracticeGroups]").ToList();
        }

        public List<AlertMedication> GetAlertMedications(string search)
        {
            // Null search is turned into SQL NULL in the same way as GetAlertRules.
            return this.Database.SqlQuery<AlertMedication>("EXEC [DataManagement].[List_Alert_Medications] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        public AlertMedication GetAlertMedication(int id)
        {
            ValidateParameter(id, "id", "AlertMedication");

            // Returns null when no medication rule has this ID.
            return this.Database.SqlQuery<AlertMedication>("EXEC [DataManagement].[GetAlertMedication] @ID", new SqlParameter("ID", id)).FirstOrDefault();
        }

        private SqlParameter[] GetAlertMedicationParameters(AlertMedicationModel model)
        {
            // Unlike the alert-rule builder, none of these values is HTML-encoded before being
            // sent.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("ATCCode", model.ATCCode),
                new SqlParameter("RuleID", model.RuleID),
                new SqlParameter("MedicationRuleFilter", model.MedicationRuleFilter)
            };

            // As with alert rules, @ID is added only for a positive Id, so the create command gets
            // three parameters and the update command gets four.
            if (model.Id > 0)
            {
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        public void CreateAlertMedication(AlertMedicationModel model)
        {
            SqlParameter[] param = GetAlertMedicationParameters(model);

            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertMedication] @ATCCode, @RuleID, @MedicationRuleFilter", param);
        }

        public void UpdateAlertMedication(AlertMedicationModel model)
        {
            SqlParameter[] param = GetAlertMedicationParameters(model);

            // Needs a model with a positive Id so that @ID is bound.
            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertMedication] @ID, @ATCCode, @RuleID, @MedicationRuleFilter", param);
        }

        public void ToggleAlertMedicationDeleteStatus(int id, bool active)
        {
            // Same status toggle pattern as ToggleAlertRuleDeleteStatus, applied to medication
            // entries.
            this.Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertMedicationStatus] @ID, @Active", new SqlParameter("ID", id), new SqlParameter("Active", active));
        }

        public List<AlertRuleName> GetAlertRuleNames()
        {
            return this.Database.SqlQuery<AlertRuleName>("EXEC [DataManagement].[GetAlertRuleNames]").ToList();
        }

        public List<AlertMedicationRuleFilter> GetAlertMedicationRuleFilterNames()
        {
            // Returns every medication rule filter the procedure lists; it takes no search or ID
            // argument.
            return this.Database.SqlQuery<AlertMedicationRuleFilter>("EXEC [DataManagement].[GetMedicationRuleFilters]").ToList();
        }

	}
}
