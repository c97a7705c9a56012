using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Term of a population health document.
    /// </summary>
    [Table("Ref.PopulationDocumentTerm")]
    public class PopulationDocumentTerm
    {
        public int ID { get; set; }
    }
}
