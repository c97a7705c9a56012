using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Links a health measure to an ICPC code.
    /// </summary>
    [Table("Ref.HealthMeasureICPC")]
    public class HealthMeasureICPC
    {
        public int ID { get; set; }

        public int HealthMeasureID { get; set; }

        /// <summary>
        /// Foreign key of the ICPCCode navigation, named in Model.cs because it does not follow the
        /// convention.
        /// </summary>
        public int ICPCID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual HealthMeasure HealthMeasure { get; set; }

        public virtual ICPCCode ICPCCode { get; set; }
    }
}
