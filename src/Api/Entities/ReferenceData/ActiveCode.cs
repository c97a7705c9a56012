/*
 * Pairs a Status text with a nullable MDActive flag and a nullable BPStatusCode number, plus audit
 * fields whose dates map to date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.ActiveCode")]
    public class ActiveCode
    {
        public int ID { get; set; }

        [StringLength(10)]
        public string Status { get; set; }

        /// <summary>
        /// Nullable, so a row can hold true, false or no value at all; code reading it must handle
        /// null rather than treat it as false.
        /// </summary>
        public bool? MDActive { get; set; }

        public int? BPStatusCode { get; set; }

        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Only the day part is kept by the date column type, so any time of day set here is lost
        /// on save.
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
