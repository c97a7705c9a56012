using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// EDC classification; every EDCCode belongs to one.
    /// </summary>
    [Table("Ref.EDCClassification")]
    public class EDCClassification
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public EDCClassification()
        {
            EDCCodes = new HashSet<EDCCode>();
        }

        public int ID { get; set; }

        public string Classification { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<EDCCode> EDCCodes { get; set; }
    }
}
