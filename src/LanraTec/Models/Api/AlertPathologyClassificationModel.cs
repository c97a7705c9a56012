namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A pathology classification for alerts; an Id of 0 means a new row.
    /// </summary>
    public class AlertPathologyClassificationModel
    {
        public int    Id                          { get; set; }
        public string Classification              { get; set; }
    }
}
