/*
 * Carries one feedback entry as five settable properties with no logic, so the URL and the user's
 * name and role travel with the feedback text.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A feedback entry from a user.
    /// </summary>
    public class FeedbackModel
    {
        public int    Id                          { get; set; }
        public string URL                         { get; set; }
        public string UserName                    { get; set; }
        public string UserRole                    { get; set; }
        public string Feedback                    { get; set; }
    }
}
