using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Practice software table read for an extraction table; may have a parent table.
    /// </summary>
    [Table("Ref.PracticeTableName")]
    public class PracticeTableName
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public PracticeTableName()
        {
            PracticeTableName1 = new HashSet<PracticeTableName>();
        }

        public int ID { get; set; }

        /// <summary>
        /// Foreign key for the ExtractionTable navigation below.
        /// </summary>
        public int ExtractionTableID { get; set; }

        public string TableName { get; set; }

        public string PrimaryKeyName { get; set; }

        /// <summary>
        /// Optional self-reference: PracticeTableName2 is the parent, PracticeTableName1 the
        /// children.
        /// </summary>
        public int? ParentID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public virtual ExtractionTable ExtractionTable { get; set; }

        public virtual ICollection<PracticeTableName> PracticeTableName1 { get; set; }

        public virtual PracticeTableName PracticeTableName2 { get; set; }
    }
}
