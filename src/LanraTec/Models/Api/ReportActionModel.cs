namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A GP's response to report data.
    /// </summary>
    public class ReportActionModel
    {
        public int    ReportDataID                { get; set; }
        public int    GPID                        { get; set; }
        public int    ActionID                    { get; set; }
        public string Comment                     { get; set; }
    }
}
