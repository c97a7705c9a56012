using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Report group.
    /// </summary>
    [Table("Ref.ReportGroup")]
    public class ReportGroup
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ReportGroup()
        {
            Reports = new HashSet<Report>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<Report> Reports { get; set; }
    }
}
