/*
 * Pairs a Status text of up to 30 characters with two nullable numbers, MDFlag and
 * BPAppointmentCode, plus audit fields whose dates map to date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AppointmentCode")]
    public class AppointmentCode
    {
        public int ID { get; set; }

        [StringLength(30)]
        public string Status { get; set; }

        /// <summary>
        /// Nullable, like BPAppointmentCode, so a status may carry either number, both or neither.
        /// </summary>
        public int? MDFlag { get; set; }

        public int? BPAppointmentCode { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// The date column type drops the time of day from both audit dates.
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
