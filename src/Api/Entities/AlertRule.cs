/*
 * Holds one alert rule: a key, a required name and alert message, an optional recommendation, a
 * rule filter id with its description, a deleted flag and audit fields. ToString returns RuleName.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class AlertRule {
    [DisplayName("Alert Rule Id"), Key, Required]
    public int ID { get; set; }

    [DisplayName("Rule Name"), Required, Unicode(false)]
    public string RuleName { get; set; }

    /// <summary>
    /// Required rejects null, empty and whitespace-only strings by default, so an alert must carry
    /// real message text.
    /// </summary>
    [DisplayName("Alert Message"), Required]
    public string AlertMessage { get; set; }

    [DisplayName("Alert Recommendation")]
    public string AlertRecommendation { get; set; }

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
    /// This is the filter's id; its text is held separately in Description, which carries the "Rule
    /// Filter" label.
    /// </summary>
    [DisplayName("Rule Filter ID")]
    public int RuleFilterID { get; set; }

    [DisplayName("Rule Filter")]
    public string Description { get; set; }

    public override string ToString() {
      return RuleName;
    }
  }
}
