namespace LanraTec.Data.Api
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Linq;

    using global::AutoMapper;

    using Entities;
    using Entities.ReferenceData;

    using PracticeSoftware;

    using LanraTec.Models.Api;

    using Model = LanraTec.Data.Api.Entities.ReferenceData.Model;
    using AlertPathology = LanraTec.Data.Api.Entities.AlertPathology;
    #endregion

    /// <summary>
    /// The api context.
    /// </summary>
    public sealed partial class ApiContext : BaseDbContext
    {
        #region Loinc Classification

        /// <summary>
        /// The get loinc classifications.
        /// </summary>
        /// <param name="search">
        /// The search.
        /// </param>
        /// <returns>
        /// The <see><cref>List<LoincClassificationModel></cref></see>.
        /// </returns>
        public List<LoincClassificationModel> GetLoincClassifications(string search)
        {
            using (var db = new Model())
            {
                // Contains becomes a SQL LIKE match, so an empty search returns every
                // classification, soft-deleted rows included. The projection reads only the listed
                // columns before AutoMapper maps the anonymous objects.
                var loincClassifications =
                    db.LOINCClassifications.Where(x => x.Classification.Contains(search))
                        .Select(
                            x => new
                                     {
                                         x.ID,
                                         x.CreatedBy,
                                         x.CreatedDate,
                                         x.UpdatedBy,
                                         x.UpdatedDate,
                                         x.IsDeleted,
                                         x.Classification
                                     })
                        .ToList();

                return Mapper.Map<List<LoincClassificationModel>>(loincClassifications);
            }
        }

        /// <summary>
        /// The get loinc classification.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="LoincClassificationModel"/>.
        /// </returns>
        public LoincClassificationModel GetLoincClassification(int id)
        {
            ValidateParameter(id, "id", "LoincClassification");

            using (var db = new Model())
            {
                // First throws when no row has this id, unlike the stored-procedure reads, which
                // return null for a missing id.
                var loincClassification =
                    db.LOINCClassifications.Where(x => x.ID == id)
                        .Select(
                            x => new
                                     {
                                         x.ID,
                                         x.CreatedBy,
                                         x.CreatedDate,
                                         x.UpdatedBy,
                                         x.UpdatedDate,
                                         x.IsDeleted,
                                         x.Classification
                                     })
                        .First();

                return Mapper.Map<LoincClassificationModel>(loincClassification);
            }
        }

        /// <summary>
        /// The create loinc classification.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        public void CreateLoincClassification(LoincClassificationModel model, string name)
        {
            using (var db = new Model())
            {
                // Create builds the entity through the context, so it can return a proxy type. The
                // null check guards the save, and if Create ever returned null nothing would be
                // written and no error raised.
                var classification = db.LOINCClassifications.Create();
                if (classification != null)
                {
                    classification.Classification = model.Classification;
                    // Audit fields always record the fixed user "PSAPI"; the name argument is
                    // never used. DateTime.Now is server local time, not UTC.
                    classification.CreatedBy = "PSAPI";
                    classification.CreatedDate = DateTime.Now;
                    db.LOINCClassifications.Add(classification);
                    // After Add the entity is already in the Added state, so this line does not
                    // change what SaveChanges inserts.
                    db.Entry(classification).State = EntityState.Added;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The update loinc classification.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        public void UpdateLoincClassification(LoincClassificationModel model, string name)
        {
            using (var db = new Model())
            {
                // The row is read without tracking and then attached as Modified. Every mapped
                // column is written back, including the loaded CreatedBy, CreatedDate and
                // IsDeleted values, not just the columns set below.
                var loinc = db.LOINCClassifications.AsNoTracking().FirstOrDefault(x => x.ID == model.Id);
                if (loinc != null)
                {
                    loinc.Classification = model.Classification;
                    loinc.UpdatedBy = "PSAPI";
                    loinc.UpdatedDate = DateTime.Now;

                    // Setting Modified attaches the detached entity to this context; without it
                    // SaveChanges would find nothing to save. A missing ID saves nothing and
                    // raises no error.
                    db.Entry(loinc).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The toggle loinc classification delete status.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="active">
        /// The active.
        /// </param>
        public void ToggleLoincClassificationDeleteStatus(int id, bool active)
        {
            using (var db = new Model())
            {
                // This read is tracked, so the field changes below would be detected anyway;
                // setting the state to Modified then marks every column for update.
                var loinc = db.LOINCClassifications.FirstOrDefault(x => x.ID == id);
                if (loinc != null)
                {
                    // IsDeleted takes the active argument directly: true soft-deletes the row and
                    // false restores it.
                    loinc.IsDeleted = active;
                    loinc.UpdatedBy = "PSAPI";
                    loinc.UpdatedDate = DateTime.Now;

                    db.Entry(loinc).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }
        #endregion

        #region AlertDiagnoses

        /// <summary>
        /// The get alert diagnoses.
        /// </summary>
        /// <param name="search">
        /// The search.
        /// </param>
        /// <returns>
        /// The <see cref="List{AlertDiagnoses}"/>.
        /// </returns>
        public List<AlertDiagnoses> GetAlertDiagnoses(string search)
        {
            // The search text is passed as a parameter, not joined into the SQL. A null search
            // is sent as DBNull, since ADO.NET leaves a parameter with a null value out of the
            // command.
            return
                Database.SqlQuery<AlertDiagnoses>(
                    "EXEC [DataManagement].[List_Alert_Diagnoses] @Search",
                    new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// The get alert diagnoses.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="AlertDiagnoses"/>.
        /// </returns>
        public AlertDiagnoses GetAlertDiagnoses(int id)
        {
            // The label passed to validation is "PathologyCode" although this method reads
            // diagnoses; it only affects what the validation reports.
            ValidateParameter(id, "id", "PathologyCode");
            // FirstOrDefault returns null when the procedure yields no row; only the first row is
            // used if there are several.
            return
                Database.SqlQuery<AlertDiagnoses>("EXEC [DataManagement].[GetAlertDiagnoses] @ID", new SqlParameter("ID", id))
                    .FirstOrDefault();
        }

        /// <summary>
        /// The get alert diagnoses parameters.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// The <see cref="SqlParameter[]"/>.
        /// </returns>
        private SqlParameter[] GetAlertDiagnosesParameters(AlertDiagnosesModel model)
        {
            var parameters = new List<SqlParameter>
                                 {
                                     new SqlParameter("RuleID", model.RuleID), 
                                     new SqlParameter("ICPC2", model.ICPC2)
                                 };

            // ID goes first only when positive, so the update procedure gets @ID, @RuleID, @ICPC2
            // in that order. Create passes Id 0 and gets only RuleID and ICPC2, which matches its
            // two placeholders. An update model with Id 0 sends no @ID parameter while the command
            // text still names @ID.
            if (model.Id > 0) parameters.Insert(0, new SqlParameter("ID", model.Id));
            return parameters.ToArray();
        }

        /// <summary>
        /// The create alert diagnoses.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public void CreateAlertDiagnoses(AlertDiagnosesModel model)
        {
            var parameters = GetAlertDiagnosesParameters(model);
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertDiagnoses] @RuleID, @ICPC2", parameters);
        }

        /// <summary>
        /// The update alert diagnoses.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public void UpdateAlertDiagnoses(AlertDiagnosesModel model)
        {
            var parameters = GetAlertDiagnosesParameters(model);
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertDiagnoses] @ID, @RuleID, @ICPC2", parameters);
        }

        /// <summary>
        /// The toggle alert diagnoses delete status.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="active">
        /// The active.
        /// </param>
        public void ToggleAlertDiagnosesDeleteStatus(int id, bool active)
        {
            // The active flag goes to the procedure unchanged; how the procedure reads it decides
            // whether true means deleted. The id is not validated first.
            Database.ExecuteSqlCommand(
                "EXEC [DataManagement].[UpdateAlertDiagnosesStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region Alert Pathology

        /// <summary>
        /// The get alert pathology.
        /// </summary>
        /// <param name="search">
        /// The search.
        /// </param>
        /// <returns>
        /// The <see cref="List{AlertPathology}"/>.
        /// </returns>
        public List<AlertPathology> GetAlertPathology(string search)
        {
            return
                Database.SqlQuery<AlertPathology>(
                    "EXEC [DataManagement].[List_Alert_Pathology] @Search",
                    new SqlParameter("Search", (object)search ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// The get alert pathology.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="AlertPathology"/>.
        /// </returns>
        public AlertPathology GetAlertPathology(int id)
        {
            ValidateParameter(id, "id", "Pathology");
            return
                Database.SqlQuery<AlertPathology>("EXEC [DataManagement].[GetAlertPathology] @ID", new SqlParameter("ID", id))
                    .FirstOrDefault();
        }

        /// <summary>
        /// The get alert pathology parameters.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// The <see cref="SqlParameter[]"/>.
        /// </returns>
        private SqlParameter[] GetAlertPathologyParameters(AlertPathologyModel model)
        {
            var parameters = new List<SqlParameter>
                                 {
                                     new SqlParameter("RuleID", model.RuleID), 
                                     new SqlParameter("PathologyCodeID", model.PathologyCodeID),
                                     new SqlParameter("PathologyClassificationID", model.PathologyClassificationID)
                                 };

            // ID is inserted at the front only when positive, which gives @ID, @RuleID,
            // @PathologyCodeID, @PathologyClassificationID for updates. A create model with Id 0
            // gets only the three values its command names. An update with Id 0 sends no @ID
            // parameter.
            if (model.Id > 0) parameters.Insert(0, new SqlParameter("ID", model.Id));
            return parameters.ToArray();
        }

        /// <summary>
        /// The create alert pathology.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public void CreateAlertPathology(AlertPathologyModel model)
        {
            var parameters = GetAlertPathologyParameters(model);
            Database.ExecuteSqlCommand("EXEC [DataManagement].[CreateAlertPathology] @RuleID, @PathologyCodeID, @PathologyClassificationID", parameters);
        }

        /// <summary>
        /// The update alert pathology.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public void UpdateAlertPathology(AlertPathologyModel model)
        {
            var parameters = GetAlertPathologyParameters(model);
            Database.ExecuteSqlCommand("EXEC [DataManagement].[UpdateAlertPathology] @ID, @RuleID, @PathologyCodeID, @PathologyClassificationID", parameters);
        }

        /// <summary>
        /// The toggle alert pathology delete status.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="active">
        /// The active.
        /// </param>
        public void ToggleAlertPathologyDeleteStatus(int id, bool active)
        {
            // As with diagnoses, the id is not validated before the status procedure runs.
            Database.ExecuteSqlCommand(
                "EXEC [DataManagement].[UpdateAlertPathologyStatus] @ID, @Active",
                new SqlParameter("ID", id),
                new SqlParameter("Active", active));
        }
        #endregion

        #region AlertGPAction

        /// <summary>
        /// The get alert gp actions.
        /// </summary>
        /// <param name="search">
        /// The search.
        /// </param>
        /// <returns>
        /// The <see cref="List{AlertGPActionModel}"/>.
        /// </returns>
        public List<AlertGPActionModel> GetAlertGPActions(string search)
        {
            using (var db = new Model())
            {
                return
                    Mapper.Map<List<AlertGPActionModel>>(
                        db.AlertGPActions.Where(x => x.Action.Contains(search))
                            .Select(x => x)
                            .ToList());
            }
        }

        /// <summary>
        /// The get alert gp action.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="AlertGPActionModel"/>.
        /// </returns>
        public AlertGPActionModel GetAlertGPAction(int id)
        {
            ValidateParameter(id, "id", "AlertGPAction");
            using (var db = new Model())
            {
                // First throws when the id does not exist; callers get an exception, not null.
                var alertGPAction =
                    db.AlertGPActions.Where(x => x.ID == id)
                        .Select(
                            x => new
                                     {
                                         x.ID,
                                         x.CreatedBy,
                                         x.CreatedDate,
                                         x.UpdatedBy,
                                         x.UpdatedDate,
                                         x.IsDeleted,
                                         x.Action,
                                         x.IsDefault,
                                         x.IncorrectRecipient
                                     })
                        .First();

                return Mapper.Map<AlertGPActionModel>(alertGPAction);
            }
        }

        /// <summary>
        /// The create alert gp action.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        public void CreateAlertGPAction(AlertGPActionModel model, string name)
        {
            using (var db = new Model())
            {
                // As with the LOINC create, the audit user is fixed and the name argument is not
                // used.
                var action = db.AlertGPActions.Create();
                if (action != null)
                {
                    action.Action = model.Action;
                    action.IsDefault = model.IsDefault;
                    action.IncorrectRecipient = model.IncorrectRecipient;
                    action.CreatedBy = "PSAPI";
                    action.CreatedDate = DateTime.Now;
                    db.AlertGPActions.Add(action);
                    db.Entry(action).State = EntityState.Added;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The update alert gp action.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        public void UpdateAlertGPAction(AlertGPActionModel model, string name)
        {
            using (var db = new Model())
            {
                // The row is read without tracking and attached as Modified, so the whole row is
                // written back, not only the fields changed here. The key comes from model.ID,
                // while the LOINC update reads model.Id.
                var alert = db.AlertGPActions.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);
                if (alert != null)
                {
                    alert.Action = model.Action;
                    alert.IsDefault = model.IsDefault;
                    alert.IncorrectRecipient = model.IncorrectRecipient;
                    alert.UpdatedBy = "PSAPI";
                    alert.UpdatedDate = DateTime.Now;

                    db.Entry(alert).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }
        #endregion
    }
}
