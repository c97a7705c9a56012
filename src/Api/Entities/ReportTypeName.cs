/*
 * Pairs a report type id with its required name text.
 */
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    /// <summary>
    /// Non-nullable key, so Required always passes; an unset id is 0.
    /// </summary>
    public class ReportTypeName
    {
        [Required]
        [Key]
        public int ID { get; set; }

        [Required]
        [Unicode(false)]
        public string ReportType { get; set; }



    }
}
