/*
 * Plain row shape for the second input file: per-patient diagnosis lines with code version and
 * code, cost, service place, service dates kept as strings, revenue code and provider id.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public class ACGInputFile2Data
    {
        public String patient_id { get; set; }

        public String dx_version_1 { get; set; }

        public String dx_cd_1 { get; set; }

        public Decimal cost { get; set; }

        public String service_place { get; set; }

        public String service_begin_date { get; set; }

        public String service_end_date { get; set; }

        public Int32 revenue_code { get; set; }

        public Int32 provider_id { get; set; }
    }
}
