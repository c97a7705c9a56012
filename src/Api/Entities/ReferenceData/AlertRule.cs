/*
 * Defines one alert rule: its required name, optional filter and chart ids, message and
 * recommendation texts, procedure names and audit fields. It also holds three collections of the
 * diagnosis, medication and pathology link rows that point back to it, plus single navigations to
 * its filter and chart. The constructor creates all three collections empty, so they can be filled
 * or traversed on a fresh object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertRule")]
    public class AlertRule
    {
        /// <summary>
        /// The three sets are created empty so new rules never expose a null collection; each uses
        /// reference equality, so two objects with the same ID are both kept.
        /// </summary>
        public AlertRule()
        {
            AlertDiagnosis = new HashSet<AlertDiagnosi>();
            AlertMedications = new HashSet<AlertMedication>();
            AlertPathologies = new HashSet<AlertPathology>();
        }

        public int ID { get; set; }

        [Required]
        [StringLength(255)]
        public string RuleName { get; set; }

        /// <summary>
        /// Nullable, as is ChartID, so a rule may carry no value for either id.
        /// </summary>
        public int? RuleFilterID { get; set; }

        [StringLength(255)]
        public string StoredProc { get; set; }

        public int? ChartID { get; set; }

        /// <summary>
        /// Capped at 1500 characters, like AlertMessage; a 1501-character text fails validation.
        /// </summary>
        [StringLength(1500)]
        public string AlertRecommendation { get; set; }

        [StringLength(1500)]
        public string AlertMessage { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        [StringLength(255)]
        public string StoredProcedureName { get; set; }

        [StringLength(100)]
        public string ShortName { get; set; }

        /// <summary>
        /// Allows far longer text than the other message fields: up to 4096 characters.
        /// </summary>
        [StringLength(4096)]
        public string MedicationSafetyNotificationMessage { get; set; }

        /// <summary>
        /// The collection keeps the plural name AlertDiagnosis while its items are AlertDiagnosi
        /// rows, each linked by AlertRuleID.
        /// </summary>
        public virtual ICollection<AlertDiagnosi> AlertDiagnosis { get; set; }

        public virtual ICollection<AlertMedication> AlertMedications { get; set; }

        public virtual ICollection<AlertPathology> AlertPathologies { get; set; }

        /// <summary>
        /// Virtual single-object navigation; together with the AlertRules collection on the filter
        /// it forms the other side of a one-to-many link.
        /// </summary>
        public virtual AlertRuleFilter AlertRuleFilter { get; set; }

        public virtual Chart Chart { get; set; }
    }
}
