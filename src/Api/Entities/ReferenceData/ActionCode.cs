/*
 * Pairs a short Status text with a one-character MDAction value, plus audit fields whose two dates
 * are mapped to date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.ActionCode")]
    public class ActionCode
    {
        public int ID { get; set; }

        [StringLength(10)]
        public string Status { get; set; }

        /// <summary>
        /// StringLength(1) allows at most one character: "A" passes validation, "AB" fails.
        /// </summary>
        [StringLength(1)]
        public string MDAction { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// The date column type keeps only the day, so a value set at 14:30 reads back at midnight;
        /// UpdatedDate behaves the same.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime CreatedDate { get; set; }

        [StringLength(200)]
        public string UpdatedBy { get; set; }

        [Column(TypeName = "date")]
        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
