/*
 * Describes one template type; its Templates collection is the other end of
 * Template.TemplateTypeID, and its nullable IsDeleted keeps null, false and true as three distinct
 * states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Template type.
    /// </summary>
    [Table("Ref.TemplateType")]
    public class TemplateType
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public TemplateType()
        {
            // Templates is never null on a new instance, and adding the same Template object twice
            // keeps one entry because Template does not override Equals.
            Templates = new HashSet<Template>();
        }

        public int ID { get; set; }

        public string Type { get; set; }

        public string Description { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual ICollection<Template> Templates { get; set; }
    }
}
