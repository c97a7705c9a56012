/*
 * Holds one priority id and its label of up to 50 characters; ToString shows the label.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportPriority
    {
        [Required]
        [Key]
        [DisplayName("Priority Id")]
        public int ID { get; set; }

        /// <summary>
        /// Required rejects null or blank text, and StringLength rejects anything over 50
        /// characters.
        /// </summary>
        [Required]
        [StringLength(50)]
        [Unicode(false)]
        [DisplayName("Priority")]
        public string Priority { get; set; }

        /// <summary>
        /// Returns the Priority text, or null if never set.
        /// </summary>
        public override string ToString()
        {
            return Priority;
        }
    }
}
