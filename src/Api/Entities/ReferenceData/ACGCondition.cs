/*
 * Holds one reference row that pairs a column name with a description, plus who created or last
 * updated it and a nullable deletion flag; StringLength caps the two texts at 40 and 50
 * characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    [Table("Ref.ACGCondition")]
    public class ACGCondition
    {
        public int ID { get; set; }

        [StringLength(40)]
        public string ColumnName { get; set; }

        [StringLength(50)]
        public string Description { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an object built without setting it keeps DateTime.MinValue; UpdatedDate
        /// below is nullable and may stay empty.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
