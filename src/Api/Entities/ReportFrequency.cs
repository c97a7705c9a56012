/*
 * Maps a frequency id and its label to the database object named in the Table attribute; ToString
 * shows the label.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    /// <summary>
    /// The bracketed schema and name are passed as given in the Table attribute.
    /// </summary>
    [Table("[Reports].[vwGetReportFrequencies]")]
    public class ReportFrequency
    {
        [Required]
      
        [Key]
        [DisplayName("Frequency Id")]
        public int ID { get; set; }

        [Required]
        [StringLength(255)]
        [Unicode(false)]
        [DisplayName("Frequency")]
        public string Frequency { get; set; }

        /// <summary>
        /// Returns the Frequency text, or null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return Frequency;
        }
    }
}
