/*
 * Reads and writes report types and LOINC codes in a reference-data model. Every method except
 * GetReportNames opens its own Entities.ReferenceData.Model in a using block, so no tracked
 * entities carry over between calls. Writes set their fields, stamp the audit columns with "PSAPI"
 * and local DateTime.Now, mark the entry's state and save at once. Reads project rows into
 * anonymous objects, which AutoMapper then converts into the API models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        public void UpdateReportType(ReportTypeModel model, string name)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // AsNoTracking returns a detached entity. Setting its state to Modified below
                // attaches it and marks every property modified, so the whole row is written back,
                // not just the changed columns.
                var rt = apiModel.ReportTypes.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);
                // An unknown ID returns silently, so the caller gets no sign that nothing was
                // saved.
                if (rt == null) return;

                rt.Type = model.Type;
                rt.UpdatedBy = "PSAPI";
                rt.UpdatedDate = DateTime.Now;

                apiModel.Entry(rt).State = EntityState.Modified;
                apiModel.SaveChanges();
            }
        }

        public void ToggleReportTypeDeleteStatus(int id, bool active)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // Here the entity is loaded tracked, so the field changes below are picked up
                // within this same context.
                var rt = apiModel.ReportTypes.FirstOrDefault(x => x.ID == id);
                if (rt == null) return;

                // The flag is stored as given: passing true marks the report type deleted and
                // false restores it.
                rt.IsDeleted = active;
                rt.UpdatedBy = "PSAPI";
                rt.UpdatedDate = DateTime.Now;

                apiModel.Entry(rt).State = EntityState.Modified;
                apiModel.SaveChanges();
            }
        }

        public List<LoincCodeModel> GetLoincCodes(string search)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // Contains becomes a substring match in SQL on the LOINC column only. Rows flagged
                // deleted are included, unlike the parameterless overload.
                var list = apiModel.LOINCCodes.Include("LOINCClassifications").Where(x => x.LOINC.Contains(search)).Select(x => new
                {
                    x.ID,
                    x.LOINC,
                    x.TestName,
                    x.CreatedBy,
                    x.CreatedDate,
                    x.LOINCClassificationID,
                    x.UpdatedBy,
                    x.UpdatedDate,
                    x.IsDeleted,
                    LoincClassification = x == null ? "" : x.LOINCClassification.Classification
                }).ToList();



                return Mapper.Map<List<LoincCodeModel>>(list);
            }
        }

        public List<Entities.ReportName> GetReportNames()
        {
            // Uses this context's own Database rather than a separate model. Result columns from
            // the stored procedure are bound to ReportName properties by name.
            return Database.SqlQuery<Entities.ReportName>("EXEC [DataManagement].[GetReportNames]").ToList();
        }

        public LoincCodeModel GetLoincCode(int id)
        {
            // The id is checked before any database work is done.
            ValidateParameter(id, "id", "LoincCode");
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // First throws if no row has this ID, whereas the update and toggle methods simply
                // return in that case.
                var list = apiModel.LOINCCodes.Where(x => x.ID == id).Select(x => new
                {
                    x.ID,
                    x.LOINC,
                    x.TestName,
                    x.CreatedBy,
                    x.CreatedDate,
                    x.LOINCClassificationID,
                    x.UpdatedBy,
                    x.UpdatedDate,
                    x.IsDeleted,
                    LoincClassification = x == null ? "" : x.LOINCClassification.Classification
                }).First();

                return Mapper.Map<LoincCodeModel>(list);
            }
        }

        public void CreateLoincCode(LoincCodeModel model, string name)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // The new entity's ID is not set here, so the key comes from the database once the
                // entity is saved.
                var lc = apiModel.LOINCCodes.Create();

                if (lc == null) return;

                lc.LOINC = model.LOINC;
                lc.TestName = model.TestName;
                lc.LOINCClassificationID = model.LoincClassificationID;
                lc.CreatedBy = "PSAPI";
                lc.CreatedDate = DateTime.Now;

                apiModel.LOINCCodes.Add(lc);
                apiModel.Entry(lc).State = EntityState.Added;
                apiModel.SaveChanges();
            }
        }

        public void UpdateLoincCode(LoincCodeModel model, string name)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // The lookup uses model.Id, and the same detached-then-Modified pattern as
                // UpdateReportType means all columns are overwritten.
                var lc = apiModel.LOINCCodes.AsNoTracking().FirstOrDefault(x => x.ID == model.Id);
                if (lc == null) return;

                lc.LOINC = model.LOINC;
                lc.TestName = model.TestName;
                lc.LOINCClassificationID = model.LoincClassificationID;

                lc.UpdatedBy = "PSAPI";
                lc.UpdatedDate = DateTime.Now;

                apiModel.Entry(lc).State = EntityState.Modified;
                apiModel.SaveChanges();
            }
        }

        public void ToggleLoincCodeDeleteStatus(int id, bool active)
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                var lc = apiModel.LOINCCodes.FirstOrDefault(x => x.ID == id);
                if (lc == null) return;

                // As with report types, true sets IsDeleted and false clears it.
                lc.IsDeleted = active;
                lc.UpdatedBy = "PSAPI";
                lc.UpdatedDate = DateTime.Now;

                apiModel.Entry(lc).State = EntityState.Modified;
                apiModel.SaveChanges();
            }
        }

        public List<LoincCodeModel> GetLoincCodes()
        {
            using (var apiModel = new Entities.ReferenceData.Model())
            {
                // IsDeleted is nullable, so a null flag counts as not deleted and only rows
                // explicitly set to true are left out.
                var list = apiModel.LOINCCodes.Where(x => x.IsDeleted == null || x.IsDeleted == false).Select(x => new
                {
                    x.ID,
                    x.LOINC,
                    x.TestName,
                    x.CreatedBy,
                    x.CreatedDate,
                    LoincClassification = x.LOINCClassification.Classification,
                    x.LOINCClassificationID,
                    x.UpdatedBy,
                    x.UpdatedDate,
                    x.IsDeleted,
                }).ToList();

                return Mapper.Map<List<LoincCodeModel>>(list);
            }
        }
    }
}
