using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Report priority.
    /// </summary>
    [Table("Ref.ReportPriority")]
    public class ReportPriority
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ReportPriority()
        {
            Reports = new HashSet<Report>();
        }

        public int ID { get; set; }

        [StringLength(50)]
        public string Priority { get; set; }

        public string Description { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<Report> Reports { get; set; }
    }
}
