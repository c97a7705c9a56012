/*
 * Plain row shape for the fourth input file: per-patient lab results with a string date, code and
 * code type, numeric value and provider id.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public class ACGInputFile4Data
    {
        public String patient_id { get; set; }

        public String lab_date { get; set; }

        public String lab_code { get; set; }

        public String lab_code_type { get; set; }

        public Decimal lab_result_value { get; set; }

        public Int32 provider_id { get; set; }
    }
}
