using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Template whose file is held in blob storage at BlobURL.
    /// </summary>
    [Table("Ref.Template")]
    public class Template
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public Template()
        {
            TemplateKeywords = new HashSet<TemplateKeyword>();
        }

        public int ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int Version { get; set; }

        public string BlobURL { get; set; }

        /// <summary>
        /// Foreign key for the TemplateType navigation below.
        /// </summary>
        public int TemplateTypeID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual TemplateType TemplateType { get; set; }

        public virtual ICollection<TemplateKeyword> TemplateKeywords { get; set; }
    }
}
