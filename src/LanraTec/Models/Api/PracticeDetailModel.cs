namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice found by the AD group of its practice group.
    /// </summary>
    public class PracticeDetailModel
    {
        public int    PracticeID                  { get; set; }
        public string PracticeToken               { get; set; }
    }
}
