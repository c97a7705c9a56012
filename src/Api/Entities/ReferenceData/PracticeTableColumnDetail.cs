using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Column selected from a practice table.
    /// </summary>
    [Table("Ref.PracticeTableColumnDetail")]
    public class PracticeTableColumnDetail
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the ExtractionTable navigation below.
        /// </summary>
        public int ExtractionTableID { get; set; }

        public string ColumnName { get; set; }

        public string SelectStatement { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public virtual ExtractionTable ExtractionTable { get; set; }
    }
}
