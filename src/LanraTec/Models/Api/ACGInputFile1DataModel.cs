namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// One row of ACG input file 1 (patients), named as the ACG file columns.
    /// </summary>
    public class ACGInputFile1DataModel
    {
        public string  patient_id                  { get; set; }
        public int     outpatient_visit_count      { get; set; }
        public string  sex                         { get; set; }
        public int     age                         { get; set; }
        public decimal pharmacy_cost               { get; set; }
        public decimal total_cost                  { get; set; }
        public int     line_of_business            { get; set; }
        public string  pcp_id                      { get; set; }
    }
}
