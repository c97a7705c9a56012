namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report diagnosis (ICPC2 code for a report); an Id of 0 means a new row.
    /// </summary>
    public class ReportDiagnosisModel
    {
        public int    Id                          { get; set; }
        public int    ReportID                    { get; set; }
        public string ICPC2                       { get; set; }
        public int    DiagnosisClassificationID   { get; set; }
    }
}
