namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A visit reason from a practice database, loaded through PS.udtExtractVisitReason.
    /// </summary>
    public class ExtractVisitReasonModel : ExtractEntityBaseModel
    {
        public int       ID                          { get; set; }
        public int       PatientID                   { get; set; }
        public int       StaffID                     { get; set; }
        public DateTime? VisitDate                   { get; set; }
        public string    MDDocle                     { get; set; }
        /// <summary>
        /// Text (a Char(12) column), unlike the int BPTermID of histories and medications.
        /// </summary>
        public string    BPTermID                    { get; set; }
        public string    Reason                      { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
    }
}
