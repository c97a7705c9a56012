namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice's status, as the procedure returns it.
    /// </summary>
    public class PracticeStatusModel
    {
        public int       PracticeID                  { get; set; }
        public bool      Stopped                     { get; set; }
        public bool      InitialExtractCompleted     { get; set; }
        /// <summary>
        /// Null until the practice's first extraction.
        /// </summary>
        public DateTime? LastRun                     { get; set; }
    }
}
