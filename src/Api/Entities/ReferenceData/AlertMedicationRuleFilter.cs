/*
 * Describes one medication filter rule with an optional description and audit fields, and gathers
 * the AlertMedication rows that reference it in a collection the constructor creates empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertMedicationRuleFilter")]
    public class AlertMedicationRuleFilter
    {
        /// <summary>
        /// Creating the set here means a new filter never has a null AlertMedications, so callers
        /// can add items without a null check.
        /// </summary>
        public AlertMedicationRuleFilter()
        {
            AlertMedications = new HashSet<AlertMedication>();
        }

        public int ID { get; set; }

        [StringLength(255)]
        public string FilterRuleDescription { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// HashSet uses reference equality here because AlertMedication does not override Equals:
        /// two separate objects with the same ID both stay in the set.
        /// </summary>
        public virtual ICollection<AlertMedication> AlertMedications { get; set; }
    }
}
