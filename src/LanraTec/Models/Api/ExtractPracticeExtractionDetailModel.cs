namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A row of [AUDIT].[GetPracticeExtractionDetails] or its by-PHN variant; the code reads no
    /// member of it.
    /// </summary>
    public class ExtractPracticeExtractionDetailModel
    {
        public int       PracticeID                  { get; set; }
        public string    PracticeName                { get; set; }
        public bool      Stopped                     { get; set; }
        /// <summary>
        /// Null until the practice's first extraction.
        /// </summary>
        public DateTime? LastRun                     { get; set; }
        /// <summary>
        /// Records the practice database held when extraction began, summed over the tables.
        /// </summary>
        public int       InitialRecordCount          { get; set; }
        /// <summary>
        /// Records stored here for the practice, summed over the tables.
        /// </summary>
        public int       CurrentRecordCount          { get; set; }
    }
}
