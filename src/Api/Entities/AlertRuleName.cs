/*
 * Holds only an alert rule's key and its rule name, and Required rejects an empty or
 * whitespace-only name.
 */
namespace LanraTec.Data.Api.Entities {
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanraTec.Data.Attributes;

  public class AlertRuleName {
    [DisplayName("Alert Rule Id"), Key, Required]
    public int GCPHNID { get; set; }

    [DisplayName("Rule Name"), Required, Unicode(false)]
    public string RuleName { get; set; }
  }
}
