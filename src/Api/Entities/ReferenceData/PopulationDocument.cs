/*
 * Entity for the Ref.PopulationDocument table, holding a name and a nullable deleted flag that can
 * be true, false or null.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Population health document.
    /// </summary>
    [Table("Ref.PopulationDocument")]
    public class PopulationDocument
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
