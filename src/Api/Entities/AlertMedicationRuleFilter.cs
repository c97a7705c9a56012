/*
 * Holds one medication rule filter row: an id, a description and a nullable deleted flag, with no
 * validation attributes.
 */
namespace LanraTec.Data.Api.Entities {
  using LanraTec.Data.Attributes;
  
  using System.ComponentModel.DataAnnotations;

  public class AlertMedicationRuleFilter {
    public int GCPHNID { get; set; }

    public string FilterRuleDescription { get; set; }

    public bool? IsDeleted { get; set; }
  }
}
