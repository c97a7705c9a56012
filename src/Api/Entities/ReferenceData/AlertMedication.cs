/*
 * Joins one AlertRule to one ATCCode and one AlertMedicationRuleFilter through three non-nullable
 * ids, each matched by name to a virtual navigation property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertMedication")]
    public class AlertMedication
    {
        public int ID { get; set; }

        public int AlertRuleID { get; set; }

        public int ATCCodeID { get; set; }

        /// <summary>
        /// Non-nullable, so every row must point at a filter; the AlertMedicationRuleFilter
        /// navigation below is that filter as an object.
        /// </summary>
        public int AlertMedicationRuleFilterID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Virtual, like the two navigations after it, so a proxy can load the related row on first
        /// access; the filter's AlertMedications collection is the other side of this link.
        /// </summary>
        public virtual AlertMedicationRuleFilter AlertMedicationRuleFilter { get; set; }

        public virtual AlertRule AlertRule { get; set; }

        public virtual ATCCode ATCCode { get; set; }
    }
}
