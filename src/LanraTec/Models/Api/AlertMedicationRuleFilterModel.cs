namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A medication rule filter for alerts; an Id of 0 means a new row.
    /// </summary>
    public class AlertMedicationRuleFilterModel
    {
        public int    Id                          { get; set; }
        public string FilterRuleDescription       { get; set; }
    }
}
