namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert medication (ATC code for a rule); an Id of 0 means a new row.
    /// </summary>
    public class AlertMedicationModel
    {
        public int    Id                           { get; set; }
        public string ATCCode                      { get; set; }
        public int    RuleID                       { get; set; }
        public int    MedicationRuleFilter         { get; set; }
        public string MedicationRuleFilterAsString { get; set; }
    }
}
