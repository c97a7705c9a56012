/*
 * Gathers a new practice's name and links as settable properties with no validation.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The details of a new practice.
    /// </summary>
    public class CreatePracticeModel
    {
        public string PracticeName                { get; set; }
        public string Abbreviation                { get; set; }
        public int    PHNID                       { get; set; }
        public int    PracticeSoftwareID          { get; set; }
        /// <summary>
        /// Only the group link may be null; the other IDs read as 0 when unset.
        /// </summary>
        public int?   PracticeGroupID             { get; set; }
        public int    PostCodeID                  { get; set; }
    }
}
