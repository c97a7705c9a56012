/*
 * Describes one report type; its Reports collection is the other end of Report.ReportTypeID, so
 * loading it yields every report whose key points at this row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Report type.
    /// </summary>
    [Table("Ref.ReportType")]
    public class ReportType
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ReportType()
        {
            // Starting empty means Reports is never null on a new instance, and Entity Framework
            // adds the related reports when they are loaded.
            Reports = new HashSet<Report>();
        }

        public int ID { get; set; }

        public string Type { get; set; }

        public string Description { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<Report> Reports { get; set; }
    }
}
