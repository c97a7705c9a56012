/*
 * Holds one GP action record for alerts: a key, the action text, default and deleted flags, and
 * create and update audit fields. ToString returns ActionValue.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class AlertGPAction {

    [DisplayName("Id"), Key, Required]
    public int GCPHNID { get; set; }

    [DisplayName("Rule Name"), Unicode(false)]
    public string ActionValue { get; set; }

    [DisplayName("Is Default")]
    public bool? IsDefault { get; set; }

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
    /// Returns ActionValue, which is labelled "Rule Name", so a null ActionValue gives null rather
    /// than the type name.
    /// </summary>
    public override string ToString() {
      return ActionValue;
    }
  }
}
