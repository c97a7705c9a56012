/*
 * Describes one template: required title, description, keywords, version, a type id with its
 * description text, a nullable deletion flag and audit fields. The type id and its text sit side
 * by side and must be kept in step when either changes. ToString shows the title.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class Template
    {
        [Required]
        [Key]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Required]
        [Unicode(false)]
        [DisplayName("Description")]
        public string Description { get; set; }
        [Required]
        [Unicode(false)]
        [DisplayName("Title")]
        public string Title { get; set; }

        /// <summary>
        /// A plain int, so Required cannot fail; an unset version is 0.
        /// </summary>
        [Required]
        [DisplayName("Version")]
        public int Version { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Type id whose text is held in Type below; both are required, but Required cannot reject
        /// the int.
        /// </summary>
        [Required]
        [DisplayName("Type")]
        public int TemplateTypeID { get; set; }

        [Required]
        [Unicode(false)]
        [DisplayName("Type Description")]
        public string Type { get; set; }

        /// <summary>
        /// Required rejects null or blank keywords, so a template cannot be saved without at least
        /// one non-blank character here.
        /// </summary>
        [Required]
        [Unicode(false)]
        [DisplayName("Keywords")]
        public string Keywords { get; set; }

        [DisplayName("Created By")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value keeps DateTime.MinValue; UpdatedDate may stay null.
        /// </summary>
        [DisplayName("Created")]
        public System.DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public string UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public System.DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// Returns Title, which may be null on an object not yet validated.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

    }
}
