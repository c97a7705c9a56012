using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Joins a component to a third-party software package; owns the licence details.
    /// </summary>
    [Table("Ref.ComponentThirdPartySoftware")]
    public class ComponentThirdPartySoftware
    {
        /// <summary>
        /// Collections start empty so children can be added without a null check.
        /// </summary>
        public ComponentThirdPartySoftware()
        {
            LicenseDetails = new HashSet<LicenseDetail>();
        }

        public int ID { get; set; }

        /// <summary>
        /// Foreign keys for the Component and ThirdPartySoftware navigations below.
        /// </summary>
        public int ComponentID { get; set; }

        public int ThirdPartySoftwareID { get; set; }

        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        public virtual Component Component { get; set; }

        public virtual ThirdPartySoftware ThirdPartySoftware { get; set; }

        public virtual ICollection<LicenseDetail> LicenseDetails { get; set; }
    }
}
