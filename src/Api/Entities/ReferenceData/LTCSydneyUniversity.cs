/*
 * Maps one row of Ref.LTCSydneyUniversity, which pairs a description of up to 100 characters with
 * an ICPC code of up to 10 characters. It has audit and soft-delete columns but no navigation
 * properties and no constructor.
 */
using System; 
using System.ComponentModel.DataAnnotations.Schema; 
using System.Data.Entity.Spatial; 
using System.ComponentModel.DataAnnotations; 
 
namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // LTCSydneyUniversity
	[Table("Ref.LTCSydneyUniversity")]
	public partial class LTCSydneyUniversity
    {
        public int ID { get; set; }

        [StringLength(100)]
        public string Description { get; set; }         

        /// <summary>
        /// Validation rejects an ICPC value longer than 10 characters before it reaches the
        /// database.
        /// </summary>
        [StringLength(10)]
        public string ICPC { get; set; }        
    
        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }          

        [Column(TypeName = "date")]
        public System.DateTime CreatedDate { get; set; }
        
        [StringLength(200)]
        public string UpdatedBy { get; set; }

        [Column(TypeName = "date")]
        public Nullable<System.DateTime> UpdatedDate { get; set; }
        public Nullable<bool> IsDeleted { get; set; }
     }
}
