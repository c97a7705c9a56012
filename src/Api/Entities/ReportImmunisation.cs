/*
 * Flat row that links a report to an immunisation classification by their ids and carries each
 * one's display text, a TypeName, a nullable deletion flag and audit fields. Both ids and texts
 * sit side by side, so the id and text of a pair must be kept in step when either is changed.
 * ToString shows the classification text.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportImmunisation
    {
        [Required]
        [Key]
        [DisplayName("Report Immunisation Id")]
        public int GCPHNID { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is 0; Required cannot reject it.
        /// </summary>
        [Required]
        [DisplayName("Report Title")]
        public int ReportID { get; set; }

        [Unicode(false)]
        [DisplayName("Report Title")]
        public string ReportTitle { get; set; }

        /// <summary>
        /// Id of the classification whose text is in Classification below; nothing here ties the
        /// two together, so both must be set.
        /// </summary>
        [DisplayName("Immunisation Classification")]
        public int ImmunisationClassificationID { get; set; }

        [DisplayName("Immunisation Classification")]
        public string Classification { get; set; }

        public string TypeName { get; set; }

        [DisplayName("Deleted")]
        public bool? IsDeleted { get; set; }

        [DisplayName("Created By")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value keeps DateTime.MinValue; UpdatedDate may stay null.
        /// </summary>
        [DisplayName("Created")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public string UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Returns Classification, which is null when not set, so list displays may show an empty
        /// entry.
        /// </summary>
        public override string ToString()
        {
            return Classification;
        }

    }
}
