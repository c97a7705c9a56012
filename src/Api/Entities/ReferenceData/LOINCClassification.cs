/*
 * Maps one row of Ref.LOINCClassification, a required classification text with audit and
 * soft-delete columns. Each classification owns the collection of LOINCCode entities that point
 * back to it.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations; 
using System.ComponentModel.DataAnnotations.Schema; 

namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // LOINC Classification
    [Table("Ref.LOINCClassification")]
    public partial class LOINCClassification
    {
        public LOINCClassification() 
        {
            // The collection starts empty so codes can be added to a new classification straight
            // away.
            this.LOINCCodes = new HashSet<LOINCCode>();
        }
    
        public int ID { get; set; }

        /// <summary>
        /// Required makes validation reject a null or empty Classification before the row is saved.
        /// </summary>
        [Required]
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

		// LOINC Classification to LOINC Code
        public virtual ICollection<LOINCCode> LOINCCodes { get; set; }

		#endregion Table Relationships

     }
}
