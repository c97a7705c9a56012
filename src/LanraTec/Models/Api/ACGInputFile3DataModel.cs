namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// One row of ACG input file 3 (pharmacy), named as the ACG file columns.
    /// </summary>
    public class ACGInputFile3DataModel
    {
        public string  patient_id                  { get; set; }
        public string  rx_fill_date                { get; set; }
        public string  rx_cd                       { get; set; }
        public string  rx_code_type                { get; set; }
        public decimal rx_cost                     { get; set; }
        public int     rx_days_supply              { get; set; }
        public int     provider_id                 { get; set; }
    }
}
