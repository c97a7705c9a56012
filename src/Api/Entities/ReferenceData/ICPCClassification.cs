/*
 * Entity for the Ref.ICPCClassification table, holding a classification name with creation and
 * update audit fields and a nullable deleted flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// ICPC classification.
    /// </summary>
    [Table("Ref.ICPCClassification")]
    public class ICPCClassification
    {
        public int ID { get; set; }

        public string Classification { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// CreatedDate is a non-nullable DateTime and is DateTime.MinValue unless set, whereas
        /// UpdatedDate stays null until assigned.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
