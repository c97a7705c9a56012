namespace LanraTec.Data.Api
{
    using Data.Api.Entities;
    using Models.Api;
    using PracticeSoftware;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// Api Database initialization.
    /// </summary>
    public sealed partial class ApiContext : BaseDbContext
    {
        /// <summary>
        /// Gets the report immunisation.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public ReportImmunisation GetReportImmunisation(int id)
        {
            // The id is checked before any database call, so an invalid value never reaches the
            // procedure.
            ValidateParameter(id, "id", "ImmunisationID");

            // Only the first row is kept, and null is returned when the procedure finds nothing.
            return Database.SqlQuery<ReportImmunisation>("EXEC [DataManagement].[GetReportImmunisation] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the report immunisation parameters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        private SqlParameter[] GetReportImmunisationParameters(ReportImmunisationModel model)
        {

            // The order of this list must match the placeholders in the EXEC strings, because
            // those name the parameters positionally in the same sequence.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("ReportID", model.ReportID), 
				new SqlParameter("ImmunisationClassificationID", model.ImmunisationClassificationID), 
				new SqlParameter("TypeName", model.TypeName), 
            };

            // An Id of zero or less means a new entry, so no ID parameter is added and only the
            // create procedure, which takes no @ID, should be used with it.
            if (model.Id > 0)
            {
                // ID goes first so the update call can map @ID, @ReportID,
                // @ImmunisationClassificationID, @TypeName in order. If an update is sent with Id
                // 0, @ID has no parameter and the command fails.
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Creates the report immunisation.
        /// </summary>
        /// <param name="model">The model.</param>
        public void CreateReportImmunisation(ReportImmunisationModel model)
        {
            var parameters = GetReportImmunisationParameters(model);

            // Parameters the statement does not reference would cause an error, so this relies on
            // a model with Id 0 producing exactly three parameters.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportImmunisation] @ReportID, @ImmunisationClassificationID, @TypeName", parameters);
        }

        /// <summary>
        /// Updates the report immunisation.
        /// </summary>
        /// <param name="model">The model.</param>
        public void UpdateReportImmunisation(ReportImmunisationModel model)
        {
            var parameters = GetReportImmunisationParameters(model);

            // Requires model.Id greater than zero so that @ID is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportImmunisation] @ID, @ReportID, @ImmunisationClassificationID, @TypeName", parameters);
        }

        /// <summary>
        /// Toggles the status of the report immunisation delete.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void ToggleReportImmunisationDeleteStatus(int id, bool active)
        {
            // The flag is passed through as given. The same procedure both deactivates and
            // restores an entry, and it is not removed.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportImmunisationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }

        /// <summary>
        /// Gets the report immunisation classifications.
        /// </summary>
        /// <returns></returns>
        public List<ReportImmunisationClassification> GetReportImmunisationClassifications()
        {
            return Database.SqlQuery<ReportImmunisationClassification>("EXEC [DataManagement].[GetReportImmunisationClassifications]").ToList();
        }

        /// <summary>
        /// Gets the report immunisation classification.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <returns></returns>
        public List<ReportImmunisationClassification> GetReportImmunisationClassification(string search)
        {
            // The search text is passed to the procedure unchanged, so how null or empty is
            // handled depends on the procedure.
            return Database.SqlQuery<ReportImmunisationClassification>("EXEC [DataManagement].[List_Report_Immunisation_Classification] @Search", new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Gets the report immunisation classification.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public object GetReportImmunisationClassification(int id)
        {
            ValidateParameter(id, "id", "Id");

            // This returns null when no row matches, even though the declared return type is
            // object.
            return Database.SqlQuery<ReportImmunisationClassification>(
                "EXEC [DataManagement].[GetReportImmunisationClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the report immunisation classification parameters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        private SqlParameter[] GetReportImmunisationClassificationParameters(
            ReportImmunisationClassificationModel model)
        {

            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification), 
            };

            // As with the immunisation parameters, an Id above zero adds ID at the front, giving
            // ID then Classification for the update call.
            if (model.Id > 0)
            {
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Creates the report immunisation classification.
        /// </summary>
        /// <param name="model">The model.</param>
        public void CreateReportImmunisationClassification(ReportImmunisationClassificationModel model)
        {
            var parameters = GetReportImmunisationClassificationParameters(model);

            // Expects a model with Id 0, so only @Classification is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateReportImmunisationClassification] @Classification", parameters);
        }

        /// <summary>
        /// Updates the report immunisation classification.
        /// </summary>
        /// <param name="model">The model.</param>
        public void UpdateReportImmunisationClassification(ReportImmunisationClassificationModel model)
        {
            var parameters = GetReportImmunisationClassificationParameters(model);

            // Requires model.Id greater than zero so that @ID is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportImmunisationClassification] @ID, @Classification", parameters);
        }

        /// <summary>
        /// Toggles the status of the report immunisation classification delete.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void ToggleReportImmunisationClassificationDeleteStatus(int id, bool active)
        {
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateReportImmunisationClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }

        /// <summary>
        /// Gets the ACGEDC code.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <returns></returns>
        public List<ACGEDCCode> GetACGEDCCode(string search)
        {
            // The search text is passed to the procedure unchanged.
            return Database.SqlQuery<ACGEDCCode>("EXEC [DataManagement].[List_ACG_EDC_Code] @Search", new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Gets the ACGEDC code.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public ACGEDCCode GetACGEDCCode(int id)
        {
            // The id is validated before the query is run.
            ValidateParameter(id, "id", "ID");

            // This returns null when no code has this id.
            return Database.SqlQuery<ACGEDCCode>(
                "EXEC [DataManagement].[GetACGEDCCode] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the ACGEDC code parameters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        private SqlParameter[] GetACGEDCCodeParameters(ACGEDCCodeModel model)
        {

            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Code", model.Code), 
				new SqlParameter("EDCClassificationID", model.EDCClassificationID), 
            };

            // Gives ID, Code, EDCClassificationID when Id is positive, and Code,
            // EDCClassificationID otherwise.
            if (model.Id > 0)
            {
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Creates the ACGEDC code.
        /// </summary>
        /// <param name="model">The model.</param>
        public void CreateACGEDCCode(ACGEDCCodeModel model)
        {
            var parameters = GetACGEDCCodeParameters(model);

            // Expects a model with Id 0, so only @Code and @EDCClassificationID are supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateACGEDCCode] @Code, @EDCClassificationID", parameters);
        }

        /// <summary>
        /// Updates the ACGEDC code.
        /// </summary>
        /// <param name="model">The model.</param>
        public void UpdateACGEDCCode(ACGEDCCodeModel model)
        {
            var parameters = GetACGEDCCodeParameters(model);

            // Requires model.Id greater than zero so that @ID is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateACGEDCCode] @ID, @Code, @EDCClassificationID", parameters);
        }

        /// <summary>
        /// Toggles the status of the ACGEDC code delete.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void ToggleACGEDCCodeDeleteStatus(int id, bool active)
        {
            // Sets the active flag rather than removing the row. Passing true restores an inactive
            // code.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateACGEDCCodeStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }

        /// <summary>
        /// Gets the ACGEDC classifications.
        /// </summary>
        /// <returns></returns>
        public List<ACGEDCClassification> GetACGEDCClassifications()
        {
            return Database.SqlQuery<ACGEDCClassification>("EXEC [DataManagement].[GetACGEDCClassifications]").ToList();
        }

        /// <summary>
        /// Gets the ACGEDC classification.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <returns></returns>
        public List<ACGEDCClassification> GetACGEDCClassification(string search)
        {
            // The search text is passed to the procedure unchanged.
            return Database.SqlQuery<ACGEDCClassification>("EXEC [DataManagement].[List_ACG_EDC_Classification] @Search", new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Gets the ACGEDC classification.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public ACGEDCClassification GetACGEDCClassification(int id)
        {
            ValidateParameter(id, "id", "ID");

            // This returns null when no classification matches.
            return Database.SqlQuery<ACGEDCClassification>(
                "EXEC [DataManagement].[GetACGEDCClassification] @ID",
                new SqlParameter("ID", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the ACGEDC classification parameters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        private SqlParameter[] GetACGEDCClassificationParameters(ACGEDCClassificationModel model)
        {

            var parameters = new List<SqlParameter>
            {
                new SqlParameter("Classification", model.Classification), 
            };

            // An Id above zero adds ID at the front, giving ID then Classification for the update
            // call.
            if (model.Id > 0)
            {
                parameters.Insert(0, new SqlParameter("ID", model.Id));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Creates the ACGEDC classification.
        /// </summary>
        /// <param name="model">The model.</param>
        public void CreateACGEDCClassification(ACGEDCClassificationModel model)
        {
            var parameters = GetACGEDCClassificationParameters(model);

            // Expects a model with Id 0, so only @Classification is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateACGEDCClassification] @Classification", parameters);
        }

        /// <summary>
        /// Updates the ACGEDC classification.
        /// </summary>
        /// <param name="model">The model.</param>
        public void UpdateACGEDCClassification(ACGEDCClassificationModel model)
        {
            var parameters = GetACGEDCClassificationParameters(model);

            // Requires model.Id greater than zero so that @ID is supplied.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateACGEDCClassification] @ID, @Classification", parameters);
        }

        /// <summary>
        /// Toggles the status of the ACGEDC classification delete.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void ToggleACGEDCClassificationDeleteStatus(int id, bool active)
        {
            // Sets the active flag rather than removing the row.
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateACGEDCClassificationStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }

        /// <summary>
        /// Gets the templates.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <returns></returns>
        public List<TemplateModel> GetTemplates(string search)
        {
            // A separate reference-data context is opened and disposed per call, so the returned
            // TemplateModel list holds no live entities and keywords are already loaded.
            using (var context = new Api.Entities.ReferenceData.Model())
            {
                // Contains on a null search throws before any query is sent, while an empty search
                // matches every template title. Deleted templates are not filtered out here; only
                // their keywords are.
                var data = context.Templates.Include("TemplateTypes").Where(x => x.Title.Contains(search))
                    .Select(x => new { x.ID, x.Title, x.Description, x.Version, x.CreatedBy, x.CreatedDate, x.TemplateTypeID, x.UpdatedBy, x.UpdatedDate, x.IsDeleted, Type = (x == null ? "" : x.TemplateType.Type) }).ToList();

                // This is a deferred projection over the in-memory list, so the keyword query
                // below receives the IDs as a constant list translated into an IN clause. With no
                // matching templates the list is empty and no keywords are returned.
                var templateIDs = data.Select(x => x.ID);

                // A keyword counts as active when IsDeleted is either null or false, so rows with
                // no status set are still returned.
                var template = context.TemplateKeywords.Where(x => templateIDs.Contains(x.TemplateID) && (!x.IsDeleted.HasValue || x.IsDeleted.Value == false)).ToList();

                var result = new List<TemplateModel>();

                // Keywords are grouped per template in memory, so a template with no active
                // keywords gets an empty list rather than null.
                foreach (var item in data)
                {
                    result.Add(new TemplateModel
                    {
                        ID = item.ID,
                        Description = item.Description,
                        Type = item.Type,
                        Title = item.Title,
                        Version = item.Version,
                        CreatedBy = item.CreatedBy,
                        CreatedDate = item.CreatedDate,
                        TemplateTypeID = item.TemplateTypeID,
                        UpdatedBy = item.UpdatedBy,
                        UpdatedDate = item.UpdatedDate,
                        IsDeleted = item.IsDeleted,
                        TemplateKeywords = global::AutoMapper.Mapper.Map<List<TemplateKeywordModel>>(template.Where(x => x.TemplateID == item.ID).Select(x => x).ToList())
                    });
                }

                return result;
            }
        }
    }
}
