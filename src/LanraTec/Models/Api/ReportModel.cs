/*
 * Carries one report definition and flattens its related rows: the type, the priority and the
 * group each appear both as an ID and as the text that goes with it. The keywords come as a list
 * of ReportKeywordModel, and audit columns close the record. It has no logic.
 */
namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A report definition with its type, priority, group and keywords.
    /// </summary>
    public class ReportModel
    {
        public int                      ID                          { get; set; }
        public string                   Title                       { get; set; }
        public string                   Description                 { get; set; }
        public string                   ReportText                  { get; set; }
        public string                   Content                     { get; set; }
        public string                   Colour                      { get; set; }
        /// <summary>
        /// ReportTypeID and Type describe the same type, and nothing here keeps them in step, so a
        /// caller that changes one must set the other; the same holds for the priority and group
        /// pairs below.
        /// </summary>
        public int                      ReportTypeID                { get; set; }
        public string                   Type                        { get; set; }
        public int                      ReportPriorityID            { get; set; }
        public string                   Priority                    { get; set; }
        public string                   PriorityDescription         { get; set; }
        public int                      ReportGroupID               { get; set; }
        public string                   Group                       { get; set; }
        public string                   GroupDescription            { get; set; }
        /// <summary>
        /// Not created by the class, so it is null until assigned; for any caller that iterates it,
        /// null and an empty list are different states.
        /// </summary>
        public List<ReportKeywordModel> ReportKeywords              { get; set; }
        public string                   CreatedBy                   { get; set; }
        public DateTime                 CreatedDate                 { get; set; }
        public string                   UpdatedBy                   { get; set; }
        public DateTime?                UpdatedDate                 { get; set; }
        public bool?                    IsDeleted                   { get; set; }
    }
}
