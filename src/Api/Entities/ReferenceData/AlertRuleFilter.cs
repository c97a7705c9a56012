/*
 * Describes one rule filter with a required Filter text and Description plus audit fields, and
 * gathers the AlertRule rows linked to it in a collection the constructor creates empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertRuleFilter")]
    public class AlertRuleFilter
    {
        /// <summary>
        /// Initialising the set here means a filter built in code already has an empty, non-null
        /// AlertRules to add to.
        /// </summary>
        public AlertRuleFilter()
        {
            AlertRules = new HashSet<AlertRule>();
        }

        public int ID { get; set; }

        [Required]
        [StringLength(255)]
        public string Filter { get; set; }

        /// <summary>
        /// Capped at 250 characters, five fewer than Filter; "Required" also rejects empty or
        /// whitespace-only text.
        /// </summary>
        [Required]
        [StringLength(250)]
        public string Description { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Virtual, so a proxy can load the linked rules on first access; each AlertRule points
        /// back through its AlertRuleFilter navigation.
        /// </summary>
        public virtual ICollection<AlertRule> AlertRules { get; set; }
    }
}
