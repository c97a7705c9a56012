/*
 * Holds one immunisation classification with its key, required text label and a nullable deletion
 * flag.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportImmunisationClassification
    {
        /// <summary>
        /// Non-nullable key, so Required always passes; an unset key is 0.
        /// </summary>
        [Required]
        [Key]
        [DisplayName("Report Immunisation Classification Id")]
        public int GCPHNID { get; set; }

        [Required]
        [Unicode(false)]
        [DisplayName("Classification")]
        public string Classification { get; set; }

        public bool? IsDeleted { get; set; }

    }
}
