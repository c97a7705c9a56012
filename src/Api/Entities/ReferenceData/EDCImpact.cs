using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// EDC impact level.
    /// </summary>
    [Table("Ref.EDCImpact")]
    public class EDCImpact
    {
        public int ID { get; set; }

        /// <summary>
        /// Fixed-length char column, so values read back padded.
        /// </summary>
        public string Code { get; set; }

        public bool? IsDeleted { get; set; }
    }
}
