/*
 * Holds a required TypeName of up to 30 characters beside two nullable numbers, MDByValue and
 * BPItemType, plus audit fields whose dates map to date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AllergyType")]
    public class AllergyType
    {
        public int ID { get; set; }

        [Required]
        [StringLength(30)]
        public string TypeName { get; set; }

        /// <summary>
        /// Both numbers are nullable, so readers must handle a missing value on either side.
        /// </summary>
        public int? MDByValue { get; set; }

        public int? BPItemType { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Date-only column: a value set at 16:45 reads back with its time at midnight.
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
