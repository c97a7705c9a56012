namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert rule in a list of rule names.
    /// </summary>
    public class AlertRuleNameModel
    {
        public int Id                          { get; set; }
        public string RuleName                 { get; set; }
    }
}
