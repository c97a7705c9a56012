/*
 * Finds reference-data health measures whose name contains the search text and returns them as API
 * models, each with its linked ICPC codes and terms to ignore. It runs three queries: the matching
 * measures, then the ICPC links and the ignore terms for those measure IDs. The links and terms
 * are then grouped onto each measure in memory. Measures themselves are not filtered by IsDeleted;
 * their flag is copied as is.
 */
using LanraTec.Data.Api.Entities.ReferenceData;
using System.Collections.Generic;
using System.Linq;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : LanraTec.Data.PracticeSoftware.BaseDbContext
    {
        public List<LanraTec.Models.Api.HealthMeasureModel> GetHealthMeasures(string search)
        {
            // The reference-data model is disposed when the using block ends, so every query is
            // materialised with ToList before this point.
            using (var model = new LanraTec.Data.Api.Entities.ReferenceData.Model())
            {
                var hms = model.HealthMeasures
                    .Where(x => x.Name.Contains(search))
                    .Select(x => new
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
                    }).ToList();

                // The ID list from the first query limits the next two queries to rows for the
                // matched measures only.
                var healthMeasureIDs = hms.Select(x => x.ID);

                // A null IsDeleted counts as not deleted, so only rows flagged true are dropped.
                // The ICPC code and its description are flattened into each row for mapping.
                var hmICPCs = model.HealthMeasureICPCs.Include("ICPCCode").Where(x => healthMeasureIDs.Contains(x.HealthMeasureID) && (!x.IsDeleted.HasValue || !x.IsDeleted.Value))
                    .Select(x => new {
                        ID = x.ID,
                        HealthMeasureID = x.HealthMeasureID,
                        ICPCID = x.ICPCID,
                        CreatedBy = x.CreatedBy,
                        CreatedDate = x.CreatedDate,
                        UpdatedBy = x.UpdatedBy,
                        UpdatedDate = x.UpdatedDate,
                        IsDeleted = x.IsDeleted,
                        ICPCCode = (x != null) ? x.ICPCCode.ICPC : "",
                        ICPCDescription = (x != null) ? x.ICPCCode.Description : ""
                    }).ToList();

                var loincsToIgnore = model.HealthMeasureTermsToIgnores.Where(x => healthMeasureIDs.Contains(x.HealthMeasureID) && (!x.IsDeleted.HasValue || !x.IsDeleted.Value)).ToList();

                var results = new System.Collections.Generic.List<LanraTec.Models.Api.HealthMeasureModel>();

                // Each measure scans the full link and term lists for rows with its ID. For
                // example, links for measures 1, 1 and 2 give measure 1 two ICPC models and
                // measure 2 one. A measure with no rows gets empty lists.
                foreach (var item in hms)
                {
                    results.Add(new Models.Api.HealthMeasureModel()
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
                        HealthMeasureICPCCodes = global::AutoMapper.Mapper.Map<List<Models.Api.HealthMeasureICPCModel>>(hmICPCs.Where(x => x.HealthMeasureID == item.ID).Select(x => x).ToList()),
                        HealthMeasureTermsToIgnore = global::AutoMapper.Mapper.Map<List<Models.Api.HealthMeasureTermsToIgnoreModel>>(loincsToIgnore.Where(x => x.HealthMeasureID == item.ID).Select(x => x).ToList())
                    });
                }

                return results;
            }
        }
    }
}
