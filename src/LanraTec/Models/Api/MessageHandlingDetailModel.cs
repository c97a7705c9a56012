namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice's message handling details, as the procedure returns them.
    /// </summary>
    public class MessageHandlingDetailModel
    {
        public int  PracticeID                          { get; set; }
        /// <summary>
        /// Whether the practice's client shows the medication-safety notification messages.
        /// </summary>
        public bool MedicationSafetyNotificationsEnabled { get; set; }
    }
}
