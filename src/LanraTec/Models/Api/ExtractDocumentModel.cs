namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A document record from a practice database, loaded through PS.udtExtractDocument.
    /// </summary>
    public class ExtractDocumentModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public string    Category                    { get; set; }
        public DateTime? DateReceived                { get; set; }
        public string    DocumentFrom                { get; set; }
        public string    MDNotation                  { get; set; }
        public int       BPNotation                  { get; set; }
        /// <summary>
        /// The staff member who checked the document; null when unchecked.
        /// </summary>
        public int?      CheckedByID                 { get; set; }
        public DateTime? CheckedDate                 { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
