/*
 * Row with an integer ID and optional practice and patient ids, either of which may be null.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public  class ACGTriggerDetail
    {
        public Int32 ID { get; set; }

        public Int32? PracticeID { get; set; }

        public Int32? PatientID { get; set; }
    }
}
