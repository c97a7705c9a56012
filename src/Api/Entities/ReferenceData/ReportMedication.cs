using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Links a report to an ATC code.
    /// </summary>
    [Table("Ref.ReportMedication")]
    public class ReportMedication
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign keys for the Report and ATCCode navigations below.
        /// </summary>
        public int ReportID { get; set; }

        public int ATCCodeID { get; set; }

        public virtual Report Report { get; set; }

        public virtual ATCCode ATCCode { get; set; }
    }
}
