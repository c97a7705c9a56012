/*
 * Carries one keyword's name and audit columns as settable properties with no logic. UpdatedDate
 * is nullable while CreatedDate is not, so only the update time can be absent.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A keyword used by reports and templates.
    /// </summary>
    public class KeywordModel
    {
        public int       ID                          { get; set; }
        public string    Name                        { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
