namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A drug classification for reports; an Id of 0 means a new row.
    /// </summary>
    public class ReportDrugClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
    }
}
