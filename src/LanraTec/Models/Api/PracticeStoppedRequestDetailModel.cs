namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A request to stop or restart a practice's extractions.
    /// </summary>
    public class PracticeStoppedRequestDetailModel
    {
        public int  PracticeID                  { get; set; }
        public bool Stopped                     { get; set; }
    }
}
