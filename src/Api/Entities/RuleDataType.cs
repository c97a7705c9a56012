/*
 * Pairs a rule data type key with its required DataType text.
 */
using System.ComponentModel.DataAnnotations; 

namespace LanraTec.Data.Api.Entities
{
    public class RuleDataType
    {
        [Required]
        [Key]
        public int GCPHNID { get; set; }

        [Required]
        public string  DataType { get; set; }
    }
}
