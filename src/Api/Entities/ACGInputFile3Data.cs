/*
 * Plain row shape for the third input file: per-patient prescription fills with a string fill
 * date, code and code type, cost, days supply and provider id.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public class ACGInputFile3Data
    {
        public String patient_id { get; set; }

        public String rx_fill_date { get; set; }

        public String rx_cd { get; set; }

        public String rx_code_type { get; set; }

        public Decimal rx_cost { get; set; }

        public Int32 rx_days_supply { get; set; }

        public Int32 provider_id { get; set; }
    }
}
