/*
 * Holds one pathology classification: a key, the classification text and a deleted flag. Required
 * rejects null, empty or whitespace-only text.
 */
namespace LanraTec.Data.Api.Entities {
  using LanraTec.Data.Attributes;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class AlertPathologyClassification {
    [DisplayName("Alert Pathology Classification Id"), Key, Required]
    public int GCPHNID { get; set; }

    [DisplayName("Classification"), Required, Unicode(false)]
    public string Classification { get; set; }

    /// <summary>
    /// Nullable, so null is a third state that differs from false.
    /// </summary>
    public bool? IsDeleted { get; set; }
  }
}
