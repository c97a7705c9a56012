using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// EDC code with its classification and impact.
    /// </summary>
    [Table("Ref.EDCCode")]
    public class EDCCode
    {
        public int ID { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Foreign keys for the EDCClassification and EDCImpact navigations below.
        /// </summary>
        public int EDCClassificationID { get; set; }

        public int? EDCImpactID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual EDCClassification EDCClassification { get; set; }

        public virtual EDCImpact EDCImpact { get; set; }
    }
}
