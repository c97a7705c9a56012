/*
 * Holds one LOINC classification: a key, a required non-empty classification name and a deleted
 * flag.
 */
namespace LanraTec.Data.Api.Entities {
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class LoincClassification {

    [DisplayName("Loinc Classification Id"), Key, Required]
    public int ID { get; set; }

    [DisplayName("Loinc Classification"), Required, Unicode(false)]
    public string Classification { get; set; }

    /// <summary>
    /// Nullable, so null differs from false.
    /// </summary>
    public bool? IsDeleted { get; set; }
  }
}
