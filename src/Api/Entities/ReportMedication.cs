/*
 * Flat row linking a medication code to a report and a drug classification by id, with the text of
 * each beside its id, a nullable deletion flag and audit fields. Each id and its text must be kept
 * in step, since nothing here derives one from the other. ToString shows the ATCCode.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.Attributes;

namespace LanraTec.Data.Api.Entities
{
    public class ReportMedication
    {
        [Required]
        [Key]
        [DisplayName("Medication Id")]
        public int GCPHNID { get; set; }

        /// <summary>
        /// Required rejects null or blank codes; no length limit is set on this property.
        /// </summary>
        [Required]
        [Unicode(false)]
        [DisplayName("ATCCode")]
        public string ATCCode { get; set; }

        [DisplayName("Report Title")]
        public int ReportID { get; set; }

        [Unicode(false)]
        [DisplayName("Report Title")]
        public string ReportTitle { get; set; }

        /// <summary>
        /// Id of the drug classification whose text is carried in Classification below; a
        /// non-nullable int, so unset means 0.
        /// </summary>
        [DisplayName("Classification")]
        public int DrugClassificationID { get; set; }

        [DisplayName("Classification")]
        public string Classification { get; set; }

        [DisplayName("Deleted")]
        public bool? IsDeleted { get; set; }

        [DisplayName("Created By")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value stays DateTime.MinValue, while UpdatedDate may remain
        /// null.
        /// </summary>
        [DisplayName("Created")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public string UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// Returns the ATCCode text; Required does not stop this from being null on an object not
        /// yet validated.
        /// </summary>
        public override string ToString()
        {
            return ATCCode;
        }
    }
}
