using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Links a report to a keyword.
    /// </summary>
    [Table("Ref.ReportKeyword")]
    public class ReportKeyword
    {
        public int ID { get; set; }

        /// <summary>
        /// Foreign keys for the Report and Keyword navigations below.
        /// </summary>
        public int ReportID { get; set; }

        public int KeywordID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual Report Report { get; set; }

        public virtual Keyword Keyword { get; set; }
    }
}
