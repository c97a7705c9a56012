using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Class name lacks the final "s" but maps to Ref.DrugStatus through the Table attribute.
    /// </summary>
    [Table("Ref.DrugStatus")]
    public class DrugStatu
    {
        public int ID { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Fixed-length char column, so values read back padded.
        /// </summary>
        [StringLength(1)]
        public string MDStampActionCode { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
