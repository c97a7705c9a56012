/*
 * Holds a chart's settings and points as plain settable properties; no parsing happens in this
 * class, so whatever builds it fills each property.
 */
namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The chart an alert carries, parsed from its parameter and data strings.
    /// </summary>
    public class ChartModel
    {
        public string               Type                        { get; set; }
        public string               Name                        { get; set; }
        public int                  Columns                     { get; set; }
        public string               PatientIdPlaceholder        { get; set; }
        public string               XAxis                       { get; set; }
        public string               YAxis                       { get; set; }
        /// <summary>
        /// Null when no normal range is given, unlike Columns, which reads as 0.
        /// </summary>
        public decimal?             NormalRange                 { get; set; }
        /// <summary>
        /// Null unless a list is assigned.
        /// </summary>
        public List<ChartDataModel> Data                        { get; set; }
    }
}
