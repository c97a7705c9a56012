/*
 * Links an ATC code to an alert rule and to a medication rule filter. The rule and the filter are
 * each carried twice, as an integer id and as display text, beside a deleted flag and audit
 * fields.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class AlertMedication {

    [DisplayName("Medication Id"), Key, Required]
    public int GCPHNID { get; set; }

    [DisplayName("ATCCode"), Unicode(false), Required]
    public string ATCCode { get; set; }

    /// <summary>
    /// RuleID and RuleName share the "Rule Name" label, so both show under one heading wherever
    /// DisplayName supplies labels.
    /// </summary>
    [DisplayName("Rule Name")]
    public int RuleID { get; set; }

    [DisplayName("Rule Name"), Unicode(false)]
    public string RuleName { get; set; }

    /// <summary>
    /// This integer id sits beside MedicationRuleFilterAsString under the same label, and this
    /// class does not keep the two in step.
    /// </summary>
    [DisplayName("Medication Rule Filter")]
    public int MedicationRuleFilter { get; set; }

    [DisplayName("Medication Rule Filter")]
    public string MedicationRuleFilterAsString { get; set; }

    [DisplayName("Deleted")]
    public bool? IsDeleted { get; set; }

    [DisplayName("Created By")]
    public string CreatedBy { get; set; }

    [DisplayName("Created")]
    public DateTime CreatedDate { get; set; }

    [DisplayName("Updated By")]
    public string UpdatedBy { get; set; }

    [DisplayName("Updated")]
    public DateTime? UpdatedDate { get; set; }

    public override string ToString() {
      return ATCCode;
    }
  }
}
