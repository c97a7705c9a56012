namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert rule filter.
    /// </summary>
    public class RuleFilterModel
    {
        public int Id                          { get; set; }
        public string Description              { get; set; }
    }
}
