/*
 * Links a pathology code to an alert rule and to a classification. Each is held as an id beside
 * its display text (rule name, test name, LOINC, classification), along with a deleted flag and
 * audit fields.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class AlertPathology {

    [DisplayName("Alert Pathology Id"), Key, Required]
    public int GCPHNID { get; set; }

    /// <summary>
    /// Required cannot fail on a non-nullable int, because the value is never null, so an unset
    /// RuleID of 0 still passes validation.
    /// </summary>
    [DisplayName("Rule Name"), Required]
    public int RuleID { get; set; }

    [DisplayName("Rule Name"), Unicode(false)]
    public string RuleName { get; set; }

    [DisplayName("Pathology Code")]
    public int PathologyCodeID { get; set; }

    [DisplayName("Test Name"), Unicode(false)]
    public string TestName { get; set; }

    [DisplayName("LOINC")]
    public string LOINC { get; set; }

    [DisplayName("Pathology Classification")]
    public int PathologyClassificationID { get; set; }

    [DisplayName("Pathology Classification")]
    public string Classification { get; set; }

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

    /// <summary>
    /// Returns the LOINC string rather than the test name, so a record with a null LOINC displays
    /// as null.
    /// </summary>
    public override string ToString() {
      return LOINC;
    }
  }
}
