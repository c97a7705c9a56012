/*
 * Reads and writes health measures and their two child lists, linked ICPC codes and terms to
 * ignore, through the reference-data Entity Framework model, opening a fresh context in every
 * method. Reads project the parent and its active children (IsDeleted null or false) and map the
 * children to models with AutoMapper. Create saves the parent first so that its stored ID can be
 * stamped on each child, then inserts each child through a helper that opens and saves its own
 * context. Update and the toggle methods never remove rows; they set IsDeleted and stamp a fixed
 * user name and the current local time on the records they change.
 */
using AutoMapper;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Api;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext
    {
        /// <summary>
        /// Returns one measure with only its non-deleted ICPC links and terms to ignore; the parent
        /// is returned whether or not it is flagged deleted, with IsDeleted copied so callers can
        /// tell.
        /// </summary>
        public HealthMeasureModel GetHealthMeasure(int id)
        {
            // The id is checked before any context is opened.
            ValidateParameter(id, "id", "HealthMeasure");
            using (var context = new Entities.ReferenceData.Model())
            {
                // Projects only the needed columns into an anonymous type; First() throws
                // InvalidOperationException when no row has this ID, so an unknown id surfaces as
                // an exception rather than as null.
                var item = context.HealthMeasures.Where(x=>x.ID == id).Select(x => new
                {
                    ID = x.ID,
                    Name = x.Name,
                    Description = x.Description,
                    Colour = x.Colour,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted
                }).First();

                // A link counts as active when IsDeleted is null or false: of links flagged null,
                // false and true, only the first two come back. A link with no ICPCCode gets empty
                // strings for code and description instead of failing.
                var hmicpc = context.HealthMeasureICPCs.Include("ICPCCode").Where(x => x.HealthMeasureID == item.ID && (x.IsDeleted == null || (x.IsDeleted.HasValue && x.IsDeleted.Value == false))).Select(x => new
                {
                    ID=x.ID,
                    HealthMeasureID = x.HealthMeasureID,
                    ICPCID = x.ICPCID,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted,
                    ICPCCode = x.ICPCCode == null ? "" : x.ICPCCode.ICPC,
                    ICPCDescription = x.ICPCCode == null ? "" : x.ICPCCode.Description
                }).ToList();

                // Uses the same active rule as the ICPC links, but loads whole entities rather
                // than projecting.
                var hmtti = context.HealthMeasureTermsToIgnores.Where(x => x.HealthMeasureID == item.ID && (x.IsDeleted == null || (x.IsDeleted.HasValue && x.IsDeleted.Value == false))).ToList();

                // AutoMapper's static Mapper converts the child lists, so it must already hold
                // maps from these element types to the model types.
                return new HealthMeasureModel
                {
                    ID = item.ID,
                    Name = item.Name,
                    Description = item.Description,
                    Colour = item.Colour,
                    CreatedBy = item.CreatedBy,
                    CreatedDate = item.CreatedDate,
                    UpdatedBy = item.UpdatedBy,
                    UpdatedDate = item.UpdatedDate,
                    IsDeleted = item.IsDeleted,
                    HealthMeasureICPCCodes = Mapper.Map<List<HealthMeasureICPCModel>>(hmicpc),
                    HealthMeasureTermsToIgnore = Mapper.Map<List<HealthMeasureTermsToIgnoreModel>>(hmtti)
                };
            }
        }

        /// <summary>
        /// Inserts the parent and then its children; the parent's SaveChanges has to come first
        /// because each child is given healthMeasure.ID afterwards.
        /// </summary>
        public void CreateHealthMeasure(HealthMeasureModel model)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                //HealthMeasure
                    HealthMeasure healthMeasure = context.HealthMeasures.Create();
                    if (healthMeasure != null)
                    {
                        healthMeasure.Name = model.Name;
                        healthMeasure.Description = model.Description;
                        healthMeasure.Colour = model.Colour;
                        // CreatedBy is always this fixed string and CreatedDate is local server
                        // time, never values taken from the model.
                        healthMeasure.CreatedBy = "PSAPI";
                        healthMeasure.CreatedDate = System.DateTime.Now;
                        context.HealthMeasures.Add(healthMeasure);
                        context.Entry(healthMeasure).State = System.Data.Entity.EntityState.Added;
                        // After this save the entity's ID holds the key the database assigned, and
                        // the loops below copy it onto the children.
                        context.SaveChanges();
                    }
//HealthMeasureICPCCodes
                if (model.HealthMeasureICPCCodes != null && model.HealthMeasureICPCCodes.Any())
                {

                    foreach (HealthMeasureICPCModel icpc in model.HealthMeasureICPCCodes)
                    {
                        // Only entries with a negative ID are treated as new: an entry sent with
                        // ID 3 is skipped, while one with ID -1 is inserted under the new parent.
                        if (icpc.ID < 0)
                        {
                            icpc.HealthMeasureID = healthMeasure.ID;
                            icpc.ICPCID = icpc.ICPCID; 
                            CreateHealthMeasureICPC(icpc);
                        }
                    }
                }
//HealthMeasureTermsToIgnore
                if (model.HealthMeasureTermsToIgnore != null && model.HealthMeasureTermsToIgnore.Any())
                {
                    // Terms get no ID check, so every supplied term is inserted.
                    foreach (HealthMeasureTermsToIgnoreModel hmtti in model.HealthMeasureTermsToIgnore)
                    {
                        // The passed model objects are changed in place, so the caller sees
                        // HealthMeasureID set on them after the call.
                        hmtti.HealthMeasureID = healthMeasure.ID;
                        hmtti.Term = hmtti.Term;
                        CreateHealthMeasureTermsToIgnore(hmtti);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one link row in its own context and save, apart from any caller's context;
        /// HealthMeasureID and ICPCID are copied as given, with no lookup to check that they exist.
        /// </summary>
        void CreateHealthMeasureICPC(HealthMeasureICPCModel model)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                HealthMeasureICPC hmicpc = context.HealthMeasureICPCs.Create();
                if (hmicpc != null)
                {
                    hmicpc.ICPCID = model.ICPCID;
                    hmicpc.HealthMeasureID = model.HealthMeasureID;
                    
                    hmicpc.CreatedBy = "PSAPI";
                    hmicpc.CreatedDate = System.DateTime.Now;
                    context.HealthMeasureICPCs.Add(hmicpc);
                    context.Entry(hmicpc).State = System.Data.Entity.EntityState.Added;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the ICPC helper: one insert, its own context and save, with
        /// audit fields set here.
        /// </summary>
        void CreateHealthMeasureTermsToIgnore(HealthMeasureTermsToIgnoreModel model)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                HealthMeasureTermsToIgnore hmtti = context.HealthMeasureTermsToIgnores.Create();
                if (hmtti != null)
                {
                    hmtti.HealthMeasureID = model.HealthMeasureID;
                    hmtti.Term = model.Term;
                    hmtti.CreatedBy = "PSAPI";
                    hmtti.CreatedDate = System.DateTime.Now;
                    context.HealthMeasureTermsToIgnores.Add(hmtti);
                    context.Entry(hmtti).State = System.Data.Entity.EntityState.Added;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Each child change is written first through its own context, and the parent row is saved
        /// last; an ID matching no measure makes the whole call do nothing, children included.
        /// </summary>
        public void UpdateHealthMeasure(HealthMeasureModel model)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                // Loaded untracked, so change tracking does not see the edits below; marking the
                // entity Modified before the save attaches it so that they are written.
                var currentHealthMeasure = context.HealthMeasures.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);
                if (currentHealthMeasure != null)
                {
                    currentHealthMeasure.Name = model.Name;
                    currentHealthMeasure.Description = model.Description;
                    currentHealthMeasure.Colour = model.Colour;

                    if (model.HealthMeasureTermsToIgnore != null && model.HealthMeasureTermsToIgnore.Any())
                    {
                        foreach (HealthMeasureTermsToIgnoreModel hmtti in model.HealthMeasureTermsToIgnore)
                        {
                            // For each term, IsDeleted true soft-deletes the stored row; otherwise
                            // a negative ID marks a new term to insert, and a non-negative ID with
                            // IsDeleted false or null leaves the stored row as it is.
                            if (hmtti.IsDeleted.HasValue && hmtti.IsDeleted.Value == true)
                            {
                                // Passes true, which the toggle writes into IsDeleted; a flagged
                                // entry with a negative ID matches no row and changes nothing.
                                ToggleHealthMeasureTermsToIgnoreDeleteStatus(hmtti.ID, hmtti.IsDeleted.Value);
                            }
                            else
                            {
                                if (hmtti.ID < 0)
                                {
                                    CreateHealthMeasureTermsToIgnore(hmtti);
                                }
                            }
                        }
                    }

                    if (model.HealthMeasureICPCCodes != null && model.HealthMeasureICPCCodes.Any())
                    {
                        foreach (HealthMeasureICPCModel icpc in model.HealthMeasureICPCCodes)
                        {
                            // ICPC links follow the same three-way rule as terms: the deleted flag
                            // wins, then a negative ID means insert, and anything else is left
                            // unchanged.
                            if (icpc.IsDeleted.HasValue && icpc.IsDeleted.Value == true)
                            {
                                ToggleHealthMeasureICPCDeleteStatus(icpc.ID, icpc.IsDeleted.Value);
                            }
                            else
                            {
                                if (icpc.ID < 0)
                                {
                                    CreateHealthMeasureICPC(icpc);
                                }
                            }
                        }
                    }

                    currentHealthMeasure.UpdatedBy = "PSAPI";
                    currentHealthMeasure.UpdatedDate = System.DateTime.Now;
                    // Setting Modified attaches the detached entity and marks every property as
                    // changed, so all columns are written, including those carried over unchanged
                    // from the load.
                    context.Entry(currentHealthMeasure).State = System.Data.Entity.EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Writes the given value straight into IsDeleted, so passing true marks the measure
        /// deleted and false restores it; an unknown id is ignored without error.
        /// </summary>
        public void ToggleHealthMeasureDeleteStatus(int id, bool active)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                var currentHealthMeasure = context.HealthMeasures.FirstOrDefault(x => x.ID == id);
                if (currentHealthMeasure != null)
                {
                    currentHealthMeasure.IsDeleted = active;
                    currentHealthMeasure.UpdatedBy = "PSAPI";
                    currentHealthMeasure.UpdatedDate = System.DateTime.Now;
                    context.Entry(currentHealthMeasure).State = System.Data.Entity.EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Works like the measure toggle, but for one term-to-ignore row.
        /// </summary>
        public void ToggleHealthMeasureTermsToIgnoreDeleteStatus(int id, bool active)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                var currentHealthMeasureTermsToIgnore = context.HealthMeasureTermsToIgnores.FirstOrDefault(x => x.ID == id);
                if (currentHealthMeasureTermsToIgnore != null)
                {
                    currentHealthMeasureTermsToIgnore.IsDeleted = active;
                    currentHealthMeasureTermsToIgnore.UpdatedBy = "PSAPI";
                    currentHealthMeasureTermsToIgnore.UpdatedDate = System.DateTime.Now;
                    context.Entry(currentHealthMeasureTermsToIgnore).State = System.Data.Entity.EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Works like the measure toggle for one ICPC link row; UpdateHealthMeasure calls it only
        /// with true.
        /// </summary>
        public void ToggleHealthMeasureICPCDeleteStatus(int id, bool active)
        {
            using (var context = new Entities.ReferenceData.Model())
            {
                var currentHealthMeasureICPC = context.HealthMeasureICPCs.FirstOrDefault(x => x.ID == id);
                if (currentHealthMeasureICPC != null)
                {
                    currentHealthMeasureICPC.IsDeleted = active;
                    currentHealthMeasureICPC.UpdatedBy = "PSAPI";
                    currentHealthMeasureICPC.UpdatedDate = System.DateTime.Now;
                    context.Entry(currentHealthMeasureICPC).State = System.Data.Entity.EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }
    }
}
