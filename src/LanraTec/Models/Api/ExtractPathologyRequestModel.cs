/*
 * Holds one pathology request row as settable properties over the shared extract base type, with a
 * test name and separate request and report dates.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A pathology request from a practice database, loaded through PS.udtExtractPathologyRequest.
    /// </summary>
    public class ExtractPathologyRequestModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public DateTime? RequestDate                 { get; set; }
        /// <summary>
        /// Both dates are nullable and independent of each other, so either one can be null without
        /// the other.
        /// </summary>
        public DateTime? ReportDate                  { get; set; }
        public string    TestName                    { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
