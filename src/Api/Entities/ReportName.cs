/*
 * Pairs a report key with its required title text.
 */
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportName
    {
        [Required]
        [Key]
        public int GCPHNID { get; set; }

        [Required]
        [Unicode(false)]
        public string ReportTitle { get; set; }



    }
}
