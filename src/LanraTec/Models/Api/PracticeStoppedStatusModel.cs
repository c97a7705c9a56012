namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// Whether a practice's extractions are stopped.
    /// </summary>
    public class PracticeStoppedStatusModel
    {
        public bool Stopped                     { get; set; }
    }
}
