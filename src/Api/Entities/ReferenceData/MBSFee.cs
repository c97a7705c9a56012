/*
 * Maps one row of Ref.MBSFee, an item number with a start date and an optional fee stored as
 * money. It holds creation audit columns only, with no update fields or soft-delete flag.
 */
using System; 
using System.ComponentModel.DataAnnotations.Schema; 
using System.Data.Entity.Spatial; 
using System.ComponentModel.DataAnnotations; 
 
namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // MBSFee
	[Table("Ref.MBSFee")]
	public partial class MBSFee
    {
        public int ID { get; set; }
        public int ItemNo { get; set; }

        [Column(TypeName = "date")]
        public System.DateTime StartDate { get; set; }

        /// <summary>
        /// Fee is nullable, so an item can have a start date with no amount recorded.
        /// </summary>
        [Column(TypeName = "money")]
        public Nullable<decimal> Fee { get; set; }        
    
        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }          

        [Column(TypeName = "date")]
        public System.DateTime CreatedDate { get; set; }
        
     }
}
