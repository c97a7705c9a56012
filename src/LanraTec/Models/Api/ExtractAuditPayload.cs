/*
 * Two plain data holders for extraction audit records: one with an ID, extraction date and JSON
 * payload, the other with a date and error detail.
 */
namespace LanraTec.Models.Api
{
    using System;

    public class ExtractAuditPayloadDetail
    {
        public int      ID                          { get; set; }
        public DateTime ExtractionDate              { get; set; }
        public string   PayloadJson                 { get; set; }
    }

    public class ExtractAuditPayloadErrorDetail
    {
        public DateTime ExtractionDate              { get; set; }
        public string   Detail                      { get; set; }
    }
}
