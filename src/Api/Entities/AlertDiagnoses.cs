/*
 * Entity linking a rule to an ICPC2 code, keyed by GCPHNID. The rule is held both as its required
 * id and as its name, with a soft-delete flag and audit fields.
 */
using LanraTec.Data.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LanraTec.Data.Api.Entities
{
    public class AlertDiagnoses
    {
        [DisplayName("Alert Diagnoses Id")]
        [Key]
        [Required]
        public Int32 GCPHNID { get; set; }

        [DisplayName("Deleted")]
        public Boolean? IsDeleted { get; set; }

        [DisplayName("Created By")]
        public String CreatedBy { get; set; }

        [DisplayName("Created")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Updated By")]
        public String UpdatedBy { get; set; }

        [DisplayName("Updated")]
        public DateTime? UpdatedDate { get; set; }

        [DisplayName("Rule Name")]
        [Required]
        public Int32 RuleID { get; set; }

        /// <summary>
        /// This property has the same Rule Name label as RuleID: RuleID is the required numeric key
        /// and this is its text.
        /// </summary>
        [DisplayName("Rule Name")]
        [Unicode(false)]
        public String RuleName { get; set; }

        [DisplayName("ICPC2")]
        public String ICPC2 { get; set; }

        /// <summary>
        /// Gives the ICPC2 code as the string form, which is null when none is set.
        /// </summary>
        public override string ToString()
        {
            return ICPC2;
        }

    }
}
