/*
 * Holds one report's key, on/off status and required title; ToString returns the title so the
 * object shows as its title in lists.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportExclusion
    {
        [Required]
        [Key]
        [DisplayName("Report Id")]
        public int ReportID { get; set; }

        /// <summary>
        /// A plain bool always has a value, so Required cannot fail here; an unset status is false.
        /// </summary>
        [Required]
        [DisplayName("Report Status")]
        public bool ReportStatus { get; set; }

        [Required]
        [Unicode(false)]
        [DisplayName("Report Title")]
        public string ReportTitle { get; set; }
        /// <summary>
        /// Returns null when ReportTitle has not been set.
        /// </summary>
        public override string ToString()
        {
            return ReportTitle;
        }
    }
}
