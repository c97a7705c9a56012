namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A diagnosis classification for reports; an Id of 0 means a new row.
    /// </summary>
    public class ReportDiagnosisClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
    }
}
