using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Notation code.
    /// </summary>
    [Table("Ref.Notation")]
    public class Notation
    {
        public int ID { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Fixed-length char column, so values read back padded.
        /// </summary>
        [StringLength(1)]
        public string MDNotation { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
