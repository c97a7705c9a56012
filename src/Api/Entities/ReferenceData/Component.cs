using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Component that uses third-party software.
    /// </summary>
    [Table("Ref.Component")]
    public class Component
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public Component()
        {
            ComponentThirdPartySoftwares = new HashSet<ComponentThirdPartySoftware>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public virtual ICollection<ComponentThirdPartySoftware> ComponentThirdPartySoftwares { get; set; }
    }
}
