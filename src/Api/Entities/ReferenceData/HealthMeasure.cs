using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Population health measure with its ICPC codes and ignored terms.
    /// </summary>
    [Table("Ref.HealthMeasure")]
    public class HealthMeasure
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public HealthMeasure()
        {
            HealthMeasureICPCs = new HashSet<HealthMeasureICPC>();
            HealthMeasureTermsToIgnores = new HashSet<HealthMeasureTermsToIgnore>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Colour { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<HealthMeasureICPC> HealthMeasureICPCs { get; set; }

        public virtual ICollection<HealthMeasureTermsToIgnore> HealthMeasureTermsToIgnores { get; set; }
    }
}
