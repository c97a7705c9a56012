/*
 * Carries one practice's name and abbreviation, its PHN, software, group and post code keys, and
 * the GraphId and PracticeToken strings, as settable properties with no logic.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice.
    /// </summary>
    public class PracticeModel
    {
        public int    Id                          { get; set; }
        public string Name                        { get; set; }
        public string Abbreviation                { get; set; }
        public int    PHNId                       { get; set; }
        public string Package                     { get; set; }
        public int    PracticeSoftwareID          { get; set; }
        /// <summary>
        /// The only nullable key, so a practice can have no practice group, while every other key
        /// reads as 0 when unset.
        /// </summary>
        public int?   PracticeGroupID             { get; set; }
        public int    PostCodeID                  { get; set; }
        public string PostCode                    { get; set; }
        public string GraphId                     { get; set; }
        public string PracticeToken               { get; set; }
    }
}
