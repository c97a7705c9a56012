/*
 * Carries one practice's extraction upload record as plain settable properties; the class holds no
 * logic, so nothing here checks or derives any value.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The audit record of one extraction upload: counts, sizes and timings.
    /// </summary>
    public class AuditPracticeExtractionPayloadModel
    {
        public int      ID                          { get; set; }
        public int      PracticeID                  { get; set; }
        public string   PracticeName                { get; set; }
        public DateTime ExtractionDate              { get; set; }
        public bool     DataAvailable               { get; set; }
        public bool     ErrorsExist                 { get; set; }
        public int      ExtractRecordCount          { get; set; }
        public int      ExtractPollingPeriod        { get; set; }
        /// <summary>
        /// Each stage duration is a TimeSpan that reads as TimeSpan.Zero when unset, and nothing
        /// here makes APITotalTime equal the sum of the stages.
        /// </summary>
        public TimeSpan LocalDatabaseProcessingTime { get; set; }
        public TimeSpan CompressionTime             { get; set; }
        public TimeSpan TransferTime                { get; set; }
        public TimeSpan DecompressionTime           { get; set; }
        public TimeSpan ExtractionProcessingTime    { get; set; }
        public TimeSpan ProcessingTime              { get; set; }
        public TimeSpan APITotalTime                { get; set; }
        /// <summary>
        /// These counts are set independently of ExtractRecordCount; the class does not keep them
        /// consistent.
        /// </summary>
        public int      NumberOfRecordsExtracted    { get; set; }
        public int      NumberOfRecordsProcessed    { get; set; }
        /// <summary>
        /// Sizes are int, so they top out at 2,147,483,647.
        /// </summary>
        public int      CompressedSize              { get; set; }
        public int      UnCompressedSize            { get; set; }
    }
}
