namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What the extractor needs before a practice's first run: its schedule, the patients to leave
    /// out and the last stored ID of each record type.
    /// </summary>
    public class ExtractInitialDetailModel
    {
        public int                 ExtractPollingPeriod        { get; set; }
        public int                 ExtractRecordCount          { get; set; }
        public int                 FirstRunExtractPollingPeriod { get; set; }
        public int                 FirstRunExtractRecordCount  { get; set; }
        public int                 ExtractQuietStartHour       { get; set; }
        public int                 ExtractQuietEndHour         { get; set; }
        public List<string>        OptedOutPatients            { get; set; }
        public List<string>        InactivePatients            { get; set; }
        public ExtractPayloadModel ExtractPayloadModel         { get; set; }
    }
}
