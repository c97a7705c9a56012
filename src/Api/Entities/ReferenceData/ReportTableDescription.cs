using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Table description shown with a report.
    /// </summary>
    [Table("Ref.ReportTableDescription")]
    public class ReportTableDescription
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the Report navigation below.
        /// </summary>
        public int ReportID { get; set; }

        public string Description { get; set; }

        public virtual Report Report { get; set; }
    }
}
