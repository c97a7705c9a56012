/*
 * Flat row linking a pathology code to a report and a pathology classification by id, carrying the
 * report title, test name, LOINC text and classification text next to the ids, plus a nullable
 * deletion flag and audit fields. Each id and its text must be kept in step because nothing here
 * derives one from the other. ToString returns the LOINC text.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportPathology
    {
        [Required]
        [Key]
        [DisplayName("Report Pathology Id")]
        public int GCPHNID { get; set; }

        /// <summary>
        /// Non-nullable int, so Required always passes and an unset value is 0.
        /// </summary>
        [Required]
        [DisplayName("Report Title")]
        public int ReportID { get; set; }

        [Unicode(false)]
        [DisplayName("Report Title")]
        public string ReportTitle { get; set; }

        /// <summary>
        /// Id of the pathology code; TestName and LOINC below carry its text, and the three must be
        /// set together.
        /// </summary>
        [DisplayName("Pathology Code")]
        public int PathologyCodeID { get; set; }

        [Unicode(false)]
        [DisplayName("Test Name")]
        public string TestName { get; set; }

        [DisplayName("LOINC")]
        public string LOINC { get; set; }

        /// <summary>
        /// Id of the classification whose text is held in Classification below.
        /// </summary>
        [DisplayName("Pathology Classification")]
        public int PathologyClassificationID { get; set; }

        [DisplayName("Pathology Classification")]
        public string Classification { get; set; }

        [DisplayName("Deleted")]
        public bool? IsDeleted { get; set; }

        [DisplayName("Created By")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value stays DateTime.MinValue; UpdatedDate may remain null.
        /// </summary>
        [DisplayName("Created")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public string UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Returns LOINC, which has no Required attribute and may be null.
        /// </summary>
        public override string ToString()
        {
            return LOINC;
        }


    }
}
