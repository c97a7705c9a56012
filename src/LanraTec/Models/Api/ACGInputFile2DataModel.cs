namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// One row of ACG input file 2 (diagnoses), named as the ACG file columns.
    /// </summary>
    public class ACGInputFile2DataModel
    {
        public string  patient_id                  { get; set; }
        public string  dx_version_1                { get; set; }
        public string  dx_cd_1                     { get; set; }
        public decimal cost                        { get; set; }
        public string  service_place               { get; set; }
        public string  service_begin_date          { get; set; }
        public string  service_end_date            { get; set; }
        public int     revenue_code                { get; set; }
        public int     provider_id                 { get; set; }
    }
}
