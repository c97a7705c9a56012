using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Links a report to a LOINC code.
    /// </summary>
    [Table("Ref.ReportPathology")]
    public class ReportPathology
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign keys for the Report and LOINCCode navigations below.
        /// </summary>
        public int ReportID { get; set; }

        public int LOINCCodeID { get; set; }

        public virtual Report Report { get; set; }

        public virtual LOINCCode LOINCCode { get; set; }
    }
}
