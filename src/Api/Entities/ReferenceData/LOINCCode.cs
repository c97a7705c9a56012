/*
 * Maps one row of Ref.LOINCCode, holding a code of up to 50 characters and a test name. An
 * optional foreign key ties the code to one LOINCClassification, and two collections link it to
 * AlertPathology and ReportPathology entities.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations; 
using System.ComponentModel.DataAnnotations.Schema; 

namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // LOINC Code
    [Table("Ref.LOINCCode")]
    public partial class LOINCCode
    {
        public LOINCCode() 
        {
            // Both collections start empty, so a new code can take pathology links without a null
            // check.
            this.AlertPathologies = new HashSet<AlertPathology>();
            this.ReportPathologies = new HashSet<ReportPathology>();
        }
    
        public int ID { get; set; }

        [StringLength(50)]
        public string LOINC { get; set; }            

        [StringLength(255)]
        public string TestName { get; set; }            
        /// <summary>
        /// The key is nullable, so a code may exist without a classification, and the
        /// LOINCClassification navigation then stays null.
        /// </summary>
        public Nullable<int> LOINCClassificationID { get; set; }
    
        [Required]
        [StringLength(200)]
        public string CreatedBy { get; set; }          

        /// <summary>
        /// The date column type keeps only the calendar day, so any time of day set on CreatedDate
        /// is lost on save. For example, 14:30 on a given day is read back as midnight of that day.
        /// </summary>
        [Column(TypeName = "date")]
        public System.DateTime CreatedDate { get; set; }
        
        [StringLength(200)]
        public string UpdatedBy { get; set; }

        [Column(TypeName = "date")]
        public Nullable<System.DateTime> UpdatedDate { get; set; }
        public Nullable<bool> IsDeleted { get; set; }

		#region Table Relationships

		// LOINC Code to Alert Pathologies
        public virtual ICollection<AlertPathology> AlertPathologies { get; set; }

		// LOINC Code To LOINC Classification (Code Relation)
        public virtual LOINCClassification LOINCClassification { get; set; }

		// LOINC Code to Report Pathologies
        public virtual ICollection<ReportPathology> ReportPathologies { get; set; }

		#endregion Table Relationships

     }
}
