namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// Whether a user has opted out of a report; User is filled in by the caller.
    /// </summary>
    public class UserReportOptOutModel
    {
        public int    Report                      { get; set; }
        public string Title                       { get; set; }
        public bool   OptOut                      { get; set; }
        public Guid   User                        { get; set; }
    }
}
