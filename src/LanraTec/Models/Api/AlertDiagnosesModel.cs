namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert diagnosis (ICPC2 code for a rule) sent to create or update one; an Id of 0 means a new row.
    /// </summary>
    public class AlertDiagnosesModel
    {
        public int    Id                          { get; set; }
        public int    RuleID                      { get; set; }
        public string ICPC2                       { get; set; }
    }
}
