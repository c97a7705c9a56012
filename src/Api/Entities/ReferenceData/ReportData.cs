using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Data row of a report.
    /// </summary>
    [Table("Ref.ReportData")]
    public class ReportData
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the Report navigation below.
        /// </summary>
        public int ReportID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public virtual Report Report { get; set; }
    }
}
