using AutoMapper;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Api;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace LanraTec.Data.Api
{
    /// <summary>
    /// Contains logic code implementation for the API context
    /// </summary>
    public sealed partial class ApiContext
    {
        #region Reports

        #region Alert - GP Action

        /// <summary>
        /// Flags the AlertGPActions row with the given ID through the reference data model instead
        /// of a stored procedure. The flag is set to the value of active exactly as passed. If no
        /// row matches the ID, nothing is saved and no error is raised. Every successful call
        /// stamps the fixed user "PSAPI" and the server's local time from DateTime.Now, not UTC.
        /// Marking the entry Modified makes Entity Framework write every mapped column of the row,
        /// not only the three changed here.
        /// </summary>
        public void ToggleAlertGPActionDeleteStatus(int id, bool active)
        {
            //Get a new instance of the reference database context
            using (var context = new Entities.ReferenceData.Model())
            {
                //Retrieve record for the supplied model
                var record = context.AlertGPActions.FirstOrDefault(x => x.ID == id);

                //Check if a record exists
                if (record != null)
                {
                    //Update the deletion flag for this record
                    record.IsDeleted = active;

                    //Update the username for the person adding this information
                    record.UpdatedBy = "PSAPI";

                    //Update the date and time the information was altered
                    record.UpdatedDate = DateTime.Now;

                    //Mark the record as modified within the context
                    context.Entry(record).State = System.Data.Entity.EntityState.Modified;

                    //Save all context changes 
                    context.SaveChanges();
                }
            }
            
            #endregion

            #region Alert - Pathology Classification

        }

        /// <summary>
        /// Lists rows through the stored procedure, using search as its only argument. A null search
        /// is sent as SQL NULL (DBNull), since ADO.NET leaves out a parameter whose value is null. ToList
        /// materialises the rows before returning.
        /// </summary>
        public List<Entities.AlertPathologyClassification> GetAlertPathologyClassification(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.AlertPathologyClassification>("EXEC [DataManagement].[List_Alert_Pathology_Classification] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns the single matching row as dynamic, or null when the procedure yields no rows.
        /// ValidateParameter runs before any database call.
        /// </summary>
        public dynamic GetAlertPathologyClassification(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "Id");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.AlertPathologyClassification>("EXEC [DataManagement].[GetAlertPathologyClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        private SqlParameter[] GetAlertPathologyClassificationParameters(AlertPathologyClassificationModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification)
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateAlertPathologyClassification(AlertPathologyClassificationModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertPathologyClassification] @Classification", GetAlertPathologyClassificationParameters(model));
        }

        public void UpdateAlertPathologyClassification(AlertPathologyClassificationModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertPathologyClassification] @ID, @Classification", GetAlertPathologyClassificationParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleAlertPathologyClassificationDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertPathologyClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Alert - Medication Rule Filter

        /// <summary>
        /// Lists filters through the stored procedure. A null search is sent as SQL NULL.
        /// </summary>
        public List<Entities.AlertMedicationRuleFilter> GetAlertMedicationRuleFilter(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.AlertMedicationRuleFilter>("EXEC [DataManagement].[List_Alert_Medication_Rule_Filter] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns the first matching row as dynamic, or null if none exists.
        /// </summary>
        public dynamic GetAlertMedicationRuleFilter(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "Id");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.AlertMedicationRuleFilter>("EXEC [DataManagement].[GetAlertMedicationRuleFilter] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same rule as the other parameter builders: ID is added only for a positive
        /// model.Id, and only the update command needs it.
        /// </summary>
        private SqlParameter[] GetAlertMedicationRuleFilterParameters(AlertMedicationRuleFilterModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("FilterRuleDescription", model.FilterRuleDescription)
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateAlertMedicationRuleFilter(AlertMedicationRuleFilterModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertMedicationRuleFilter] @FilterRuleDescription", GetAlertMedicationRuleFilterParameters(model));
        }

        public void UpdateAlertMedicationRuleFilter(AlertMedicationRuleFilterModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertMedicationRuleFilter] @ID, @FilterRuleDescription", GetAlertMedicationRuleFilterParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleAlertMedicationRuleFilterDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertMedicationRuleFilterStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }

        #endregion

        #region Diagnosis	

        /// <summary>
        /// Lists report diagnoses for the search text. The rows are materialised before return.
        /// </summary>
        public List<Entities.ReportDiagnosis> GetReportDiagnosis(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDiagnosis>("EXEC [DataManagement].[List_Report_Diagnosis] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// ValidateParameter is called with "PathologyCode" as its third argument here, even though
        /// this reads a diagnosis. The method returns null when no row matches.
        /// </summary>
        public Entities.ReportDiagnosis GetReportDiagnosis(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "PathologyCode");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDiagnosis>("EXEC [DataManagement].[GetReportDiagnosis] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. ReportID, ICPC2 and
        /// DiagnosisClassificationID are always sent, and the EXEC text binds them by name, so
        /// their order in this list does not matter.
        /// </summary>
        private SqlParameter[] GetReportDiagnosisParameters(ReportDiagnosisModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("ReportID", model.ReportID),
                new SqlParameter("ICPC2", model.ICPC2), 
                new SqlParameter("DiagnosisClassificationID", model.DiagnosisClassificationID),
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportDiagnosis(ReportDiagnosisModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportDiagnosis] @ReportID, @ICPC2, @DiagnosisClassificationID",
                GetReportDiagnosisParameters(model));
        }

        public void UpdateReportDiagnosis(ReportDiagnosisModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDiagnosis] @ID, @ReportID, @ICPC2, @DiagnosisClassificationID",
                GetReportDiagnosisParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportDiagnosisDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDiagnosisStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Diagnosis Classification
        /// <summary>
        /// The procedure takes no arguments, so the full set it returns comes back as a list.
        /// </summary>
        public List<Entities.ReportDiagnosisClassification> GetReportDiagnosisClassifications()
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDiagnosisClassification>("EXEC [DataManagement].[GetReportDiagnosisClassifications]").ToList();
        }
        #endregion

        #region Pathology		

        /// <summary>
        /// Lists report pathology rows for the search text.
        /// </summary>
        public List<Entities.ReportPathology> GetReportPathology(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportPathology>("EXEC [DataManagement].[List_Report_Pathology] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns null when no row matches the ID.
        /// </summary>
        public Entities.ReportPathology GetReportPathology(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "PathologyCode");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportPathology>("EXEC [DataManagement].[GetReportPathology] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. The three report fields are always sent
        /// and bound by name.
        /// </summary>
        private SqlParameter[] GetReportPathologyParameters(ReportPathologyModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("ReportID", model.ReportID),
                new SqlParameter("PathologyCodeID", model.PathologyCodeID), 
                new SqlParameter("PathologyClassificationID", model.PathologyClassificationID),
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportPathology(ReportPathologyModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportPathology] @ReportID, @PathologyCodeID, @PathologyClassificationID",
                GetReportPathologyParameters(model));
        }

        public void UpdateReportPathology(ReportPathologyModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportPathology] @ID, @ReportID, @PathologyCodeID, @PathologyClassificationID",
                GetReportPathologyParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportPathologyDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportPathologyStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Pathology Classification

        /// <summary>
        /// Reads LOINC classifications directly from the reference model rather than through a
        /// stored procedure. A null IsDeleted counts as not deleted, so rows that were never
        /// flagged are included alongside rows flagged false. The anonymous projection limits the
        /// SELECT to ID, Classification and IsDeleted, so only those values reach the mapper.
        /// ToList runs the query before the context is disposed at the end of the using block,
        /// which a deferred query would need. An empty table gives an empty list, not null.
        /// </summary>
        public List<LoincClassificationModel> GetLoincClassifications()
        {
            //Get the entity framework context for refence data
            using (var context = new Entities.ReferenceData.Model())
            {
                //Build query for non-deleted loinc classifications
                var records = context.LOINCClassifications.Where(x => x.IsDeleted == null || x.IsDeleted == false)
                            .Select(x => new 
                            {
                                x.ID,
                                x.Classification,
                                x.IsDeleted
                            });
                //Return mapped result set
                return Mapper.Map<List<LoincClassificationModel>>(records.ToList());
            }
        }
        #endregion

        #region Medication		

        /// <summary>
        /// Lists report medications for the search text.
        /// </summary>
        public List<Entities.ReportMedication> GetReportMedications(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportMedication>("EXEC [DataManagement].[List_Report_Medications] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns null when no row matches the ID.
        /// </summary>
        public Entities.ReportMedication GetReportMedication(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "MedicationCode");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportMedication>("EXEC [DataManagement].[GetReportMedication] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. ATCCode and DrugClassificationID are
        /// always sent with ReportID.
        /// </summary>
        private SqlParameter[] GetReportMedicationParameters(ReportMedicationModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("ReportID", model.ReportID),
                new SqlParameter("ATCCode", model.ATCCode), 
                new SqlParameter("DrugClassificationID", model.DrugClassificationID),
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportMedication(ReportMedicationModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportMedication] @ReportID, @ATCCode, @DrugClassificationID",
                GetReportMedicationParameters(model));
        }

        public void UpdateReportMedication(ReportMedicationModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportMedication] @ID, @ReportID, @ATCCode, @DrugClassificationID",
                GetReportMedicationParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportMedicationDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportMedicationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Medication Classification

        /// <summary>
        /// The procedure takes no arguments, so the full set it returns comes back as a list.
        /// </summary>
        public List<Entities.ReportDrugClassification> GetReportMedicationClassifications()
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDrugClassification>("EXEC [DataManagement].[GetReportMedicationClassifications]").ToList();
        }
        #endregion

        #region Diagnosis Classifications

        /// <summary>
        /// Lists diagnosis classifications for the search text. A null search is sent as SQL
        /// NULL.
        /// </summary>
        public List<Entities.ReportDiagnosisClassification> GetReportDiagnosisClassification(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDiagnosisClassification>("EXEC [DataManagement].[List_Report_Diagnosis_Classification] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns the row as dynamic, or null if none matches.
        /// </summary>
        public dynamic GetReportDiagnosisClassification(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "Id");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDiagnosisClassification>("EXEC [DataManagement].[GetReportDiagnosisClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. Update needs a positive Id.
        /// </summary>
        private SqlParameter[] GetReportDiagnosisClassificationParameters(ReportDiagnosisClassificationModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification)
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportDiagnosisClassification(ReportDiagnosisClassificationModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportDiagnosisClassification] @Classification", GetReportDiagnosisClassificationParameters(model));
        }

        public void UpdateReportDiagnosisClassification(ReportDiagnosisClassificationModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDiagnosisClassification] @ID, @Classification", GetReportDiagnosisClassificationParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportDiagnosisClassificationDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDiagnosisClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Medication Classifications

        /// <summary>
        /// Lists drug classifications for the search text. A null search is sent as SQL NULL.
        /// </summary>
        public List<Entities.ReportDrugClassification> GetReportDrugClassification(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDrugClassification>("EXEC [DataManagement].[List_Report_Drug_Classification] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns the row as dynamic, or null if none matches.
        /// </summary>
        public dynamic GetReportDrugClassification(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "Id");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportDrugClassification>("EXEC [DataManagement].[GetReportDrugClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. Update needs a positive Id.
        /// </summary>
        private SqlParameter[] GetReportDrugClassificationParameters(ReportDrugClassificationModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification)
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportDrugClassification(ReportDrugClassificationModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportDrugClassification] @Classification", GetReportDrugClassificationParameters(model));
        }

        public void UpdateReportDrugClassification(ReportDrugClassificationModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDrugClassification] @ID, @Classification", GetReportDrugClassificationParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportDrugClassificationDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportDrugClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Pathology Classifications

        /// <summary>
        /// Lists pathology classifications as LoincClassification rows for the search text.
        /// </summary>
        public List<Entities.LoincClassification> GetReportPathologyClassification(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.LoincClassification>("EXEC [DataManagement].[List_Report_Pathology_Classification] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Returns a LoincClassification row as dynamic, or null if none matches.
        /// </summary>
        public dynamic GetReportPathologyClassification(int id)
        {
            //Confirm this is a valid ID
            ValidateParameter(id, "id", "Id");

            //Execute the command and return the result set
            return Database.SqlQuery<Entities.LoincClassification>("EXEC [DataManagement].[GetReportPathologyClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Follows the same ID rule as the other builders. Update needs a positive Id.
        /// </summary>
        private SqlParameter[] GetReportPathologyClassificationParameters(LoincClassificationModel model)
        {
            //Construct a set of parameters
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification)
            };

            //Check if an id is supplied
            if (model.Id > 0)
                parameters.Insert(0, new SqlParameter("ID", model.Id)); //Add an id parameter

            //Return the list as an array
            return parameters.ToArray();
        }

        public void CreateReportPathologyClassification(LoincClassificationModel model)
        {
            //Execute the creation command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportPathologyClassification] @Classification", GetReportPathologyClassificationParameters(model));
        }

        public void UpdateReportPathologyClassification(LoincClassificationModel model)
        {
            //Execute the update command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportPathologyClassification] @ID, @Classification", GetReportPathologyClassificationParameters(model));
        }

        /// <summary>
        /// Passes the flag straight to the status procedure. The C# code does not check whether a
        /// row with this ID exists.
        /// </summary>
        public void ToggleReportPathologyClassificationDeleteStatus(int id, bool active)
        {
            //Execute the deletion flag command
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportPathologyClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Immunisation

        /// <summary>
        /// Lists immunisations for the search text. A null search is sent as SQL NULL.
        /// </summary>
        public List<Entities.ReportImmunisation> GetReportImmunisation(string search)
        {
            //Execute the command and return the result set
            return Database.SqlQuery<Entities.ReportImmunisation>("EXEC [DataManagement].[List_Report_Immunisation] @Search",
                new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }
        #endregion

        #endregion
    }
}
