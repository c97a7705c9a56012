/*
 * Maps one row of Ref.LicenseDetail, which records a version string and license terms for one
 * ComponentThirdPartySoftware entity. It has audit and soft-delete columns.
 */
using System; 
using System.ComponentModel.DataAnnotations.Schema; 
using System.Data.Entity.Spatial; 
using System.ComponentModel.DataAnnotations; 
 
namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // LicenseDetail
	[Table("Ref.LicenseDetail")]
	public partial class LicenseDetail
    {
        public int ID { get; set; }
        /// <summary>
        /// The key is a non-nullable int, so each detail must reference a
        /// ComponentThirdPartySoftware row, and it is 0 on a new object until it is set.
        /// </summary>
        public int ComponentThirdPartySoftwareID { get; set; }

        [StringLength(20)]
        public string Version { get; set; }         
        /// <summary>
        /// LicenseTerms has no StringLength attribute, so this class puts no length limit on it.
        /// </summary>
        public string LicenseTerms { get; set; }        
    
        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }          

        [Column(TypeName = "date")]
        public System.DateTime CreatedDate { get; set; }
        
        [StringLength(255)]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Unlike CreatedDate, UpdatedDate has no date column type, so it keeps the time of day.
        /// </summary>
        public Nullable<System.DateTime> UpdatedDate { get; set; }
        public Nullable<bool> IsDeleted { get; set; }

		#region Table Relationships
        
        // LicenseDetail to ComponentThirdPartySoftware
        public virtual ComponentThirdPartySoftware ComponentThirdPartySoftware { get; set; }

		#endregion Table Relationships

     }
}
