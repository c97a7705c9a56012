/*
 * Entity for the Ref.EthnicCode table, holding a description per ID along with creator and updater
 * names.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Ethnicity code.
    /// </summary>
    [Table("Ref.EthnicCode")]
    public class EthnicCode
    {
        public int ID { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// CreatedBy is required and capped at 255 characters.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
