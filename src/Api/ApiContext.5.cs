/*
 * Reads and writes reports with their keywords, and lists the names of report types, priorities
 * and groups. Each method except the last opens its own Model context and disposes it before
 * returning. Report text is HTML-encoded when written and decoded when read back by GetReport.
 * Keyword rows are created or soft-deleted through CreateReportKeyword and
 * ToggleReportKeywordDeleteStatus, not through the report's own context. Drug classifications
 * instead come from a stored procedure run on this context's own Database.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using AutoMapper;
using LanraTec.Data.Api.Entities;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Api;
using LanraTec.Data.PracticeSoftware;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        public ReportModel GetReport(int id)
        {
            ValidateParameter(id, "id", "Report");

            using (var db = new Model())
            {
                // The projection turns a missing type, priority or group into empty strings, so a
                // report with no priority returns Priority "" and PriorityDescription "" rather
                // than throwing. First() throws InvalidOperationException when no report has this
                // id.
                var report = db.Reports.Include("ReportTypes")
                                       .Include("ReportPriorities")
                                       .Include("ReportGroups").Where(x => x.ID == id)
                    .Select(x => new
                    {
                        x.ID,
                        x.ReportTitle,
                        x.ReportDescription,
                        x.ReportText,
                        x.Colour,
                        x.CreatedBy,
                        x.CreatedDate,
                        x.ReportTypeID,
                        Type = x.ReportType != null ? x.ReportType.Type : "",
                        x.ReportPriorityID,
                        Priority = x.ReportPriority != null ? x.ReportPriority.Priority : "",
                        PriorityDescription = x.ReportPriority != null ? x.ReportPriority.Description : "",
                        x.ReportGroupID,
                        Group = x.ReportGroup != null ? x.ReportGroup.Name : "",
                        GroupDescription = x.ReportGroup != null ? x.ReportGroup.Description : "",
                        x.UpdatedBy,
                        x.UpdatedDate,
                        x.IsDeleted
                    }).First();

                // Only keywords whose IsDeleted is null or false are returned, so soft-deleted
                // links drop out of the model.
                var reportKeywords = db.ReportKeywords.Where(x => x.ReportID == report.ID && (!x.IsDeleted.HasValue || !x.IsDeleted.Value)).ToList();
                // Title, description and text are HTML-decoded here to undo the encoding applied
                // in CreateReport and UpdateReport.
                return new ReportModel
                {
                    ID = report.ID,
                    Description = WebUtility.HtmlDecode(report.ReportDescription),
                    Title = WebUtility.HtmlDecode(report.ReportTitle),
                    ReportText = WebUtility.HtmlDecode(report.ReportText),
                    Colour = report.Colour,
                    CreatedBy = report.CreatedBy,
                    CreatedDate = report.CreatedDate,
                    ReportTypeID = report.ReportTypeID,
                    Type = report.Type,
                    ReportPriorityID = report.ReportPriorityID,
                    Priority = report.Priority,
                    PriorityDescription = report.PriorityDescription,
                    ReportGroupID = report.ReportGroupID,
                    Group = report.Group,
                    GroupDescription = report.GroupDescription,
                    UpdatedBy = report.UpdatedBy,
                    UpdatedDate = report.UpdatedDate,
                    IsDeleted = report.IsDeleted,
                    ReportKeywords = Mapper.Map<List<ReportKeywordModel>>(reportKeywords)
                };
            }
        }

        public void CreateReport(ReportModel model, string name)
        {
            using (var db = new Model())
            {
                // Reports.Create() builds the entity through the context, so it can be a
                // change-tracking proxy rather than a plain object.
                var newReport = db.Reports.Create();
                if (newReport != null)
                {
                    // Free text is stored HTML-encoded, and GetReport decodes it again on the way
                    // out.
                    newReport.ReportTitle = WebUtility.HtmlEncode(model.Title);
                    newReport.ReportDescription = WebUtility.HtmlEncode(model.Description);
                    newReport.ReportText = WebUtility.HtmlEncode(model.ReportText);
                    newReport.ReportTypeID = model.ReportTypeID;
                    newReport.ReportPriorityID = model.ReportPriorityID;
                    newReport.ReportGroupID = model.ReportGroupID;
                    newReport.Colour = model.Colour;
                    // The creator is always recorded as "PSAPI", not taken from the caller.
                    newReport.CreatedBy = "PSAPI";
                    newReport.CreatedDate = DateTime.Now;
                    db.Reports.Add(newReport);
                    db.Entry(newReport).State = EntityState.Added;
                    // Saving the report first makes its database key available in newReport.ID,
                    // which every new keyword below needs as its ReportID.
                    db.SaveChanges();

                    // A null ReportKeywords list throws NullReferenceException here, after the
                    // report has already been saved.
                    foreach (var r in model.ReportKeywords)
                    {
                        // Only keywords with a negative ID count as new. For IDs -1 and 5, the
                        // keyword with ID -1 is linked to the new report and the one with ID 5 is
                        // ignored.
                        if (r.ID < 0)
                        {
                            r.ReportID = newReport.ID;
                            r.KeywordID = r.KeywordID;
                            CreateReportKeyword(r);
                        }
                    }
                }
            }
        }

        public void UpdateReport(ReportModel model, string name)
        {
            using (var db = new Model())
            {
                // The row is read without tracking and later attached by setting its state to
                // Modified, so every column is written back. CreatedBy and CreatedDate keep their
                // loaded values.
                var report = db.Reports.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);
                if (report != null)
                {
                    report.ReportTitle = WebUtility.HtmlEncode(model.Title);
                    report.ReportDescription = WebUtility.HtmlEncode(model.Description);
                    report.ReportText = WebUtility.HtmlEncode(model.ReportText);
                    report.ReportTypeID = model.ReportTypeID;
                    report.Colour = model.Colour;
                    report.ReportPriorityID = model.ReportPriorityID;
                    report.ReportGroupID = model.ReportGroupID;
                    // For each keyword: {ID 7, IsDeleted true} is soft-deleted and skipped, {ID
                    // -2} is created, and {ID 7, IsDeleted false or null} is left unchanged.
                    foreach (var r in model.ReportKeywords)
                    {
                        if (r.IsDeleted.HasValue)
                        {
                            if (r.IsDeleted.Value)
                            {
                                ToggleReportKeywordDeleteStatus(r.ID, r.IsDeleted.Value);
                                continue;
                            }
                        }
                        // As in CreateReport, a new keyword is linked to this report whatever
                        // ReportID the caller put on it.
                        if (r.ID < 0)
                        {
                            r.ReportID = report.ID;
                            CreateReportKeyword(r);
                        }
                    }
                    report.UpdatedBy = "PSAPI";
                    report.UpdatedDate = DateTime.Now;
                    // Marking the detached entity Modified attaches it, and the whole row is then
                    // updated on SaveChanges.
                    db.Entry(report).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The active argument is stored directly as IsDeleted, so passing true marks the report
        /// deleted. An unknown id does nothing.
        /// </summary>
        public void ToggleReportDeleteStatus(int id, bool active)
        {
            using (var db = new Model())
            {
                var report = db.Reports.FirstOrDefault(x => x.ID == id);
                if (report != null)
                {
                    report.IsDeleted = active;
                    report.UpdatedBy = "PSAPI";
                    report.UpdatedDate = DateTime.Now;
                    db.Entry(report).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
        }

        public List<ReportTypeNameModel> GetReportTypeNames()
        {
            using (var db = new Model())
            {
                // Rows with IsDeleted null or false are kept. Only ID, Type and IsDeleted are
                // selected before AutoMapper maps them.
                var reportTypes = db.ReportTypes.Where(x => x.IsDeleted == null || x.IsDeleted == false).Select(x => new
                {
                    x.ID,
                    x.Type,
                    x.IsDeleted
                }).ToList();

                return Mapper.Map<List<ReportTypeNameModel>>(reportTypes);
            }
        }

        public List<ReportPriorityNameModel> GetReportPriorityNames()
        {
            using (var db = new Model())
            {
                // The filter matches GetReportTypeNames, so soft-deleted priorities never appear
                // in the list.
                var reportPriorities = db.ReportPriorities.Where(x => x.IsDeleted == null || x.IsDeleted == false).Select(x => new
                {
                    x.ID,
                    x.Priority,
                    x.IsDeleted
                }).ToList();

                return Mapper.Map<List<ReportPriorityNameModel>>(reportPriorities);
            }
        }


        public List<ReportGroupNameModel> GetReportGroupNames()
        {
            using (var db = new Model())
            {
                // Unlike types and priorities, groups also carry Description into the mapped
                // model.
                var reportTypes = db.ReportGroups.Where(x => x.IsDeleted == null || x.IsDeleted == false).Select(x => new
                {
                    x.ID,
                    x.Name,
                    x.Description,
                    x.IsDeleted
                }).ToList();

                return Mapper.Map<List<ReportGroupNameModel>>(reportTypes);
            }
        }

        public List<ReportDrugClassification> GetReportDrugClassifications()
        {
            // This runs on this context's Database instead of a new Model. SqlQuery matches the
            // procedure's result columns to ReportDrugClassification properties by name.
            return Database.SqlQuery<ReportDrugClassification>("EXEC [DataManagement].[GetReportDrugClassifications]").ToList();
        }
    }
}
