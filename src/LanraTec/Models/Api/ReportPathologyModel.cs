namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report pathology (test and classification for a report); an Id of 0 means a new row.
    /// </summary>
    public class ReportPathologyModel
    {
        public int Id                          { get; set; }
        public int ReportID                    { get; set; }
        public int PathologyCodeID             { get; set; }
        public int PathologyClassificationID   { get; set; }
    }
}
