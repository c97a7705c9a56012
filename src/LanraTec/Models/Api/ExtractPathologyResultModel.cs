/*
 * Holds one pathology result row as settable properties over the shared extract base type. It
 * refers to its request only through PathologyRequestID. Every measured value, unit, range and
 * flag is kept as a string, so nothing numeric is parsed or checked here.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A pathology result from a practice database, loaded through PS.udtExtractPathologyResult.
    /// </summary>
    public class ExtractPathologyResultModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PathologyRequestID          { get; set; }
        public DateTime? Date                        { get; set; }
        /// <summary>
        /// This is a string like the other result fields, and it is null when not set.
        /// </summary>
        public string    LOINC                       { get; set; }
        /// <summary>
        /// Sent as the Resultname column.
        /// </summary>
        public string    ResultName                  { get; set; }
        public string    Result                      { get; set; }
        public string    Units                       { get; set; }
        public string    Range                       { get; set; }
        public string    AbnormalFlag                { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
