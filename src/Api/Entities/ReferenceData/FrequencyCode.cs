/*
 * Entity for the Ref.FrequencyCode table, pairing a frequency text with an MDFrequency text, plus
 * audit names.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Medication frequency code.
    /// </summary>
    [Table("Ref.FrequencyCode")]
    public class FrequencyCode
    {
        public int ID { get; set; }

        public string Frequency { get; set; }

        public string MDFrequency { get; set; }

        /// <summary>
        /// Only CreatedBy is required; both names are limited to 255 characters.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
