namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert rule; an Id of 0 means a new row.
    /// </summary>
    public class AlertRuleModel
    {
        public int    Id                          { get; set; }
        public string RuleName                    { get; set; }
        public int    RuleFilterID                { get; set; }
        public string AlertMessage                { get; set; }
        public string AlertRecommendation         { get; set; }
    }
}
