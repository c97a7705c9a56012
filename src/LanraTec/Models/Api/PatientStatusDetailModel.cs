namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// The status of one patient, by EID.
    /// </summary>
    public class PatientStatusDetailModel
    {
        public string EID                         { get; set; }
        public string StatusCode                  { get; set; }
        public int?   PatientStatus               { get; set; }
    }
}
