using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Chart type.
    /// </summary>
    [Table("Ref.ChartType")]
    public class ChartType
    {
        public int ID { get; set; }

        /// <summary>
        /// Maps the ChartType column; a member cannot share its class's name.
        /// </summary>
        [Column("ChartType")]
        public string ChartType1 { get; set; }

        public string Description { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
