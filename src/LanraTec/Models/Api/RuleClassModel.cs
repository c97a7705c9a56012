namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An alert rule class.
    /// </summary>
    public class RuleClassModel
    {
        public int Id                          { get; set; }
        public string ClassName                { get; set; }
    }
}
