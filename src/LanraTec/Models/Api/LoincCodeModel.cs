/*
 * Carries one LOINC code row with its test name and audit columns, and its classification both as
 * a key and as text. The key, LoincClassificationID, is nullable, so a code can be carried with no
 * classification at all.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A LOINC code from the reference data, with its classification as text.
    /// </summary>
    public class LoincCodeModel
    {
        public int       Id                          { get; set; }
        public string    LOINC                       { get; set; }
        public string    TestName                    { get; set; }
        public int?      LoincClassificationID       { get; set; }
        public string    LoincClassification         { get; set; }
        public string    CreatedBy                   { get; set; }
        public DateTime  CreatedDate                 { get; set; }
        public string    UpdatedBy                   { get; set; }
        public DateTime? UpdatedDate                 { get; set; }
        public bool?     IsDeleted                   { get; set; }
    }
}
