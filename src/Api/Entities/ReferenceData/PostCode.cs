using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Post code and suburb with its location.
    /// </summary>
    [Table("Ref.PostCode")]
    public class PostCode
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string Suburb { get; set; }

        /// <summary>
        /// Precision set in Model.cs: decimal(10,8) for latitude, decimal(11,8) for longitude.
        /// </summary>
        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
