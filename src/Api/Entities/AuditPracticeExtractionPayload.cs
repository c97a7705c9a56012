/*
 * Records one practice extraction run. It holds when the run happened, whether data or errors were
 * present, record counts, compressed and uncompressed sizes, and a TimeSpan for each processing
 * stage. ToString returns PracticeName.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LanraTec.Data.Api.Entities {
  public class AuditPracticeExtractionPayload{
    [Key] [Required]
    public int ID { get; set; }
    [Required]
    public int PracticeID { get; set; }
    public string PracticeName { get; set; }
    public DateTime ExtractionDate { get; set; }
    public bool  DataAvailable { get; set; }
    public bool ErrorsExist { get; set; }
    public int ExtractRecordCount { get; set; }
    public int ExtractPollingPeriod { get; set; }
    /// <summary>
    /// Each stage timing is its own field, and nothing here requires them to add up to
    /// APITotalTime.
    /// </summary>
    public TimeSpan LocalDatabaseProcessingTime { get; set; }
    public TimeSpan CompressionTime { get; set; }
    public TimeSpan TransferTime { get; set; }
    public TimeSpan DecompressionTime { get; set; }
    public TimeSpan ExtractionProcessingTime { get; set; }
    public TimeSpan ProcessingTime { get; set; }
    public TimeSpan APITotalTime { get; set; }
    public int NumberOfRecordsExtracted { get; set; }
    public int NumberOfRecordsProcessed { get; set; }
    /// <summary>
    /// Both sizes are int, so values above 2,147,483,647 cannot be stored.
    /// </summary>
    public int CompressedSize { get; set; }
    public int UnCompressedSize { get; set; }

    public override string ToString() {
      return PracticeName;
    }

  }
}
