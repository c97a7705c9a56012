/*
 * Holds one allergic-reaction row as plain settable properties on top of the shared extract base
 * type, with no behaviour of its own. Value-typed members such as AllergyType and Severity read 0
 * when never set, so a zero cannot be told apart from a missing value.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// An allergic reaction from a practice database, loaded through PS.udtExtractAllergicReaction.
    /// </summary>
    public class ExtractAllergicReactionModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public int       AllergyType                 { get; set; }
        public string    AllergicTo                  { get; set; }
        public string    Reaction                    { get; set; }
        public int       Severity                    { get; set; }
        public string    MDStatusCode                { get; set; }
        /// <summary>
        /// This is the only nullable int here, so an absent record status stays null rather than
        /// turning into 0.
        /// </summary>
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
