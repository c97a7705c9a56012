/*
 * Maps one row of the Ref.ImmunisationClassification table to an entity that owns a collection of
 * Immunisation entities. It also carries audit columns for who created or last updated the row and
 * when, plus a nullable soft-delete flag.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations; 
using System.ComponentModel.DataAnnotations.Schema; 

namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // Immunisation Classification
    [Table("Ref.ImmunisationClassification")]
    public partial class ImmunisationClassification
    {
        public ImmunisationClassification() 
        {
            // The set starts empty so that a new classification can take immunisations without a
            // null check, and a HashSet ignores a second add of the same object.
            this.Immunisations = new HashSet<Immunisation>();
        }
    
        public int ID { get; set; }

        /// <summary>
        /// Classification has a length cap but no Required attribute, so a null value passes
        /// validation.
        /// </summary>
        [StringLength(255)]
        public string Classification { get; set; }            

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
        public Nullable<System.DateTime> UpdatedDate { get; set; }
    
        public Nullable<bool> IsDeleted { get; set; }

		#region Table Relationships

		// Immunisation Classification to Immunisation
        public virtual ICollection<Immunisation> Immunisations { get; set; }

		#endregion Table Relationships

     }
}
