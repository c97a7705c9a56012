namespace LanraTec.Models.Api
{
    using System;
    using LanraTec.Models.Extraction;

    /// <summary>
    /// A patient from a practice database, loaded through PS.udtExtractPatient.
    /// </summary>
    public class ExtractPatientModel : ExtractEntityBaseModel
    {
        /// <summary>
        /// Sent as the PatientID column.
        /// </summary>
        public int       ID                          { get; set; }
        public string    EID                         { get; set; }
        public string    UID                         { get; set; }
        public short     ATSI                        { get; set; }
        public int       EthnicCode                  { get; set; }
        public string    GenderCode                  { get; set; }
        public int       SexCode                     { get; set; }
        public string    StatusCode                  { get; set; }
        public int       PatientStatus               { get; set; }
        public bool      Veteran                     { get; set; }
        public int       DateFactor                  { get; set; }
        public string    MDStatusCode                { get; set; }
        public int?      BPRecordStatus              { get; set; }
        public DateTime  Created                     { get; set; }
        public DateTime? Updated                     { get; set; }
        /// <summary>
        /// Not sent in the table; set per patient by EID after the import.
        /// </summary>
        public bool      OptOut                      { get; set; }
    }
}
