/*
 * Entity for the Ref.Config table, holding a graph script and a report response HTML string as
 * plain text, alongside audit names.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Platform configuration row.
    /// </summary>
    [Table("Ref.Config")]
    public class Config
    {
        public int ID { get; set; }

        public string GoogleGraphScript { get; set; }

        public string ReportResponseHTML { get; set; }

        /// <summary>
        /// CreatedBy is required; both audit names are limited to 255 characters.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
