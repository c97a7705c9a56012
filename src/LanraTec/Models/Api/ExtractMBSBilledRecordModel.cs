/*
 * Holds one MBS billed item as settable properties over the shared extract base type. It links to
 * a patient visit through PatientVisitID and carries no PatientID of its own.
 */
namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// An MBS billed item from a practice database, loaded through PS.udtExtractMBSBilledRecord.
    /// </summary>
    public class ExtractMBSBilledRecordModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientVisitID              { get; set; }
        public DateTime? Date                        { get; set; }
        public int       MBSItem                     { get; set; }
        /// <summary>
        /// This reads false when unset, so an item counts as not cancelled by default.
        /// </summary>
        public bool      Cancelled                   { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
