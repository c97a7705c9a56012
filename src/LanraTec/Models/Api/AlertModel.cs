namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A medication alert for the point of care, with the chart it carries.
    /// </summary>
    public class AlertModel
    {
        public int        Log                         { get; set; }
        public string     Message                     { get; set; }
        public string     Recommendation              { get; set; }
        public bool       Ok                          { get; set; }
        public ChartModel Chart                       { get; set; }
    }
}
