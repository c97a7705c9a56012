/*
 * Holds two settable values with no logic; an unset Id reads as 0.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The platform configuration.
    /// </summary>
    public class ConfigModel
    {
        public int Id                          { get; set; }
        public string FeedbackRecipient        { get; set; }
    }
}
