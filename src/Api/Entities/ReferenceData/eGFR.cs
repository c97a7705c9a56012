/*
 * Maps one Ref.eGFR row; LOINC is a plain string with no foreign key or navigation, so nothing
 * ties it to a LOINCCode row, and CreatedBy is required and at most 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// LOINC test counted as an eGFR result.
    /// </summary>
    [Table("Ref.eGFR")]
    public class eGFR
    {
        public int ID { get; set; }

        public string LOINC { get; set; }

        public string TestName { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
