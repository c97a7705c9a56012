/*
 * Pairs a report priority's Id with its Priority text, as two settable properties.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report priority.
    /// </summary>
    public class ReportPriorityModel
    {
        public int Id                          { get; set; }
        public string Priority                 { get; set; }
    }
}
