namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A web-job run recorded for a practice, as the procedure returns it.
    /// </summary>
    public class PracticeFunctionDetailModel
    {
        public int       ID                          { get; set; }
        public int       PracticeID                  { get; set; }
        public string    PracticeName                { get; set; }
        /// <summary>
        /// The web job's name, the first word of its queue message.
        /// </summary>
        public string    FunctionName                { get; set; }
        public DateTime  StartDate                   { get; set; }
        /// <summary>
        /// Null while the run has not finished.
        /// </summary>
        public DateTime? EndDate                     { get; set; }
    }
}
