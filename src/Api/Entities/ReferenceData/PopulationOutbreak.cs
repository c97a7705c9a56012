/*
 * Entity for the Ref.PopulationOutbreak table, holding a name and a nullable deleted flag that can
 * be true, false or null.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Population health outbreak.
    /// </summary>
    [Table("Ref.PopulationOutbreak")]
    public class PopulationOutbreak
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
