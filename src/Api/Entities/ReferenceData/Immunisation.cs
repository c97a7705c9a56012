using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Vaccine within an immunisation classification.
    /// </summary>
    [Table("Ref.Immunisation")]
    public class Immunisation
    {
        public int ID { get; set; }

        public string VaccineName { get; set; }

        /// <summary>
        /// Foreign key for the ImmunisationClassification navigation below.
        /// </summary>
        public int ImmunisationClassificationID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public virtual ImmunisationClassification ImmunisationClassification { get; set; }
    }
}
