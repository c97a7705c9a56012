/*
 * Holds one staff row as plain settable properties on top of the members it inherits from
 * ExtractEntityBaseModel, with no logic of its own.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A staff member from a practice database, loaded through PS.udtExtractStaff.
    /// </summary>
    public class ExtractStaffModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public string    StatusCode                  { get; set; }
        public int?      RecordStatus                { get; set; }
        public bool      IsDoctor                    { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        /// <summary>
        /// Nullable, unlike Created, so a row with no update time can carry null here.
        /// </summary>
        public DateTime? Updated                     { get; set; }
    }
}
