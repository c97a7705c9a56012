/*
 * Extraction settings for one practice: polling periods and record counts for normal and first
 * runs, quiet start and end hours, the last extracted record count and a stopped flag.
 */
namespace LanraTec.Data.Api.Entities {
  public class PracticeExtractValues {
    public int ExtractPollingPeriod { get; set; }
    public int ExtractRecordCount { get; set; }
    public int FirstRunExtractPollingPeriod { get; set; }
    public int FirstRunExtractRecordCount { get; set; }
    public int ExtractQuietStartHour { get; set; }
    public int ExtractQuietEndHour { get; set; }
    public int LastExtractedRecordCount { get; set; }
    public bool Stopped { get; set; }
  }
}
