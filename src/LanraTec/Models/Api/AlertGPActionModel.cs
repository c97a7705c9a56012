namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A GP action for alerts, as read from and written to the reference data.
    /// </summary>
    public class AlertGPActionModel
    {
        public int       ID                          { get; set; }
        public string    Action                      { get; set; }
        public bool?     IsDefault                   { get; set; }
        public bool?     IncorrectRecipient          { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
