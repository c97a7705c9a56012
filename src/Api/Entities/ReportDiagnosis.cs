/*
 * Links an ICPC2 code to a report and to a diagnosis classification. Each is held as an id with
 * its display text, along with a deleted flag and audit fields. ToString returns ICPC2.
 */
namespace LanraTec.Data.Api.Entities {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using LanraTec.Data.Attributes;

  public class ReportDiagnosis {
    [DisplayName("Report Diagnosis Id"), Key, Required]
    public int GCPHNID { get; set; }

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
    /// ReportID and ReportTitle share the "Report Title" label. ReportID is marked Required, but as
    /// an int it still passes validation at 0.
    /// </summary>
    [DisplayName("Report Title"), Required]
    public int ReportID { get; set; }

    [DisplayName("Report Title"), Unicode(false)]
    public string ReportTitle { get; set; }

    /// <summary>
    /// ICPC2 carries no Required attribute, so ToString can return null.
    /// </summary>
    [DisplayName("ICPC2")]
    public string ICPC2 { get; set; }

    [DisplayName("Diagnosis Classification")]
    public int DiagnosisClassificationID { get; set; }

    [DisplayName("Diagnosis Classification")]
    public string Classification { get; set; }

    public override string ToString() {
      return ICPC2;
    }
  }
}
