/*
 * Searches report reference data by title and returns the matches as ReportModel objects with
 * their type, priority, group and live keywords attached. One query loads the matching reports as
 * flat rows, and a second loads the keywords for all of them at once. The two are then joined in
 * memory, with HTML entities decoded in the text fields.
 */
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
 using System.Net;
namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext: BaseDbContext  
    {
        public List<ReportModel> GetReports(string search)
        {
            // All results are materialised inside this block, so the returned list does not depend
            // on the context after it is disposed.
            using (var entities = new Entities.ReferenceData.Model())
            {
                var iq = entities.Reports.Include("ReportTypes").Include("ReportPriorities").Include("ReportGroups").Where(x=>x.ReportTitle.Contains(search));
                // Projecting inside the query turns a missing type, priority or group into an
                // empty string rather than a null reference.
                var records = iq.Select(x => new
                {
                    ID = x.ID,
                    ReportTitle = x.ReportTitle,
                    ReportDescription = x.ReportDescription,
                    ReportText = x.ReportText,
                    Colour = x.Colour,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    ReportTypeID = x.ReportTypeID,
                    Type = x.ReportType == null?"": x.ReportType.Type,
                    ReportPriorityID = x.ReportPriorityID,
                    Priority = x.ReportPriority == null ? "" : x.ReportPriority.Priority,
                    PriorityDescription = x.ReportPriority == null ? "" : x.ReportPriority.Description,
                    ReportGroupID = x.ReportGroupID,
                    Group = x.ReportGroup == null?"": x.ReportGroup.Name,
                    GroupDescription = x.ReportGroup == null ? "" : x.ReportGroup.Description,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted
                }).ToList();

                // Collecting the IDs lets one query with a Contains filter fetch keywords for
                // every report, instead of one query per report.
                var reportIDs = records.Select(x => x.ID);
                // IsDeleted is nullable, and null is treated as not deleted, so those keywords are
                // kept.
                var reportKeywords = entities.ReportKeywords.Where(x => reportIDs.Contains(x.ReportID) && (x.IsDeleted==false || x.IsDeleted == null)).ToList();

                var rv = new List<ReportModel>();
                foreach (var item in records)
                {

                    // Each report keeps only the keywords whose ReportID matches its own, and a
                    // report with none gets an empty mapped list.
                    rv.Add(new ReportModel()
                    {
                        ID = item.ID,
                        Description = WebUtility.HtmlDecode( item.ReportDescription),
                        Title =WebUtility.HtmlDecode( item.ReportTitle),
                        ReportText =WebUtility.HtmlDecode(item.ReportText),
                        Colour = item.Colour,
                        CreatedBy = item.CreatedBy,
                        CreatedDate = item.CreatedDate,
                        ReportTypeID = item.ReportTypeID,
                        Type = item.Type,
                        ReportPriorityID = item.ReportPriorityID,
                        Priority = item.Priority,
                        PriorityDescription = item.PriorityDescription,
                        ReportGroupID = item.ReportGroupID,
                        Group = item.Group,
                        GroupDescription = item.GroupDescription,
                        UpdatedBy = item.UpdatedBy,
                        UpdatedDate = item.UpdatedDate,
                        IsDeleted = item.IsDeleted,
                        ReportKeywords = global::AutoMapper.Mapper.Map<List<ReportKeywordModel>>(reportKeywords.Where(x => x.ReportID == item.ID).Select(x=>x).ToList())
                    });
                }

                return rv;


            }
        }
       


       
    }
}
