namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A report in a list of names.
    /// </summary>
    public class ReportNameModel
    {
        public int Id                          { get; set; }
        public string ReportTitle              { get; set; }
    }
}
