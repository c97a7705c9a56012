/*
 * Holds a required Action text with two nullable flags, IsDefault and IncorrectRecipient, plus
 * audit fields for each row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.AlertGPAction")]
    public class AlertGPAction
    {
        public int ID { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only text, and StringLength limits the value
        /// to 255 characters.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string Action { get; set; }

        public bool? IsDefault { get; set; }

        /// <summary>
        /// Like IsDefault, this flag is nullable, so readers see three states: true, false or
        /// unset.
        /// </summary>
        public bool? IncorrectRecipient { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
