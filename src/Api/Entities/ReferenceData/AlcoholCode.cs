/*
 * Holds a Description of up to 20 characters beside two nullable status numbers, MDAlcoholStatus
 * and BPAlcoholStatus, plus audit fields with date-only dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlcoholCode")]
    public class AlcoholCode
    {
        public int ID { get; set; }

        [StringLength(20)]
        public string Description { get; set; }

        /// <summary>
        /// Both status numbers are nullable, so a row may carry one, both or neither; a reader
        /// cannot assume either is present.
        /// </summary>
        public int? MDAlcoholStatus { get; set; }

        public int? BPAlcoholStatus { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Date-only column: a value set at 09:15 reads back with its time at midnight.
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
