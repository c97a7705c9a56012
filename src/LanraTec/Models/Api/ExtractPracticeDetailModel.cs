namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice's extraction schedule: polling periods, batch sizes and quiet hours.
    /// </summary>
    public class ExtractPracticeDetailModel
    {
        public int      PracticeID                  { get; set; }
        public int      ExtractPollingPeriod        { get; set; }
        public int      ExtractRecordCount          { get; set; }
        public int      FirstRunExtractPollingPeriod { get; set; }
        public int      FirstRunExtractRecordCount  { get; set; }
        public int      ExtractQuietStartHour       { get; set; }
        public int      ExtractQuietEndHour         { get; set; }
        /// <summary>
        /// Filled by GetPracticeExtractionDetails; UpdatePracticeExtractDetails does not send it.
        /// </summary>
        public bool     Stopped                     { get; set; }
    }
}
