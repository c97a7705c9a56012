/*
 * Joins one AlertRule to one ICPCCode through two non-nullable ids, with audit fields and virtual
 * navigation properties that expose the linked objects.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertDiagnosis")]
    public class AlertDiagnosi
    {
        public int ID { get; set; }

        /// <summary>
        /// Non-nullable, so every row must name a rule; by the ID-suffix naming it matches the
        /// AlertRule navigation below.
        /// </summary>
        public int AlertRuleID { get; set; }

        public int ICPCCodeID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Declared virtual so a proxy subclass, such as the one lazy loading builds, can override
        /// it and fetch the linked rule on first access.
        /// </summary>
        public virtual AlertRule AlertRule { get; set; }

        public virtual ICPCCode ICPCCode { get; set; }
    }
}
