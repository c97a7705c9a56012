/*
 * Maps one Ref.RouteCode row pairing a Description with an MDRouteCode that has no StringLength
 * limit; it has no navigation properties, collections or date columns, only who created and last
 * updated it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Medication route code.
    /// </summary>
    [Table("Ref.RouteCode")]
    public class RouteCode
    {
        public int ID { get; set; }

        public string Description { get; set; }

        public string MDRouteCode { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
