/*
 * Maps one row of Ref.MDMedication, a drug number and description with optional links to one
 * ATCCode and one RouteCode. It has audit and soft-delete columns.
 */
using System; 
using System.ComponentModel.DataAnnotations; 
using System.ComponentModel.DataAnnotations.Schema; 

namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // MD Medication
    [Table("Ref.MDMedication")]
    public partial class MDMedication
    {
        /// <summary>
        /// The constructor has nothing to set up because the class holds no collection navigations.
        /// </summary>
        public MDMedication() 
        {
        }
    
        public int ID { get; set; }
        public Nullable<int> DrugNumber { get; set; }

        [StringLength(200)]
        public string Description { get; set; }            
        /// <summary>
        /// Both foreign keys are nullable, so a medication may lack an ATC or route code, and the
        /// matching navigation then stays null.
        /// </summary>
        public Nullable<int> ATCCodeID { get; set; }
        public Nullable<int> RouteCodeID { get; set; }
    
        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }          

        [Column(TypeName = "date")]
        public System.DateTime CreatedDate { get; set; }
        
        [StringLength(200)]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Like CreatedDate, UpdatedDate is stored as a date, so only the day of the last update is
        /// kept.
        /// </summary>
        [Column(TypeName = "date")]
        public Nullable<System.DateTime> UpdatedDate { get; set; }
        public Nullable<bool> IsDeleted { get; set; }

		#region Table Relationships

		// MD Medication to ATCCode
        public virtual ATCCode ATCCode { get; set; }

		// MD Medication to RouteCode
        public virtual RouteCode RouteCode { get; set; }

		#endregion Table Relationships

     }
}
