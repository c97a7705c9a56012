/*
 * Pairs a Status text with an MDAllergyRecorded text and a nullable BPAllergyRecorded number, plus
 * audit fields whose dates map to date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AllergyRecordedCode")]
    public class AllergyRecordedCode
    {
        public int ID { get; set; }

        [StringLength(20)]
        public string Status { get; set; }

        /// <summary>
        /// Stored as text of up to 20 characters, whereas BPAllergyRecorded below is a number, so
        /// the two values cannot be compared without a conversion.
        /// </summary>
        [StringLength(20)]
        public string MDAllergyRecorded { get; set; }

        public int? BPAllergyRecorded { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Only the day is kept by the date column type; both audit dates lose their time of day on
        /// save.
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
