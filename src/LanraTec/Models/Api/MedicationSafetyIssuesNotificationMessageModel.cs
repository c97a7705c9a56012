namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A medication-safety notification for a patient and GP.
    /// </summary>
    public class MedicationSafetyIssuesNotificationMessageModel
    {
        public int    ID                          { get; set; }
        public string EID                         { get; set; }
        public int    GPID                        { get; set; }
        public string NotificationMessage         { get; set; }
    }
}
