namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// When a practice last ran an extraction.
    /// </summary>
    public class PracticeExtractionInformationModel
    {
        public DateTime LastRun                     { get; set; }
    }
}
