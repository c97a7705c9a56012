namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// Whether a GP has opted out of an alert rule; GPID and PracticeToken are filled in by the caller.
    /// </summary>
    public class UserAlertOptOutModel
    {
        public int    Rule                        { get; set; }
        public string Name                        { get; set; }
        public bool   OptOut                      { get; set; }
        public int    GPID                        { get; set; }
        public string PracticeToken               { get; set; }
    }
}
