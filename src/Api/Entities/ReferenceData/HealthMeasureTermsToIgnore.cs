/*
 * Entity for the Ref.HealthMeasureTermsToIgnore table, holding one term per row linked to a health
 * measure, with creation and update audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Term ignored when counting a health measure.
    /// </summary>
    [Table("Ref.HealthMeasureTermsToIgnore")]
    public class HealthMeasureTermsToIgnore
    {
        public int ID { get; set; }

        /// <summary>
        /// By naming convention, Entity Framework pairs this key with the HealthMeasure navigation
        /// below; the HealthMeasureTermsToIgnores collection on HealthMeasure is the other end.
        /// </summary>
        public int HealthMeasureID { get; set; }

        public string Term { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Nullable, so a row can be true, false or null; nothing in this class filters on it.
        /// </summary>
        public bool? IsDeleted { get; set; }

        public virtual HealthMeasure HealthMeasure { get; set; }
    }
}
