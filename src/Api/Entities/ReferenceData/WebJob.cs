/*
 * Maps one Ref.WebJob row holding a name and a description plus who created and last updated it;
 * it declares no navigation properties.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Web job.
    /// </summary>
    [Table("Ref.WebJob")]
    public class WebJob
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
