/*
 * Holds one LOINC code: a key, a required test name and LOINC string, an optional classification
 * held as an id plus its text, a deleted flag and audit fields. ToString returns TestName.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class LoincCode {

    [DisplayName("Id"), Key, Required]
    public int ID { get; set; }

    [DisplayName("Test Name"), Required, Unicode(false)]
    public string TestName { get; set; }

    [DisplayName("LOINC"), Required, Unicode(false)]
    public string LOINC { get; set; }

    /// <summary>
    /// Nullable, so a code may have no classification. The LoincClassification text beside it is a
    /// separate field, and this class does not keep the two in step.
    /// </summary>
    public int? LoincClassificationID { get; set; }

    public string LoincClassification { get; set; }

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
      return TestName;
    }
  }
}
