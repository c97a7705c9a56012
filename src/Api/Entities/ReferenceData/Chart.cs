/*
 * Entity for the Ref.Chart table, storing a chart's query text, name, patient ID placeholder
 * string and axis titles as plain text; nothing here runs the query.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanraTec.Data.Api.Entities.ReferenceData
{
    /// <summary>
    /// Chart definition referenced by AlertRule.ChartID.
    /// </summary>
    [Table("Ref.Chart")]
    public class Chart
    {
        public int ID { get; set; }

        public string ChartQuery { get; set; }

        public string ChartName { get; set; }

        public string PatientIDPlaceholder { get; set; }

        public string XAxisTitle { get; set; }

        public string YAxisTitle { get; set; }

        /// <summary>
        /// Validation requires CreatedBy, and both audit names are capped at 255 characters.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CreatedBy { get; set; }

        [StringLength(255)]
        public string UpdatedBy { get; set; }
    }
}
