/*
 * Entity for the Ref.ATCClassification table, holding a classification text against a code, with
 * no navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// ATC classification by code.
    /// </summary>
    [Table("Ref.ATCClassification")]
    public class ATCClassification
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string Classification { get; set; }
    }
}
