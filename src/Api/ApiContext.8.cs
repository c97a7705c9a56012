/*
 * Reference-data operations for ICPC classifications, ICPC codes, immunisation classifications and
 * report types. Each method opens its own Model context in a using block, so no tracked entities
 * are shared between calls and each write is committed by its own SaveChanges. Reads filter on a
 * text column or an id, materialise the rows, and pass them to AutoMapper to build the API model
 * types. Writes stamp the audit fields with the fixed user "PSAPI" and local DateTime.Now. The two
 * single-record reads call ValidateParameter before querying.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Entity;
using System.Transactions;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.ComponentModel.DataAnnotations;

using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.PracticeSoftware.Entities;

using Model = LanraTec.Data.Api.Entities.ReferenceData.Model;

using AutoMapper;

using LanraTec.Data.PracticeSoftware;
using ApiModels = LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        #region ICPC Classifications
        #region ToggleICPCClassificationDeleteStatus
        /// <summary>
        /// The active argument is written directly into IsDeleted, so passing true marks the row
        /// deleted and false restores it. An id with no matching row is ignored without an
        /// exception or a save.
        /// </summary>
        public void ToggleICPCClassificationDeleteStatus(Int32 id, Boolean active)
        {
            using (Model db = new Model())
            {
                ICPCClassification type = db.ICPCClassifications.FirstOrDefault(x => x.ID == id);

                if (type != null)
                {
                    type.IsDeleted = active;
                    type.UpdatedBy = "PSAPI";
                    type.UpdatedDate = DateTime.Now;

                    // The entity is already tracked from the query above. Marking it Modified
                    // makes SaveChanges write every mapped column, not only the three that
                    // changed.
                    db.Entry(type).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }
        #endregion ToggleICPCClassificationDeleteStatus
        #endregion ICPC Classifications

        #region ICPC Codes
        #region GetICPCCodes
        public List<ApiModels.ICPCCodeModel> GetICPCCodes(String search)
        {
            using (Model db = new Model())
            {
                // Contains becomes a LIKE substring match on the ICPC column, so "A0" matches
                // codes such as "A01" and "A02". The anonymous projection reads only the listed
                // columns. ToList runs the query while the context is still open, so AutoMapper
                // maps plain in-memory objects rather than a live query.
                var icpc = db.ICPCCodes.Where(x => x.ICPC.Contains(search)).Select(x => new { x.ID, x.Grouper, x.DocleCode, x.TermID, x.Description, x.ICPC, x.CreatedBy, x.CreatedDate, x.UpdatedBy, x.UpdatedDate, x.IsDeleted, x.ICPCClassificationID }).ToList();
                return Mapper.Map<List<ApiModels.ICPCCodeModel>>(icpc);
            }
        }
        #endregion GetICPCCodes
        #endregion ICPC Codes

        #region Immunisation Classifications
        #region GetImmunisationClassifications
        public List<ApiModels.ImmunisationClassificationModel> GetImmunisationClassifications(String search)
        {
            using (Model db = new Model())
            {
                // This uses the same substring match and projection pattern as the ICPC code
                // search, but filters on the Classification text.
                var ic = db.ImmunisationClassifications.Where(x => x.Classification.Contains(search)).Select(x => new { x.ID, x.CreatedBy, x.CreatedDate, x.UpdatedBy, x.UpdatedDate, x.IsDeleted, x.Classification }).ToList();
                return Mapper.Map<List<ApiModels.ImmunisationClassificationModel>>(ic);
            }
        }
        #endregion GetImmunisationClassifications

        #region GetImmunisationClassification
        public ApiModels.ImmunisationClassificationModel GetImmunisationClassification(Int32 id)
        {
            ValidateParameter(id, "id", DataEntity.ImmunisationClassification);

            using (Model db = new Model())
            {
                // The query uses First, so a missing id throws InvalidOperationException rather
                // than returning null. This only happens if the earlier ValidateParameter call did
                // not already reject the id.
                var ic = db.ImmunisationClassifications.Where(x => x.ID == id).Select(x => new { x.ID, x.CreatedBy, x.CreatedDate, x.UpdatedBy, x.UpdatedDate, x.IsDeleted, x.Classification }).First();
                return Mapper.Map<ApiModels.ImmunisationClassificationModel>(ic);
            }
        }
        #endregion GetImmunisationClassification

        #region CreateImmunisationClassification
        public void CreateImmunisationClassification(LanraTec.Models.Api.ImmunisationClassificationModel model, String name)
        {
            using (Model db = new Model())
            {
                // Create returns a new, unattached instance. Add then attaches it so SaveChanges
                // issues an INSERT, and the database supplies the ID.
                ImmunisationClassification ictype = db.ImmunisationClassifications.Create();

                if (ictype != null)
                {
                    ictype.Classification = model.Classification;

                    ictype.CreatedBy = "PSAPI";
                    ictype.CreatedDate = DateTime.Now;

                    db.ImmunisationClassifications.Add(ictype);
                    db.Entry(ictype).State = EntityState.Added;
                    db.SaveChanges();
                }
            }
        }
        #endregion CreateImmunisationClassification

        #region UpdateImmunisationClassification
        public void UpdateImmunisationClassification(LanraTec.Models.Api.ImmunisationClassificationModel model, String name)
        {
            using (Model db = new Model())
            {
                ImmunisationClassification type = db.ImmunisationClassifications.AsNoTracking().FirstOrDefault(x => x.ID == model.Id);

                if (type != null)
                {
                    type.Classification = model.Classification;

                    type.UpdatedBy = "PSAPI";
                    type.UpdatedDate = DateTime.Now;

                    db.Entry(type).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }
        #endregion UpdateImmunisationClassification

        #region ToggleImmunisationClassificationDeleteStatus
        public void ToggleImmunisationClassificationDeleteStatus(Int32 id, Boolean active)
        {
            using (Model db = new Model())
            {
                // This follows the same soft-delete toggle as the ICPC classification version: a
                // missing id is skipped, and otherwise all columns are rewritten.
                ImmunisationClassification type = db.ImmunisationClassifications.FirstOrDefault(x => x.ID == id);

                if (type != null)
                {
                    type.IsDeleted = active;
                    type.UpdatedBy = "PSAPI";
                    type.UpdatedDate = DateTime.Now;

                    db.Entry(type).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }
        #endregion ToggleImmunisationClassificationDeleteStatus
        #endregion Immunisation Classifications

        #region ReportTypes
        #region GetReportTypes
        public List<ApiModels.ReportTypeModel> GetReportTypes(String search)
        {
            using (Model db = new Model())
            {
                // Full ReportType entities are loaded and mapped, not a column projection, so
                // every scalar column is read. Mapping runs before the context is disposed.
                return Mapper.Map<List<ApiModels.ReportTypeModel>>(db.ReportTypes.Where(x => x.Type.Contains(search)).Select(x => x).ToList());
            }
        }
        #endregion GetReportTypes

        #region GetReportType
        public ApiModels.ReportTypeModel GetReportType(Int32 id)
        {
            ValidateParameter(id, "id", DataEntity.ReportType);

            using (Model db = new Model())
            {
                // The projection includes Description alongside Type. As with the other single
                // read, First throws if no row matches.
                var ic = db.ReportTypes.Where(x => x.ID == id).Select(x => new { x.ID, x.CreatedBy, x.CreatedDate, x.UpdatedBy, x.UpdatedDate, x.IsDeleted, x.Type, x.Description }).First();
                return Mapper.Map<ApiModels.ReportTypeModel>(ic);
            }
        }
        #endregion GetReportType

        #region CreateReportType
        public void CreateReportType(LanraTec.Models.Api.ReportTypeModel model, String name)
        {
            using (Model db = new Model())
            {
                // This uses the same create-then-add sequence as immunisation classifications.
                // CreatedBy and CreatedDate are set here, and the UpdatedBy and UpdatedDate fields
                // are left at their defaults.
                ReportType ictype = db.ReportTypes.Create();

                if (ictype != null)
                {
                    ictype.Type = model.Type;
                    ictype.CreatedBy = "PSAPI";
                    ictype.CreatedDate = DateTime.Now;

                    db.ReportTypes.Add(ictype);
                    db.Entry(ictype).State = EntityState.Added;
                    db.SaveChanges();
                }
            }
        }
        #endregion CreateReportType
        #endregion ReportTypes
    }
}
