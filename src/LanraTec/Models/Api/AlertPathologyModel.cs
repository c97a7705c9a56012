namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert pathology (test and classification for a rule); an Id of 0 means a new row.
    /// </summary>
    public class AlertPathologyModel
    {
        public int Id                          { get; set; }
        public int RuleID                      { get; set; }
        public int PathologyCodeID             { get; set; }
        public int PathologyClassificationID   { get; set; }
    }
}
