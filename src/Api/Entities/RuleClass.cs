/*
 * Pairs a rule class key with its required ClassName.
 */
using System.ComponentModel.DataAnnotations;
 
namespace LanraTec.Data.Api.Entities
{
    public class RuleClass
    {
        [Required]
        [Key]
        public int GCPHNID { get; set; }

        [Required]
        public string ClassName { get; set; }
    }
}
