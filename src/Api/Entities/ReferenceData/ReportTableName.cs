using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Table read by a report.
    /// </summary>
    [Table("Ref.ReportTableName")]
    public class ReportTableName
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the Report navigation below.
        /// </summary>
        public int ReportID { get; set; }

        public string TableName { get; set; }

        public virtual Report Report { get; set; }
    }
}
