/*
 * Pairs a rule filter id with its required Description.
 */
using System.ComponentModel.DataAnnotations; 

namespace LanraTec.Data.Api.Entities
{
    public class RuleFilter
    {
        [Required]
        [Key]
        public int ID { get; set; }

        [Required]
        public string Description { get; set; }
    }
}
