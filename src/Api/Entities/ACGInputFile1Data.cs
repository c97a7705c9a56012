/*
 * Plain row shape for the first input file: one record per patient with visit count, sex, age,
 * pharmacy and total cost, line of business and pcp_id.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public class ACGInputFile1Data
    {
        public String patient_id { get; set; }

        public Int32 outpatient_visit_count { get; set; }

        public String sex { get; set; }

        public Int32 age { get; set; }

        public Decimal pharmacy_cost { get; set; }

        public Decimal total_cost { get; set; }

        public Int32 line_of_business { get; set; }

        public String pcp_id { get; set; }
    }
}
