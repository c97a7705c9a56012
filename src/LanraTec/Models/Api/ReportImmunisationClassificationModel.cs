namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// An immunisation classification for reports; an Id of 0 means a new row.
    /// </summary>
    public class ReportImmunisationClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
    }
}
