using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Where clause of a practice table query.
    /// </summary>
    [Table("Ref.PracticeTableWhereClause")]
    public class PracticeTableWhereClause
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the ExtractionTable navigation below.
        /// </summary>
        public int ExtractionTableID { get; set; }

        public string Clause { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public virtual ExtractionTable ExtractionTable { get; set; }
    }
}
