/*
 * Reads and writes EDC codes, their classification and impact lookup lists, and ICPC
 * classifications in the reference-data store, and returns them as API models. Each method opens
 * its own Entities.ReferenceData.Model in a using block, so no context or tracked entity is shared
 * between calls, and each write commits through its own SaveChanges. Reads project entity rows
 * into anonymous objects and pass them to AutoMapper's static Mapper to build the returned models.
 * Writes stamp the audit columns with the fixed string "PSAPI" and the local server time. An
 * update or toggle for an ID with no row ends without an error and without any change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        /// <summary>
        /// Get EDC code
        /// </summary>
        /// <param name="id">EDC Code ID</param>
        /// <returns>EDC Code</returns>
        public EDCCodeModel GetEDCCode(int id) {
            // Runs before the context is opened, so it acts on the id before any database round
            // trip.
            ValidateParameter(id, nameof(id), "EDCCode");
            using (var model = new Entities.ReferenceData.Model())
            {
                // The projection reads only the listed columns plus flattened navigation text, and
                // a missing classification or impact becomes an empty string rather than null. For
                // example, a code whose EDCImpact is null maps with EDCImpact = "". First() throws
                // InvalidOperationException when no row has the id.
                return Mapper.Map<EDCCodeModel>(model.EDCCodes.Where(x => x.ID == id)
                    .Select(x => new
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
                        EDCClassification = x.EDCClassification == null ? string.Empty : x.EDCClassification.Classification,
                        EDCImpact = x.EDCImpact == null ? string.Empty : x.EDCImpact.Code
                    }).First());
            }
        }

        /// <summary>
        /// Create EDC code 
        /// </summary>
        /// <param name="model">EDC code detail</param>
        /// <param name="name">User's name</param>
        public void CreateEDCCode(EDCCodeModel model, string name)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // The new instance is not yet in the set. Only Code and the classification and
                // impact IDs are copied from the model.
                var entity = context.EDCCodes.Create();

                if (entity != null)
                {
                    entity.Code = model.Code;
                    entity.EDCClassificationID = model.EDCClassificationID;
                    entity.EDCImpactID = model.EDCImpactID;
                    entity.CreatedBy = "PSAPI";
                    // DateTime.Now is local server time, not UTC.
                    entity.CreatedDate = DateTime.Now;

                    context.EDCCodes.Add(entity);

                    context.Entry(entity).State = System.Data.Entity.EntityState.Added;

                    // This issues the INSERT. Database errors such as constraint violations
                    // surface as exceptions from this call.
                    context.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Update EDC code 
        /// </summary>
        /// <param name="model">EDC code detail</param>
        /// <param name="name">User's name</param>
        public void UpdateEDCCode(EDCCodeModel model, string name)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // AsNoTracking returns a detached copy, so the context does not see the property
                // changes below until the entity is attached.
                var entity = context.EDCCodes.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);

                if (entity != null)
                {
                    entity.Code = model.Code;
                    entity.EDCClassificationID = model.EDCClassificationID;
                    entity.EDCImpactID = model.EDCImpactID;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    // Setting Modified attaches the detached entity and marks every property as
                    // modified. The UPDATE therefore writes all columns, including CreatedBy,
                    // CreatedDate and IsDeleted as they were read. Without this step SaveChanges
                    // would write nothing.
                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Get EDC classifications
        /// </summary>
        /// <returns>List of EDC Classifications</returns>
        public List<EDCClassificationModel> GetEDCClassificationValue()
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // IsDeleted is nullable and null counts as not deleted. Of three rows with
                // IsDeleted null, false and true, only the first two are returned. ToList
                // materializes the rows before the context is disposed, so the mapping works on
                // in-memory data.
                return Mapper.Map<List<EDCClassificationModel>>(context.EDCClassifications.Where(x => x.IsDeleted == null || x.IsDeleted == false)
                            .Select(x => new
                            {
                                x.ID,
                                x.Classification,
                                x.IsDeleted
                            }).ToList());
            }
        }


        /// <summary>
        /// Get EDC Impact 
        /// </summary>
        /// <returns>List of EDC Impact</returns>
        public List<EDCImpactCodeModel> GetEDCImpactValue()
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // Uses the same null-or-false filter as the classification list, applied to impact
                // codes.
                return Mapper.Map<List<EDCImpactCodeModel>>(context.EDCImpacts.Where(x => x.IsDeleted == null || x.IsDeleted == false)
                            .Select(x => new
                            {
                                x.ID,
                                x.Code,
                                x.IsDeleted
                            }).ToList());
            }
        }

        /// <summary>
        /// Toggle EDC code delete status 
        /// </summary>
        /// <param name="id">EDC code id</param>
        /// <param name="active">Deleted value</param>
        public void ToggleEDCCodeDeleteStatus(int id, bool active) {

            using (var context = new Entities.ReferenceData.Model()) {

                // This loads a tracked entity, unlike the update methods. Setting Modified
                // afterwards makes the UPDATE write every column, not just the three changed here.
                var entity = context.EDCCodes.FirstOrDefault(x => x.ID == id);

                if (entity != null) {

                    // The active argument is stored directly as IsDeleted, so passing true marks
                    // the code deleted and passing false clears the flag.
                    entity.IsDeleted = active;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Get ICPC classifications
        /// </summary>
        /// <returns>List of ICPC Classifications</returns>
        public List<ICPCClassificationModel> GetICPCClassifications(string search)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // Contains becomes a substring LIKE match in Entity Framework. Rows are returned
                // whatever their IsDeleted value, and IsDeleted is included in the result so
                // callers can tell them apart.
                return Mapper.Map<List<ICPCClassificationModel>>(context.ICPCClassifications.Where(x => x.Classification.Contains(search))
                            .Select(x => new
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

        /// <summary>
        /// Get ICPC classification
        /// </summary>
        /// <param name="id">ICPC Classification ID</param>
        /// <returns>ICPC Classification</returns>
        public ICPCClassificationModel GetICPCClassification(int id)
        {
            ValidateParameter(id, nameof(id), "ICPCClassification");
            using (var model = new Entities.ReferenceData.Model())
            {
                // As with the EDC code lookup, First() throws when no ICPC classification has the
                // id, so a missing row never yields a null model.
                return Mapper.Map<ICPCClassificationModel>(model.ICPCClassifications.Where(x => x.ID == id)
                    .Select(x => new
                    {
                        x.ID,
                        x.CreatedBy,
                        x.CreatedDate,
                        x.UpdatedBy,
                        x.UpdatedDate,
                        x.IsDeleted,
                        x.Classification,                        
                    }).First());
            }
        }

        /// <summary>
        /// Create ICPC classification 
        /// </summary>
        /// <param name="model">ICPC classification detail</param>
        /// <param name="name">User's name</param>
        public void CreateICPCClassification(ICPCClassificationModel model, string name)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // Only Classification is copied from the incoming model. The audit columns are set
                // here, and the remaining fields keep their defaults.
                var entity = context.ICPCClassifications.Create();

                if (entity != null)
                {
                    entity.Classification = model.Classification;
                    entity.CreatedBy = "PSAPI";
                    entity.CreatedDate = DateTime.Now;

                    context.ICPCClassifications.Add(entity);

                    context.Entry(entity).State = System.Data.Entity.EntityState.Added;

                    // A single SaveChanges commits the insert. If it fails, the exception
                    // propagates and the context is still disposed by the using block.
                    context.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Update ICPC classification 
        /// </summary>
        /// <param name="model">ICPC classification detail</param>
        /// <param name="name">User's name</param>
        public void UpdateICPCClassification(ICPCClassificationModel model, string name)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // The lookup uses model.Id and returns a detached copy. Marking it Modified below
                // attaches it and writes every column back. An unmatched id skips the update.
                var entity = context.ICPCClassifications.AsNoTracking().FirstOrDefault(x => x.ID == model.Id);

                if (entity != null)
                {
                    entity.Classification = model.Classification;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    context.Entry(entity).State = System.Data.Entity.EntityState.Modified;

                    context.SaveChanges();
                }
            }
        }

    }
}
