/*
 * Reference-data reads and writes for report keywords, EDC classifications and EDC codes. Each
 * method opens its own Ent.Model context inside a using block, does a single query or change,
 * saves it and disposes the context, so no state is shared between calls and they can be called in
 * any order. Reads project the chosen columns into anonymous objects in the database query, then
 * AutoMapper turns them into the API models. Writes stamp the audit columns with the fixed user
 * "PSAPI" and the local server time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;
using AutoMapper;
using Ent = LanraTec.Data.Api.Entities.ReferenceData;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {


        #region ReportKeywords

        /// <summary>
        /// Links a report to a keyword by inserting one ReportKeywords row built from the model's
        /// two IDs.
        /// </summary>
        private void CreateReportKeyword(ReportKeywordModel model)
        {
            using (Ent.Model context = new Ent.Model())
            {
                var entry = context.ReportKeywords.Create();

                if (entry != null)
                {
                    entry.ReportID = model.ReportID;
                    entry.KeywordID = model.KeywordID;
                    entry.CreatedBy = "PSAPI";
                    entry.CreatedDate = DateTime.Now;

                    context.ReportKeywords.Add(entry);
                    // Marks the new row as an insert so that SaveChanges writes it.
                    context.Entry(entry).State = System.Data.Entity.EntityState.Added;

                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The IsDeleted flag takes the value of the active argument, so passing true marks the row
        /// deleted. An unknown id changes nothing and raises no error.
        /// </summary>
        public void ToggleReportKeywordDeleteStatus(int id, bool active)
        {
            using (Ent.Model context = new Ent.Model())
            {
                var entity = context.ReportKeywords.FirstOrDefault(x => x.ID == id);

                if (entity != null)
                {
                    entity.IsDeleted = active;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }
        #endregion

        #region EDCClassifications

        /// <summary>
        /// Returns classifications whose text contains the search string. The filter runs in the
        /// database query before the rows are loaded.
        /// </summary>
        public List<EDCClassificationModel> GetEDCClassifications(string search)
        {
            using (Ent.Model context = new Ent.Model())
            {
                return Mapper.Map<List<EDCClassificationModel>>(context.EDCClassifications.Where(x => x.Classification.Contains(search)).Select(x => new
                {
                    x.ID,
                    x.CreatedBy,
                    x.CreatedDate,
                    x.UpdatedBy,
                    x.UpdatedDate,
                    x.IsDeleted,
                    x.Classification
                }).ToList());
            }
        }

        public EDCClassificationModel GetEDCClassification(int id)
        {
            // The id is checked before any context is opened.
            ValidateParameter(id, "id", "EDCClassification");

            using (Ent.Model context = new Ent.Model())
            {
                // First throws InvalidOperationException when no row has this id, so a missing
                // classification surfaces as an exception rather than a null model.
                return Mapper.Map<EDCClassificationModel>(context.EDCClassifications.Where(x => x.ID == id)
                    .Select(x => new
                    {
                        x.ID,
                        x.CreatedBy,
                        x.CreatedDate,
                        x.UpdatedBy,
                        x.UpdatedDate,
                        x.IsDeleted,
                        x.Classification
                    }).First());
            }
        }

        /// <summary>
        /// Only Classification and the creation audit fields are set. The name argument is not
        /// read.
        /// </summary>
        public void CreateEDCClassification(EDCClassificationModel model, string name)
        {
            using (Ent.Model context = new Ent.Model())
            {
                var entry = context.EDCClassifications.Create();

                if (entry != null)
                {
                    entry.Classification = model.Classification;
                    entry.CreatedBy = "PSAPI";
                    entry.CreatedDate = DateTime.Now;

                    context.EDCClassifications.Add(entry);
                    context.Entry(entry).State = System.Data.Entity.EntityState.Added;

                    context.SaveChanges();
                }
            }
        }

        public void UpdateEDCClassification(EDCClassificationModel model, string name)
        {
            using (Ent.Model context = new Ent.Model())
            {
                // The row is loaded without change tracking. This lets the next step attach it.
                var entity = context.EDCClassifications
                    .AsNoTracking()
                    .FirstOrDefault(x => x.ID == model.ID);

                if (entity != null)
                {
                    entity.Classification = model.Classification;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    // Setting Modified on the untracked entity attaches it and marks every
                    // property changed. The UPDATE therefore writes all loaded columns back, not
                    // only the three edited here.
                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Same pattern as the report-keyword toggle: IsDeleted becomes the active argument, and a
        /// missing id is ignored.
        /// </summary>
        public void ToggleEDCClassificationDeleteStatus(int id, bool active)
        {
            using (Ent.Model context = new Ent.Model())
            {
                var entity = context.EDCClassifications.FirstOrDefault(x => x.ID == id);

                if (entity != null)
                {
                    entity.IsDeleted = active;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }
        #endregion

        #region EDCCodes

        /// <summary>
        /// Returns codes containing the search text, with each code's classification text and
        /// impact code flattened into string fields.
        /// </summary>
        public List<EDCCodeModel> GetEDCCodes(string search)
        {
            using (Ent.Model context = new Ent.Model())
            {
                return Mapper.Map<List<EDCCodeModel>>(context.EDCCodes.Include("EDCClassifications").Include("EDCImpacts").Where(x => x.Code.Contains(search)).Select(x => new
                {
                    x.ID,
                    x.CreatedBy,
                    x.CreatedDate,
                    x.UpdatedBy,
                    x.UpdatedDate,
                    x.IsDeleted,
                    x.EDCClassificationID,
                    x.Code,
                    x.EDCImpactID,
                    EDCClassification = x.EDCClassification == null ? "" : x.EDCClassification.Classification,
                    EDCImpact = x.EDCImpact == null ? "" : x.EDCImpact.Code
                }).ToList());
            }
        }
        #endregion

    }
}
