namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// One point of an alert chart.
    /// </summary>
    public class ChartDataModel
    {
        public DateTime Date                        { get; set; }
        public decimal  Value                       { get; set; }
    }
}
