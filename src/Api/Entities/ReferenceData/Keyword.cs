/*
 * Maps one row of Ref.Keyword, whose Name is required and at most 100 characters long. Each
 * keyword links to a collection of ReportKeyword entities and a collection of TemplateKeyword
 * entities, alongside the usual audit and soft-delete columns.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations; 
using System.ComponentModel.DataAnnotations.Schema; 

namespace LanraTec.Data.Api.Entities.ReferenceData 
{
    // Keyword
    [Table("Ref.Keyword")]
	public partial class Keyword
    {
        public Keyword()        
        {
            // Both navigation collections are created empty here, so code that adds links to a
            // newly constructed keyword never meets a null collection.
            this.ReportKeywords = new HashSet<ReportKeyword>();
            this.TemplateKeywords = new HashSet<TemplateKeyword>();
        }
    
        public int ID { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }            

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
        public Nullable<System.DateTime> UpdatedDate { get; set; }
    
        /// <summary>
        /// IsDeleted is nullable, so a filter on it has to decide whether null counts as deleted or
        /// not, since it matches neither true nor false.
        /// </summary>
        public Nullable<bool> IsDeleted { get; set; }

		#region Table Relationships

		// Keyword to Report Keywords
        public virtual ICollection<ReportKeyword> ReportKeywords { get; set; }

		// Keyword to Template Keywords
		public virtual ICollection<TemplateKeyword> TemplateKeywords { get; set; }

		#endregion Table Relationships

     }
}
