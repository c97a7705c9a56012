/*
 * Joins one AlertRule to one LOINCCode through two non-nullable ids, with audit fields and virtual
 * navigation properties for both linked objects.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertPathology")]
    public class AlertPathology
    {
        public int ID { get; set; }

        public int AlertRuleID { get; set; }

        /// <summary>
        /// Non-nullable, so each row must name a code; it matches the LOINCCode navigation below by
        /// name.
        /// </summary>
        public int LOINCCodeID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual AlertRule AlertRule { get; set; }

        public virtual LOINCCode LOINCCode { get; set; }
    }
}
